using Epic.OnlineServices;
using UnityEngine;

/// <summary>
/// Links the game's achievements and stats to Epic Online Services for the Epic edition. Every
/// request is made for the signed-in Epic user. This build carries no Epic platform to sign in
/// with, so no user is ever signed in: stat reads fail with 0, stats count as not received, and
/// achievement queries, unlocks and stat writes are dropped with a log line.
/// </summary>
public class EpicOnlineManager : MonoBehaviour
{
    public static EpicOnlineManager Instance;

    /// <summary>
    /// The signed-in Epic user; null while no one is signed in.
    /// </summary>
    private ProductUserId localUserId;

    public bool IsSignedIn => localUserId != null;

    private void Awake()
    {
        Instance = this;
    }

    public void QueryAchievements(string achievementName)
    {
        LogNotSignedIn("achievement " + achievementName + " cannot be queried");
    }

    public void UnlockAchievement(string achievementName)
    {
        LogNotSignedIn("achievement " + achievementName + " is not unlocked");
    }

    /// <summary>
    /// Fails, with 0, since no stats have been received.
    /// </summary>
    public bool GetEpicStatInt(string statName, out int statValue)
    {
        statValue = 0;
        return false;
    }

    public void SetEpicStat(string statName, int statValue)
    {
        LogNotSignedIn("stat " + statName + " is not sent");
    }

    /// <summary>
    /// Whether Epic has sent the signed-in user's stats; never without a signed-in user.
    /// </summary>
    public bool StatsReveived()
    {
        return false;
    }

    private void LogNotSignedIn(string result)
    {
        if (!IsSignedIn)
        {
            Debug.Log("[EPIC]: No Epic user is signed in, " + result + ".");
        }
    }
}
