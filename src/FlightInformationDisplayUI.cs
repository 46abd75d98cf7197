/*
 * Shows the details of one flight in a single floating panel, opened either for an aircraft picked
 * in the world or for a slot in the flight planner. Awake finds every child widget by path,
 * colours the fixed labels, wires the buttons and then deactivates the panel. Each LoadPanel
 * overload sets the shared flight field, subscribes to minute ticks and places the panel.
 * UpdatePanel then fills the texts and icons, choosing a world view or a planner view by whether
 * the flight is allocated. Every in-game minute the panel refreshes while it is active, and
 * HidePanel unsubscribes from the ticks.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FlightInformationDisplayUI : GenericObjectPanelUI, IObserverMinutesTime
{
    /// <summary>
    /// Assigned in Awake so other code can reach the panel through the class; if several instances
    /// awake, the last one is kept.
    /// </summary>
    public static FlightInformationDisplayUI Instance;
 
    /// <summary>
    /// UpdatePanel shows the allocation buttons only when this is true and isSelectedFromWorld is
    /// false; HidePanel and the close button both clear it.
    /// </summary>
    public bool isSelected = default;
    /// <summary>
    /// Set true by the aircraft overload of LoadPanel and false by the flight-slot overload, so it
    /// records which kind of load happened last.
    /// </summary>
    public bool isSelectedFromWorld = default;

    /// <summary>
    /// True while ShowPanelWithDelay is waiting out its delay; LoadPanelWithDelay checks it before
    /// starting another delayed load.
    /// </summary>
    private bool loadingInProgress = default;

    private Canvas canvas = default;
    private Transform aircraftInfo = default;

    private Transform flightAllocationButtons = default;
    private Transform linkLeft = default;
    private Transform linkRight = default;
    public Transform mapPlaceholderTransform;

    private Button goToAircraftButton = default;
    private Button rescheduleFlightButton = default;
    private Button cancelFlightButton = default;
    private Button followButton = default;

    private Image airlineLogo = default;
    private TextMeshProUGUI flightNbrText = default;
    private TextMeshProUGUI flightDialogMessage = default;
    private TextMeshProUGUI fromAirportValueText = default;
    private TextMeshProUGUI toAirportValueText = default;
    private TextMeshProUGUI fullAirlineName = default;
    private TextMeshProUGUI aircraftTypeValueText = default;
    private TextMeshProUGUI expectedArrivingPassengersValueText = default;
    private TextMeshProUGUI arrivalTimeValueText = default;
    private TextMeshProUGUI turnaroundTimeValueText = default;
    private TextMeshProUGUI departureTimeValueText = default;
    private TextMeshProUGUI expectedDepartingPassengersValueText = default;
    private TextMeshProUGUI statusValueText = default;
    private TextMeshProUGUI flightFrequencyValueText = default;

    private Image serviceRoundIcon = default;
    private Image refuelingIcon = default;
    private Image baggageHandlingIcon = default;
    private Image cateringIcon = default;
    private Image cabinCleaningIcon = default;
    private Image pushbackIcon = default;
    private Image deicingIcon = default;
    private Image internationalIcon = default;
    private Image aircraftTypeIcon;

    private TextMeshProUGUI aircraftModelValueText = default;
    private TextMeshProUGUI aircraftManufacturerValueText;
    private TextMeshProUGUI aircraftWeightClassValueText;
    private TextMeshProUGUI aircraftStatusValueText;

    /// <summary>
    /// Only the flight-slot overload of LoadPanel sets this; RescheduleFlight and
    /// CancelFlightCallback act through it.
    /// </summary>
    private FlightSlotContainerUI flightSlotContainer = default;
    /// <summary>
    /// The flight currently shown; both LoadPanel overloads replace it, and UpdatePanel, the
    /// display helpers and the button handlers all read it.
    /// </summary>
    private FlightModel flight = default;

    /// <summary>
    /// Set in Awake; SetOrderedTurnaroundServicesIcon uses this for a service that was both
    /// requested and completed.
    /// </summary>
    private Color turnaroundServiceCompletedColor;
    /// <summary>
    /// Light gray at half opacity, used for services that were never requested; requested but
    /// pending services are white.
    /// </summary>
    private Color turnaroundServiceNotOrderedColor;

    /// <summary>
    /// Size handed to MapController.LoadMap by both LoadPanel overloads so the route map always
    /// fills the same placeholder area.
    /// </summary>
    private Vector2 mapSize = new Vector2(281, 281);

    private void Awake()
    {
        // Runs the base panel setup before this class does its own child lookups.
        base.Awake();

        Instance = this;
        canvas = GetComponent<Canvas>();


        // transform.Find returns null when no child has this exact name, so a renamed child makes
        // the following Find calls throw.
        Transform displayGraphics = transform.Find("DisplayGrahpics");
        aircraftInfo = transform.Find("AircraftInfo");
        Transform flightInfo = transform.Find("FlightInfo");
        flightAllocationButtons = transform.Find("FlightAllocationButtons");
        goToAircraftButton = flightAllocationButtons.Find("GoToAircraftButton").GetComponent<Button>();
        rescheduleFlightButton = flightAllocationButtons.Find("RescheduleFlightButton").GetComponent<Button>();
        cancelFlightButton = flightAllocationButtons.Find("CancelFlightButton").GetComponent<Button>();
        followButton = flightInfo.Find("FollowButton").GetComponent<Button>();
        linkLeft = displayGraphics.Find("LinkLeft").transform;
        linkRight = displayGraphics.Find("LinkRight").transform;
        // Both link graphics stay hidden until the flight-slot overload of LoadPanel picks a side.
        Utils.AttemptEnableDisableGameObject(linkLeft.gameObject, false);
        Utils.AttemptEnableDisableGameObject(linkRight.gameObject, false);
        flightNbrText = flightInfo.Find("FlightNbrText").GetComponent<TextMeshProUGUI>();
        flightDialogMessage = flightInfo.Find("FlightDialogMessage").GetComponent<TextMeshProUGUI>();
        airlineLogo = flightInfo.Find("AirlineLogo").GetComponent<Image>();
        fromAirportValueText = flightInfo.Find("FromValueText").GetComponent<TextMeshProUGUI>();
        // Labels tied to the origin and arrival get light red, destination and departure get light
        // green, and turnaround gets orange; each is coloured once here.
        flightInfo.Find("FromText").GetComponent<TextMeshProUGUI>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
        toAirportValueText = flightInfo.Find("ToValueText").GetComponent<TextMeshProUGUI>();
        flightInfo.Find("ToText").GetComponent<TextMeshProUGUI>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
        fullAirlineName = flightInfo.Find("FullAirlineName").GetComponent<TextMeshProUGUI>();
        aircraftTypeValueText = flightInfo.Find("AircraftTypeValueText").GetComponent<TextMeshProUGUI>();
        expectedArrivingPassengersValueText = flightInfo.Find("ExpectedArrivingPassengersValueText").GetComponent<TextMeshProUGUI>();
        flightInfo.Find("ExpectedArrivingPassengersIcon").GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
        expectedDepartingPassengersValueText = flightInfo.Find("ExpectedDepartingPassengersValueText").GetComponent<TextMeshProUGUI>();
        flightInfo.Find("ExpectedDepartingPassengersIcon").GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
        arrivalTimeValueText = flightInfo.Find("ArrivalTimeValueText").GetComponent<TextMeshProUGUI>();
        flightInfo.Find("ArrivalTimeIcon").GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
        turnaroundTimeValueText = flightInfo.Find("TurnaroundTimeValueText").GetComponent<TextMeshProUGUI>();
        flightInfo.Find("TurnaroundTimeIcon").GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
        departureTimeValueText = flightInfo.Find("DepartureTimeValueText").GetComponent<TextMeshProUGUI>();
        flightInfo.Find("DepartureTimeIcon").GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
        serviceRoundIcon = flightInfo.Find("ServiceRoundIcon").GetComponent<Image>();
        refuelingIcon = flightInfo.Find("RefuelingIcon").GetComponent<Image>();
        baggageHandlingIcon = flightInfo.Find("BaggageHandlingIcon").GetComponent<Image>();
        cateringIcon = flightInfo.Find("CateringIcon").GetComponent<Image>();
        cabinCleaningIcon = flightInfo.Find("CabinCleaningIcon").GetComponent<Image>();
        deicingIcon = flightInfo.Find("DeicingIcon").GetComponent<Image>();
        pushbackIcon = flightInfo.Find("PushbackIcon").GetComponent<Image>();
        internationalIcon = flightInfo.Find("InternationalIcon").GetComponent<Image>();
        aircraftTypeIcon = flightInfo.Find("AircraftTypeIcon").GetComponent<Image>();
        statusValueText = flightInfo.Find("StatusValueText").GetComponent<TextMeshProUGUI>();
        flightFrequencyValueText = flightInfo.Find("FlightFrequencyValueText").GetComponent<TextMeshProUGUI>();

        // Paths with slashes let Find reach nested children below AircraftInfo in one call.
        aircraftModelValueText = aircraftInfo.Find("Info/Model/ModelValueText").GetComponent<TextMeshProUGUI>();
        aircraftManufacturerValueText = aircraftInfo.Find("Info/Manufacturer/ManufacturerValueText").GetComponent<TextMeshProUGUI>();
        aircraftWeightClassValueText = aircraftInfo.Find("Info/Weight/WeightClassValueText").GetComponent<TextMeshProUGUI>();
        aircraftStatusValueText = aircraftInfo.Find("Info/Status/StatusValueText").GetComponent<TextMeshProUGUI>();

        mapPlaceholderTransform = transform.Find("MapPlaceholder");

        goToAircraftButton.onClick.AddListener(GoToAircraft);
        rescheduleFlightButton.onClick.AddListener(RescheduleFlight);
        cancelFlightButton.onClick.AddListener(CancelFlight);
        // The close button clears the selection before hiding; HidePanel clears it again and also
        // unsubscribes from the time ticks.
        flightAllocationButtons.Find("CloseButton").GetComponent<Button>().onClick.AddListener(delegate
        {
            isSelected = false;
            HidePanel();
        });

        turnaroundServiceCompletedColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
        turnaroundServiceNotOrderedColor = Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray, 0.5f);

        // The whole panel starts inactive; the flight-slot load paths re-activate the GameObject
        // before they use it.
        Utils.AttemptEnableDisableGameObject(gameObject, false);
    }


    private void Start()
    {
        // The allocation buttons start hidden; UpdatePanel turns them on only for a planner
        // selection.
        Utils.AttemptEnableDisableGameObject(flightAllocationButtons.gameObject, false);
    }


    //Invoked from AircraftController
    public void LoadPanel(AircraftController aircraft)
    {
        // Sorting order 0 here and 2 in the flight-slot overload, so a panel opened from the
        // planner draws above one opened from the world.
        canvas.enabled = true;
        canvas.sortingOrder = 0;
        // Subscribing happens before the showUI check, so ticks arrive even when the UI is hidden;
        // NotifyMinuteHasPassed then refreshes only while the panel is active.
        Singleton<TimeController>.Instance.Subscribe(this);

        // With the UI hidden, nothing below runs: no flight is set and no panel is shown.
        if (UIController.showUI)
        {
            Utils.AttemptEnableDisableGameObject(aircraftInfo.gameObject, true);

            isSelectedFromWorld = true;

            flight = aircraft.FlightModel;
            positionUpdated = aircraft;
            highlighter = aircraft as IMultipleHighlightInvoker;
            updateTextFrequency = 1f;

            // A top-left pivot for the world overload, while the flight-slot overload uses a
            // centred pivot for its screen placement.
            rect.pivot = new Vector2(0, 1);

            Utils.AttemptEnableDisableGameObject(linkRight.gameObject, false);
            Utils.AttemptEnableDisableGameObject(linkLeft.gameObject, false);

            Utils.AttemptEnableDisableGameObject(followButton.gameObject, true);
            // Old listeners are removed first so repeated loads do not stack, and each click
            // follows only the aircraft captured by the newest closure.
            followButton.onClick.RemoveAllListeners();
            followButton.onClick.AddListener(delegate
            {
                Singleton<CameraController>.Instance.SetTargetToFollow(true, aircraft);
            });

            ShowPanel(true);

            // An aircraft without a flight still shows the panel, but no route map is loaded.
            if (flight != null)
            {
                Singleton<MapController>.Instance.LoadMap(Enums.MapDisplayType.FlightPanel, mapPlaceholderTransform, mapSize, true);
                Singleton<MapController>.Instance.DisplayFlightRoute(flight.GetCurrentRoute());
            }
        }
    }


    //Invoked from FlightSlot
    public void LoadPanel(FlightSlotContainerUI flightSlotContainer)
    {
        // Container and flight are stored before the null check, so a slot without a flight still
        // overwrites the previous flight even though the panel is not shown.
        this.flightSlotContainer = flightSlotContainer;
        this.flight = flightSlotContainer.flight;

        if (flight == null)
        {
            return;
        }

        Utils.AttemptEnableDisableGameObject(gameObject, true);

        canvas.enabled = true;
        canvas.sortingOrder = 2;
        Singleton<TimeController>.Instance.Subscribe(this);

        Utils.AttemptEnableDisableGameObject(aircraftInfo.gameObject, false);

        isSelectedFromWorld = false;

        rect.pivot = new Vector2(0.5f, 0.5f);

        // Rescheduling is locked once the flight is activated.
        rescheduleFlightButton.interactable = !flight.isActivated;

        Utils.AttemptEnableDisableGameObject(followButton.gameObject, false);

        // The texts are filled before the panel is positioned and before the map loads.
        UpdatePanel();

        // Keeps the panel's vertical centre between 30% and 70% of the screen height; with a
        // height of 1080 the range is 324 to 756, so a slot at y 100 puts the panel at 324.
        float tempHeight = Utils.Clamp(flightSlotContainer.RectPosition.y, Screen.height * 0.3f, Screen.height - (Screen.height * 0.3f));

        //Position of x-axis.
        //Left node: Ok, proceed without changes.
        if (flightSlotContainer.RectPosition.x < (Screen.width / 2))
        {
            // A slot on the left half places the panel 24% of the screen width to its right; with
            // a width of 1920 a slot at x 400 puts the panel at x 860.8.
            rect.position = new Vector2(flightSlotContainer.RectPosition.x + (Screen.width * 0.24f), tempHeight);

            Utils.AttemptEnableDisableGameObject(linkRight.gameObject, false);
            Utils.AttemptEnableDisableGameObject(linkLeft.gameObject, true);
            // The link is drawn at the slot's right edge and at the slot's own height, not at the
            // clamped panel height, so it joins the slot to the panel.
            linkLeft.transform.position = new Vector2(flightSlotContainer.RightEdgeX, flightSlotContainer.RectPosition.y);
        }
        //Right node: Display info panel from the left instead.
        else
        {
            // A slot on the right half mirrors the placement, putting the panel 24% of the screen
            // width to its left and joining the link to the slot's left edge.
            rect.position = new Vector2(flightSlotContainer.RectPosition.x - (Screen.width * 0.24f), tempHeight);

            Utils.AttemptEnableDisableGameObject(linkLeft.gameObject, false);
            Utils.AttemptEnableDisableGameObject(linkRight.gameObject, true);
            linkRight.transform.position = new Vector2(flightSlotContainer.LeftEdgeX, flightSlotContainer.RectPosition.y);
        }

        Singleton<MapController>.Instance.LoadMap(Enums.MapDisplayType.FlightPanel, mapPlaceholderTransform, mapSize, true);
        // Uses the container's flight, which is the same object stored in flight above.
        Singleton<MapController>.Instance.DisplayFlightRoute(flightSlotContainer.flight.GetCurrentRoute());
    }


    /// <summary>
    /// Shows the panel after a short pause when a slot is picked from the planner.
    /// </summary>
    public void LoadPanelWithDelay(FlightSlotContainerUI flightSlotContainer)
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);
        // The GameObject must be active for StartCoroutine to run, but the canvas stays off so
        // nothing is seen until LoadPanel turns it back on.
        canvas.enabled = false;

        // A delayed load that is still waiting has its flag reset here before the new one starts.
        if (loadingInProgress)
        {
            StopCoroutine("ShowPanelWithDelay");
            loadingInProgress = false;
        }

        StartCoroutine(ShowPanelWithDelay(flightSlotContainer));
    }


    private IEnumerator ShowPanelWithDelay(FlightSlotContainerUI flightSlotContainer)
    {
        loadingInProgress = true;

        // WaitForSecondsRealtime counts unscaled time, so the 0.25 second delay passes even while
        // the game's time scale is zero.
        yield return new WaitForSecondsRealtime(0.25f);

        LoadPanel(flightSlotContainer);

        loadingInProgress = false;
    }


    /// <summary>
    /// Hides the panel and ends the minute updates that LoadPanel started.
    /// </summary>
    public override void HidePanel()
    {
        isSelected = false;

        base.HidePanel();
        Singleton<TimeController>.Instance.Unsubscribe(this);
    }


    public override void UpdatePanel()
    {
        // Without a flight the panel keeps whatever it showed before.
        if (flight == null)
        {
            return;
        }

        // Cancelling is only offered while the flight is not completed.
        cancelFlightButton.interactable = !flight.isCompleted;

        //Aircraft info
        aircraftTypeValueText.text = flight.aircraftTypeString;
        aircraftModelValueText.text = flight.aircraftModelNbr;
        aircraftManufacturerValueText.text = flight.aircraftManufacturer;
        // The weight-class enum is turned into a localized word through its generic key.
        aircraftWeightClassValueText.text = LocalizationManager.GetGenericKeyFromEnum<Enums.ThreeStepScale>(flight.weightClass, true);
        SetOrderedTurnaroundServicesIcon();

        // Resets the dialog colour to green on each update; the planner view later sets it to red
        // or white.
        flightDialogMessage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;

        // Go to aircraft is only clickable while an aircraft is assigned.
        goToAircraftButton.interactable = flight.AircraftIsAssigned;
        aircraftTypeIcon.sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.GetAircraftSizeIcon(flight.weightClass, flight.aircraftTypeString, flight.isHelicopter);

        // Only commercial flights can show the international icon; with realistic international
        // stands any international commercial flight shows it, otherwise only Large ones, so a
        // Medium international flight shows no icon.
        if (flight is CommercialFlightModel commercialFlight)
        {
            if (GameSettingManager.RealisticInternationalStands)
            {
                internationalIcon.enabled = AirTrafficController.IsInternational(commercialFlight);
            }
            else
            {
                internationalIcon.enabled = flight.weightClass == Enums.ThreeStepScale.Large ? AirTrafficController.IsInternational(commercialFlight) : false;
            }
        }
        else
        {
            internationalIcon.enabled = false;
        }

        //CurrentFlight info
        flightNbrText.text = flight.departureFlightNbr;
        // Each airport is written as name, upper-cased IATA code, city, country and continent,
        // separated by commas.
        Airport fromAirport = flight.GetCurrentRoute().FromAirport;
        Airport toAirport = flight.GetCurrentRoute().ToAirport;

        fromAirportValueText.text = fromAirport.airportName + " (" + fromAirport.airportIATACode.ToUpper() + "), " 
            + fromAirport.city.cityName + ", " 
            + fromAirport.CountryName + ", " 
            + fromAirport.Country.continent.continentName;

        toAirportValueText.text = toAirport.airportName + " (" + toAirport.airportIATACode.ToUpper() + "), " 
            + toAirport.city.cityName + ", " 
            + toAirport.CountryName + ", " 
            + toAirport.Country.continent.continentName;

        // Hours and minutes of the turnaround go in as separate variables, with the minutes
        // zero-padded, so 1 h 5 min becomes "1" and "05".
        turnaroundTimeValueText.text = LocalizationManager.GetLocalizedValueVariables("FlightInformationDisplayUI.cs.key.62",
            new[] { flight.TurnaroundTime.Hours.ToString(), Utils.AddZeroPad(flight.TurnaroundTime.Minutes) });

        // Allocated flights get live times and status; unallocated ones get placeholder texts from
        // the planner view.
        if (flight.isAllocated)
        {
            SetDisplayAsFlightInWorld(flight);
        }
        else
        {
            SetDisplayAsFlightPlanner(flight);
        }

        // The allocation buttons appear only for a planner selection, never for a panel opened
        // from the world.
        Utils.AttemptEnableDisableGameObject(flightAllocationButtons.gameObject, (!isSelectedFromWorld && isSelected));
    }


    /// <summary>
    /// Fills the status, times, airline and passenger fields for a flight that has been allocated.
    /// </summary>
    private void SetDisplayAsFlightInWorld(FlightModel flight)
    {
        if (flight == null)
        {
            HidePanel();
        }

        // The status line is a localized prefix followed by the status message from the air
        // traffic controller.
        statusValueText.text = LocalizationManager.GetLocalizedValue("JobTasksPanelUI.cs.key.28") + " " + Singleton<AirTrafficController>.Instance.GetFlightStatus(flight).statusMessage;

        // Both times follow the player's AM/PM setting.
        arrivalTimeValueText.text = Utils.GetTimeBasedOnUnitSystem(flight.arrivalTimeDT, GameSettingManager.AmPM, false);
        departureTimeValueText.text = Utils.GetTimeBasedOnUnitSystem(flight.departureTimeDT, GameSettingManager.AmPM, false);

        if (flight.flightType == Enums.FlightType.Commercial)
        {
            CommercialFlightModel temp = flight as CommercialFlightModel;

            // An airline that is missing shows a question mark logo and a generic name instead of
            // failing.
            airlineLogo.sprite = temp.Airline != null ? temp.Airline.BusinessLogoInv : SingletonNonDestroy<DataPlaceholderUI>.Instance.UIQuestionMark;
            // The time until activation is measured against continuous game time and is only shown
            // while the flight is not yet activated.
            TimeSpan timeUntilActivation = temp.TimeUntilFlightActivation(Singleton<TimeController>.Instance.GetCurrentContinuousTime());
            fullAirlineName.text = temp.Airline != null ? temp.Airline.businessName : LocalizationManager.GetLocalizedValue("AssetUI.cs.key.18");
            // Unlike the turnaround time, the minutes here are not zero-padded.
            flightDialogMessage.text = flight.isActivated ?
                LocalizationManager.GetLocalizedValue("FlightInformationDisplayUI.cs.key.66") :
                LocalizationManager.GetLocalizedValueVariables("FlightInformationDisplayUI.cs.key.67",
                new[] { timeUntilActivation.Hours.ToString(), timeUntilActivation.Minutes.ToString() });
            flightFrequencyValueText.text = LocalizationManager.GetLocalizedValue("FlightInformationDisplayUI.cs.key.70");
            expectedArrivingPassengersValueText.text = temp.currentTotalNbrOfArrivingPassengers.ToString();
            expectedDepartingPassengersValueText.text = temp.currentTotalNbrOfDepartingPassengers.ToString();

        }
        else if (flight.flightType == Enums.FlightType.GeneralAviation)
        {
            // General aviation flights have no airline or passenger counts, so fixed texts are
            // shown and the dialog is always the activated message in green.
            airlineLogo.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.gaLogo;
            fullAirlineName.text = LocalizationManager.GetLocalizedValue("FlightInformationDisplayUI.cs.key.75");
            expectedArrivingPassengersValueText.text = "N/A";
            expectedDepartingPassengersValueText.text = "N/A";
            flightFrequencyValueText.text = LocalizationManager.GetLocalizedValue("FlightInformationDisplayUI.cs.key.71");
            flightDialogMessage.text = LocalizationManager.GetLocalizedValue("FlightInformationDisplayUI.cs.key.66");
            flightDialogMessage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
        }

        // The aircraft status is read only when the flight reports an assigned aircraft and the
        // reference is set.
        if (flight.AircraftIsAssigned && flight.Aircraft != null)
        {
            aircraftStatusValueText.text = flight.Aircraft.GetAircraftStatus();
        }
        else
        {
            aircraftStatusValueText.text = LocalizationManager.GetLocalizedValue("FlightInformationDisplayUI.cs.key.88");
        }
    }


    /// <summary>
    /// Fills the placeholder texts for a flight that is not yet allocated; only commercial flights
    /// are handled, so other types keep the texts from the previous update.
    /// </summary>
    private void SetDisplayAsFlightPlanner(FlightModel flight)
    {
        if (flight.flightType == Enums.FlightType.Commercial)
        {
            CommercialFlightModel temp = flight as CommercialFlightModel;


            // A canceled flight gets a red message; any other flight gets a white one.
            if (flight.isCanceled)
            {
                flightDialogMessage.text = LocalizationManager.GetLocalizedValue("FlightInformationDisplayUI.cs.key.90");
                flightDialogMessage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            }
            else
            {
                flightDialogMessage.text = LocalizationManager.GetLocalizedValue("FlightInformationDisplayUI.cs.key.91");
                flightDialogMessage.color = Color.white;
            }

            airlineLogo.sprite = temp.Airline != null ? temp.Airline.BusinessLogoInv : SingletonNonDestroy<DataPlaceholderUI>.Instance.UIQuestionMark;
            fullAirlineName.text = temp.Airline != null ? temp.Airline.businessName : LocalizationManager.GetLocalizedValue("AssetUI.cs.key.18");

            expectedArrivingPassengersValueText.text = temp.currentTotalNbrOfArrivingPassengers.ToString();

            // Arrival and departure both show the same localized placeholder because this view is
            // only reached for unallocated flights.
            arrivalTimeValueText.text = LocalizationManager.GetLocalizedValue("FlightInformationDisplayUI.cs.key.93");
            SetOrderedTurnaroundServicesIcon();
            departureTimeValueText.text = LocalizationManager.GetLocalizedValue("FlightInformationDisplayUI.cs.key.93");

            expectedDepartingPassengersValueText.text = temp.currentTotalNbrOfDepartingPassengers.ToString();

            statusValueText.text = LocalizationManager.GetLocalizedValue("FlightInformationDisplayUI.cs.key.96");
            aircraftStatusValueText.text = LocalizationManager.GetLocalizedValue("AssetUI.cs.key.18");
        }
    }

    /// <summary>
    /// Colours each service icon dim gray when the service was not requested, white when it is
    /// requested but pending, and light green when it is completed.
    /// </summary>
    private void SetOrderedTurnaroundServicesIcon()
    {
        //Ramp agent service
        serviceRoundIcon.color = flight.rampAgentServiceRequested ? (flight.rampAgentServiceCompleted ? turnaroundServiceCompletedColor : Color.white) : turnaroundServiceNotOrderedColor;

        //Refueling
        refuelingIcon.color = flight.refuelingRequested ? (flight.refuelingCompleted ? turnaroundServiceCompletedColor : Color.white) : turnaroundServiceNotOrderedColor;

        //Baggage
        baggageHandlingIcon.color = flight.cargoUnloadingRequested && flight.cargoLoadingRequested ? (
            flight.cargoUnloadingCompleted && flight.cargoLoadingCompleted ? turnaroundServiceCompletedColor : Color.white) 
            : turnaroundServiceNotOrderedColor;

        //Catering
        cateringIcon.color = flight.cateringServiceRequested ? (flight.cateringServiceCompleted ? turnaroundServiceCompletedColor : Color.white) : turnaroundServiceNotOrderedColor;

        //Cabin cleaning
        cabinCleaningIcon.color = flight.cabinCleaningServiceRequested ? (flight.cabinCleaningServiceCompleted ? turnaroundServiceCompletedColor : Color.white ) : turnaroundServiceNotOrderedColor;

        //Pushback
        pushbackIcon.color = flight.pushbackRequested ? (flight.pushbackCompleted ? turnaroundServiceCompletedColor : Color.white) : turnaroundServiceNotOrderedColor;

        //Deicing
        deicingIcon.color = flight.Aircraft?.DeicingStand != null ? (flight.Aircraft.am.hasBeenDeiced ? turnaroundServiceCompletedColor : Color.white) : turnaroundServiceNotOrderedColor;

    }


    /// <summary>
    /// Closes the planner and this panel before handing control to the aircraft.
    /// </summary>
    private void GoToAircraft()
    {
        if (flight != null && flight.AircraftIsAssigned)
        {
            FlightPlannerPanelUI.Instance.ShowHidePanel(false);
            HidePanel();
            flight.Aircraft.InvokeInvestigationState();
        }
    }


    /// <summary>
    /// Acts through the slot container from the flight-slot overload, which is the only mode where
    /// the allocation buttons are shown.
    /// </summary>
    public void RescheduleFlight()
    {
        flightSlotContainer.RescheduleFlightPlan();
        HidePanel();
    }

    /// <summary>
    /// A flight with an assigned aircraft only gets an information message and is not cancelled;
    /// otherwise a question is asked, with different wording for activated and not-yet-activated
    /// flights, and both answers go to CancelFlightCallback.
    /// </summary>
    public void CancelFlight()
    {
        if (flight != null)
        {
            if (flight.AircraftIsAssigned)
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValueVariables(
                    "FlightInformationDisplayUI.cs.key.102", new[] { flight.departureFlightNbr }),
                    false, TextAlignmentOptions.Center);
                    
            }
            else
            {
                if(flight.isActivated)
                {
                    DialogPanel.Instance.ShowQuestionPanel(CancelFlightCallback, 
                        LocalizationManager.GetLocalizedValueVariables("FlightInformationDisplayUI.cs.key.103", new[] { flight.departureFlightNbr }),
                        true, false, false);
                }
                else
                {
                    DialogPanel.Instance.ShowQuestionPanel(CancelFlightCallback,
                        LocalizationManager.GetLocalizedValueVariables("FlightInformationDisplayUI.cs.key.104", new[] { flight.departureFlightNbr }),
                        true, false, false);
                }
            }
        }
        else
        {
            // With no flight there is nothing to cancel, so the panel simply closes.
            HidePanel();
        }
    }


    /// <summary>
    /// Runs only after the question panel is answered, and does nothing when the answer is no.
    /// </summary>
    private void CancelFlightCallback(bool confirmation)
    {
        if (confirmation)
        {
            flightSlotContainer.CancelFlightPlan();
            HidePanel();
        }
    }


    /// <summary>
    /// Called by TimeController each in-game minute while subscribed; a panel that is not active in
    /// the hierarchy is skipped.
    /// </summary>
    public void NotifyMinuteHasPassed()
    {
        if (gameObject.activeInHierarchy)
        {
            UpdatePanel();
        }

    }

}
