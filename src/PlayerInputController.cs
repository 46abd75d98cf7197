using System;
using UnityEngine;
using System.IO;
using PlacementStrategies;

/// <summary>
/// Handles keyboard shortcuts and game actions that are strictly player-controlled.
/// </summary>
public class PlayerInputController : Singleton<PlayerInputController>
{
    #region Variables
    /// <summary>
    /// Both flags start false, so no keyboard shortcuts act until something enables them or the
    /// timeout below trips.
    /// </summary>
    public static bool allowPlayerKeyboardInput = false;
    public static bool allowPlayerMouseInput = false;

    [HideInInspector] public KeyCode rotate;
    [HideInInspector] public KeyCode rotateRight;
    [HideInInspector] public KeyCode rotateLeft;
    [HideInInspector] public KeyCode zoomIn;
    [HideInInspector] public KeyCode zoomOut;
    [HideInInspector] public KeyCode pause;
    [HideInInspector] public KeyCode normalTime;
    [HideInInspector] public KeyCode doubleTime;
    [HideInInspector] public KeyCode tripleTime;
    [HideInInspector] public KeyCode halfTime;
    [HideInInspector] public KeyCode debugPanel;
    [HideInInspector] public KeyCode console;
    [HideInInspector] public KeyCode hideUI;
    [HideInInspector] public KeyCode toggleRooms;
    [HideInInspector] public KeyCode toggleZones;
    [HideInInspector] public KeyCode toggleTerminals;
    [HideInInspector] public KeyCode toggleQueues;
    [HideInInspector] public KeyCode toggleTaxiways;
    [HideInInspector] public KeyCode toggleBaggage;
    [HideInInspector] public KeyCode toggleFlightPlanner;
    [HideInInspector] public KeyCode toggleFlightProcess;
    [HideInInspector] public KeyCode toggleManagementPanel;
    [HideInInspector] public KeyCode toggleFrontTutorialPanel;
    [HideInInspector] public KeyCode toggleBullozer;
    /// <summary>
    /// floorUp and floorDown are never assigned in InitializePlayerInput; the floor-change handling
    /// in Update reads GameSettingManager directly instead.
    /// </summary>
    [HideInInspector] public KeyCode floorUp;
    [HideInInspector] public KeyCode floorDown;
    [HideInInspector] public KeyCode togglePlanning;
    /// <summary>
    /// Stays visible in the inspector, unlike the bindings above, but InitializePlayerInput always
    /// overwrites it with F5.
    /// </summary>
    public KeyCode quickSave;

    /// <summary>
    /// One-shot callbacks: the Enter handler invokes each and then clears it, so a listener has to
    /// re-register for every prompt.
    /// </summary>
    public System.Action onEnterButton;
    public Action<bool> onEnterYesButton;

    
    private bool inputControllerInitialized = false;
    /// <summary>
    /// Seconds of unscaled time that both input flags may stay false before control is forced back
    /// on.
    /// </summary>
    private const float DISABLED_TIMEOUT = 10.0f;
    /// <summary>
    /// Static so that SetPlayerControlAllowed can reset it without an instance.
    /// </summary>
    private static float secondsSinceDisabled = 0f;

    #endregion

    /// <summary>
    /// Assures proper inheritance.
    /// Implements the Singleton pattern: See Singleton.cs script for more detail.
    /// </summary>
    private void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Sets up key bindings from the game settings.
    /// </summary>
    public void InitializePlayerInput()
    {
        // Just in case something goes wrong in the file, make sure the SelectionController is initialized here
        Singleton<SelectionController>.Instance.InitializeSelection();

        // Initialize camera movements
        rotate = GameSettingManager.Rotate;
        rotateRight = GameSettingManager.RotateRight;
        rotateLeft = GameSettingManager.RotateLeft;
        zoomIn = GameSettingManager.ZoomIn;
        zoomOut = GameSettingManager.ZoomOut;

        // Initialize game time controls
        pause = GameSettingManager.Pause;
        normalTime = GameSettingManager.NormalTime;
        doubleTime = GameSettingManager.DoubleTime;
        tripleTime = GameSettingManager.TripleTime;
        halfTime = GameSettingManager.HalfTime;

        // Initialize debug window control
        debugPanel = KeyCode.F10;
        console = KeyCode.F9;

        // Hide all UI
        hideUI = KeyCode.F4;

        // Starting key bindings for UI controls
        toggleRooms = GameSettingManager.ToggleRooms;
        toggleZones = GameSettingManager.ToggleZones;
        toggleTerminals = GameSettingManager.ToggleTerminals;
        toggleQueues = GameSettingManager.ToggleQueues;
        toggleTaxiways = GameSettingManager.ToggleTaxiways;
        toggleBaggage = GameSettingManager.ToggleBaggage;
        toggleFlightPlanner = GameSettingManager.ToggleFlightPlanner;
        toggleFlightProcess = GameSettingManager.ToggleFlightProcess;
        toggleManagementPanel = GameSettingManager.ToggleManagementPanel;
        toggleFrontTutorialPanel = GameSettingManager.ToggleFrontTutorialPanel;
        toggleBullozer = GameSettingManager.ToggleBulldozer;
        togglePlanning = GameSettingManager.TogglePlanning;
        floorUp = GameSettingManager.FloorUp;
        floorDown = GameSettingManager.FloorDown;

        quickSave = KeyCode.F5;

        inputControllerInitialized = true;
    }

