/*
 * Tests a parking level built as a scene load builds it: a Sedan and the played Suv, crash
 * handling, the car camera with its cutscene and settings managers, and the GameManager. Layer 8
 * is named Vehicle and layer 9 Obstacle, and the tests put cars and walls on them. Level builds
 * every object active, runs the caller's extra setup, then two frames, so handlers subscribed in
 * that setup see the load events. The tests then drive the game through StartGame, RestartGame and
 * EndGame, or send trigger and collision messages the way the engine would.
 */
using System.Collections.Generic;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using UnityEngine;
using Xunit;

public class LevelTests : HostTest
{
	/// <summary>
	/// Set by Level; suv holds the last vehicle built, the Suv.
	/// </summary>
	GameManager game;
	PlayerVehicle suv;
	CarCameras cam;

	// A level playing the Suv, beside a Sedan, with crash handling and the car camera; frames runs first
	// after the scene's objects are built, as a scene load does.
	void Level(System.Action buildScene = null)
	{
		LayerMask.SetLayerName(8, "Vehicle");
		LayerMask.SetLayerName(9, "Obstacle");
		GameSettings.Instance.loadedLevelSettings.VehicleType = VehicleType.Suv;
		foreach (VehicleType type in new[] { VehicleType.Sedan, VehicleType.Suv })
		{
			var go = new GameObject(type.ToString()) { layer = 8 };
			go.AddComponent<Rigidbody>();
			go.AddComponent<BoxCollider>();
			// The loop builds Sedan then Suv, so suv ends on the Suv, the type GameSettings loads.
			suv = Build<PlayerVehicle>(go, v => v.vehicleType = type);
		}
		Build<CrashHandling>(new GameObject("crash"));
		cam = Build<CarCameras>(new GameObject("camera"));
		var cameras = new GameObject("cameras");
		// The default pitch of 20 is the angle the camera tests expect it to return to.
		Build<CutsceneAnimations>(cameras, c => c.pitchAngleDef = 20);
		Build<CameraSettingsManager>(cameras);
		game = Build<GameManager>(new GameObject("game"));
		// Runs before the two frames, so subscribers added here see LevelLoaded and VehicleLoaded.
		if (buildScene != null)
			buildScene();
		Host.Frame();
		Host.Frame();
	}

	[Fact]
	public void GameManagerRunsTheLevel()
	{
		var raised = new List<string>();
		Level(() =>
		{
			game.LevelLoaded += () => raised.Add("loaded");
			game.VehicleLoaded += () => raised.Add("vehicle " + game.Vehicle.vehicleType);
			game.GameStarted += () => raised.Add("started");
			game.GameRestart += () => raised.Add("restart");
		});
		Assert.Equal(GameState.Ready, game.GameState);
		game.StartGame();
		Host.Frame(0.5f);
		Host.Frame(0.25f);
		Assert.True(game.IsGameStarted && game.GameState == GameState.Playing);
		// Only frames after StartGame count: 0.5 + 0.25 = 0.75.
		Assert.Equal(0.75f, game.ElapsedTime);
		game.RestartGame();
		Assert.Equal(0f, game.ElapsedTime);
		game.EndGame();
		Assert.False(game.IsGameStarted);
		Assert.Equal(GameState.EndGameAnimation, game.GameState);
		// A restart raises GameRestart and then GameStarted again.
		Assert.Equal(new[] { "loaded", "vehicle Suv", "started", "restart", "started" }, raised);
		Object.Destroy(game.gameObject);
		// Destroying the manager's object clears its Instance.
		Assert.Null(GameManager.Instance);
	}

	[Fact]
	public void HittingAnObstacleLosesTheGame()
	{
		Level();
		var results = new List<CrashHandling.CrashHandlingResult>();
		CrashHandling.Instance.ShouldGameEnd += results.Add;
		game.StartGame();
		// Layer 9 is Obstacle, so this collider counts as a crash.
		var wall = new GameObject("wall") { layer = 9 }.AddComponent<BoxCollider>();
		// The collision is delivered as the engine's message to the Suv's scripts, giving one
		// GameLoose result.
		suv.SendMessage("OnCollisionEnter", new Collision(wall));
		Assert.Equal(new[] { CrashHandling.CrashHandlingResult.GameLoose }, results);
	}

