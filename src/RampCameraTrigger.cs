/*
 * When a vehicle enters the trigger, swings the car camera's yaw and pitch toward a side view over
 * several frames. When it leaves, eases yaw back to zero and pitch back to the cutscene default.
 * The side is chosen from the angle between the ramp's and the vehicle's rotations. A restart or a
 * lost game skips the easing and snaps the camera to the back position. triggered blocks re-entry
 * until the sequence finishes, and animRun keeps CamAnim to a single instance.
 */
using UnityEngine;
using System.Collections;
using ParkingGame.Gameplay;
using ParkingGame.Cameras;

public class RampCameraTrigger : MonoBehaviour {
	private CarCameras cam;
	private bool triggered;
	private bool animRun;
	/// <summary>
	/// Starts at -1 and, after the first vehicle entry, holds the 0 to 180 degree result of
	/// Quaternion.Angle.
	/// </summary>
	private float angle = -1;

	private bool wasFinish;

	void OnDestroy () {
		if (GameManager.Instance != null)
			GameManager.Instance.GameRestart -= GameManager_Instance_GameRestart;
		if (CrashHandling.Instance != null)
			CrashHandling.Instance.ShouldGameEnd -= CrashHandling_Instance_ShouldGameEnd;
	}
	
	void Start () {
		cam = CameraSettingsManager.Instance.CarCamera;

		GameManager.Instance.GameRestart += GameManager_Instance_GameRestart;
		CrashHandling.Instance.ShouldGameEnd += CrashHandling_Instance_ShouldGameEnd;
	}

	void CrashHandling_Instance_ShouldGameEnd (CrashHandling.CrashHandlingResult obj)
	{
		if (obj == CrashHandling.CrashHandlingResult.GameLoose)
		{
			FinishAction(true);
		}
	}

	void GameManager_Instance_GameRestart ()
	{
		FinishAction(true);
	}

	void OnTriggerEnter (Collider collider) {
		if (!animRun)
		{
			StartAnim(collider);
		}
	}

	void OnTriggerExit (Collider collider) {
		// wasFinish is cleared only when CamAnim starts, so repeated exits after that run
		// FinishAction once.
		if (collider.gameObject.layer == LayerMask.NameToLayer("Vehicle") && wasFinish == false)
		{
			wasFinish = true;
			FinishAction(false);
		}
	}

	void FinishAction (bool fast) {
		triggered = false;
		animRun = false;
		if (fast)
		{
			CameraSettingsManager.Instance.SetOutsideCameraPosition(RelativeCameraPosition.Back);
		}
		else
		{
		// Started by name so that StartAnim can cancel it with StopCoroutine("FinishSlowly").
		StartCoroutine("FinishSlowly");
		}
	}

	IEnumerator CamAnim () {
		wasFinish = false;
		animRun = true;
		while(animRun)
		{
			// For example, a vehicle turned 120 degrees from the ramp swings yaw toward +31, while
			// one at 45 degrees swings it toward -31.
			if (angle > 90)
			{
				// The targets sit one degree past the 30-degree stop test, so Lerp can actually
				// cross it. With t equal to deltaTime at 60 fps, each frame closes about 1/60 of
				// the remaining gap.
				cam.yawAngle = Mathf.Lerp(cam.yawAngle, 31f, Time.deltaTime);
				cam.pitchAngle = Mathf.Lerp(cam.pitchAngle, 31f, Time.deltaTime);

				if (cam.yawAngle > 30f && cam.pitchAngle > 30f)
				{
					animRun = false;
				}
			}
			else
			{
				cam.yawAngle = Mathf.Lerp(cam.yawAngle, -31f, Time.deltaTime);
				cam.pitchAngle = Mathf.Lerp(cam.pitchAngle, 31f, Time.deltaTime);
					
				if (cam.yawAngle < -30f && cam.pitchAngle > 30f)
				{
					animRun = false;
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}

	IEnumerator FinishSlowly () {
		yield return new WaitForEndOfFrame();
		float pitch = CutsceneAnimations.Instance.pitchAngleDef;
		// Rounding to whole degrees gives the loop an end point, since Lerp only approaches its
		// target.
		while((Mathf.Round(cam.yawAngle) != 0) || Mathf.Round(cam.pitchAngle) != pitch)
		{
			cam.yawAngle = Mathf.Lerp(cam.yawAngle, 0, Time.deltaTime*1.5f);
			cam.pitchAngle = Mathf.Lerp(cam.pitchAngle, pitch, Time.deltaTime*1.5f);
			yield return new WaitForEndOfFrame();
		}

	}


	void StartAnim (Collider collider) {
		if (collider.gameObject.layer == LayerMask.NameToLayer("Vehicle") && triggered == false)
		{
			triggered = true;

			angle = Quaternion.Angle(transform.rotation, GameManager.Instance.Vehicle.transform.rotation);
			// Cancels any return-to-default in progress so it does not fight the new swing.
			StopCoroutine("FinishSlowly");
			if (!animRun)
				StartCoroutine("CamAnim");
		}
	}
}
