/*
 * Works opposite to a disable switch: at Start it activates every listed object when the device
 * class is at or below disabledClass, and deactivates them otherwise. The check runs only once.
 */
using UnityEngine;
using System.Collections.Generic;
using ParkingGame.Gameplay;
using Performance;
using ParkingGame.Settings;

public class EnableOnDevice : MonoBehaviour
{
	public DevicePerformanceClass disabledClass = DevicePerformanceClass.Medium;
	public List<GameObject> objToEnable = new List<GameObject>();

	void Start()
	{
		foreach(var v in objToEnable)
		{
			if (DevicePerformance.Instance.ClassSlowerEqual(disabledClass))
			{
				v.SetActive(true);
			}
			else
			{
				v.SetActive(false);
			}
		}
	}
}
