/*
 * Tests for traffic cars driving along point groups, built entirely in code. The constructor names
 * the Vehicle and Obstacle layers and creates the manager, the GameManager and the player, and the
 * helpers build groups, connections and fully equipped cars. Each test builds its roads and cars
 * first, then calls Play or steps frames with Host.Frame, and checks the car's route, velocities,
 * wheel torques, lights and whether it has been taken off the road.
 */
using System.Collections.Generic;
using System.Linq;
using ParkingGame;
using ParkingGame.Gameplay;
using ParkingGame.Traffic_v2;
using ParkingGame.TrafficCommon;
using UnityEngine;
using Xunit;

public class TrafficTests : HostTest
{
	readonly TrafficManager manager;
	readonly PlayerVehicle player;

	// The level (GameManager, the player car on "Vehicle" far behind) and the traffic manager with a 0.1 s horn.
	public TrafficTests()
	{
		// Layers 8 and 9 are named here so that LayerMask.GetMask in Car resolves them. The crash
		// test moves its wall onto layer 9 to make it count.
		LayerMask.SetLayerName(8, "Vehicle");
		LayerMask.SetLayerName(9, "Obstacle");
		manager = new GameObject("TrafficManager").AddComponent<TrafficManager>();
		// 4410 samples at 44100 Hz make the clip's length.
		manager.hornClips.Add(AudioClip.Create("Horn", 4410, 1, 44100, false));
		new GameObject("GameManager").AddComponent<GameManager>();
		player = Box("Player", new Vector3(0, 0, -50)).gameObject.AddComponent<PlayerVehicle>();
		player.gameObject.layer = 8;
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
			Host.Frame();
	}

	// Cars get inited and the level loaded; then the game starts.
	static void Play()
	{
		Frames(2);
		GameManager.Instance.StartGame();
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True(Vector3.Distance(expected, actual) < 0.001f, expected + " != " + actual);
	}

	static Rigidbody Box(string name, Vector3 at)
	{
		var go = new GameObject(name);
		go.transform.position = at;
		go.AddComponent<BoxCollider>();
		return go.AddComponent<Rigidbody>();
	}

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static TrafficPointData P(float x, float z, TransitionType type = TransitionType.Line, Vector3 c1 = default(Vector3), Vector3 c2 = default(Vector3))
	{
		return new TrafficPointData { position = new Vector3(x, 0, z), transitionType = type, curvePoint1 = c1, curvePoint2 = c2 };
	}

	/// <summary>
	/// The object stays inactive until the points list is assigned, because Unity defers the
	/// component's startup until activation. The yaw turns the group about Y, so a yaw of 90 makes
	/// the route face +X.
	/// </summary>
	static TrafficGroup Group(Vector3 at, float yaw, params TrafficPointData[] points)
	{
		var go = new GameObject("Group");
		go.SetActive(false);
		go.transform.position = at;
		go.transform.rotation = Quaternion.Euler(0, yaw, 0);
		var group = go.AddComponent<TrafficGroup>();
		group.points = points.ToList();
		go.SetActive(true);
		return group;
	}

	static TrafficGroup Straight()
	{
		return Group(Vector3.zero, 0, P(0, 0), P(0, 100));
	}

	/// <summary>
	/// Connections are appended in argument order, and Fork relies on that order to match exits
	/// with their sides.
	/// </summary>
	static void Connect(TrafficGroup from, params TrafficGroup[] to)
	{
		from.connections.AddRange(to.Select(g => new GroupConnection { group = g }));
	}

	// A traffic car on "Vehicle": four wheels with meshes, lights, a body, its route from start.
	static TrafficCarBehaviour Car(TrafficGroup start, RouteStartTrigger trigger = null)
	{
		var go = new GameObject("Car");
		go.SetActive(false);
		go.layer = 8;
		go.AddComponent<Rigidbody>();
		go.AddComponent<AudioSource>();
		var car = go.AddComponent<TrafficCarBehaviour>();
		// Crashes count only against layers 8 and 9. The braking curve rises linearly from 0 at 0
		// to 20 at 100.
		car.crashLayer = LayerMask.GetMask("Vehicle", "Obstacle");
		car.brakingCurve = AnimationCurve.Linear(0, 0, 100, 20);
		car.wheelColliders = new List<WheelCollider>();
		var visual = go.AddComponent<TrafficCarVisualUpdate>();
		visual.wheelTransforms = new List<Transform>();
		for (int i = 0; i < 4; i++)
		{
			car.wheelColliders.Add(Child(go, "Wheel").AddComponent<WheelCollider>());
			visual.wheelTransforms.Add(Child(go, "WheelMesh").transform);
		}
		visual.leftLight = Child(go, "Left");
		visual.rightLight = Child(go, "Right");
		visual.stopLights = Child(go, "Stop");
		Child(go, "Body").AddComponent<TrafficCarBody>();
		var route = go.AddComponent<RouteWrapperBase>();
		route.startGroup = start;
		route.startTrigger = trigger;
		go.SetActive(true);
		return car;
	}

