/*
 * Enables the listed lens flares only when the loaded scenery is in the manager's car-light list
 * and the device is faster than Medium, then sets their brightness each frame inversely to the car
 * camera's distance.
 */
using UnityEngine;
using System.Collections.Generic;
using ParkingGame.Cameras;
using Performance;
using Settings;

public class CarLightFlare : MonoBehaviour
{
	private CarCameras cam;

	public List< LensFlare > flares = new List<LensFlare>();

	private float bright;

	public float brightnessMultiplier = 1f;

	private bool anim;

	void Start()
	{
		anim = false;

		foreach ( LensFlare fl in flares )
		{
			fl.enabled = false;
		}

		foreach ( ScenariesNames scenaryName in PlatformParkingManager.Instance.enableCarLightsOnSceneries )
		{
			if ( scenaryName.ToString() == GameSettings.Instance.loadedLevelSettings.SceneryName )
			{
				if ( DevicePerformance.Instance.ClassSlowerEqual(DevicePerformanceClass.Medium) )
				{
					anim = false;
					foreach ( LensFlare fl in flares )
					{
						fl.enabled = false;
					}
				}
				else
				{
					cam = CameraSettingsManager.Instance.CarCamera;
					anim = true;
					foreach (LensFlare fl in flares)
					{
						fl.enabled = true;
					}
					// Stops at the first matching scenery once flares are on; cam is assigned only
					// here, so Update stays idle otherwise.
					break;
				}

			}
		}
	}

	void Update()
	{
		if ( anim && cam != null && gameObject.activeSelf )
		{
			// At camera distance 10 with multiplier 1, each flare gets 0.5; at distance 2.5 it
			// gets 2.
			bright = 5f/cam.distance * brightnessMultiplier;
			foreach ( LensFlare fl in flares )
			{
				fl.brightness = bright;
			}
		}
	}
}
