/*
 * Holds the player's preferences as public fields: camera control, key bindings, time speed,
 * overlay toggles, gameplay rules, pathfinding threads, audio and video options, enabled mods, and
 * which kinds of business partner are switched on. The constructor supplies every default in one
 * place. Some defaults are read from the running machine, namely the current screen mode and the
 * processor count, so two fresh instances can differ between computers. The fields it never
 * assigns, such as the two keypad zoom keys, amPM, currency and disableThreading, keep their type
 * defaults.
 */
using static Enums;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The attribute lets serializers that honour it persist and restore the public fields, which is
/// why the settings are plain fields rather than properties.
/// </summary>
[Serializable]
public class GameSetting
{
    public bool edgeScroll;
    public float panSpeed;
    public float zoomSpeed;
    public bool middleMousePanning;
    public bool middleMousePanningReversed;
    public KeyCode cameraLeft;
    public KeyCode cameraRight;
    public KeyCode cameraUp;
    public KeyCode cameraDown;
    public KeyCode rotate;
    public KeyCode rotateRight;
    public KeyCode rotateLeft;
    /// <summary>
    /// This field and zoomOutKeypad get no binding in the constructor, so they start as
    /// KeyCode.None while zoomIn and zoomOut default to K and M.
    /// </summary>
    public KeyCode zoomInKeypad;
    public KeyCode zoomIn;
    public KeyCode zoomOutKeypad;
    public KeyCode zoomOut;
    public KeyCode pause;
    public KeyCode normalTime;
    public KeyCode doubleTime;
    public KeyCode tripleTime;
    public KeyCode halfTime;
    public KeyCode toggleRooms;
    public KeyCode toggleZones;
    public KeyCode toggleTerminals;
    public KeyCode toggleQueues;
    public KeyCode toggleTaxiways;
    public KeyCode toggleBaggage;
    public KeyCode toggleFlightPlanner;
    public KeyCode toggleFlightProcess;
    public KeyCode toggleManagementPanel;
    public KeyCode toggleFrontTutorialPanel;
    public KeyCode toggleBulldozer;
    public KeyCode floorUp;
    public KeyCode floorDown;
    public KeyCode togglePlanning;

    public bool pauseOnStart;
    public bool allowEasterEggs; 
    public bool autoSave;
    /// <summary>
    /// The unit is minutes, and the constructor sets it to 5 alongside autoSave.
    /// </summary>
    public int autoSaveIntervalMinutes;
    public bool amPM;
    public CurrencySystem currency;
    public UnitSystem unitSystem;
    public float passengerModifierValue;
    public bool realisticInternationalStands;
    public bool schengenRules;
    public bool alternativeDrag;
    public bool overrideTransitionCount;
    public bool enableTutorialWindowPopOutOnSegmentCompletion;
    public string gameLanguagePath;

    public bool disableThreading;
    /// <summary>
    /// Each of the three pathfinding thread counts is set separately, so they can be changed
    /// independently even though they share one default formula.
    /// </summary>
    public int numberOfThreadsPathFinding1;
    public int numberOfThreadsPathFinding2;
    public int numberOfThreadsPathFinding3;

    public bool normalTimeOnIncident;
    public bool autoConnectBoardingDesksToStand;
    public bool useRealisticGAFuel;

    public bool mute;
    public float volume;
    public float UIVolume;
    public float musicVolume;
    public bool enableVsync;
    public bool disableWeatherEffects;
    public float uiScaler;
    public float zoneOpacity;
    public int qualityLevel;
    public bool windowedMode;
    public bool exteriorEdgeSmooth;
    public int resolutionWidth;
    public int resolutionHeight;
    public int resolutionRefreshRate;
    public bool compressImages;
    public byte cursorColorIndex;
    /// <summary>
    /// The list is created empty in the constructor, so a new instance never starts with a null mod
    /// list.
    /// </summary>
    public List<string> activatedMods;

    public bool airlines;
    public bool foodFranchies;
    public bool shopFranchies;
    public bool contractors;
    public bool deicingFluidSuppliers;
    public bool cateringFoodSuppliers;
    public bool aviationFuelSuppliers;
    public bool banks;

