/*
 * Overrides the attached Light's intensity once at Start, but only when the device class is at or
 * below devPerformanceClass; otherwise the light is left as it is.
 */
using UnityEngine;
using Performance;

[RequireComponent(typeof(Light))]
public class SetLightIntensity : MonoBehaviour {
	public float lightIntensity = 1;
	public DevicePerformanceClass devPerformanceClass = DevicePerformanceClass.Medium_Slow;

	// Use this for initialization
	void Start () {
		if (DevicePerformance.Instance.ClassSlowerEqual(devPerformanceClass))
			GetComponent<Light>().intensity = lightIntensity;
	}
}
