    /*
     * Saves the running game world into a save folder and restores it, and decides at session
     * start whether to build a new world or load one. Saving runs as a coroutine that pauses time
     * and input, writes each enabled data category into a sibling "_temp" folder with up to five
     * attempts, and only then replaces the real save folder with the temp folder. Loading a save
     * by path records the path on a persistent "LoadData" object and reloads the scene; the next
     * InitializeGameSession call finds that object and runs LoadGameDataCoroutine, which restores
     * the categories in a fixed order across several frames while updating the loading screen.
     * Autosave folder names are kept in a linked list with the newest at the front, trimmed to a
     * fixed count. The static flags loadComplete and isSaving are set here and can be read
     * anywhere.
     */
    using Serializers;
    using UnityEngine;
    using System;
    using System.IO;
    using System.Collections;
    using System.Diagnostics;
    using System.Collections.Generic;
    using Ionic.Zip;
    using System.Linq;
    using TMPro;
    using UnityEngine.SceneManagement;
    using Debug = UnityEngine.Debug;

    /// <summary>
    /// This class manages all game data saving and loading.
    /// </summary>
    public class SaveLoadGameDataController : Singleton<SaveLoadGameDataController> {

        /// <summary>
        /// Set to true if the game should pause after it has loaded.
        /// </summary>
        public bool pauseOnLoad;
        /// <summary>
        /// Set as true to be able to load/save before build.
        /// </summary>
        private bool useEditorSaves;
        /// <summary>
        /// Set if game has been loaded in its entirety.
        /// </summary>
        [HideInInspector]
        public static bool loadComplete = false;
        /// <summary>
        /// Set if save process is running.
        /// </summary>
        public static bool isSaving = false;

        /// <summary>
        /// The parameter from main menu to set how to load the game.
        /// </summary>
        [HideInInspector]
        public Enums.GameLoadSetting inputGameLoadSetting;

        /// <summary>
        /// The name of the save to load during game start.
        /// </summary>
        [Header("Shared save to load:")]
        public string saveName;
        /// <summary>
        /// Set if you intent to load your own test save.
        /// </summary>
        public bool loadMyTestSave;
        /// <summary>
        /// Set if you intent to load your the default test save.
        /// </summary>
        public bool loadDefaultTestSave;
        /// <summary>
        /// Set if you intent to load your users "More Coming Down the Pipeline" save
        /// </summary>
        public bool loadLatestReport;
        /// <summary>
        /// The local path of the save to load during game start.
        /// </summary>
        [HideInInspector]
        public string savePath;
        /// <summary>
        /// The search folder path for all saves.
        /// </summary>
        string userSavedDataSearchPath;

        /// <summary>
        /// Temporary load handler, when loading from main menu.
        /// </summary>
        MainMenuWorldLoadHandler tempGameControlWorldLoadHandler;

        /// <summary>
        /// Set to true when an excaption has occurred during data saving.
        /// </summary>
        public bool exceptionOccurredDuringSaving = false;
        /// <summary>
        /// Set to true when an excaption has occurred during data loading.
        /// </summary>
        public bool exceptionOccurredDuringLoading = false;

        /// <summary>
        /// Hold autosave names.
        /// </summary>
        LinkedList<string> autosaves;
        /// <summary>
        /// Defines the number of autosaves to stored.
        /// </summary>
        const int NBR_AUTO_SAVES = 5;

        

        /// <summary>
        /// Per-category switches read by LoadGameDataCoroutine; a false flag skips that category's
        /// deserializer. For aircraft, vehicles and persons a false flag makes the loader reset the
        /// matching interaction objects on structures instead.
        /// </summary>
        [Serializable]
        public struct DeserializeSettings {
            public bool deserializeGameData;
            public bool deserializeStructures;
            /// <summary>
            /// Gates both zone and room deserialization; there is no separate room flag.
            /// </summary>
            public bool deserializeZones;
            public bool deserializeItems;
            public bool deserializeAircraft;
            public bool deserializeVehicles;
            public bool deserializePersons;
            public bool deserializeAssets;
        }
        /// <summary>
        /// Per-category switches read by SaveGameData. Each true flag adds one serializer call to
        /// every save attempt, and a false flag means the category is neither written nor able to
        /// fail the attempt.
        /// </summary>
        [Serializable]
        public struct SerializeSettings {
            public bool serializeGameData;
            /// <summary>
            /// Gates both ZoneSerializer and RoomSerializer in a save attempt.
            /// </summary>
            public bool serializeStructures;
            public bool serializeZones;
            public bool serializeItems;
            public bool serializeAircraft;
            public bool serializeVehicles;
            public bool serializePersons;
            public bool serializeAssets;
        }

        [Space(2)]
        [Header("Serialize")]
        /// <summary>
        /// The settings for serialize data.
        /// </summary>
        public SerializeSettings serializeSettings;
        [Space(2)]
        [Header("Deserialize")]
        /// <summary>
        /// The settings for deserialize data.
        /// </summary>
        public DeserializeSettings deserializeSettings;

        /// <summary>
        /// To check which person system is causing problem.
        /// </summary>
        [Space]
        public bool debugPrints;
        /// <summary>
        /// Only deserializes the person given in personToDeserialize.
        /// </summary>
        public bool deserializeOnlyOnePerson;
        /// <summary>
        /// The person GUID that should be deserialized.
        /// </summary>
        public string personToDeserialize;

        /// <summary>
        /// Number of saves to keep while loading.
        /// </summary>
        public int nbrSavesToKeep = 1;

        /// <summary>
        /// Times the whole save or load. It is started in SaveGameData and LoadGameDataCoroutine
        /// and reset after each final log line.
        /// </summary>
        Stopwatch sw = new Stopwatch();
        /// <summary>
        /// Times single steps for the debugPrints output; each step restarts or resets it before
        /// the next one.
        /// </summary>
        Stopwatch sw2 = new Stopwatch();


        /// <summary>
        /// Initializes this instance.
        /// </summary>
        new void Awake() {
            // Runs the Singleton base setup first, since this method hides the base Awake with
            // new.
            base.Awake();

            // This local shadows the savePath field, which keeps its own value. Creating the
            // folder here lets the GetDirectories call below run without a missing-directory
            // error.
            string savePath = Utils.GetDefaultSavePath();
            Utils.CreateFolderIfNotExist(savePath);

            // Front holds the newest autosave and back the oldest, because AttemptAutoSave trims
            // from the back.
            autosaves = new LinkedList<string>();
            pauseOnLoad = false;
            useEditorSaves = false;

            // Any inspector value for these two flags is overwritten here, so the test-save
            // branches in InitializeGameSession run only if something sets the flags after Awake.
            loadMyTestSave = false;
            loadDefaultTestSave = false;

            // The trailing slash matters: InitializeGameSession strips this exact prefix from a
            // full save path to get a bare save name.
            if (!useEditorSaves) {
                userSavedDataSearchPath = savePath + "/";
            } else {
                userSavedDataSearchPath = Utils.GetDevelopmentSaveDataPath();
            }

            // Only autosave folders sitting directly in the save folder are picked up. Their names
            // start with the date, so sorted by name the first one is the oldest; GetDirectories
            // itself returns them in no set order.
            string[] existingAutoSaves = Directory.GetDirectories(userSavedDataSearchPath, "autosave*").OrderBy(d => d, StringComparer.Ordinal).ToArray();
            // AddFirst over the ascending list leaves the newest at the front; folders a, b, c
            // become c, b, a. These entries are full paths, while AttemptAutoSave adds bare
            // titles. Path.Combine returns an absolute second argument unchanged, so both forms
            // resolve to the same folder when deleted.
            for (int i = 0; i < existingAutoSaves.Length; i++) {
                autosaves.AddFirst(existingAutoSaves[i]);
            }
        }

        /// <summary>
        /// Initializes the type of game session to start (new world, load hosts world, new client, new host)
        /// </summary>
        public void InitializeGameSession() {
            // Cleared first so other code treats the world as not ready until StartNewGame or
            // LoadGameDataCoroutine sets it again.
            loadComplete = false;

            // On the first session the grid is used as is. Every later session resets it so
            // nothing from the previous world remains.
            if (GridManager.isFirstLoad) {
                GridManager.isFirstLoad = false;
            } else {
                GridManager.ResetGrid();
            }

            FloorManager.currentFloor = 0;

            //Check for load input from main menu
            if (GameObject.Find("PlayerSessionProfileDataObject") != null) {

                // The main menu leaves this object behind. Its gameLoadSetting picks the new-game
                // or continue branch, and for any other value nothing is loaded, though the object
                // is still destroyed and the method returns.
                tempGameControlWorldLoadHandler = GameObject.Find("PlayerSessionProfileDataObject").GetComponent<MainMenuWorldLoadHandler>();

                if (tempGameControlWorldLoadHandler.gameLoadSetting == Enums.GameLoadSetting.NewGame) {

                    // Clearing the path and name keeps later saves from targeting a save that was
                    // open before.
                    savePath = "";
                    saveName = "";
                    inputGameLoadSetting = Enums.GameLoadSetting.NewGame;
                    NewPlayerSessionProfileData playerProfileData = tempGameControlWorldLoadHandler.GetNewGamePlayerProfileData();
                    GameDataController.SetPlayerSessionProfileData(playerProfileData);

                    // Start funds and world size are set from the profile before StartNewGame
                    // runs, because StartNewGame reads worldSizeType to pick the grid size.
                    Singleton<EconomyController>.Instance.SetStartFunds(playerProfileData.playerDifficultySetting);

                    Singleton<AirportController>.Instance.AirportData.worldSizeType = playerProfileData.largeWorld ? Enums.WorldSize.Large : Enums.WorldSize.Normal;
                    Singleton<CameraController>.Instance.InitializeCamera();

                    StartNewGame(false);

                } else if (tempGameControlWorldLoadHandler.gameLoadSetting == Enums.GameLoadSetting.ContinueGame) {

                    inputGameLoadSetting = Enums.GameLoadSetting.ContinueGame;
                    // The field must hold the path before LoadGameData starts the coroutine,
                    // because the coroutine reads savePath from the field rather than from a
                    // parameter.
                    savePath = tempGameControlWorldLoadHandler.GetSaveName();
                    LoadGameData(tempGameControlWorldLoadHandler.isMod);
                    // The save name is the path with the menu handler's search prefix removed, for
                    // example ".../Saves/MyAirport" with prefix ".../Saves/" gives "MyAirport".
                    saveName = savePath.Replace(MainMenuWorldLoadHandler.Instance.userSavedDataSearchPath, "");
                }

                // Destroying the handler keeps the next InitializeGameSession from acting on the
                // same menu request again.
                Destroy(tempGameControlWorldLoadHandler.gameObject);
                return;
            }

            //Check for a load set by a chunk in the infoport
            if (GameObject.Find("LoadData")) {
                // This object was created by LoadGameData(string) and kept across the scene reload
                // with DontDestroyOnLoad.
                GameObject loadObject = GameObject.Find("LoadData");
                LoadData loadData = loadObject.GetComponent<LoadData>();

                savePath = loadData.path;
                LoadGameData(false);

                // The prefix is removed first, then every backslash, so a path ending in a
                // backslash and "MyAirport" after the prefix still yields "MyAirport".
                saveName = savePath.Replace(userSavedDataSearchPath, "");
                saveName = saveName.Replace("\\", "");
                // Destroyed so a later session start does not repeat this load.
                Destroy(loadObject);
                return;
            }

            // Check if a save name is typed in the inspector
            if (!saveName.Equals("") || loadMyTestSave || loadDefaultTestSave) {

                inputGameLoadSetting = Enums.GameLoadSetting.EditorContinueGame;

                // An explicit save name wins over both test flags.
                if (!saveName.Equals("")) {
                    loadMyTestSave = false;
                    loadDefaultTestSave = false;
                }

                if (loadMyTestSave) {
                    saveName = Utils.GetTestFolderName();
                } else if (loadDefaultTestSave) {
                    saveName = "LargeWorld";
                }

                // Combining with the trailing-slash search path gives the folder that
                // LoadGameDataCoroutine checks with Directory.Exists.
                savePath = Path.Combine(userSavedDataSearchPath, saveName);

                LoadGameData(false);

            } else if (loadLatestReport) {
                // Get downloads folder
                string downloadsPath = Utils.GetDownloadsFolder();
                // With no downloads folder there is nothing to search, so an empty world starts.
                if (string.IsNullOrEmpty(downloadsPath)) {
                    StartEmptyWorld();
                    return;
                }
                DirectoryInfo dinfo = new DirectoryInfo(downloadsPath);

                // Check for any save files in downloads folder
                List<FileInfo> files = dinfo.GetFiles("ACEO-*_save*.zip").ToList();
                files.AddRange(dinfo.GetFiles("ACEO-*_original*.zip").ToList());
                files.AddRange(dinfo.GetFiles("ACEO-*_broken*.zip").ToList());
                files.AddRange(dinfo.GetFiles("MERCURY-*_save*.zip").ToList());
                files.AddRange(dinfo.GetFiles("MERCURY-*_original*.zip").ToList());
                files.AddRange(dinfo.GetFiles("MERCURY-*_broken*.zip").ToList());
                files.AddRange(dinfo.GetFiles("MERC-*_save.zip").ToList());

                if (files.Count == 0) {
                    // Load empty world if no save file found
                    Utils.Log("No save files found in downloads-folder! Loading empty game world...");
                    StartEmptyWorld();
                } else {
                    // Order on writedata
                    files = files.OrderByDescending(f => f.LastWriteTime).ToList();

                    // Get latest save file
                    nbrSavesToKeep = Utils.ClampMin(nbrSavesToKeep, 1);

                    // Deletes the oldest zip and its extracted folder until only nbrSavesToKeep
                    // remain. With four zips and a keep count of 1, three pairs are deleted and
                    // only the newest stays.
                    while (files.Count > nbrSavesToKeep) {
                        FileInfo oldestFile = files.Last();
                        string zipPath = oldestFile.FullName;
                        string extractPath = zipPath.Replace(".zip", "");
                        if (File.Exists(zipPath)) Utils.TryDeleteFile(zipPath);
                        if (Directory.Exists(extractPath)) Utils.TryDeleteDirectory(extractPath);
                        files.Remove(oldestFile);
                    }

                    string saveFileName = files[0].Name.Replace(".zip", "");

                    // Extract it from zip file
                    using (ZipFile zip = ZipFile.Read(files[0].FullName)) {
                        string extractPath = Path.Combine(downloadsPath, saveFileName);
                    
                        // Check if we haven't already extracted it
                        if (!Directory.Exists(extractPath)) {
                            Directory.CreateDirectory(extractPath);
                            // lets extract everything in the zip into the created dir
                            zip.ExtractAll(extractPath);
                        }

                        // Set path
                        saveName = saveFileName;
                        savePath = extractPath;
                        Utils.Log("Loading " + saveName);
                        // The coroutine reads from the extracted folder, not from the zip, so
                        // disposing the zip when this block ends does not affect the load.
                        LoadGameData(false);
                    }
                }
            } else {
                // No load source matched, so a new empty world is built.
                StartEmptyWorld();
            }


        }

        /// <summary>
        /// Starts an empty world.
        /// </summary>
        void StartEmptyWorld() {
            // The camera is set up before StartNewGame, in the same order as the main-menu
            // new-game branch.
            Singleton<CameraController>.Instance.InitializeCamera();

            inputGameLoadSetting = Enums.GameLoadSetting.EditorNewGame;
            savePath = "";
            saveName = "";

            StartNewGame(false);
        }

        /// <summary>
        /// Starts a new game.
        /// </summary>
        void StartNewGame(bool isLoading) {
            // Clears static area, tile and floor state in both the new-game and loading cases, so
            // nothing from the previous world survives.
            TileMerger.ClearMergedTiles();
            AreaManager<ZoneArea>.ClearAreas();
            AreaManager<GenericArea>.ClearAreas();
            AreaManager<TerminalArea>.ClearAreas();
            AreaManager<InternationalArea>.ClearAreas();
            FloorManager.ClearFloorList();

            bool continueMode = Singleton<ConstructionController>.Instance.simulateConstruction;

            // Only a fresh world builds grid, weather and environment here. With isLoading true,
            // LoadGameDataCoroutine does these steps itself after reading the save.
            if (!isLoading) {
                // Normal worlds get GridManager.defaultGrid and every other size type gets
                // defaultGridLarge.
                Singleton<AirportController>.Instance.AirportData.worldSize = Singleton<AirportController>.Instance.AirportData.worldSizeType == Enums.WorldSize.Normal ? GridManager.defaultGrid : GridManager.defaultGridLarge;
                Singleton<AirportController>.Instance.AirportData.useNewWorldSize = true;

                // Step timings are only logged with debugPrints on and only when a step took more
                // than 1 ms.
                sw2.Start();

                SingletonNonDestroy<GridController>.Instance.Initialize(Singleton<AirportController>.Instance.AirportData);

                if (debugPrints) {
                    if (sw2.ElapsedMilliseconds > 1) {
                        QuickLog("Initialize Grid: " + sw2.ElapsedMilliseconds + "ms");
                    }
                    sw2.Restart();
                }

                Singleton<WeatherController>.Instance.InitializeGameWorldClimate();

                if (debugPrints) {
                    if (sw2.ElapsedMilliseconds > 1) {
                        QuickLog("Initialize Weather: " + sw2.ElapsedMilliseconds + "ms");
                    }
                    sw2.Restart();
                }

                Singleton<EnvironmentController>.Instance.InitializeEnvironment(Singleton<AirportController>.Instance.AirportData, true);

                if (debugPrints) {
                    if (sw2.ElapsedMilliseconds > 1) {
                        QuickLog("Initialize Environment: " + sw2.ElapsedMilliseconds + "ms");
                    }
                    sw2.Restart();
                }

                // Runs after the environment is placed, so the grid is rebuilt with the
                // environment objects in it.
                GridManager.UpdateFullGrid();

                if (debugPrints) {
                    if (sw2.ElapsedMilliseconds > 1) {
                        QuickLog("Update Full Grid: " + sw2.ElapsedMilliseconds + "ms");
                    }
                    sw2.Restart();
                }

                Singleton<BuildingController>.Instance.UpdateAllChangable();

                if (debugPrints && sw2.ElapsedMilliseconds > 1) {
                    QuickLog("Update All Changable: " + sw2.ElapsedMilliseconds + "ms");
                }

            }

            PlayerInputController.allowPlayerKeyboardInput = true;
            PlayerInputController.allowPlayerMouseInput = true;
            Singleton<ConstructionController>.Instance.simulateConstruction = continueMode;

            // A new game sets loadComplete to true. A load leaves it unchanged, still false from
            // earlier, so LoadGameDataCoroutine decides when loading is complete.
            loadComplete |= !isLoading;

            sw.Stop();

            // Avatar spawn and economy start only happen for a fresh world; a load spawns the
            // avatar at the end of LoadGameDataCoroutine.
            if (!isLoading) {
                GameDataController.AttemptSpawnInGamePlayerAvatar();
                Singleton<EconomyController>.Instance.StartEconomy();
            }

        }

        #region Save/Load methods

        /// <summary>
        /// Make an autosave.
        /// </summary>
        public void AttemptAutoSave() {

            // Skipped while any save is running, since isSaving is static and is only cleared at
            // the very end of SaveGameData.
            if (isSaving) return;

            if (GameSettingManager.AutoSave) {

                WorldTime currentTime = Singleton<TimeController>.Instance.GetCurrentWorldTime();

                // Trims from the oldest end so that, after the new title is added, the list holds
                // at most NBR_AUTO_SAVES entries. At a count of 5 the loop runs once (i = 0). At a
                // count of 7 it runs for i = 2, 1, 0, leaving 4, then the new title makes 5.
                if (autosaves.Count >= NBR_AUTO_SAVES) {
                    for (int i = autosaves.Count - NBR_AUTO_SAVES; i >= 0; i--) {
                        string oldSavePath = Path.Combine(userSavedDataSearchPath, autosaves.Last.Value);
                        if (Directory.Exists(oldSavePath)) {
                            Utils.TryDeleteDirectory(oldSavePath, "[Autosaving] ERROR: ", true);
                        }
                        // The entry is dropped even when its folder is already gone.
                        autosaves.RemoveLast();
                    }
                }

                // The real-time part uses "hh", the 12-hour clock hour. The rest holds the in-game
                // year, day and 24-hour hour and minute, each padded to two digits.
                string autosaveTitle = ("autosave_" + DateTime.Now.ToString("yyMMdd-hhmm_") + currentTime.year + "-" + currentTime.day + "-" + currentTime.Time.Hour.ToString("00") + currentTime.Time.Minute.ToString("00"));
                // The title is added before the save runs, so it counts toward the limit even if
                // that save fails.
                autosaves.AddFirst(autosaveTitle);

                // The full path is passed on; SaveGameData's own Path.Combine returns an absolute
                // path unchanged.
                StartCoroutine(SaveGameData(Path.Combine(userSavedDataSearchPath, autosaveTitle)));
            }
        }

        /// <summary>
        /// Save the current game in the editor.
        /// </summary>
        public void SaveGameDataEditor() {
            // Passes the bare saveName; SaveGameData resolves it under the search path.
            StartCoroutine(SaveGameData(saveName));
        }

        /// <summary>
        /// Invoke save method.
        /// </summary>
        /// <param name="savePath">The save path the game should be saved to.</param>
        /// <param name="oldSaveName">Name before renaming the current save path to make sure the logs are included.</param>
        public void InvokeSaveGameData(string savePath, string oldSaveName = "") {
            // Starts the save as a coroutine on this component, so its waits and retries continue
            // over later frames after this call returns.
            StartCoroutine(SaveGameData(savePath, oldSaveName));
        }

        /// <summary>
        /// Saves the game data, all structures, items, persons and agents etc.
        /// </summary>
        /// <returns>The game data.</returns>
        /// <param name="savePath">The path to save the game data to.</param>
        /// <param name="oldSaveName">The old name of the current save path (for logs to be able to be included.)</param>
        IEnumerator SaveGameData(string savePath, string oldSaveName = "") {
            Debug.Log("[Saving]: Saving game...");
            // Set at once so AttemptAutoSave cannot start a second save while this one waits
            // through its frames.
            isSaving = true;
            exceptionOccurredDuringSaving = false;

            string saveErrorMessage = "[Saving] ERROR: Couldn't serialize {0}! Trying again... (Attempt: {1})";
            string saveErrorException = "";

            // The saving panel is shown, then real-time seconds pass so the wait still ends when
            // game time is paused.
            Singleton<MainInteractionPanelUI>.Instance.EnableDispableSavingTextPanel(true);
            yield return new WaitForSecondsRealtime(0.25f);

            float gameTimeWhenSaving = Singleton<TimeController>.Instance.currentSpeed;
            PlayerInputController.SetPlayerControlAllowed(false);
            if (gameTimeWhenSaving != 0) {
                Singleton<TimeController>.Instance.TogglePauseTime();
            }

            yield return new WaitForSecondsRealtime(0.25f);


            // A bare name resolves under the search path, while an absolute path comes back
            // unchanged. Because savePath is absolute after this line, the temp folder is savePath
            // plus "_temp", for example ".../Saves/MyAirport_temp".
            savePath = Path.Combine(userSavedDataSearchPath, savePath);
            string tempSavePath = Path.Combine(userSavedDataSearchPath, savePath + "_temp");

            sw.Start();
            int maxAttempts = 5;

            // Serialization starts only after the current frame has finished rendering.
            yield return new WaitForEndOfFrame();

            // Up to five attempts. Each one writes every enabled category into the same temp
            // folder again, and the real save folder is untouched until an attempt fully succeeds.
            for (int i = 0; i < maxAttempts; i++) {
                bool savedSuccessfully = true;

                try {
                    Utils.CreateFolderIfNotExist(tempSavePath);
                } catch (Exception e) {
                    Debug.LogError("[Saving] ERROR: Couldn't create save folder: " + tempSavePath + ", " + e + " - stack: " + e.StackTrace);
                    savedSuccessfully = false;
                }

                // If the temp folder could not be created, the pass waits a single frame and
                // retries. If this happens on the final attempt, the loop ends with
                // exceptionOccurredDuringSaving set.
                if (!savedSuccessfully) {
                    exceptionOccurredDuringSaving = true;
                    yield return null;
                    continue;
                }

                // Because of the short-circuit, a disabled category is never called.
                // saveErrorException is overwritten by every Try call, so it holds the message
                // from the last call made, and it is only read when choosing the failure dialog.
                if (serializeSettings.serializeStructures && !StructureSerializer.TrySerializeStructures(debugPrints, tempSavePath, out saveErrorException)) {
                    // The attempt number in the message is zero-based.
                    Debug.LogError(string.Format(saveErrorMessage, "structures", i));
                    savedSuccessfully = false;
                }

                if (serializeSettings.serializeZones) {
                    if (!ZoneSerializer.TrySerializeZones(debugPrints, tempSavePath, out saveErrorException)) {
                        Debug.LogError(string.Format(saveErrorMessage, "zones", i));
                        savedSuccessfully = false;
                    }
                    if (!RoomSerializer.TrySerializeRooms(debugPrints, tempSavePath, out saveErrorException)) {
                        Debug.LogError(string.Format(saveErrorMessage, "rooms", i));
                        savedSuccessfully = false;
                    }
                }

                if (serializeSettings.serializeItems && !ItemSerializer.TryStartItemSeralizer(debugPrints, tempSavePath, out saveErrorException)) {
                    Debug.LogError(string.Format(saveErrorMessage, "items", i));
                    savedSuccessfully = false;
                }

                if (serializeSettings.serializeAircraft && !AircraftSerializer.TrySerializeAircrafts(debugPrints, tempSavePath, out saveErrorException)) {
                    Debug.LogError(string.Format(saveErrorMessage, "aircraft", i));
                    savedSuccessfully = false;
                }

                if (serializeSettings.serializeVehicles && !VehicleSerializer.TrySerializeVehicles(debugPrints, tempSavePath, out saveErrorException)) {
                    Debug.LogError(string.Format(saveErrorMessage, "vehicles", i));
                    savedSuccessfully = false;
                }

                if (serializeSettings.serializePersons && !PersonSerializer.TryStartPersonSerializer(debugPrints, tempSavePath, out saveErrorException)) {
                    Debug.LogError(string.Format(saveErrorMessage, "persons", i));
                    savedSuccessfully = false;
                }

                if (serializeSettings.serializeAssets && !AssetSerializer.TrySerializeAssets(debugPrints, tempSavePath, out saveErrorException)) {
                    Debug.LogError(string.Format(saveErrorMessage, "assets", i));
                    savedSuccessfully = false;
                }

                if (serializeSettings.serializeGameData && !GameDataSerializer.TrySerializeGameData(debugPrints, tempSavePath, out saveErrorException)) {
                    Debug.LogError(string.Format(saveErrorMessage, "gamedata", i));
                    savedSuccessfully = false;
                }

                // Save the time of saving
                Utils.TryWriteFile(Utils.GetStringFromDateTime(DateTime.Now), Path.Combine(tempSavePath, "meta.txt"), out string errorMessage);


                // If save file exists, then no need to write over
                try {
                    // Looks in the existing final save folder, not in the temp folder, for a file
                    // named by the profile's logo setting. When that file is there, no logo images
                    // are written in this attempt.
                    bool saveFileExists = File.Exists(savePath + "/" + GameDataController.GetUpdatedPlayerSessionProfileData().playerAirportLogoSettings.AirportLogo);

                    if (!saveFileExists) {

                        if (SingletonNonDestroy<DataPlaceholder>.Instance.GetAirportLogo() != null) {
                            Sprite logoSprite = SingletonNonDestroy<DataPlaceholder>.Instance.GetAirportLogo();
                            // "logo.png" and "rendered_logo.png" are the names
                            // LoadGameDataCoroutine reads back.
                            File.WriteAllBytes(Path.Combine(tempSavePath, "logo.png"), Utils.TextureFromSprite(logoSprite).EncodeToPNG());
                        }

                        if (SingletonNonDestroy<DataPlaceholder>.Instance.GetRenderedAirportLogo() != null) {
                            Sprite renderedLogoSprite = SingletonNonDestroy<DataPlaceholder>.Instance.GetRenderedAirportLogo();
                            File.WriteAllBytes(Path.Combine(tempSavePath, "rendered_logo.png"), Utils.TextureFromSprite(renderedLogoSprite).EncodeToPNG());
                        }
                    }

                } catch {
                    // Any exception from the check or the PNG writes fails the whole attempt.
                    Debug.LogError(string.Format(saveErrorMessage, "airport logotype", i));
                    savedSuccessfully = false;
                }

                // A failed final attempt sets the error flag and ends the loop. Earlier failures
                // wait five frames and retry, and success clears a flag that an earlier failed
                // folder creation may have set.
                if (!savedSuccessfully) {
                    if (i == maxAttempts - 1) {
                        exceptionOccurredDuringSaving = true;
                        break;
                    }

                    for (int counter = 0; counter < 5; counter++) {
                        yield return null;
                    }
                } else {
                    exceptionOccurredDuringSaving = false;
                    break;
                }

            }

            // Runs after the attempts whatever their result. With an old name whose log folder
            // exists, each of its files is copied into the Logs folder of the current saveName
            // field with an "old_" prefix.
            if (!oldSaveName.Equals("") && Directory.Exists(Path.Combine(Application.persistentDataPath, "Logs", oldSaveName))) {
                //Copy and paste over previous log files for the new save...
                string newSaveNameLogFolderPath = Path.Combine(Application.persistentDataPath, "Logs", saveName);
                Utils.CreateFolderIfNotExist(newSaveNameLogFolderPath);

                string[] logFiles = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Logs", oldSaveName));
                for (int i = 0; i < logFiles.Length; i++) {
                    string fileText = Utils.ReadFile(logFiles[i]);
                    // This local holds only the copied file's new name; the destination folder was
                    // fixed above from the field.
                    string saveName = "old_" + Path.GetFileName(logFiles[i]);
                    string destinationPath = Path.Combine(newSaveNameLogFolderPath, saveName);
                    try {
                        Utils.TryWriteFile(fileText, destinationPath, out string errorMessage);
                    } catch (Exception e) {
                        print("[Saving] ERROR: Could not write persistant logs! Stack: " + e);
                    }
                }

            }

            // On success the old save folder is deleted first, then the temp folder is renamed
            // into its place, so the save path holds only this save's files. Exceptions from the
            // move or the thumbnail capture are printed and do not set the error flag.
            if (!exceptionOccurredDuringSaving) {
                if (Directory.Exists(savePath)) {
                    Utils.TryDeleteDirectory(savePath, "[Saving] ERROR: ");
                }
                DirectoryInfo dInfoTemp = new DirectoryInfo(tempSavePath);
                try {
                    dInfoTemp.MoveTo(savePath);
                    Singleton<CameraController>.Instance.InvokeCaptureIssueScreenshot(Path.Combine(savePath, "thumbnail.png"));
                } catch  (Exception e) {
                    print("[Saving] ERROR: Could not move from temp folder! Stack: " + e + " " + e.StackTrace);
                }
            } else {
                // On failure the partial temp folder is removed and the existing save folder is
                // left as it was.
                if (Directory.Exists(tempSavePath)) {
                    Utils.TryDeleteDirectory(tempSavePath, "[Saving] ERROR: ");
                }
                Debug.Log("[Saving] CRITICAL ERROR: Saving not possible!");
                // Error text containing "returned 112" gets a separate localized message; every
                // other failure opens a dialog linked to the issue reporting panel.
                if (!string.IsNullOrEmpty(saveErrorException) && saveErrorException.Contains("returned 112")) {
                    DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("SaveLoadGameDataController.cs.key.0"), false, alignment: TextAlignmentOptions.Center);
                } else {
                    DialogPanel.Instance.ShowMessagePanel(Singleton<GameSettingsPanelUI>.Instance.ShowIssueReportingPanel, LocalizationManager.GetLocalizedValue("SaveLoadGameDataController.cs.key.saving-issue-detected"), false);
                }
            }

            // Logged on both success and failure with the total elapsed time.
            Debug.Log("[Saving]: Game saved in " + sw.ElapsedMilliseconds + "ms!");

            sw.Reset();

            yield return new WaitForSecondsRealtime(0.25f);

            if (gameTimeWhenSaving != 0) {
                Singleton<TimeController>.Instance.TogglePauseTime();
            }

            PlayerInputController.SetPlayerControlAllowed(true);

            // After saving at speed 100, the time controller is asked to skip to the next day.
            if (gameTimeWhenSaving == 100) {
                Singleton<TimeController>.Instance.InvokeSkipToNextDay();
            }

            yield return new WaitForSecondsRealtime(0.25f);

            Singleton<MainInteractionPanelUI>.Instance.EnableDispableSavingTextPanel(false);

            // Cleared only after the last real-time wait, so autosaves stay blocked until the
            // saving panel has been hidden.
            isSaving = false;
        }

        /// <summary>
        /// Load the inspector set save game data for development purposes.
        /// </summary>
        public void LoadGameDataEditor() {
            // An empty save name does nothing; any other name triggers a full scene reload through
            // LoadGameData(string).
            if (!saveName.Equals("")) {
                string loadPath = Path.Combine(userSavedDataSearchPath, saveName);
                LoadGameData(loadPath);
            }
        }

        /// <summary>
        /// Load the game data from save path that has been set with continue game set.
        /// </summary>
        public void LoadGameData(bool isMod) {
            // Reads the savePath field, which callers set before calling. isMod is passed on to
            // GameDataSerializer.DeserializeGameData.
            inputGameLoadSetting = Enums.GameLoadSetting.ContinueGame;
            StartCoroutine(LoadGameDataCoroutine(isMod));
        }

        /// <summary>
        /// Load the game save at the given path.
        /// </summary>
        /// <param name="loadPath">The path to load the save from.</param>
        public void LoadGameData(string loadPath) {
            // Both static flags are reset before the reload so code in the new scene starts from a
            // not-loaded, not-saving state.
            loadComplete = false;
            isSaving = false;

            GameObject loadDataContainer = new GameObject();
            LoadData loadData = loadDataContainer.AddComponent<LoadData>();
            // The name must be exactly "LoadData", because InitializeGameSession looks the object
            // up by this name after the reload.
            loadDataContainer.name = "LoadData";
            // Kept at the root because Unity's DontDestroyOnLoad only applies to root GameObjects.
            loadDataContainer.transform.SetParent(null);

            loadData.path = loadPath;
            DontDestroyOnLoad(loadDataContainer);

            // Pending tasks are cancelled and all systems reset before the scene is replaced.
            TaskManager.CancelAllTasks();
            Singleton<GameController>.Instance.ResetAllSystems();
            StartCoroutine(ReloadScene());
        }

        /// <summary>
        /// Is triggered by <see cref="LoadGameData(string)"/> to reload the current scene.
        /// </summary>
        /// <returns>Enumerator.</returns>
        IEnumerator ReloadScene() {
            // The first frame is skipped, the loading panel shown, and the fade coroutine awaited
            // to its end, so the screen is covered before GameWorld is loaded.
            yield return null;
            Singleton<SceneMessagePanelUI>.Instance.gameObject.SetActive(true);
            yield return StartCoroutine(Singleton<SceneMessagePanelUI>.Instance.FadeLoadingDisplay(true, false, LocalizationManager.GetLocalizedValue("GameController.cs.key.5")));
            SceneManager.LoadScene("GameWorld");
        }

        /// <summary>
        /// Loads the game data from the save.
        /// </summary>
        /// <returns>The game data coroutine.</returns>
        IEnumerator LoadGameDataCoroutine(bool isMod) {
            // A missing folder falls back to a new game marked EditorNewGame; isMod is then
            // unused.
            if (!Directory.Exists(savePath)) {
                QuickLog("[WARNING]: Save directory (" + savePath + ") does not exist or shared save folder path is incorrect! Starting new game...");
                inputGameLoadSetting = Enums.GameLoadSetting.EditorNewGame;
                StartNewGame(false);

                yield break;
            }

            // Time and camera movement are stopped for the whole load. StartNewGame(true) then
            // clears areas and floors without building a fresh world.
            Singleton<TimeController>.Instance.StopTime();
            Singleton<CameraController>.Instance.canMoveCamera = false;

            StartNewGame(true);

            sw.Start();

            if (debugPrints) {
                QuickLog("[LOADING]: Loading process started...");
                QuickLog("-------------------------------------");
            }

            exceptionOccurredDuringLoading = false;
            string airportLogoFilename = Path.Combine(savePath, "logo.png");
            string renderedAirportLogoFilename = Path.Combine(savePath, "rendered_logo.png");

            // The rendered logo is only read when logo.png exists; otherwise both logos fall back
            // to the UINone sprite.
            if (File.Exists(airportLogoFilename)) {
                SingletonNonDestroy<DataPlaceholder>.Instance.SetAirportLogo(Utils.LoadImage(airportLogoFilename));
                SingletonNonDestroy<DataPlaceholder>.Instance.SetRenderedAirportLogo(Utils.LoadImage(renderedAirportLogoFilename));
            } else {
                print("Could not load airport logo, path: " + airportLogoFilename);
                SingletonNonDestroy<DataPlaceholder>.Instance.SetAirportLogo(SingletonNonDestroy<DataPlaceholderUI>.Instance.UINone);
                SingletonNonDestroy<DataPlaceholder>.Instance.SetRenderedAirportLogo(SingletonNonDestroy<DataPlaceholderUI>.Instance.UINone);
            }

            // Captured here and written back after all categories are loaded.
            bool continueMode = Singleton<ConstructionController>.Instance.simulateConstruction;

            // The second argument is the loading-screen progress, rising through 10, 45, 55, 65,
            // 75, 80, 85, 90 and 100.
            Singleton<SceneMessagePanelUI>.Instance.SetLoadingText(LocalizationManager.GetLocalizedValue("SaveLoadGameDataController.cs.key.loading-game-data"), 10);

            if (deserializeSettings.deserializeGameData) {
                // Each step has its own try block, so one failing step only sets
                // exceptionOccurredDuringLoading and later steps still run; the user is told at
                // the end.
                try {
                    if (debugPrints) sw2.Start();
                    GameDataSerializer.DeserializeGameData(debugPrints, savePath, isMod);
                    if (debugPrints) {
                        QuickLog("[LOADING]: Data: " + sw2.ElapsedMilliseconds + " ms");
                        sw2.Reset();
                    }
                } catch (Exception e) {
                    Debug.LogError("[LOADING]: Something went wrong when deserializing! Error: " + e);
                    exceptionOccurredDuringLoading = true;
                }
                try {
                    if (debugPrints) sw2.Start();
                    // Runs after DeserializeGameData, so the grid is built from AirportData as it
                    // stands after the game data was read.
                    SingletonNonDestroy<GridController>.Instance.Initialize(Singleton<AirportController>.Instance.AirportData);
                    GameDataSerializer.ReadTerminalData(savePath);
                    if (debugPrints) {
                        QuickLog("[LOADING]: Initialize grid: " + sw2.ElapsedMilliseconds + " ms");
                        sw2.Reset();
                    }
                } catch (Exception e) {
                    Debug.LogError("[LOADING]: Something went wrong when deserializing! Error: " + e);
                    exceptionOccurredDuringLoading = true;
                }
                try {
                    if (debugPrints) sw2.Start();
                    Singleton<WeatherController>.Instance.InitializeGameWorldClimate();
                    if (debugPrints) {
                        if (sw2.ElapsedMilliseconds > 1) {
                            QuickLog("Initialize Weather: " + sw2.ElapsedMilliseconds + "ms");
                        }
                        sw2.Restart();
                    }
                    // Passes false where a new game passes true to InitializeEnvironment.
                    Singleton<EnvironmentController>.Instance.InitializeEnvironment(Singleton<AirportController>.Instance.AirportData, false);
                    if (debugPrints) {
                        QuickLog("[LOADING]: Environment: " + sw2.ElapsedMilliseconds + " ms");
                        sw2.Reset();
                    }
                } catch (Exception e) {
                    Debug.LogError("[LOADING]: Something went wrong when deserializing! Error: " + e);
                    exceptionOccurredDuringLoading = true;
                }

            }

            Singleton<SceneMessagePanelUI>.Instance.SetLoadingText(LocalizationManager.GetLocalizedValue("SaveLoadGameDataController.cs.key.loading-zones"), 45);
            // Yielding a frame lets the updated loading text render before the next stage.
            yield return null;
            // Zones are restored before structures; rooms come after structures, and items after
            // rooms.
            if (deserializeSettings.deserializeZones) {
                try {
                    if (debugPrints) sw2.Start();
                    ZoneSerializer.DeserializeZones(debugPrints, savePath);
                    if (debugPrints) {
                        QuickLog("[LOADING]: Zones: " + sw2.ElapsedMilliseconds + " ms");
                        sw2.Reset();
                    }
                } catch (Exception e) {
                    Debug.LogError("[LOADING]: Something went wrong when deserializing! Error: " + e);
                    exceptionOccurredDuringLoading = true;
                }
            }

            Singleton<SceneMessagePanelUI>.Instance.SetLoadingText(LocalizationManager.GetLocalizedValue("SaveLoadGameDataController.cs.key.loading-structures"), 55);
            yield return null;

            if (deserializeSettings.deserializeStructures) {
                try {
                    if (debugPrints) sw2.Start();
                    StructureSerializer.DeserializeStructures(debugPrints, savePath);
                    if (debugPrints) {
                        QuickLog("[LOADING]: Structures: " + sw2.ElapsedMilliseconds + " ms");
                        sw2.Reset();
                    }

                    // A save without any WorldEntranceTunnel structure gets its off-world roads
                    // built now, using the saved useNewWorldSize value.
                    if (Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificStructureType(Enums.StructureType.WorldEntranceTunnel).Length == 0) {
                        Singleton<EnvironmentController>.Instance.BuildOffWorldRoads(Singleton<AirportController>.Instance.AirportData.useNewWorldSize);
                    }
                } catch (Exception e) {
                    Debug.LogError("[LOADING]: Something went wrong when deserializing! Error: " + e);
                    exceptionOccurredDuringLoading = true;
                }
            }

            Singleton<SceneMessagePanelUI>.Instance.SetLoadingText(LocalizationManager.GetLocalizedValue("SaveLoadGameDataController.cs.key.loading-rooms"), 65);
            yield return null;
            // Rooms load under the zone flag, matching how saving writes rooms under
            // serializeZones.
            if (deserializeSettings.deserializeZones) {
                try {
                    if (debugPrints) sw2.Start();
                    RoomSerializer.DeserializeRooms(debugPrints, savePath);
                    if (debugPrints) {
                        QuickLog("[LOADING]:Rooms: " + sw2.ElapsedMilliseconds + " ms");
                        sw2.Reset();
                    }
                } catch (Exception e) {
                    Debug.LogError("[LOADING]: Something went wrong when deserializing! Error: " + e);
                    exceptionOccurredDuringLoading = true;
                }
            }

            Singleton<SceneMessagePanelUI>.Instance.SetLoadingText(LocalizationManager.GetLocalizedValue("SaveLoadGameDataController.cs.key.loading-items"), 75);
            yield return null;
            if (deserializeSettings.deserializeItems) {
                try {
                    if (debugPrints) sw2.Start();
                    ItemSerializer.StartItemDeserializer(debugPrints, savePath);
                    if (debugPrints) {
                        QuickLog("[LOADING]: Items: " + sw2.ElapsedMilliseconds + " ms");
                        sw2.Reset();
                    }
                } catch (Exception e) {
                    Debug.LogError("[LOADING]: Something went wrong when deserializing! Error: " + e);
                    exceptionOccurredDuringLoading = true;
                }
            }

            Singleton<SceneMessagePanelUI>.Instance.SetLoadingText(LocalizationManager.GetLocalizedValue("SaveLoadGameDataController.cs.key.updating-grid"), 80);
            yield return null;

            // These three calls sit outside any try block, so an exception here ends the coroutine
            // and none of the steps below run, including setting loadComplete.
            sw2.Start();

            Singleton<ConstructionController>.Instance.DeserializeConstructionData();

            Singleton<BuildingController>.Instance.ValidateStandBoardingPosition();

            GridManager.UpdateFullGrid();

            sw2.Stop();
            if (debugPrints) {
                QuickLog("[LOADING]: Update full grid: " + sw2.ElapsedMilliseconds + " ms");
            }
            sw2.Reset();

            // Zone types on rooms and items are refreshed only after zones, rooms, items and the
            // grid are all in place.
            try {
                DynamicArray<PlaceableRoom> roomPlaceables = Singleton<BuildingController>.Instance.allRoomsArray;
                for (int i = 0; i < roomPlaceables.Length; i++) {
                    roomPlaceables.array[i].UpdateRoomZoneTypes();
                }
                DynamicSimpleArray<PlaceableItem> itemPlaceables = Singleton<BuildingController>.Instance.allItemsArray;
                for (int i = 0; i < itemPlaceables.Length; i++) {
                    itemPlaceables.array[i].UpdateItemZoneTypes();
                }
            } catch (Exception e) {
                Debug.LogError("[LOADING]: Something went wrong when deserializing! Error: " + e);
                exceptionOccurredDuringLoading = true;
            }

            Singleton<SceneMessagePanelUI>.Instance.SetLoadingText(LocalizationManager.GetLocalizedValue("SaveLoadGameDataController.cs.key.updating-tiles-and-floors"), 85);
            yield return null;

            sw2.Start();

            try {
                // Separate try blocks with a frame between them, so reopening rooms still runs if
                // updating changeables throws.
                Singleton<BuildingController>.Instance.UpdateAllChangable();
            } catch (Exception e) {
                Debug.LogError("[LOADING]: Something went wrong when deserializing! Error: " + e);
                exceptionOccurredDuringLoading = true;
            }

            yield return null;

            try {
                Singleton<BuildingController>.Instance.AttemptReopenAllRooms();
            } catch (Exception e) {
                Debug.LogError("[LOADING]: Something went wrong when deserializing! Error: " + e);
                exceptionOccurredDuringLoading = true;
            }

            yield return null;

            sw2.Stop();
            if (debugPrints) {
                QuickLog("[LOADING]: Update all changable: " + sw2.ElapsedMilliseconds + " ms");
            }
            sw2.Reset();

            // All agent categories share one try block: an exception in aircraft skips vehicles,
            // persons and assets for this load.
            try {
                Singleton<SceneMessagePanelUI>.Instance.SetLoadingText(LocalizationManager.GetLocalizedValue("SaveLoadGameDataController.cs.key.loading-agents"), 90);
                
                sw2.Start();

                // When aircraft are not loaded, aircraft interaction objects are reset; otherwise
                // taxiway occupants are checked against the loaded aircraft.
                if (deserializeSettings.deserializeAircraft) {
                    AircraftSerializer.DeserializeAircrafts(debugPrints, savePath);
                    Singleton<TaxiwayController>.Instance.ValidateTaxiwayOccupiees();
                } else {
                    Singleton<BuildingController>.Instance.ResetAllAircraftInteractionObjects();
                }

                sw2.Stop();

                if (debugPrints) {
                    QuickLog("[LOADING]: Aircraft: " + sw2.ElapsedMilliseconds + " ms");
                }
                sw2.Reset();

                sw2.Start();

                if (deserializeSettings.deserializeVehicles) {
                    VehicleSerializer.DeserializeVehicles(debugPrints, savePath);
                } else {
                    Singleton<BuildingController>.Instance.ResetAllVehicleInteractionObjects();
                }

                sw2.Stop();

                if (debugPrints) {
                    QuickLog("[LOADING]: Vehicles: " + sw2.ElapsedMilliseconds + " ms");
                }
                sw2.Reset();

                // Runs after vehicles are loaded and before persons, whatever the vehicle flag.
                DevelopmentActionController.Instance.ClaimAllServiceVehicles();
                
                sw2.Start();

                if (deserializeSettings.deserializePersons) {
                    PersonSerializer.StartPersonDeserializer(debugPrints, savePath);
                } else {
                    Singleton<BuildingController>.Instance.ResetAllPersonInteractionItems();
                }

                sw2.Stop();

                if (debugPrints) {
                    QuickLog("[LOADING]: Persons: " + sw2.ElapsedMilliseconds + " ms");
                }
                sw2.Reset();

                sw2.Start();

                if (deserializeSettings.deserializeAssets) {
                    AssetSerializer.DeserializeAssets(debugPrints, savePath);
                }

                sw2.Stop();

                if (debugPrints) {
                    QuickLog("[LOADING]: Assets: " + sw2.ElapsedMilliseconds + " ms");
                }
                sw2.Reset();
            } catch (Exception e) {
                // Logs through QuickLogError, which goes to Debug.LogError like the other failure
                // messages.
                QuickLogError("[LOADING]: Something went wrong when deserializing! Error: " + e);
                exceptionOccurredDuringLoading = true;
            }

            if (debugPrints) {
                QuickLog("[LOADING]: Save loaded in: " + sw.ElapsedMilliseconds + " ms");
            }

            yield return null;

            Singleton<SceneMessagePanelUI>.Instance.SetLoadingText(LocalizationManager.GetLocalizedValue("SaveLoadGameDataController.cs.key.almost-done"), 100);

            // Restores the construction simulation setting captured before deserialization.
            Singleton<ConstructionController>.Instance.simulateConstruction = continueMode;

            if (debugPrints) {
                QuickLog("-------------------------------------"); ;
            }

            sw.Stop();
            QuickLog("[LOADING]: Game loaded in " + sw.ElapsedMilliseconds + " ms!");
            sw.Reset();

            // Post-load checks and refreshes that need every category in place, run once after all
            // deserializers.
            Singleton<BuildingController>.Instance.UpdateAllRunwayLetters();
            Singleton<BuildingController>.Instance.UpdateAllAgentChangeable();
            Singleton<JobTaskController>.Instance.RegenerateFloorCleaningJobTasksFilthTiles();
            Singleton<EnvironmentController>.Instance.AdjustEnvironment();
            Singleton<TrafficController>.Instance.VerifyTraffic();
            FloorManager.UpdateSubscribedObjects();
            Singleton<BuildingController>.Instance.ValidateAircraftReferenceObjects();

            Singleton<UIController>.Instance.SetupOverlays(false, false);

            PlayerInputController.allowPlayerKeyboardInput = true;
            PlayerInputController.allowPlayerMouseInput = true;

            // Set only here on the loading path, then one more frame passes before the sanity
            // checks below run.
            loadComplete = true;
            yield return null;

            Singleton<AirTrafficController>.Instance.RunAircraftStatusSanityCheck();
            Singleton<IncidentController>.Instance.ValidateIncidents();
            SingletonNonDestroy<BusinessController>.Instance.SetBusinessOpenHoursState();

            // Either flag pauses through TogglePauseTime once loading ends.
            if (pauseOnLoad || GameSettingManager.GameSettings.pauseOnStart) {
                Singleton<TimeController>.Instance.TogglePauseTime();
            }

            GameDataController.AttemptSpawnInGamePlayerAvatar();

            // A single dialog covers every step that set the flag, linked to the issue reporting
            // panel.
            if (exceptionOccurredDuringLoading) {
                DialogPanel.Instance.ShowMessagePanel(Singleton<GameSettingsPanelUI>.Instance.ShowIssueReportingPanel, LocalizationManager.GetLocalizedValue("SaveLoadGameDataController.cs.key.loading-issue-detected"), false);
            }
        }

        #endregion
        #region Debug/Util

        /// <summary>
        /// Gets the path the application use to search for save games.
        /// </summary>
        /// <returns>The path the application use to search for save games.</returns>
        public string GetUserSavedDataSearchPath() {
            // Returns the folder set in Awake, with its trailing slash.
            return userSavedDataSearchPath;
        }

        /// <summary>
        /// Writes the log.
        /// </summary>
        /// <param name="log">Log.</param>
        void QuickLog(string log) {
            // Thin wrapper over Debug.Log, used for the load timing and warning messages.
            Debug.Log(log);
        }

        /// <summary>
        /// Thin wrapper over Debug.LogError, used by the agent loading stage.
        /// </summary>
        void QuickLogError(string log) {
            Debug.LogError(log);
        }
        #endregion
    }
