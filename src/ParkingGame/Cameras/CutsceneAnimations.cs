using UnityEngine;

namespace ParkingGame.Cameras
{
	// The level's camera cutscenes; holds the car camera's default pitch they return to.
	public class CutsceneAnimations : MonoBehaviour
	{
		public static CutsceneAnimations Instance;

		public float pitchAngleDef = 20f;

		void Awake()
		{
			Instance = this;
		}

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}
	}
}
