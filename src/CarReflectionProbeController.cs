/*
 * Disables all of the car's reflection probes, then, unless the device is Slow or slower, enables
 * those whose type matches any manager probe set listing the loaded scenery.
 */
using System.Collections.Generic;
using Performance;
using Settings;
using UnityEngine;

public class CarReflectionProbeController : MonoBehaviour
{
	public List<ReflectionProbeType> reflectionProbes = new List<ReflectionProbeType>();

	void Start ()
	{
		DisableAll();

		if ( DevicePerformance.Instance.ClassSlowerEqual( DevicePerformanceClass.Slow ) )
		{
			return;
		}

		foreach ( CarReflectionProbeSet cs in PlatformParkingManager.Instance.carReflectionProbeSets )
		{
			foreach ( ScenariesNames scenaryName in cs.useInSceneries )
			{
				if ( scenaryName.ToString() == GameSettings.Instance.loadedLevelSettings.SceneryName )
				{
					foreach ( ReflectionProbeType pr in reflectionProbes )
					{
						// Several sets can list the same scenery, so probes of more than one type
						// may end up enabled.
						if ( pr.type == cs.reflectionProbeType )
						{
							pr.reflectionProbe.enabled = true;
						}
					}
				}
			}
		}
	}

	private void DisableAll()
	{
		foreach ( ReflectionProbeType pr in reflectionProbes )
		{
			pr.reflectionProbe.enabled = false;
		}
	}
}
