/*
 * Drives the object panel for a selected runway: Initialize wires the child widgets once,
 * LoadPanel binds a runway and fills the panel, UpdatePanel refreshes live values, and HidePanel
 * undoes LoadPanel's subscriptions and arrows. The switch and slider callbacks write their change
 * to every runway in a multi-selection, or to the bound runway alone, then redraw connection lines
 * or slider handles. The bound runway is held in the getRunway delegate, and isLoadingSliders
 * marks the spans where the panel itself is writing slider values. Multi-selection goes through
 * SetMultipleSelectionUI, which shows summed or "N/A" values.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Michsky.UI.ModernUIPack;

public class RunwayUI : MonoBehaviour, IObjectPanel<RunwayModel>, IObserverOnActivate, IObserverOnDeactivate
{
    /// <summary>
    /// Closure set by LoadPanel that returns the runway it was given; until LoadPanel runs it is
    /// null, so NotifyOnActivate, UpdatePanel, HidePanel and the slider callbacks would throw a
    /// NullReferenceException if invoked first.
    /// </summary>
    [HideInInspector]
    private Func<RunwayModel> getRunway;

    private TextMeshProUGUI header;
    private TextMeshProUGUI flightsInPatternText;
    private Image autoRepairIcon;
    private HoverToolTip autoRepairHover;
    [HideInInspector]
    public StructureUpgradeUI runwayUpgradePanel;

    private bool isLoadingSliders; //Set to true when updating sliders, so as to not trigger slider events causing bugs/inconsitencies thorugh recursion

    /// <summary>
    /// Tooltip of the repair button spawned in LoadButtonsAndMessages, kept so UpdatePanel and
    /// SetMultipleSelectionUI can rewrite its cost text without respawning the buttons.
    /// </summary>
    private HoverToolTip repairToolTip;

    /// <summary>
    /// Anchor passed to StructureUpgradeUI.TogglePanel when the upgrade button is pressed.
    /// </summary>
    private Transform upgradePanelTransform;

    private GenericConditionSlider conditionSlider;
    private GenericSliderToggleHandler runwayOperation;
    private GenericSliderToggleHandler runwayTakeoffMode;
    /// <summary>
    /// Plain on/off switches for accepted flight categories and aircraft sizes; each one's
    /// toggleEvent is bound in Initialize to one of the Change*SliderValue methods.
    /// </summary>
    private SwitchManager generalFlightTypeSlider, commercialFlightTypeSlider, smallAircraftTypeSlider, mediumAircraftTypeSlider, largeAircraftTypeSlider;

    /// <summary>
    /// Must run before LoadPanel, since it fills every widget field used there; each path is looked
    /// up with Transform.Find, so a renamed or moved child gives null and the following
    /// GetComponent call throws.
    /// </summary>
    public void Initialize()
    {
        Transform dataDisplay = transform.Find("DataDisplay");

        Transform runwayStatusContainer = transform.Find("InformationPanel/List");

        Transform interactionDisplay = dataDisplay.Find("InteractionDisplay/FlightTypeGroup");


        header = transform.Find("HeaderText").GetComponent<TextMeshProUGUI>();

        //Flight type sliders
        generalFlightTypeSlider = interactionDisplay.Find("GAArea/StandardSwitch").GetComponent<SwitchManager>();
        // Assigning toggleEvent replaces any earlier handler, so each switch calls only its own
        // method below.
        generalFlightTypeSlider.toggleEvent = ChangeGASliderValue;

        commercialFlightTypeSlider = interactionDisplay.Find("COMArea/StandardSwitch").GetComponent<SwitchManager>();
        commercialFlightTypeSlider.toggleEvent = ChangeCommercialSliderValue;

        //Aircraft type sliders
        Transform aircraftTypeOptions = dataDisplay.Find("InteractionDisplay").Find("AircraftTypeGroup");

        smallAircraftTypeSlider = aircraftTypeOptions.Find("SmallAircraftType/StandardSwitch").GetComponent<SwitchManager>();
        smallAircraftTypeSlider.toggleEvent = ChangeSmallAircraftTypeSliderValue;

        mediumAircraftTypeSlider = aircraftTypeOptions.Find("MediumAircraftType/StandardSwitch").GetComponent<SwitchManager>();
        mediumAircraftTypeSlider.toggleEvent = ChangeMediumAircraftTypeSliderValue;

        largeAircraftTypeSlider = aircraftTypeOptions.Find("LargeAircraftType/StandardSwitch").GetComponent<SwitchManager>();
        largeAircraftTypeSlider.toggleEvent = ChangeLargeAircraftTypeSliderValue;

        //InformationPanel
        flightsInPatternText = runwayStatusContainer.Find("FlightsInPattern/FlightsInPatternValueText").GetComponent<TextMeshProUGUI>();
        autoRepairIcon = runwayStatusContainer.Find("AutoRepairIcon").GetComponent<Image>();

        autoRepairHover = autoRepairIcon.transform.GetComponent<HoverToolTip>();
        // Only the header is set here; the hover body depends on the runway and is built in
        // LoadPanel.
        autoRepairHover.headerToDisplay = LocalizationManager.GetLocalizedValue("StandUI.cs.key.2");

        //DataDisplay
        runwayOperation = new GenericSliderToggleHandler(dataDisplay.Find("RunwayOperation"), SetRunwayOperationSlider, false);
        runwayTakeoffMode = new GenericSliderToggleHandler(dataDisplay.Find("RunwayTakeoffMode"), SetRunwayTakeoffModeSlider, false);

        // Range 0 to 1 matches runway.Condition, which UpdatePanel also prints with "P0", so 0.73
        // shows as 73 %.
        conditionSlider = new GenericConditionSlider(runwayStatusContainer.Find("TearPercentage"), 0f, 1f, false);

        upgradePanelTransform = transform.Find("UpgradePanelPlaceholder");
    }

    /// <summary>
    /// Activation and deactivation change the colour and label of the toggle button, so the buttons
    /// are respawned from the bound runway.
    /// </summary>
    public void NotifyOnActivate()
    {
        LoadButtonsAndMessages(getRunway());
    }

    public void NotifyOnDeactivate()
    {
        LoadButtonsAndMessages(getRunway());
    }

    //Singular
    public void LoadPanel(RunwayModel runway)
    {
        // Captures this runway so later callbacks and refreshes act on it without a parameter.
        getRunway = delegate
        {
            return runway;
        };

        // This might have to be changed if more and more data is presented in the panel
        ObjectPanelUI.Instance.Width = 200f;

        // Paired with the unsubscribes in HidePanel; loading a new runway without HidePanel would
        // leave this panel subscribed to the old one too.
        runway.SubscribeToActivate (this);
        runway.SubscribeToDeactivate(this);

        // Closes any upgrade panel left open from an earlier selection.
        StructureUpgradeUI.Instance.HidePanel();

        LoadButtonsAndMessages(runway);

        LoadConnectionLines(runway);

        header.text = LocalizationManager.GetLocalizedValue(runway.staticObjectNameKey);

        // Raised while the switches are filled from the model, and lowered straight after.
        isLoadingSliders = true;

        generalFlightTypeSlider.Toggle = runway.acceptGA;
        commercialFlightTypeSlider.Toggle = runway.acceptCommercial;

        smallAircraftTypeSlider.Toggle = runway.AcceptAircraftType(Enums.ThreeStepScale.Small);
        // Switch availability follows runway size: small is always available, medium on medium and
        // large runways, large only on large runways, the same rule the Change*SliderValue methods
        // check before writing.
        smallAircraftTypeSlider.Interactable = true;

        mediumAircraftTypeSlider.Toggle = runway.AcceptAircraftType(Enums.ThreeStepScale.Medium);
        mediumAircraftTypeSlider.Interactable = runway.objectSize != Enums.ThreeStepScale.Small;

        largeAircraftTypeSlider.Toggle = runway.AcceptAircraftType(Enums.ThreeStepScale.Large);
        largeAircraftTypeSlider.Interactable = runway.objectSize == Enums.ThreeStepScale.Large;

        isLoadingSliders = false;

        // Green when the airport has a COO, dark gray otherwise; the same check picks the coloured
        // line appended to the hover text below.
        autoRepairIcon.color = Singleton<AirportController>.Instance.HasCOO() ?
        SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.veryDarkGray;

        // repairAt is formatted as a whole percent, so 0.5 becomes "50 %".
        autoRepairHover.textToDisplay = LocalizationManager.GetLocalizedValueVariables("StandUI.cs.key.0", new string[] { runway.repairAt.ToString("P0") }) + "\n\n";
        autoRepairHover.textToDisplay += Utils.StringCondition(Singleton<AirportController>.Instance.HasCOO(),
                    LocalizationManager.GetLocalizedValue("StandUI.cs.key.3"),
                    SingletonNonDestroy<DataPlaceholderColors>.Instance.green, SingletonNonDestroy<DataPlaceholderColors>.Instance.red,
                    LocalizationManager.GetLocalizedValue("StandUI.cs.key.1"));

        runway.ToggleDirectionArrows(true);

        Utils.AttemptEnableDisableGameObject(gameObject, true);
    }

    /// <summary>
    /// Rebuilds the default button row and status messages from scratch; called on load and
    /// whenever the runway is activated or deactivated, so anything spawned earlier is destroyed
    /// first.
    /// </summary>
    public void LoadButtonsAndMessages(RunwayModel runway)
    {
        //Special case if object(s) are multi selected
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out StandModel[] _))
        {
            SetMultipleSelectionUI();
            return;
        }

        // Clearing before spawning keeps repeated calls from stacking duplicate buttons and
        // messages.
        ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
        ObjectPanelUI.Instance.defaultButtonsPanel.Reset();

        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.magenta, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIDoubleArrow,
        "generic.key.direction", () => { ToggleDirection(runway); });


        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGray,
        SingletonNonDestroy<DataPlaceholderUI>.Instance.UIDemolition, "RunwayUI.cs.key.21", () => { ShowDemolishUI(runway); });

        // A repair cost above zero switches the tooltip to its cost text and shows the amount, for
        // example 1200 formatted with "C0"; at zero the no-repair text is used and the amount is
        // empty.
        float repairCost = runway.RepairCost;
        repairToolTip = ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue, SingletonNonDestroy<DataPlaceholderUI>.Instance.serviceTechnicanIcon,
        "RunwayUI.cs.key.22", repairCost > 0f ? "RunwayUI.cs.key.23" : "RunwayUI.cs.key.24", () => { RepairRunway(runway); }, "",
        repairCost > 0f ? $"{Utils.GetCurrencyFormat(repairCost, "C0")}" : "").GetComponent<HoverToolTip>();

        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIArrow,
        "RunwayUI.cs.key.25", () => { DisplayUpgrades(runway); });


        // Colour and label are fixed at spawn time from isActivated, which is why NotifyOnActivate
        // and NotifyOnDeactivate call this method again.
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(runway.isActivated ?
        SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIToggle,
        runway.isActivated ? "RunwayUI.cs.key.26" : "RunwayUI.cs.key.27", () => { ToggleRunwayActivation(runway); });

        // The out count picks the failure text: zero connected entrances reads as not found, one
        // or more that are still too few reads as not enough.
        if (runway.HasEnoughEntrances(out int connectedEntrancesCount))
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.runway-entrance-exit"), LocalizationManager.GetLocalizedValue("generic.key.connected"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
        }
        else
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.runway-entrance-exit"), connectedEntrancesCount > 0 ? LocalizationManager.GetLocalizedValue("generic.key.not-enough") : LocalizationManager.GetLocalizedValue("generic.key.not-found"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
        }

        // Condition is a 0 to 1 fraction, so this warning appears at 5 % wear left or less.
        if (runway.Condition <= 0.05f)
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValueVariables("AirTrafficController.cs.key.16", new string[] { runway.ObjectName }), LocalizationManager.GetLocalizedValueVariables("PlaceableObject.cs.key.25", new string[] { runway.ObjectName }), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
        }

    }

    /// <summary>
    /// Clears every connection line first so redraws after each switch change do not pile up; in a
    /// multi-selection it draws lines for every selected runway and ignores the passed one.
    /// </summary>
    private void LoadConnectionLines(RunwayModel runway)
    {
        Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();
        //Special case if object(s) are multi selected
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out RunwayModel[] runways))
        {
            for (int i = 0; i < runways.Length; i++)
            {
                LoadSingleConnectionLines(runways[i]);
            }
            return;
        }

        LoadSingleConnectionLines(runway);
    }

    /// <summary>
    /// Draws white lines to the runway's entrances and coloured lines to each stand the taxiway
    /// manager reports as connected; null list entries are skipped.
    /// </summary>
    private void LoadSingleConnectionLines(RunwayModel runway)
    {
        if (runway == null)
        {
            return;
        }

        RunwayEntrance runwayEntrance;
        for (int i = 0, count = runway.runwayEntrances.Count; i < count; i++)
        {
            runwayEntrance = runway.runwayEntrances[i];

            if (runwayEntrance == null) continue;

            runwayEntrance.DisplayArrows();

            //Connection Lines
            Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(runway.Position, runwayEntrance.transform.position, Color.white, .5f, false, false);
        }

        // Stand lines use the stand's own size for the colour (green small, blue medium, orange
        // large) while the runway is active, and light red for every stand while it is closed.
        List<StandModel> connectedStands = Singleton<TaxiwayConnectionManager>.Instance.GetConnectedStands(runway);

        for (int i = 0; i < connectedStands.Count; i++)
        {
            // Any exception while drawing one stand's line is caught and ignored, so the loop
            // moves on to the next stand.
            try
            {
                if (runway.isActivated)
                {
                    switch (connectedStands[i].objectSize)
                    {
                        case Enums.ThreeStepScale.Small:
                            Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(runway.Position, connectedStands[i].Position,
                            SingletonNonDestroy<DataPlaceholderColors>.Instance.green, .5f, false, false);
                            break;


                        case Enums.ThreeStepScale.Medium:
                            Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(runway.Position, connectedStands[i].Position,
                            SingletonNonDestroy<DataPlaceholderColors>.Instance.blue, .5f, false, false);
                            break;

                        case Enums.ThreeStepScale.Large:
                            Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(runway.Position, connectedStands[i].Position,
                            SingletonNonDestroy<DataPlaceholderColors>.Instance.orange, .5f, false, false);
                            break;
                    }
                }
                else
                {
                    Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(runway.Position, connectedStands[i].Position,
                    SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, .5f, false, false);
                }

            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Periodic refresh of the live values; the operation and takeoff sliders are rewritten under
    /// isLoadingSliders so their callbacks skip the on-screen message.
    /// </summary>
    public void UpdatePanel()
    {
        RunwayModel runway = getRunway();

        isLoadingSliders = true;

        UpdateRunwayOperation(runway);
        UpdateTakeOffMode(runway);

        isLoadingSliders = false;
        //Special case if object(s) are multi selected
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out RunwayModel[] _))
        {
            // Passing false keeps an open upgrade panel open during a multi-selection refresh.
            SetMultipleSelectionUI(false);
            return;
        }
        //Repair Cost
        if (repairToolTip != null)
        {
            float repairCost = runway.RepairCost;
            repairToolTip.headerToDisplay = "RunwayUI.cs.key.22";
            repairToolTip.textToDisplay = repairCost > 0f ? "RunwayUI.cs.key.23" : "RunwayUI.cs.key.24";
            repairToolTip.headerVariable = "";
            repairToolTip.textVariable = repairCost > 0f ? Utils.GetCurrencyFormat(repairCost, "C0") : "";
        }
        //flights in pattern
        int flights = runway.AircraftQueueLength + Singleton<AirTrafficController>.Instance.GetRunwayDepartureQueue(runway);
        flightsInPatternText.text = flights.ToString();
        flightsInPatternText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorCustomRange(flights, new Vector2(10, 15), Enums.Colors.white, Enums.Colors.orange, Enums.Colors.lightRed);

        //TearPercentage
        conditionSlider.SetSlider(runway.Condition, runway.Condition.ToString("P0"));

        // The commercial switch is usable only once the commercial licence project is complete,
        // and this is re-evaluated on every refresh.
        commercialFlightTypeSlider.Interactable = Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.CommercialLicense);
    }

    /// <summary>
    /// Undoes LoadPanel: drops both subscriptions and hides entrance and direction arrows; like the
    /// other getRunway users it needs LoadPanel to have run.
    /// </summary>
    public void HidePanel()
    {
        RunwayModel runway = getRunway();

        runway.UnsubscribeFromActivate(this);
        runway.UnsubscribeFromDeactivate(this);

        //Hide Arrows Of All Entrances
        for (int i = 0, count = runway.runwayEntrances.Count; i < count; i++)
        {
            if (runway.runwayEntrances[i] == null) continue;

            runway.runwayEntrances[i].HideArrows();
        }

        runway.ToggleDirectionArrows(false);
    }

    /// <summary>
    /// The target state comes from the bound runway alone, so every selected runway gets the same
    /// state: if the bound one is active, all selected ones are deactivated, even those already
    /// closed.
    /// </summary>
    private void ToggleRunwayActivation(RunwayModel runway)
    {
        bool toActivate = !runway.isActivated;

        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out RunwayModel[] runways))
        {
            for (int i = 0; i < runways.Length; i++)
            {
                if (runways[i] != null)
                {
                    runways[i].ToggleActivation(toActivate);
                }
            }
        }
        else if (runway != null)
        {
            runway.ToggleActivation(toActivate);
        }

        UpdatePanel();
    }

    /// <summary>
    /// The upgrade panel always receives an array, with one element for a single selection.
    /// </summary>
    private void DisplayUpgrades(RunwayModel runway)
    {
        //Special case if object(s) are multi selected
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out RunwayModel[] runways))
        {
            StructureUpgradeUI.Instance.SetUpgradePanel(runways);
        }
        else
        {
            StructureUpgradeUI.Instance.SetUpgradePanel(new RunwayModel[] { runway });
        }

        StructureUpgradeUI.Instance.TogglePanel(upgradePanelTransform);
    }

    /// <summary>
    /// Repairs each non-null selected runway, or only the bound one, then refreshes so the repair
    /// tooltip shows the new cost.
    /// </summary>
    private void RepairRunway(RunwayModel runway)
    {
        //Special case if object(s) are multi selected
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out RunwayModel[] runways))
        {
            for (int i = 0; i < runways.Length; i++)
            {
                if (runways[i] != null)
                {
                    runways[i].RepairRunway();
                }
            }

        }
        else
        {
            runway.RepairRunway();
        }

        UpdatePanel();
    }

    public void ToggleDirection(RunwayModel runway)
    {
        // Direction can only be changed while the runway is closed; an active runway gets a
        // message and is left unchanged.
        if (runway.isActivated)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("generic.key.object-must-be-closed"));
            return;
        }
        runway.ToggleDirection();
    }

    ///<Summary>Show demolish UI unless the runway is in use</Summary>
    private void ShowDemolishUI(RunwayModel runway)
    {
        // Both checks read only the bound runway; if they pass, DemolishRunway receives the
        // player's yes or no answer.
        if (runway.AircraftQueueLength > 0)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("RunwayUI.cs.key.39"));
            return;
        }

        if (runway.isActivated)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("RunwayUI.cs.key.40"));
            return;
        }

        DialogPanel.Instance.ShowQuestionPanel(DemolishRunway, LocalizationManager.GetLocalizedValue("RunwayUI.cs.key.41"));
    }

    /// <summary>
    /// Hides the object panel before demolishing; in a multi-selection, runways that still have
    /// aircraft queued are skipped and the rest are demolished.
    /// </summary>
    private void DemolishRunway(bool value)
    {
        if (value)
        {
            ObjectPanelUI.Instance.HidePanel();

            if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out RunwayModel[] runways))
            {
                for (int i = 0; i < runways.Length; i++)
                {
                    if(runways[i].AircraftQueueLength < 1)
                    {
                        Singleton<DemolitionController>.Instance.DemolishSinglePlaceableObject(runways[i]);
                    }
                }
            }
            else
            {
                Singleton<DemolitionController>.Instance.DemolishSinglePlaceableObject(getRunway());
            }
        }
    }

    #region SliderProperties
    /// <summary>
    /// The slider value is used as an index into the enum's declared members, for example 1.0
    /// selects the second member; UpdateRunwayOperation casts the enum back to int, and the two
    /// agree only when the members are numbered 0, 1, 2 in declaration order.
    /// </summary>
    private void SetRunwayOperationSlider(float value)
    {
        Enums.RunwayOperationTypes newType = (Enums.RunwayOperationTypes)Enum.GetValues(typeof(Enums.RunwayOperationTypes)).GetValue((int)value);

        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out RunwayModel[] runways))
        {
            for (int i = 0; i < runways.Length; i++)
            {
                if (runways[i] != null)
                {
                    runways[i].runwayOperationTypes = newType;
                }
            }
        }
        else
        {
            getRunway().runwayOperationTypes = newType;
        }

        // Re-reads the bound runway so the handle sprite matches the value just written.
        UpdateRunwayOperation(getRunway());

        if (!isLoadingSliders)
        {
            // The message is the enum name followed by one of two localized suffixes: one for
            // Arrival or Departure, another for every other operation type.
            string message = newType.ToString() + (newType == Enums.RunwayOperationTypes.Arrival || newType == Enums.RunwayOperationTypes.Departure ? LocalizationManager.GetLocalizedValue("RunwayUI.cs.key.42") : LocalizationManager.GetLocalizedValue("RunwayUI.cs.key.43"));

            GameMessagePanelUI.Instance.ShowTextMiddle(message, Color.white);
        }
    }

    /// <summary>
    /// Slider value 0 means specific takeoff points and any other value means common points;
    /// UpdateTakeOffMode writes the inverse back, so useSpecificTakeoffPoints true shows as Toggle
    /// false.
    /// </summary>
    private void SetRunwayTakeoffModeSlider(float value)
    {
        RunwayModel runway = getRunway();
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out RunwayModel[] runways))
        {
            for (int i = 0; i < runways.Length; i++)
            {
                if (runways[i] != null)
                {
                    runways[i].useSpecificTakeoffPoints = (int)value == 0;
                    if (!isLoadingSliders) runways[i].ToggleDirectionArrows(true);
                }
            }
            // This message reads the focused runway and is shown once for the selection, only
            // for user changes.
            if (!isLoadingSliders)
            {
                GameMessagePanelUI.Instance.ShowTextMiddle(getRunway().useSpecificTakeoffPoints ? LocalizationManager.GetLocalizedValue("RunwayUI.key.specific-position") : LocalizationManager.GetLocalizedValue("RunwayUI.key.common-position"), Color.white);
            }
        }
        else
        {
            runway.useSpecificTakeoffPoints = (int)value == 0;
            if (!isLoadingSliders)
            {
                GameMessagePanelUI.Instance.ShowTextMiddle(runway.useSpecificTakeoffPoints ?
                LocalizationManager.GetLocalizedValue("RunwayUI.key.specific-position") : LocalizationManager.GetLocalizedValue("RunwayUI.key.common-position"), Color.white);

                runway.ToggleDirectionArrows(true);
            }
        }

        UpdateTakeOffMode(runway);
    }

    private void UpdateTakeOffMode(RunwayModel runway)
    {
        runwayTakeoffMode.Toggle = !runway.useSpecificTakeoffPoints;
        runwayTakeoffMode.SetHandleImage(SingletonNonDestroy<DataPlaceholderUI>.Instance.GetRunwayTakeOffModeSprite(runway.useSpecificTakeoffPoints));
    }

    private void UpdateRunwayOperation(RunwayModel runway)
    {
        runwayOperation.Value = (int)runway.runwayOperationTypes;
        runwayOperation.SetHandleImage(SingletonNonDestroy<DataPlaceholderUI>.Instance.GetRunwayOperationSprite(runway.runwayOperationTypes));
    }

    /// <summary>
    /// Each affected runway searches again for hangars and deicing pads after the flag changes,
    /// then lines are redrawn; LoadConnectionLines handles the multi-selection itself.
    /// </summary>
    private void ChangeGASliderValue(bool value)
    {
        RunwayModel runway = getRunway();
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out RunwayModel[] runways))
        {
            for (int i = 0; i < runways.Length; i++)
            {
                runways[i].acceptGA = value;
                runways[i].FindHangarsAndDeicingPads();
            }
        }
        else
        {
            runway.acceptGA = value;
            runway.FindHangarsAndDeicingPads();
        }

        LoadConnectionLines(runway);
    }

    private void ChangeCommercialSliderValue(bool value)
    {
        RunwayModel runway = getRunway();
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out RunwayModel[] runways))
        {
            for (int i = 0; i < runways.Length; i++)
            {
                runways[i].acceptCommercial = value;
                runways[i].FindHangarsAndDeicingPads();
            }
        }
        else
        {
            runway.acceptCommercial = value;
            runway.FindHangarsAndDeicingPads();
        }
        LoadConnectionLines(runway);
    }

    private void ChangeSmallAircraftTypeSliderValue(bool value)
    {
        RunwayModel runway = getRunway();
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out RunwayModel[] runways))
        {
            for (int i = 0; i < runways.Length; i++)
            {
                runways[i].ChangeAcceptedAircraftType(Enums.ThreeStepScale.Small, value);
            }
        }
        else
        {
            runway.ChangeAcceptedAircraftType(Enums.ThreeStepScale.Small, value);
        }

        LoadConnectionLines(runway);
    }

    private void ChangeMediumAircraftTypeSliderValue(bool value)
    {
        RunwayModel runway = getRunway();
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out RunwayModel[] runways))
        {
            for (int i = 0; i < runways.Length; i++)
            {
                // The size enum is compared by order here, so Medium and Large runways pass and
                // Small ones keep their setting.
                if (runways[i].objectSize > Enums.ThreeStepScale.Small)
                {
                    runways[i].ChangeAcceptedAircraftType(Enums.ThreeStepScale.Medium, value);
                }
            }
        }
        else
        {
            if (runway.objectSize > Enums.ThreeStepScale.Small)
            {
                runway.ChangeAcceptedAircraftType(Enums.ThreeStepScale.Medium, value);
            }
        }
        LoadConnectionLines(runway);
    }

    private void ChangeLargeAircraftTypeSliderValue(bool value)
    {
        RunwayModel runway = getRunway();
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out RunwayModel[] runways))
        {
            for (int i = 0; i < runways.Length; i++)
            {
                // Only Large runways accept a change to large aircraft; other selected runways are
                // left as they are.
                if (runways[i].objectSize == Enums.ThreeStepScale.Large)
                {
                    runways[i].ChangeAcceptedAircraftType(Enums.ThreeStepScale.Large, value);
                }
            }
        }
        else
        {
            if (runway.objectSize == Enums.ThreeStepScale.Large)
            {
                runway.ChangeAcceptedAircraftType(Enums.ThreeStepScale.Large, value);
            }
        }

        LoadConnectionLines(runway);
    }
    #endregion SliderProperties

    /// <summary>
    /// The &amp;&amp; stops before the reference ID lookup when no runway is bound.
    /// </summary>
    public bool ObjectExistsInWorld()
    {
        return getRunway() != null && Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(getRunway().ReferenceID);
    }

    #region MultiSelection
    /// <summary>
    /// Shows summed or placeholder values for a multi-selection and redraws lines for every
    /// selected runway; switches are set without invoking their events, so nothing is written back
    /// to the runways.
    /// </summary>
    public void SetMultipleSelectionUI(bool updateAll = true)
    {
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out RunwayModel[] runways))
        {
            float operationCost = 0f;
            float repairCost = 0f;
            Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();
            for (int i = 0; i < runways.Length; i++)
            {
                RunwayModel curr = runways[i];
                Enums.ThreeStepScale size = curr.objectSize;
                operationCost += curr.OperationsCost;
                repairCost += curr.RepairCost;

                // Each runway writes only the switch of its own size, so with several runways of
                // one size the switch shows the last one's setting, and switches are only ever
                // made interactable here.
                if (size == Enums.ThreeStepScale.Small)
                {
                    smallAircraftTypeSlider.ToggleNoInvoke = curr.AcceptAircraftType(Enums.ThreeStepScale.Small);
                }
                else if (size == Enums.ThreeStepScale.Medium)
                {
                    mediumAircraftTypeSlider.Interactable = true;
                    mediumAircraftTypeSlider.ToggleNoInvoke = curr.AcceptAircraftType(Enums.ThreeStepScale.Medium);
                }
                else if (size == Enums.ThreeStepScale.Large)
                {
                    mediumAircraftTypeSlider.Interactable = true;
                    largeAircraftTypeSlider.Interactable = true;
                    largeAircraftTypeSlider.ToggleNoInvoke = curr.AcceptAircraftType(Enums.ThreeStepScale.Large);
                }
                //Connection Lines
                LoadSingleConnectionLines(curr);
            }
            flightsInPatternText.text = "N/A";
            // Per-runway values have no single meaning for a group, so condition and flights show
            // "N/A".
            conditionSlider.SetSlider(0f, "N/A");

            if (repairToolTip != null)
            {
                repairToolTip.headerToDisplay = LocalizationManager.GetLocalizedValue("RunwayUI.cs.key.0");
                // Repair cost is the sum across the selection, for example 1200 and 300 give 1500
                // in the tooltip.
                repairToolTip.textToDisplay = repairCost > 0f ? "RunwayUI.cs.key.23" : "RunwayUI.cs.key.24";
                repairToolTip.headerVariable = "";
                repairToolTip.textVariable = repairCost > 0f ? Utils.GetCurrencyFormat(repairCost, "C0") : "";
            }

            // False when called from UpdatePanel, so a periodic refresh does not close the upgrade
            // panel.
            if (updateAll)
            {
                StructureUpgradeUI.Instance.HidePanel();
            }
        }
    }
    #endregion MultiSelection
}
