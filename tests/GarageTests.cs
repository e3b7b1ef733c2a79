/*
 * Tests the garage: its config saved to and read back from a file, the vehicle list's browsing,
 * slide-in and camera, and colour picking. Each test gets its own temporary persistentDataPath,
 * deleted in Dispose. Garage builds the scene with the list's object inactive and activates it
 * after every vehicle is set up, so the list starts with all its vehicles. The config is saved
 * when OnApplicationQuit reaches the config manager's object, and a Host.Reset followed by a new
 * Instance loads it again.
 */
using System;
using System.IO;
using Garage;
using UnityEngine;
using Xunit;

public class GarageTests : HostTest, IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own random folder.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

	public GarageTests()
	{
		// Runs after the base constructor's Host.Reset, so the path is set on the fresh scene.
		Application.persistentDataPath = dir;
	}

	public void Dispose()
	{
		if (Directory.Exists(dir))
			Directory.Delete(dir, true);
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
			Host.Frame();
	}

	static void Quit()
	{
		// This message is what writes the config file, as the first two tests check.
		GarageConfigDataManager.Instance.gameObject.SendMessage("OnApplicationQuit");
	}

	// The garage scene: camera, colour picker (ids 1 red, 2 blue) and the list, one vehicle a type,
	// hidden at x -10, shown at x 0.
	static GarageVehiclesList Garage(params VehicleType[] types)
	{
		// The camera is found again by this name in the slide-in test.
		new GameObject("GarageCamera");
		var picker = new GameObject("Colors").AddComponent<GarageColorsList>();
		// Index 0 is white; picking id 0 gives the vehicle's defaultColor, green, as the last test
		// shows.
		picker.colors = new[] { Color.white, Color.red, Color.blue };
		new GameObject("GarageManager").AddComponent<GarageManager>().colorPicker = picker;
		var go = new GameObject("GarageVehiclesList");
		go.SetActive(false);
		var list = go.AddComponent<GarageVehiclesList>();
		for (int i = 0; i < types.Length; i++)
		{
			var carObject = new GameObject(types[i].ToString());
			// Parented before the vehicle component is added, so it is the list's child when the
			// list wakes.
			carObject.transform.SetParent(go.transform);
			var car = carObject.AddComponent<GarageVehicle>();
			car.vehicleType = types[i];
			car.bodyworkGarage = new Material();
			car.bodyworkGameplay = new Material();
			car.defaultColor = Color.green;
			car.carHiddenX = -10;
			car.wheels = new[] { new GameObject("Wheel").transform };
			car.cameraAnchor = new GameObject("Anchor").transform;
			// Each anchor's x is the vehicle's index, so anchors differ between vehicles.
			car.cameraAnchor.position = new Vector3(i, 2, -5);
		}
		go.SetActive(true);
		return list;
	}

	[Fact]
	public void Config_StartsFreshWithoutAFile_AndIsSavedOnQuit()
	{
		Assert.Empty(GarageConfigDataManager.Instance.Config.vehicles);
		Quit();
		// The file name comes from GarageConfigDataManager.FileName inside the temporary folder.
		Assert.True(File.Exists(Path.Combine(dir, GarageConfigDataManager.FileName)));
	}

	[Fact]
	public void SavedConfig_IsReadBack()
	{
		var config = GarageConfigDataManager.Instance.Config;
		config.CurrentVehicleType = VehicleType.Pickup;
		config.GetSerializableParameters(VehicleType.Suv).currentColorID = 2;
		Quit();
		Host.Reset();
		// Set again after this reset, as the constructor does after the base constructor's reset.
		Application.persistentDataPath = dir;
		config = GarageConfigDataManager.Instance.Config;
		Assert.Equal(VehicleType.Pickup, config.CurrentVehicleType);
		Assert.Equal(2, config.GetSerializableParameters(VehicleType.Suv).currentColorID);
	}

	[Fact]
	public void Garage_OpensOnTheSavedVehicle_OrTheFirstWhenItIsMissing()
	{
		var config = GarageConfigDataManager.Instance.Config;
		config.CurrentVehicleType = VehicleType.Pickup;
		config.GetSerializableParameters(VehicleType.Pickup).currentColorID = 2;
		var list = Garage(VehicleType.Sedan, VehicleType.Pickup);
		Host.Frame();
		// The vehicle holds the very parameters object the config has for its type, not a copy.
		Assert.Same(config.GetSerializableParameters(VehicleType.Sedan), list.GetGarageVehicleOfVehicleType(VehicleType.Sedan).serializableParameters);
		Assert.Equal(VehicleType.Pickup, list.CurrentGarageVehicle.vehicleType);
		// Colour id 2 is blue in the picker's array.
		Assert.Equal(Color.blue, list.CurrentGarageVehicle.bodyworkGarage.color);

		Host.Reset();
		// Sport is not in this garage, so the list opens on its first vehicle, Hatchback.
		GarageConfigDataManager.Instance.Config.CurrentVehicleType = VehicleType.Sport;
		list = Garage(VehicleType.Hatchback, VehicleType.Suv);
		Host.Frame();
		Assert.Equal(VehicleType.Hatchback, list.CurrentGarageVehicle.vehicleType);
	}

	[Fact]
	public void Browsing_AnswersAsNamed()
	{
		var list = Garage(VehicleType.Sedan, VehicleType.Pickup, VehicleType.Sport);
		Host.Frame();
		Assert.True(list.IsSelectedFirst());
		list.ShowNext();
		Assert.Equal(VehicleType.Pickup, list.CurrentGarageVehicle.vehicleType);
		Assert.False(list.IsSelectedFirst() || list.IsSelectedLast());
		Assert.True(list.TryShowSpecificVehicle(VehicleType.Sport));
		Assert.True(list.IsSelectedLast());
		// Suv is not in the list, so the call returns false and Sport stays selected.
		Assert.False(list.TryShowSpecificVehicle(VehicleType.Suv));
		list.ShowPrevious();
		Assert.Equal(VehicleType.Pickup, list.CurrentGarageVehicle.vehicleType);
		Assert.Equal(VehicleType.Sport, list.GetGarageVehicleOfVehicleType(VehicleType.Sport).vehicleType);
		Assert.Null(list.GetGarageVehicleOfVehicleType(VehicleType.Suv));
	}

	[Fact]
	public void Browsing_WrapsAtBothEnds()
	{
		var list = Garage(VehicleType.Sedan, VehicleType.Pickup, VehicleType.Sport);
		Host.Frame();
		list.ShowPrevious();
		// Going back from the first vehicle wraps to the last, and going forward from the last
		// wraps to the first.
		Assert.Equal(VehicleType.Sport, list.CurrentGarageVehicle.vehicleType);
		list.ShowNext();
		Assert.Equal(VehicleType.Sedan, list.CurrentGarageVehicle.vehicleType);
	}

	[Fact]
	public void ShownVehicleSlidesIn_TurnsWheels_MovesCamera_HiddenOneGoesBack()
	{
		var list = Garage(VehicleType.Sedan, VehicleType.Pickup);
		// 300 default frames are enough for a slide to settle.
		Frames(300);
		var sedan = list.CurrentGarageVehicle;
		Assert.Equal(0f, sedan.transform.localPosition.x);
		list.ShowNext();
		var pickup = list.CurrentGarageVehicle;
		// The newly shown vehicle starts at carHiddenX, -10, before sliding in.
		Assert.Equal(-10f, pickup.transform.localPosition.x);
		Frames(300);
		Assert.Equal(0f, pickup.transform.localPosition.x);
		// After the slide, the shown vehicle's wheel has turned 170 degrees about x, the camera
		// sits on its anchor, and the sedan is back at -10 with unturned wheels.
		Assert.True(Quaternion.Angle(Quaternion.Euler(170, 0, 0), pickup.wheels[0].localRotation) < 0.1f);
		Assert.True(Vector3.Distance(pickup.cameraAnchor.position, GameObject.Find("GarageCamera").transform.position) < 0.001f);
		Assert.Equal(-10f, sedan.transform.localPosition.x);
		Assert.True(Quaternion.Angle(Quaternion.identity, sedan.wheels[0].localRotation) < 0.1f);
	}

	[Fact]
	public void PickedColour_RecoloursTheCurrentVehicle_AndIsKept()
	{
		var list = Garage(VehicleType.Sedan, VehicleType.Pickup);
		Host.Frame();
		Assert.Same(list, GarageVehiclesList.Instance);
		var car = list.CurrentGarageVehicle;
		// Picking id 2 recolours both bodywork materials and stores the id under the current
		// vehicle's type.
		GarageManager.Instance.colorPicker.PickColor(2);
		Assert.Equal(Color.blue, car.bodyworkGarage.color);
		Assert.Equal(Color.blue, car.bodyworkGameplay.color);
		Assert.Equal(2, GarageConfigDataManager.Instance.Config.GetSerializableParameters(VehicleType.Sedan).currentColorID);
		GarageManager.Instance.colorPicker.PickColor(0);
		Assert.Equal(Color.green, car.bodyworkGameplay.color);
	}
}
