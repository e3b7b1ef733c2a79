using UnityEngine;

namespace ParkingGame.Gameplay
{
	// The player's car; GameManager takes the one of the loaded VehicleType. Its collisions go to CrashHandling.
	public class PlayerVehicle : MonoBehaviour
	{
		public VehicleType vehicleType;

		private Rigidbody rigid;

		public Rigidbody Rigidbody
		{
			get
			{
				if (rigid == null)
					rigid = GetComponent<Rigidbody>();
				return rigid;
			}
		}

		void OnCollisionEnter(Collision collision)
		{
			if (CrashHandling.Instance != null)
				CrashHandling.Instance.HandleCollision(this, collision);
		}
	}
}
