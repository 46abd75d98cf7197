// Stand-in for the GOG Galaxy SDK (namespace Galaxy.Api): the entry points to the user and to the
// stats and achievements service. Stats and achievements are kept in memory for this process and
// results are reported to the registered global listeners at once. There is no Galaxy client, so
// the user is never logged on.
using System;
using System.Collections.Generic;

namespace Galaxy.Api
{
    public static class GalaxyInstance
    {
        private static readonly IStats stats = new IStats();
        private static readonly IUser user = new IUser();

        public static IStats Stats() { return stats; }

        public static IUser User() { return user; }

        /// <summary>Raised by the SDK calls when a request cannot be made.</summary>
        public class Error : Exception
        {
            public Error(string message) : base(message) { }
        }
    }

    public class IUser
    {
        /// <summary>Always false: there is no Galaxy client to log on through.</summary>
        public bool IsLoggedOn() { return false; }

        /// <summary>The id of the current user (the SDK's zero id when nobody is signed in).</summary>
        internal GalaxyID GetGalaxyID() { return new GalaxyID(0); }
    }

    public class IStats
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        private readonly Dictionary<string, uint> achievements = new Dictionary<string, uint>();
        private readonly List<string> unlockedSinceStore = new List<string>();

        /// <summary>Answers at once through every live GlobalUserStatsAndAchievementsRetrieveListener.</summary>
        public void RequestUserStatsAndAchievements()
        {
            GalaxyID userID = GalaxyInstance.User().GetGalaxyID();
            foreach (GlobalUserStatsAndAchievementsRetrieveListener listener in GlobalListeners.Live<GlobalUserStatsAndAchievementsRetrieveListener>())
            {
                listener.OnUserStatsAndAchievementsRetrieveSuccess(userID);
            }
        }

        /// <summary>unlockTime is the Unix time of the unlock, 0 when locked.</summary>
        public void GetAchievement(string name, ref bool unlocked, ref uint unlockTime)
        {
            if (name == null)
            {
                throw new GalaxyInstance.Error("achievement name is null");
            }
            lock (sync)
            {
                uint time;
                unlocked = achievements.TryGetValue(name, out time);
                unlockTime = unlocked ? time : 0;
            }
        }

        public void SetAchievement(string name)
        {
            if (name == null)
            {
                throw new GalaxyInstance.Error("achievement name is null");
            }
            lock (sync)
            {
                if (!achievements.ContainsKey(name))
                {
                    achievements[name] = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    unlockedSinceStore.Add(name);
                }
            }
        }

        /// <summary>A stat never set reads as 0.</summary>
        public int GetStatInt(string name)
        {
            if (name == null)
            {
                throw new GalaxyInstance.Error("stat name is null");
            }
            lock (sync)
            {
                int value;
                stats.TryGetValue(name, out value);
                return value;
            }
        }

        public void SetStatInt(string name, int value)
        {
            if (name == null)
            {
                throw new GalaxyInstance.Error("stat name is null");
            }
            lock (sync)
            {
                stats[name] = value;
            }
        }

        /// <summary>
        /// Reports OnAchievementUnlocked for each achievement unlocked since the last store, then
        /// OnUserStatsAndAchievementsStoreSuccess.
        /// </summary>
        public void StoreStatsAndAchievements()
        {
            string[] unlocked;
            lock (sync)
            {
                unlocked = unlockedSinceStore.ToArray();
                unlockedSinceStore.Clear();
            }
            foreach (GlobalAchievementChangeListener listener in GlobalListeners.Live<GlobalAchievementChangeListener>())
            {
                for (int i = 0; i < unlocked.Length; i++)
                {
                    listener.OnAchievementUnlocked(unlocked[i]);
                }
            }
            foreach (GlobalStatsAndAchievementsStoreListener listener in GlobalListeners.Live<GlobalStatsAndAchievementsStoreListener>())
            {
                listener.OnUserStatsAndAchievementsStoreSuccess();
            }
        }

        public void ResetStatsAndAchievements()
        {
            lock (sync)
            {
                stats.Clear();
                achievements.Clear();
                unlockedSinceStore.Clear();
            }
        }
    }

    /// <summary>A Galaxy user id.</summary>
    public class GalaxyID
    {
        private readonly ulong value;

        public GalaxyID(ulong value)
        {
            this.value = value;
        }

        public override string ToString() { return value.ToString(); }
    }
}
