using System;
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.TrafficCommon
{
	// A way out of a road group's end.
	[Serializable]
	public class GroupConnection
	{
		public TrafficGroup group;
	}

	// A road group: ordered points local to this transform, the groups its end leads to and the
	// crossroad at its end. On Awake it caches each point's world pose and turn angle.
	public class TrafficGroup : MonoBehaviour
	{
		public List<TrafficPointData> points = new List<TrafficPointData>();
		public List<GroupConnection> connections = new List<GroupConnection>();
		// Side of its crossroad the group leaves by, in quarter turns clockwise from +z (0 north, 1 east, 2 south, 3 west).
		public int outgoingSide;
		// Set by the crossroad that lists this group as an entry.
		public TrafficCrossroad crossroad;

		private void Awake()
		{
			CachePoints();
		}

		public void CachePoints()
		{
			foreach (var point in points)
			{
				point.cachedGlobalPosition = transform.TransformPoint(point.position);
				point.newGroup = point == points[0];
			}
			Vector3 heading = points.Count > 1 ? points[1].cachedGlobalPosition - points[0].cachedGlobalPosition : transform.forward;
			for (int i = 0; i < points.Count; i++)
			{
				Vector3 direction = i == 0 ? heading : Arrival(i);
				points[i].rotationToLastPoint = Vector3.Angle(heading, direction);
				points[i].cachedGlobalRotation = Quaternion.LookRotation(direction).eulerAngles;
				heading = direction;
			}
		}

		// The direction a car has on reaching point i: the end tangent of the segment into it.
		private Vector3 Arrival(int i)
		{
			var point = points[i];
			Vector3 chord = point.cachedGlobalPosition - points[i - 1].cachedGlobalPosition;
			Vector3 direction = point.transitionType == TransitionType.CurveBezier2 ? point.cachedGlobalPosition - point.curvePoint1
				: point.transitionType == TransitionType.CurveBezier3 ? -point.curvePoint1 : chord;
			return direction.sqrMagnitude > 0.0001f ? direction : chord;
		}
	}
}
