// Stand-in for the Unity engine's physics types the scripts use. There is no simulation: bodies keep the
// velocities and forces they are given and a host moves them; SphereCastAll tests the colliders' boxes.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float drag;
		public Vector3 centerOfMass;
		public bool isKinematic;

		/// <summary>Every force the body got, in order, for a host to read.</summary>
		public readonly List<Vector3> AppliedForces = new List<Vector3>();

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForceAtPosition(Vector3 force, Vector3 position) { AppliedForces.Add(force); }

		public void Sleep() { velocity = angularVelocity = Vector3.zero; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	/// <summary>An axis-aligned box around its transform: rotation is left out.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
	}

	/// <summary>Holds the torques and steering it is given; nothing turns it but its steer angle.</summary>
	public class WheelCollider : Collider
	{
		public float motorTorque;
		public float brakeTorque;
		public float steerAngle;

		public void GetWorldPose(out Vector3 pos, out Quaternion quat)
		{
			pos = transform.position;
			quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
		}
	}

	public class Collision
	{
		public Collision(Collider other) { collider = other; }
		public Collider collider { get; }
	}

	public struct RaycastHit
	{
		public float distance;
		public Vector3 point;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public static class Physics
	{
		const float Step = 0.05f;

		/// <summary>
		/// The enabled colliders on the mask's layers whose box the sphere touches on its way from origin, maxDistance
		/// long; distance is how far it travels (in 5 cm steps) before it touches, point the box's nearest point then.
		/// </summary>
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			Vector3 dir = direction.normalized;
			var hits = new List<RaycastHit>();
			foreach (var c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore))
					continue;
				Bounds b = c.bounds;
				for (float along = 0f; along <= maxDistance; along += Step)
				{
					Vector3 onBox = Closest(b, origin + dir * along);
					if (Vector3.Distance(origin + dir * along, onBox) <= radius)
					{
						hits.Add(new RaycastHit { collider = c, point = onBox, distance = along });
						break;
					}
				}
			}
			return hits.ToArray();
		}

		static Vector3 Closest(Bounds b, Vector3 p)
		{
			Vector3 min = b.min, max = b.max;
			return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
		}
	}
}
