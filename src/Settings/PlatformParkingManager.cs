using System.Collections.Generic;
using UnityEngine;

namespace Settings
{
	// Per-scenery car settings of the platform: which sceneries light the cars and which probes they use.
	public class PlatformParkingManager : MonoBehaviour
	{
		public static PlatformParkingManager Instance;

		public List<ScenariesNames> enableCarLightsOnSceneries = new List<ScenariesNames>();
		public List<CarReflectionProbeSet> carReflectionProbeSets = new List<CarReflectionProbeSet>();

		void Awake()
		{
			Instance = this;
		}

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}
	}
}
