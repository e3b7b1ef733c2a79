/*
 * Turns the listed lights on only when the loaded scenery is in the manager's car-light list and
 * the device is faster than Medium.
 */
using System;
using System.Collections.Generic;
using Performance;
using Settings;
using UnityEngine;

public class CarLightsController : MonoBehaviour
{
	public List< Light > lights = new List<Light>();

	void Start ()
	{
		// Starting with all lights off keeps them off when no scenery matches.
		LightsCon(false);

		foreach ( ScenariesNames scenaryName in PlatformParkingManager.Instance.enableCarLightsOnSceneries )
		{
			if ( scenaryName.ToString() == GameSettings.Instance.loadedLevelSettings.SceneryName )
			{
				if ( DevicePerformance.Instance.ClassSlowerEqual(DevicePerformanceClass.Medium) )
				{
					LightsCon(false);
				}
				else
				{
					LightsCon(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Both on and off calls reapply the fixed range, spot angle and intensity.
	/// </summary>
	private void LightsCon(Boolean enable)
	{
		foreach ( Light li in lights )
		{
			li.range = 30f;
			li.spotAngle = 50f;
			li.intensity = 5f;
			li.enabled = enable;

		}
	}
}