    /// <summary>
    /// Checks for Player Inputs and executes the selected action
    /// </summary>
    private void Update()
    {
        // Make sure the method doesn't run before initialization
        if (inputControllerInitialized == false)
        {
            return;
        }

        // If we are currently placing a template, we need to account for cancelling and rotation
        if (Singleton<TemplateController>.Instance.IsPlacingTemplate())
        {
            // On right mouse button click, cancel placement
            if (Input.GetMouseButtonDown(1))
            {
                Singleton<TemplateController>.Instance.SetPlacingTemplate(false);
            }
            // Otherwise the template can be rotated
            else if (Input.GetKeyDown(rotate)){
                Singleton<TemplateController>.Instance.RotateTemplate();
            }
        }

        // The right click that cancels a template above also leaves planning mode in the same
        // frame, unless a build attempt is in progress.
        if (Input.GetMouseButtonDown(1) && Singleton<BuildingController>.Instance.PlanningMode && !ObjectPlacementController.hasAttemptedBuild)
        {
            Singleton<BuildingController>.Instance.TogglePlanningMode();
        }

        // Change the displayed floor
        if (Input.GetKeyDown(GameSettingManager.FloorDown))
        {
            // ChangeFloor returns the floor now shown, and that value is written straight into the
            // panel label.
            Singleton<InteractionPanelUI>.Instance.floorText.text = FloorManager.ChangeFloor(-1).ToString();
        }

        if (Input.GetKeyDown(GameSettingManager.FloorUp))
        {
            Singleton<InteractionPanelUI>.Instance.floorText.text = FloorManager.ChangeFloor(1).ToString();
        }

        /// <summary>
        /// Allow story dialogs to be progressed with the keyboard enter/return key.
        /// </summary>
        if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
        {
            // The yes-callback runs before the plain one; both are cleared straight after, so a
            // callback registered during its own invocation is lost.
            onEnterYesButton?.Invoke(true);
            onEnterYesButton = null;

            onEnterButton?.Invoke();
            onEnterButton = null;
        }
        

        // Exit Button
        if (Input.GetKeyDown(KeyCode.Escape) && !PlaceObjectLineDrag.isAnchored && !PlaceObjectSquareDrag.isAnchored) 
        {
            // if no panel is displayed, open the Game Menu
            if (!Singleton<UIController>.Instance.AnyPanelDisplayed() && !GameMenuPanelUI.Instance.IsDisplayed)
            {
                // With no panel open, Escape backs out of one active mode per press, in this
                // priority order, and opens the game menu only when none is active.
                if (Singleton<DemolitionController>.Instance.demolitionActive)
                {
                    Singleton<DemolitionController>.Instance.ToggleAllDemolition(false);
                }
                else if (Singleton<TemplateController>.Instance.GetIsTemplatePickerActive())
                {
                    Singleton<TemplateController>.Instance.ActivateDeactivateTemplatePicker(false);
                }
                else if (Singleton<SelectionController>.Instance.terminalDraggerEnabled)
                {
                    Singleton<SelectionController>.Instance.ToggleTerminalDragger(false);
                }
                else if (Singleton<BuildingController>.Instance.BuildPlannedMode)
                {
                    Singleton<BuildingController>.Instance.ToggleBuildPlannedMode();
                }
                else if (!DialogPanel.Instance.isDisplayed && !Singleton<UIController>.Instance.blockGameMenuPanel)
                {
                    GameMenuPanelUI.Instance.ShowHidePanel(true);
                }
            }
            // if the Game Menu Panel is open
            else if (GameMenuPanelUI.Instance.IsDisplayed)
            {
                // close it!
                GameMenuPanelUI.Instance.ShowHidePanel(false);
            }
            else if (Singleton<DemolitionController>.Instance.demolitionActive)
            {
                // Deactivate demolition
                Singleton<DemolitionController>.Instance.ToggleAllDemolition(false);
            }
            else if (Singleton<TemplateController>.Instance.IsPlacingTemplate())
            {
                // Cancel placement
                Singleton<TemplateController>.Instance.SetPlacingTemplate(false);
            }
            else if (Singleton<SelectionController>.Instance.terminalDraggerEnabled)
            {
                Singleton<SelectionController>.Instance.ToggleTerminalDragger(false);
            }
            else
            {
                // Final fallback: close every panel and selection, clear overlays and selection
                // state, then switch demolition off regardless of the branch taken.
                Singleton<UIController>.Instance.HideAllPanels();
                Singleton<SelectionController>.Instance.HideMultipleSelection();

                if (!Singleton<DemolitionController>.Instance.demolitionActive)
                {
                    Singleton<UIController>.Instance.SetupOverlays(false, false, false, false, false);
                    Singleton<UIController>.Instance.AttemptClosePlaceablePanel();

                    Singleton<SelectionController>.Instance.selectedObject = null;
                    ConnectionLineController.Instance.DisableConnectionLine();
                    ObjectPlacementController.hasAttemptedBuild = false;
                }
                else
                {
                    Singleton<DemolitionController>.Instance.ToggleFoundationDemolition(false);
                }

                if (Singleton<BuildingController>.Instance.BuildPlannedMode)
                {
                    Singleton<BuildingController>.Instance.ToggleBuildPlannedMode();
                }

                Singleton<DemolitionController>.Instance.ToggleAllDemolition(false);

                // This branch restores input directly instead of waiting for the timeout.
                allowPlayerKeyboardInput = true;
                allowPlayerMouseInput = true;
            }

            // No matter what, a <ESC> press should also cancel all heatmaps
            HeatMapManager.Instance.HideAllHeatmaps();

        }

        // Force re-enabling player control input if nothing has in <DISABLED_TIMEOUT> seconds, as it likely means
        // we disabled input via showing a panel and then something happened where it was not disabled when the panel closed (e.g. like an exception)
        // If we don't do this, the player is unable to resume playing the game, which would be a gamebreaker
        if(!allowPlayerKeyboardInput && !allowPlayerMouseInput)
        {
            // Unscaled time keeps the timeout ticking while the game is paused or running at half
            // speed. The timer is never reset when only one flag is false, so the count picks up
            // again the next time both are false.
            secondsSinceDisabled += Time.unscaledDeltaTime;

            if(secondsSinceDisabled > DISABLED_TIMEOUT)
            {
                // Resets the timer afterwards, because SetPlayerControlAllowed resets it only when
                // disabling.
                SetPlayerControlAllowed(true);
                secondsSinceDisabled = 0.0f;
            }
        }

        if (allowPlayerKeyboardInput)
        {
            // Camera movement follows the keyboard flag every frame: enabled here, disabled in the
            // else branch.
            if (!CameraController.Instance.canMoveCamera)
            {
                CameraController.Instance.canMoveCamera = true;
            }

            // UI overlays
            if (Input.GetKeyDown(hideUI))
            {
                // Hide all overlays
                Singleton<UIController>.Instance.ToggleUI();
            }

            // Terminals overlay
            if (Input.GetKeyDown(toggleTerminals) && ProgressionManager.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.MultipleTerminals) && (!IsHoldingDownControl()))
            {
                // Display terminals
                Singleton<UIController>.Instance.ToggleTerminals();
            }

            // Zones overlay
            if (Input.GetKeyDown(toggleZones) && (!IsHoldingDownControl()))
            {
                // Display zones
                Singleton<UIController>.Instance.ToggleZones();
            }

            // Rooms overlay
            if (Input.GetKeyDown(toggleRooms) && (!IsHoldingDownControl()))
            {
                // Display rooms
                Singleton<UIController>.Instance.ToggleRooms();
            }

            // Most overlay and panel shortcuts skip while Control is held, so Control combinations
            // such as Ctrl+C do not also toggle them. The baggage, tutorial, debug, speed and
            // quick-save keys do not check Control.
            if (Input.GetKeyDown(toggleQueues) && (!IsHoldingDownControl()))
            {
                // Display queue overlays
                Singleton<UIController>.Instance.ToggleQueueOverlays();
            }

            if (Input.GetKeyDown(toggleBaggage))
            {
                // Display belt moving arrows
                Singleton<UIController>.Instance.ToggleConveyorBeltsArrowSprites();
            }

            // Taxiways overlay
            if (Input.GetKeyDown(toggleTaxiways) && (!IsHoldingDownControl()))
            {
                // Display taxiways
                Singleton<UIController>.Instance.ToggleTaxiwayOverlay();
            }

            // Flight planner
            if (Input.GetKeyDown(toggleFlightPlanner) && (!IsHoldingDownControl()))
            {
                Singleton<UIController>.Instance.ToggleFlightPlannerPanel();
            }

            // Flight plan
            if (Input.GetKeyDown(toggleFlightProcess) && (!IsHoldingDownControl()))
            {
                Singleton<UIController>.Instance.ToggleFlightProcessPanel();
            }

            // Manager filters
            if (Input.GetKeyDown(toggleManagementPanel) && (!IsHoldingDownControl()))
            {
                Singleton<UIController>.Instance.ToggleManagementPanel();
            }

            // Tutorial
            if (Input.GetKeyDown(toggleFrontTutorialPanel) && TutorialController.Instance.IntroductionCompleted)
            {
                Singleton<UIController>.Instance.ToggleFrontTutorialPanel();
            }

            // Reveal Debug sidebar
            if (Input.GetKeyDown(debugPanel))
            {
                Singleton<UIController>.Instance.ShowHideActionDisplay();
            }

            // Reveal debug console
            if (Input.GetKeyDown(console))
            {
                Singleton<UIController>.Instance.ShowHideConsoleDisplay();
            }

            if (Input.GetKeyDown(toggleBullozer))
            {
                DemolitionController.Instance.ToggleDemolition();
            }

            // Pause Time
            if (Input.GetKeyDown(pause))
            {
                TimeController.Instance.TogglePauseTime();
            }

            // Normal Speed
            if (Input.GetKeyDown(normalTime))
            {
                TimeController.Instance.NormalTime();
            }

            // Double Speed
            if (Input.GetKeyDown(doubleTime))
            {
                TimeController.Instance.DoubleTime();
            }
            // Triple Speed
            if (Input.GetKeyDown(tripleTime))
            {
                TimeController.Instance.TripleTime();
            }
            // Half Speed
            if (Input.GetKeyDown(halfTime))
            {
                TimeController.Instance.HalfTime();
            }

            if(Input.GetKeyDown(quickSave))
            {
                // With no current save name, the save panel opens instead. Otherwise the game
                // saves straight to that name in the user save folder.
                if (SaveLoadGameDataController.Instance.saveName.Equals(""))
                    GameSettingsPanelUI.Instance.ShowSavePanel(null);
                else
                    SaveLoadGameDataController.Instance.InvokeSaveGameData(Path.Combine(SaveLoadGameDataController.Instance.GetUserSavedDataSearchPath(), SaveLoadGameDataController.Instance.saveName), "");
            }

            // Toggle planning mode
            if (Input.GetKeyDown(togglePlanning) && (!IsHoldingDownControl()))
            {
                // Enable planning place
                Singleton<BuildingController>.Instance.TogglePlanningMode();
            }

            // Copying an object
            if (IsHoldingDownControl() && Input.GetKeyDown(KeyCode.C))
            {
                    Singleton<SelectionController>.Instance.CopyHoveredBuilding();
            }
        }
        else
        {
            CameraController.Instance.canMoveCamera = false;
        }
    }

    /// <summary>
    /// Sets both keyboard and mouse flags together. Disabling restarts the timeout count, so a
    /// fresh block always gets the full ten seconds.
    /// </summary>
    public static void SetPlayerControlAllowed(bool status)
    {
        allowPlayerKeyboardInput = status;
        allowPlayerMouseInput = status;

        if (status == false)
        {
            secondsSinceDisabled = 0f;
        }
    }


    #region Utilities
    /// <summary>
    /// Generic return for checking keyboard inputs.
    /// </summary>
    public bool IsKeyPressed(KeyCode keyCode)
    {
        return Input.GetKeyDown(keyCode);
    }

    /// <summary>
    /// Checks to see if either the left or right Control key is pressed
    /// </summary>
    public bool IsHoldingDownControl()
    {
        return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
    }

    /// <summary>
    /// Checks to see if either the left or right Shift key is pressed
    /// </summary>
    public bool IsHoldingDownShift()
    {
        return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
    }

    /// <summary>
    /// Checks to see if a movement or floor change key is pressed
    /// </summary>
    public bool IsMovementKeyPressed()
    {
        // Escape is counted as a movement key here.
        return IsKeyPressed(KeyCode.Escape) || IsKeyPressed(KeyCode.UpArrow) || IsKeyPressed(KeyCode.DownArrow)
               || IsKeyPressed(KeyCode.LeftArrow) || IsKeyPressed(KeyCode.RightArrow) || IsKeyPressed(KeyCode.W)
               || IsKeyPressed(KeyCode.A) || IsKeyPressed(KeyCode.S) || IsKeyPressed(KeyCode.D)
               || IsKeyPressed(floorUp) || IsKeyPressed(floorDown);
    }

    /// <summary>
    /// Checks for players cancel action input method (ESC key or a left or right mouse click)
    /// </summary>
    public bool IsCancelKeyPressed()
    {
        // Any left or right click counts as cancelling, including clicks on the UI.
        return Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1);
    }

    #endregion
}