	[Fact]
	public void Manager_StartsCarsOnTheirRoutes_GivesHorns_AndTakesCarsOff()
	{
		// The group sits at x=10 turned 90 degrees, so its first point lands at (10,0,0) facing
		// Vector3.right, and the car is placed there after one frame.
		var car = Car(Group(new Vector3(10, 0, 0), 90, P(0, 0), P(0, 20)));
		Frames(1);
		Assert.True(car.Initialized);
		Near(new Vector3(10, 0, 0), car.transform.position);
		Near(Vector3.right, car.transform.forward);
		Assert.Contains(car.HornAudioSource.clip, manager.hornClips);
		manager.DisableVehicle(car, false);
		Assert.False(car.Initialized);
		Assert.False(car.gameObject.activeSelf);
	}

	[Fact]
	public void Car_TakesPoints_Steers_SetsTorques_AndSlowsBeforeATurn()
	{
		var road = Group(Vector3.zero, 0, P(0, 0), P(0, 20), P(10, 30, TransitionType.CurveBezier3, new Vector3(-5, 0, 0), new Vector3(0, 0, 5)));
		var car = Car(road);
		Play();
		// One unit left of the line x=0, the front wheels (0 and 1) steer to positive angles.
		car.transform.position = new Vector3(-1, 0, 2);
		Frames(2);
		Assert.True(car.wheelColliders[0].steerAngle > 0 && car.wheelColliders[1].steerAngle > 0);
		Assert.Equal(car.MaxVelocity, car.TargetVelocity);
		Assert.Equal(car.motorTorque, car.wheelColliders[1].motorTorque);
		// At 30, above its maximum, the car cuts motor torque and brakes, with the rear wheel
		// index 3 carrying brakeTorque.
		car.CarRigidbody.velocity = Vector3.forward * 30;
		Frames(1);
		Assert.Equal(0, car.wheelColliders[0].motorTorque);
		Assert.Equal(car.brakeTorque, car.wheelColliders[3].brakeTorque);
		car.CarRigidbody.velocity = Vector3.zero;
		// At z=15, five units short of the curve's start at z=20, the route already ends at the
		// curve point and the target drops to maxVelocityOnCurve.
		car.transform.position = new Vector3(0, 0, 15);
		Frames(2);
		Assert.Same(road.points[2], car.route.Last());
		Assert.Equal(car.maxVelocityOnCurve, car.TargetVelocity);
	}

	[Fact]
	public void PathSearch_FindsThePlaceOnLineBezier2AndBezier3Segments()
	{
		var road = Group(new Vector3(50, 0, 0), 0, P(0, 0), P(0, 10), P(10, 20, TransitionType.CurveBezier2, new Vector3(50, 0, 20)),
			P(20, 30, TransitionType.CurveBezier3, new Vector3(0, 0, -5), new Vector3(5, 0, 0)), P(20, 40));
		var car = Car(road);
		Play();
		var p = road.points.Select(x => x.cachedGlobalPosition).ToArray();
		// Each expected spot lies 80% along one segment. The Bezier2 control is passed as given,
		// while the Bezier3 controls are offsets added to the segment's end points.
		var at80 = new[]
		{
			Vector3.Lerp(p[0], p[1], 0.8f),
			TrafficUtils.Bezier2(p[1], p[2], road.points[2].curvePoint1, 0.8f),
			TrafficUtils.Bezier3(p[2], p[3], p[2] + road.points[3].curvePoint2, p[3] + road.points[3].curvePoint1, 0.8f)
		};
		// At 80% of segment k the route still begins at point k, and on point k+1 it moves on to
		// that point.
		for (int k = 0; k < 3; k++)
		{
			car.transform.position = at80[k];
			Frames(2);
			Assert.Same(road.points[k], car.route[0]);
			car.transform.position = p[k + 1];
			Frames(1);
			Assert.Same(road.points[k + 1], car.route[0]);
		}
	}

