/*
 * Drives the object panel for a selected stand. Initialize caches child widgets by hierarchy path.
 * LoadPanel binds a StandModel, subscribes to its activate/deactivate notifications and builds the
 * status rows, buttons, connection lines, switches and airline dropdown, and UpdatePanel refreshes
 * turnaround progress and condition on each call. The stand field is the state every method reads,
 * but when SelectionController reports several selected stands most actions apply to all of them
 * and the display switches to a reduced group view. Switch and button callbacks write to the
 * model(s) and then rebuild through ReloadObjectPanelPrefabChildren, and HidePanel undoes the
 * subscriptions and runway overlay that LoadPanel set up.
 */
using Michsky.UI.ModernUIPack;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Implements IObjectPanel&lt;StandModel&gt; for the LoadPanel/UpdatePanel/HidePanel cycle, and the
/// two observer interfaces so the bound stand can call back when its activation changes.
/// </summary>
public class StandUI : MonoBehaviour, IObjectPanel<StandModel>, IObserverOnActivate, IObserverOnDeactivate
{
    /// <summary>
    /// The stand currently shown. LoadPanel sets it and nearly every method reads it without a null
    /// check, so it must be assigned before anything but Initialize runs; only UpdatePanel and
    /// ObjectExistsInWorld test it for null.
    /// </summary>
    [HideInInspector] public StandModel stand;

    /// <summary>
    /// True only while LoadSliders pushes model values into the switches; ChangeGASliderValue reads
    /// it to suppress its dialogs and centre message when it runs during that load.
    /// </summary>
    private bool isLoading;
    private TextMeshProUGUI header;

    private Image autoRepairIcon;
    private HoverToolTip autoRepairHover;

    private GenericConditionSlider conditionSlider;

    /// <summary>
    /// Root of the turnaround progress list; shown only for a single selected stand with a
    /// turnaround in progress.
    /// </summary>
    private GameObject turnaroundDisplay;

    /// <summary>
    /// Anchor passed to StructureUpgradeUI.TogglePanel so the upgrade panel opens at this
    /// placeholder.
    /// </summary>
    private Transform upgradePanelTransformReference;

    /// <summary>
    /// Whole switch rows for options that apply only to some stands; LoadSliders shows or hides
    /// these rows, while the matching SwitchManager fields below hold the values.
    /// </summary>
    private GameObject acceptGA;
    private GameObject acceptMediumOnLargeFlights;
    private GameObject internationalFlight;

    /// <summary>
    /// The GA switch is inverted: it reads on when the stand does not accept GA, see LoadSliders
    /// and ChangeGASliderValue.
    /// </summary>
    private SwitchManager acceptGASlider;
    private SwitchManager acceptMediumOnLargeFlightsSlider;
    private SwitchManager acceptNightFlightsSlider;
    private SwitchManager internationalFlightsOnlySlider;

    /// <summary>
    /// Option 0 is the None entry; options 1 to n are the active airlines, shown by business name
    /// and logo.
    /// </summary>
    private TMP_Dropdown airlineDropdown;

    /// <summary>
    /// One row per turnaround step, each wrapping a child of TurnaroundProgressList; UpdatePanel
    /// fills them from the stand's current flight.
    /// </summary>
    private TurnaroundProgressData deboardingData;
    private TurnaroundProgressData serviceRoundData;
    private TurnaroundProgressData cargoUnloadingData;
    private TurnaroundProgressData refuelingData;
    private TurnaroundProgressData cabinCleaningData;
    private TurnaroundProgressData cateringData;
    private TurnaroundProgressData pushbackData;
    private TurnaroundProgressData cargoLoadingData;
    private TurnaroundProgressData boardingData;

    /// <summary>
    /// Counts UpdatePanel calls; on every eleventh call the messages and buttons are rebuilt and it
    /// returns to 0.
    /// </summary>
    private int counter;

    #region INITIALIZING
    /// <summary>
    /// Caches every widget by its path under this panel and wires the switch callbacks; it must run
    /// once before LoadPanel. The path strings must match the prefab hierarchy, because
    /// Transform.Find returns null for a missing child and the chained .gameObject or GetComponent
    /// then throws.
    /// </summary>
    public void Initialize()
    {
        Transform interactionTransform = transform.Find("InteractionDisplay");

        acceptGA = interactionTransform.Find("Sliders/GASlider").gameObject;
        acceptGASlider = acceptGA.transform.Find("StandardSwitch").GetComponent<SwitchManager>();
        // toggleEvent is assigned, not added to, so this panel's method becomes the switch's only
        // callback.
        acceptGASlider.toggleEvent = ChangeGASliderValue;

        acceptNightFlightsSlider = interactionTransform.Find("Sliders/NightFlightsSlider/StandardSwitch").GetComponent<SwitchManager>();
        acceptNightFlightsSlider.toggleEvent = ChangeNightFlights;

        acceptMediumOnLargeFlights = interactionTransform.Find("Sliders/MediumFlightsSlider").gameObject;
        acceptMediumOnLargeFlightsSlider = acceptMediumOnLargeFlights.transform.Find("StandardSwitch").GetComponent<SwitchManager>();
        acceptMediumOnLargeFlightsSlider.toggleEvent = ChangeMediumOnLargeFlightsSliderValue;

        internationalFlight = interactionTransform.Find("Sliders/InternationalFlightsSlider").gameObject;
        internationalFlightsOnlySlider = internationalFlight.transform.Find("StandardSwitch").GetComponent<SwitchManager>();
        internationalFlightsOnlySlider.toggleEvent = ChangeInternationalFlightsSliderValue;

        airlineDropdown = interactionTransform.Find("AirlineDropdown").GetComponent<TMP_Dropdown>();

        upgradePanelTransformReference = transform.Find("UpgradePanelPlaceholder");

        Transform dataTransform = transform.Find("DataDisplay");

        header = transform.Find("HeaderText").GetComponent<TextMeshProUGUI>();

        autoRepairIcon = dataTransform.Find("AutoRepairIcon").GetComponent<Image>();
        autoRepairHover = autoRepairIcon.transform.GetComponent<HoverToolTip>();
        // Only the tooltip header is fixed here; its body depends on the stand and airport state
        // and is rebuilt in LoadPanel.
        autoRepairHover.headerToDisplay = LocalizationManager.GetLocalizedValue("StandUI.cs.key.2");

        // The slider runs from 0 to 1, the same range as stand.Condition, which
        // UpdateConditionSlider passes in directly.
        conditionSlider = new GenericConditionSlider(dataTransform.Find("DamagePercentage"), 0, 1, false);

        turnaroundDisplay = transform.Find("TurnaroundDisplay").gameObject;
        Transform turnaroundProgressListTransform = turnaroundDisplay.transform.Find("TurnaroundProgressList");
        deboardingData = new TurnaroundProgressData(turnaroundProgressListTransform.Find("DeboardingProgress"));
        serviceRoundData = new TurnaroundProgressData(turnaroundProgressListTransform.Find("ServiceRoundProgress"));
        cargoUnloadingData = new TurnaroundProgressData(turnaroundProgressListTransform.Find("CargoUnloadingProgress"));
        refuelingData = new TurnaroundProgressData(turnaroundProgressListTransform.Find("RefuelingProgress"));
        cabinCleaningData = new TurnaroundProgressData(turnaroundProgressListTransform.Find("CabinCleaningProgress"));
        cateringData = new TurnaroundProgressData(turnaroundProgressListTransform.Find("CateringProgress"));
        pushbackData = new TurnaroundProgressData(turnaroundProgressListTransform.Find("PushbackProgress"));
        cargoLoadingData = new TurnaroundProgressData(turnaroundProgressListTransform.Find("CargoLoadingProgress"));
        boardingData = new TurnaroundProgressData(turnaroundProgressListTransform.Find("BoardingProgress"));
    }
    #endregion

