/*
 * Keeps the player's game settings in one GameSetting object, stored in a JSON file, and exposes
 * each setting as a static property. The GameSettings getter loads the file on first use, so
 * reading or writing any property may trigger LoadGameSettings with the default data path. Many
 * setters also push the new value into a running system such as PlayerInputController,
 * AudioController, QualitySettings, Screen or the cursor, so the change takes effect at once. Most
 * other setters only change memory until SaveGameSettings runs. Currency cultures are built lazily
 * and cached, and a new resolution waits for the player to confirm a restart.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Globalization;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using TMPro;


public static class GameSettingManager
{
    /// <summary>
    /// Full path of the JSON file, set only by LoadGameSettings. SaveGameSettings writes to this
    /// path, so the path must exist before any save can succeed.
    /// </summary>
    static string defaultSettingsPath;
    /// <summary>
    /// Set to true when LoadGameSettings had to replace a missing, empty or invalid file with
    /// defaults. Nothing in this class sets it back to false.
    /// </summary>
    public static bool gameSettingsFailed;

    /// <summary>
    /// Loads lazily: the first read with no object calls LoadGameSettings, which assigns through
    /// the setter below, so this getter returns the loaded or newly created object. The setter only
    /// swaps the reference and does not save.
    /// </summary>
    public static GameSetting GameSettings
    {
        get
        {
            if (gameSettings == null)
                LoadGameSettings(Utils.GetDefaultAirportCEODataPath());

            return gameSettings;
        }
        set
        {
            gameSettings = value;
        }
    }

    /// <summary>
    /// The four camera keys only update the stored settings. The keys below also copy the value
    /// into the PlayerInputController singleton, so a rebind works at once, and that singleton must
    /// exist when those setters run.
    /// </summary>
    public static KeyCode CameraLeft
    {
        get { return GameSettings.cameraLeft; }
        set { GameSettings.cameraLeft = value; }
    }

    public static KeyCode CameraRight
    {
        get { return GameSettings.cameraRight; }
        set { GameSettings.cameraRight = value; }
    }

    public static KeyCode CameraUp
    {
        get { return GameSettings.cameraUp; }
        set { GameSettings.cameraUp = value; }
    }

    public static KeyCode CameraDown
    {
        get { return GameSettings.cameraDown; }
        set { GameSettings.cameraDown = value; }
    }

    public static KeyCode Rotate
    {
        get { return GameSettings.rotate; }
        set
        {
            GameSettings.rotate = value;
            Singleton<PlayerInputController>.Instance.rotate = value;
        }
    }

    public static KeyCode RotateRight
    {
        get { return GameSettings.rotateRight; }
        set
        {
            GameSettings.rotateRight = value;
            Singleton<PlayerInputController>.Instance.rotateRight = value;
        }
    }

    public static KeyCode RotateLeft
    {
        get { return GameSettings.rotateLeft; }
        set
        {
            GameSettings.rotateLeft = value;
            Singleton<PlayerInputController>.Instance.rotateLeft = value;
        }
    }

    public static KeyCode ZoomIn
    {
        get { return GameSettings.zoomIn; }
        set
        {
            GameSettings.zoomIn = value;
            Singleton<PlayerInputController>.Instance.zoomIn = value;
        }
    }

    public static KeyCode ZoomOut
    {
        get { return GameSettings.zoomOut; }
        set
        {
            GameSettings.zoomOut = value;
            Singleton<PlayerInputController>.Instance.zoomOut = value;
        }
    }

    public static KeyCode Pause
    {
        get { return GameSettings.pause; }
        set
        {
            GameSettings.pause = value;
            Singleton<PlayerInputController>.Instance.pause = value;
        }
    }
    public static KeyCode NormalTime
    {
        get { return GameSettings.normalTime; }
        set
        {
            GameSettings.normalTime = value;
            Singleton<PlayerInputController>.Instance.normalTime = value;
        }
    }
    public static KeyCode DoubleTime
    {
        get { return GameSettings.doubleTime; }
        set
        {
            GameSettings.doubleTime = value;
            Singleton<PlayerInputController>.Instance.doubleTime = value;
        }
    }
    public static KeyCode TripleTime
    {
        get { return GameSettings.tripleTime; }
        set
        {
            GameSettings.tripleTime = value;
            Singleton<PlayerInputController>.Instance.tripleTime = value;
        }
    }
    public static KeyCode HalfTime
    {
        get { return GameSettings.halfTime; }
        set
        {
            GameSettings.halfTime = value;
            Singleton<PlayerInputController>.Instance.halfTime = value;
        }
    }
    public static KeyCode ToggleRooms
    {
        get { return GameSettings.toggleRooms; }
        set
        {
            GameSettings.toggleRooms = value;
            Singleton<PlayerInputController>.Instance.toggleRooms = value;
        }
    }

    public static KeyCode ToggleZones
    {
        get { return GameSettings.toggleZones; }
        set
        {
            GameSettings.toggleZones = value;
            Singleton<PlayerInputController>.Instance.toggleZones = value;
        }
    }

    public static KeyCode ToggleTerminals
    {
        get { return GameSettings.toggleTerminals; }
        set
        {
            GameSettings.toggleTerminals = value;
            Singleton<PlayerInputController>.Instance.toggleTerminals = value;
        }
    }

    public static KeyCode ToggleQueues
    {
        get { return GameSettings.toggleQueues; }
        set
        {
            GameSettings.toggleQueues = value;
            Singleton<PlayerInputController>.Instance.toggleQueues = value;
        }
    }

    public static KeyCode ToggleTaxiways
    {
        get { return GameSettings.toggleTaxiways; }
        set
        {
            GameSettings.toggleTaxiways = value;
            Singleton<PlayerInputController>.Instance.toggleTaxiways = value;
        }
    }

    public static KeyCode ToggleBaggage
    {
        get { return GameSettings.toggleBaggage; }
        set
        {
            GameSettings.toggleBaggage = value;
            Singleton<PlayerInputController>.Instance.toggleBaggage = value;
        }
    }

    public static KeyCode ToggleFlightPlanner
    {
        get { return GameSettings.toggleFlightPlanner; }
        set
        {
            GameSettings.toggleFlightPlanner = value;
            Singleton<PlayerInputController>.Instance.toggleFlightPlanner = value;
        }
    }

    public static KeyCode ToggleFlightProcess
    {
        get { return GameSettings.toggleFlightProcess; }
        set
        {
            GameSettings.toggleFlightProcess = value;
            Singleton<PlayerInputController>.Instance.toggleFlightProcess = value;
        }
    }

    public static KeyCode ToggleManagementPanel
    {
        get { return GameSettings.toggleManagementPanel; }
        set
        {
            GameSettings.toggleManagementPanel = value;
            Singleton<PlayerInputController>.Instance.toggleManagementPanel = value;
        }
    }
    public static KeyCode ToggleFrontTutorialPanel
    {
        get { return GameSettings.toggleFrontTutorialPanel; }
        set
        {
            GameSettings.toggleFrontTutorialPanel = value;
            Singleton<PlayerInputController>.Instance.toggleFrontTutorialPanel = value;
        }
    }

    public static KeyCode ToggleBulldozer
    {
        get { return GameSettings.toggleBulldozer; }
        set
        {
            GameSettings.toggleBulldozer = value;
            Singleton<PlayerInputController>.Instance.toggleBullozer = value;
        }
    }

    public static KeyCode FloorUp
    {
        get { return GameSettings.floorUp; }
        set
        {
            GameSettings.floorUp = value;
            Singleton<PlayerInputController>.Instance.floorUp = value;
        }
    }

    public static KeyCode FloorDown
    {
        get { return GameSettings.floorDown; }
        set
        {
            GameSettings.floorDown = value;
            Singleton<PlayerInputController>.Instance.floorDown = value;
        }
    }

    public static KeyCode TogglePlanning
    {
        get { return GameSettings.togglePlanning; }
        set
        {
            GameSettings.togglePlanning = value;
            Singleton<PlayerInputController>.Instance.togglePlanning = value;
        }
    }

    /// <summary>
    /// The audio setters apply the value to the AudioController singleton before storing it. If
    /// that call throws, the stored setting stays unchanged.
    /// </summary>
    public static bool Mute
    {
        get { return GameSettings.mute; }
        set
        {
            Singleton<AudioController>.Instance.MuteAllAudio(value);
            GameSettings.mute = value;
        }
    }

    public static float Volume
    {
        get { return GameSettings.volume; }
        set
        {
            Singleton<AudioController>.Instance.SetVolume(value);
            GameSettings.volume = value;
        }
    }
    public static float UIVolume
    {
        get { return GameSettings.UIVolume; }
        set
        {
            Singleton<AudioController>.Instance.SetUIVolume(value);
            GameSettings.UIVolume = value;
        }
    }
    public static float MusicVolume
    {
        get { return GameSettings.musicVolume; }
        set
        {
            Singleton<AudioController>.Instance.SetMusicVolume(value);
            GameSettings.musicVolume = value;
        }
    }

    /// <summary>
    /// Plain pass-through settings like this one only change the in-memory object. They reach disk
    /// the next time SaveGameSettings is called.
    /// </summary>
    public static float PanSpeed
    {
        get { return GameSettings.panSpeed; }
        set { GameSettings.panSpeed = value; }
    }

    public static float ZoomSpeed
    {
        get { return GameSettings.zoomSpeed; }
        set { GameSettings.zoomSpeed = value; }
    }

    public static bool EdgeScroll
    {
        get { return GameSettings.edgeScroll; }
        set { GameSettings.edgeScroll = value; }
    }

    public static bool MiddleMousePanning
    {
        get { return GameSettings.middleMousePanning; }
        set { GameSettings.middleMousePanning = value; }
    }

    public static bool MiddleMousePanningReversed
    {
        get { return GameSettings.middleMousePanningReversed; }
        set { GameSettings.middleMousePanningReversed = value; }
    }

    public static bool AutoSave
    {
        get { return GameSettings.autoSave; }
        set { GameSettings.autoSave= value; }
    }
    public static int AutoSaveIntervalMinutes
    {
        get { return GameSettings.autoSaveIntervalMinutes; }
        set { GameSettings.autoSaveIntervalMinutes = value; }
    }

    public static bool AmPM
    {
        get { return GameSettings.amPM; }
        set { GameSettings.amPM = value; }
    }

    public static Enums.UnitSystem UnitSystem
    {
        get { return GameSettings.unitSystem; }
        set { GameSettings.unitSystem = value; }
    }

    public static float PassengerModifierValue
    {
        get { return GameSettings.passengerModifierValue; }
        set { GameSettings.passengerModifierValue = value; }
    }

    public static bool RealisticInternationalStands
    {
        get { return GameSettings.realisticInternationalStands; }
        set { GameSettings.realisticInternationalStands = value; }
    }

    public static bool SchengenRules
    {
        get { return GameSettings.schengenRules; }
        set { GameSettings.schengenRules = value; }
    }

    public static bool AlternativeDrag
    {
        get { return GameSettings.alternativeDrag; }
        set { GameSettings.alternativeDrag = value; }
    }

    public static bool EnableTutorialWindowPopOutOnSegmentCompletion
    {
        get { return GameSettings.enableTutorialWindowPopOutOnSegmentCompletion; }
        set { GameSettings.enableTutorialWindowPopOutOnSegmentCompletion = value; }
    }


    /// <summary>
    /// Backed by the gameLanguagePath field.
    /// </summary>
    public static string GameLanguage
    {
        get { return GameSettings.gameLanguagePath; }
        set { GameSettings.gameLanguagePath = value; }
    }

    /// <summary>
    /// Backing field for GameSettings, null until the first load.
    /// </summary>
    static GameSetting gameSettings;

    /// <summary>
    /// Cache for CurrencyCulture. The CurrencySystem setter clears it, so the next read rebuilds it
    /// for the new currency.
    /// </summary>
    static CultureInfo currencyCulture;
    public static CultureInfo CurrencyCulture
    {
        get
        {
            // The switch runs only while the cache is empty. For example, with PoundSterling the
            // first read builds en-GB, and later reads return that same object. Values without a
            // case leave the cache null, so the switch runs again on each read and null is
            // returned.
            if (currencyCulture == null)
            {
                switch (GameSettings.currency)
                {
                    case Enums.CurrencySystem.Dollar:
                        currencyCulture = new CultureInfo("en-US");
                        // Pattern 1 puts the minus sign before the symbol, so -12.5 formats as
                        // -$12.50.
                        currencyCulture.NumberFormat.CurrencyNegativePattern = 1;
                        break;
                    case Enums.CurrencySystem.Euro:
                        currencyCulture = new CultureInfo("de");
                        break;
                    case Enums.CurrencySystem.PoundSterling:
                        currencyCulture = new CultureInfo("en-GB");
                        break;
                    case Enums.CurrencySystem.Renminbi:
                        currencyCulture = new CultureInfo("zh-CN");
                        break;
                    case Enums.CurrencySystem.JapaneseYen:
                        currencyCulture = new CultureInfo("ja-JP");
                        break;
                    case Enums.CurrencySystem.BrazilianReal:
                        currencyCulture = new CultureInfo("pt-BR");
                        break;
                    case Enums.CurrencySystem.RussianRuble:
                        currencyCulture = new CultureInfo("ru");
                        break;
                    case Enums.CurrencySystem.IndianRupee:
                        currencyCulture = new CultureInfo("en-IN");
                        break;
                    case Enums.CurrencySystem.Krona:
                        currencyCulture = new CultureInfo("sv-SE");
                        break;
                    case Enums.CurrencySystem.TurkishLira:
                        currencyCulture = new CultureInfo("tr-TR");
                        break;
                    case Enums.CurrencySystem.KoreanWon:
                        currencyCulture = new CultureInfo("ko-KR");
                        break;
                    case Enums.CurrencySystem.PolishZloty:
                        currencyCulture = new CultureInfo("pl-PL");
                        break;
                    case Enums.CurrencySystem.HungarianFlorint:
                        currencyCulture = new CultureInfo("hu-HU");
                        break;
                    case Enums.CurrencySystem.CroatianKuna:
                        currencyCulture = new CultureInfo("hr-HR");
                        break;
                    case Enums.CurrencySystem.CzechKoruna:
                        currencyCulture = new CultureInfo("cs-CZ");
                        break;
                    default:
                        break;
                }
            }
            return currencyCulture;
        }
    }

    /// <summary>
    /// Setting the currency nulls currencyCulture, so both CurrencyCulture and
    /// CultureInfoForVariation rebuild on their next read. The change is not saved here.
    /// </summary>
    public static Enums.CurrencySystem CurrencySystem
    {
        get { return GameSettings.currency; }
        set 
        { 
            GameSettings.currency = value;
            currencyCulture = null;
        }
    }

    // KEEP in sync with CurrencyCulture AS OF V7.0. DRY no longer applies
    static CultureInfo currencyCultureForVariant;
    /// <summary>
    /// Rebuilds when its own field or currencyCulture is null, so it sees a currency change through
    /// the cleared currencyCulture. Until CurrencyCulture is read again, each read here builds a
    /// new CultureInfo. Every branch assigns, with unlisted currencies (Dollar included) falling to
    /// en-US, so this never returns null.
    /// </summary>
    public static CultureInfo CultureInfoForVariation
    {
        get
        {
            if (currencyCultureForVariant == null || currencyCulture == null)
            {
                switch (GameSettings.currency)
                {
                    case Enums.CurrencySystem.Euro:
                        currencyCultureForVariant = new CultureInfo("de");
                        break;
                    case Enums.CurrencySystem.PoundSterling:
                        currencyCultureForVariant = new CultureInfo("en-GB");
                        break;
                    case Enums.CurrencySystem.Renminbi:
                        currencyCultureForVariant = new CultureInfo("zh-CN");
                        break;
                    case Enums.CurrencySystem.JapaneseYen:
                        currencyCultureForVariant = new CultureInfo("ja-JP");
                        break;
                    case Enums.CurrencySystem.RussianRuble:
                        currencyCultureForVariant = new CultureInfo("ru");
                        break;
                    case Enums.CurrencySystem.IndianRupee:
                        currencyCultureForVariant = new CultureInfo("en-IN");
                        break;
                    case Enums.CurrencySystem.TurkishLira:
                        currencyCultureForVariant = new CultureInfo("tr-TR");
                        break;
                    case Enums.CurrencySystem.KoreanWon:
                        currencyCultureForVariant = new CultureInfo("ko-KR");
                        break;
                    default:
                        currencyCultureForVariant = new CultureInfo("en-US");
                        break;
                }
            }
            return currencyCultureForVariant;
        }
    }


    /// <summary>
    /// Read-only inverse of the stored disableThreading flag: a stored false means threading is
    /// enabled.
    /// </summary>
    public static bool EnableThreading
    {
        get { return !GameSettings.disableThreading; }
    }


    public static bool NormalTimeOnIncident
    {
        get { return GameSettings.normalTimeOnIncident; }
        set { GameSettings.normalTimeOnIncident = value; }
    }

    public static bool AutoConnectBoardingDeskToStand
    {
        get { return GameSettings.autoConnectBoardingDesksToStand; }
        set { GameSettings.autoConnectBoardingDesksToStand = value; }
    }

    public static bool PauseOnStart
    {
        get { return GameSettings.pauseOnStart; }
        set { GameSettings.pauseOnStart = value; }
    }

    public static bool AllowEasterEggs
    {
        get { return GameSettings.allowEasterEggs; }
        set { GameSettings.allowEasterEggs = value; }
    }

    public static bool OverrideTransitionCount
    {
        get { return GameSettings.overrideTransitionCount; }
        set { GameSettings.overrideTransitionCount = value; }
    }

    public static bool UseRealisticGAFuel
    {
        get { return GameSettings.useRealisticGAFuel; }
        set { GameSettings.useRealisticGAFuel = value; }
    }

    public static bool Vsync
    {
        get { return GameSettings.enableVsync; }
        set 
        { 
            // A vSyncCount of 1 waits for every vertical blank and 0 turns vsync off. It is
            // applied before the flag is stored.
            QualitySettings.vSyncCount = value ? 1 : 0;
            GameSettings.enableVsync = value; 
        }
    }

    public static bool DisableWeatherEffects
    {
        get { return GameSettings.disableWeatherEffects; }
        set { 
            GameSettings.disableWeatherEffects = value;
            // Outside the "GameWorld" scene the flag is only stored. Only in that scene is the
            // WeatherController singleton told the new value.
            if (SceneManager.GetActiveScene().name.Equals("GameWorld"))
                Singleton<WeatherController>.Instance.ForceUpdatePrecipitationEnablement(GameSettings.disableWeatherEffects);
        }
    }


    /// <summary>
    /// Resolution chosen through ScreenResolution and held until SetResolutionAndRestart applies it
    /// on confirmation.
    /// </summary>
    static Resolution tempResolution;

    public static float UiScaler
    {
        // Read through Utils.Clamp with bounds 0.5 and 1. The setter passes the raw value to
        // UIScaler.SetScaler and stores it. LoadGameSettings assigns the read value back, so the
        // stored field ends up holding whatever this getter returned.
        get { return Utils.Clamp(GameSettings.uiScaler, 0.5f, 1f); }
        set 
        { 
            UIScaler.SetScaler(value);
            GameSettings.uiScaler = value; 
        }
    }

    public static bool CompressImages
    {
        get { return GameSettings.compressImages; }
        set { GameSettings.compressImages = value; }
    }

    public static float ZoneOpacity
    {
        get { return GameSettings.zoneOpacity; }
        set { GameSettings.zoneOpacity = value; }
    }

    public static bool ExteriorEdgeSmooth
    {
        get { return GameSettings.exteriorEdgeSmooth; }
        set { GameSettings.exteriorEdgeSmooth = value; }
    }

    public static int QualityLevel
    {
        get { return GameSettings.qualityLevel; }
        set 
        {
            GameSettings.qualityLevel = value; 
            // The second argument asks Unity to apply expensive quality changes immediately rather
            // than deferring them.
            QualitySettings.SetQualityLevel(value, true);
        }
    }

    public static bool WindowedMode
    {
        get { return GameSettings.windowedMode; }
        set 
        { 
            GameSettings.windowedMode = value;
            // Windowed mode is the inverse of Screen.fullScreen. The switch happens right away,
            // while the resolution stays as stored.
            Screen.fullScreen = !value;
        }
    }

    public static Resolution ScreenResolution
    {
        // Built from the stored fields, not from the current screen, so it reports the last
        // confirmed resolution.
        get {
            return new Resolution()
            {
                width = GameSettings.resolutionWidth,
                height = GameSettings.resolutionHeight,
                refreshRate = GameSettings.resolutionRefreshRate
            };
        }
        // Nothing is applied here. The value goes into tempResolution, and a question dialog is
        // shown with SetResolutionAndRestart as its callback. Without a DialogPanel instance no
        // dialog appears, and the value just waits in tempResolution.
        set 
        { 
            tempResolution = new Resolution()
            {
                width = value.width,
                height = value.height,
                refreshRate = value.refreshRate
            };

            if (DialogPanel.Instance != null)
                DialogPanel.Instance.ShowQuestionPanel(SetResolutionAndRestart, LocalizationManager.GetLocalizedValue("GameSettingManager.cs.key.0"), true);
        }
    }

    public static byte CursorColorIndex
    {
        get { return GameSettings.cursorColorIndex; }
        set 
        {
            GameSettings.cursorColorIndex = value;
            // The value indexes DataPlaceholder.normalCursors directly, so an index past that
            // array throws after the field is already stored. The hotspot Vector2.zero is the
            // image's top-left corner.
            Cursor.SetCursor(SingletonNonDestroy<DataPlaceholder>.Instance.normalCursors[value], Vector2.zero, CursorMode.Auto);
        }
    }

    /// <summary>
    /// This toggle and the seven after it write the whole settings file on every change, unlike
    /// most setters in this class.
    /// </summary>
    public static bool Airlines
    {
        get { return GameSettings.airlines; }
        set 
        { 
            GameSettings.airlines = value;
            SaveGameSettings();
        }
    }

    public static bool FoodFranchies
    {
        get { return GameSettings.foodFranchies; }
        set 
        { 
            GameSettings.foodFranchies = value;
            SaveGameSettings();
        }
    }

    public static bool ShopFranchies
    {
        get { return GameSettings.shopFranchies; }
        set 
        { 
            GameSettings.shopFranchies = value;
            SaveGameSettings();
        }
    }

    public static bool Contractors
    {
        get { return GameSettings.contractors; }
        set 
        { 
            GameSettings.contractors = value;
            SaveGameSettings();
        }
    }

    public static bool DeicingFluidSuppliers
    {
        get { return GameSettings.deicingFluidSuppliers; }
        set
        {
            GameSettings.deicingFluidSuppliers = value;
            SaveGameSettings();
        }
    }

    public static bool CateringFoodSuppliers
    {
        get { return GameSettings.cateringFoodSuppliers; }
        set
        {
            GameSettings.cateringFoodSuppliers = value;
            SaveGameSettings();
        }
    }

    public static bool AviationFuelSuppliers
    {
        get { return GameSettings.aviationFuelSuppliers; }
        set
        {
            GameSettings.aviationFuelSuppliers = value;
            SaveGameSettings();
        }
    }

    public static bool Banks
    {
        get { return GameSettings.banks; }
        set
        {
            GameSettings.banks = value;
            SaveGameSettings();
        }
    }

    /// <summary>
    /// Replaces the list reference without saving. ActivateMod and DeActivateMod are the paths that
    /// write mod changes to disk.
    /// </summary>
    public static List<string> ActivatedMods
    {
        get { return GameSettings.activatedMods; }
        set
        {
            GameSettings.activatedMods = value;
        }
    }

    public static bool HasLaunchedApplication
    {
        get { return GameSettings.hasLaunchedApplication; }
        set
        {
            GameSettings.hasLaunchedApplication = value;
        }
    }

    public static string MostRecentLaunchedVersionString
    {
        get { return GameSettings.mostRecentLaunchedVersion; }
        set
        {
            GameSettings.mostRecentLaunchedVersion = value;
        }
    }

    /// <summary>
    /// Combines the four parsed parts below. For an empty stored string it yields an empty major
    /// part and -1 for each of the three numeric parts.
    /// </summary>
    public static ApplicationVersion MostRecentLaunchedVersion
    {
        get
        {
            return new ApplicationVersion(MostRecentLaunchedMajorVersion, MostRecentLaunchedMinorVersion, MostRecentLaunchedRevisionVersion, MostRecentLauncheBuildVersion);
        }
    }

    /// <summary>
    /// Returns the text before the first space; for a value shaped like "A 1.3-7" this is "A". A
    /// non-empty value with no space makes IndexOf return -1, and Substring then throws.
    /// </summary>
    public static string MostRecentLaunchedMajorVersion
    {
        get
        {
            if (string.IsNullOrEmpty(GameSettings.mostRecentLaunchedVersion))
                return "";

            return GameSettings.mostRecentLaunchedVersion.Substring(0, GameSettings.mostRecentLaunchedVersion.IndexOf(" "));
        }
    }

    public static int MostRecentLaunchedMinorVersion
    {
        get
        {
            if (string.IsNullOrEmpty(GameSettings.mostRecentLaunchedVersion))
                return -1;

            // Splitting "A 1.3-7" on space and dot gives "A", "1" and "3-7", so index 1 yields 1.
            // A non-numeric piece throws FormatException, and too few pieces throw
            // IndexOutOfRangeException.
            return int.Parse(GameSettings.mostRecentLaunchedVersion.Split(' ', '.')[1]);
        }
    }
    public static int MostRecentLaunchedRevisionVersion
    {
        get
        {
            if (string.IsNullOrEmpty(GameSettings.mostRecentLaunchedVersion))
                return -1;

            // Splitting "A 1.3-7" on dot and dash gives "A 1", "3" and "7", so index 1 yields 3.
            return int.Parse(GameSettings.mostRecentLaunchedVersion.Split('.', '-')[1]);
        }
    }
    public static int MostRecentLauncheBuildVersion
    {
        get
        {
            if (string.IsNullOrEmpty(GameSettings.mostRecentLaunchedVersion))
                return -1;

            // Takes the piece after the last dash, so "A 1.3-7" yields 7. A value without a dash
            // passes the whole string to int.Parse, which throws unless it is numeric.
            return int.Parse(GameSettings.mostRecentLaunchedVersion.Split('-').Last());
        }
    }

    /// <summary>
    /// Sets defaultSettingsPath first, because SaveGameSettings writes there. A missing, empty or
    /// invalid file is handled the same way: a default GameSetting is assigned and written out,
    /// gameSettingsFailed is set, and the file is read back to confirm it parses. Only a file that
    /// passes all three checks is deserialized into the live settings.
    /// </summary>
    public static void LoadGameSettings(string path)
    {
        defaultSettingsPath = System.IO.Path.Combine(path, "GameSetting.json");

        if (!System.IO.File.Exists(defaultSettingsPath))
        {
            Debug.Log("WARNING: Could not find game settings. Creating a new file.");
            // Assigned before SaveGameSettings, so the save serializes this object instead of
            // re-entering LoadGameSettings through the lazy GameSettings getter.
            GameSettings = new GameSetting();
            SaveGameSettings();
            gameSettingsFailed = true;

            // Reads the just-written file back to check that the save produced parsable JSON. On a
            // null result an error dialog is shown, and the defaults stay in memory only.
            if (JsonUtility.FromJson<GameSetting>(Utils.ReadFile(defaultSettingsPath)) == null)
            {
                DialogPanel.Instance.ShowMessagePanel("ERROR: Could not generate a game settings file!", alignment: TextAlignmentOptions.Center);
            }
        }
        else if ((new System.IO.FileInfo(defaultSettingsPath)).Length == 0)
        {
            Debug.Log("WARNING: Game settings is empty! Creating a new file.");
            GameSettings = new GameSetting();
            SaveGameSettings();
            gameSettingsFailed = true;

            if (JsonUtility.FromJson<GameSetting>(Utils.ReadFile(defaultSettingsPath)) == null)
            {
                DialogPanel.Instance.ShowMessagePanel("ERROR: Could not generate a game settings file! Please restart Airport CEO!", alignment: TextAlignmentOptions.Center);
            }
        }
        else if (Utils.IsValidJson(defaultSettingsPath) == false)
        {
            Debug.Log("WARNING: Game settings is not written as a valid json-format! Creating a new file.");
            GameSettings = new GameSetting();
            SaveGameSettings();
            gameSettingsFailed = true;

            if (JsonUtility.FromJson<GameSetting>(Utils.ReadFile(defaultSettingsPath)) == null)
            {
                DialogPanel.Instance.ShowMessagePanel("ERROR: Could not generate a game settings file! Please restart Airport CEO!", alignment: TextAlignmentOptions.Center);
            }
        }
        else
        {
            GameSettings = JsonUtility.FromJson<GameSetting>(Utils.ReadFile(defaultSettingsPath));
        }

        // Assigning each property to itself runs its setter, which re-applies vsync to
        // QualitySettings and the scale to UIScaler for the loaded values. Any exception there is
        // swallowed, so loading still finishes.
        try
        {
            Vsync = Vsync;
            UiScaler = UiScaler;
        } catch { }
    }

    /// <summary>
    /// JsonUtility.ToJson(GameSettings) is evaluated before defaultSettingsPath is read, so a save
    /// before any load first runs the lazy load that sets the path. The true argument selects
    /// indented output. On failure, the error text from TryWriteFile is appended to the dialog
    /// message.
    /// </summary>
    public static void SaveGameSettings()
    {
        string localizedError;
        if (!Utils.TryWriteFile(JsonUtility.ToJson(GameSettings, true), defaultSettingsPath, out localizedError))
        {
            DialogPanel.Instance.ShowMessagePanel("ERROR: Error when writing file to: " + defaultSettingsPath + ". " + localizedError, alignment: TextAlignmentOptions.Center);
        }
    }


    /// <summary>
    /// Callback of the resolution dialog. On false nothing changes, and tempResolution stays for a
    /// later request. On true the pending resolution becomes the stored one and is applied, with
    /// full screen as the inverse of WindowedMode. This method does not call SaveGameSettings.
    /// </summary>
    public static void SetResolutionAndRestart(bool status)
    {
        if (status)
        {
            GameSettings.resolutionWidth = tempResolution.width;
            GameSettings.resolutionHeight = tempResolution.height;
            GameSettings.resolutionRefreshRate = tempResolution.refreshRate;

            Screen.SetResolution(tempResolution.width, tempResolution.height, !WindowedMode, tempResolution.refreshRate);
            // Blocks the calling thread for 100 ms after the resolution request, before the UI
            // scale is reset and the game restarts.
            Thread.Sleep(100);

            // Resets the scale to 1 through the setter, so UIScaler.SetScaler runs as well.
            UiScaler = 1f;
            Singleton<MainMenuWorldController>.Instance.RestartGame();
        }
    }

    #region Functions

    /// <summary>
    /// Each of these helpers routes its argument through the matching property, so side effects
    /// such as audio updates still happen.
    /// </summary>
    public static void SetUIScaler(float scale)
    {
        UiScaler = scale;
    }

    public static void SetVolume(float newVolume)
    {
        Volume = newVolume;
    }
    public static void SetUIVolume(float newVolume)
    {
        UIVolume = newVolume;
    }
    public static void SetMusicVolume(float newVolume)
    {
        MusicVolume = newVolume;
    }

    public static void SetZoomSpeed(float newZoom)
    {
        ZoomSpeed = newZoom;
    }

    public static void SetPanSpeed(float newPan)
    {
        PanSpeed = newPan;
    }

    public static void SetPassengerModifier(float newPassengerModifier)
    {
        PassengerModifierValue = newPassengerModifier;
    }

    public static void SetAutoSaveInterval(float interval)
    {
        // The int from RoundToIntLikeANormalPerson is multiplied by 5, so an argument that gives 3
        // stores 15 minutes.
        AutoSaveIntervalMinutes = interval.RoundToIntLikeANormalPerson() * 5;
    }

    public static void SetZoneOpacity(float value)
    {
        ZoneOpacity = value;

        // Zone colours are refreshed through TileMerger only in the "GameWorld" scene. Elsewhere
        // the opacity is just stored.
        if (SceneManager.GetActiveScene().name.Equals("GameWorld"))
            TileMerger.SetZoneColor();
    }

    #endregion

    #region KeyCodes

    /// <summary>
    /// Each assignment goes through a property setter, so every binding that the setters mirror in
    /// PlayerInputController changes there too. The defaults are not written to disk here.
    /// </summary>
    public static void RevertToDefaultKeybinds()
    {
        CameraLeft = KeyCode.A;
        CameraRight = KeyCode.D;
        CameraUp = KeyCode.W;
        CameraDown = KeyCode.S;

        Rotate = KeyCode.R;
        RotateRight = KeyCode.E;
        RotateLeft = KeyCode.Q;

        ZoomIn = KeyCode.K;
        ZoomOut = KeyCode.M;

        Pause = KeyCode.Space;
        NormalTime = KeyCode.Alpha1;
        DoubleTime = KeyCode.Alpha2;
        TripleTime = KeyCode.Alpha3;
        HalfTime = KeyCode.BackQuote;

        ToggleZones = KeyCode.Z;
        ToggleRooms = KeyCode.X;
        ToggleTaxiways = KeyCode.C;
        ToggleQueues = KeyCode.V;
        ToggleBaggage = KeyCode.B;
        ToggleFlightPlanner = KeyCode.F;
        ToggleFlightProcess = KeyCode.G;

        ToggleManagementPanel = KeyCode.Tab;
        ToggleFrontTutorialPanel = KeyCode.H;
        ToggleBulldozer = KeyCode.N;

        TogglePlanning = KeyCode.P;

        FloorUp = KeyCode.PageUp;
        FloorDown = KeyCode.PageDown;
    }

    /// <summary>
    /// Returns true if k equals any of the 27 bindings compared below. Each comparison reads
    /// through GameSettings, so this call can trigger the first load.
    /// </summary>
    public static bool IsKeyAssigned(KeyCode k)
    {
        return k == CameraLeft ||
            k == CameraRight ||
            k == CameraUp ||
            k == CameraDown ||
            k == Rotate ||
            k == RotateLeft ||
            k == RotateRight ||
            k == ZoomIn ||
            k == ZoomOut ||
            k == Pause ||
            k == NormalTime ||
            k == DoubleTime ||
            k == TripleTime ||
            k == HalfTime ||
            k == ToggleZones ||
            k == ToggleRooms ||
            k == ToggleQueues ||
            k == ToggleTaxiways ||
            k == ToggleBaggage ||
            k == ToggleFlightPlanner ||
            k == ToggleFlightProcess ||
            k == ToggleManagementPanel ||
            k == ToggleFrontTutorialPanel ||
            k == ToggleBulldozer ||
            k == FloorUp ||
            k == FloorDown ||
            k == TogglePlanning;
    }

    /// <summary>
    /// Returns false for keys that cannot be rebound: the left and middle mouse buttons, both Enter
    /// keys, Control, Shift, CapsLock and the four arrows. The debug panel, console and hide-UI
    /// keys are read from PlayerInputController at call time, so those three follow that
    /// controller's current values.
    /// </summary>
    public static bool IsAssignableKey(KeyCode k)
    {
        return !(k == KeyCode.Mouse0
            || k == KeyCode.Mouse2
            || k == KeyCode.Return
            || k == KeyCode.KeypadEnter
            || k == Singleton<PlayerInputController>.Instance.debugPanel
            || k == Singleton<PlayerInputController>.Instance.console
            || k == Singleton<PlayerInputController>.Instance.hideUI
            || k == KeyCode.LeftControl
            || k == KeyCode.RightControl
            || k == KeyCode.LeftShift
            || k == KeyCode.RightShift
            || k == KeyCode.CapsLock
            || k == KeyCode.UpArrow
            || k == KeyCode.DownArrow
            || k == KeyCode.RightArrow
            || k == KeyCode.LeftArrow);
    }
    #endregion

    #region Mods

    /// <summary>
    /// Creates the list on first use if it is null, and saves right after each addition. Add does
    /// not look for an existing entry.
    /// </summary>
    public static void ActivateMod(string modID)
    {
        if (GameSettings.activatedMods == null)
            GameSettings.activatedMods = new List<string>();

        GameSettings.activatedMods.Add(modID);
        SaveGameSettings();
    }

    /// <summary>
    /// Uses the same null guard as ActivateMod, so RemoveAll never runs on a null list. The file is
    /// saved even when no entry matched.
    /// </summary>
    public static void DeActivateMod(string modID)
    {
        if (GameSettings.activatedMods == null)
            GameSettings.activatedMods = new List<string>();

        // Every entry of the ID goes, as activating twice stores it twice.
        GameSettings.activatedMods.RemoveAll(id => id == modID);
        SaveGameSettings();
    }
    #endregion
}