	[Fact]
	public void Crossroad_StopsTheCarOnRed_LetsItOnWhenGreen_UntilTheNextGroup()
	{
		var entry = Group(Vector3.zero, 0, P(0, 0), P(0, 20));
		var left = Group(Vector3.zero, 0, P(-5, 25), P(-25, 25));
		var right = Group(Vector3.zero, 0, P(5, 25), P(25, 25));
		left.outgoingSide = 3;
		right.outgoingSide = 1;
		Connect(entry, left, right);
		var go = new GameObject("Crossroad");
		go.SetActive(false);
		var crossroad = go.AddComponent<TrafficCrossroad>();
		// The entry under test is the second of two entries. The green phase lasts one second.
		crossroad.entries = new List<TrafficGroup> { Group(new Vector3(30, 0, 20), 270, P(0, 0), P(0, 20)), entry };
		crossroad.greenTime = 1;
		go.SetActive(true);
		var car = Car(entry);
		Play();
		// Five units before the entry's end at z=20, the car waits with a target speed of 0 while
		// the light is not green for it.
		car.transform.position = new Vector3(0, 0, 15);
		Frames(2);
		Assert.True(car.Braking && car.WaitingOnCrossroad);
		Assert.Equal(0, car.TargetVelocity);
		// The exit is chosen by the car, so the test reads which group's first point ends the
		// route. Side 3 means Left and side 1 means Right.
		var next = car.route.Last() == left.points[0] ? left : right;
		Assert.Equal(next == left ? Direction.Left : Direction.Right, car.CarTurnDirection);
		// A single one-second frame covers greenTime, and after it the car drives onto the
		// crossroad and joins its cars list.
		Host.Frame(1);
		Assert.False(car.Braking);
		Assert.True(car.OnCrossroad);
		Assert.Contains(car, crossroad.cars);
		car.transform.position = entry.points[1].cachedGlobalPosition;
		Frames(1);
		car.transform.position = next.points[0].cachedGlobalPosition;
		Frames(2);
		Assert.False(car.OnCrossroad);
		Assert.Empty(crossroad.cars);
		Assert.Equal(Direction.None, car.CarTurnDirection);
	}

	// A car on a group ending in three exits: left, straight, right.
	static TrafficCarBehaviour Fork(out List<GroupConnection> exits)
	{
		var road = Group(Vector3.zero, 0, P(0, 0), P(0, 20));
		// Sides 3, 0 and 1 give exits 0, 1 and 2 the directions left, straight and right.
		var sides = new[] { 3, 0, 1 };
		Connect(road, sides.Select(s => Group(Vector3.zero, 0, P(0, 30))).ToArray());
		for (int i = 0; i < 3; i++)
			road.connections[i].group.outgoingSide = sides[i];
		exits = road.connections;
		var car = Car(road);
		Frames(1);
		return car;
	}

	static List<int> Decide(TrafficCarBehaviour car, List<GroupConnection> exits, int n)
	{
		var made = new List<int>();
		for (int i = 0; i < n; i++)
		{
			// Resetting to -1 before each call ensures every recorded value was written by
			// GetCrossRoadDirection.
			car.RouteWrapper.nextCrossroadDirection = -1;
			car.GetCrossRoadDirection(exits);
			made.Add(car.RouteWrapper.nextCrossroadDirection);
		}
		return made;
	}

	[Fact]
	public void TurnDecisions_AreReplayedFromTheCache_WhenLastDecisionIndexIsSetBack()
	{
		var car = Fork(out var exits);
		var made = Decide(car, exits, 6);
		car.LastDecisionIndex = 0;
		Assert.Equal(made, Decide(car, exits, 6));
	}

	[Fact]
	public void ReplayedDirection_OutOfRange_FallsBackToTheFirstExit()
	{
		var car = Fork(out var exits);
		// The replay is set to start at the first decision that chose exit 2. With only two exits,
		// index 2 is out of range, so exit 0 is used, and its side 3 gives Left.
		car.LastDecisionIndex = Decide(car, exits, 10).IndexOf(2);
		Assert.Equal(new List<int> { 0 }, Decide(car, exits.Take(2).ToList(), 1));
		Assert.Equal(Direction.Left, car.CarTurnDirection);
	}

