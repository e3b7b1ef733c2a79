using UnityEngine;
using Xunit;

// The engine stand-in's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on an empty scene.</summary>
public abstract class HostTest
{
	protected HostTest()
	{
		Host.Reset();
	}

	/// <summary>Adds a component to an inactive object, sets it up, then activates it, as a scene load does.</summary>
	protected static T Build<T>(GameObject go, System.Action<T> setup = null) where T : Component
	{
		go.SetActive(false);
		T c = go.AddComponent<T>();
		if (setup != null)
			setup(c);
		go.SetActive(true);
		return c;
	}
}
