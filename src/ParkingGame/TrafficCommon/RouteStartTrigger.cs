using System;
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.TrafficCommon
{
	// A route's start trigger: raises PlayerEntered when the player vehicle drives into it.
	public class RouteStartTrigger : MonoBehaviour
	{
		public event Action PlayerEntered;

		private void OnTriggerEnter(Collider other)
		{
			if (PlayerEntered != null && other.GetComponentInParent<PlayerVehicle>() != null)
			{
				PlayerEntered();
			}
		}
	}
}
