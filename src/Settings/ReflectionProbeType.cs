using System;
using UnityEngine;

namespace Settings
{
	// Kinds of car reflection probe, each baked for some sceneries.
	public enum ReflectionProbeKind
	{
		Day,
		Night,
		Indoor
	}

	// A car's reflection probe and its kind.
	[Serializable]
	public class ReflectionProbeType
	{
		public ReflectionProbeKind type;
		public ReflectionProbe reflectionProbe;
	}
}
