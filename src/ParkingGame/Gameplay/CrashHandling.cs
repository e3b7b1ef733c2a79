using System;
using UnityEngine;

namespace ParkingGame.Gameplay
{
	// Judges the player vehicle's collisions: hitting an obstacle while the game runs loses it.
	public class CrashHandling : MonoBehaviour
	{
		public enum CrashHandlingResult
		{
			Continue,
			GameLoose
		}

		public static CrashHandling Instance;

		public event Action<CrashHandlingResult> ShouldGameEnd;

		// Objects on this layer are obstacles.
		public string obstacleLayer = "Obstacle";

		void Awake()
		{
			Instance = this;
		}

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}

		public CrashHandlingResult HandleCollision(PlayerVehicle vehicle, Collision collision)
		{
			GameManager gm = GameManager.Instance;
			if (gm == null || !gm.IsGameStarted || gm.Vehicle != vehicle
				|| collision.collider.gameObject.layer != LayerMask.NameToLayer(obstacleLayer))
				return CrashHandlingResult.Continue;

			if (ShouldGameEnd != null)
				ShouldGameEnd(CrashHandlingResult.GameLoose);
			return CrashHandlingResult.GameLoose;
		}
	}
}
