/*
 * Holds a physics ramp at its starting local position while physics may still rotate it. On Awake,
 * game start and restart, it restores the starting pose, zeroes both velocities and applies a
 * decaying downward push at startForcePlace. The push starts at 90 units down and loses 10% each
 * frame until it is under 0.5.
 */
using UnityEngine;
using System.Collections;
using ParkingGame.Gameplay;
using Performance;

public class RampController : MonoBehaviour {
	private Transform thisTrans;

	private Rigidbody rigid;
	private Quaternion defRot;
	private Vector3 defPos;

	public Transform startForcePlace;
	
	void OnDestroy () {
		if (GameManager.Instance != null)
		{
			GameManager.Instance.GameRestart -= GameManager_Instance_GameRestart;
			GameManager.Instance.LevelLoaded -= GameManager_Instance_LevelLoaded;
			GameManager.Instance.GameStarted -= GameManager_Instance_GameStarted;
		}
	}
	
	// Use this for initialization
	void Awake () {
		thisTrans = transform;
		defRot = thisTrans.localRotation;
		defPos = thisTrans.localPosition;
		rigid = gameObject.GetComponent<Rigidbody>();

		// Reset must come after rigid is fetched, because it writes the body's velocities.
		Reset();
	}
	
	void Start () {
		GameManager.Instance.GameRestart += GameManager_Instance_GameRestart;
		GameManager.Instance.LevelLoaded += GameManager_Instance_LevelLoaded;
		GameManager.Instance.GameStarted += GameManager_Instance_GameStarted;
	}

	void GameManager_Instance_GameStarted ()
	{
		Reset();
	}

	void GameManager_Instance_LevelLoaded ()
	{
	}

	void GameManager_Instance_GameRestart ()
	{
		Reset();
	}

	void Reset () {
		// Stops an earlier push so two decaying forces never stack.
		StopCoroutine("ResetAction");
		thisTrans.localRotation = defRot;
		thisTrans.localPosition = defPos;
		rigid.velocity = Vector3.zero;
		rigid.angularVelocity = Vector3.zero;

		StartCoroutine("ResetAction");
	}

	void Update () {
		// Re-pinned every frame, so any drift from the push or collisions is undone and only
		// rotation remains.
		thisTrans.localPosition = defPos;
	}

	IEnumerator ResetAction () {

		Vector3 force = Vector3.down*90;
		while( force.y < -0.5f ) {

			// Trace: 90, 81, 72.9 and so on; 90×0.9^n drops below 0.5 at n = 50, so the push lasts
			// about 50 frames.
			force = Vector3.Lerp(force, Vector3.zero , 0.1f);
			rigid.AddForceAtPosition(force, startForcePlace.position);

			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForEndOfFrame();
	}
	
	
}
