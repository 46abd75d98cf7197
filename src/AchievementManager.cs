/*
 * Chooses one achievement backend (Steam, GOG Galaxy or Epic) and sends the game's achievement
 * unlocks and integer stat reads and writes through it. InitializeAchievementManager starts two
 * coroutines: one polls for Steam and then GOG until one is ready, and the other waits for IsInit
 * and then asks the backend for current stats. Epic is never polled; it is picked only through
 * SetEpicAsAchievementSystem. Unlocks and stat writes must pass IsInit, IsValid and CantAlterStat,
 * then call StoreStats. A per-session dictionary records which achievements this session has
 * already unlocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galaxy.Api;
using Steamworks;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Persistent manager, reached elsewhere through Instance. The nested backend classes implement the
/// private IAchievementSystem interface and hide which platform API is in use.
/// </summary>
class AchievementManager : SingletonNonDestroy<AchievementManager>, IDontDestroyOnLoad
{
    public bool debug = false;

    private bool isValid = false;
    /// <summary>
    /// Reads true only when the stored flag is set, no save is running and a backend is resolved.
    /// The private setter writes only the flag, so after ResetForMainMenu this can still read false
    /// while SaveLoadGameDataController.isSaving is true.
    /// </summary>
    public bool IsValid { get { return isValid && !SaveLoadGameDataController.isSaving && systemResolved; } private set { isValid = value; } }

    /// <summary>
    /// Every read and write path checks this. It needs initialization, a resolved backend and that
    /// backend's IsActive, so a Steam backend stops answering if SteamManager stops being
    /// initialized.
    /// </summary>
    public bool IsInit { get { return isInitialized && systemResolved && achievementSystem.IsActive; } }

    /// <summary>
    /// Becomes true once RequestCurrentStats succeeds. The Epic path sets it up front, so GetStats
    /// never asks Epic.
    /// </summary>
    private bool requestedStats = false;

    /// <summary>
    /// Per-session cache of achievements this session has unlocked successfully. It is never filled
    /// from the backend, so an achievement already unlocked remotely still gets one SetAchievement
    /// call per session.
    /// </summary>
    private Dictionary<Enums.AchievementType, bool> unlocked;

    public void InitializeAchievementManager()
    {
        // A second call returns here, so the coroutines are not started twice and the cache is not
        // rebuilt.
        if (isInitialized)
        {
            return;
        }
        // Unity runs a coroutine up to its first yield at once, so if Steam is already initialized
        // the backend is resolved before the next statement.
        StartCoroutine(ResolveAchievementSystem());
        isValid = true;
        requestedStats = false;
        // GetStats first waits on IsInit, which needs isInitialized set at the end of this method;
        // the coroutine resumes no earlier than the next frame, so that flag is set by then.
        StartCoroutine(GetStats());
        
        unlocked = new Dictionary<Enums.AchievementType, bool>();
        // Every enum value gets a false entry. This lets UnlockAchievement index the dictionary
        // without a missing-key check.
        Enums.AchievementType[] allAchievements = Enum.GetValues(typeof(Enums.AchievementType)).Cast<Enums.AchievementType>().ToArray();
        foreach (var eAchievement in allAchievements)
        {
            unlocked.Add(eAchievement, false);
        }
        isInitialized = true;
    }

    private bool isInitialized = false;

    private bool systemResolved = false;
    
    private IAchievementSystem achievementSystem;

    /// <summary>
    /// Counts frames with no backend found. It is never reset, so the slow polling rate stays in
    /// place once reached.
    /// </summary>
    int resolveTimeoutCounter = 0;
    private const int RESOLVE_MAX = 500;
    
    /// <summary>
    /// Checks Steam before GOG once per frame. The == test logs the timeout exactly once, on the
    /// 500th miss; after that each retry waits 10 seconds. The loop also ends when
    /// TryResolveAchievementSystem or SetEpicAsAchievementSystem resolves a backend from outside.
    /// </summary>
    private IEnumerator ResolveAchievementSystem()
    {
        while (!systemResolved)
        {
            if (SteamManager.Initialized)
            {
                achievementSystem = new SteamAchievements();
                achievementSystem.ListenerInit();
                systemResolved = true;

            }
            else if (GogGalaxyManager.IsInitialized() && GogGalaxyManager.Instance.IsSignedIn(true) && GalaxyInstance.User().IsLoggedOn())
            {
                achievementSystem = new GogAchievements();
                achievementSystem.ListenerInit();
                systemResolved = true;
            }
            else
            {
                systemResolved = false;
                resolveTimeoutCounter++;
                if (resolveTimeoutCounter == RESOLVE_MAX)
                {
                    print("AchievementManager timed out: No achievement system found!");
                }
            }

            if (resolveTimeoutCounter >= RESOLVE_MAX)
            {
                // Real-time wait, so pausing through time scale does not stop the retries.
                yield return new WaitForSecondsRealtime(10f);
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// A one-shot form of the polling loop, driven by Galaxy state changes so GOG can be picked up
    /// between the coroutine's slow ticks.
    /// </summary>
    public void TryResolveAchievementSystem()
    {
        if (systemResolved)
        {
            return;
        }
                    
        if (SteamManager.Initialized)
        {
            achievementSystem = new SteamAchievements();
            achievementSystem.ListenerInit();
            systemResolved = true;
        }
        else if (GogGalaxyManager.IsInitialized() && GogGalaxyManager.Instance.IsSignedIn(true) && GalaxyInstance.User().IsLoggedOn())
        {
            achievementSystem = new GogAchievements();
            achievementSystem.ListenerInit();
            systemResolved = true;
            print("success!");
        }
        else
        {
            systemResolved = false;
        }
    }

    /// <summary>
    /// Galaxy global listener: each operational state change is logged and triggers another resolve
    /// attempt on the singleton.
    /// </summary>
    public class OperationalListener : GlobalOperationalStateChangeListener
    {

        public override void OnOperationalStateChanged(uint operationalState)
        {
            print((IOperationalStateChangeListener.OperationalState)operationalState);
            Instance.TryResolveAchievementSystem();
        }
    }

    /// <summary>
    /// Does nothing if Steam or GOG was already resolved. Setting requestedStats makes GetStats
    /// skip the request, and Epic's ListenerInit is empty.
    /// </summary>
    public void SetEpicAsAchievementSystem()
    {
        if (systemResolved)
        {
            return;
        }
        systemResolved = true;
        requestedStats = true;
        achievementSystem = new EpicAchievements();
        achievementSystem.ListenerInit();
    }


    /// <summary>
    /// The IsValid guard makes this log and act only once. It turns off unlocks and stat writes
    /// until ResetForMainMenu, and sets uiAspectRatioFixed on the airport data.
    /// </summary>
    public void SetAchievementsInvalid()
    {
        if (IsValid)
        {
            Debug.Log("[AchievementManager]: Achievements invalidated!");
            IsValid = false;
            Singleton<AirportController>.Instance.AirportData.uiAspectRatioFixed = true;
        }
    }
    
    /// <summary>
    /// The enum name is used as the backend achievement ID. A false result means locked or unknown,
    /// because a failed query also returns false.
    /// </summary>
    public bool GetAchievementStatusByType(Enums.AchievementType type)
    {
        if (!IsInit)
        {
            return false;
        }
        bool achievStatus = false;
        bool result = achievementSystem.GetAchievement(type.ToString(), out achievStatus);
        if (result)
        {
            return achievStatus;
        }

        return false;
    }

    /// <summary>
    /// Waits for an active backend, then retries each frame until a request is accepted.
    /// </summary>
    private IEnumerator GetStats()
    {
        while (!IsInit)
        {
            yield return null;
        }
        
        // Get all stats and achievements from the achievement system
        while (!requestedStats)
        {
            // Set true first and then overwritten by the call's result, so a failed request leaves
            // it false and the loop tries again next frame.
            requestedStats = true;

                // For GOG this is true only when a request was actually issued, so the loop ends
                // after the first accepted request.
                bool success = achievementSystem.RequestCurrentStats();
                requestedStats = success;
            yield return null;
        }
    }

    /// <summary>
    /// hasVerified lets a caller skip the IsInit check. On failure the out value is 0 before the
    /// call and afterwards whatever the backend wrote.
    /// </summary>
    public bool GetStat(string statID, out int stat, bool hasVerified = false)
    {
        stat = 0;
        if (!hasVerified && !IsInit)
        {
            return false;
        }

        bool returnValue = achievementSystem.GetStatInt(statID, out var val);
        stat = val;
        
        return returnValue;
    }
    
    /// <summary>
    /// For Steam this uploads pending changes. GOG and Epic do nothing here; GOG stores inside its
    /// own SetAchievement.
    /// </summary>
    void StoreStats()
    {
        if (!IsInit)
        {
            return;
        }
        achievementSystem.StoreStatsAndAchievements();
    }

    /// <summary>
    /// Checks run in this order: backend ready, achievements valid, not already unlocked this
    /// session, and not quitting or saving. IsInit being true means the cache was built, so the
    /// indexer always finds the key.
    /// </summary>
    public void UnlockAchievement(Enums.AchievementType achievement)
    {
        if (!IsInit)
        {
            return;
        }

        if (!IsValid)
        {
            return;
        }
        if (unlocked[achievement])
        {
            return;
        }

        if (CantAlterStat())
        {
            return;
        }

        string str = achievement.ToString();
        // Only a successful call marks the cache, so a failed unlock is tried again on the next
        // call.
        bool successfull = achievementSystem.SetAchievement(str);
        
        if (successfull)
        {
            // Record achievement
            unlocked[achievement] = true;
            if (debug)
            {
                Debug.Log("[AchievementManager]: Achievement " + str + "unlocked!");
            }
        }
        // Store the current data
        StoreStats();
    }

    /// <summary>
    /// newValue is an absolute value, not an increment; AddToStat works out sums.
    /// alreadyVerifiedSystems bypasses IsInit but not IsValid or CantAlterStat.
    /// </summary>
    public void UpdateStat(string statID, int newValue, bool print = false, bool alreadyVerifiedSystems = false)
    {
        if (!IsValid)
        {
            return;
        }

        if (CantAlterStat())
        {
            return;
        }

        if (alreadyVerifiedSystems || IsInit)
        {
            // Always passes true as alreadyVerified, so the GOG backend skips its own sign-in
            // check.
            bool successfull = achievementSystem.SetStat(statID, newValue, true);
            if (successfull)
            {
                if (debug || print)
                {
                    Debug.Log("[AchievementManager]: Storing '"+statID+"' with value: "+newValue);
                }
            }
            StoreStats();
        }
    }


    /// <summary>
    /// Turns validity back on; it does not undo the airport flag set in SetAchievementsInvalid.
    /// </summary>
    public void ResetForMainMenu()
    {
        IsValid = true;
    }

    /// <summary>
    /// True while the game controller reports quitting or a save is running. A missing
    /// GameController counts as not quitting.
    /// </summary>
    public bool CantAlterStat()
    {
        return (Singleton<GameController>.Instance != null && Singleton<GameController>.Instance.isQuitting) || SaveLoadGameDataController.isSaving;
    }

#region Debugging/ Testing

    /// <summary>
    /// Logs the backend name (from its ToString), the validity state, every stat and every
    /// achievement in one block.
    /// </summary>
    public void PrintDebug()
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendLine("Achievement system: "+achievementSystem);
        builder.AppendLine("IsValid: "+IsValid);
        builder.AppendLine("------------------");
        builder.AppendLine(GetAllStatsString());
        builder.AppendLine("------------------");
        builder.AppendLine(GetAllAchievementsString());

        Debug.Log(builder.ToString());
    }

    /// <summary>
    /// Reads each public field of a default RemoteStats instance and uses the field's value as the
    /// stat ID. GetStat's result is ignored, so a stat that cannot be read prints as 0.
    /// </summary>
    string GetAllStatsString()
    {
        StringBuilder statsBuilder = new StringBuilder();
        Utils.RemoteStats stats = new Utils.RemoteStats();
        var properties = typeof(Utils.RemoteStats).GetFields();
        for (int i = 0; i < properties.Length; ++i)
        {
            if (properties[i].GetType() == typeof(int))
            {
                continue;
            }

            string statsID = properties[i].GetValue(stats).ToString();
            GetStat(statsID, out var statValue);
            statsBuilder.AppendLine(statsID+": "+statValue);
        }
        return statsBuilder.ToString();
    }

    /// <summary>
    /// Goes through GetAchievementStatusByType, so before IsInit every entry prints false; under
    /// GOG each query also writes its own log line.
    /// </summary>
    string GetAllAchievementsString()
    {
        StringBuilder builder = new StringBuilder();
        Enums.AchievementType[] allAchievements = Enum.GetValues(typeof(Enums.AchievementType)).Cast<Enums.AchievementType>().ToArray();
        foreach (var eAchievement in allAchievements)
        {
            builder.AppendLine(eAchievement+": "+GetAchievementStatusByType(eAchievement));
        }

        return builder.ToString();
    }

    public void PrintSpecificStatValue(string statName)
    {
        bool success = GetStat(statName, out int statValue);
        if (success)
        {
            Debug.Log(statName+": "+statValue);
        }
        else
        {
            Debug.Log("Couldn't get stat: "+statName);
        }
    }

    /// <summary>
    /// Takes a raw ID string and calls the backend directly, without the IsInit check.
    /// </summary>
    public void PrintSpecificAchievementStatus(string achievement)
    {
        bool success = achievementSystem.GetAchievement(achievement, out bool xd);
        if (success)
        {
            Debug.Log(achievement+"unlocked : "+xd);
        }
        else
        {
            Debug.Log("Couldn't get achievement: "+achievement);
        }
    }
    
    
    /// <summary>
    /// Clears the remote data, the session cache and the local counters of both controllers, so the
    /// next unlock calls reach the backend again.
    /// </summary>
    public void ResetStatsAndAchievements()
    {
        // Steam resets achievements too; GOG resets only after a successful retrieve while signed
        // in; Epic does nothing.
        achievementSystem.ResetAllStats();
        Enums.AchievementType[] allAchievements = Enum.GetValues(typeof(Enums.AchievementType)).Cast<Enums.AchievementType>().ToArray();
        foreach (var eAchievement in allAchievements)
        {
            unlocked[eAchievement] = false;
        }

        Singleton<AirportController>.Instance.ResetStats();
        Singleton<AirTrafficController>.Instance.ResetStats();
    }

    /// <summary>
    /// For each size class, shows the local landed flags packed into an int by
    /// Utils.GetIntFromBoolArray next to the backend stat, then lists each named type with its
    /// flag. Each landed array must be at least as long as its types array, because both are read
    /// with the same index.
    /// </summary>
    public void PrintTypesLanded()
    {
        StringBuilder stringBuilder = new StringBuilder();
        bool s = GetStat("SmallTypesLanded", out int s1);
        bool m = GetStat("MediumTypesLanded", out int m1);
        bool lg = GetStat("LargeTypesLanded", out int l1);
        
        stringBuilder.AppendLine("SMALL AIRCRAFT:");
        stringBuilder.AppendLine("Small local int: "+Utils.GetIntFromBoolArray(Singleton<AirTrafficController>.Instance.smallAircraftLanded));
        stringBuilder.AppendLine("Small Steam int: "+s1);
        stringBuilder.AppendLine();
        for (int i = 0; i < Singleton<AirTrafficController>.Instance.smallAircraftLandedTypes.Length; i++)
        {
            // Empty type names mark unused slots and are left out.
            if (string.IsNullOrEmpty(Singleton<AirTrafficController>.Instance.smallAircraftLandedTypes[i]))
            {
                continue;
            }

            stringBuilder.AppendLine(Singleton<AirTrafficController>.Instance.smallAircraftLandedTypes[i] + ": " +
                                  Singleton<AirTrafficController>.Instance.smallAircraftLanded[i]);
        }

        stringBuilder.AppendLine();
        stringBuilder.AppendLine("MEDIUM AIRCRAFT:");
        stringBuilder.AppendLine("Medium local int: "+Utils.GetIntFromBoolArray(Singleton<AirTrafficController>.Instance.mediumAircraftLanded));
        stringBuilder.AppendLine("Medium Steam int: "+m1);
        stringBuilder.AppendLine();
        for (int i = 0; i < Singleton<AirTrafficController>.Instance.mediumAircraftLandedTypes.Length; i++)
        {
            if (string.IsNullOrEmpty(Singleton<AirTrafficController>.Instance.mediumAircraftLandedTypes[i]))
            {
                continue;
            }

            stringBuilder.AppendLine(Singleton<AirTrafficController>.Instance.mediumAircraftLandedTypes[i] + ": " +
                                  Singleton<AirTrafficController>.Instance.mediumAircraftLanded[i]);
        }

        
        stringBuilder.AppendLine();
        stringBuilder.AppendLine("LARGE AIRCRAFT:");
        stringBuilder.AppendLine("Large local int: "+Utils.GetIntFromBoolArray(Singleton<AirTrafficController>.Instance.largeAircraftLanded));
        stringBuilder.AppendLine("Large Steam int: "+l1);
        stringBuilder.AppendLine();
        for (int i = 0; i < Singleton<AirTrafficController>.Instance.largeAircraftLandedTypes.Length; i++)
        {
            if (string.IsNullOrEmpty(Singleton<AirTrafficController>.Instance.largeAircraftLandedTypes[i]))
            {
                continue;
            }

            stringBuilder.AppendLine(Singleton<AirTrafficController>.Instance.largeAircraftLandedTypes[i] + ": " +
                                  Singleton<AirTrafficController>.Instance.largeAircraftLanded[i]);
        }

        Debug.Log(stringBuilder.ToString());
    }

    /// <summary>
    /// Reads the current stat, applies the same amount to the matching local game counter, then
    /// writes the sum. Example: stored 10, amount 5: the local action receives 5 and the backend is
    /// set to 15.
    /// </summary>
    public void AddToStat(string statID, int amount)
    {
        // Quits before any local change if the current value cannot be read, so local and remote
        // counts are not changed one without the other.
        bool success = GetStat(statID, out var statValue);
        if (!success)
        {
            Debug.Log("Something went wrong");
            return;
        }

        switch (statID)
        {
            case "GAAircraftDeparted":
                Singleton<AirTrafficController>.Instance.DebugDepartAircraftType(false, amount);
                break;
            case "ComAircraftDeparted":
                Singleton<AirTrafficController>.Instance.DebugDepartAircraftType(true, amount);
                break;
            case "PaxDeparted":
                Singleton<AirportController>.Instance.AddPassengerDeparted(amount);
                break;
            case "BagsRerouted":
                Singleton<AirportController>.Instance.RerouteBag(amount);
                break;
            case "BagsManuallyScanned":
                Singleton<AirportController>.Instance.ManuallyScanBag(amount);
                break;
            case "FlightsDelayed":
                Singleton<AirTrafficController>.Instance.AddFlightsDelayed(amount);
                break;
            case "AirportsStarted":
                Singleton<MainMenuWorldController>.Instance.AddStartedAirports(amount);
                break;
            // Unknown IDs change nothing, either locally or remotely.
            default:
                Debug.Log("Something went wrong");
                return;
        }
        
        
        
        // Reassigned only after the switch, so the local actions above get the delta and the
        // backend gets the total.
        amount += statValue;
        // Passing true forces the storing log line on a successful write.
        UpdateStat(statID, amount, true);
    }
    

#endregion

    
    /// <summary>
    /// IAchievementSystem interface
    /// </summary>
    private interface IAchievementSystem
    {

        /// <summary>
        /// Each backend's readiness test: Steam needs SteamManager initialized, GOG needs a
        /// signed-in user, and Epic always reports true.
        /// </summary>
        public bool IsActive { get; }
        
        /// <summary>
        /// Initialize callbacks and call backs, if used, for the given achievement system client.
        /// </summary>
        void ListenerInit();
        
        /// <summary>
        /// Fires an request for current stats. Is called whenever the game starts.
        /// </summary>
        /// <returns>True if there was no error</returns>
        bool RequestCurrentStats();

        /// <summary>
        /// Sets the value of the stat.
        /// </summary>
        /// <param name="statName"></param>
        /// <param name="statValue"></param>
        /// <returns>True if there was no error</returns>
        bool SetStat(string statName, int statValue, bool alreadyVerified);

        /// <summary>
        /// Reads an integer stat. GOG returns false with 0 until its retrieve callback has
        /// succeeded.
        /// </summary>
        bool GetStatInt(string statName, out int statValue);

        /// <summary>
        /// Clears remote stats; implementations differ in whether achievements are included.
        /// </summary>
        void ResetAllStats();
        /// <summary>
        /// Unlocks the achievement.
        /// </summary>
        /// <param name="achievementName"></param>
        /// <returns>True if there was no error</returns>
        bool SetAchievement(string achievementName);


        /// <summary>
        /// Gets the status of the achievement.
        /// </summary>
        /// <param name="achievementName"></param>
        /// <param name="unlocked"></param>
        /// <returns>True if there was no error</returns>
        bool GetAchievement(string achievementName, out bool unlocked);

        /// <summary>
        /// Manually stores the stats and achievements remotely. Is called whenever achievements are stored
        /// </summary>
        void StoreStatsAndAchievements();
    }
    
    /// <summary>
    /// IAchievementSystem implementations
    /// </summary>
    private class SteamAchievements : IAchievementSystem
    {
        public bool IsActive { get { return SteamManager.Initialized; } }

        /// <summary>
        /// Compared with each callback's game ID so results for other apps are ignored.
        /// </summary>
        Steamworks.CGameID gameID;                          // GameID for the current app
        
        /// <summary>
        /// Kept in fields so the Steamworks callback handles stay referenced as long as this
        /// backend exists.
        /// </summary>
        protected Callback<UserStatsReceived_t> userStatsReceived;
        protected Callback<UserStatsStored_t> userStatsStored;
        protected Callback<UserAchievementStored_t> userAchievementStored;

        public SteamAchievements()
        {
            // Reads the app ID from Steam, so it can only be built after SteamManager reports
            // initialized, which both resolve paths check first.
            gameID = new CGameID(SteamUtils.GetAppID());
        }

        public void ListenerInit()
        {
            // Set the callbacks
            userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            userStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            userAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
        }
        public bool RequestCurrentStats()
        {
            // True when Steam accepted the request; the data arrives later through
            // OnUserStatsReceived.
            return SteamUserStats.RequestCurrentStats();
        }

        public bool SetStat(string statId, int newValue, bool alreadyVerified)
        {
            // alreadyVerified is not used; Steam keeps the value locally until StoreStats uploads
            // it.
            return SteamUserStats.SetStat(statId, newValue);
        }

        public bool GetStatInt(string statName, out int statValue)
        {
            return SteamUserStats.GetStat(statName, out statValue);
        }

        public void ResetAllStats()
        {
            // The true argument makes Steam reset achievements along with stats.
            SteamUserStats.ResetAllStats(true);
        }

        public bool GetAchievement(string achievementID, out bool unlocked)
        {
            return SteamUserStats.GetAchievement(achievementID, out unlocked);
        }

        public bool SetAchievement(string achievementID)
        {
            return SteamUserStats.SetAchievement(achievementID);
        }

        public void StoreStatsAndAchievements()
        {
            // Uploads all pending stats and achievements; the outcome arrives in
            // OnUserStatsStored.
            SteamUserStats.StoreStats();
        }
        
        /// <summary>
        /// Logs a failed result and does nothing on success.
        /// </summary>
        private void OnUserStatsReceived(UserStatsReceived_t pCallback)
        {
            if (!SteamManager.Initialized)
                return;

            // we may get callbacks for other games' stats arriving, ignore them
            if ((ulong)gameID == pCallback.m_nGameID)
            {
                if (EResult.k_EResultOK == pCallback.m_eResult)
                {
                    return;
                }
                else
                {
                    Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
                }
            }
        }
        /// <summary>
        /// When storing stats for the same game as this program has failed -> Print debug
        /// </summary>
        /// <param name="pCallback"></param>
        private void OnUserStatsStored(UserStatsStored_t pCallback)
        {
            // we may get callbacks for other games' stats arriving, ignore them
            if ((ulong)gameID == pCallback.m_nGameID)
            {
                if (EResult.k_EResultOK == pCallback.m_eResult)
                {
                }
                else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
                {
                    // One or more stats we set broke a constraint. They've been reverted,
                    // and we should re-iterate the values now to keep in sync.
                    Debug.Log("StoreStats - some failed to validate");
                    // Fake up a callback here so that we re-load the values.
                    UserStatsReceived_t callback = new UserStatsReceived_t();
                    callback.m_eResult = EResult.k_EResultOK;
                    callback.m_nGameID = (ulong)gameID;
                    OnUserStatsReceived(callback);
                }
                else
                {
                    Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
                }
            }
        }

        /// <summary>
        /// Achievement notification callback
        /// </summary>
        /// <param name="pCallback">The achievement notification data as UserAchievementStored_t</param>
        private void OnAchievementStored(UserAchievementStored_t pCallback)
        {
            // we may get callbacks for other games' stats arriving, ignore them
            if ((ulong)gameID == pCallback.m_nGameID)
            {
                // A non-zero maximum marks a progress notice rather than a full unlock, and only
                // those are logged.
                if (0 != pCallback.m_nMaxProgress)
                {
                    Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
                }
            }
        }
        /// <summary>
        /// This name is what PrintDebug shows.
        /// </summary>
        public override string ToString()
        {
            return "SteamAchievementSystem";
        }
    }

    private class GogAchievements : IAchievementSystem
    {
        /// <summary>
        /// Created in ListenerInit. They must exist before any other call, since most methods read
        /// achievementRetrieveListener.retrieved.
        /// </summary>
        UserStatsAndAchievementsRetrieveListener achievementRetrieveListener;
        AchievementChangeListener achievementChangeListener;
        StatsAndAchievementsStoreListener achievementStoreListener;

        public bool IsActive { get { return GogGalaxyManager.Instance.IsSignedIn(true); } }
        
        /// <summary>
        /// Its retrieved flag gates every GOG read, reset and unlock.
        /// </summary>
        private class UserStatsAndAchievementsRetrieveListener : GlobalUserStatsAndAchievementsRetrieveListener
        {

            public bool retrieved = false;

            public override void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID)
            {
                retrieved = true;
                Debug.Log("User " + userID + " stats and achievements retrieved");
            }

            public override void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID,
                IUserStatsAndAchievementsRetrieveListener.FailureReason failureReason)
            {
                // Cleared on failure so RequestCurrentStats will issue a new request.
                retrieved = false;
                Debug.LogWarning("User " + userID + " stats and achievements could not be retrieved, for reason " + failureReason);
            }
        }

        private class StatsAndAchievementsStoreListener : GlobalStatsAndAchievementsStoreListener
        {

            public override void OnUserStatsAndAchievementsStoreFailure(IStatsAndAchievementsStoreListener.FailureReason failureReason)
            {
                Debug.LogWarning("OnUserStatsAndAchievementsStoreFailure: " + failureReason);
            }

            public override void OnUserStatsAndAchievementsStoreSuccess()
            {
                Debug.Log("OnUserStatsAndAchievementsStoreSuccess");
            }
        }

        private class AchievementChangeListener : GlobalAchievementChangeListener
        {

            public override void OnAchievementUnlocked(string name)
            {
                Debug.Log("Achievement \"" + name + "\" unlocked");
            }
        }
        
        /// <summary>
        /// Listener.Create fills each field by reference. Both resolve paths call this right after
        /// construction, before GetStats can run.
        /// </summary>
        public void ListenerInit()
        {
            Listener.Create(ref achievementRetrieveListener);
            Listener.Create(ref achievementChangeListener);
            Listener.Create(ref achievementStoreListener);
            
        }
        /// <summary>
        /// Returns true only when a new request was issued. It returns false when not signed in,
        /// when data is already retrieved, or when the request throws.
        /// </summary>
        public bool RequestCurrentStats()
        {
            if (!GogGalaxyManager.Instance.IsSignedIn(true))
            {
                Debug.Log("not signed in!");
                return false;
            }

            if (!achievementRetrieveListener.retrieved)
            {
                Debug.Log("Requesting Stats and Achievements");
                try
                {
                    // Asynchronous; success is reported later through the retrieve listener, which
                    // sets retrieved.
                    GalaxyInstance.Stats().RequestUserStatsAndAchievements();
                    return true;
                }
                catch (GalaxyInstance.Error error)
                {
                    Debug.LogWarning("Achievements definitions could not be retrived for reason: " + error);
                }
            }
            
            return false;
        }

        /// <summary>
        /// Fails with 0 until retrieval succeeds. A Galaxy error is swallowed and reported as
        /// false.
        /// </summary>
        public bool GetStatInt(string statName, out int statValue)
        {
            statValue = 0;
            if (!achievementRetrieveListener.retrieved)
            {
                return false;
            }

            try
            {
                int ret = GalaxyInstance.Stats().GetStatInt(statName);
                statValue = ret;
                return true;
            }
            catch (GalaxyInstance.Error)
            {
            }

            return false;
        }

        /// <summary>
        /// The sign-in check runs only when the caller has not already verified; UpdateStat always
        /// claims it has. Any exception is logged and reported as false.
        /// </summary>
        public bool SetStat(string statId, int newValue, bool alreadyVerified)
        {
            if (!alreadyVerified && !GogGalaxyManager.Instance.IsSignedIn(true))
            {
                return false;
            }

            try
            {
                GalaxyInstance.Stats().SetStatInt(statId, newValue);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
        }

        /// <summary>
        /// Skipped silently unless data was retrieved and the user is signed in.
        /// </summary>
        public void ResetAllStats()
        {
            Debug.Log("Trying to reset user stats and achievements");

            if (!achievementRetrieveListener.retrieved || !GogGalaxyManager.Instance.IsSignedIn(true))
            {
                return;
            }

            try
            {
                GalaxyInstance.Stats().ResetStatsAndAchievements();
                Debug.Log("User stats and achievements reset");
            }
            catch (GalaxyInstance.Error error)
            {
                Debug.LogWarning("Could not get reset user stats and achievements for reason: " + error);
            }
        }

        /// <summary>
        /// Stores right after setting, which is why StoreStatsAndAchievements is empty for GOG.
        /// </summary>
        public bool SetAchievement(string achievementID)
        {
            Debug.Log("Trying to unlock achievement " + achievementID);

            if (!achievementRetrieveListener.retrieved || !GogGalaxyManager.Instance.IsSignedIn(true))
            {
                return false;
            }

            try
            {
                GalaxyInstance.Stats().SetAchievement(achievementID);
                GalaxyInstance.Stats().StoreStatsAndAchievements();
                return true;
            }
            catch (GalaxyInstance.Error error)
            {
                Debug.LogWarning("Achievement " + achievementID + " could not be unlocked for reason: " + error);
            }

            return false;
        }

        /// <summary>
        /// unlocked stays false on every failure path. The unlock time is only logged.
        /// </summary>
        public bool GetAchievement(string achievementID, out bool unlocked)
        {
            Debug.Log("Trying to get achievement status for " + achievementID);
            unlocked = false;
            if (!achievementRetrieveListener.retrieved || !GogGalaxyManager.Instance.IsSignedIn(true))
            {
                return false;
            }

                try
                {
                    uint unlockTime = 0;

                    GalaxyInstance.Stats().GetAchievement(achievementID, ref unlocked, ref unlockTime);
                    Debug.Log("Achievement: \"" + achievementID + "\" unlocked: " + unlocked + " unlock time: " + unlockTime);
                    return true;
                }
                catch (GalaxyInstance.Error error)
                {
                    Debug.LogWarning("Could not get status of achievement " + achievementID + " for reason: " + error);
                }

            return false;
        }

        /// <summary>
        /// Left empty; stat changes made through SetStat are not stored from here.
        /// </summary>
        public void StoreStatsAndAchievements()
        {
        }
        
        public override string ToString()
        {
            return "GOGAchievementSystem";
        }
    }

    
    /// <summary>
    /// IsActive is always true, so under Epic IsInit depends only on initialization and resolution.
    /// </summary>
    private class EpicAchievements : IAchievementSystem
    {
        public bool IsActive { get { return true; } }

        public bool GetAchievement(string achievementName, out bool unlocked)
        {
            // Starts a query and reports locked with success, so GetAchievementStatusByType gives
            // false for every achievement under Epic.
            EpicOnlineManager.Instance.QueryAchievements(achievementName);
            unlocked = false;
            return true;
        }

        public bool GetStatInt(string statName, out int statValue)
        {
            // Passes the read through to the Epic manager, which fills the out value.
            return EpicOnlineManager.Instance.GetEpicStatInt(statName, out statValue);
        }

        public void ListenerInit()
        {
            
        }

        /// <summary>
        /// Reports whether the Epic manager has received stats. GetStats never calls it, because
        /// the Epic path marks stats as already requested.
        /// </summary>
        public bool RequestCurrentStats()
        {
            return EpicOnlineManager.Instance.StatsReveived();
        }

        public void ResetAllStats()
        {
            
        }

        public bool SetAchievement(string achievementName)
        {
            // Reports success without waiting for any result, so UnlockAchievement marks the cache
            // straight away.
            EpicOnlineManager.Instance.UnlockAchievement(achievementName);
            return true; 
        }

        /// <summary>
        /// Forwards the value while active, which is always, but returns false, so UpdateStat's
        /// debug log line never prints for Epic.
        /// </summary>
        public bool SetStat(string statName, int statValue, bool alreadyVerified)
        {
            if (IsActive)
            {
                EpicOnlineManager.Instance.SetEpicStat(statName, statValue);
            }
            return false;
        }

        public void StoreStatsAndAchievements()
        {
            
        }

        /// <summary>
        /// This name is what PrintDebug shows.
        /// </summary>
        public override string ToString()
        {
            return "EpicAchievementSystem";
        }
    }
}
