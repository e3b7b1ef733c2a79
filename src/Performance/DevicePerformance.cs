using System;
using UnityEngine;

namespace Performance
{
	// Measures the frame rate and classes the device; created on first use and kept across scenes.
	public class DevicePerformance : MonoBehaviour
	{
		private static DevicePerformance instance;

		public static DevicePerformance Instance
		{
			get
			{
				if (instance == null)
					instance = new GameObject("DevicePerformance").AddComponent<DevicePerformance>();
				return instance;
			}
		}

		public event Action PerformanceInitialized;
		public event Action PerformanceClassChanged;

		// Frames per measurement; the class is set after the first run of them and re-checked after each.
		public int framesToMeasure = 30;

		// Lowest frame rates of Fast, Medium and Medium_Slow; anything below is Slow.
		public float fastFps = 45f;
		public float mediumFps = 30f;
		public float mediumSlowFps = 20f;

		// Shader.globalMaximumLOD of each class, in the class order.
		public int[] shaderLods = { 200, 300, 400, 600 };

		private float measuredTime;
		private int measuredFrames;

		public bool IsInitialized { get; private set; }

		// Medium until the first measurement ends.
		public DevicePerformanceClass PerformanceClass { get; private set; } = DevicePerformanceClass.Medium;

		void Awake()
		{
			if (instance == null)
				instance = this;
			DontDestroyOnLoad(gameObject);
		}

		void Update()
		{
			measuredTime += Time.deltaTime;
			measuredFrames++;
			if (measuredFrames < framesToMeasure)
				return;

			DevicePerformanceClass measured = ClassOfFps(measuredFrames / measuredTime);
			measuredFrames = 0;
			measuredTime = 0;

			if (!IsInitialized)
			{
				PerformanceClass = measured;
				IsInitialized = true;
				if (PerformanceInitialized != null)
					PerformanceInitialized();
			}
			else if (measured != PerformanceClass)
			{
				PerformanceClass = measured;
				if (PerformanceClassChanged != null)
					PerformanceClassChanged();
			}
		}

		private DevicePerformanceClass ClassOfFps(float fps)
		{
			if (fps >= fastFps)
				return DevicePerformanceClass.Fast;
			if (fps >= mediumFps)
				return DevicePerformanceClass.Medium;
			if (fps >= mediumSlowFps)
				return DevicePerformanceClass.Medium_Slow;
			return DevicePerformanceClass.Slow;
		}

		// True when the device's class is c or slower.
		public bool ClassSlowerEqual(DevicePerformanceClass c)
		{
			return PerformanceClass <= c;
		}

		public void SetShaders()
		{
			Shader.globalMaximumLOD = shaderLods[(int)PerformanceClass];
		}
	}
}
