// Stand-in for the GOG Galaxy SDK (namespace Galaxy.Api): listener bases. A Global... listener is
// registered with the stand-in when it is made, and receives results while it is referenced.
using System;
using System.Collections.Generic;

namespace Galaxy.Api
{
    public abstract class IUserStatsAndAchievementsRetrieveListener
    {
        public enum FailureReason
        {
            Undefined,
            ConnectionFailure
        }

        public abstract void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID);

        public abstract void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, FailureReason failureReason);
    }

    public abstract class IStatsAndAchievementsStoreListener
    {
        public enum FailureReason
        {
            Undefined,
            ConnectionFailure
        }

        public abstract void OnUserStatsAndAchievementsStoreSuccess();

        public abstract void OnUserStatsAndAchievementsStoreFailure(FailureReason failureReason);
    }

    public abstract class IAchievementChangeListener
    {
        public abstract void OnAchievementUnlocked(string name);
    }

    public abstract class IOperationalStateChangeListener
    {
        /// <summary>Bits of the state value passed to OnOperationalStateChanged.</summary>
        [Flags]
        public enum OperationalState
        {
            SignedIn = 1,
            LoggedOn = 2
        }

        public abstract void OnOperationalStateChanged(uint operationalState);
    }

    public abstract class GlobalUserStatsAndAchievementsRetrieveListener : IUserStatsAndAchievementsRetrieveListener
    {
        protected GlobalUserStatsAndAchievementsRetrieveListener() { GlobalListeners.Register(this); }
    }

    public abstract class GlobalStatsAndAchievementsStoreListener : IStatsAndAchievementsStoreListener
    {
        protected GlobalStatsAndAchievementsStoreListener() { GlobalListeners.Register(this); }
    }

    public abstract class GlobalAchievementChangeListener : IAchievementChangeListener
    {
        protected GlobalAchievementChangeListener() { GlobalListeners.Register(this); }
    }

    public abstract class GlobalOperationalStateChangeListener : IOperationalStateChangeListener
    {
        protected GlobalOperationalStateChangeListener() { GlobalListeners.Register(this); }
    }

    /// <summary>The stand-in's registry of global listeners, held weakly.</summary>
    internal static class GlobalListeners
    {
        private static readonly List<WeakReference<object>> listeners = new List<WeakReference<object>>();

        internal static void Register(object listener)
        {
            lock (listeners)
            {
                listeners.Add(new WeakReference<object>(listener));
            }
        }

        internal static List<T> Live<T>() where T : class
        {
            List<T> live = new List<T>();
            lock (listeners)
            {
                for (int i = listeners.Count - 1; i >= 0; i--)
                {
                    if (!listeners[i].TryGetTarget(out object listener))
                    {
                        listeners.RemoveAt(i);
                    }
                    else if (listener is T typed)
                    {
                        live.Insert(0, typed);
                    }
                }
            }
            return live;
        }
    }
}
