/*
 * Tests of device performance classing and of the components that act on the class, the screen
 * aspect or the loaded scenery. Host.Frame runs frames at a chosen frame time until
 * DevicePerformance.Instance has seen framesToMeasure frames and picks a class. The components
 * then read that class on their next frame. DevicePerformance.Instance and GameSettings.Instance
 * are shared state, and HostTest empties the scene before each test. Components built before a
 * measurement ends see no fast class, and a later measurement classes the device again.
 */
using System.Collections.Generic;
using Performance;
using Settings;
using UnityEngine;
using Xunit;

/// <summary>
/// Class indices run Slow 0, Medium_Slow 1, Medium 2, Fast 3, as the casts in
/// ClassesAreOrderedSlowToFast rely on.
/// </summary>
public class DeviceTests : HostTest
{
	// Runs the frames of one measurement at a frame time: 0.1 s is Slow, 0.04 s Medium_Slow,
	// 0.03 s Medium, 0.01 s Fast.
	static DevicePerformance Measure(float deltaTime)
	{
		DevicePerformance dp = DevicePerformance.Instance;
		// Runs exactly framesToMeasure frames, so the measurement finishes on the last one and the
		// same instance can be measured again at another frame time.
		for (int i = 0; i < dp.framesToMeasure; i++)
			Host.Frame(deltaTime);
		return dp;
	}

	static void LoadScenery(ScenariesNames lit, string loaded)
	{
		// Build activates the manager only after the lit scenery is in its list.
		Build<PlatformParkingManager>(new GameObject("manager"), m => m.enableCarLightsOnSceneries.Add(lit));
		// The loaded scenery is a string that must equal the ScenariesNames member's name, here
		// CityNight.
		GameSettings.Instance.loadedLevelSettings.SceneryName = loaded;
	}

	[Fact]
	public void MeasuresFrameRateThenClassesAndSetsShaders()
	{
		DevicePerformance dp = DevicePerformance.Instance;
		int initialized = 0;
		dp.PerformanceInitialized += () => initialized++;
		// Starting at 1 runs one frame fewer than framesToMeasure, so the class is not set yet and
		// the next frame completes it.
		for (int i = 1; i < dp.framesToMeasure; i++)
			Host.Frame(0.1f);
		Assert.False(dp.IsInitialized);
		Host.Frame(0.1f);
		Assert.True(dp.IsInitialized && dp.ClassSlowerEqual(DevicePerformanceClass.Slow));
		// The event is raised once, on the frame that ends the measurement.
		Assert.Equal(1, initialized);
		dp.SetShaders();
		Assert.Equal(200, Shader.globalMaximumLOD);
	}

	[Fact]
	public void ClassesAreOrderedSlowToFast()
	{
		float[] frameTimes = { 0.1f, 0.04f, 0.03f, 0.01f };
		for (int measured = 0; measured < 4; measured++)
		{
			DevicePerformance dp = Measure(frameTimes[measured]);
			for (int c = 0; c < 4; c++)
				Assert.Equal(measured <= c, dp.ClassSlowerEqual((DevicePerformanceClass)c));
		}
	}

	[Fact]
	public void DisableOnDeviceShowsItsObjectOnceMeasuredFaster()
	{
		var go = new GameObject("fx");
		Build<DisableOnDevice>(go, d => d.disabledClass = DevicePerformanceClass.Medium);
		// A frame before any measurement already hides the object, so an unmeasured device is not
		// treated as faster than Medium.
		Host.Frame(0.01f);
		Assert.False(go.activeSelf);
		Measure(0.01f);
		Assert.True(go.activeSelf);
	}

	[Fact]
	public void DisableOnDeviceRechecksOnClassChange()
	{
		var go = new GameObject("fx");
		Build<DisableOnDevice>(go, d => d.disabledClass = DevicePerformanceClass.Medium_Slow);
		Measure(0.01f);
		Assert.True(go.activeSelf);
		// Each new measurement is re-checked: Slow hides the object again and Fast shows it once
		// more.
		Measure(0.1f);
		Assert.False(go.activeSelf);
		Measure(0.01f);
		Assert.True(go.activeSelf);
	}

	[Fact]
	public void EnableOnDeviceShowsAtOrBelowItsClass()
	{
		Measure(0.04f);
		var shown = new GameObject("shown");
		var hidden = new GameObject("hidden");
		// Starts inactive so the test proves the Medium component turns it on. The Slow one turns
		// its active object off, since Medium_Slow is faster than Slow.
		shown.SetActive(false);
		Build<EnableOnDevice>(new GameObject("a"), e => { e.disabledClass = DevicePerformanceClass.Medium; e.objToEnable.Add(shown); });
		Build<EnableOnDevice>(new GameObject("b"), e => { e.disabledClass = DevicePerformanceClass.Slow; e.objToEnable.Add(hidden); });
		Host.Frame();
		Assert.True(shown.activeSelf);
		Assert.False(hidden.activeSelf);
	}

