using UnityEngine;

namespace ParkingGame.Cameras
{
	// Holds the scene's car camera and puts it at a side of the car.
	public class CameraSettingsManager : MonoBehaviour
	{
		public static CameraSettingsManager Instance;

		// The scene's car camera; found in Awake when unset.
		public CarCameras CarCamera;

		void Awake()
		{
			Instance = this;
			if (CarCamera == null)
				CarCamera = FindObjectOfType<CarCameras>();
		}

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}

		// Turns the camera to that side of the car at the default pitch.
		public void SetOutsideCameraPosition(RelativeCameraPosition position)
		{
			CarCamera.yawAngle = (int)position * 90f;
			CarCamera.pitchAngle = CutsceneAnimations.Instance.pitchAngleDef;
		}
	}
}