	[Fact]
	public void DeadEnd_StoppedCarOffScreenForASecond_IsTakenOffTheRoad()
	{
		var car = Car(Group(Vector3.zero, 0, P(0, 0), P(0, 20)));
		Play();
		// Two units before the group's end at z=20, with no connections, the car stops there.
		car.transform.position = new Vector3(0, 0, 18);
		Frames(40);
		Assert.True(car.gameObject.activeSelf);
		// While the body is reported visible the car stays, even after 70 frames stopped. One
		// frame after it turns invisible, it is removed and uninitialized.
		car.CarBody.SendMessage("OnBecameVisible");
		Frames(30);
		Assert.True(car.gameObject.activeSelf);
		car.CarBody.SendMessage("OnBecameInvisible");
		Frames(1);
		Assert.False(car.gameObject.activeSelf);
		Assert.False(car.Initialized);
	}

	[Fact]
	public void TriggeredStart_WaitsForThePlayerVehicleToEnterTheStartTrigger()
	{
		var trigger = new GameObject("StartTrigger").AddComponent<RouteStartTrigger>();
		var car = Car(Straight(), trigger);
		Play();
		Frames(3);
		Assert.True(car.TriggeredStart);
		Assert.Equal(0, car.wheelColliders[0].motorTorque);
		// Only the player vehicle's collider entering the trigger releases the car, and one frame
		// later the motor torque is applied.
		trigger.SendMessage("OnTriggerEnter", player.GetComponent<BoxCollider>());
		Frames(1);
		Assert.Equal(car.motorTorque, car.wheelColliders[0].motorTorque);
	}

	[Fact]
	public void Obstacles_SetTheTargetSpeed_AndThePlayerIsHonkedAtOncePerTimeBetweenHorn()
	{
		var car = Car(Straight());
		Play();
		var other = Box("OtherCar", new Vector3(0, 0, 12));
		other.gameObject.layer = 8;
		// An obstacle moving at 4 ahead of a car moving at 5 makes the car's target 4. A stopped
		// obstacle makes it 0.
		other.velocity = Vector3.forward * 4;
		car.CarRigidbody.velocity = Vector3.forward * 5;
		Frames(5);
		Assert.Equal(4, car.TargetVelocity);
		other.velocity = Vector3.zero;
		Frames(1);
		Assert.Equal(0, car.TargetVelocity);
		other.velocity = Vector3.forward * 4;
		// Three units closer, at z=9, the target stays 0 even though the obstacle moves at 4
		// again.
		other.position = new Vector3(0, 0, 9);
		Frames(1);
		Assert.Equal(0, car.TargetVelocity);

		Object.Destroy(other.gameObject);
		player.transform.position = new Vector3(0, 0, 9);
		player.transform.rotation = Quaternion.Euler(0, 90, 0);
		int honks = 0;
		bool was = false;
		// Honks are counted on false-to-true edges of isPlaying, so one clip that spans several
		// frames counts once.
		for (int i = 0; i < 300; i++)
		{
			Host.Frame();
			honks += car.HornAudioSource.isPlaying && !was ? 1 : 0;
			was = car.HornAudioSource.isPlaying;
		}
		// 6 s: at once, and again timeBetweenHorn (5 s) later
		Assert.Equal(2, honks);
	}

	[Fact]
	public void Crash_OnCrashLayerOnly_Blinks_AndTheBodyTakesTheCarOffOutOfView()
	{
		var car = Car(Straight());
		var visual = car.GetComponent<TrafficCarVisualUpdate>();
		Play();
		var wall = Box("Wall", new Vector3(0, 0, -20)).GetComponent<BoxCollider>();
		// The wall first sits on layer 0, outside crashLayer, so the collision is ignored until
		// the wall moves to layer 9.
		car.SendMessage("OnCollisionEnter", new Collision(wall));
		Assert.False(car.Crashed);
		wall.gameObject.layer = 9;
		car.SendMessage("OnCollisionEnter", new Collision(wall));
		Assert.True(car.Crashed);
		Assert.Equal(0.5f, car.CarRigidbody.drag);
		car.CarBody.SendMessage("OnBecameVisible");
		Frames(26);
		Assert.Equal(0, car.TargetVelocity);
		// After the crash the target speed is 0 and both turn lights are on together.
		Assert.True(visual.leftLight.activeSelf && visual.rightLight.activeSelf);
		// A brief invisible moment followed by visibility again does not remove the car, and 200
		// visible frames leave it on the road.
		car.CarBody.SendMessage("OnBecameInvisible");
		car.CarBody.SendMessage("OnBecameVisible");
		Frames(200);
		Assert.True(car.gameObject.activeSelf);
		car.CarBody.SendMessage("OnBecameInvisible");
		// Once invisible for good, the car is still present after 145 frames and gone within 10
		// more.
		Frames(145);
		Assert.True(car.gameObject.activeSelf);
		Frames(10);
		Assert.False(car.gameObject.activeSelf);
	}