	[Fact]
	public void SetLightIntensityOnlyAtOrBelowItsClass()
	{
		Measure(0.04f);
		var set = Build<SetLightIntensity>(new GameObject("a"), s => { s.devPerformanceClass = DevicePerformanceClass.Medium; s.lightIntensity = 3; });
		var kept = Build<SetLightIntensity>(new GameObject("b"), s => { s.devPerformanceClass = DevicePerformanceClass.Slow; s.lightIntensity = 3; });
		Host.Frame();
		Assert.Equal(3f, set.GetComponent<Light>().intensity);
		// The component set for Slow leaves the light at intensity 1 on a Medium_Slow device.
		Assert.Equal(1f, kept.GetComponent<Light>().intensity);
	}

	[Fact]
	public void DisableOnAspectHidesOnItsAspect()
	{
		// 1024 by 768 is 4:3, so only the Aspect_4x3 component hides its object.
		Screen.SetResolution(1024, 768, true);
		var hidden = new GameObject("hidden");
		var kept = new GameObject("kept");
		Build<DisableOnAspect>(new GameObject("a"), d => { d.disableAspect = AdIconScreenVariant.Aspect_4x3; d.obj = hidden; });
		Build<DisableOnAspect>(new GameObject("b"), d => { d.disableAspect = AdIconScreenVariant.Aspect_16x9; d.obj = kept; });
		Host.Frame();
		Assert.False(hidden.activeSelf);
		Assert.True(kept.activeSelf);
	}

	[Fact]
	public void CarLightsOnOnlyInListedSceneryOnFastDevice()
	{
		Measure(0.01f);
		LoadScenery(ScenariesNames.CityNight, "CityNight");
		var lit = new GameObject("lit").AddComponent<Light>();
		Build<CarLightsController>(new GameObject("car"), c => c.lights.Add(lit));
		Host.Frame();
		Assert.True(lit.enabled);
		// On a Fast device in a listed scenery, the light is switched on with range 30, spot angle
		// 50 and intensity 5.
		Assert.Equal(new[] { 30f, 50f, 5f }, new[] { lit.range, lit.spotAngle, lit.intensity });

		// City is not in the manager's list, so a car built now leaves its light off.
		GameSettings.Instance.loadedLevelSettings.SceneryName = "City";
		var unlit = new GameObject("unlit").AddComponent<Light>();
		Build<CarLightsController>(new GameObject("car2"), c => c.lights.Add(unlit));
		Host.Frame();
		Assert.False(unlit.enabled);
	}

	[Fact]
	public void CarLightFlareFollowsCameraDistance()
	{
		Measure(0.01f);
		LoadScenery(ScenariesNames.CityNight, "CityNight");
		var cam = new GameObject("camera").AddComponent<ParkingGame.Cameras.CarCameras>();
		cam.distance = 10;
		new GameObject("cameras").AddComponent<ParkingGame.Cameras.CameraSettingsManager>();
		var flare = new GameObject("flare").AddComponent<LensFlare>();
		Build<CarLightFlare>(new GameObject("car"), f => { f.flares.Add(flare); f.brightnessMultiplier = 2; });
		Host.Frame();
		Assert.True(flare.enabled);
		// With multiplier 2, a camera distance of 10 gives brightness 1. At a quarter of the
		// distance (2.5) the brightness is four times as high (4), updated on the next frame.
		Assert.Equal(1f, flare.brightness, 4);
		cam.distance = 2.5f;
		Host.Frame();
		Assert.Equal(4f, flare.brightness, 4);
	}

	[Fact]
	public void CarReflectionProbesOfTheScenerysSetTurnOnAboveSlow()
	{
		Build<PlatformParkingManager>(new GameObject("manager"), m =>
		{
			// Each set names the sceneries it serves: Day for City, Night for CityNight.
			m.carReflectionProbeSets.Add(new CarReflectionProbeSet { useInSceneries = { ScenariesNames.City }, reflectionProbeType = ReflectionProbeKind.Day });
			m.carReflectionProbeSets.Add(new CarReflectionProbeSet { useInSceneries = { ScenariesNames.CityNight }, reflectionProbeType = ReflectionProbeKind.Night });
		});
		GameSettings.Instance.loadedLevelSettings.SceneryName = "CityNight";
		var probes = new List<ReflectionProbe>();
		// Builds a fresh car each call. probes[0] is its Day probe and probes[1] its Night probe.
		void Car()
		{
			probes.Clear();
			Build<CarReflectionProbeController>(new GameObject("car"), c =>
			{
				foreach (ReflectionProbeKind kind in new[] { ReflectionProbeKind.Day, ReflectionProbeKind.Night })
				{
					probes.Add(new GameObject(kind.ToString()).AddComponent<ReflectionProbe>());
					c.reflectionProbes.Add(new ReflectionProbeType { type = kind, reflectionProbe = probes[probes.Count - 1] });
				}
			});
			Host.Frame();
		}

		// On a Slow device neither probe turns on.
		Measure(0.1f);
		Car();
		Assert.False(probes[0].enabled || probes[1].enabled);
		// On a Medium_Slow device only the Night probe, the set for the loaded CityNight, turns
		// on.
		Measure(0.04f);
		Car();
		Assert.False(probes[0].enabled);
		Assert.True(probes[1].enabled);
	}
}