    /// <summary>
    /// Both launch fields start unset (false and an empty string) on a fresh instance.
    /// </summary>
    public bool hasLaunchedApplication;
    public string mostRecentLaunchedVersion;

    public bool unlimitedLogoSize;

    /// <summary>
    /// Defaults are applied in the constructor, so any serializer that calls it before filling
    /// fields keeps these values for fields missing from stored data.
    /// </summary>
    public GameSetting()
    {
        allowEasterEggs = true;
        schengenRules = true;
        exteriorEdgeSmooth = true;
        // The three resolution values are captured from the display's current mode when the object
        // is built, not from a fixed size.
        resolutionWidth = Screen.currentResolution.width;
        resolutionHeight = Screen.currentResolution.height;
        resolutionRefreshRate = Screen.currentResolution.refreshRate;
        airlines = true;
        foodFranchies = true;
        shopFranchies = true;
        contractors = true;
        deicingFluidSuppliers = true;
        cateringFoodSuppliers = true;
        aviationFuelSuppliers = true;
        banks = true;
        edgeScroll = true;
        middleMousePanning = true;
        enableVsync = true;
        compressImages = false;
        unitSystem = UnitSystem.Metric;
        passengerModifierValue = 0.5f;
        realisticInternationalStands = false;
        alternativeDrag = false;
        enableTutorialWindowPopOutOnSegmentCompletion = true;

        mute = false;

        volume = 0.75f;
        UIVolume = 0.5f;
        musicVolume = 0.15f;

        zoomSpeed = 1f;
        panSpeed = 1f;
        uiScaler = 1.0f;
        zoneOpacity = 0.75f;

        qualityLevel = 2;

        // The empty list is created here rather than at the field declaration, together with the
        // other defaults.
        activatedMods = new List<string>();

        hasLaunchedApplication = false;
        mostRecentLaunchedVersion = "";

        gameLanguagePath = "en";

        cameraLeft = KeyCode.A;
        cameraRight = KeyCode.D;
        cameraUp = KeyCode.W;
        cameraDown = KeyCode.S;
        rotate = KeyCode.R;
        rotateRight = KeyCode.E;
        rotateLeft = KeyCode.Q;
        zoomIn = KeyCode.K;
        zoomOut = KeyCode.M;
        pause = KeyCode.Space;
        normalTime = KeyCode.Alpha1;
        doubleTime = KeyCode.Alpha2;
        tripleTime = KeyCode.Alpha3;
        halfTime = KeyCode.BackQuote;
        toggleZones = KeyCode.Z;
        toggleTerminals = KeyCode.T;
        toggleRooms = KeyCode.X;
        toggleTaxiways = KeyCode.C;
        toggleQueues = KeyCode.V;
        toggleBaggage = KeyCode.B;
        toggleFlightPlanner = KeyCode.F;
        toggleFlightProcess = KeyCode.G;
        toggleManagementPanel = KeyCode.Tab;
        toggleFrontTutorialPanel = KeyCode.H;
        toggleBulldozer = KeyCode.N;
        floorUp = KeyCode.PageUp;
        floorDown = KeyCode.PageDown;
        togglePlanning = KeyCode.P;

        autoSaveIntervalMinutes = 5;
        autoSave = true;
        pauseOnStart = false;

        int systemThreads = SystemInfo.processorCount;
        // The default is twice SystemInfo.processorCount passed through ClampMin(4). For example,
        // 6 logical processors give 12 before ClampMin is applied.
        numberOfThreadsPathFinding1 = (systemThreads * 2).ClampMin(4);
        numberOfThreadsPathFinding2 = (systemThreads * 2).ClampMin(4);
        numberOfThreadsPathFinding3 = (systemThreads * 2).ClampMin(4);

        normalTimeOnIncident = true;

        autoConnectBoardingDesksToStand = true;
        unlimitedLogoSize = false;

        // The cursor colour index starts at 0.
        cursorColorIndex = 0;
    }
}
