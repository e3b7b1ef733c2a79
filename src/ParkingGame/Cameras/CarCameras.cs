using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Cameras
{
	// Orbit camera behind the car: yaw turns around the car's heading, pitch looks down on it.
	public class CarCameras : MonoBehaviour
	{
		// The car; when unset, the level's vehicle.
		public Transform target;
		public float distance = 10f;
		public float yawAngle;
		public float pitchAngle = 20f;

		void LateUpdate()
		{
			if (target == null && GameManager.Instance != null && GameManager.Instance.Vehicle != null)
				target = GameManager.Instance.Vehicle.transform;
			if (target == null)
				return;

			Quaternion rot = Quaternion.Euler(pitchAngle, target.eulerAngles.y + yawAngle, 0);
			transform.position = target.position - rot * Vector3.forward * distance;
			transform.LookAt(target.position);
		}
	}
}
