/*
 * Turns its own GameObject off when the device performance class is at or below disabledClass, and
 * on again when it is not. The check runs at Start and again on each performance-initialized or
 * class-changed event, so the object can switch back on.
 */
using UnityEngine;
using ParkingGame.Gameplay;
using Performance;

public class DisableOnDevice : MonoBehaviour {
	public DevicePerformanceClass disabledClass = DevicePerformanceClass.Medium;

	// Use this for initialization
	void Start () {
		if (DevicePerformance.Instance.ClassSlowerEqual(disabledClass))
		{
			gameObject.SetActive(false);
		}
		
		DevicePerformance.Instance.PerformanceInitialized += HandleInitializedEvent;
		DevicePerformance.Instance.PerformanceClassChanged += HandlePerformanceClassChanged;
		
		// Runs the check now if initialization already happened before these handlers were
		// subscribed.
		if (DevicePerformance.Instance.IsInitialized)
			CheckActive();
	}
	
	void CheckActive()
	{
		if (DevicePerformance.Instance.ClassSlowerEqual(disabledClass))
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
		}
	}

	void HandlePerformanceClassChanged ()
	{
		CheckActive();
	}
	
	/// <summary>
	/// Unsubscribes so the singleton's events stop calling into this destroyed component.
	/// </summary>
	void OnDestroy()
	{
		DevicePerformance.Instance.PerformanceInitialized -= HandleInitializedEvent;
		DevicePerformance.Instance.PerformanceClassChanged -= HandlePerformanceClassChanged;
	}
	
	void HandleInitializedEvent ()
	{
		CheckActive();
	}
}
