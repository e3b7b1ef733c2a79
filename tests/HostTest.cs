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
}
