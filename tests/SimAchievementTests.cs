/*
 * Drives the game's AchievementManager by reflection, once with no store client and once with
 * SteamManager signed in for the test. Without a client, unlocks and stat updates change nothing
 * and all reads come back false. With a client, repaying a loan unlocks its achievement and a
 * boarded passenger is stored in the PaxDeparted stat. Dispose resets the Steam stats and
 * achievements so an unlock does not carry into later tests.
 */
using System;
using Steamworks;
using UnityEngine;
using Xunit;

public class SimAchievementTests : IDisposable
{
    private readonly SimWorld world = new SimWorld();

    public void Dispose()
    {
        // true also resets achievements, not only stats.
        SteamUserStats.ResetAllStats(true);
        world.Dispose();
    }

    /// <summary>Calls the achievement manager, which is internal to the game assembly, by name.</summary>
    private static object Call(Component manager, string name, params object[] args)
    {
        // Looked up by name only; Invoke returns the result boxed, or null for a void method.
        return manager.GetType().GetMethod(name).Invoke(manager, args);
    }

    [Fact]
    public void WithoutAStoreClientAchievementsStayLockedAndNothingIsWritten()
    {
        // The type is found through the assembly that holds DataPlaceholderUI.
        Type type = typeof(DataPlaceholderUI).Assembly.GetType("AchievementManager");
        Component manager = new GameObject("AchievementManager").AddComponent(type);

        Call(manager, "InitializeAchievementManager");
        // Frames run so that work started by initialization gets its chance before the calls
        // below.
        EngineLoop.RunFrames(20);
        Call(manager, "UnlockAchievement", Enums.AchievementType.TheScientist);
        Call(manager, "UpdateStat", "stat", 5, false, false);
        // Kept in an array because reflection writes GetStat's out value back into statArgs[1],
        // which is checked below.
        object[] statArgs = { "stat", 0, false };

        Assert.False((bool)type.GetProperty("IsInit").GetValue(manager));
        Assert.False((bool)type.GetProperty("IsValid").GetValue(manager));
        Assert.False((bool)Call(manager, "GetAchievementStatusByType", Enums.AchievementType.TheScientist));
        Assert.False((bool)Call(manager, "GetStat", statArgs));
        Assert.Equal(0, statArgs[1]);
        world.AssertNoErrors();
    }

    [Fact]
    public void WithASignedInClientARepaidLoanUnlocksItsAchievementAndDeparturesAreStored()
    {
        SteamManager.StartSignedInForTest();
        world.AddProgression();
        EconomyController economy = world.AddEconomy();
        Type type = typeof(DataPlaceholderUI).Assembly.GetType("AchievementManager");
        // Takes SingletonNonDestroy<AchievementManager>.Instance, built with MakeGenericType
        // because the type is only known at runtime.
        Component manager = (Component)typeof(SingletonNonDestroy<>).MakeGenericType(type).GetProperty("Instance").GetValue(null);
        Call(manager, "InitializeAchievementManager");
        EngineLoop.RunFrames(5);

        // A loan repaid in full, as the loans panel's repay does, and a passenger boarded, as the boarding desk counts it.
        economy.CollectLoans(200000f);
        // The full 200000 is repaid, so no loan is left.
        economy.PayLoanCost(200000f);
        Singleton<AirportController>.Instance.AddPassengerDeparted(1);

        Assert.True((bool)Call(manager, "GetAchievementStatusByType", Enums.AchievementType.TheLuxuryTrap));
        // Read from SteamUserStats under the name "TheLuxuryTrap": the unlock reached the store
        // API, not just the manager.
        Assert.True(SteamUserStats.GetAchievement("TheLuxuryTrap", out bool unlocked) && unlocked);
        Assert.True(SteamUserStats.GetStat("PaxDeparted", out int departed));
        Assert.Equal(1, departed);
        // The signed-in test client does not own the helicopter DLC.
        Assert.False(DLCManager.OwnsHelicopterDLC);
        world.AssertNoErrors();
    }
}
