/*
 * Boots the game scene as a scene singleton, tracks frame rate, applies sandbox options and
 * handles quitting to the menu or desktop. Awake sets application and UI state, then Start loads
 * saved settings and starts LaunchGame. LaunchGame is a coroutine that initializes the game's
 * singletons and static managers in a fixed order, yielding a frame at a time wherever it must
 * wait for mods, queued objects, path managers or the save load. The public gameLaunched flag
 * stays false until that sequence reaches input setup, and isQuitting marks a quit in progress.
 * Both quit methods save settings and run InvokeQuitGame, which waits for any save, archives the
 * session log and either exits or resets static state and reloads the main menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class GameController : Singleton<GameController> {

    public bool enableFullSandbox = false;
    public bool enableUnlimitedFunds = false;
    [Space]
    public bool showUI = false;
    /// <summary>
    /// Must be assigned in the inspector; Awake activates it so the loading messages shown by
    /// LaunchGame are visible.
    /// </summary>
    public Transform sceneMessageTransform;
    [Space]
    public bool enableTimeLogging = false;

    // Application Variables
    private const int LOGS_TO_SAVE = 16;
    /// <summary>
    /// Set back to false at the start of each LaunchGame run and set true only after player input
    /// is initialized.
    /// </summary>
    [HideInInspector] public bool gameLaunched = false;
    /// <summary>
    /// Static, so the last measured value is shared across scenes and read through FPS without a
    /// GameController instance.
    /// </summary>
    private static float fps = 0;
    public static float FPS
    {
        get
        {
            return fps;
        }
    }
    /// <summary>
    /// Set by InvokeQuitGame at the start of either quit path and never cleared in this class.
    /// </summary>
    public bool isQuitting = false;
    public GameObject dontDestroyOnSceneChange;
    /// <summary>
    /// World-space x scale of the UI panels, captured once in Awake.
    /// </summary>
    [HideInInspector] public float canvasSize;
    [HideInInspector] public static int nbrOfShownSpeechBubbles = 0;
    public static bool debugModels;

    public bool useThinkDebug = true;

    // Monobehaviours
    void Awake()
    {
        base.Awake();

        // Loads localized text for the current language before the loading panel in LaunchGame
        // requests any localized keys.
        LocalizationManager.LoadLocalizedText(GameSettingManager.GameLanguage, true);
        sceneMessageTransform.gameObject.SetActive(true);
        // Keeps the player updating when the window loses focus, so the launch coroutine and
        // simulation continue in the background.
        Application.runInBackground = true;
        // A target of -1 lets Unity use the platform default frame rate instead of a fixed cap.
        Application.targetFrameRate = -1;
        // GameObject.Find returns null if no active object named UI exists, and Transform.Find
        // returns null if it has no child named Panels; either case makes this line throw,
        // stopping the rest of Awake.
        canvasSize = GameObject.Find("UI").transform.Find("Panels").transform.lossyScale.x;
        showUI = true;

        // Instantiates the persistent prefab only when no active object already carries the
        // DontDestroyOnSceneChange tag.
        if (!GameObject.FindGameObjectWithTag("DontDestroyOnSceneChange"))
        {
            // Load dont destroy on scene change panel

            Instantiate(dontDestroyOnSceneChange);
        }
    }

    void Update()
    {
        // Uses unscaled time so pausing or speeding game time does not distort the reading, and
        // truncates to a whole number: a 0.016 s frame gives 62.5, stored as 62.
        fps = (int)(1 / Time.unscaledDeltaTime);
    }

    // Game Launching
    void Start()
    {
        // Settings must load before the cursor line below, which indexes normalCursors with the
        // loaded cursorColorIndex; an index outside that array throws.
        GameSettingManager.LoadGameSettings(Utils.GetDefaultAirportCEODataPath());
        TravelController.InitializeTravelSystem();
        GameDataController.InitializeGameDataController();

        // Start DevConsole logs
        Application.logMessageReceived += DevelopmentConsoleController.Instance.RecordLogEntry;

        Cursor.SetCursor(SingletonNonDestroy<DataPlaceholder>.Instance.normalCursors[GameSettingManager.GameSettings.cursorColorIndex], Vector2.zero, CursorMode.Auto);
        // Launch runs as a coroutine so its waits spread over frames instead of blocking Start.
        StartCoroutine(LaunchGame());
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Disables camera movement while the window is unfocused and re-enables it when focus
        // returns.
        Singleton<CameraController>.Instance.canMoveCamera = hasFocus;
    }

    /// <summary>
    /// Initializes each subsystem in a fixed sequence, showing a loading panel first and hiding it
    /// once the save load has completed. Where a step depends on work spread across frames, it
    /// yields null in a loop until a flag turns true. When enableTimeLogging is set, each step is
    /// timed with a shared stopwatch. The elapsed milliseconds are added to totalTime and printed
    /// if above the threshold, and the stopwatch is restarted so the next reading covers only the
    /// following step. A mod failure ends the coroutine early, leaving gameLaunched false.
    /// </summary>
    public IEnumerator LaunchGame()
    {
        // totalTime sums only the readings taken in timing blocks, and maxTime is the print
        // threshold in milliseconds: a 12 ms step prints, a 10 ms step does not.
        long totalTime = 0;
        long maxTime = 10;
        gameLaunched = false;

        // Loading progress
        Singleton<SceneMessagePanelUI>.Instance.EnableSliderAndText();
        Singleton<SceneMessagePanelUI>.Instance.ShowHideLoadingPanel(true, false, LocalizationManager.GetLocalizedValue("GameController.cs.key.5"));
        Singleton<SceneMessagePanelUI>.Instance.SetLoadingText(LocalizationManager.GetLocalizedValue("GameController.cs.key.6"), 0);

        if (enableTimeLogging)
        {
            print("Launching game...");
        }

        // Cleared here so the wait for the save load further down cannot pass on a flag left true
        // by an earlier session.
        SaveLoadGameDataController.loadComplete = false;

        // Work that has no timing block after it, such as template preinitialization or
        // InitializeTemplates, is counted in the next block's reading.
        Stopwatch sw = Stopwatch.StartNew();

        // Preinitializing Areas
        GenericAreaManager.InitializeGenericManager();
        ZoneAreaManager.InitializeZoneAreaManager();
        InternationalAreaManager.InitializeInternationalAreaManager();
        TerminalAreaManager.InitializeTerminalManager();

        // Initialize Jira Manager
        StartCoroutine(Singleton<JiraManager>.Instance.InititalizeJiraManager());
        // StartCoroutine runs the started coroutine only up to its first yield before returning,
        // so this reading covers the area managers plus that first segment, not the whole manager
        // initialization.
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Inititalize Jira Manager: " + time + "ms");
            }
            sw.Restart();
        }

        // Preinitializing templates
        if (!Singleton<TemplateController>.Instance.preinitialized)
        {
            // Skipped when templates were already preinitialized.
            Singleton<TemplateController>.Instance.PreInitializeTemplates();
        }

        // Preinitializing businesses
        if (!SingletonNonDestroy<BusinessController>.Instance.businessControllerPreInitialized)
        {
            // Passes the loading panel's text setters as callbacks so business preinitialization
            // can report progress while it runs.
            SingletonNonDestroy<BusinessController>.Instance.PreInitializeBusinesses(Singleton<SceneMessagePanelUI>.Instance.SetLoadingText, Singleton<SceneMessagePanelUI>.Instance.SetConsoleText);
            if (enableTimeLogging)
            {
                long time = sw.ElapsedMilliseconds;

                totalTime += time;
                if (time > maxTime)
                {
                    print("--> Pre Initialize Businesses: " + time + "ms");
                }
                sw.Restart();
            }
        }

        /// We have to preload mods before LimitedSpacePlacementSystem.Instance to create ItemData objects from
        /// mods before opening the BuildMode menu
        ///     ModManager
        ///         Assets Bundles
        /// 
        if (!ModManager.ModsQueued)
        {
            try
            {
                // Any exception from mod loading shows a dialog whose confirm action returns to
                // the menu. The yield break below then ends the launch, so no later subsystem is
                // initialized.
                ModManager.InitializeMods();

                if (enableTimeLogging)
                {
                    long time = sw.ElapsedMilliseconds;

                    totalTime += time;
                    if (time > maxTime)
                    {
                        print("--> Initialize Mods: " + time + "ms");
                    }
                    sw.Restart();
                }
            }
            catch (System.Exception exc)
            {
                DialogPanel.Instance.ShowMessagePanel(QuitGameToMenu, "A mod failed to load! Try to disable any recently added mods in the main menu and try to load again.", false);
                yield break;
            }
        }

        while (!ModManager.ModsQueued) yield return null;

        // This reading includes every frame spent in the loop above waiting for ModsQueued, since
        // the stopwatch measures wall time across yields.
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Wait for Steam: " + time + "ms");
            }
            sw.Restart();
        }

        // Load queued objects
        yield return StartCoroutine(SingletonNonDestroy<BusinessController>.Instance.LoadQueuedObjects());

        // Waiting on a nested StartCoroutine suspends this coroutine until the queued business
        // objects finish loading, so the reading spans all of its frames.
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Load Queued Objects: " + time + "ms");
            }
            sw.Restart();
        }

        // Load queued templates
        yield return StartCoroutine(Singleton<TemplateController>.Instance.LoadQueuedObjects());

        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Load Queued Templates: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<TimeController>.Instance.InitializeTime();

        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Time: " + time + "ms");
            }
            sw.Restart();
        }

        // Start Progression
        Singleton<ProgressionManager>.Instance.InitializeProgression();

        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Progression: " + time + "ms");
            }
            sw.Restart();
        }

        // Start Simulation
        Singleton<EconomyController>.Instance.StartEconomySimulationCoroutines();

        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Economy Simulation: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<AirportRatingManager>.Instance.InitializeAirportRating();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Airport Rating: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<UIController>.Instance.InitializeUI();

        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize UI: " + time + "ms");
            }
            sw.Restart();
        }

        // Runs after InitializeUI and has no timing block of its own, so its time is included in
        // the audio reading below.
        Singleton<TemplateController>.Instance.InitializeTemplates();

        Singleton<AudioController>.Instance.InitializeAudio(false);

        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Audio: " + time + "ms");
            }
            sw.Restart();
        }

        FolderController.Instance.InitializeFolderController();

        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Folder Controller: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<ObjectPoolController>.Instance.InitializePool();

        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Pool: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<JobTaskController>.Instance.InitializeJobTaskController();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize JobTask Controller: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<IncidentController>.Instance.InitializeIncidentSystem();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            // This step uses a 1 ms threshold instead of maxTime, so it prints for nearly any
            // measurable duration.
            if (time > 1)
            {
                print("--> Initialize Incident System: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<NotificationController>.Instance.InitializeNotificationSystem();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Notifications System: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<LightController>.Instance.InitializeLightController();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Activate Light Monitor: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<AirportController>.Instance.InitializeAirportController();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Airport Controller: " + time + "ms");
            }
            sw.Restart();
        }

        SingletonNonDestroy<BusinessController>.Instance.Initialize();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Businessess: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<AirportDeliveryController>.Instance.InitializeShipmentDeliveries();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Order Deliveries: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<CandidateController>.Instance.InitializeCandidateSystem();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Candidate System: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<StatisticsRepository>.Instance.InitializeStatisticsSystem();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Statistics System: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<SaveLoadGameDataController>.Instance.InitializeGameSession();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Game Session: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<EmailController>.Instance.InitializeEmailSystem();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Email System: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<TutorialController>.Instance.InitializeTutorials();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Tutorials: " + time + "ms");
            }
            sw.Restart();
        }

        // Requires a MEC.Timing component on this same GameObject; GetComponent returns null
        // otherwise and the call throws.
        transform.GetComponent<MEC.Timing>().Initialize();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Timings: " + time + "ms");
            }
            sw.Restart();
        }

        // Start Traffic Controller
        Singleton<TrafficController>.Instance.InitializeTrafficController();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Traffic Controller: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<AirTrafficController>.Instance.InitializeAirTraffic();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Start AirTraffic Simulation: " + time + "ms");
            }
            sw.Restart();
        }

        // Start Construction
        Singleton<ConstructionController>.Instance.StartConstructionSimulationCoroutines();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Start Construction Simulation: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<ProcurementController>.Instance.InitializeProcurementSystem();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Procurement System: " + time + "ms");
            }
            sw.Restart();
        }

        HeatMapResizer.Initialize();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize Heat Maps: " + time + "ms");
            }
            sw.Restart();
        }

        // All four path managers are started before any wait. The loops below then poll the
        // SystemGo flags of the person, vehicle and conveyor-belt managers one frame at a time, in
        // that order, so the coroutine resumes once all three report ready.
        Singleton<PathRequestManagerPerson>.Instance.Initialize();
        Singleton<PathRequestManagerAircraft>.Instance.Initialize();
        Singleton<PathRequestManagerVehicle>.Instance.Initialize();
        Singleton<PathRequestManagerConveyorBelt>.Instance.Initialize();
        while (!Singleton<PathRequestManagerPerson>.Instance.SystemGo)
        {
            yield return null;
        }
        while (!Singleton<PathRequestManagerVehicle>.Instance.SystemGo)
        {
            yield return null;
        }
        while (!Singleton<PathRequestManagerConveyorBelt>.Instance.SystemGo)
        {
            yield return null;
        }

        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize PathRequest Managers: " + time + "ms");
            }
            sw.Restart();
        }

        Singleton<AutoPlannerSystem>.Instance.Initialize();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;

            totalTime += time;
            if (time > maxTime)
            {
                print("--> Initialize AutoPlanner System: " + time + "ms");
            }
            sw.Restart();
        }

        // Notify environment of first hour
        Singleton<EnvironmentController>.Instance.NotifyHourHasPassed();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;
            totalTime += time;
            if (time > maxTime)
            {
                print("--> Notify Environment: " + time + "ms");
            }
            sw.Restart();
        }

        // Blocks until loadComplete turns true; if nothing sets it, the loading panel stays up and
        // the rest of the launch never runs.
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }

        Singleton<AudioController>.Instance.SetAmbianceToCenter();

        Singleton<UIController>.Instance.LoadUI();
        if (enableTimeLogging)
        {
            long time = sw.ElapsedMilliseconds;
            totalTime += time;
            if (time > maxTime)
            {
                print("--> Load UI: " + time + "ms");
            }
            sw.Restart();
        }

        // The loading panel is hidden only after the load has completed and the UI has been
        // loaded.
        Singleton<SceneMessagePanelUI>.Instance.ShowHideLoadingPanel(false, true, LocalizationManager.GetLocalizedValue("GameController.cs.key.5"));
        Singleton<PlayerInputController>.Instance.InitializePlayerInput();

        // Set before sandbox settings, time start and climate, so code checking gameLaunched
        // during those calls already sees true.
        gameLaunched = true;

        // Applies the stored sandbox options now that the game is running; see SetSandboxSettings.
        SetSandboxSettings(GameDataController.Sandbox);

        Singleton<TimeController>.Instance.NormalTime();

        Singleton<WeatherController>.Instance.LaunchGameWorldClimate();
        Singleton<AudioController>.Instance.LaunchAudio();
        Singleton<ConnectionManager>.Instance.TriggerUpdate(Enums.ConnectionTriggerType.All, true);

        Singleton<ConveyorBeltSystemController>.Instance.UpdateAllConveyorBeltNodes();
        Singleton<ConveyorBeltSystemController>.Instance.UpdateAllBeltConnections();

        TravelController.GenerateDomesticAirports();

        // With logging on, totalTime includes only measured steps, so the calls after the last
        // timing block are not part of the printed total.
        if (enableTimeLogging)
        {
            print(string.Concat("[LAUNCHING]: Launched Airport CEO ", Application.version, " in: ", totalTime, "ms"));
        }
        else
        {
            print("[LAUNCHING]: Launched Airport CEO " + Application.version);
        }

        // Initialize front tutorial if not in any persistent tutorial
        // This is done here instead of the launch-to-tutorials, because we need to intercept the main game launch process at that point compared to the Tutorial Controller
        yield return null;
        // Applies only to the ContinueGame load setting. A save still in the Introduction tutorial
        // branch shows and starts the front tutorial, and any other branch marks the introduction
        // completed. Other load settings leave the front tutorial untouched.
        if (Singleton<SaveLoadGameDataController>.Instance.inputGameLoadSetting == Enums.GameLoadSetting.ContinueGame)
        {
            if (Singleton<TutorialController>.Instance.currentBranchType == TutorialController.TutorialBranch.Introduction)
            {
                FrontTutorialUI.Instance.ShowHideFrontTutorialPanel(true, true);
                FrontTutorialUI.Instance.StartIntroduction();
            }
            else
            {
                FrontTutorialUI.Instance.SetIntroductionCompleted(true);
            }
        }

        Singleton<ProgressionManager>.Instance.StartProjectFromSerializedData();

        // Shows a localized warning dialog when the localization loader has flagged an error.
        if (LocalizationManager.languageError)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("GameController.cs.key.0"), false, TextAlignmentOptions.Center);
        }

        SingletonNonDestroy<AchievementManager>.Instance.InitializeAchievementManager();
        // Achievements are invalidated if any one of three conditions holds: the airport data's
        // aspect-ratio flag, a sandbox session profile, or a save whose major version is "Alpha"
        // with a minor version below 36. For example, Alpha 35 invalidates and Alpha 36 does not,
        // while any other major label skips the minor check.
        if (Singleton<AirportController>.Instance.AirportData.uiAspectRatioFixed || GameDataController.GetUpdatedPlayerSessionProfileData().sandbox || (Singleton<AirportController>.Instance.AirportData.MajorVersion.Equals("Alpha") && Singleton<AirportController>.Instance.AirportData.MinorVersion < 36))
        {
            SingletonNonDestroy<AchievementManager>.Instance.SetAchievementsInvalid();
        }

        Singleton<HeatMapManager>.Instance.InitializeHeatMapManager();

        PerformGenericTest();

        // Calls both interaction-panel handlers once directly at launch.
        Singleton<InteractionPanelUI>.Instance.NotifyMinuteHasPassedInstant();
        Singleton<InteractionPanelUI>.Instance.NotifyFiveMinutesHasPassed();

        if (GameSettingManager.PauseOnStart && SaveLoadGameDataController.loadComplete)
        {
            Singleton<TimeController>.Instance.StopTime();
        }

        SingletonNonDestroy<DataPlaceholderItems>.Instance.LoadStickers();

        // Converts fonts only when the processor type string starts with the checked prefix.
        if (SystemInfo.processorType.StartsWith("Apple")) // Check for M1 chip
        {
            print("M1 chip found!");
            Singleton<UIController>.Instance.ConvertAllBrokenFonts();
        }

        yield return null;
    }

    // Quiting
    public void QuitGameToMenu()
    {
        // Also used as the confirm action of the mod-failure dialog in LaunchGame; settings are
        // saved before the quit coroutine starts.
        GameSettingManager.SaveGameSettings();
        StartCoroutine(InvokeQuitGame(false, LocalizationManager.GetLocalizedValue("GameController.cs.key.80")));
    }

    public void QuitGameToDesktop()
    {
        GameSettingManager.SaveGameSettings();
        // The desktop path additionally destroys this manager on the persistent object before
        // quitting.
        Singleton<DontDestroyOnSceneChange>.Instance.DestroySteamManager();
        StartCoroutine(InvokeQuitGame(true, LocalizationManager.GetLocalizedValue("GameController.cs.key.81")));
    }

    /// <summary>
    /// Shared by both quit methods. It flags the quit, hides any dialog, waits frame by frame until
    /// no save is running and closes the save and settings panels. It then copies the session log
    /// into a per-save folder, fades in the quitting message and cancels tasks. Finally it either
    /// quits the application or resets mods, persistent controllers and static systems and loads
    /// the main menu scene.
    /// </summary>
    IEnumerator InvokeQuitGame(bool quitToDesktop, string quittingMessageToDisplay)
    {
        isQuitting = true;
        DialogPanel.Instance.HidePanel();

        // Waits so a save still being written finishes before the log copy and the scene change.
        while(SaveLoadGameDataController.isSaving)
        {
            yield return null;
        }

        if (Singleton<SavePanelUI>.Instance.IsDisplayed)
        {
            Singleton<SavePanelUI>.Instance.ShowHidePanel(false);
            Singleton<GameSettingsPanelUI>.Instance.ShowHidePanel(false);
        }

        Singleton<SceneMessagePanelUI>.Instance.gameObject.SetActive(true);

        // Log archiving is skipped for an empty save name; any exception inside is logged and the
        // quit still continues.
        if (Singleton<SaveLoadGameDataController>.Instance.saveName != "")
        {
            try
            {
                // Reads the current log file in full before the folder is pruned and the copy is
                // written.
                byte[] content = File.ReadAllBytes(Singleton<JiraManager>.Instance.GetLogPath());

                // Keeps one log folder per save name, inside a Logs subfolder of the application's
                // persistent data path.
                string logFolderPath = Path.Combine(Application.persistentDataPath, "Logs", Singleton<SaveLoadGameDataController>.Instance.saveName);
                Utils.CreateFolderIfNotExist(logFolderPath);

                // Deletes the oldest files until fewer than LOGS_TO_SAVE remain, so that after the
                // new file is written at most 16 are kept. If a deletion does not lower the file
                // count, the loop stops and the extra files are kept.
                while (Directory.GetFiles(logFolderPath).Length >= LOGS_TO_SAVE)
                {
                    int fileCount = Directory.GetFiles(logFolderPath).Length;
                    // Picks the entry with the earliest creation time as the one to delete.
                    var fi = new DirectoryInfo(logFolderPath).GetFileSystemInfos().OrderBy(info => info.CreationTime).First();

                    try
                    {
                        Utils.TryDeleteFile(fi.FullName, "");
                    }
                    catch (System.Exception ex) { Debug.LogError("Couldn't delete log file " + fi.FullName + ": " + ex + ", " + ex.StackTrace); }

                    if (Directory.GetFiles(logFolderPath).Length >= fileCount)
                    {
                        break;
                    }
                }

                // The file name carries a local timestamp in yyMMdd-HHmmss format, so names sort
                // by time.
                File.WriteAllBytes(Path.Combine(logFolderPath, "persistentlog_" + System.DateTime.Now.ToString("yyMMdd-HHmmss") + ".txt"), content);
            } catch (System.Exception ex)
            {
                Debug.LogError("Could not create logfiles: " + ex.ToString() + "   " + ex.StackTrace);
            }
        }

        // Waits for the fade to finish before tasks are cancelled and the scene or application is
        // left.
        yield return StartCoroutine(Singleton<SceneMessagePanelUI>.Instance.FadeLoadingDisplay(true, false, quittingMessageToDisplay));

        TaskManager.CancelAllTasks();
        if (quitToDesktop)
        {
            Debug.Log("QUITTING TO DESKTOP..." + "\n\n\n");
            Utils.QuitGame();
        }
        else
        {
            Debug.Log("QUITTING TO MAIN MENU..." + "\n\n\n");
            // DontDestroyOnLoad keeps the marker through the scene load below, and the Find guard
            // keeps at most one active copy when quitting to the menu more than once.
            if (GameObject.Find("IgnoreMainMenuAnimations") == null)
            {
                Object.DontDestroyOnLoad(new GameObject("IgnoreMainMenuAnimations"));
            }
            SingletonNonDestroy<BusinessController>.Instance.ResetForMainMenu();
            SingletonNonDestroy<AchievementManager>.Instance.ResetForMainMenu();
            Singleton<TemplateController>.Instance.ResetForMainMenu();
            SingletonNonDestroy<LiveryController>.Instance.ResetForMainMenu();
            // Clearing ModsQueued makes the next LaunchGame run InitializeMods again instead of
            // skipping it.
            ModManager.ModsQueued = false;
            ModManager.ResetLoadedMods();
            // Static state is cleared before the menu scene loads; see ResetAllSystems.
            ResetAllSystems();
            SceneManager.LoadScene("MainMenuWorld");
        }
    }

    /// <summary>
    /// Clears static state that would otherwise outlive the scene: the aircraft and person systems,
    /// merged tiles, the four area managers and the floor list. It is called from the main-menu
    /// quit path just before the scene load.
    /// </summary>
    public void ResetAllSystems()
    {
        AircraftBreakingSystem.ClearSystem();
        AircraftAccelerationSystem.ClearSystem();
        AircraftDirectMovementSystem.ClearSystem();
        AircraftFlyingSystem.ClearSystem();
        AircraftPathMovementSystem.ClearSystem();
        PersonNeedUpdateSystem.ClearSystem();
        PersonPercieveTimeSystem.ClearSystem();
        PersonPercieveWorldSystem.ClearSystem();
        TileMerger.ClearMergedTiles();
        AreaManager<ZoneArea>.ClearAreas();
        AreaManager<TerminalArea>.ClearAreas();
        AreaManager<GenericArea>.ClearAreas();
        AreaManager<InternationalArea>.ClearAreas();
        FloorManager.ClearFloorList();
    }

    void OnApplicationQuit()
    {
        /// No data should really need to be saved when the applications quits since doing a full save when we quit to main menu
        /// or to desktop previously ensures that the game is saved 
    }

    // Sandbox
    public void EnableSandbox(bool value)
    {
        // Works on the shared sandbox object from GameDataController. Settings are re-applied only
        // when enabling, so disabling does not reset construction simulation, projects or areas
        // here.
        Sandbox sandbox = GameDataController.Sandbox;

        sandbox.EnableDisableFullSandbox(value);
        if (value) SetSandboxSettings(sandbox);
    }

    private void SetSandboxSettings(Sandbox sandbox)
    {
        // Invalidation is one-way in this class; turning the sandbox off later does not restore
        // achievements.
        if (sandbox.SandboxEnabled)
        {
            SingletonNonDestroy<AchievementManager>.Instance.SetAchievementsInvalid();
        }

        // Always written, as the inverse of the disable flag, so it also turns construction
        // simulation back on when that flag is false.
        Singleton<ConstructionController>.Instance.simulateConstruction = !sandbox.DisableConstructionSimulation;

        if (sandbox.ProjectsUnlocked)
        {
            Singleton<ProgressionManager>.Instance.CompleteAll();
        }

        if (sandbox.AllAreasUnlocked)
        {
            Singleton<EnvironmentController>.Instance.SandboxUnlockAllAreas();
        }
    }

    private void PerformGenericTest()
    {
    }

    IEnumerator DebugCoroutineForDataChecking()
    {
        yield break;
    }

    /// <summary>
    /// Runs 10000 trials, each drawing 23 values through Utils.RandomRangeI with bounds 1 and 365.
    /// It counts the trials in which any two values are equal and prints that count at the end. It
    /// changes no game state.
    /// </summary>
    public void DeployEasterEggs()
    {
        int targetNumber = 23;
        int tries = 10000;
        int collisions = 0;
        int randomMax = 365;

        for (int i = 0; i < tries; i++)
        {
            int matches = 0;

            int[] randomNumbers = new int[targetNumber];

            for (int j = 0; j < targetNumber; j++)
            {
                randomNumbers[j] = Utils.RandomRangeI(1f, randomMax);
            }

            // Each value matches itself, so a trial with all distinct values yields exactly 23
            // matches; one equal pair adds 2 more, since both (k, l) and (l, k) are counted,
            // giving 25.
            for (int k = 0; k < randomNumbers.Length; k++)
            {
                for (int l = 0; l < randomNumbers.Length; l++)
                {
                    if (randomNumbers[k] == randomNumbers[l])
                    {
                        matches++;
                    }
                }
            }
            // Subtracting the 23 self-matches leaves a positive value only when some pair is
            // equal; in the example above, 25 - 23 = 2 counts as one collision.
            if (matches - targetNumber > 0)
            {
                collisions++;
            }
        }
        print("Matches: " + collisions + " of " + tries + "tries");
    }
}