	[Fact]
	public void WheelMeshes_FollowTheColliders_OnlyWhileRecordingVisibleAndInitialized()
	{
		var car = Car(Straight());
		var mesh = car.GetComponent<TrafficCarVisualUpdate>().wheelTransforms[0];
		var wheel = car.wheelColliders[0];
		Frames(1);
		car.CarBody.SendMessage("OnBecameVisible");
		wheel.steerAngle = 20;
		Frames(1);
		Assert.True(mesh.rotation == Quaternion.Euler(0, 20, 0));
		wheel.steerAngle = 30;
		car.CarBody.SendMessage("OnBecameInvisible");
		Frames(1);
		car.CarBody.SendMessage("OnBecameVisible");
		// During the rewind the mesh keeps the recorded 20 degrees. Five frames later it follows
		// the collider's current 30.
		GameStateRecorder.Instance.Rewind();
		Frames(1);
		Assert.True(mesh.rotation == Quaternion.Euler(0, 20, 0));
		Frames(5);
		Assert.True(mesh.rotation == Quaternion.Euler(0, 30, 0));
		// With Initialized false, the mesh ignores the new 40-degree steer.
		car.Initialized = false;
		wheel.steerAngle = 40;
		Frames(1);
		Assert.True(mesh.rotation == Quaternion.Euler(0, 30, 0));
	}

	[Fact]
	public void Blinker_TogglesEveryHalfSecond_OnTheTurnSide()
	{
		var car = Car(Straight());
		var visual = car.GetComponent<TrafficCarVisualUpdate>();
		car.CarBody.SendMessage("OnBecameVisible");
		Frames(1);
		car.CarTurnDirection = Direction.Left;
		var left = new List<bool>();
		for (int i = 0; i < 4; i++)
		{
			// Four half-second frames make the left light alternate off, on, off, on, while the
			// right light stays off.
			Host.Frame(0.5f);
			left.Add(visual.leftLight.activeSelf);
			Assert.False(visual.rightLight.activeSelf);
		}
		Assert.Equal(new List<bool> { false, true, false, true }, left);
	}

	[Fact]
	public void BrakeLights_AreOnWhileBrakingOrBlocked_TowardATargetSpeedAboveZero()
	{
		var car = Car(Straight());
		var stop = car.GetComponent<TrafficCarVisualUpdate>().stopLights;
		car.CarBody.SendMessage("OnBecameVisible");
		Frames(1);
		// Each tuple is braking, obstacle, target speed and expected light. With a target of 0 the
		// light stays off even when braking and blocked.
		foreach (var (braking, obstacle, target, on) in new[] { (true, false, 5f, true), (false, true, 5f, true), (true, true, 0f, false), (false, false, 5f, false) })
		{
			car.Braking = braking;
			car.ObstacleDetected = obstacle;
			car.TargetVelocity = target;
			Frames(1);
			Assert.Equal(on, stop.activeSelf);
		}
	}

	[Fact]
	public void Rewind_PlaysTheLastPosesBackNewestFirst_WithTheCarsPaused()
	{
		var recorder = GameStateRecorder.Instance;
		// A 0.1 s record window holds five frames here, so the rewind replays z 8 down to 4.
		recorder.recordSeconds = 0.1f;
		var car = Car(Straight());
		Play();
		for (int z = 1; z <= 8; z++)
		{
			car.transform.position = new Vector3(0, 0, z);
			Frames(1);
		}
		recorder.Rewind();
		var replay = new List<float>();
		// While rewinding, CarPosition stays at 8 even as the transform moves back. After the
		// rewind it reads 4.
		while (recorder.State == GameStateRecorder.RecorderState.Rewinding)
		{
			Assert.Equal(8, car.CarPosition.z);
			Frames(1);
			replay.Add(car.transform.position.z);
		}
		Assert.Equal(new List<float> { 8, 7, 6, 5, 4 }, replay);
		Assert.Equal(4, car.CarPosition.z);
	}
}
