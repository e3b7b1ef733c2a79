namespace Performance
{
	// Device speed classes, slowest first (ClassSlowerEqual compares by this order).
	public enum DevicePerformanceClass
	{
		Slow,
		Medium_Slow,
		Medium,
		Fast
	}
}
