using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: the scene is shared static state, so each test starts from an emptied scene.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected SceneTest()
    {
        PlayerLoop.Reset();
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
    }

    /// <summary>No script threw while the loop ran.</summary>
    protected static void AssertNoExceptions()
    {
        Assert.DoesNotContain(Debug.Lines, line => line.StartsWith("Exception"));
    }
}
