using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SimAchievementTests : IDisposable
{
    private readonly SimWorld world = new SimWorld();

    public void Dispose()
    {
        world.Dispose();
    }

    [Fact]
    public void WithoutAStoreClientAchievementsStayLockedAndNothingIsWritten()
    {
        // The manager is internal to the game assembly, so it is driven by name.
        Type type = typeof(DataPlaceholderUI).Assembly.GetType("AchievementManager");
        Component manager = new GameObject("AchievementManager").AddComponent(type);
        Func<string, object[], object> call = (name, args) => type.GetMethod(name).Invoke(manager, args);

        call("InitializeAchievementManager", null);
        EngineLoop.RunFrames(20);
        call("UnlockAchievement", new object[] { Enums.AchievementType.TheScientist });
        call("UpdateStat", new object[] { "stat", 5, false, false });
        object[] statArgs = { "stat", 0, false };

        Assert.False((bool)type.GetProperty("IsInit").GetValue(manager));
        Assert.False((bool)type.GetProperty("IsValid").GetValue(manager));
        Assert.False((bool)call("GetAchievementStatusByType", new object[] { Enums.AchievementType.TheScientist }));
        Assert.False((bool)call("GetStat", statArgs));
        Assert.Equal(0, statArgs[1]);
        world.AssertNoErrors();
    }
}
