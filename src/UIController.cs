using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class UIController : Singleton<UIController>
{
    // Open panels
    public static bool UIInitialized;
    public static bool windowOpen;
    public static bool showUI = true;

    // Toggles
    bool actionDisplayActive;
    bool consoleDisplayActive;
    public bool colorPickerPanelActive;
    public bool templateModePanelActive;
    public bool hasUsedColorPicker;
    public bool colorModeActive;
    public bool zoneAnalysActive;
    public bool pathfindingAnalysisActive;
    public bool isInteractingWithPatrols;
    public bool toggledZones;
    public bool toggledTerminals;
    public bool toggledRooms;
    public bool toggledTaxiwayNodes;
    public bool toggledQueues;
    public bool toggledConveyorBeltDirectionArrows;
    public bool toggledPlanned;
    public bool blockGameMenuPanel;

    public bool BlockSelection => zoneAnalysActive || pathfindingAnalysisActive || isInteractingWithPatrols;

    // Left panel elements
    ObjectPanelUI objectPanel;
    StructureUpgradeUI upgradesPanel;
    PassengerUI passengerPanel;
    EmployeeUI employeePanel;
    AssetUI assetPanel;
    SelectedContractUI selectedContract;
    InvestigationPanelUI investigationPanel;

    // Right panel elements
    MainInteractionPanelUI mainInteractionPanel;
    ManagementTabPanelUI managementTabsPanel;
    ManagementPanelController managementPanel;
    FlightPlannerPanelUI flightPlannerPanel;
    FlightProcessPanelUI flightProcessPanel;
    FlightInformationDisplayUI flightInformationPanel;
    ColorPickerPanelUI colorPickerPanel;
    FrontTutorialUI frontTutorialPanel;
    RightClickOptionsPanelUI rightClickPanel;
    RightClickPlaceableObjectPanelUI rightClickPlaceableObjectPanel;

    // Middle panel elements
    DevelopmentPanelUI developmentPanel;
    DialogPanel dialogPanel;
    GameMenuPanelUI gameMenuPanel;
    GameSettingsPanelUI gameSettingsPanel;
    public SceneMessagePanelUI sceneMessagePanel;
    GameMessagePanelUI gameMessagePanel;
    TemplateModePanelUI templateModePanel;

    // General panels
    HoverPanel hoverPanel;
    Transform tutorialButton;

    // Font
    public FontFallback[] fontFallbacks;

    // On awake initialize panels
    void Awake()
    {
        // Will create UI instance
        base.Awake();

        Utils.AttemptEnableDisableAllChildrenInTransform(transform.Find("Panels").transform);
    }

    /// <summary>
    /// Initializes the UI
    /// </summary>
    public void InitializeUI()
    {
        // Initialize all ui components
        Transform panels = transform.Find("Panels").transform;

        objectPanel = panels.GetComponentInChildren<ObjectPanelUI>(true);
        upgradesPanel = panels.GetComponentInChildren<StructureUpgradeUI>(true);
        passengerPanel = panels.GetComponentInChildren<PassengerUI>(true);
        employeePanel = panels.GetComponentInChildren<EmployeeUI>(true);
        assetPanel = panels.GetComponentInChildren<AssetUI>(true);
        selectedContract = panels.GetComponentInChildren<SelectedContractUI>(true);
        investigationPanel = panels.GetComponentInChildren<InvestigationPanelUI>(true);
        mainInteractionPanel = panels.GetComponentInChildren<MainInteractionPanelUI>(true);
        managementTabsPanel = panels.GetComponentInChildren<ManagementTabPanelUI>(true);
        managementPanel = panels.GetComponentInChildren<ManagementPanelController>(true);
        flightPlannerPanel = panels.GetComponentInChildren<FlightPlannerPanelUI>(true);
        flightProcessPanel = panels.GetComponentInChildren<FlightProcessPanelUI>(true);
        flightInformationPanel = panels.GetComponentInChildren<FlightInformationDisplayUI>(true);
        colorPickerPanel = panels.GetComponentInChildren<ColorPickerPanelUI>(true);
        frontTutorialPanel = panels.GetComponentInChildren<FrontTutorialUI>(true);
        rightClickPanel = panels.GetComponentInChildren<RightClickOptionsPanelUI>(true);
        rightClickPlaceableObjectPanel = panels.GetComponentInChildren<RightClickPlaceableObjectPanelUI>(true);
        gameMenuPanel = panels.GetComponentInChildren<GameMenuPanelUI>(true);
        developmentPanel = panels.GetComponentInChildren<DevelopmentPanelUI>(true);
        dialogPanel = panels.GetComponentInChildren<DialogPanel>(true);

        // Get panels under UIController
        gameMenuPanel = transform.GetComponentInChildren<GameMenuPanelUI>(true);
        gameSettingsPanel = transform.GetComponentInChildren<GameSettingsPanelUI>(true);
        sceneMessagePanel = panels.GetComponentInChildren<SceneMessagePanelUI>(true);
        // Enables the scene message panel's GameObject right after looking it up. That happens
        // before the null check below, so a missing panel throws here first.
        Utils.AttemptEnableDisableGameObject(sceneMessagePanel.gameObject, true);
        templateModePanel = panels.GetComponentInChildren<TemplateModePanelUI>(true);

        // Get other panels
        gameMessagePanel = panels.GetComponentInChildren<GameMessagePanelUI>(true);
        hoverPanel = panels.GetComponentInChildren<HoverPanel>(true);

        // Get buttons
        tutorialButton = mainInteractionPanel.transform.Find("InteractionPanel/TopPanel/TutorialButton");

        // Default other panel values
        actionDisplayActive = false;
        colorPickerPanelActive = false;
        zoneAnalysActive = false;
        pathfindingAnalysisActive = false;
        isInteractingWithPatrols = false;
        colorModeActive = false;
        templateModePanelActive = false;

        // Unit testing for variable assignments
        if (objectPanel == null ||
        upgradesPanel == null ||
        passengerPanel == null ||
        employeePanel == null ||
        assetPanel == null ||
        selectedContract == null ||
        investigationPanel == null ||
        mainInteractionPanel == null ||
        managementTabsPanel == null ||
        managementPanel == null ||
        flightPlannerPanel == null ||
        flightInformationPanel == null ||
        colorPickerPanel == null ||
        rightClickPanel == null ||
        rightClickPlaceableObjectPanel == null ||
        developmentPanel == null ||
        dialogPanel == null ||
        gameMenuPanel == null ||
        gameSettingsPanel == null ||
        sceneMessagePanel == null ||
        hoverPanel == null ||
        gameMessagePanel == null ||
        templateModePanel == null)
        {
            Debug.LogError("[UI]: CRITICAL ERROR: UI unit test failed. Check variable assignments!");
        }

        // Initialize components
        investigationPanel.InitializePanel();
        mainInteractionPanel.InitializeInteractionPanel();
        managementTabsPanel.InitializePanel();
        managementPanel.InitializeManagementPanel();
        flightPlannerPanel.InitializeFlightPlannerPanel();
        developmentPanel.InitializeDevelopmentPanel();
        objectPanel.Initialize();
        rightClickPlaceableObjectPanel.InitializePanel();
        gameMenuPanel.InitializePanel();
        gameSettingsPanel.InitializePanel();
        flightProcessPanel.InitializeFightProcessPanel();
        gameMessagePanel.InitializePanel();
        templateModePanel.InitializePanel();
        // This panel is looked up and initialized inline, with no field kept and no null check.
        panels.GetComponentInChildren<SelectedEmployeeUI>(true).InitializePanel();
        frontTutorialPanel.InitializeFrontTutorialPanel();

        // The flag is set before the panels below are activated, so a WaitForLoad already waiting
        // resumes on a later frame, not partway through this method.
        UIInitialized = true;
        mainInteractionPanel.gameObject.SetActive(true);
        sceneMessagePanel.gameObject.SetActive(true);
        tutorialButton.gameObject.SetActive(true);

        // Update funds ui
        if (EconomyController.EconomyInitialized)
        {
            Singleton<InteractionPanelUI>.Instance.UpdateTotalFundsText(Singleton<EconomyController>.Instance.economyData.funds, false);
        }
    }

    /// <summary>
    /// Waits for ui to fully load and then performs post UI loading processes.
    /// </summary>
    public void LoadUI()
    {
        StartCoroutine(WaitForLoad());
    }

    /// <summary>
    /// Waits for UI to load and perform post UI loading actions.
    /// </summary>
    private IEnumerator WaitForLoad()
    {
        // Await
        while (!UIInitialized)
        {
            yield return null;
        }

        // Update button colors
        Singleton<InteractionPanelUI>.Instance.UpdateAirportStatus();

        // Check if starting a new game or loading an existing 1
        if (Singleton<SaveLoadGameDataController>.Instance.inputGameLoadSetting == Enums.GameLoadSetting.NewGame
        || Singleton<SaveLoadGameDataController>.Instance.inputGameLoadSetting == Enums.GameLoadSetting.EditorNewGame)
        {
            yield return StartCoroutine(Singleton<SceneMessagePanelUI>.Instance.ShowSceneMessagePanel());
            FrontTutorialUI.Instance.SetIntroductionCompleted(false);
            FrontTutorialUI.Instance.ShowHideFrontTutorialPanel(true, true);
        }

        // This runs after the intro message coroutine finishes on a new game, so the front
        // tutorial just opened is not one of the panels listed in HideAllPanels.
        HideAllPanels();

        // Load setting specific settings
        GameSettingManager.Vsync = GameSettingManager.Vsync;
        GameSettingManager.UiScaler = GameSettingManager.UiScaler;
    }

    /// <summary>
    /// Toggles the UI on or off.
    /// </summary>
    public void ToggleUI()
    {
        // Read before SetActive, so showUI gets the state the object is about to have.
        // activeInHierarchy also counts the parents, so an inactive parent makes this toggle read
        // the wrong state.
        showUI = !gameObject.activeInHierarchy;
        gameObject.SetActive(!gameObject.activeInHierarchy);
        SelectionHighlightController.Instance.ToggleSelectionHightlight();
    }

    /// <summary>
    /// Toggles the management panel.
    /// </summary>
    public void ToggleManagementPanel()
    {
        // The current isDisplayed flag is flipped, and the bool overload closes the competing
        // panels before it applies the value.
        ToggleManagementPanel(!managementPanel.isDisplayed);
    }

    /// <summary>
    /// Toggles the management panel on or off depending on the parameter.
    /// </summary>
    /// <param name="value"></param>
    public void ToggleManagementPanel(bool value)
    {
        // Turn off other panels
        flightPlannerPanel.ShowHidePanel(false);
        flightProcessPanel.HidePanel();
        investigationPanel.ShowHidePanel(false);
        ObjectDescriptionPanelUI.Instance.HidePanel();
        MainInteractionPanelUI.Instance.HideAllInteractionPanels();
        MainInteractionPanelUI.Instance.placeablePanel.ShowHidePanel(false);
        colorPickerPanel.HidePanel();
        templateModePanel.ShowHidePanel(false);

        managementPanel.ShowHideManagementPanel(value);
    }

    /// <summary>
    /// Toggles the flight planner panel.
    /// </summary>
    public void ToggleFlightPlannerPanel()
    {
        ToggleFlightPlannerPanel(!flightPlannerPanel.isDisplayed);
    }

    /// <summary>
    /// Toggles the flight planner panel on or off, depending on the value bool.
    /// </summary>
    /// <param name="value"></param>
    public void ToggleFlightPlannerPanel(bool value)
    {
        // Turn off other panels
        managementPanel.ShowHideManagementPanel(false);
        flightProcessPanel.HidePanel();
        investigationPanel.ShowHidePanel(false);
        ObjectDescriptionPanelUI.Instance.HidePanel();
        MainInteractionPanelUI.Instance.HideAllInteractionPanels();
        MainInteractionPanelUI.Instance.placeablePanel.ShowHidePanel(false);
        ColorPickerPanelUI.Instance.HidePanel();

        // Opening the planner clears its notification icon. Closing it leaves the icon as it is.
        if (value)
        {
            ToggleFlightPlannerNotification(false);
        }

        flightPlannerPanel.ShowHidePanel(value);
    }

    /// <summary>
    /// Toggles the notification icon in the interaction panel for the flight planner button.
    /// </summary>
    /// <param name="value"></param>
    public void ToggleFlightPlannerNotification(bool value)
    {
        Utils.AttemptEnableDisableGameObject(Singleton<InteractionPanelUI>.Instance.flightPlannerNotificationIcon.gameObject, value);
    }

    /// <summary>
    /// Toggles the notification icon in the interaction panel for the flight process button.
    /// </summary>
    /// <param name="value"></param>
    public void ToggleFlightProcessNotification(bool value)
    {
        Utils.AttemptEnableDisableGameObject(Singleton<InteractionPanelUI>.Instance.flightProcessNotificationIcon.gameObject, value);
    }

    /// <summary>
    /// Toggles the flight process panel.
    /// </summary>
    public void ToggleFlightProcessPanel()
    {
        ToggleFlightProcessPanel(!flightProcessPanel.isDisplayed);
    }

    /// <summary>
    /// Toggles the flight process panel on or off, depending on the value bool.
    /// </summary>
    /// <param name="value"></param>
    public void ToggleFlightProcessPanel(bool value)
    {
        // Turn off other panels
        managementPanel.ShowHideManagementPanel(false);
        flightPlannerPanel.ShowHidePanel(false);
        investigationPanel.ShowHidePanel(false);
        colorPickerPanel.HidePanel();
        templateModePanel.ShowHidePanel(false);
        ObjectDescriptionPanelUI.Instance.HidePanel();
        MainInteractionPanelUI.Instance.HideAllInteractionPanels();
        MainInteractionPanelUI.Instance.placeablePanel.ShowHidePanel(false);

        // Display panel
        flightProcessPanel.ShowHidePanel(value);
    }

    /// <summary>
    /// Shows the color picker panel in world.
    /// </summary>
    public void ToggleColorPickerPanelInWorld(PlaceableObject colorableObject, bool loadPanelInWorld)
    {
        // Show panel
        colorPickerPanel.ShowPanel(colorableObject, loadPanelInWorld);

        // Toggle up button status
        colorPickerPanelActive = true;
        hasUsedColorPicker = true;
    }

    /// <summary>
    /// Toggles the color picker panel on the canvas.
    /// </summary>
    /// <param name="colorableObject"></param>
    /// <param name="loadPanelInWorld"></param>
    /// <param name="items"></param>
    public void ToggleColorPickerPanelOnCanvas(PlaceableObject colorableObject, bool loadPanelInWorld, IColorable[] items = null)
    {
        // Show hide panel
        if (!colorPickerPanelActive)
        {
            colorPickerPanelActive = true;
            hasUsedColorPicker = true;
            colorPickerPanel.ShowPanel(colorableObject, loadPanelInWorld, items);
        }
        else
        {
            colorPickerPanelActive = false;
            hasUsedColorPicker = false;
            colorPickerPanel.HidePanel();
        }
    }

    /// <summary>
    /// Toggles the front tutorial panel.
    /// </summary>
    public void ToggleFrontTutorialPanel()
    {
        frontTutorialPanel.ShowHideFrontTutorialPanel(!frontTutorialPanel.isDisplayed, true);
    }

    /// <summary>
    /// Toggles the right click options panel.
    /// </summary>
    public void ToggleRightClickOptionPanel(PlaceableObject obj)
    {
        // Show hide panel
        rightClickPanel.LoadPanel(obj, obj is PlaceableRoad);
    }

    /// <summary>
    /// Updates the current right click panel.
    /// </summary>
    public void UpdateRightClickOptionPanel()
    {
        rightClickPanel.UpdateLoadedPanel();
    }

    /// <summary>
    /// Toggles the game menu panel.
    /// </summary>
    public void ToggleGameMenuPanel()
    {
        // Show hide panel
        gameMenuPanel.ShowHidePanel(!gameMenuPanel.IsDisplayed);
    }

    /// <summary>
    /// Toggles the incident investigation panel.
    /// </summary>
    public void ToggleIncidentInvestigationPanel()
    {
        // Show hide panel
        investigationPanel.ShowHidePanel(!investigationPanel.isDisplayed);
    }

    /// <summary>
    /// Toggles the airport status notification on or off.
    /// </summary>
    /// <param name="value"></param>
    public void ToggleAirportStatusNotification(bool value)
    {
        Utils.AttemptEnableDisableGameObject(Singleton<InteractionPanelUI>.Instance.airportStatusNotificationIcon.gameObject, value);
    }

    /// <summary>
    /// Hides all panels.
    /// </summary>
    public void HideAllPanels()
    {
        // Hide all panels and reset build buttons
        ToggleManagementPanel(false);
        ToggleFlightPlannerPanel(false);
        ToggleFlightProcessPanel(false);
        investigationPanel.ShowHidePanel(false);
        MainInteractionPanelUI.Instance.HideAllInteractionPanels();

        // Build room
        if (!ObjectPlacementController.hasAttemptedBuild)
        {
            MainInteractionPanelUI.Instance.placeablePanel.ShowHidePanel(false);
            InteractionPanelUI.Instance.ResetAllBuildButtons();
        }

        GameSettingsPanelUI.Instance.HideAllSettingsPanels(false);
        ObjectDescriptionPanelUI.Instance.HidePanel();
        TemplateModePanelUI.Instance.ShowHidePanel(false);
        InteractionPanelUI.Instance.OpenHideAnalysisModePanel(false);
        InteractionPanelUI.Instance.OpenHideSecurityPatrolPanel(false);
        InteractionPanelUI.Instance.OpenHideTemplateModePanel(false);
        InteractionPanelUI.Instance.OpenHideHeatMapModePanel(false);

        // Turn off template placing
        if (TemplateController.Instance.IsPlacingTemplate())
        {
            TemplateController.Instance.SetPlacingTemplate(false);
        }

        // Turn off relocation
        if (BuildingController.Instance.RelocationActive)
        {
            BuildingController.Instance.ResetRelocation(false);
        }

        // Hide other panels
        gameMenuPanel.ShowHidePanel(false);
        gameSettingsPanel.ShowHidePanel(false);

        // The test is true unless both pathfinding analysis and patrol interaction are active. So
        // the zone and terminal area texts stay on only when the two modes run together.
        if (!pathfindingAnalysisActive || !isInteractingWithPatrols)
        {
            GridController.Instance.ToggleAreaTexts(false, Area.AreaType.Zone);
            GridController.Instance.ToggleAreaTexts(false, Area.AreaType.Terminal);
        }

        HideAllObjectPanels();
    }

    /// <summary>
    /// Hides all object panels.
    /// </summary>
    public void HideAllObjectPanels()
    {
        // Hide all object panels
        objectPanel.HidePanel();
        passengerPanel.HidePanel();
        employeePanel.HidePanel();
        assetPanel.HidePanel();
        flightInformationPanel.HidePanel();
        developmentPanel.HideActionDisplay();
        colorPickerPanel.HidePanel();
        templateModePanel.ShowHidePanel(false);
        rightClickPanel.HidePanel();
        rightClickPlaceableObjectPanel.HidePanel();
        StructureUpgradeUI.Instance.HidePanel();

        // Turn off selection
        if (!ConnectionLineController.Instance.IsEnabled)
        {
            SelectionHighlightController.Instance.HideSelectionHighlight();
        }

        // Process player input
        PlayerInputController.allowPlayerKeyboardInput = true;
        PlayerInputController.allowPlayerMouseInput = true;
    }

    /// <summary>
    /// Attempts to close any placeable panel.
    /// </summary>
    public void AttemptClosePlaceablePanel()
    {
        // The placeable panel closes only when no build attempt, colour picking or demolition is
        // in progress. The build buttons are reset in every case.
        if (MainInteractionPanelUI.Instance.placeablePanel.gameObject.activeInHierarchy
        && !ObjectPlacementController.hasAttemptedBuild
        && !hasUsedColorPicker
        && !DemolitionController.Instance.demolitionActive)
        {
            ObjectDescriptionPanelUI.Instance.HidePanel();
            MainInteractionPanelUI.Instance.placeablePanel.ShowHidePanel(false);
        }

        InteractionPanelUI.Instance.ResetAllBuildButtons();
    }

    /// <summary>
    /// Shows or hides the action display on or off.
    /// </summary>
	public void ShowHideActionDisplay()
    {
        // Toggle action display
        if (!actionDisplayActive)
        {
            developmentPanel.ShowActionDisplay();
            actionDisplayActive = true;
        }
        else
        {
            developmentPanel.HideActionDisplay();
            actionDisplayActive = false;
        }
    }


    /// <summary>
    /// Shows or hides the in game console on or off.
    /// </summary>
    public void ShowHideConsoleDisplay()
    {
        // Toggle console display
        if (!consoleDisplayActive)
        {
            developmentPanel.ShowConsoleDisplay();
            consoleDisplayActive = true;
        }
        else
        {
            developmentPanel.HideConsoleDisplay();
            consoleDisplayActive = false;
        }
    }

    /// <summary>
    /// Sets whether the ui is shown or hidden on screen.
    /// </summary>
    /// <param name="status"></param>
    public void ShowHideUI(bool status)
    {
        showUI = status;
        gameObject.SetActive(status);
    }

    /// <summary>
    /// Opens the specified management panel.
    /// </summary>
    /// <param name="managementPanelType"></param>
    /// <param name="specificPanelType"></param>
	public void OpenManagementPanel(Enums.ManagementPanelType managementPanelType, Enums.ManagementSpecificPanelType specificPanelType)
    {
        // If the initial load hasn't been performed, perform that first then display the panel
        if (!ManagementPanelController.Instance.initialLoadPerformed)
        {
            ManagementPanelController.Instance.LoadPanel(false);
        }

        // If the selected management panel is open, close the panel and return
        if (ManagementPanelController.Instance.IsPanelTypeSelected(managementPanelType, specificPanelType))
        {
            ToggleManagementPanel(false);
            return;
        }

        // Display panel and set as current
        ManagementPanelController.Instance.DisplayManagementPanel(managementPanelType, specificPanelType);

        // Open the management panel
        ToggleManagementPanel(true);
    }

    /// <summary>
    /// Toggles mode and sets the overlay on or off.
    /// </summary>
    public void ToggleTerminals()
    {
        // Toggle terminal overlay
        toggledTerminals = !toggledTerminals;

        // Set overlay settings
        UpdateTerminalOverlay();
    }

    /// <summary>
    /// Shows or hides terminal overlay on or off, depending on the value.
    /// </summary>
    /// <param name="value"></param>
    public void ShowHideTerminals(bool value)
    {
        // Toggle terminal overlay
        toggledTerminals = value;

        // Set overlay settings
        UpdateTerminalOverlay();
    }

    /// <summary>
    /// Updates the terminal overlay.
    /// </summary>
    public void UpdateTerminalOverlay()
    {
        // Show hide interaction button
        Singleton<InteractionPanelUI>.Instance.UpdateOverlayButtonSelection();

        // Set texts on or off, depending on the value
        GridController.Instance.ToggleAreaTexts(toggledTerminals, Area.AreaType.Terminal);

        // Show or hide zone tile set
        TileMerger.ShowHideTileType(Enums.TileType.TerminalZone, toggledTerminals);

        // Show or hide terminal part of overlay
        HighlightTerminalObjects();

        // Show or hide contextual panel
        if (toggledTerminals)
        {
            Singleton<MainInteractionPanelUI>.Instance.EnableContextPanel(Enums.ContextType.Terminal);
        }
        else
        {
            Singleton<MainInteractionPanelUI>.Instance.DisableContextPanel();
        }
    }

    /// <summary>
    /// Highlights all terminal objects.
    /// </summary>
    public void HighlightTerminalObjects()
    {
        // Get all terminals and all objects in the level
        List<TerminalArea> allTerminals = AreaManager<TerminalArea>.GetAllAreas();
        // Only objects that implement IAreaObject get a terminal overlay. Other placeables are
        // skipped.
        DynamicSimpleArray<PlaceableObject> objectCollection = Singleton<BuildingController>.Instance.GetDynamicArrayOfAllObjects();

        // Toggle terminal overlay
        for (int i = 0; i < objectCollection.Length; i++)
        {
            if (objectCollection.array[i] is IAreaObject areaObject)
            {
                // With no terminal areas at all, every overlay is forced off, even when the
                // terminal toggle is on.
                if (allTerminals.Count > 0)
                {
                    // Draw if this object falls within a terminal area
                    objectCollection.array[i].overlay.ToggleTerminalOverlay(toggledTerminals, areaObject.TerminalNumber != 0);
                }
                else
                {
                    objectCollection.array[i].overlay.ToggleTerminalOverlay(false, false);
                }
            }
        }
    }

    /// <summary>
    /// Toggles the secure zone overlay.
    /// </summary>
    public void ToggleZones()
    {
        // Toggle overlay
        toggledZones = !toggledZones;

        // Show or hide set
        ShowHideZones();
    }

    /// <summary>
    /// Shows or hides zone overlay on or off, depending on the value.
    /// </summary>
    /// <param name="value"></param>
    public void ShowHideZones(bool value)
    {
        // Toggle zone overlay
        toggledZones = value;

        // Set overlay settings
        ShowHideZones();
    }

    /// <summary>
    /// Shows or hides zone overlay.
    /// </summary>
    public void ShowHideZones()
    {
        // Show hide zone overlay
        TileMerger.ShowHideTileType(Enums.TileType.SecureZone, toggledZones);

        // Show hide interaction button
        InteractionPanelUI.Instance.UpdateOverlayButtonSelection();

        // Set texts on or off, depending on the value
        GridController.Instance.ToggleAreaTexts(toggledZones, Area.AreaType.Zone);

        // Show or hide contextual panel
        if (toggledZones)
        {
            MainInteractionPanelUI.Instance.EnableContextPanel(Enums.ContextType.Zone);
        }
        else
        {
            MainInteractionPanelUI.Instance.DisableContextPanel();
        }
    }

    /// <summary>
    /// Toggles the room overlay.
    /// </summary>
    public void ToggleRooms()
    {
        // Toggle rooms overlay
        toggledRooms = !toggledRooms;

        // Set overlay settings
        BuildingController.Instance.ShowHideRooms(toggledRooms);

        // Show or hide interaction button
        Singleton<InteractionPanelUI>.Instance.UpdateOverlayButtonSelection();
    }

    /// <summary>
    /// Shows or hides the rooms overlay on or off, depending on the parameter.
    /// </summary>
    /// <param name="value"></param>
    public void ShowHideRooms(bool value)
    {
        // Toggle rooms overlay
        toggledRooms = value;

        // Set overlay settings
        BuildingController.Instance.ShowHideRooms(value);

        // Show or hide interaction button
        Singleton<InteractionPanelUI>.Instance.UpdateOverlayButtonSelection();
    }

    /// <summary>
    /// Toggles the conveyor belt overlay.
    /// </summary>
    public void ToggleConveyorBeltsArrowSprites()
    {
        // Toggle conveyors overlay
        toggledConveyorBeltDirectionArrows = !toggledConveyorBeltDirectionArrows;

        // Set overlay settings
        ConveyorBeltSystemController.Instance.ToggleArrows();

        // Show or hide interaction button
        Singleton<InteractionPanelUI>.Instance.UpdateOverlayButtonSelection();
    }

    /// <summary>
    /// Shows or hides the conveyor belt direction sprites on or off.
    /// </summary>
    /// <param name="value"></param>
    public void ShowHideConveyorBelts(bool value)
    {
        // Toggle conveyors overlay
        toggledConveyorBeltDirectionArrows = value;

        // Set overlay settings
        ConveyorBeltSystemController.Instance.ToggleArrows(value);

        // Show or hide interaction button
        Singleton<InteractionPanelUI>.Instance.UpdateOverlayButtonSelection();
    }

    /// <summary>
    /// Toggles the queue overlay.
    /// </summary>
    public void ToggleQueueOverlays()
    {
        // Toggle queue overlay
        toggledQueues = !toggledQueues;

        // Set overlay settings
        BuildingController.Instance.ShowHideQueueOverlays(toggledQueues);

        // Show or hide interaction button
        Singleton<InteractionPanelUI>.Instance.UpdateOverlayButtonSelection();
    }

    /// <summary>
    /// Shows or hides the queue overlay on or off, depending on the value.
    /// </summary>
    /// <param name="value"></param>
    public void ShowHideQueueOverlays(bool value)
    {
        // Toggle queue overlay
        toggledQueues = value;

        // Set overlay settings
        BuildingController.Instance.ShowHideQueueOverlays(value);

        // Show or hide interaction button
        Singleton<InteractionPanelUI>.Instance.UpdateOverlayButtonSelection();
    }

    /// <summary>
    /// Toggles the taxiway node overlay.
    /// </summary>
    public void ToggleTaxiwayOverlay()
    {
        // Toggle overlay
        toggledTaxiwayNodes = !toggledTaxiwayNodes;

        // Set overlay settings
        TaxiwayController.Instance.ToggleTaxiwayOverlay(toggledTaxiwayNodes);

        // Show or hide interaction button
        Singleton<InteractionPanelUI>.Instance.UpdateOverlayButtonSelection();
    }

    /// <summary>
    /// Show or hide the taxiway overlay on or off, depending on the value.
    /// </summary>
    /// <param name="value"></param>
    public void ShowHideTaxiwayOverlay(bool value)
    {
        // Toggle overlay
        toggledTaxiwayNodes = value;

        // Set overlay settings
        TaxiwayController.Instance.ToggleTaxiwayOverlay(value);

        // Show or hide interaction button
        Singleton<InteractionPanelUI>.Instance.UpdateOverlayButtonSelection();
    }

    /// <summary>
    /// Show or hide the taxiway overlay.
    /// </summary>
    public void ShowHideTaxiwayOverlay()
    {
        // Set overlay settings
        TaxiwayController.Instance.ToggleTaxiwayOverlay(toggledTaxiwayNodes);

        // Show or hide interaction button
        Singleton<InteractionPanelUI>.Instance.UpdateOverlayButtonSelection();
    }

    /// <summary>
    /// Toggles all overlays on or off, depending on parameters.
    /// </summary>
    /// <param name="zones"></param>
    /// <param name="queues"></param>
    /// <param name="rooms"></param>
    /// <param name="conveyors"></param>
    /// <param name="taxiways"></param>
    public void SetupOverlays(bool zones = false, bool queues = false, bool rooms = false, bool conveyors = false, bool taxiways = false)
    {
        // Show hide overlays as needed
        ShowHideZones(zones);
        // Each ShowHide call also refreshes the overlay buttons. The terminal overlay is always
        // turned off last, so its context panel is handled after the zone one.
        ShowHideQueueOverlays(queues);
        ShowHideRooms(rooms);
        ShowHideConveyorBelts(conveyors);
        ShowHideTaxiwayOverlay(taxiways);

        // Hide terminal overlay
        ShowHideTerminals(false);
    }

    /// <summary>
    /// Enables or Disables zone analysis mode.
    /// </summary>
    /// <param name="status"></param>
    public void EnableDisableZoneAnalysis(bool status)
    {
        // Hide all windows
        HideAllPanels();

        // Set zone analysis mode
        zoneAnalysActive = status;

        // Turn off selection
        SelectionHighlightController.Instance.HideSelectionHighlight();

        // Show zone overlay
        ShowHideZones(status);
    }

    /// <summary>
    /// Enables or disables pathfinding analysis mode.
    /// </summary>
    /// <param name="status"></param>
    public void EnableDisablePathfindingAnalysis(Enums.AgentType agentType, bool status)
    {
        // Hide all windows
        if (status && !pathfindingAnalysisActive)
        {
            HideAllPanels();
            pathfindingAnalysisActive = true;
            Singleton<InvestigationPanelUI>.Instance.StartPathfindingAnalysis(agentType);
        }
        // Remove all existing elements
        else if (!status)
        {
            // Disabling clears the lines whatever the previous state was.
            ConnectionLineController.Instance.DestroyAllConnectionLines();
        }

        // Set pathfinding analysis mode
        pathfindingAnalysisActive = status;

        // Show specific overlay
        if (agentType == Enums.AgentType.Passenger ||
        agentType == Enums.AgentType.Employee ||
        agentType == Enums.AgentType.SecurityEmployee ||
        agentType == Enums.AgentType.Contractor)
        {
            ShowHideZones(status);
        }
        else if (agentType == Enums.AgentType.Asset)
        {
            ShowHideConveyorBelts(status);
        }
        else if (agentType == Enums.AgentType.Aircraft)
        {
            ShowHideTaxiwayOverlay(status);
        }
    }

    /// <summary>
    /// Enables or disables patrol interaction.
    /// </summary>
    /// <param name="status"></param>
    public void EnableDisablePatrolInteraction(bool status, Enums.OperatorType operation = Enums.OperatorType.None, Enums.JobTaskType agentType = Enums.JobTaskType.Unspecified, bool openPanel = true)
    {
        // Open analysis panel
        if (status && !isInteractingWithPatrols)
        {
            isInteractingWithPatrols = true;
            HideAllPanels();

            // Show contextual patrol panel
            Singleton<InvestigationPanelUI>.Instance.StartPatrolInteraction(agentType, operation);
            Singleton<MainInteractionPanelUI>.Instance.EnableContextPanel(Enums.ContextType.Patrols);
        }
        // Close analysis panel
        else if (!status)
        {
            isInteractingWithPatrols = false;
            ConnectionLineController.Instance.DestroyAllConnectionLines();
            SetNormalCursor();

            // On close, openPanel decides whether the security patrol panel is reopened or hidden.
            Singleton<InteractionPanelUI>.Instance.OpenHideSecurityPatrolPanel(openPanel);
            Singleton<MainInteractionPanelUI>.Instance.DisableContextPanel();
        }
    }

    /// <summary>
    /// Fades the color of component.
    /// </summary>
    /// <param name="componentToFade"></param>
    /// <param name="endColor"></param>
    /// <param name="timeToFade"></param>
    /// <returns></returns>
    public IEnumerator FadeComponentColor(Transform componentToFade, Color endColor, int timeToFade)
    {
        // What component it is
        Text textComponent = null;
        Image imageComponent = null;
        SpriteRenderer spriteRendererComponent = null;
        Color startColor;

        // Set start color and component
        if (componentToFade.GetComponent<Text>() != null)
        {
            textComponent = componentToFade.GetComponent<Text>();
            startColor = textComponent.color;
        }
        else if (componentToFade.GetComponent<Image>() != null)
        {
            imageComponent = componentToFade.GetComponent<Image>();
            startColor = imageComponent.color;
        }
        else if (componentToFade.GetComponent<SpriteRenderer>() != null)
        {
            spriteRendererComponent = componentToFade.GetComponent<SpriteRenderer>();
            startColor = spriteRendererComponent.color;
        }
        else
        {
            // The check order decides which component is faded: a Text wins over an Image, and an
            // Image wins over a SpriteRenderer. With none of them present the coroutine ends
            // without waiting a frame.
            yield break;
        }

        // Method vars
        Color compareColor = startColor;
        float counter = 0f;
        // timeToFade counts frames, not seconds: the loop adds 1 per yielded frame, so 30 at 60
        // fps fades over about half a second. Because the lerp is clamped at step 1, the loop ends
        // on the frame where counter reaches lerpTime and the color equals endColor exactly.
        float lerpTime = timeToFade;

        // Lerp colors
        while (!compareColor.Equals(endColor))
        {
            counter += 1;
            float step = (counter / lerpTime);

            if (textComponent != null)
            {
                textComponent.color = Color.Lerp(startColor, endColor, step);
            }
            else if (imageComponent != null)
            {
                imageComponent.color = Color.Lerp(startColor, endColor, step);
            }
            else if (spriteRendererComponent != null)
            {
                spriteRendererComponent.color = Color.Lerp(startColor, endColor, step);
            }

            // The loop tracks its own lerped value, not the component's color, so another script
            // changing that color mid-fade does not stop or prolong the loop.
            compareColor = Color.Lerp(startColor, endColor, step);
            yield return null;
        }
    }

    /// <summary>
    /// Fades the alpha of a canvas group.
    /// </summary>
    /// <param name="canvasGroup"></param>
    /// <param name="transparencyPercentage"></param>
    /// <param name="timeToFade"></param>
    /// <returns></returns>
    public IEnumerator FadeCanvasGroup(CanvasGroup canvasGroup, float transparencyPercentage, int timeToFade = 10)
    {
        // The start alpha is captured once, so each step interpolates from the original value.
        // Example: alpha 1 to 0.25 over 4 frames gives 0.8125, 0.625, 0.4375, 0.25.
        float startValue = canvasGroup.alpha;

        // Method vars
        float counter = 0f;
        float lerpTime = timeToFade;

        // Lerp alpha
        while (!Mathf.Approximately(canvasGroup.alpha, transparencyPercentage))
        {
            counter += 1;
            float step = (counter / lerpTime);

            canvasGroup.alpha = Mathf.Lerp(startValue, transparencyPercentage, step);
            yield return null;
        }
    }

    /// <summary>
    /// Returns whether any panel is displayed.
    /// </summary>
    /// <returns></returns>
    public bool AnyPanelDisplayed()
    {
        // Covers the main toggled panels and the interaction panel's extra panels. Game menu and
        // settings panels are not included.
        return investigationPanel.isDisplayed ||
               managementPanel.isDisplayed ||
               MainInteractionPanelUI.Instance.placeablePanel.isPanelOpen ||
               flightPlannerPanel.isDisplayed ||
               flightProcessPanel.isDisplayed ||
               objectPanel.isDisplayed ||
               passengerPanel.isDisplayed ||
               employeePanel.isDisplayed ||
               assetPanel.isDisplayed ||
               rightClickPlaceableObjectPanel.isDisplayed ||
               rightClickPanel.isDisplayed ||
               flightInformationPanel.isDisplayed ||
               colorPickerPanel.isDisplayed ||
               templateModePanel.isDisplayed ||
               InteractionPanelUI.Instance.ExtraPanelOpen;
    }

    /// <summary>
    /// Replaces broken fonts on texts in the scene.
    /// </summary>
    public void ConvertAllBrokenFonts()
    {
        // Convert texts in scene
        try
        {
            TextMeshProUGUI[] objects = GetComponentsInChildren<TextMeshProUGUI>(true);

            print($"Found {objects.Length} texts in \"{transform.name}\"");

            ConvertFont(objects);
        }
        catch (Exception e)
        {
            Debug.LogError("Text conversion failed: " + e + "\n" + e.StackTrace);
        }

        // Convert texts in all prefabs
        try
        {
            // FindObjectsOfTypeAll also returns assets and inactive objects that are not in the
            // scene, so prefab texts get their font swapped in memory as well.
            var objects = Resources.FindObjectsOfTypeAll(typeof(TextMeshProUGUI)) as TextMeshProUGUI[];

            print($"Found {objects.Length} texts in prefabs");

            ConvertFont(objects);
        }
        catch (Exception e)
        {
            Debug.LogError("Text conversion failed: " + e + "\n" + e.StackTrace);
        }
    }

    /// <summary>
    /// Converts fonts.
    /// </summary>
    /// <param name="texts"></param>
    private void ConvertFont(TextMeshProUGUI[] texts)
    {
        // Did I convert any fonts?
        int convertedFonts = 0;

        // Find texts to convert
        for (int i = 0; i < texts.Length; i++)
        {
            var t = texts[i];

            // The first fallback whose brokenFont matches is used. Later entries for the same font
            // are ignored.
            for (int f = 0; f < fontFallbacks.Length; f++)
            {
                // Convert matching fonts
                if (t.font == fontFallbacks[f].brokenFont)
                {
                    // This counter is only incremented and is never reported or returned.
                    convertedFonts++;
                    t.font = fontFallbacks[f].replacingFont;
                    
                    break;
                }
            }
        }
    }

    // Custom Cursor Sprites
    public void SetNormalCursor()
    {
        // cursorColorIndex picks the variant from each cursor array. Every array must have an
        // entry for each index value, or the lookup throws. The hotspot is the top-left corner.
        Cursor.SetCursor(DataPlaceholder.Instance.normalCursors[(int)GameSettingManager.GameSettings.cursorColorIndex],
        Vector2.zero,
        CursorMode.Auto);
    }

    public void SetBulldozerCursor()
    {
        Cursor.SetCursor(DataPlaceholder.Instance.bulldozerCursor[(int)GameSettingManager.GameSettings.cursorColorIndex],
        Vector2.zero,
        CursorMode.Auto);
    }

    public void SetPaintBrushCursor()
    {
        Cursor.SetCursor(DataPlaceholder.Instance.paintBrushCursor[(int)GameSettingManager.GameSettings.cursorColorIndex],
        Vector2.zero,
        CursorMode.Auto);
    }

    public void SetTemplateCursor()
    {
        Cursor.SetCursor(DataPlaceholder.Instance.templateToolCursor[(int)GameSettingManager.GameSettings.cursorColorIndex],
        Vector2.zero,
        CursorMode.Auto);
    }

    public void SetTerminalToolCursor()
    {
        Cursor.SetCursor(DataPlaceholder.Instance.terminalToolCursor[(int)GameSettingManager.GameSettings.cursorColorIndex],
        Vector2.zero,
        CursorMode.Auto);
    }

    public void SetAddPatrolCursor()
    {
        Cursor.SetCursor(DataPlaceholder.Instance.addPatrolCursor[(int)GameSettingManager.GameSettings.cursorColorIndex],
            Vector2.zero,
            CursorMode.Auto);
    }

    public void SetRemovePatrolCursor()
    {
        Cursor.SetCursor(DataPlaceholder.Instance.removePatrolCursor[(int)GameSettingManager.GameSettings.cursorColorIndex],
            Vector2.zero,
            CursorMode.Auto);
    }

    public void SetEditPatrolCursor()
    {
        Cursor.SetCursor(DataPlaceholder.Instance.editPatrolCursor[(int)GameSettingManager.GameSettings.cursorColorIndex],
            Vector2.zero,
            CursorMode.Auto);
    }

    public void SetInvestigateCursor()
    {
        Cursor.SetCursor(DataPlaceholder.Instance.investigateCursor[(int)GameSettingManager.GameSettings.cursorColorIndex],
            Vector2.zero,
            CursorMode.Auto);
    }

    public void SetPersonCursor()
    {
        Cursor.SetCursor(DataPlaceholder.Instance.personCursor[(int)GameSettingManager.GameSettings.cursorColorIndex],
            Vector2.zero,
            CursorMode.Auto);
    }

    public void SetAircraftCursor()
    {
        Cursor.SetCursor(DataPlaceholder.Instance.aircraftCursor[(int)GameSettingManager.GameSettings.cursorColorIndex],
            Vector2.zero,
            CursorMode.Auto);
    }

    public void SetAssetCursor()
    {
        Cursor.SetCursor(DataPlaceholder.Instance.assetCursor[(int)GameSettingManager.GameSettings.cursorColorIndex],
            Vector2.zero,
            CursorMode.Auto);
    }

    public void SetVehicleCursor()
    {
        Cursor.SetCursor(DataPlaceholder.Instance.vehicleCursor[(int)GameSettingManager.GameSettings.cursorColorIndex],
            Vector2.zero,
            CursorMode.Auto);
    }

    public void SetBuildPlannedCursor()
    {
        Cursor.SetCursor(DataPlaceholder.Instance.buildPlannedCursor[(int)GameSettingManager.GameSettings.cursorColorIndex],
            Vector2.zero,
            CursorMode.Auto);
    }
}
