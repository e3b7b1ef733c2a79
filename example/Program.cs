/*
 * Drives the game's scenes from code. Main points persistent data at a temporary folder, deletes
 * any saved garage config, names layers 8 and 9, runs the device measurement, then plays the level
 * and after it the garage. Every scene object is built through Make, which sets a component up on
 * an inactive object before activating it, so each Awake reads filled fields. Level wires the car,
 * cameras, ramp, menus and a small road network, steps frames and prints what changed. Garage
 * builds the vehicle list, picks a colour and saves the config.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Garage;
using ParkingGame;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.Settings;
using ParkingGame.Traffic_v2;
using ParkingGame.TrafficCommon;
using ParkingGame.UI;
using Performance;
using Settings;
using UnityEngine;

/// <summary>
/// Plays the engine's part: builds the level scene and the garage scene in code, as their scene files
/// would, runs frames and prints what each part did.
/// </summary>
static class Program
{
	static void Main()
	{
		// GarageConfigDataManager builds its file path from this folder, so both the first load
		// and the final save use it.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "ParkingGameExample");
		// With no file from an earlier run, GarageConfigDataManager.Load starts from a new
		// GarageConfig.
		File.Delete(Path.Combine(Application.persistentDataPath, GarageConfigDataManager.FileName));
		// TrafficCar's LayerMask.GetMask and CrashHandling's NameToLayer("Obstacle") resolve
		// through these names, so the wall put on layer 9 counts as an obstacle.
		LayerMask.SetLayerName(8, "Vehicle");
		LayerMask.SetLayerName(9, "Obstacle");

		// The menu scene measures the device; the class is kept for the scenes after it.
		Frames(DevicePerformance.Instance.framesToMeasure);
		Console.WriteLine("device: " + DevicePerformance.Instance.PerformanceClass);

		Level();
		Garage();
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Host.Frame();
	}

	/// <summary>Adds a component to a new inactive object, sets it up, then activates the object, as a scene load does.</summary>
	static T Make<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
	{
		var go = new GameObject(name);
		// Deactivating first defers the new component's Awake until SetActive(true) below, after
		// setup has run; TrafficCrossroad's Awake, for example, walks the entries its setup adds.
		go.SetActive(false);
		go.transform.SetParent(parent, false);
		var component = go.AddComponent<T>();
		if (setup != null)
			setup(component);
		go.SetActive(true);
		return component;
	}

	static void Level()
	{
		// GameManager.LoadLevel reads this VehicleType, so Suv selects the Suv PlayerVehicle made
		// below.
		GameSettings.Instance.loadedLevelSettings = new LevelSettings { SceneryName = "CityNight", VehicleType = VehicleType.Suv };
		Make<PlatformParkingManager>("PlatformParkingManager", p =>
		{
			p.enableCarLightsOnSceneries.Add(ScenariesNames.CityNight);
			p.carReflectionProbeSets.Add(new CarReflectionProbeSet { useInSceneries = { ScenariesNames.CityNight }, reflectionProbeType = ReflectionProbeKind.Night });
		});
		Make<DisableOnDevice>("SlowDeviceDecor", d => d.disabledClass = DevicePerformanceClass.Medium_Slow);
		Make<DisableOnAspect>("Banner4x3", d => { d.disableAspect = AdIconScreenVariant.Aspect_16x9; d.obj = d.gameObject; });

		// The player's car, with its lights, flares and probes.
		var car = Make<PlayerVehicle>("Suv", v =>
		{
			v.vehicleType = VehicleType.Suv;
			v.gameObject.layer = 8;
			v.gameObject.AddComponent<Rigidbody>();
			v.gameObject.AddComponent<BoxCollider>();
		});
		var lights = Make<CarLightsController>("Lights", c => c.lights.Add(c.gameObject.AddComponent<Light>()), car.transform);
		var flares = Make<CarLightFlare>("Flares", c => c.flares.Add(c.gameObject.AddComponent<LensFlare>()), car.transform);
		var probes = Make<CarReflectionProbeController>("Probes", c =>
		{
			// Probes are added in the enum's declared order; the print after loading reads index 0
			// as the day probe and index 1 as the night probe.
			foreach (ReflectionProbeKind kind in Enum.GetValues(typeof(ReflectionProbeKind)))
				c.reflectionProbes.Add(new ReflectionProbeType { type = kind, reflectionProbe = new GameObject(kind + "Probe").AddComponent<ReflectionProbe>() });
		}, car.transform);

		Make<CrashHandling>("CrashHandling");
		var cam = Make<CarCameras>("CarCamera");
		Make<CutsceneAnimations>("Cutscenes");
		Make<CameraSettingsManager>("CameraSettings");
		var ramp = Make<RampController>("Ramp", r =>
		{
			r.gameObject.AddComponent<Rigidbody>();
			r.startForcePlace = new GameObject("RampForcePlace").transform;
		});
		var rampTrigger = Make<RampCameraTrigger>("RampTrigger");
		var icons = new GameObject("VehicleIcons").transform;
		foreach (VehicleType type in Enum.GetValues(typeof(VehicleType)))
			new GameObject(type.ToString()).transform.SetParent(icons);
		Make<EnableVehicleIcon>("VehicleIcon", e => e.imagesParent = icons);
		var menus = Make<MenuManager>("Menus");
		Make<HidePMicons>("HidePMicons");
		var timeLabel = Make<Label>("TimeLabel", l =>
		{
			l.gameObject.AddComponent<exSpriteFont>();
			l.textFormat = Label.TextFormat.Time;
		});

		// Traffic: a road to a crossroad with lights, turning left or right there.
		Make<TrafficManager>("TrafficManager", m => m.hornClips.Add(AudioClip.Create("Horn", 22050, 1, 44100, false)));
		// The approach runs 40 units north from the origin; the exits start 5 units either side of
		// x 0 at z 45 and run 40 units west and east.
		var approach = Road(new Vector3(0, 0, 0), new Vector3(0, 0, 40));
		var left = Road(new Vector3(-5, 0, 45), new Vector3(-45, 0, 45));
		var right = Road(new Vector3(5, 0, 45), new Vector3(45, 0, 45));
		// GetCrossroadDirection measures a side against the heading at a group's end: for a
		// heading that rounds to 0, side 1 gives ((1 - 0) % 4 + 4) % 4 = 1, Right, and side 3
		// gives 3, Left.
		left.outgoingSide = 3;
		right.outgoingSide = 1;
		// These connections must exist before the crossroad's Awake, which marks the first point
		// of each group connected to an entry with the crossroad.
		approach.connections.Add(new GroupConnection { group = left });
		approach.connections.Add(new GroupConnection { group = right });
		// Entry 0 is a road from the east and greenEntry starts at 0, so the approach, entry 1,
		// has red; after 6 s Update moves green to index 1 and lets waiting cars on.
		var crossing = Make<TrafficCrossroad>("Crossroad", c =>
		{
			c.entries.Add(Road(new Vector3(45, 0, 40), new Vector3(10, 0, 40)));
			c.entries.Add(approach);
			c.greenTime = 6f;
		});
		var traffic = TrafficCar(approach);

		var game = Make<GameManager>("GameManager");
		// GameManager's Start yields one frame before calling LoadLevel, so Vehicle is set only
		// after the second frame.
		Frames(2);
		Console.WriteLine("level: vehicle " + game.Vehicle.name + " loaded, icon shown: " + string.Join(",", Shown(icons)));
		Console.WriteLine("switches: slow-device decor shown " + (GameObject.Find("SlowDeviceDecor") != null) + ", 16:9 banner hidden " + (GameObject.Find("Banner4x3") == null));
		Console.WriteLine("car lights on " + lights.lights[0].enabled + " (range " + lights.lights[0].range + "), flares on " + flares.flares[0].enabled
			+ ", night probe on " + probes.reflectionProbes[1].reflectionProbe.enabled + ", day probe on " + probes.reflectionProbes[0].reflectionProbe.enabled);

		// Without IsGameStarted set here, CrashHandling would return Continue for the wall hit
		// below.
		game.StartGame();
		var rampBody = ramp.GetComponent<Rigidbody>();
		Frames(1);
		Console.WriteLine("ramp: pushed down with " + rampBody.AppliedForces[0].y + " at start");
		Console.WriteLine("camera: distance " + cam.distance + ", flare brightness " + flares.flares[0].brightness);

		// SendMessage calls the trigger callback directly, with the car's collider as its
		// argument.
		rampTrigger.SendMessage("OnTriggerEnter", car.GetComponent<Collider>());
		Frames(250);
		Console.WriteLine("ramp camera: swung to yaw " + cam.yawAngle.ToString("F1") + ", pitch " + cam.pitchAngle.ToString("F1"));
		rampTrigger.SendMessage("OnTriggerExit", car.GetComponent<Collider>());
		Frames(300);
		Console.WriteLine("ramp camera: eased back to yaw " + cam.yawAngle.ToString("F1") + ", pitch " + cam.pitchAngle.ToString("F1"));

		// The traffic car drives to the crossroad, waits for green and turns.
		string last = null;
		// Drive moves the car before each frame; a line prints only when the state text changes,
		// so each transition shows once.
		for (int i = 0; i < 700; i++)
		{
			Drive(traffic);
			Host.Frame();
			string state = traffic.WaitingOnCrossroad ? "waits at red" : traffic.OnCrossroad ? "on the crossroad, turning " + traffic.CarTurnDirection : "drives";
			if (state != last)
				Console.WriteLine("traffic car at " + traffic.transform.position + ": " + state + " (" + Time.time.ToString("F1") + " s)");
			last = state;
		}
		Vector3 before = traffic.transform.position;
		// The recorder then replays one snapshot per FixedUpdate, newest first, and goes back to
		// Recording once none are left, which ends this loop.
		GameStateRecorder.Instance.Rewind();
		while (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding)
			Host.Frame();
		Console.WriteLine("rewind: traffic car back from " + before + " to " + traffic.transform.position);

		// The game is running, this car is GameManager's Vehicle and the wall is on the Obstacle
		// layer, so HandleCollision reports GameLoose.
		car.SendMessage("OnCollisionEnter", new Collision(Make<BoxCollider>("Wall", w => w.gameObject.layer = 9)));
		game.EndGame();
		Console.WriteLine("crash: game state " + game.GameState + ", camera back to yaw " + cam.yawAngle + ", pitch " + cam.pitchAngle);
		timeLabel.Text = "83.456";
		Console.WriteLine("label: " + timeLabel.Text);
		menus.OpenMenu(Make<MenuWindow>("EndGameMenu"));
		menus.OpenMenu(Make<MenuWindow>("EndScreenCurrencyEnoughMenu"));
		Console.WriteLine("menus: ad icons hidden at " + string.Join(",", Advertising.AdvertIconManager.Instance.HiddenPlacements));
	}

	/// <summary>
	/// Uses activeSelf, so a child counts by its own flag regardless of its parent.
	/// </summary>
	static IEnumerable<string> Shown(Transform parent)
	{
		foreach (Transform t in parent)
			if (t.gameObject.activeSelf)
				yield return t.name;
	}

	static TrafficGroup Road(Vector3 from, Vector3 to)
	{
		return Make<TrafficGroup>("Road", g =>
		{
			g.points.Add(new TrafficPointData { position = from });
			g.points.Add(new TrafficPointData { position = to });
		});
	}

	static TrafficCarBehaviour TrafficCar(TrafficGroup start)
	{
		return Make<TrafficCarBehaviour>("TrafficCar", car =>
		{
			var go = car.gameObject;
			go.AddComponent<Rigidbody>();
			go.AddComponent<AudioSource>();
			go.AddComponent<RouteWrapperBase>().startGroup = start;
			// Layers 8 and 9 give a mask of 256 + 512 = 768.
			car.crashLayer = LayerMask.GetMask("Vehicle", "Obstacle");
			// Rises linearly from 0 at 0 to 15 at 50; 25 gives 7.5.
			car.brakingCurve = AnimationCurve.Linear(0, 0, 50, 15);
			car.wheelColliders = new List<WheelCollider>();
			var visual = go.AddComponent<TrafficCarVisualUpdate>();
			visual.wheelTransforms = new List<Transform>();
			for (int i = 0; i < 4; i++)
			{
				car.wheelColliders.Add(Make<WheelCollider>("Wheel", null, go.transform));
				visual.wheelTransforms.Add(new GameObject("WheelMesh").transform);
			}
			Make<TrafficCarBody>("Body", null, go.transform).visible = true;
		});
	}

	/// <summary>
	/// The engine's vehicle physics, which the stand-in lacks: motor torque speeds the car up, brake torque
	/// slows it, and it turns by its front wheels' steer angle.
	/// </summary>
	static void Drive(TrafficCarBehaviour car)
	{
		// Nothing moves while the recorder rewinds, so replayed poses are not overwritten.
		if (GameStateRecorder.Instance.State != GameStateRecorder.RecorderState.Recording)
			return;
		// Motor torque adds 4 units/s² and brake torque removes 8 units/s², never below 0; with a
		// dt of 0.02 that is +0.08 or -0.16 per call.
		float dt = Time.fixedDeltaTime, speed = car.CarRigidbody.velocity.magnitude;
		if (car.wheelColliders[0].motorTorque > 0)
			speed += 4f * dt;
		if (car.wheelColliders[0].brakeTorque > 0)
			speed = Mathf.Max(0f, speed - 8f * dt);
		// Degrees per second from speed × tan(steer) / 2.5: at 10 units/s and 30°, 10 × 0.577 /
		// 2.5 ≈ 2.31 rad/s ≈ 132°/s.
		float yawRate = speed * (float)Math.Tan(car.wheelColliders[0].steerAngle * Mathf.Deg2Rad) / 2.5f * Mathf.Rad2Deg;
		car.transform.rotation = car.transform.rotation * Quaternion.Euler(0f, yawRate * dt, 0f);
		// Velocity is set along the new heading, so the car never slides sideways, and the
		// position is advanced by hand from it.
		car.CarRigidbody.velocity = car.transform.forward * speed;
		car.transform.position += car.CarRigidbody.velocity * dt;
	}

	static void Garage()
	{
		// Loading the garage scene: the level's objects go.
		Host.Reset();
		// The print below finds this object by its name.
		new GameObject("GarageCamera");
		var picker = Make<GarageColorsList>("ColorPicker", p => p.colors = new[] { Color.white, Color.red, Color.blue });
		Make<GarageManager>("GarageManager", m => m.colorPicker = picker);
		var listObject = new GameObject("GarageVehiclesList");
		// Kept inactive while vehicles are added, so the list's Awake, run at SetActive(true)
		// below, already sees every child vehicle.
		listObject.SetActive(false);
		var list = listObject.AddComponent<GarageVehiclesList>();
		foreach (VehicleType type in Enum.GetValues(typeof(VehicleType)))
		{
			var vehicleObject = new GameObject(type.ToString());
			vehicleObject.transform.SetParent(listObject.transform);
			var vehicle = vehicleObject.AddComponent<GarageVehicle>();
			vehicle.vehicleType = type;
			vehicle.bodyworkGarage = new Material();
			vehicle.bodyworkGameplay = new Material();
			vehicle.defaultColor = Color.white;
			vehicle.carHiddenX = -12f;
			vehicle.wheels = new[] { new GameObject("Wheel").transform };
			vehicle.cameraAnchor = new GameObject("CameraAnchor").transform;
			vehicle.cameraAnchor.position = new Vector3(0f, 2f, -6f);
		}
		listObject.SetActive(true);
		Frames(80);
		Console.WriteLine("garage: shows " + list.CurrentGarageVehicle.vehicleType + " at x " + list.CurrentGarageVehicle.transform.localPosition.x.ToString("F1")
			+ ", camera at " + GameObject.Find("GarageCamera").transform.position);

		GarageVehiclesList.Instance.ShowPrevious();
		Frames(80);
		Console.WriteLine("garage: previous is " + list.CurrentGarageVehicle.vehicleType + " (last " + list.IsSelectedLast() + "), wheels turned "
			+ Quaternion.Angle(Quaternion.identity, list.CurrentGarageVehicle.wheels[0].localRotation).ToString("F0") + " degrees");
		picker.PickColor(2);
		Console.WriteLine("garage: colour 2 picked, garage paint " + list.CurrentGarageVehicle.bodyworkGarage.color + ", game paint " + list.CurrentGarageVehicle.bodyworkGameplay.color);
		// Config loads on first access; with the old file deleted in Main it starts as a new
		// GarageConfig.
		GarageConfigDataManager.Instance.Config.CurrentVehicleType = list.CurrentGarageVehicle.vehicleType;
		// OnApplicationQuit writes Config as XML to the file under persistentDataPath.
		GarageConfigDataManager.Instance.SendMessage("OnApplicationQuit");
		Console.WriteLine("garage: config saved to " + Path.Combine(Application.persistentDataPath, GarageConfigDataManager.FileName));
	}
}