	[Fact]
	public void CarCameraOrbitsBehindTheCarAndGoesBack()
	{
		Level();
		cam.distance = 10;
		cam.yawAngle = 90;
		cam.pitchAngle = 0;
		Host.Frame();
		// Yaw 90, pitch 0 and distance 10 put the camera at x -10, looking along +x toward the car
		// at the origin.
		Assert.True(Vector3.Distance(cam.transform.position, new Vector3(-10, 0, 0)) < 0.001f);
		Assert.True(Vector3.Angle(cam.transform.forward, Vector3.right) < 0.1f);
		CameraSettingsManager.Instance.SetOutsideCameraPosition(RelativeCameraPosition.Back);
		Host.Frame();
		// Back sets yaw 0 and pitch 20: with distance 10 the camera sits at (0, 10·sin 20°,
		// -10·cos 20°), about (0, 3.42, -9.40).
		Assert.True(Vector3.Distance(cam.transform.position, new Vector3(0, 10 * Mathf.Sin(20 * Mathf.Deg2Rad), -10 * Mathf.Cos(20 * Mathf.Deg2Rad))) < 0.001f);
	}

	RampCameraTrigger Ramp()
	{
		return Build<RampCameraTrigger>(new GameObject("ramp trigger"));
	}

	void RunUntil(System.Func<bool> done)
	{
		// At most 500 frames of 0.1 s, 50 s of game time, before the condition must hold.
		for (int i = 0; i < 500 && !done(); i++)
			Host.Frame(0.1f);
		Assert.True(done());
	}

	void Enter(RampCameraTrigger ramp, GameObject car, int frames = 3)
	{
		// The car's collider goes as the message argument, as the engine passes it to
		// OnTriggerEnter.
		ramp.SendMessage("OnTriggerEnter", car.GetComponent<Collider>());
		for (int i = 0; i < frames; i++)
			Host.Frame(0.1f);
	}

	[Fact]
	public void RampTriggerSwingsTheCameraAndBack()
	{
		RampCameraTrigger ramp = null;
		Level(() => ramp = Ramp());
		game.StartGame();
		Enter(ramp, suv.gameObject, 0);
		// Entering while unturned swings yaw below -30 and pitch above 30. Exiting and entering
		// again repeats it, and the final exit brings the camera back to yaw 0, pitch 20.
		RunUntil(() => cam.yawAngle < -30 && cam.pitchAngle > 30);
		ramp.SendMessage("OnTriggerExit", suv.GetComponent<Collider>());
		Host.Frame(0.1f);
		Host.Frame(0.1f);
		Enter(ramp, suv.gameObject, 0);
		RunUntil(() => cam.yawAngle < -30 && cam.pitchAngle > 30);
		ramp.SendMessage("OnTriggerExit", suv.GetComponent<Collider>());
		RunUntil(() => Mathf.Round(cam.yawAngle) == 0 && Mathf.Round(cam.pitchAngle) == 20);

		// Turned around, the car swings the camera the other way: yaw becomes positive.
		suv.transform.rotation = Quaternion.Euler(0, 180, 0);
		Enter(ramp, suv.gameObject);
		Assert.True(cam.yawAngle > 1 && cam.pitchAngle > 20);
		// A crash puts the camera back to yaw 0, pitch 20 at once, without frames.
		suv.SendMessage("OnCollisionEnter", new Collision(new GameObject("wall") { layer = 9 }.AddComponent<BoxCollider>()));
		Assert.Equal(new[] { 0f, 20f }, new[] { cam.yawAngle, cam.pitchAngle });

		Host.Frame(0.1f);
		Enter(ramp, suv.gameObject);
		// A restart during a swing also resets the camera at once.
		game.RestartGame();
		Assert.Equal(new[] { 0f, 20f }, new[] { cam.yawAngle, cam.pitchAngle });
	}

