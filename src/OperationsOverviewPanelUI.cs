/*
 * Drives a panel that mirrors airport settings stored in AirportController's AirportData and lets
 * the player change them through switches and two hour sliders. InitializePanel looks up each
 * control by its child path, wires each switch's toggleEvent to an Update method and resolves the
 * colors. It must run before LoadPanel or SetHoverPanels, because those read the fields it fills.
 * Each Update method writes the player's choice into AirportData, checking service requirements
 * first where it has any, and then calls the matching Set method. Each Set method rebuilds the
 * requirement hover text, decides whether the switch can be used, forces the stored flag off when
 * it cannot, and copies the stored state back to the switch and its status text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Michsky.UI.ModernUIPack;
using System;

public class OperationsOverviewPanelUI : MonoBehaviour
{
    [Header("-- AIRPORT OPERATIONS --")]
    [SerializeField]
    SwitchManager airportStatusSlider;
    /// <summary>
    /// Not looked up in code, so it must be assigned in the inspector. The same holds for every
    /// public status text except runwayFechSettingText, which InitializePanel finds itself.
    /// </summary>
    public TextMeshProUGUI airportStatusText;
    [SerializeField]
    SwitchManager alwaysAcceptGASlider;
    [SerializeField]
    SwitchManager allowVisitorsSlider;
    [SerializeField]
    SwitchManager runwayFetchSettingSlider;
    public TextMeshProUGUI runwayFechSettingText;
    [SerializeField]
    SwitchManager baggageHandlingSystemSlider;
    public TextMeshProUGUI baggageHandlingStatusText;
    /// <summary>
    /// This is private and not serialized, so it stays null until InitializePanel finds the
    /// HoverToolTip on the row. Each refresh then replaces its text with the list of baggage
    /// requirements.
    /// </summary>
    HoverToolTip baggageHandlingHover;
    [SerializeField]
    SwitchManager proactiveCleaningSlider;
    public TextMeshProUGUI proactiveCleaningStatusText;
    HoverToolTip proactiveCleaningeHover;
    [SerializeField]
    SwitchManager proactiveRepairsSlider;
    public TextMeshProUGUI proactiveRepairsStatusText;
    HoverToolTip proactiveRepairsHover;
    /// <summary>
    /// The tarmac sliders and their handle texts are never looked up, so all four must be assigned
    /// in the inspector. Their hours are stored in AirportData as ints.
    /// </summary>
    public Slider tarmacLightsOnSlider;
    public TextMeshProUGUI tarmacLightsOnSliderHandleText;
    public Slider tarmacLightsOffSlider;
    public TextMeshProUGUI tarmacLightsOffSliderHandleText;

    [Header("-- OPERATIVE SERVICES --")]
    [SerializeField]
    SwitchManager avgas100LLRefuelingSlider;
    public TextMeshProUGUI avgas100LLRefuelingStatusText;
    HoverToolTip avgas100LLHover;
    [SerializeField]
    SwitchManager jetA1RefuelingSlider;
    public TextMeshProUGUI jetA1RefuelingStatusText;
    HoverToolTip jetA1Hover;
    [SerializeField]
    SwitchManager rampAgentServiceRoundSlider;
    public TextMeshProUGUI rampAgentServiceRoundStatusText;
    HoverToolTip rampAgentHover;
    [SerializeField]
    SwitchManager cateringServiceSlider;
    public TextMeshProUGUI cateringServiceStatusText;
    HoverToolTip cateringHover;
    [SerializeField]
    SwitchManager aircraftCabinCleaningServiceSlider;
    public TextMeshProUGUI aircraftCabinCleaningServiceStatusText;
    HoverToolTip cleaningHover;
    [SerializeField]
    SwitchManager deicingServiceSlider;
    public TextMeshProUGUI deicingServiceStatusText;
    HoverToolTip deicingHover;

    /// <summary>
    /// These palette choices are turned into Color values through DataPlaceholderColors in
    /// InitializePanel and again in SetHoverPanels. trueColor and falseColor go with each
    /// requirement's met flag into the hover text builders, and panelColor tints every hover panel.
    /// </summary>
    public Enums.Colors trueColorE;
    public Enums.Colors falseColorE;
    public Enums.Colors panelColorE;
    Color trueColor;
    Color falseColor;
    Color panelColor;

    public bool IsDisplayed { get; set; }

    /// <summary>
    /// The setup order matters. If any child path below is renamed or moved, Find returns null, the
    /// following GetComponent call throws, and every later step of setup is skipped.
    /// </summary>
    public void InitializePanel()
    {
        Transform _content = transform.Find("ScrollView/OperationsOverviewDisplay");

        // The left column holds airport control, runway, baggage and maintenance rows. The right
        // column holds the turnaround service rows.
        Transform columnLeft = _content.Find("LeftColumn");
        Transform columnRight = _content.Find("RightColumn");

        // Colors are resolved before the hover lookups because each hover's panelColor is copied
        // from panelColor at the moment it is found.
        trueColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBasedOnEnum(trueColorE);
        falseColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBasedOnEnum(falseColorE);
        panelColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBasedOnEnum(panelColorE);

        airportStatusSlider = columnLeft.Find("AirportOperations/AirportControl/AirportStatus/StandardSwitch").GetComponent<SwitchManager>();
        // toggleEvent is assigned rather than added to, so it replaces any earlier handler and
        // each switch ends up with exactly one Update method.
        airportStatusSlider.toggleEvent = UpdateAirportStatus;

        alwaysAcceptGASlider = columnLeft.Find("AirportOperations/AirportControl/AlwaysAcceptGASlider/StandardSwitch").GetComponent<SwitchManager>();
        alwaysAcceptGASlider.toggleEvent = UpdateAlwaysAcceptGAToggle;

        allowVisitorsSlider = columnLeft.Find("AirportOperations/AirportControl/AllowVisitorsSlider/StandardSwitch").GetComponent<SwitchManager>();
        allowVisitorsSlider.toggleEvent = UpdateAllowVisitorsToggle;

        // The float argument is ignored because both handlers read slider.value themselves.
        // AddListener adds a listener on each call to InitializePanel.
        tarmacLightsOnSlider.onValueChanged.AddListener((float a) => { UpdateAirportLightsOn(); });
        tarmacLightsOffSlider.onValueChanged.AddListener((float a) => { UpdateAirportLightsOff(); });

        runwayFetchSettingSlider = columnLeft.Find("RunwaySettings/RunwayFetchStatus/StandardSwitch").GetComponent<SwitchManager>();
        runwayFetchSettingSlider.toggleEvent = UpdateRunwayFetchSetting;
        // Unlike the other status texts, the runway label is located from the Text child of the
        // same row.
        runwayFechSettingText = columnLeft.Find("RunwaySettings/RunwayFetchStatus/Text").GetComponent<TextMeshProUGUI>();

        // Each service row follows the same pattern: the StandardSwitch child receives the toggle
        // handler, and the row object itself carries the HoverToolTip that lists the requirements.
        baggageHandlingSystemSlider = columnLeft.Find("ConveyorBeltSystem/BaggageHandlingStatus/StandardSwitch").GetComponent<SwitchManager>();
        baggageHandlingSystemSlider.toggleEvent = UpdateBaggageHandlingSystem;
        baggageHandlingHover = columnLeft.Find("ConveyorBeltSystem/BaggageHandlingStatus").GetComponent<HoverToolTip>();
        baggageHandlingHover.panelColor = panelColor;

        proactiveCleaningSlider = columnLeft.Find("MaintenanceSystem/ProactiveCleaningService/StandardSwitch").GetComponent<SwitchManager>();
        proactiveCleaningSlider.toggleEvent = UpdateProactiveCleaningService;
        proactiveCleaningeHover = columnLeft.Find("MaintenanceSystem/ProactiveCleaningService").GetComponent<HoverToolTip>();
        proactiveCleaningeHover.panelColor = panelColor;

        proactiveRepairsSlider = columnLeft.Find("MaintenanceSystem/ProactiveRepairService/StandardSwitch").GetComponent<SwitchManager>();
        proactiveRepairsSlider.toggleEvent = UpdateProactiveRepairsService;
        proactiveRepairsHover = columnLeft.Find("MaintenanceSystem/ProactiveRepairService").GetComponent<HoverToolTip>();
        proactiveRepairsHover.panelColor = panelColor;

        // The turnaround services all live under TurnaroundServices/ControlSliders. The ramp agent
        // round is wired first here, but it has no lookup that depends on that order.
        rampAgentServiceRoundSlider = columnRight.Find("TurnaroundServices/ControlSliders/RampAgentServiceRoundControl/StandardSwitch").GetComponent<SwitchManager>();
        rampAgentServiceRoundSlider.toggleEvent = UpdateRampAgentServiceRound;
        rampAgentHover = columnRight.Find("TurnaroundServices/ControlSliders/RampAgentServiceRoundControl").GetComponent<HoverToolTip>();
        rampAgentHover.panelColor = panelColor;

        avgas100LLRefuelingSlider = columnRight.Find("TurnaroundServices/ControlSliders/Avgas100LLRefuelingServiceControl/StandardSwitch").GetComponent<SwitchManager>();
        avgas100LLRefuelingSlider.toggleEvent = UpdateAvgas100LLRefuelingService;
        avgas100LLHover = columnRight.Find("TurnaroundServices/ControlSliders/Avgas100LLRefuelingServiceControl").GetComponent<HoverToolTip>();
        avgas100LLHover.panelColor = panelColor;

        jetA1RefuelingSlider = columnRight.Find("TurnaroundServices/ControlSliders/JetA1RefuelingServiceControl/StandardSwitch").GetComponent<SwitchManager>();
        jetA1RefuelingSlider.toggleEvent = UpdateJetA1RefuelingService;
        jetA1Hover = columnRight.Find("TurnaroundServices/ControlSliders/JetA1RefuelingServiceControl").GetComponent<HoverToolTip>();
        jetA1Hover.panelColor = panelColor;

        cateringServiceSlider = columnRight.Find("TurnaroundServices/ControlSliders/CateringServiceControl/StandardSwitch").GetComponent<SwitchManager>();
        cateringServiceSlider.toggleEvent = UpdateCateringService;
        cateringHover = columnRight.Find("TurnaroundServices/ControlSliders/CateringServiceControl").GetComponent<HoverToolTip>();
        cateringHover.panelColor = panelColor;

        aircraftCabinCleaningServiceSlider = columnRight.Find("TurnaroundServices/ControlSliders/AircraftCabinCleaningServiceControl/StandardSwitch").GetComponent<SwitchManager>();
        aircraftCabinCleaningServiceSlider.toggleEvent = UpdateAircraftCabinCleaningService;
        cleaningHover = columnRight.Find("TurnaroundServices/ControlSliders/AircraftCabinCleaningServiceControl").GetComponent<HoverToolTip>();
        cleaningHover.panelColor = panelColor;

        deicingServiceSlider = columnRight.Find("TurnaroundServices/ControlSliders/DeicingServiceControl/StandardSwitch").GetComponent<SwitchManager>();
        deicingServiceSlider.toggleEvent = UpdateDeicingService;
        deicingHover = columnRight.Find("TurnaroundServices/ControlSliders/DeicingServiceControl").GetComponent<HoverToolTip>();
        deicingHover.panelColor = panelColor;
    }

    /// <summary>
    /// Refreshes every control from stored data with the default setSlider of true, so each switch
    /// gets its Interactable and Toggle state as well as its text.
    /// </summary>
    public void LoadPanel() {
        SetAirportStatusSlider();
        SetAlwaysAcceptGAToggle();
        SetAllowVisitorsToggle();
        SetRunwayFetchToggle();
        SetAirportLightsOnSlider();
        SetAirportLightsOffSlider();
        // The ramp agent round must be refreshed before baggage handling.
        // SetBaggageHandlingSystemSlider reads rampAgentServiceRoundSlider.Toggle as one of its
        // requirements, and this call brings that switch up to date first.
        SetRampAgentServiceRoundSlider();
        SetBaggageHandlingSystemSlider();
        SetProactiveCleaningSlider();
        SetProactiveRepairsSlider();
        SetAvgas100LLRefuelingServiceSlider();
        SetJetA1RefuelingServiceSlider();
        SetCateringServiceSlider();
        SetAircraftCabinCleaningServiceSlider();
        SetDeicingServiceSlider();
    }

    // HELPER FUNCTION THAT UPDATES THE PANEL
    public void UpdatePanel() {
        // Does nothing beyond a full LoadPanel, so any control refreshed there is refreshed here
        // too.
        LoadPanel();
    }

    /// <summary>
    /// Called by the status switch with its new value. The value is stored without any requirement
    /// check.
    /// </summary>
    void UpdateAirportStatus(bool value) {
        Singleton<AirportController>.Instance.AirportData.airportStatus = value;

        // Closing the airport removes the AirportClosed notification. Opening it leaves
        // notifications as they are.
        if (value == false) {
            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AirportClosed);
        }
        // Passing false leaves the switch where the player put it, and refreshes only the status
        // text and the interaction panel.
        SetAirportStatusSlider(false);
    }

    /// <summary>
    /// Only the open branch sets Interactable; the closed branch leaves the switch's usability
    /// unchanged. Both branches choose the status text from the stored airportStatus, not from the
    /// switch.
    /// </summary>
    void SetAirportStatusSlider(bool setSlider = true) {
        if (Singleton<AirportController>.Instance.AirportData.airportStatus == false) {
            if (setSlider) {
                airportStatusSlider.Toggle = false;
            }
            airportStatusText.text = LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.12");
        } else {
            if (setSlider) {
                airportStatusSlider.Interactable = true;
                airportStatusSlider.Toggle = true;
            }
            airportStatusText.text = LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.13");
        }
        // InteractionPanelUI is refreshed on every call, whether it comes from LoadPanel or from
        // the switch handler.
        Singleton<InteractionPanelUI>.Instance.UpdateAirportStatus();
    }

    /// <summary>
    /// Stores the player's GA choice without checks, then refreshes without writing back to the
    /// switch.
    /// </summary>
    public void UpdateAlwaysAcceptGAToggle(bool value) {
        Singleton<AirportController>.Instance.AirportData.alwaysAcceptGA = value;
        SetAlwaysAcceptGAToggle(false);
    }

    /// <summary>
    /// With updateSlider true, the switch is made usable and its Toggle is set from stored data.
    /// With false, only the rating hook below runs.
    /// </summary>
    void SetAlwaysAcceptGAToggle(bool updateSlider = true) {
        if (updateSlider) {
            alwaysAcceptGASlider.Interactable = true;
            alwaysAcceptGASlider.Toggle = Singleton<AirportController>.Instance.AirportData.alwaysAcceptGA;
        }
        // This line runs on every path through the method. AirportRatingManager therefore gets the
        // stored alwaysAcceptGA value after each toggle and on each panel load.
        Singleton<AirportRatingManager>.Instance.SetUpdateGARatingsStatus(Singleton<AirportController>.Instance.AirportData.alwaysAcceptGA);
    }

    /// <summary>
    /// Stores the visitors choice as given, with no requirement check.
    /// </summary>
    public void UpdateAllowVisitorsToggle(bool value) {
        Singleton<AirportController>.Instance.AirportData.allowVisitors = value;
        SetAllowVisitorsToggle(false);
    }

    void SetAllowVisitorsToggle(bool updateSlider = true) {
        // The whole visitors row, which is the switch's parent, is shown only while the Marketing
        // project has admins assigned. This runs even from the switch handler, so the row
        // visibility is rechecked on each change.
        allowVisitorsSlider.transform.parent.gameObject.SetActive(Singleton<ProgressionManager>.Instance.DoesStaticProjectHaveAdminsAssigned(Enums.SpecificProjectType.Marketing));
        if (updateSlider) {
            allowVisitorsSlider.Interactable = true;
            allowVisitorsSlider.Toggle = Singleton<AirportController>.Instance.AirportData.allowVisitors;
        }
    }

    void UpdateAirportLightsOn() {
        // The cast truncates the slider value, so a value of 6.8 is stored as hour 6.
        Singleton<AirportController>.Instance.AirportData.tarmacLightsOnTimeHour = (int)tarmacLightsOnSlider.value;
        SetAirportLightsOnSlider();
    }

    void SetAirportLightsOnSlider() {
        // Writing the stored hour back snaps the slider to that whole number. If that changes the
        // value, onValueChanged fires once more and stores the same hour. It then stops, because
        // Unity's Slider does not raise the event when the value is unchanged.
        tarmacLightsOnSlider.value = Singleton<AirportController>.Instance.AirportData.tarmacLightsOnTimeHour;
        // The handle shows the hour with a fixed minutes suffix; for example, a stored 18 is shown
        // as 18:00.
        tarmacLightsOnSliderHandleText.text = tarmacLightsOnSlider.value.ToString() + ":00";
    }

    void UpdateAirportLightsOff() {
        Singleton<AirportController>.Instance.AirportData.tarmacLightsOffTimeHour = (int)tarmacLightsOffSlider.value;
        SetAirportLightsOffSlider();
    }

    void SetAirportLightsOffSlider() {
        // The lights-off slider mirrors the lights-on pair and uses the tarmacLightsOffTimeHour
        // field.
        tarmacLightsOffSlider.value = Singleton<AirportController>.Instance.AirportData.tarmacLightsOffTimeHour;
        // String concatenation formats the float without ToString, so a value of 7 still reads
        // 7:00.
        tarmacLightsOffSliderHandleText.text = tarmacLightsOffSlider.value + ":00";
    }

    /// <summary>
    /// Stores the runway assignment mode as given, then refreshes only the label.
    /// </summary>
    public void UpdateRunwayFetchSetting(bool value) {
        Singleton<AirportController>.Instance.AirportData.alwaysFetchNearestRunway = value;
        SetRunwayFetchToggle(false);
    }

    void SetRunwayFetchToggle(bool updateSlider = true) {
        if (updateSlider) {
            runwayFetchSettingSlider.Interactable = true;
            runwayFetchSettingSlider.Toggle = Singleton<AirportController>.Instance.AirportData.alwaysFetchNearestRunway;
        }
        // The nearest-runway label is chosen when alwaysFetchNearestRunway is true, and the
        // distribute label otherwise.
        runwayFechSettingText.text = Singleton<AirportController>.Instance.AirportData.alwaysFetchNearestRunway ? LocalizationManager.GetLocalizedValue("operation-panel.key.runway-assign-nearest") : LocalizationManager.GetLocalizedValue("operation-panel.key.runway-assign-distribute");
    }

    /// <summary>
    /// Turning the system off is accepted at once. Turning it on tests the requirements in a fixed
    /// order, and the first one that fails shows its message and stores false, so one attempt shows
    /// at most one message. Example: with 3 ramp agents, the agent check fails and none of the
    /// later checks run.
    /// </summary>
    void UpdateBaggageHandlingSystem(bool value) {
        if (value == false) {
            Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled = value;
        } else if (Singleton<AirportController>.Instance.GetEmployeeCountByType(Enums.EmployeeType.RampAgent) < 4) {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.18"));
            Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled = false;
        } else if (rampAgentServiceRoundSlider.Toggle == false) {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.19"));
            Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled = false;
        } else if (!Singleton<BuildingController>.Instance.CheckIfOpenRoomExistsInWorld(Enums.RoomType.BaggageClaimArea) || !Singleton<BuildingController>.Instance.CheckIfItemTypeExistInWorld(Enums.ItemType.BaggageBay)) {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.20"));
            Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled = false;
        } else {
            Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled = true;
        }
        // With setSlider false, the switch keeps the player's position and its Interactable state
        // is not recomputed in this call.
        SetBaggageHandlingSystemSlider(false);
    }

    void SetBaggageHandlingSystemSlider(bool setSlider = true) {
        // These are the same four requirements that UpdateBaggageHandlingSystem tests, evaluated
        // here without messages. They feed the hover list and the Interactable state.
        bool rampAgentCondition = Singleton<AirportController>.Instance.GetEmployeeCountByType(Enums.EmployeeType.RampAgent) >= 4;
        bool rampAgentRoundActiveCondition = rampAgentServiceRoundSlider.Toggle == true;
        bool baggageClaimAreaCondition = Singleton<BuildingController>.Instance.CheckIfOpenRoomExistsInWorld(Enums.RoomType.BaggageClaimArea);
        bool baggageBayCondition = Singleton<BuildingController>.Instance.CheckIfItemTypeExistInWorld(Enums.ItemType.BaggageBay);

        // The four requirements are passed as (met, label) pairs, each with the bullet prefix and
        // the met and unmet colors. The ramp agent label is given the count 4 as its variable.
        baggageHandlingHover.textToDisplay =
            Utils.BoolColoredTextList("• ", trueColor, falseColor,
                Tuple.Create(rampAgentCondition  , LocalizationManager.GetLocalizedValueVariables("requirements.key.has-ramp-agents", "4")),
                Tuple.Create(rampAgentRoundActiveCondition, LocalizationManager.GetLocalizedValue("requirements.key.active-round")),
                Tuple.Create(baggageClaimAreaCondition  , LocalizationManager.GetLocalizedValue("requirements.key.open-baggage-claim")),
                Tuple.Create(baggageBayCondition  , LocalizationManager.GetLocalizedValue("requirements.key.baggage-bay"))
            );

        if (setSlider) {
            // The switch is usable only when all four requirements hold. Example: 5 ramp agents
            // and an active round, but no baggage bay, gives false.
            baggageHandlingSystemSlider.Interactable = rampAgentCondition && rampAgentRoundActiveCondition && baggageClaimAreaCondition && baggageBayCondition;
        }

        // This tests the switch's current Interactable. On the setSlider false path, that is
        // whatever the last full refresh left. A switch that cannot be used clears the stored
        // flag.
        if (baggageHandlingSystemSlider.Interactable == false) {
            Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled = false;
        }

        // The BaggageHandling project decides which status texts apply. Until the project
        // completes, a full refresh turns the switch off and a third text is shown. This branch
        // does not change the stored flag.
        if (Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.BaggageHandling)) {
            // Once the project is complete, the status text follows the stored
            // baggageHandlingSystemEnabled flag.
            if (Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled == false) {
                if (setSlider) {
                    baggageHandlingSystemSlider.Toggle = false;
                }
                baggageHandlingStatusText.text = LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.21");
            } else {
                if (setSlider) {
                    // On a full refresh with baggage handling on, the ramp agent round switch is
                    // also turned on. That keeps the requirement baggage handling depends on
                    // visibly met.
                    if (rampAgentServiceRoundSlider.Toggle == false) {
                        rampAgentServiceRoundSlider.Toggle = true;
                    }
                    baggageHandlingSystemSlider.Toggle = true;
                }
                baggageHandlingStatusText.text = LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.22");
            }
        } else {
            if (setSlider) {
                baggageHandlingSystemSlider.Toggle = false;
            }
            baggageHandlingStatusText.text = LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.23");
        }
    }

    /// <summary>
    /// Stores the choice as given. The project requirement is applied afterwards by the refresh,
    /// which can clear the flag.
    /// </summary>
    void UpdateProactiveCleaningService(bool value) {
        Singleton<AirportController>.Instance.AirportData.proactiveCleaningEnabled = value;
        SetProactiveCleaningSlider(false);
    }

    void SetProactiveCleaningSlider(bool setSlider = true) {
        // Proactive cleaning and proactive repairs both depend on the single ProactiveMaintenance
        // project, so completing it unlocks both switches together.
        bool projectConditon = Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.ProactiveMaintenance);

        proactiveCleaningeHover.textToDisplay =
            Utils.BoolColoredTextList("• ", trueColor, falseColor,
                Tuple.Create(projectConditon, LocalizationManager.GetLocalizedValue("requirements.key.completed-proactive-maintenance-project"))
            );

        // The only requirement is the project, so the switch is usable exactly when the project is
        // complete.
        if (setSlider) {
            proactiveCleaningSlider.Interactable = projectConditon;
        }

        // Runs after the optional Interactable update. While the project is incomplete, a full
        // refresh disables the switch and clears proactiveCleaningEnabled.
        if (proactiveCleaningSlider.Interactable == false) {
            Singleton<AirportController>.Instance.AirportData.proactiveCleaningEnabled = false;
        }

        // The incomplete-project branch and the stored-false branch show the same disabled text,
        // so the text alone does not tell which case applies.
        if (projectConditon) {
            if (Singleton<AirportController>.Instance.AirportData.proactiveCleaningEnabled == false) {
                if (setSlider) {
                    proactiveCleaningSlider.Toggle = false;
                }
                proactiveCleaningStatusText.text = LocalizationManager.GetLocalizedValue("generic.key.proactive-cleaning-disabled");
            } else {
                if (setSlider) {
                    proactiveCleaningSlider.Toggle = true;
                }
                proactiveCleaningStatusText.text = LocalizationManager.GetLocalizedValue("generic.key.proactive-cleaning-enabled");
            }
        } else {
            if (setSlider) {
                proactiveCleaningSlider.Toggle = false;
            }
            proactiveCleaningStatusText.text = LocalizationManager.GetLocalizedValue("generic.key.proactive-cleaning-disabled");
        }
    }

    void UpdateProactiveRepairsService(bool value) {
        Singleton<AirportController>.Instance.AirportData.proactiveRepairsEnabled = value;
        SetProactiveRepairsSlider(false);
    }

    /// <summary>
    /// Repeats SetProactiveCleaningSlider step for step, using proactiveRepairsEnabled, its own
    /// switch and hover, and the repairs texts.
    /// </summary>
    void SetProactiveRepairsSlider(bool setSlider = true) {
        bool projectConditon = Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.ProactiveMaintenance);

        proactiveRepairsHover.textToDisplay =
            Utils.BoolColoredTextList("• ", trueColor, falseColor,
                Tuple.Create(projectConditon, LocalizationManager.GetLocalizedValue("requirements.key.completed-proactive-maintenance-project"))
            );

        if (setSlider) {
            proactiveRepairsSlider.Interactable = projectConditon;
        }

        if (proactiveRepairsSlider.Interactable == false) {
            Singleton<AirportController>.Instance.AirportData.proactiveRepairsEnabled = false;
        }

        if (projectConditon) {
            if (Singleton<AirportController>.Instance.AirportData.proactiveRepairsEnabled == false) {
                if (setSlider) {
                    proactiveRepairsSlider.Toggle = false;
                }
                proactiveRepairsStatusText.text = LocalizationManager.GetLocalizedValue("generic.key.proactive-repairs-disabled");
            } else {
                if (setSlider) {
                    proactiveRepairsSlider.Toggle = true;
                }
                proactiveRepairsStatusText.text = LocalizationManager.GetLocalizedValue("generic.key.proactive-repairs-enabled");
            }
        } else {
            if (setSlider) {
                proactiveRepairsSlider.Toggle = false;
            }
            proactiveRepairsStatusText.text = LocalizationManager.GetLocalizedValue("generic.key.proactive-repairs-disabled");
        }
    }

    /// <summary>
    /// Turning the service off is accepted at once. Turning it on checks for a connected Avgas
    /// depot, then an aviation fuel supplier, then an Avgas fuel truck in the world. The first one
    /// missing shows its message and stores false.
    /// </summary>
    void UpdateAvgas100LLRefuelingService(bool value) {
        if (value == false) {
            Singleton<AirportController>.Instance.AirportData.avgas100LLRefuelingServiceEnabled = value;
        } else if (Singleton<AirportController>.Instance.hasConnectedAvgasFuelDepot == false) {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.24"));
            Singleton<AirportController>.Instance.AirportData.avgas100LLRefuelingServiceEnabled = false;
        } else if (SingletonNonDestroy<BusinessController>.Instance.CurrentAviationFuelSupplier == null) {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.25"));
            Singleton<AirportController>.Instance.AirportData.avgas100LLRefuelingServiceEnabled = false;
        } else if (!Singleton<TrafficController>.Instance.CheckIfVehicleExistsInWorld(Enums.VehicleType.FuelTruckAvgas100LL)) {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.26"));
            Singleton<AirportController>.Instance.AirportData.avgas100LLRefuelingServiceEnabled = false;
        } else {
            Singleton<AirportController>.Instance.AirportData.avgas100LLRefuelingServiceEnabled = true;
        }

        SetAvgas100LLRefuelingServiceSlider(false);
    }

    void SetAvgas100LLRefuelingServiceSlider(bool setSlider = true) {
        // The three requirement flags are computed the same way as the checks in
        // UpdateAvgas100LLRefuelingService, so the hover list and the handler agree.
        bool avgasCondition = Singleton<AirportController>.Instance.hasConnectedAvgasFuelDepot == true;
        bool supplierCondition = SingletonNonDestroy<BusinessController>.Instance.CurrentAviationFuelSupplier != null;
        bool truckCondition = Singleton<TrafficController>.Instance.CheckIfVehicleExistsInWorld(Enums.VehicleType.FuelTruckAvgas100LL);

        avgas100LLHover.textToDisplay =
            Utils.BoolColoredTextList("• ", trueColor, falseColor,
                Tuple.Create(avgasCondition   , LocalizationManager.GetLocalizedValue("requirements.key.has-avgas-depot")),
                Tuple.Create(supplierCondition, LocalizationManager.GetLocalizedValue("requirements.key.has-fuel-supplier")),
                Tuple.Create(truckCondition   , LocalizationManager.GetLocalizedValue("requirements.key.has-avgas-truck"))
            );

        // The switch is made usable only when the depot, the supplier and the truck are all
        // present.
        if (setSlider) {
            avgas100LLRefuelingSlider.Interactable = avgasCondition && supplierCondition && truckCondition;
        }

        // A switch that cannot be used clears avgas100LLRefuelingServiceEnabled, even if it was
        // stored as true earlier.
        if (avgas100LLRefuelingSlider.Interactable == false) {
            Singleton<AirportController>.Instance.AirportData.avgas100LLRefuelingServiceEnabled = false;
        }

        if (Singleton<AirportController>.Instance.AirportData.avgas100LLRefuelingServiceEnabled == false) {
            if (setSlider) {
                avgas100LLRefuelingSlider.Toggle = false;
            }
            // The status text joins the service label, a space and the lower-cased disabled or
            // enabled word.
            avgas100LLRefuelingStatusText.text = LocalizationManager.GetLocalizedValue("generic.key.avgas100ll-refueling-service") + " " + LocalizationManager.GetLocalizedValue("generic.key.disabled").ToLower();
        } else {
            if (setSlider) {
                avgas100LLRefuelingSlider.Toggle = true;
            }
            avgas100LLRefuelingStatusText.text = LocalizationManager.GetLocalizedValue("generic.key.avgas100ll-refueling-service") + " " + LocalizationManager.GetLocalizedValue("generic.key.enabled").ToLower();
        }
    }

    /// <summary>
    /// Follows the Avgas handler with the Jet A-1 depot and Jet A-1 truck checks in the same order,
    /// and the same shared supplier check between them.
    /// </summary>
    void UpdateJetA1RefuelingService(bool value) {
        if (value == false) {
            Singleton<AirportController>.Instance.AirportData.jetA1RefuelingServiceEnabled = value;
        } else if (Singleton<AirportController>.Instance.hasConnectedJetA1FuelDepot == false) {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.30"));
            Singleton<AirportController>.Instance.AirportData.jetA1RefuelingServiceEnabled = false;
        } else if (SingletonNonDestroy<BusinessController>.Instance.CurrentAviationFuelSupplier == null) {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.31"));
            Singleton<AirportController>.Instance.AirportData.jetA1RefuelingServiceEnabled = false;
        } else if (!Singleton<TrafficController>.Instance.CheckIfVehicleExistsInWorld(Enums.VehicleType.FuelTruckJetA1)) {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.32"));
            Singleton<AirportController>.Instance.AirportData.jetA1RefuelingServiceEnabled = false;
        } else {
            Singleton<AirportController>.Instance.AirportData.jetA1RefuelingServiceEnabled = true;
        }

        SetJetA1RefuelingServiceSlider(false);
    }

    /// <summary>
    /// Same structure as the Avgas refresh, with the Jet A-1 depot, the Jet A-1 truck and the
    /// jetA1RefuelingServiceEnabled flag.
    /// </summary>
    void SetJetA1RefuelingServiceSlider(bool setSlider = true) {
        bool jetA1Condition = Singleton<AirportController>.Instance.hasConnectedJetA1FuelDepot == true;
        bool supplierCondition = SingletonNonDestroy<BusinessController>.Instance.CurrentAviationFuelSupplier != null;
        bool truckCondition = Singleton<TrafficController>.Instance.CheckIfVehicleExistsInWorld(Enums.VehicleType.FuelTruckJetA1);

        jetA1Hover.textToDisplay =
            Utils.BoolColoredTextList("• ", trueColor, falseColor,
                Tuple.Create(jetA1Condition   , LocalizationManager.GetLocalizedValue("requirements.key.has-jeta1-depot")),
                Tuple.Create(supplierCondition, LocalizationManager.GetLocalizedValue("requirements.key.has-fuel-supplier")),
                Tuple.Create(truckCondition   , LocalizationManager.GetLocalizedValue("requirements.key.has-jeta1-truck"))
            );

        if (setSlider) {
            jetA1RefuelingSlider.Interactable = jetA1Condition && supplierCondition && truckCondition;
        }

        if (jetA1RefuelingSlider.Interactable == false) {
            Singleton<AirportController>.Instance.AirportData.jetA1RefuelingServiceEnabled = false;
        }

        // This tests for true where the Avgas refresh tests for false. The branches are swapped,
        // but each state leads to the same outcome.
        if (Singleton<AirportController>.Instance.AirportData.jetA1RefuelingServiceEnabled == true) {
            if (setSlider) {
                jetA1RefuelingSlider.Toggle = true;
            }
            jetA1RefuelingStatusText.text = LocalizationManager.GetLocalizedValue("generic.key.jeta1-refueling-service") + " " + LocalizationManager.GetLocalizedValue("generic.key.enabled").ToLower();
        } else {
            if (setSlider) {
                jetA1RefuelingSlider.Toggle = false;
            }
            jetA1RefuelingStatusText.text = LocalizationManager.GetLocalizedValue("generic.key.jeta1-refueling-service") + " " + LocalizationManager.GetLocalizedValue("generic.key.disabled").ToLower();
        }
    }

    /// <summary>
    /// The round needs at least two ramp agents. With 1 agent, turning it on shows a message and
    /// stores false; with 2 agents it stores true.
    /// </summary>
    void UpdateRampAgentServiceRound(bool value) {
        if (value == false) {
            Singleton<AirportController>.Instance.AirportData.rampAgentServiceRoundEnabled = false;
        } else if (Singleton<AirportController>.Instance.GetEmployeeCountByType(Enums.EmployeeType.RampAgent) < 2) {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.36"));
            Singleton<AirportController>.Instance.AirportData.rampAgentServiceRoundEnabled = false;
        } else {
            Singleton<AirportController>.Instance.AirportData.rampAgentServiceRoundEnabled = true;
        }

        // With setSlider false, the switch's Toggle is not touched. The baggage check reads that
        // Toggle, so it sees the player's position, not the stored flag.
        SetRampAgentServiceRoundSlider(false);
    }

    void SetRampAgentServiceRoundSlider(bool setSlider = true) {
        bool rampAgentCondition = Singleton<AirportController>.Instance.GetEmployeeCountByType(Enums.EmployeeType.RampAgent) >= 2;
        // With a single requirement, this uses StringCondition on one bullet line instead of
        // BoolColoredTextList. The label's count variable is 2.
        rampAgentHover.textToDisplay = Utils.StringCondition(
            rampAgentCondition,
            "• " + LocalizationManager.GetLocalizedValueVariables("requirements.key.has-ramp-agents", "2"),
            trueColor, falseColor
        );

        // The switch is usable only when at least two ramp agents are employed.
        if (setSlider) {
            rampAgentServiceRoundSlider.Interactable = rampAgentCondition;
        }

        if (rampAgentServiceRoundSlider.Interactable == false) {
            Singleton<AirportController>.Instance.AirportData.rampAgentServiceRoundEnabled = false;
        }

        // The status text follows the stored flag, which the previous step clears whenever the
        // switch cannot be used.
        if (Singleton<AirportController>.Instance.AirportData.rampAgentServiceRoundEnabled == false) {
            if (setSlider) {
                rampAgentServiceRoundSlider.Toggle = false;
            }
            rampAgentServiceRoundStatusText.text = LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.37");
        } else {
            if (setSlider) {
                rampAgentServiceRoundSlider.Toggle = true;
            }
            rampAgentServiceRoundStatusText.text = LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.38");
        }
    }

    /// <summary>
    /// Re-resolves the three colors so that new enum values or palette colors take effect, then
    /// reapplies panelColor to all nine hovers and fully refreshes the nine service rows. Unlike
    /// LoadPanel, it skips airport status, GA, visitors, runway and lights.
    /// </summary>
    public void SetHoverPanels() {
        trueColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBasedOnEnum(trueColorE);
        falseColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBasedOnEnum(falseColorE);
        panelColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBasedOnEnum(panelColorE);

        baggageHandlingHover.panelColor = panelColor;
        proactiveCleaningeHover.panelColor = panelColor;
        proactiveRepairsHover.panelColor = panelColor;
        avgas100LLHover.panelColor = panelColor;
        jetA1Hover.panelColor = panelColor;
        rampAgentHover.panelColor = panelColor;
        cateringHover.panelColor = panelColor;
        cleaningHover.panelColor = panelColor;
        deicingHover.panelColor = panelColor;

        // Baggage handling is refreshed here before the ramp agent round, so it reads the round
        // switch as it stood before this call.
        SetBaggageHandlingSystemSlider();
        SetProactiveCleaningSlider();
        SetProactiveRepairsSlider();
        SetAvgas100LLRefuelingServiceSlider();
        SetJetA1RefuelingServiceSlider();
        SetRampAgentServiceRoundSlider();
        SetCateringServiceSlider();
        SetAircraftCabinCleaningServiceSlider();
        SetDeicingServiceSlider();
    }

    /// <summary>
    /// Unlike the earlier service handlers, the catering, cabin cleaning and deicing handlers do no
    /// checks and show no messages. They store the value and then run a full refresh.
    /// </summary>
    void UpdateCateringService(bool value) {
        Singleton<AirportController>.Instance.AirportData.cateringServiceEnabled = value;
        // The default setSlider of true reapplies Interactable and Toggle right after the player's
        // change. If a requirement is missing, the stored flag is cleared and the switch is set
        // back off.
        SetCateringServiceSlider();
    }

    void SetCateringServiceSlider(bool setSlider = true) {
        // Requirements section
        bool cateringDepotCondition = Singleton<AirportController>.Instance.HasCateringDepot();
        // Catering uses its own food supplier, separate from the aviation fuel supplier used by
        // both refueling services.
        bool supplierCondition = SingletonNonDestroy<BusinessController>.Instance.CurrentCateringFoodSupplier != null;
        bool truckCondition = Singleton<TrafficController>.Instance.CheckIfVehicleExistsInWorld(Enums.VehicleType.CateringTruck);

        cateringHover.textToDisplay =
            Utils.BoolColoredTextList("• ", trueColor, falseColor,
                Tuple.Create(cateringDepotCondition, LocalizationManager.GetLocalizedValue("requirements.key.has-catering-depot")),
                Tuple.Create(supplierCondition, LocalizationManager.GetLocalizedValue("requirements.key.has-catering-supplier")),
                Tuple.Create(truckCondition, LocalizationManager.GetLocalizedValue("requirements.key.has-catering-truck"))
            );

        // Check to see if it's interactable
        if (setSlider) {
            // The switch is usable only with a catering depot, a catering supplier and a catering
            // truck all present.
            cateringServiceSlider.Interactable = cateringDepotCondition && supplierCondition && truckCondition;
        }
        // A switch that cannot be used clears cateringServiceEnabled. The status text below then
        // shows the disabled state.
        if (cateringServiceSlider.Interactable == false) {
            Singleton<AirportController>.Instance.AirportData.cateringServiceEnabled = false;
        }

        if (Singleton<AirportController>.Instance.AirportData.cateringServiceEnabled == false) {
            if (setSlider) {
                cateringServiceSlider.Toggle = false;
            }
            cateringServiceStatusText.text = LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.39");
        } else {
            if (setSlider) {
                cateringServiceSlider.Toggle = true;
            }
            cateringServiceStatusText.text = LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.40");
        }
    }

    void UpdateAircraftCabinCleaningService(bool value) {
        Singleton<AirportController>.Instance.AirportData.aircraftCabinCleaningServiceEnabled = value;
        // The cabin cleaning handler calls its refresh the same way the catering handler does, so
        // missing requirements switch the service straight back off.
        SetAircraftCabinCleaningServiceSlider();
    }

    void SetAircraftCabinCleaningServiceSlider(bool setSlider = true) {
        // Requirements section
        bool wasteDepotCondition = Singleton<AirportController>.Instance.HasWasteDepot();
        // Cabin cleaning needs only two things, a waste depot and a cleaning truck, and no
        // supplier.
        bool truckCondition = Singleton<TrafficController>.Instance.CheckIfVehicleExistsInWorld(Enums.VehicleType.AircraftCabinCleaningTruck);

        cleaningHover.textToDisplay =
            Utils.BoolColoredTextList("• ", trueColor, falseColor,
                Tuple.Create(wasteDepotCondition, LocalizationManager.GetLocalizedValue("requirements.key.has-waste-depot")),
                Tuple.Create(truckCondition, LocalizationManager.GetLocalizedValue("requirements.key.has-cleaning-truck"))
            );

        // Check to see if it's interactable
        if (setSlider) {
            // Both the waste depot and the cleaning truck must exist for the switch to be usable.
            aircraftCabinCleaningServiceSlider.Interactable = wasteDepotCondition && truckCondition;
        }
        if (aircraftCabinCleaningServiceSlider.Interactable == false) {
            Singleton<AirportController>.Instance.AirportData.aircraftCabinCleaningServiceEnabled = false;
        }

        if (Singleton<AirportController>.Instance.AirportData.aircraftCabinCleaningServiceEnabled == false) {
            if (setSlider) {
                aircraftCabinCleaningServiceSlider.Toggle = false;
            }
            aircraftCabinCleaningServiceStatusText.text = LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.41");
        } else {
            if (setSlider) {
                aircraftCabinCleaningServiceSlider.Toggle = true;
            }
            aircraftCabinCleaningServiceStatusText.text = LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.42");
        }
    }

    void UpdateDeicingService(bool value) {
        Singleton<AirportController>.Instance.AirportData.deicingServiceEnabled = value;
        // The weather behavior is attempted as soon as the stored flag becomes true, before
        // SetDeicingServiceSlider runs. If requirements are missing, that refresh then clears the
        // flag again.
        if (Singleton<AirportController>.Instance.AirportData.deicingServiceEnabled == true) {
            Singleton<WeatherController>.Instance.AttemptInvokeSpecialWeatherDependantBehavior();
        }
        SetDeicingServiceSlider();
    }

    void SetDeicingServiceSlider(bool setSlider = true) {
        // Requirements section
        bool deicingFluidDepotCondition = Singleton<AirportController>.Instance.HasDeicingFluidDepot();
        // Deicing has the most requirements of any service: a fluid depot, a deicing stand, a
        // fluid supplier and a deicing truck.
        bool deicingStandCondition = Singleton<AirportController>.Instance.HasDeicingStand();
        bool supplierCondition = SingletonNonDestroy<BusinessController>.Instance.CurrentDeicingFluidSupplier != null;
        bool truckCondition = Singleton<TrafficController>.Instance.CheckIfVehicleExistsInWorld(Enums.VehicleType.DeicingTruck);

        deicingHover.textToDisplay =
            Utils.BoolColoredTextList("• ", trueColor, falseColor,
                Tuple.Create(deicingFluidDepotCondition, LocalizationManager.GetLocalizedValue("requirements.key.has-deicing-fluid-depot")),
                Tuple.Create(deicingStandCondition, LocalizationManager.GetLocalizedValue("requirements.key.has-deicing-pad")),
                Tuple.Create(supplierCondition, LocalizationManager.GetLocalizedValue("requirements.key.has-deicing-supplier")),
                Tuple.Create(truckCondition, LocalizationManager.GetLocalizedValue("requirements.key.has-deicing-truck"))
            );

        // Check to see if it's interactable
        if (setSlider) {
            // All four requirements must hold. Example: everything present except the supplier
            // leaves the switch unusable.
            deicingServiceSlider.Interactable = deicingFluidDepotCondition && deicingStandCondition && supplierCondition && truckCondition;
        }
        // A switch that cannot be used clears deicingServiceEnabled. This also undoes a value just
        // stored by UpdateDeicingService.
        if (deicingServiceSlider.Interactable == false) {
            Singleton<AirportController>.Instance.AirportData.deicingServiceEnabled = false;
        }

        if (Singleton<AirportController>.Instance.AirportData.deicingServiceEnabled == false) {
            if (setSlider) {
                deicingServiceSlider.Toggle = false;
            }
            deicingServiceStatusText.text = LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.43");
        } else {
            if (setSlider) {
                deicingServiceSlider.Toggle = true;
            }
            deicingServiceStatusText.text = LocalizationManager.GetLocalizedValue("OperationsOverviewPanelUI.cs.key.44");
        }
    }
}