    #region SETUP
    /// <summary>
    /// Observer callback registered through stand.SubscribeToActivate in LoadPanel; rebuilds the
    /// panel so button colours, line colours and messages follow the new state, then recomputes
    /// runway connections.
    /// </summary>
    public void NotifyOnActivate()
    {
        ReloadObjectPanelPrefabChildren();
        Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
    }

    /// <summary>
    /// Same rebuild and runway recomputation as NotifyOnActivate, for the deactivate subscription.
    /// </summary>
    public void NotifyOnDeactivate()
    {
        ReloadObjectPanelPrefabChildren();
        Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
    }

    /// <summary>
    /// Binds the panel to a stand and builds everything it shows. stand is assigned first because
    /// every loader reads it, the airline dropdown is filled only for non-GA stands, and
    /// UpdatePanel runs last so the turnaround rows and condition slider are filled at once.
    /// </summary>
    public void LoadPanel(StandModel stand)
    {
        this.stand = stand;

        // HidePanel removes these two subscriptions again, so both calls must stay paired with it.
        stand.SubscribeToActivate(this);
        stand.SubscribeToDeactivate(this);

        LoadButtonsAndMessages();

        LoadConnectionLines();

        LoadSliders();

        // The dropdown is hidden for GA stands and filled only for the others, so a GA stand never
        // runs the airline lookups.
        Utils.AttemptEnableDisableGameObject(airlineDropdown.gameObject, !stand.AcceptGA);
        if (!stand.AcceptGA)
        {
            LoadAirlineDropdown();
        }

        header.text = LocalizationManager.GetLocalizedValue(stand.staticObjectNameKey);

        // The icon is light green when AirportController.HasCOO() is true and very dark gray
        // otherwise; the same check picks the coloured status line appended to the tooltip below.
        autoRepairIcon.color = Singleton<AirportController>.Instance.HasCOO() ? DataPlaceholderColors.Instance.lightGreen : DataPlaceholderColors.Instance.veryDarkGray;

        // RepairAt is formatted with P0, so a threshold of 0.5 reads as 50% in an en-US culture;
        // the two newlines separate it from the status line appended next.
        autoRepairHover.textToDisplay = LocalizationManager.GetLocalizedValueVariables("StandUI.cs.key.0", new string[] { stand.RepairAt.ToString("P0") }) + "\n\n";
        autoRepairHover.textToDisplay += Utils.StringCondition(Singleton<AirportController>.Instance.HasCOO(), LocalizationManager.GetLocalizedValue("StandUI.cs.key.3"), DataPlaceholderColors.Instance.green, DataPlaceholderColors.Instance.red, LocalizationManager.GetLocalizedValue("StandUI.cs.key.1"));

        StructureUpgradeUI.Instance.HidePanel();

        Utils.AttemptEnableDisableGameObject(gameObject, true);

        // The runway overlay switched on here is switched off again in HidePanel.
        Singleton<TaxiwayConnectionManager>.Instance.SetConnectedRunwayOverlay(stand, true);

        Singleton<MainInteractionPanelUI>.Instance.EnableContextPanel(Enums.ContextType.RunwayMode);

        UpdatePanel();
    }

    /// <summary>
    /// Rebuilds the status rows and the button bar from scratch: existing rows are destroyed and
    /// the default button panel is reset, so repeated calls (UpdatePanel makes one every eleventh
    /// call) do not duplicate entries. Green marks a connected link, red a missing one, and gray or
    /// orange informational states.
    /// </summary>
    public void LoadButtonsAndMessages()
    {
        ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();

        // Stands that accept helicopters get no arrival or departure runway rows.
        if (!stand.acceptHelicopter)
        {
            if (Singleton<TaxiwayConnectionManager>.Instance.IsConnectedToRunway(stand, Enums.RunwayOperationTypes.Arrival))
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.arrival-runway"), LocalizationManager.GetLocalizedValue("generic.key.connected"), DataPlaceholderColors.Instance.lightGreen);
            }
            else
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.arrival-runway"), LocalizationManager.GetLocalizedValue("generic.key.not-connected"), DataPlaceholderColors.Instance.lightRed);
            }

