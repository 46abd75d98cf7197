/*
 * Tests the version handler against a running version put in the UNITY_APP_VERSION environment
 * variable, which the constructor sets and Dispose clears, resetting the engine loop on both sides
 * so each test builds its own handler.
 */
using System;
using UnityEngine;
using Xunit;

public class ApplicationVersionHandlerTests : IDisposable
{
    public ApplicationVersionHandlerTests()
    {
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable("UNITY_APP_VERSION", "Alpha 2.0-0");
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_APP_VERSION", null);
        EngineLoop.Reset();
    }

    [Fact]
    public void RunningVersionIsReadPartByPart()
    {
        ApplicationVersionHandler handler = new GameObject("Handler").AddComponent<ApplicationVersionHandler>();

        Assert.Equal("Alpha", handler.ApplicationMajorVersion);
        Assert.Equal(2, handler.ApplicationMinorVersion);
        Assert.Equal(0, handler.ApplicationRevisionVersion);
        Assert.Equal(0, handler.ApplicationBuildVersion);
        // The short string keeps only the numeric parts, "2.0-0", without "Alpha".
        Assert.Equal("2.0-0", handler.GetShortApplicationVersionString());
    }

    [Fact]
    public void RequiredVersionIsComparedInOrder()
    {
        ApplicationVersionHandler handler = new GameObject("Handler").AddComponent<ApplicationVersionHandler>();

        // Lowercase "alpha" still matches the running "Alpha"; 1.5.9 passes on its lower minor
        // part alone.
        Assert.True(handler.VersionsMatchOrAreInferior(new ApplicationVersion("alpha", 1, 5, 9)));
        Assert.True(handler.VersionsMatchOrAreInferior(new ApplicationVersion("alpha", 2, 0, 0)));
        // Equal up to the last part, its 1 above the running 0 fails.
        Assert.False(handler.VersionsMatchOrAreInferior(new ApplicationVersion("alpha", 2, 0, 1)));
    }
}