	[Fact]
	public void RampTriggerIgnoresReentryWhileAnimating()
	{
		RampCameraTrigger ramp = null;
		Level(() => ramp = Ramp());
		Enter(ramp, suv.gameObject);
		// Entering again, turned around, while the first swing runs is ignored: yaw still goes
		// below -30, the first swing's direction.
		suv.transform.rotation = Quaternion.Euler(0, 180, 0);
		Enter(ramp, suv.gameObject, 0);
		RunUntil(() => cam.yawAngle < -30);
	}

	[Fact]
	public void RampTriggerLeavesCameraAloneForOtherLayers()
	{
		RampCameraTrigger ramp = null;
		Level(() => ramp = Ramp());
		// The box stays on layer 0, not Vehicle, so ten frames inside the trigger leave the camera
		// at yaw 0, pitch 20.
		var box = new GameObject("box").AddComponent<BoxCollider>();
		Enter(ramp, box.gameObject, 10);
		Assert.Equal(new[] { 0f, 20f }, new[] { cam.yawAngle, cam.pitchAngle });
	}

	[Fact]
	public void RampReturnsToItsPoseAndIsPushedDown()
	{
		Rigidbody body = null;
		Level(() =>
		{
			var go = new GameObject("ramp");
			// This pose, y 1 with no rotation, is what StartGame and RestartGame put back.
			go.transform.localPosition = new Vector3(0, 1, 0);
			body = go.AddComponent<Rigidbody>();
			var place = new GameObject("force place");
			place.transform.SetParent(go.transform);
			// The force place is a child of the ramp.
			Build<RampController>(go, r => r.startForcePlace = place.transform);
		});
		void Displace()
		{
			body.transform.localPosition = new Vector3(5, 5, 5);
			body.transform.localRotation = Quaternion.Euler(30, 0, 0);
			body.velocity = Vector3.one;
			body.AppliedForces.Clear();
		}
		void AssertStoredPose()
		{
			Assert.Equal(new Vector3(0, 1, 0), body.transform.localPosition);
			Assert.Equal(Quaternion.identity, body.transform.localRotation);
			Assert.Equal(Vector3.zero, body.velocity);
		}

		Displace();
		game.StartGame();
		AssertStoredPose();
		// 60 frames at the default frame time are enough for one whole push.
		for (int i = 0; i < 60; i++)
			Host.Frame();
		// One push: 50 forces, each 90% of the one before, the last under 0.5.
		Assert.Equal(50, body.AppliedForces.Count);
		// The forces form -81·0.9^n: n = 48 gives about -0.515 and n = 49 about -0.464, so the
		// push stops after 50 forces.
		Assert.Equal(-81f, body.AppliedForces[0].y, 3);
		Assert.Equal(0.9f * body.AppliedForces[8].y, body.AppliedForces[9].y, 3);
		Assert.True(body.AppliedForces[49].y > -0.5f && body.AppliedForces[48].y < -0.5f);
		// Moved after the push, the ramp is back at y 1 after one frame.
		body.transform.localPosition = Vector3.zero;
		Host.Frame();
		Assert.Equal(new Vector3(0, 1, 0), body.transform.localPosition);

		Displace();
		game.RestartGame();
		AssertStoredPose();
		// A restart restores the pose and pushes again.
		Assert.NotEmpty(body.AppliedForces);
	}

	[Fact]
	public void VehicleIconOfTheLoadedVehicleShows()
	{
		// The icon parent is made before Level, so its children exist when the hud wakes.
		var icons = new GameObject("icons");
		Level(() =>
		{
			foreach (VehicleType type in new[] { VehicleType.Sedan, VehicleType.Suv, VehicleType.Sport })
				new GameObject(type.ToString()).transform.SetParent(icons.transform);
			Build<EnableVehicleIcon>(new GameObject("hud"), e => e.imagesParent = icons.transform);
		});
		var shown = new List<string>();
		foreach (Transform t in icons.transform)
			if (t.gameObject.activeSelf)
				shown.Add(t.name);
		// Only the loaded type's icon, Suv, stays active.
		Assert.Equal(new[] { "Suv" }, shown);
	}
}