            if (Singleton<TaxiwayConnectionManager>.Instance.IsConnectedToRunway(stand, Enums.RunwayOperationTypes.Departure))
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.departure-runway"), LocalizationManager.GetLocalizedValue("generic.key.connected"), DataPlaceholderColors.Instance.lightGreen);
            }
            else
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.departure-runway"), LocalizationManager.GetLocalizedValue("generic.key.not-connected"), DataPlaceholderColors.Instance.lightRed);
            }
        }

        // A GA stand shows only its stand type. Boarding desk, security, baggage, remote, traffic
        // type and terminal rows are built only for commercial stands.
        if (stand.AcceptGA)
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.stand-type"), LocalizationManager.GetLocalizedValue("generic.key.toggle-genaral-aviation"), DataPlaceholderColors.Instance.veryLightGray);
        }
        else
        {
            // Security is checked only when a boarding desk is assigned; without a desk both rows
            // are red and the security row says a desk is required.
            if (stand.HasAssignedBoardingDesk)
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.boarding-desk"), LocalizationManager.GetLocalizedValue("generic.key.connected"), DataPlaceholderColors.Instance.lightGreen);

                if (stand.HasConnectedSecurityStation)
                {
                    ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.security-checkpoint"), LocalizationManager.GetLocalizedValue("generic.key.connected"), DataPlaceholderColors.Instance.lightGreen);
                }
                else
                {
                    ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.security-checkpoint"), LocalizationManager.GetLocalizedValue("generic.key.not-connected"), DataPlaceholderColors.Instance.lightRed);
                }
            }
            else
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.boarding-desk"), LocalizationManager.GetLocalizedValue("generic.key.not-connected"), DataPlaceholderColors.Instance.lightRed);
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.security-checkpoint"), LocalizationManager.GetLocalizedValue("generic.key.boarding-desk-required"), DataPlaceholderColors.Instance.lightRed);
            }

            // Baggage rows appear only once the baggage project is complete. With the system
            // switched off, a single gray row replaces the connection check, and a connected bay
            // without a claim area is shown in orange rather than red.
            if (Singleton<AirportController>.Instance.HasCompletedBaggageHandlingProject())
            {
                if (Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled)
                {
                    if (stand.HasConnectedBaggageBay)
                    {
                        ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.baggage-bay"), LocalizationManager.GetLocalizedValue("generic.key.connected"), DataPlaceholderColors.Instance.lightGreen);

                        if (!stand.ConnectedBaggageBayHasConnectedBaggageClaimArea)
                        {
                            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.baggage-claim"), LocalizationManager.GetLocalizedValue("StandUI.cs.key.13"), DataPlaceholderColors.Instance.lightOrange);
                        }
                        else
                        {
                            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.baggage-claim"), LocalizationManager.GetLocalizedValue("generic.key.connected"), DataPlaceholderColors.Instance.lightGreen);
                        }
                    }
                    else
                    {
                        ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.baggage-bay"), LocalizationManager.GetLocalizedValue("generic.key.not-connected"), DataPlaceholderColors.Instance.lightRed);
                    }
                }
                else
                {
                    ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.baggage-bay"), LocalizationManager.GetLocalizedValue("StandUI.cs.key.36"), DataPlaceholderColors.Instance.veryLightGray);
                }
            }

            // Remote stands get a service car stop row, where an empty or null reference ID counts
            // as not connected.
            if (stand.isRemote)
            {
                if (string.IsNullOrEmpty(stand.connectedServiceCarStopReferenceID))
                {
                    ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("object-name.key.service-car-stop"), LocalizationManager.GetLocalizedValue("generic.key.not-connected"), DataPlaceholderColors.Instance.lightRed);
                }
                else
                {
                    ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("object-name.key.service-car-stop"), LocalizationManager.GetLocalizedValue("generic.key.connected"), DataPlaceholderColors.Instance.lightGreen);
                }

                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.stand-type"), LocalizationManager.GetLocalizedValue("StandUI.cs.key.39") + " (" + LocalizationManager.GetLocalizedValue("generic.key.commercial").ToLower() + ")", DataPlaceholderColors.Instance.veryLightGray);

                // The shuttle-bus row appears only when an arrival-only stop is set, and it is
                // informational (gray).
                if (!string.IsNullOrEmpty(stand.connectedArrivalOnlyAirsideShuttleBusStopReferenceID))
                {
                    ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("object-name.key.airside-shuttle-bus-stop"), LocalizationManager.GetLocalizedValue("StandUI.cs.key.5"), DataPlaceholderColors.Instance.veryLightGray);
                }
            }
            else
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.stand-type"), LocalizationManager.GetLocalizedValue("StandUI.cs.key.48") + " (" + LocalizationManager.GetLocalizedValue("generic.key.commercial").ToLower() + ")", DataPlaceholderColors.Instance.veryLightGray);
            }

            // The domestic or international label is shown only after the large-aircraft project
            // is complete.
            if (Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.LargeAircraft))
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.air-traffic-type"), LocalizationManager.GetLocalizedValue(stand.onlyAcceptInternational ? "generic.key.international-flights" : "generic.key.domestic-flights"), DataPlaceholderColors.Instance.veryLightGray);
            }

            // With zero terminal areas no terminal row is shown at all.
            if (AreaManager<TerminalArea>.AreaCount > 0)
            {
                if (stand.IsMissingAttachedTerminal)
                {
                    bool isMessageColorRed = !stand.AcceptGA;
                    ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("buildbuttons-panel.key.terminal-header"), LocalizationManager.GetLocalizedValue("StandUI.cs.key.11"), isMessageColorRed ? DataPlaceholderColors.Instance.lightRed : DataPlaceholderColors.Instance.veryLightGray);
                }
                else
                {
                    // The stand's terminal number is appended to the localized prefix text.
                    ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("buildbuttons-panel.key.terminal-header"), LocalizationManager.GetLocalizedValue("StandUI.cs.key.12") + stand.StandTerminalNumber, DataPlaceholderColors.Instance.lightGreen);
                }
            }
        }

        // Reset before spawning so buttons from the previous build are removed.
        ObjectPanelUI.Instance.defaultButtonsPanel.Reset();

        // Removal buttons appear only for links that exist, judged by a non-empty reference ID.
        if (!string.IsNullOrEmpty(stand.connectedCargoBayReferenceID))
        {
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(DataPlaceholderColors.Instance.lightBlue, DataPlaceholderUI.Instance.UIClearBaggageBay, "StandUI.cs.key.62", "StandUI.cs.key.63", RemoveCargoBayConnection, "", "");
        }

        if (!string.IsNullOrEmpty(stand.connectedArrivalOnlyAirsideShuttleBusStopReferenceID))
        {
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(DataPlaceholderColors.Instance.lightBlue, DataPlaceholderUI.Instance.UIClearAirsideShuttleBusStop, "BoardingDeskUI.cs.key.37", RemoveArrivalOnlyAirsideShuttleBusConnection, "", "");
        }

        if (!string.IsNullOrEmpty(stand.connectedServiceCarStopReferenceID))
        {
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(DataPlaceholderColors.Instance.lightBlue, DataPlaceholderUI.Instance.UIClearServiceCarStop, "StandUI.cs.key.64", RemoveServiceCarStopConnection, "", "");
        }

        // Connect buttons are for commercial stands; the label key switches depending on whether a
        // bay is already connected.
        if (!stand.AcceptGA)
        {
            if (Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.BaggageHandling))
            {
                ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(DataPlaceholderColors.Instance.orange, DataPlaceholderUI.Instance.UIBag, string.IsNullOrEmpty(stand.connectedCargoBayReferenceID) ? "StandUI.cs.key.67" : "StandUI.cs.key.66", ConnectToBaggageBay, "", "");
            }

            if (Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.RemoteStand) && stand.isRemote)
            {
                // The arrival-only shuttle-bus button is offered only when this remote stand's
                // first boarding desk already has an airside shuttle bus stop; the
                // null-conditional treats a null desk entry as having none.
                if (stand.BoardingDesks.Count > 0)
                {
                    if (!string.IsNullOrEmpty(stand.BoardingDesks[0]?.assignedAirsideShuttleBusStopReferenceID))
                    {
                        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(DataPlaceholderColors.Instance.airportCEOYellow, DataPlaceholderUI.Instance.UIAirsideShuttleBusStop, string.IsNullOrEmpty(stand.connectedArrivalOnlyAirsideShuttleBusStopReferenceID) ? LocalizationManager.GetLocalizedValue("StandUI.cs.key.6") : LocalizationManager.GetLocalizedValue("StandUI.cs.key.7"), LocalizationManager.GetLocalizedValue("StandUI.cs.key.8"), ConnectToArrivalOnlyAirsideShuttleBusStop, "", "");
                    }
                }

                ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(DataPlaceholderColors.Instance.airportCEOYellow, DataPlaceholderUI.Instance.UIServiceCarStop, string.IsNullOrEmpty(stand.connectedServiceCarStopReferenceID) ? "StandUI.cs.key.69" : "StandUI.cs.key.68", ConnectToServiceCarStop, "", "");
            }
        }

        // Dismiss is offered only while an aircraft is being handled; DismissAircraft itself also
        // requires a handled flight with an assigned aircraft.
        if (stand.IsHandlingAircraft)
        {
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(DataPlaceholderColors.Instance.lightGreen, DataPlaceholderUI.Instance.UIDismissAircraft, "StandUI.cs.key.70", "StandUI.cs.key.71", DismissAircraft, "", "");
        }

        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(DataPlaceholderColors.Instance.darkGray, DataPlaceholderUI.Instance.UIDemolition, "StandUI.cs.key.73", ShowDemolishUI, "", "");

        // With a positive cost the button shows the price formatted by Utils.GetCurrencyFormat
        // with C0 and one label key; at 0 it shows another key and an empty price. After
        // repairing, the delegate refreshes the slider and rebuilds the buttons so the new cost
        // appears at once.
        float cost = stand.RepairCost;
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(DataPlaceholderColors.Instance.lightBlue, DataPlaceholderUI.Instance.serviceTechnicanIcon, "StandUI.cs.key.74", cost > 0 ? "RunwayUI.cs.key.23" : "StandUI.cs.key.76", delegate () { RepairStand(); UpdateConditionSlider(); LoadButtonsAndMessages(); }, "", cost > 0 ? Utils.GetCurrencyFormat(cost, "C0").ToString() : "");

        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(DataPlaceholderColors.Instance.airportCEOYellow, DataPlaceholderUI.Instance.UIArrow, "StandUI.cs.key.77", PerformDisplayUpgrades, "", "");

        // Colour and label follow the bound stand's activation state, which ToggleStandActivation
        // flips.
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(stand.isActivated ? DataPlaceholderColors.Instance.lightGreen : DataPlaceholderColors.Instance.lightRed, DataPlaceholderUI.Instance.UIToggle, stand.isActivated ? "StandUI.cs.key.78" : "StandUI.cs.key.79", ToggleStandActivation, "", "");
    }

    /// <summary>
    /// Clears all lines before drawing so no lines from a previously shown stand remain.
    /// </summary>
    private void LoadConnectionLines()
    {
        ConnectionLineController.Instance.DestroyAllConnectionLines();

        LoadSingleConnectionLines(stand);
    }

    /// <summary>
    /// Draws the lines for one stand; SetMultipleSelectionUI calls it for each selected stand after
    /// a single clear. A line is red whenever either end is deactivated, otherwise each link type
    /// has its own colour, and reference IDs that resolve to no object draw nothing.
    /// </summary>
    public void LoadSingleConnectionLines(StandModel stand)
    {
        // Bay, shuttle-bus and service-car lines are drawn only for commercial stands.
        if (!stand.AcceptGA)
        {
            Color lineColor;

            // Adding Bagge bay connection line
            PlaceableObject baggageBay = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(stand.connectedCargoBayReferenceID);
            if (baggageBay != null)
            {
                // Deactivation takes precedence. An inactive end gives red even when the baggage
                // system is off, and the line is gray only when both ends are active and the
                // system is disabled.
                if (!stand.isActivated || !baggageBay.isActivated)
                {
                    lineColor = DataPlaceholderColors.Instance.red;
                }
                else if (!Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled)
                {
                    lineColor = DataPlaceholderColors.Instance.lightGray;
                }
                else
                {
                    lineColor = DataPlaceholderColors.Instance.orange;
                }

                ConnectionLineController.Instance.SpawnStaticConnectionLine(stand.transform.position, baggageBay.transform.position, lineColor, 0.5f, false);
            }

            PlaceableObject busShuttleBusStop = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(stand.connectedArrivalOnlyAirsideShuttleBusStopReferenceID);
            if (busShuttleBusStop != null)
            {
                if (!stand.isActivated || !busShuttleBusStop.isActivated)
                {
                    lineColor = DataPlaceholderColors.Instance.red;
                }
                else
                {
                    lineColor = DataPlaceholderColors.Instance.lightGreen;
                }

                ConnectionLineController.Instance.SpawnStaticConnectionLine(stand.transform.position, busShuttleBusStop.transform.position, lineColor, 0.5f, false);
            }

            PlaceableObject serviceCarStop = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(stand.connectedServiceCarStopReferenceID);
            if (serviceCarStop != null)
            {
                if (!stand.isActivated || !serviceCarStop.isActivated)
                {
                    lineColor = DataPlaceholderColors.Instance.red;
                }
                else
                {
                    lineColor = DataPlaceholderColors.Instance.airportCEOYellow;
                }

                ConnectionLineController.Instance.SpawnStaticConnectionLine(stand.transform.position, serviceCarStop.transform.position, lineColor, 0.5f, false);
            }
        }

        // Adding connection line for boarding desk(s)
        List<string> boardingDeskIDs = stand.boardingDeskReferenceIDs;
        // Desk lines also need a commercial stand; for a GA stand the loop runs but draws nothing.
        for (int i = 0; i < boardingDeskIDs.Count; i++)
        {
            PlaceableObject boardingDesk = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(boardingDeskIDs[i]);

            if (!stand.AcceptGA && boardingDesk != null)
            {
                bool drawStandConnection = true;
                Color lineColor;

                if (!stand.isActivated || !boardingDesk.isActivated)
                {
                    lineColor = DataPlaceholderColors.Instance.red;
                }
                else
                {
                    lineColor = DataPlaceholderColors.Instance.green;
                }

                // If the desk's airside shuttle bus stop resolves to an object and its ID is
                // non-empty, the link is drawn through that stop: two lines, stop to stand and
                // stop to desk, replace the direct desk-to-stand line, both in the desk's colour.
                PlaceableObject busShuttleBusStop = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>((boardingDesk as BoardingDeskController).assignedAirsideShuttleBusStopReferenceID);
                if (busShuttleBusStop != null)
                {
                    if ((boardingDesk as BoardingDeskController).assignedAirsideShuttleBusStopReferenceID != null && !(boardingDesk as BoardingDeskController).assignedAirsideShuttleBusStopReferenceID.Equals(""))
                    {
                        // The boarding desk is not supposed to be connected to the stand, since it already is connected to a bus
                        drawStandConnection = false;
                    }
                }

                if (drawStandConnection)
                {
                    ConnectionLineController.Instance.SpawnStaticConnectionLine(boardingDesk.transform.position, stand.transform.position, lineColor, 0.5f, false);
                }
                else
                {
                    ConnectionLineController.Instance.SpawnStaticConnectionLine(busShuttleBusStop.transform.position, stand.transform.position, lineColor, 0.5f, false);
                    ConnectionLineController.Instance.SpawnStaticConnectionLine(busShuttleBusStop.transform.position, boardingDesk.transform.position, lineColor, 0.5f, false);
                }
            }
        }

        // Adding connection line for security station(s)
        List<SecurityStationController> securityStations = stand.SecurityStations;
        for (int i = 0; i < securityStations.Count; i++)
        {
            SecurityStationController securityStation = securityStations[i];

            if (!stand.AcceptGA && securityStation != null)
            {
                Color lineColor;

                if (!stand.isActivated || !securityStation.isActivated)
                {
                    lineColor = DataPlaceholderColors.Instance.red;
                }
                else
                {
                    lineColor = DataPlaceholderColors.Instance.darkBlue;
                }

                // Security stations are placed by their Position property rather than a transform
                // position.
                ConnectionLineController.Instance.SpawnStaticConnectionLine(stand.transform.position, securityStation.Position, lineColor, 0.5f, false);
            }
        }

        // DEBUG
        if (AirTrafficController.debugPreferredEntry)
        {
            Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificStructureType(Enums.StructureType.Runway);
            // For each runway connected for either operation type, two lines are drawn. A magenta
            // one goes to the nearest departure entry/exit from the stand toward the runway's
            // takeoff position for this stand size, and a blue one goes to the nearest arrival
            // entry/exit from the runway toward the stand.
            List<byte[]> connectedRunways = Singleton<TaxiwayConnectionManager>.Instance.GetConnectedRunways(stand, Enums.RunwayOperationTypes.Both);
            for (int i = 0; i < connectedRunways.Count; i++)
            {
                RunwayModel runway;
                // IDs that no longer resolve to a runway are skipped.
                if (Singleton<BuildingController>.Instance.TryGetObjectByReferenceID(connectedRunways[i], out runway))
                {
                    ConnectionLineController.Instance.SpawnStaticConnectionLine(stand.transform.position, Singleton<AirTrafficController>.Instance.GetNearestRunwayEntryExit(Enums.RunwayOperationTypes.Departure, stand.transform.position, runway.GetTakeoffPositon(stand.objectSize), Enums.Direction.N, runway).worldPosition, DataPlaceholderColors.Instance.magenta, 0.5f, false);
                    ConnectionLineController.Instance.SpawnStaticConnectionLine(stand.transform.position, Singleton<AirTrafficController>.Instance.GetNearestRunwayEntryExit(Enums.RunwayOperationTypes.Arrival, runway.Transform.position, stand.transform.position, runway.direction, runway).worldPosition, Color.blue, 0.5f, false);
                }
            }
        }
    }

    /// <summary>
    /// Shows each switch row only where it applies and pushes model values in. GA is offered only
    /// on small stands, medium-on-large only on large stands, and international only with the
    /// RealisticInternationalStands setting, while night flights stays visible but is interactable
    /// only after its project completes. isLoading brackets the writes so any callback reached
    /// meanwhile skips its dialogs and messages.
    /// </summary>
    private void LoadSliders()
    {
        isLoading = true;

        Utils.AttemptEnableDisableGameObject(acceptGA, stand.objectSize == Enums.ThreeStepScale.Small);
        // Inverted mapping: AcceptGA true puts the switch off.
        acceptGASlider.ToggleNoInvoke = !stand.AcceptGA;

        acceptNightFlightsSlider.Interactable = Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.NightFlights);
        acceptNightFlightsSlider.Toggle = stand.acceptNightFlights;

        Utils.AttemptEnableDisableGameObject(acceptMediumOnLargeFlights, stand.objectSize == Enums.ThreeStepScale.Large);
        acceptMediumOnLargeFlightsSlider.Toggle = stand.acceptMediumOnLarge;

        Utils.AttemptEnableDisableGameObject(internationalFlight, GameSettingManager.RealisticInternationalStands);
        internationalFlightsOnlySlider.Toggle = stand.onlyAcceptInternational;

        isLoading = false;
    }

    /// <summary>
    /// Rebuilds the airline options and reselects the stand's current airline. Options are added
    /// with reference IDs as their text, then each one is looked up and rewritten to the business
    /// name and logo; SetAirlineStand later maps the name back to an ID. Listeners are removed
    /// first and added only at the end, so restoring the selection fires nothing.
    /// </summary>
    private void LoadAirlineDropdown()
    {
        // Setup the dropdown with airlines
        airlineDropdown.ClearOptions();
        airlineDropdown.onValueChanged.RemoveAllListeners();

        // Get all airline references
        List<string> dropDownOptions = new List<string>() { LocalizationManager.GetLocalizedValue("StandUI.cs.key.4") }; // The None Option
        // Reference IDs go in as temporary option text; the loop below depends on that text to
        // look each airline up before replacing it.
        List<AirlineModel> activeAirlines = SingletonNonDestroy<BusinessController>.Instance.GetArrayOfActiveBusinessesByType<AirlineModel>();
        for (int i = 0; i < activeAirlines.Count; i++)
        {
            dropDownOptions.Add(activeAirlines[i].referenceID);
        }

        airlineDropdown.AddOptions(dropDownOptions);

        // Update the local vars
        bool existsInDropdown = false;
        // Index 0 is the None entry and is skipped. Example: with airlines A and B and
        // acceptOnlyAirline equal to B's ID, index 2 is selected; if neither matches, the
        // last-index check resets the value to 0 and the caption to the None text. With no active
        // airlines the loop never runs and only None exists.
        for (int i = 1; i < airlineDropdown.options.Count; i++) // Skipping the None option
        {
            int j = i;
            TMP_Dropdown.OptionData option = airlineDropdown.options[j];

            // Setup options
            AirlineModel airline = SingletonNonDestroy<BusinessController>.Instance.GetBusinessModelByReferenceID<AirlineModel>(option.text);
            option.text = airline.businessName;
            option.image = airline.BusinessLogo;

            // If this stand accept this airline
            if (!string.IsNullOrEmpty(stand.acceptOnlyAirline) && stand.acceptOnlyAirline.Equals(airline.referenceID))
            {
                airlineDropdown.value = j;
                airlineDropdown.captionText.text = option.text;
                airlineDropdown.captionImage.sprite = option.image;
                airlineDropdown.itemImage.preserveAspect = true;
                airlineDropdown.captionImage.preserveAspect = true;
                existsInDropdown = true;
            }

            // Revert to None if not the option exists
            if (j == airlineDropdown.options.Count - 1 && !existsInDropdown)
            {
                airlineDropdown.value = 0;
                airlineDropdown.captionText.text = dropDownOptions[0];
            }
        }

        // Added only after the value is set from the stand, so loading the dropdown does not
        // fire SetAirlineStand and rewrite the selected stands' airline.
        airlineDropdown.onValueChanged.AddListener(delegate { SetAirlineStand(airlineDropdown.value); });
    }
    #endregion

    #region UPDATING
    /// <summary>
    /// Per-call refresh. For a single selection it sizes the panel, shows or hides the turnaround
    /// list, refreshes the condition slider, turnaround rows and switch values; with several stands
    /// selected, only the periodic rebuild runs. Returns at once when no stand is bound.
    /// </summary>
    public void UpdatePanel()
    {
        if (stand == null)
        {
            return;
        }

        StandModel[] stands;
        if (!Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            // The panel width is set to 400 while a turnaround is in progress and to 0 when none
            // is.
            if (stand.TurnaroundInProgress)
            {
                ObjectPanelUI.Instance.Width = 400;
                Utils.AttemptEnableDisableGameObject(turnaroundDisplay, true);
            }
            else
            {
                ObjectPanelUI.Instance.Width = 0;
                Utils.AttemptEnableDisableGameObject(turnaroundDisplay, false);
            }

            UpdateConditionSlider();

            FlightModel flight = stand.CurrentFlight;
            if (flight != null)
            {
                if (flight.Aircraft != null)
                {
                    // Rows are rewritten only when a flight with an aircraft is being handled or
                    // has its aircraft assigned; otherwise they keep their previous values.
                    if (stand.IsHandlingFlight || flight.AircraftIsAssigned)
                    {
                        // Each SetValues call gets completed, in-progress and requested flags, a
                        // value text and a label; ServiceCondition and RequestedFuelPercentage use
                        // P0, so 0.75 shows as 75%.
                        serviceRoundData.SetValues(stand.CurrentFlight.rampAgentServiceCompleted, flight.rampAgentServiceInProgress, flight.rampAgentServiceRequested, flight.Aircraft.am.ServiceCondition.ToString("P0"), LocalizationManager.GetLocalizedValue("StandUI.cs.key.85"));
                        refuelingData.SetValues(flight.refuelingCompleted, flight.refuelingInProgress, flight.refuelingRequested, flight.RequestedFuelPercentage.ToString("P0"), LocalizationManager.GetLocalizedValue("StandUI.cs.key.87"));
                        pushbackData.SetValues(flight.pushbackCompleted, flight.pushbackInProgress, flight.pushbackRequested, "", LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.49"));

                        // Passenger counts read done/total, so 40 of 120 deboarded shows 40/120.
                        if (flight is CommercialFlightModel commercialFlightModel)
                        {
                            deboardingData.SetValues(flight.deboardingCompleted, flight.deboardingInProgress, flight.deboardingRequested, commercialFlightModel.nbrOfDeboardedArrivingPassengers + "/" + commercialFlightModel.currentTotalNbrOfArrivingPassengers, LocalizationManager.GetLocalizedValue("StandUI.cs.key.96"));
                            // On a remote stand, boarding also counts as in progress while remote
                            // boarding runs.
                            boardingData.SetValues(flight.boardingCompleted, stand.isRemote ? commercialFlightModel.IsBoarding || commercialFlightModel.remoteBoardingInProgress : commercialFlightModel.IsBoarding, flight.boardingRequested, commercialFlightModel.NbrOfBoardedDepartingPassengers + "/" + commercialFlightModel.currentTotalNbrOfDepartingPassengers, LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.47"));
                            cabinCleaningData.SetValues(flight.cabinCleaningServiceCompleted, flight.cabinCleaningServiceInProgress, flight.cabinCleaningServiceRequested, flight.TrashBagRemovalPercentage.ToString("P0"), LocalizationManager.GetLocalizedValue("StandUI.cs.key.91"));
                            // Meals stored pass through Utils.ClampMax with the departing
                            // passenger count as the limit, and are then shown against that count.
                            cateringData.SetValues(flight.cateringServiceCompleted, flight.cateringServiceInProgress, flight.cateringServiceRequested, Utils.ClampMax(flight.Aircraft.am.CurrentCateringMealsStored, commercialFlightModel.currentTotalNbrOfDepartingPassengers) + "/" + commercialFlightModel.currentTotalNbrOfDepartingPassengers, LocalizationManager.GetLocalizedValue("StandUI.cs.key.93"));
                            // Large aircraft that use ULDs show loaded/expected ULD counts with
                            // the ULD label; every other aircraft shows the raw cargo amount with
                            // the plain cargo label. The unloading row below follows the same
                            // rule.
                            cargoLoadingData.SetValues(flight.cargoLoadingCompleted, flight.cargoLoadingInitiated, flight.cargoLoadingRequested, flight.Aircraft.am.weightClass == Enums.ThreeStepScale.Large && !flight.Aircraft.doNotUseULD ? Utils.ClampMax(commercialFlightModel.currentULDLoaded, commercialFlightModel.expectedULDsToLoad) + "/" + commercialFlightModel.expectedULDsToLoad : flight.Aircraft.am.LoadedCargo.ToString(), flight.Aircraft.am.weightClass == Enums.ThreeStepScale.Large && !flight.Aircraft.doNotUseULD ? LocalizationManager.GetLocalizedValue("StandUI.cs.key.989") : LocalizationManager.GetLocalizedValue("StandUI.cs.key.98"));
                            cargoUnloadingData.SetValues(flight.cargoUnloadingCompleted, flight.cargoUnloadingInitiated, flight.cargoUnloadingRequested, flight.Aircraft.am.weightClass == Enums.ThreeStepScale.Large && !flight.Aircraft.doNotUseULD ? Utils.ClampMax(commercialFlightModel.currentULDUnloaded, commercialFlightModel.expectedULDsToUnload) + "/" + commercialFlightModel.expectedULDsToUnload : flight.Aircraft.am.UnloadedCargo.ToString(), flight.Aircraft.am.weightClass == Enums.ThreeStepScale.Large && !flight.Aircraft.doNotUseULD ? LocalizationManager.GetLocalizedValue("StandUI.cs.key.999") : LocalizationManager.GetLocalizedValue("StandUI.cs.key.99"));
                        }
                        else
                        { // Non-commercial flights have no passenger, catering, cleaning or cargo data
                            deboardingData.SetValuesAsNotRequested(LocalizationManager.GetLocalizedValue("StandUI.cs.key.96"));
                            boardingData.SetValuesAsNotRequested(LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.47"));
                            cateringData.SetValuesAsNotRequested(LocalizationManager.GetLocalizedValue("StandUI.cs.key.93"));
                            cabinCleaningData.SetValuesAsNotRequested(LocalizationManager.GetLocalizedValue("StandUI.cs.key.91"));
                            cargoLoadingData.SetValuesAsNotRequested(LocalizationManager.GetLocalizedValue("StandUI.cs.key.98"));
                            cargoUnloadingData.SetValuesAsNotRequested(LocalizationManager.GetLocalizedValue("StandUI.cs.key.99"));
                        }
                    }
                }
            }

            // Keeps the switches matched to model changes made elsewhere, without firing their
            // callbacks.
            SetSliderValues();
        }

        // Pre-increment: calls 1 to 10 only count, and the 11th rebuilds messages and buttons and
        // resets, so link changes made elsewhere appear while the panel stays open.
        if (++counter > 10)
        {
            LoadButtonsAndMessages();
            counter = 0;
        }
    }

    /// <summary>
    /// Slider position and label both come from the 0 to 1 Condition value, so 0.92 shows as 92%.
    /// </summary>
    private void UpdateConditionSlider()
    {
        conditionSlider.SetSlider(stand.Condition, stand.Condition.ToString("P0"));
    }
    #endregion

    #region HIDING
    /// <summary>
    /// Undoes what LoadPanel set up: the two stand subscriptions, the connection lines, the runway
    /// overlay and the context panel. The stand field stays assigned.
    /// </summary>
    public void HidePanel()
    {
        stand.UnsubscribeFromActivate(this);
        stand.UnsubscribeFromDeactivate(this);

        Singleton<ConnectionLineController>.Instance.ResetConnectionLine();

        Singleton<TaxiwayConnectionManager>.Instance.SetConnectedRunwayOverlay(stand, false);

        Singleton<MainInteractionPanelUI>.Instance.DisableContextPanel();
    }
    #endregion

    #region OTHER FUNCTIONS
    public void ConnectMultiple() // This function is called when the multiple selection mode tries to connect any of its stands
    {
        // Re-load the panel
        ReloadObjectPanelPrefabChildren();
    }

    /// <summary>
    /// Shared rebuild used after any change: messages and buttons, lines, switch values, switch
    /// visibility, then the group overrides. SetMultipleSelectionUI runs last so that, with several
    /// stands selected, its clearing and per-stand line drawing replaces the single-stand result.
    /// </summary>
    public void ReloadObjectPanelPrefabChildren()
    {
        LoadButtonsAndMessages();

        LoadConnectionLines();

        SetSliderValues();
        LoadSliders();

        SetMultipleSelectionUI();
    }

    /// <summary>
    /// The new state is the inverse of the bound stand's state and is applied to every selected
    /// stand. A mixed selection therefore converges: bound stand active and two others inactive
    /// leaves all three deactivated.
    /// </summary>
    private void ToggleStandActivation()
    {
        bool active = !stand.isActivated;

        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            stand.ToggleMultipleActivation(active, stands);
            SetMultipleSelectionUI();
        }
        else
        {
            stand.ToggleActivation(active, false);
        }
    }

    /// <summary>
    /// Uses ToggleNoInvoke on all four switches so refreshing values never triggers their change
    /// callbacks.
    /// </summary>
    public void SetSliderValues()
    {
        acceptGASlider.ToggleNoInvoke = !stand.AcceptGA;

        acceptNightFlightsSlider.ToggleNoInvoke = stand.acceptNightFlights;

        acceptMediumOnLargeFlightsSlider.ToggleNoInvoke = stand.acceptMediumOnLarge;

        internationalFlightsOnlySlider.ToggleNoInvoke = stand.onlyAcceptInternational;
    }

    /// <summary>
    /// Fills the upgrade panel with every selected stand, or just the bound one, then toggles the
    /// panel at the placeholder.
    /// </summary>
    private void PerformDisplayUpgrades()
    {
        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            StructureUpgradeUI.Instance.SetUpgradePanel(stands);
        }
        else
        {
            StructureUpgradeUI.Instance.SetUpgradePanel(new StandModel[] { stand });
        }

        StructureUpgradeUI.Instance.TogglePanel(upgradePanelTransformReference);
    }

    /// <summary>
    /// Repairs each selected stand, or only the bound one; the button's delegate refreshes the UI
    /// afterwards.
    /// </summary>
    private void RepairStand()
    {
        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            for (int i = 0; i < stands.Length; i++)
            {
                stands[i].RepairStand();
            }
        }
        else
        {
            stand.RepairStand();
        }
    }

    /// <summary>
    /// Checks run in order. A stand handling a flight or aircraft is refused first, then an
    /// activated stand; only a deactivated stand with no flight or aircraft gets the confirmation
    /// question, whose answer arrives in DemolishStand.
    /// </summary>
    private void ShowDemolishUI()
    {
        if (stand.IsHandlingFlight || stand.IsHandlingAircraft)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandUI.cs.key.114"), false, TextAlignmentOptions.Center);
        }
        else if (stand.isActivated)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandUI.cs.key.115"), false, TextAlignmentOptions.Center);
        }
        else
        {
            DialogPanel.Instance.ShowQuestionPanel(DemolishStand, LocalizationManager.GetLocalizedValue("StandUI.cs.key.116"), true);
        }
    }

    /// <summary>
    /// Does nothing when the answer is false; otherwise it demolishes every selected stand, or only
    /// the bound one, through DemolitionController and hides the object panel.
    /// </summary>
    private void DemolishStand(bool value)
    {
        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            if (value)
            {
                for (int i = 0; i < stands.Length; i++)
                {
                    Singleton<DemolitionController>.Instance.DemolishSinglePlaceableObject(stands[i]);
                    ObjectPanelUI.Instance.HidePanel();
                }
            }
        }
        else
        {
            if (value)
            {
                Singleton<DemolitionController>.Instance.DemolishSinglePlaceableObject(stand);
                ObjectPanelUI.Instance.HidePanel();
            }
        }
    }

    /// <summary>
    /// value is the switch state, so on means commercial and each stand's AcceptGA becomes !value.
    /// Stands whose CanUpdateGAStatus is false keep their status, and outside loading each one
    /// raises the message dialog. Afterwards the panel, airline dropdown and dropdown visibility
    /// are rebuilt from the bound stand.
    /// </summary>
    private void ChangeGASliderValue(bool value)
    {
        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            for (int i = 0; i < stands.Length; i++)
            {
                if (stands[i].CanUpdateGAStatus)
                {
                    stands[i].AcceptGA = !value;
                }
                else if (!isLoading)
                {
                    DialogPanel.Instance.ShowMessagePanel("Cannot update stand status while assigned aircraft exists in world", false, TextAlignmentOptions.Center);
                }
            }
        }
        else
        {
            if (stand.CanUpdateGAStatus)
            {
                stand.AcceptGA = !value;
            }
            else if (!isLoading)
            {
                DialogPanel.Instance.ShowMessagePanel("Cannot update stand status while assigned aircraft exists in world", false, TextAlignmentOptions.Center);
            }
        }

        // The centre message names the mode just chosen; it is skipped during loading so opening
        // the panel stays silent.
        if (!isLoading) { GameMessagePanelUI.Instance.ShowTextMiddle(!value ? LocalizationManager.GetLocalizedValue("generic.key.toggle-genaral-aviation") : LocalizationManager.GetLocalizedValue("generic.key.toggle-commercial-flights"), Color.white); }

        ReloadObjectPanelPrefabChildren();
        LoadAirlineDropdown();
        Utils.AttemptEnableDisableGameObject(airlineDropdown.gameObject, !stand.AcceptGA);
    }

    /// <summary>
    /// Writes the flag to every selected stand or the bound one, then recomputes runway connections
    /// before the rebuild so the runway rows come from the updated connections.
    /// </summary>
    private void ChangeNightFlights(bool value)
    {
        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            for (int i = 0; i < stands.Length; i++)
            {
                stands[i].acceptNightFlights = value;
            }
        }
        else
        {
            stand.acceptNightFlights = value;
        }

        Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();

        ReloadObjectPanelPrefabChildren();
    }

    /// <summary>
    /// Writes the flag to every selected stand or the bound one, then rebuilds the panel.
    /// </summary>
    private void ChangeMediumOnLargeFlightsSliderValue(bool value)
    {
        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            for (int i = 0; i < stands.Length; i++)
            {
                stands[i].acceptMediumOnLarge = value;
            }
        }
        else
        {
            stand.acceptMediumOnLarge = value;
        }

        ReloadObjectPanelPrefabChildren();
    }

    /// <summary>
    /// Goes through ToggleAirTrafficType rather than setting onlyAcceptInternational directly, with
    /// false as its second argument in both the single and multi-selection paths.
    /// </summary>
    private void ChangeInternationalFlightsSliderValue(bool value)
    {
        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            for (int i = 0; i < stands.Length; i++)
            {
                stands[i].ToggleAirTrafficType(value, false);
            }
        }
        else
        {
            stand.ToggleAirTrafficType(value, false);
        }

        ReloadObjectPanelPrefabChildren();
    }

    /// <summary>
    /// Index 0 clears the restriction to an empty string; any other index maps the displayed
    /// business name back to a reference ID, and if that lookup fails the stand keeps its previous
    /// airline.
    /// </summary>
    private void SetAirlineStand(int dropdownValue)
    {
        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            for (int i = 0; i < stands.Length; i++)
            {
                StandModel eachStand = stands[i];
                if (dropdownValue == 0)
                {
                    eachStand.acceptOnlyAirline = "";
                }
                else
                {
                    string airlineBusinessReferenceID;
                    if (SingletonNonDestroy<BusinessController>.Instance.TryGetBusinessReferenceFromName<AirlineModel>(airlineDropdown.options[dropdownValue].text, out airlineBusinessReferenceID))
                    {
                        // For each stand in a group selection, logotype items inside the stand's
                        // rotated border on its floor are collected and passed to RebrandStand; a
                        // null list skips rebranding, but the airline is still set.
                        Vector2 globalStartPos = eachStand.boundary.border.startPos.position;
                        Vector2 globalEndPos = eachStand.boundary.border.endPos.position;
                        Vector2 placeableSize = eachStand.objectGridSize;

                        Vector2 rotatedStartPos;
                        Vector2 rotatedEndPos;
                        Utils.GetRotatedBorderPositions(globalStartPos, globalEndPos, placeableSize, eachStand.Rotation.eulerAngles.z, out rotatedStartPos, out rotatedEndPos);
                        List<PlaceableLogotype> logotypes = ItemsManager.GetListOfItemsInsidePosition<PlaceableLogotype>(Enums.ItemType.SmallLogotype, false, rotatedStartPos, rotatedEndPos, eachStand.Floor);

                        eachStand.acceptOnlyAirline = airlineBusinessReferenceID;

                        if (logotypes != null)
                        {
                            eachStand.RebrandStand(logotypes);
                        }
                    }
                }
            }
        }
        else
        {// Single stand
            if (dropdownValue == 0)
            {
                stand.acceptOnlyAirline = "";
            }
            else
            {
                string airlineBusinessReferenceID;
                if (SingletonNonDestroy<BusinessController>.Instance.TryGetBusinessReferenceFromName<AirlineModel>(airlineDropdown.options[dropdownValue].text, out airlineBusinessReferenceID))
                {
                    stand.acceptOnlyAirline = airlineBusinessReferenceID;
                    // The single-stand path uses the parameterless RebrandStand overload instead
                    // of collecting logotypes here.
                    stand.RebrandStand();
                }
            }
        }
    }

    /// <summary>
    /// False when no stand is bound or BuildingController no longer finds its reference ID.
    /// </summary>
    public bool ObjectExistsInWorld()
    {
        return stand != null && Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(stand.ReferenceID);
    }

    /// <summary>
    /// A flight is dismissed only when the stand is handling one and its aircraft is assigned;
    /// other selected stands are skipped without a message.
    /// </summary>
    public void DismissAircraft()
    {
        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            for (int i = 0; i < stands.Length; i++)
            {
                if (stands[i].IsHandlingFlight)
                {
                    if (stands[i].IsHandlingFlight && stands[i].CurrentFlight.AircraftIsAssigned)
                    {
                        stands[i].CurrentFlight.DismissFlight();
                    }
                }
            }
        }
        else
        {
            if (stand.IsHandlingFlight)
            {
                if (stand.IsHandlingFlight && stand.CurrentFlight.AircraftIsAssigned)
                {
                    stand.CurrentFlight.DismissFlight();
                }
            }
        }
    }

    #region CONNECTIONS
    #region BAYS
    /// <summary>
    /// Single stand: refused with a dialog while handling a flight, otherwise ObjectPanelUI starts
    /// connecting from the stand's position with ReloadObjectPanelPrefabChildren as the callback. A
    /// group selection goes to ConnectMultipleToBaggageBay.
    /// </summary>
    public void ConnectToBaggageBay()
    {
        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            ConnectMultipleToBaggageBay(stands);
        }
        else
        {
            if (stand.IsHandlingFlight)
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandUI.cs.key.118"), false, TextAlignmentOptions.Center);
            }
            else
            {
                ObjectPanelUI.Instance.ConnectToConnectableObject(Enums.ConnectableObjectType.BaggageBay, stand.transform.position, stand, ReloadObjectPanelPrefabChildren);
            }
        }
    }

    /// <summary>
    /// Stands handling a flight are skipped without a message. displayNbr counts only the stands
    /// passed on, so numbering stays consecutive: for stands A, B (busy) and C, A gets 0 and C gets
    /// 1.
    /// </summary>
    public void ConnectMultipleToBaggageBay(StandModel[] stands)
    {
        int displayNbr = 0;
        for (int i = 0; i < stands.Length; i++)
        {
            if (!stands[i].IsHandlingFlight)
            {
                ObjectPanelUI.Instance.ConnectMultipleToConnectableObject(Enums.ConnectableObjectType.BaggageBay, stands[i].transform.position, stands[i], ConnectMultiple, displayNbr);
                displayNbr++;
            }
        }
    }

    /// <summary>
    /// Mirrors ConnectToBaggageBay for removal: a busy single stand gets a dialog, and a group
    /// selection goes to RemoveMultipleBayConnections.
    /// </summary>
    public void RemoveCargoBayConnection()
    {
        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            RemoveMultipleBayConnections(stands);
        }
        else
        {
            if (stand.IsHandlingFlight)
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandUI.cs.key.119"), false, TextAlignmentOptions.Center);
            }
            else
            {
                ObjectPanelUI.Instance.RemoveConnectableObjectConnection(stand.connectedCargoBayReferenceID, stand, ReloadObjectPanelPrefabChildren);
            }
        }
    }

    /// <summary>
    /// Busy stands are skipped; here SetMultipleSelectionUI is the callback instead of the full
    /// reload.
    /// </summary>
    public void RemoveMultipleBayConnections(StandModel[] stands)
    {
        for (int i = 0; i < stands.Length; i++)
        {
            if (!stands[i].IsHandlingFlight)
            {
                ObjectPanelUI.Instance.RemoveConnectableObjectConnection(stands[i].connectedCargoBayReferenceID, stands[i], SetMultipleSelectionUI);
            }
        }
    }
    #endregion
    #region BUS STOP
    /// <summary>
    /// Same pattern as RemoveCargoBayConnection, for the arrival-only shuttle-bus stop reference.
    /// </summary>
    public void RemoveArrivalOnlyAirsideShuttleBusConnection()
    {
        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            RemoveMultipleBusConnections(stands);
        }
        else
        {
            if (stand.IsHandlingFlight)
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandUI.cs.key.9"), false, TextAlignmentOptions.Center);
            }
            else
            {
                ObjectPanelUI.Instance.RemoveConnectableObjectConnection(stand.connectedArrivalOnlyAirsideShuttleBusStopReferenceID, stand, ReloadObjectPanelPrefabChildren);
            }
        }
    }

    public void RemoveMultipleBusConnections(StandModel[] stands)
    {
        for (int i = 0; i < stands.Length; i++)
        {
            if (!stands[i].IsHandlingFlight)
            {
                ObjectPanelUI.Instance.RemoveConnectableObjectConnection(stands[i].connectedArrivalOnlyAirsideShuttleBusStopReferenceID, stands[i], ReloadObjectPanelPrefabChildren);
            }
        }
    }

    /// <summary>
    /// The button calling this is spawned only for commercial remote stands whose first desk
    /// already has a stop; a busy single stand is refused with a dialog.
    /// </summary>
    public void ConnectToArrivalOnlyAirsideShuttleBusStop()
    {
        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            ConnectMultipleToBusStop(stands);
        }
        else
        {
            if (stand.IsHandlingFlight)
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandUI.cs.key.10"), false, TextAlignmentOptions.Center);
            }
            else
            {
                ObjectPanelUI.Instance.ConnectToConnectableObject(Enums.ConnectableObjectType.AirsideShuttleBusStop, stand.transform.position, stand, ReloadObjectPanelPrefabChildren);
            }
        }
    }

    /// <summary>
    /// Same consecutive numbering as ConnectMultipleToBaggageBay, skipping stands handling a
    /// flight.
    /// </summary>
    public void ConnectMultipleToBusStop(StandModel[] stands)
    {
        int displayNbr = 0;
        for (int i = 0; i < stands.Length; i++)
        {
            if (!stands[i].IsHandlingFlight)
            {
                ObjectPanelUI.Instance.ConnectMultipleToConnectableObject(Enums.ConnectableObjectType.AirsideShuttleBusStop, stands[i].transform.position, stands[i], ReloadObjectPanelPrefabChildren, displayNbr);
                displayNbr++;
            }
        }
    }
    #endregion
    #region SERVICE CAR STOP
    /// <summary>
    /// Service car stop connection, with the same dialog refusal for a busy single stand.
    /// </summary>
    public void ConnectToServiceCarStop()
    {
        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            ConnectMultipleToServiceCarStop(stands);
        }
        else
        {
            if (stand.IsHandlingFlight)
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandUI.cs.key.120"), false, TextAlignmentOptions.Center);
            }
            else
            {
                ObjectPanelUI.Instance.ConnectToConnectableObject(Enums.ConnectableObjectType.ServiceCarStop, stand.transform.position, stand, ReloadObjectPanelPrefabChildren);
            }
        }
    }

    /// <summary>
    /// Same consecutive numbering and busy-stand skipping as ConnectMultipleToBaggageBay.
    /// </summary>
    public void ConnectMultipleToServiceCarStop(StandModel[] stands)
    {
        int displayNbr = 0;
        for (int i = 0; i < stands.Length; i++)
        {
            if (!stands[i].IsHandlingFlight)
            {
                ObjectPanelUI.Instance.ConnectMultipleToConnectableObject(Enums.ConnectableObjectType.ServiceCarStop, stands[i].transform.position, stands[i], ReloadObjectPanelPrefabChildren, displayNbr);
                displayNbr++;
            }
        }
    }

    /// <summary>
    /// Removal needs the stand idle and deactivated: a busy stand is refused first, then an
    /// activated one, each with its own dialog.
    /// </summary>
    public void RemoveServiceCarStopConnection()
    {
        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            RemoveMultipleServiceCarStopConnections(stands);
        }
        else
        {
            if (stand.IsHandlingFlight)
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandUI.cs.key.121"), false, TextAlignmentOptions.Center);
            }
            else if (stand.isActivated)
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandUI.cs.key.122"), false, TextAlignmentOptions.Center);
            }
            else
            {
                ObjectPanelUI.Instance.RemoveConnectableObjectConnection(stand.connectedServiceCarStopReferenceID, stand, ReloadObjectPanelPrefabChildren);
            }
        }
    }
    // Called when removing the service car stop connections of multiple stands
    private void RemoveMultipleServiceCarStopConnections(StandModel[] stands)
    {
        // Uses the same idle and deactivated conditions as the single-stand path, but skips stands
        // that fail them without a dialog.
        for (int i = 0; i < stands.Length; i++)
        {
            if (!stands[i].IsHandlingFlight && !stands[i].isActivated)
            {
                ObjectPanelUI.Instance.RemoveConnectableObjectConnection(stands[i].connectedServiceCarStopReferenceID, stands[i], ReloadObjectPanelPrefabChildren);
            }
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// Acts only when several stands are selected. It clears the panel's prefab children, redraws
    /// lines for every selected stand after one clear, and sets the condition slider to 0 with N/A.
    /// It also hides the turnaround list and the upgrade panel.
    /// </summary>
    public void SetMultipleSelectionUI()
    {
        StandModel[] stands;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out stands))
        {
            ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();

            Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();
            for (int i = 0; i < stands.Length; i++)
            {
                LoadSingleConnectionLines(stands[i]);
            }

            conditionSlider.SetSlider(0, "N/A");

            Utils.AttemptEnableDisableGameObject(turnaroundDisplay, false);
            StructureUpgradeUI.Instance.HidePanel();
        }
    }
    #endregion
}
