// Stand-in for Steamworks.NET (namespace Steamworks): the user's stats and achievements, kept in
// memory for this process. Nothing reaches a Steam client. As with the service, reads and writes
// are refused until RequestCurrentStats has been answered, and stored changes are reported through
// the UserStatsStored_t and UserAchievementStored_t callbacks.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        private static readonly HashSet<string> achievements = new HashSet<string>();
        private static readonly List<string> unlockedSinceStore = new List<string>();
        private static bool statsReceived;

        private static ulong GameID { get { return (ulong)new CGameID(SteamUtils.GetAppID()); } }

        /// <summary>Answers at once with a UserStatsReceived_t callback; afterwards stats can be read and written.</summary>
        public static bool RequestCurrentStats()
        {
            lock (sync)
            {
                statsReceived = true;
            }
            Callback<UserStatsReceived_t>.Dispatch(new UserStatsReceived_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            return true;
        }

        /// <summary>A stat never set reads as 0.</summary>
        public static bool GetStat(string pchName, out int pData)
        {
            lock (sync)
            {
                pData = 0;
                if (!statsReceived || pchName == null)
                {
                    return false;
                }
                stats.TryGetValue(pchName, out pData);
                return true;
            }
        }

        public static bool SetStat(string pchName, int nData)
        {
            lock (sync)
            {
                if (!statsReceived || pchName == null)
                {
                    return false;
                }
                stats[pchName] = nData;
                return true;
            }
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            lock (sync)
            {
                pbAchieved = false;
                if (!statsReceived || pchName == null)
                {
                    return false;
                }
                pbAchieved = achievements.Contains(pchName);
                return true;
            }
        }

        public static bool SetAchievement(string pchName)
        {
            lock (sync)
            {
                if (!statsReceived || pchName == null)
                {
                    return false;
                }
                if (achievements.Add(pchName))
                {
                    unlockedSinceStore.Add(pchName);
                }
                return true;
            }
        }

        /// <summary>Sends UserStatsStored_t, and a UserAchievementStored_t for each achievement unlocked since the last store.</summary>
        public static bool StoreStats()
        {
            string[] unlocked;
            lock (sync)
            {
                if (!statsReceived)
                {
                    return false;
                }
                unlocked = unlockedSinceStore.ToArray();
                unlockedSinceStore.Clear();
            }
            ulong gameID = GameID;
            Callback<UserStatsStored_t>.Dispatch(new UserStatsStored_t { m_nGameID = gameID, m_eResult = EResult.k_EResultOK });
            for (int i = 0; i < unlocked.Length; i++)
            {
                Callback<UserAchievementStored_t>.Dispatch(new UserAchievementStored_t { m_nGameID = gameID, m_rgchAchievementName = unlocked[i] });
            }
            return true;
        }

        /// <summary>Clears every stat, and the achievements too when bAchievementsToo is set.</summary>
        public static bool ResetAllStats(bool bAchievementsToo)
        {
            lock (sync)
            {
                if (!statsReceived)
                {
                    return false;
                }
                stats.Clear();
                if (bAchievementsToo)
                {
                    achievements.Clear();
                    unlockedSinceStore.Clear();
                }
                return true;
            }
        }
    }
}
