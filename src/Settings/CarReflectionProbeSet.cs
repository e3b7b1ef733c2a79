using System;
using System.Collections.Generic;

namespace Settings
{
	// The probe kind the cars use in the listed sceneries.
	[Serializable]
	public class CarReflectionProbeSet
	{
		public List<ScenariesNames> useInSceneries = new List<ScenariesNames>();
		public ReflectionProbeKind reflectionProbeType;
	}
}
