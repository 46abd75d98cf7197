/*
 * Drives the in-game top and bottom HUD bars. InitializePanel finds every button, text and rating
 * widget by child name, colors them, wires click listeners to the game's controller singletons,
 * subscribes to time and progression events and fills every display once. After that, minute,
 * five-minute and day notifications refresh the clock, date, weather, statistics, ratings and
 * email count, while other systems push funds, balance and status changes through the public
 * Update and Add methods. Floating funds texts come from a pool, move each frame in Update and go
 * back to the pool when done. The statistics and ratings pop-ups exclude one another and close
 * when the pointer leaves the UI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Singleton HUD controller that is also a time and progression observer. InitializePanel registers
/// it with TimeController for minute, five-minute and day ticks and with ProgressionManager for
/// completed projects, so none of the Notify methods can fire before that call.
/// </summary>
public class InteractionPanelUI : Singleton<InteractionPanelUI>, IObserverMinutesTimeInstant, IObserverFiveMinutesTime, IObserverDaysTime, IObserverCompletedProject
{
    /// <summary>
    /// Size of an unselected build button. SetBuildButtonAsSelected enlarges it by 1.15 to 57.5 x
    /// 43.125, and ResetAllBuildButtons restores it.
    /// </summary>
    private Vector2 buildButtonSize = new(50f, 37.5f);
    /// <summary>
    /// Prefix placed before the hourly balance when the balance is zero or the game runs in full
    /// sandbox mode.
    /// </summary>
    private readonly string noChange = "+/-";

    /// <summary>
    /// ShowHidePanel compares this flag with the requested status to decide whether to switch the
    /// game object on or off.
    /// </summary>
    public bool isDisplayed;

    /// <summary>
    /// Handed to the PoolHandler as its parent transform when the pool is built in InitializePanel.
    /// </summary>
    public Transform fundsUpdateTransform; //position where funds-updates start

    /// <summary>
    /// Passed to every FundsTextContainer.SetContainer call when a funds text is taken from the
    /// pool.
    /// </summary>
    public Transform defaultFundsTransform; //the container we want to move

    public Transform colorPickerPositionTransform;

    /// <summary>
    /// InitializePanel finds and hides the three notification icons. Their parents are the flight
    /// planner, flight process and airport status buttons, and the listeners for those buttons are
    /// attached through these icons.
    /// </summary>
    [HideInInspector]
    public Transform flightPlannerNotificationIcon;
    [HideInInspector]
    public Transform flightProcessNotificationIcon;
    [HideInInspector]
    public Transform airportStatusNotificationIcon;

    /// <summary>
    /// All fifteen build buttons in declaration order, filled in InitializePanel.
    /// ResetAllBuildButtons uses this array to recolor them in one loop.
    /// </summary>
    private Button[] buildButtons;
    private Button terminalObjectsButton;
    private Button zonesAndRoomsButton;
    private Button aircraftInfrastructureButton;
    private Button infrastructureAndTransportationButton;
    private Button conveyorBeltSystemButton;
    private Button staffButton;
    private Button desksButton;
    private Button securityButton;
    private Button bathroomButton;
    private Button shopRoomButton;
    private Button foodRoomButton;
    private Button airlineLoungeButton;
    private Button seatingButton;
    private Button decorationButton;
    private Button templatesButton;

    /// <summary>
    /// Cached RectTransforms of the build buttons, so selection and reset can change sizeDelta
    /// without another GetComponent call.
    /// </summary>
    private RectTransform terminalObjectsRect;
    private RectTransform zonesAndRoomsRect;
    private RectTransform aircraftInfrastructureRect;
    private RectTransform infrastructureAndTransportationRect;
    private RectTransform conveyorBeltSystemRect;
    private RectTransform staffRect;
    private RectTransform desksRect;
    private RectTransform securityRect;
    private RectTransform bathroomRect;
    private RectTransform shopRoomRect;
    private RectTransform foodRoomRect;
    private RectTransform airlineLoungeRect;
    private RectTransform seatingRect;
    private RectTransform decorationRect;
    private RectTransform templatesRect;

    private Button pauseTimeButton;
    private Button normalTimeButton;
    private Button doubleTimeButton;
    private Button tripleTimeButton;
    private Button nextDayButton;

    private TextMeshProUGUI timeText;
    private TextMeshProUGUI weekdayText;
    private TextMeshProUGUI dateText;
    /// <summary>
    /// Bubble effect on the time display, started and stopped only through
    /// EnableDisableTimeTextZoomEffect.
    /// </summary>
    private BubbleEffectHandler timeTextZoomInOutEffect;
    /// <summary>
    /// Bubble effect on the template button, started by BubbleTemplateButton.
    /// </summary>
    private BubbleEffectHandler2 templateButtonBubble;

    private Image seasonIcon;
    private Image currentWeatherIcon;
    private TextMeshProUGUI currentWeatherSummaryText;

    private Button toggleZonesOverlayButton;
    private Button toggleRoomOverlayButton;
    private Button toggleTaxiNodesOverlayButton;
    private Button toggleQueueOverlayButton;
    private Button toggleConveyorBeltDirectionArrowOverlaysButton;
    private Button toggleTerminalOverlayButton;

    /// <summary>
    /// Number format based on the invariant culture with a space as group separator, built in
    /// InitializePanel.
    /// </summary>
    private NumberFormatInfo numberFormat;

    private TextMeshProUGUI totalFundsText;
    private TextMeshProUGUI hourlyBalanceText;
    private Image hourlyBalanceImage;
    private Button fundsButton;

    private TextMeshProUGUI unreadEmailsText;
    private Image emailIcon;
    private Image airportStatusIcon;

    public Transform heatmapsModePanel;
    public Transform analysisModePanel;
    public Transform securityPatrolPanel;
    public Transform templateModePanel;

    /// <summary>
    /// ToggleColorModePanel hands this object's PlaceableObject component to the color picker.
    /// </summary>
    public GameObject placeHolder;
    [HideInInspector]
    public TextMeshProUGUI floorText;

    private TextMeshProUGUI passengersAtAirportValueText;
    private TextMeshProUGUI employeesAtAirportValueText;
    private TextMeshProUGUI cargoInConveyorBeltSystemValueText;
    private TextMeshProUGUI aircraftAtAirportValueText;
    private TextMeshProUGUI vehiclesAtAirportValueText;

    /// <summary>
    /// Strip of compact rating icons in the bottom bar. ratingsPanel is the detailed pop-up that
    /// ShowRatingsPanel places next to the chosen icon.
    /// </summary>
    private RectTransform ratingsDisplay;
    private RectTransform ratingsPanel;
    private GameObject GARatingsDisplay;
    private GameObject airlineRatingsDisplay;
    private GameObject passengerRatingsDisplay;
    private GameObject securityRatingsDisplay;
    private GameObject airportRatingsDisplay;
    /// <summary>
    /// Children of ratingsPanel whose names contain Spacer. ShowRatingsPanel shows them only in the
    /// full airport view.
    /// </summary>
    private List<Transform> spacers;
    /// <summary>
    /// Backgrounds behind the current and average rating columns. UpdateRatingsPanel tints them
    /// from a rating value at 10 percent opacity.
    /// </summary>
    private Image currentRatingsContainer;
    private Image averageRatingsContainer;

    //persistent ratings-displays
    private RatingContainerUI persistentGARating;
    private RatingContainerUI persistentAirlineRating;
    private RatingContainerUI persistentPassengerRating;
    private RatingContainerUI persistentSecurityRating;
    /// <summary>
    /// Shows the overall airport rating, or the current GA rating when only GA ratings are updated.
    /// EnableDisableNonGARatingContainers does not disable this persistent icon.
    /// </summary>
    private RatingContainerUI persistentAirportRating;

    //ga ratings panel containers
    private RatingContainerUI GAInfraQualityRating;
    private RatingContainerUI GAInfraCostRating;
    private RatingContainerUI GAServicesOfferedRating;
    private RatingContainerUI GAGoodsCostRating;
    private RatingContainerUI GAArrivalTimeRating;
    private RatingContainerUI GADepartureTimeRating;

    /// <summary>
    /// Summary containers of the GA column. Current and average values come from separate rating
    /// types.
    /// </summary>
    private RatingContainerUI currentGARating;
    private RatingContainerUI averageGARating;

    //airline ratings panel containers
    private RatingContainerUI airlineInfraQualityRating;
    private RatingContainerUI airlineInfraCostRating;
    private RatingContainerUI airlineServicesOfferedRating;
    private RatingContainerUI airlineGoodsCostRating;
    private RatingContainerUI airlineArrivalTimeRating;
    private RatingContainerUI airlineDepartureTimeRating;
    private RatingContainerUI airlineBaggageLoadedRating;
    private RatingContainerUI airlineBaggageUnloadedRating;

    private RatingContainerUI currentAirlineRating;
    private RatingContainerUI averageAirlineRating;

    //passenger ratings panel containers
    private RatingContainerUI passengerQualityRating;
    private RatingContainerUI passengerCleanlinessRating; 
    private RatingContainerUI passengerCostRating;
    private RatingContainerUI passengerAmenitiesAvailableRating;
    private RatingContainerUI passengerStaffTreatmentRating;
    private RatingContainerUI passengerTimeSpentRating;
    /// <summary>
    /// UpdateRatingsPanel fills this from the PassengerDelaysRating type.
    /// </summary>
    private RatingContainerUI passengerBoardedOnTimeRating;
    private RatingContainerUI passengerDistanceWalkedRating;

    private RatingContainerUI currentPassengerRating;
    private RatingContainerUI averagePassengerRating;

    //security ratings panel containers
    private RatingContainerUI operationalSafetyRating;
    private RatingContainerUI securityStaffSkillRating;
    private RatingContainerUI cargoScannedSecurityTierIRating;
    private RatingContainerUI cargoScannedSecurityTierIIRating;
    private RatingContainerUI cargoScannedSecurityTierIIIRating;
    private RatingContainerUI cargoCorrectlyDestroyedRating;

    private RatingContainerUI currentSecurityRating;
    private RatingContainerUI averageSecurityRating;

    //airport ratings panel containers
    private RatingContainerUI currentAirportRating;
    private RatingContainerUI averageAirportRating;

    //statistics panels
    private WorkForceStatisticsPanel employeeStatisticsPanel; 
    private WorkForceStatisticsPanel vehicleStatisticsPanel;
    private PassengerStatisticsPanel passengerStatisticsPanel; 
    private BaggageStatistics baggageStatisticsPanel; 
    private AircraftStatisticsPanel aircraftStatisticsPanel;

    //work force load notifications
    private Transform employeeWorkLoadNotification;
    private Transform vehicleWorkLoadNotification;

    public GameObject fundsText;
    /// <summary>
    /// Source of FundsTextContainer objects. Every container taken by an AddFundsText method either
    /// joins currentlyDisplayedFunds or goes straight back into the pool.
    /// </summary>
    private PoolHandler<FundsTextContainer> pool;
    /// <summary>
    /// Containers that Update animates each frame until they report ShouldReset.
    /// </summary>
    public List<FundsTextContainer> currentlyDisplayedFunds = new List<FundsTextContainer>();
    /// <summary>
    /// Containers marked finished during the current Update pass. They are removed only after the
    /// loop, so the list being iterated is not changed mid-loop.
    /// </summary>
    public List<FundsTextContainer> displayedFundsToRemove = new List<FundsTextContainer>();

    /// <summary>
    /// Set by the first minute notification. Until then Update does not close the statistics and
    /// ratings pop-ups when the pointer leaves the UI.
    /// </summary>
    private bool firstUpdated = false;
    /// <summary>
    /// Set when the walkable heatmap is switched on. It copies
    /// TutorialController.canChangeHeatmapStatus at that moment rather than a plain true.
    /// </summary>
    [HideInInspector]
    public bool hasOpenedHeatmaps = false;


    /// <summary>
    /// Forwards to the Singleton base Awake. All lookups and wiring wait for InitializePanel.
    /// </summary>
    private void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Must run once before the panel is used. It fills every field by walking the child hierarchy
    /// with exact names: a renamed child makes Find return null, and the GetComponent call that
    /// follows then throws. Listeners are attached after all lookups. Observer subscriptions come
    /// last, so no time or project callback can reach a field that is still null. It ends by
    /// drawing the clock, date, weather, statistics, email and ratings once.
    /// </summary>
    public void InitializePanel()
    {
        // Palette singleton. Its yellow, dark gray and gray entries give the icons, buttons and
        // light panels below their colors.
        DataPlaceholderColors colors = SingletonNonDestroy<DataPlaceholderColors>.Instance;

        //find all panels
        Transform topPanel = transform.Find("TopPanel");
        Transform bottomPanel = transform.Find("BottomPanel");
       
        // Icons are yellow, dark buttons use PanelDarkGray, and light panel buttons use PanelGray.
        // UpdateOverlayButtonSelection uses PanelGray again as the off color of the overlay
        // buttons.
        Color iconMarkingsColor = colors.airportCEOYellow;
        Color buttonColor = colors.PanelDarkGray;
        Color whitePanelColor = colors.PanelGray;

        // The four mode panels are stored in public fields, so ExtraPanelOpen and the OpenHide
        // methods can test and switch them later.
        analysisModePanel = topPanel.Find("AnalysisModePanel");
        securityPatrolPanel = topPanel.Find("SecurityPatrolPanel");
        templateModePanel = topPanel.Find("TemplateModePanel");
        heatmapsModePanel = topPanel.Find("HeatmapsPanel");

        //add assets to elements during initialization
        Button btn = topPanel.Find("LeftPanelButtons").Find("FlightPlannerButton").GetComponent<Button>();
        btn.targetGraphic.color = buttonColor;
        btn.transform.Find("Icon").GetComponent<Image>().color = iconMarkingsColor;

        btn = topPanel.Find("LeftPanelButtons").Find("FlightProcessPanelButton").GetComponent<Button>();
        btn.targetGraphic.color = buttonColor;
        btn.transform.Find("Icon").GetComponent<Image>().color = iconMarkingsColor;

        btn = topPanel.Find("RightPanelButtons").Find("ManagementPanelButton").GetComponent<Button>();
        btn.targetGraphic.color = buttonColor;
        btn.transform.Find("Icon").GetComponent<Image>().color = iconMarkingsColor;

        // Notification badges start hidden. The planner badge is green; the process and status
        // badges are red.
        flightPlannerNotificationIcon = topPanel.Find("LeftPanelButtons").Find("FlightPlannerButton").transform.Find("Notification"); 
        flightPlannerNotificationIcon.GetComponent<Image>().color = colors.green;
        flightPlannerNotificationIcon.gameObject.SetActive(false);

        flightProcessNotificationIcon = topPanel.Find("LeftPanelButtons").Find("FlightProcessPanelButton").transform.Find("Notification"); 
        flightProcessNotificationIcon.GetComponent<Image>().color = colors.red;
        flightProcessNotificationIcon.gameObject.SetActive(false);

        //floor
        Transform upFloorButton = topPanel.Find("LeftPanelButtons").Find("FloorSwitchArea").Find("ShiftFloorUp");
        upFloorButton.GetComponent<Image>().color = buttonColor;
        // floorText is assigned only a few lines further down. This works because the lambda reads
        // the field when clicked, not when it is created.
        upFloorButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            floorText.text = FloorManager.ChangeFloor(1).ToString();
        });

        Transform downFloorButton = topPanel.Find("LeftPanelButtons").Find("FloorSwitchArea").Find("ShiftFloorDown");
        downFloorButton.GetComponent<Image>().color = buttonColor;
        downFloorButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            floorText.text = FloorManager.ChangeFloor(-1).ToString();
        });

        floorText = topPanel.Find("LeftPanelButtons").Find("FloorSwitchArea").Find("FloorText").GetComponent<TextMeshProUGUI>();

        //build panel
        terminalObjectsButton = topPanel.Find("BuildButtons").Find("TerminalObjectsButton").GetComponent<Button>();
        terminalObjectsRect = terminalObjectsButton.GetComponent<RectTransform>();

        zonesAndRoomsButton = topPanel.Find("BuildButtons").Find("ZonesAndRoomsButton").GetComponent<Button>();
        zonesAndRoomsRect = zonesAndRoomsButton.GetComponent<RectTransform>();

        aircraftInfrastructureButton = topPanel.Find("BuildButtons").Find("AircraftInfrastructureButton").GetComponent<Button>();
        aircraftInfrastructureRect = aircraftInfrastructureButton.GetComponent<RectTransform>();

        infrastructureAndTransportationButton = topPanel.Find("BuildButtons").Find("InfrastructureAndTransportationButton").GetComponent<Button>();
        infrastructureAndTransportationRect = infrastructureAndTransportationButton.GetComponent<RectTransform>();

        conveyorBeltSystemButton = topPanel.Find("BuildButtons").Find("ConveyorBeltSystemButton").GetComponent<Button>();
        conveyorBeltSystemRect = conveyorBeltSystemButton.GetComponent<RectTransform>();

        staffButton = topPanel.Find("BuildButtons").Find("StaffButton").GetComponent<Button>();
        staffRect = staffButton.GetComponent<RectTransform>();

        desksButton = topPanel.Find("BuildButtons").Find("DesksButton").GetComponent<Button>();
        desksRect = desksButton.GetComponent<RectTransform>();

        securityButton = topPanel.Find("BuildButtons").Find("SecurityButton").GetComponent<Button>();
        securityRect = securityButton.GetComponent<RectTransform>();

        bathroomButton = topPanel.Find("BuildButtons").Find("BathroomButton").GetComponent<Button>();
        bathroomRect = bathroomButton.GetComponent<RectTransform>();

        shopRoomButton = topPanel.Find("BuildButtons").Find("ShopRoomButton").GetComponent<Button>();
        shopRoomRect = shopRoomButton.GetComponent<RectTransform>();

        foodRoomButton = topPanel.Find("BuildButtons").Find("FoodRoomButton").GetComponent<Button>();
        foodRoomRect = foodRoomButton.GetComponent<RectTransform>();

        airlineLoungeButton = topPanel.Find("BuildButtons").Find("AirlineLoungeButton").GetComponent<Button>();
        airlineLoungeRect = airlineLoungeButton.GetComponent<RectTransform>();

        seatingButton = topPanel.Find("BuildButtons").Find("SeatingButton").GetComponent<Button>();
        seatingRect = seatingButton.GetComponent<RectTransform>();

        decorationButton = topPanel.Find("BuildButtons").Find("DecorationButton").GetComponent<Button>();
        decorationRect = decorationButton.GetComponent<RectTransform>();

        templatesButton = topPanel.Find("BuildButtons").Find("TemplateButton").GetComponent<Button>();
        templatesRect = templatesButton.GetComponent<RectTransform>();
        // GetComponentInChildren checks the template button itself first and then its children for
        // the bubble effect.
        templateButtonBubble = templatesButton.transform.GetComponentInChildren<BubbleEffectHandler2>();

        // Only ResetAllBuildButtons iterates this array, and it gives every entry the same color
        // block, so the order of entries does not change any result.
        buildButtons = new Button[15] { terminalObjectsButton, zonesAndRoomsButton, aircraftInfrastructureButton, infrastructureAndTransportationButton, conveyorBeltSystemButton, staffButton, desksButton, securityButton,
        bathroomButton, shopRoomButton, foodRoomButton, airlineLoungeButton, seatingButton, decorationButton, templatesButton};

        //time panel
        Transform timeControl = bottomPanel.Find("LeftPanelButtons").Find("TimeControl");
        timeControl.GetComponent<Image>().color = buttonColor;

        pauseTimeButton = timeControl.Find("PauseTimeButton").GetComponent<Button>();
        normalTimeButton = timeControl.Find("NormalTimeButton").GetComponent<Button>();
        doubleTimeButton = timeControl.Find("DoubleTimeButton").GetComponent<Button>();
        tripleTimeButton = timeControl.Find("TripleTimeButton").GetComponent<Button>();
        nextDayButton = timeControl.Find("SkipToNextDayButton").GetComponent<Button>();
        UpdateTimeButtonColors();

        Transform timeDisplay = bottomPanel.Find("LeftPanelButtons").Find("TimeDisplay");
        timeDisplay.GetComponent<Image>().color = buttonColor;

        timeText = timeDisplay.Find("TimeText").GetComponent<TextMeshProUGUI>();
        timeText.color = colors.airportCEOYellow;
        weekdayText = timeDisplay.Find("WeekdayText").GetComponent<TextMeshProUGUI>();
        dateText = timeDisplay.Find("DateText").GetComponent<TextMeshProUGUI>();
        // GetComponentInChildren also matches a BubbleEffectHandler on the TimeDisplay object
        // itself.
        timeTextZoomInOutEffect = timeDisplay.GetComponentInChildren<BubbleEffectHandler>();

        //weather display
        Transform weatherDisplay = bottomPanel.Find("LeftPanelButtons").Find("WeatherDisplay");
        seasonIcon = weatherDisplay.Find("SeasonIcon").GetComponent<Image>();
        Button openCloseWeatherPanelBtn = weatherDisplay.GetComponent<Button>();
        openCloseWeatherPanelBtn.targetGraphic.color = whitePanelColor;
        currentWeatherIcon = weatherDisplay.Find("CurrentWeatherIcon").GetComponent<Image>();
        currentWeatherSummaryText = weatherDisplay.Find("CurrentWeatherSummaryText").GetComponent<TextMeshProUGUI>();

        //flight schedule
        Button openCloseFlightScheduleBtn = bottomPanel.Find("LeftPanelButtons").Find("FlightScheduleButton").GetComponent<Button>();
        // The flight schedule button only gets its color here; its listener further down toggles
        // the schedule panel in MainInteractionPanelUI.
        openCloseFlightScheduleBtn.targetGraphic.color = whitePanelColor;

        //overlay buttons
        Transform overlayButtons = bottomPanel.Find("OverlayButtons");

        toggleZonesOverlayButton = overlayButtons.Find("ToggleZonesOverlayButton").GetComponent<Button>();
        toggleZonesOverlayButton.targetGraphic.color = whitePanelColor;

        toggleRoomOverlayButton = overlayButtons.Find("ToggleRoomOverlayButton").GetComponent<Button>();
        toggleRoomOverlayButton.targetGraphic.color = whitePanelColor;

        toggleTaxiNodesOverlayButton = overlayButtons.Find("ToggleTaxiNodesOverlayButton").GetComponent<Button>();
        toggleTaxiNodesOverlayButton.targetGraphic.color = whitePanelColor;

        // The queue overlay button is looked up under the child named ToggleZonesButton.
        toggleQueueOverlayButton = overlayButtons.Find("ToggleZonesButton").GetComponent<Button>(); ;
        toggleQueueOverlayButton.targetGraphic.color = whitePanelColor;

        toggleConveyorBeltDirectionArrowOverlaysButton = overlayButtons.Find("ToggleConveyorBeltDirectionArrowOverlaysButton").GetComponent<Button>(); ;
        toggleConveyorBeltDirectionArrowOverlaysButton.targetGraphic.color = whitePanelColor;

        toggleTerminalOverlayButton = overlayButtons.Find("ToggleTerminalButton").GetComponent<Button>();
        toggleTerminalOverlayButton.targetGraphic.color = whitePanelColor;

        //email
        Button emailButton = bottomPanel.Find("RightPanelButtons").Find("EmailButton").GetComponent<Button>();
        emailButton.targetGraphic.color = buttonColor;

        unreadEmailsText = emailButton.transform.GetComponentInChildren<TextMeshProUGUI>();
        emailIcon = emailButton.transform.Find("Image").GetComponent<Image>();

        //funds display
        Transform fundsDisplay = bottomPanel.Find("RightPanelButtons").Find("FundsDisplay");
        // The funds display is itself a button. UpdateTotalFundsText recolors it light red when
        // funds drop below zero.
        fundsButton = fundsDisplay.GetComponent<Button>();
        fundsButton.targetGraphic.color = buttonColor;

        totalFundsText = fundsDisplay.Find("TotalFundsText").GetComponent<TextMeshProUGUI>();
        hourlyBalanceText = fundsDisplay.Find("HourlyBalanceText").GetComponent<TextMeshProUGUI>();
        hourlyBalanceImage = fundsDisplay.Find("HourlyBalanceImage").GetComponent<Image>();

        // CultureInfo.InvariantCulture.NumberFormat is read-only, so it is cloned before the group
        // separator changes; setting the separator on the original would throw.
        numberFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        numberFormat.NumberGroupSeparator = " ";

        //statistics display
        Transform airportStatusDisplay = bottomPanel.Find("RightPanelButtons").Find("AirportStatusDisplay");
        Button airportStatusInfoBtn = airportStatusDisplay.GetComponent<Button>();
        airportStatusInfoBtn.targetGraphic.color = buttonColor;

        airportStatusIcon = airportStatusDisplay.Find("StatusIcon").GetComponent<Image>();

        // Red badge on the status display, hidden at start.
        airportStatusNotificationIcon = airportStatusDisplay.Find("Notification");
        airportStatusNotificationIcon.GetComponent<Image>().color = colors.red;
        airportStatusNotificationIcon.gameObject.SetActive(false);

        Transform statisticsAndRatingsDisplay = bottomPanel.Find("StatisticsAndRatingsDisplay");

        // The first TextMeshProUGUI found in each statistics display becomes its value text, which
        // UpdateStatisticsDisplay writes every five game minutes.
        passengersAtAirportValueText = statisticsAndRatingsDisplay.Find("PassengersStatisticsDisplay").GetComponentInChildren<TextMeshProUGUI>();
        statisticsAndRatingsDisplay.Find("PassengersStatisticsDisplay").GetComponent<Image>().color = buttonColor;

        employeesAtAirportValueText = statisticsAndRatingsDisplay.Find("EmployeesStatisticsDisplay").GetComponentInChildren<TextMeshProUGUI>();
        statisticsAndRatingsDisplay.Find("EmployeesStatisticsDisplay").GetComponent<Image>().color = buttonColor;

        cargoInConveyorBeltSystemValueText = statisticsAndRatingsDisplay.Find("ConveyorBeltSystemStatisticsDisplay").GetComponentInChildren<TextMeshProUGUI>();
        statisticsAndRatingsDisplay.Find("ConveyorBeltSystemStatisticsDisplay").GetComponent<Image>().color = buttonColor;

        aircraftAtAirportValueText = statisticsAndRatingsDisplay.Find("AircraftAtAirportStatisticsDisplay").GetComponentInChildren<TextMeshProUGUI>();
        statisticsAndRatingsDisplay.Find("AircraftAtAirportStatisticsDisplay").GetComponent<Image>().color = buttonColor;

        vehiclesAtAirportValueText = statisticsAndRatingsDisplay.Find("VehiclesAtAirportStatisticsDisplay").GetComponentInChildren<TextMeshProUGUI>();
        statisticsAndRatingsDisplay.Find("VehiclesAtAirportStatisticsDisplay").GetComponent<Image>().color = buttonColor;

        // Compact rating icons in the bottom bar. Each is a RatingContainerUI that
        // UpdateRatingsDisplay colors.
        ratingsDisplay = statisticsAndRatingsDisplay.Find("RatingsDisplay").GetComponent<RectTransform>();
        ratingsDisplay.GetComponent<Image>().color = buttonColor;
        persistentGARating = ratingsDisplay.Find("CurrentGARatingIcon").GetComponent<RatingContainerUI>();
        persistentAirlineRating = ratingsDisplay.Find("CurrentAirlineRatingIcon").GetComponent<RatingContainerUI>();
        persistentPassengerRating = ratingsDisplay.Find("CurrentPassengerRatingIcon").GetComponent<RatingContainerUI>();
        persistentSecurityRating = ratingsDisplay.Find("CurrentSecurityRatingIcon").GetComponent<RatingContainerUI>();
        persistentAirportRating = ratingsDisplay.Find("CurrentAirportRatingIcon").GetComponent<RatingContainerUI>();

        // Detailed pop-up with one sub-panel per rating group, plus the airport summary, spacers
        // and an information button.
        ratingsPanel = statisticsAndRatingsDisplay.Find("RatingsPanel").GetComponent<RectTransform>();
        GARatingsDisplay = ratingsPanel.Find("GARatings").gameObject;
        airlineRatingsDisplay = ratingsPanel.Find("AirlineRatings").gameObject;
        passengerRatingsDisplay = ratingsPanel.Find("PassengerRatings").gameObject;
        securityRatingsDisplay = ratingsPanel.Find("SecurityRatings").gameObject;
        airportRatingsDisplay = ratingsPanel.Find("AirportRatings").gameObject;

        //spacers between airport ratings
        spacers = new List<Transform>();
        for (int i = 0; i < ratingsPanel.childCount; i++)
        {
            if (ratingsPanel.GetChild(i).name.Contains("Spacer"))
            {
                spacers.Add(ratingsPanel.GetChild(i));
            }
        }

        // Column backgrounds that UpdateRatingsPanel tints; they are separate from the
        // RatingContainerUI values.
        currentRatingsContainer = ratingsPanel.Find("CurrentRatingsContainer").GetComponent<Image>();
        averageRatingsContainer = ratingsPanel.Find("AverageRatingsContainer").GetComponent<Image>();
        // The GA and airline sub-panels share child names such as InfraQualityRating, so each
        // lookup goes through its own group transform.
        Transform GAPanel = ratingsPanel.Find("GARatings");
        GAInfraQualityRating = GAPanel.Find("InfraQualityRating").GetComponent<RatingContainerUI>();
        GAInfraCostRating = GAPanel.Find("InfraCostsRating").GetComponent<RatingContainerUI>();
        GAServicesOfferedRating = GAPanel.Find("ServicesOfferedRating").GetComponent<RatingContainerUI>();
        GAGoodsCostRating = GAPanel.Find("GoodsCostRating").GetComponent<RatingContainerUI>();
        GAArrivalTimeRating = GAPanel.Find("ArrivalTimeRating").GetComponent<RatingContainerUI>();
        GADepartureTimeRating = GAPanel.Find("DepartureTimeRating").GetComponent<RatingContainerUI>();
        currentGARating = GAPanel.Find("CurrentGARating").GetComponent<RatingContainerUI>();
        averageGARating = GAPanel.Find("AverageGARating").GetComponent<RatingContainerUI>();

        Transform airlinePanel = ratingsPanel.Find("AirlineRatings");
        airlineInfraQualityRating = airlinePanel.Find("InfraQualityRating").GetComponent<RatingContainerUI>();
        airlineInfraCostRating = airlinePanel.Find("InfraCostsRating").GetComponent<RatingContainerUI>();
        airlineServicesOfferedRating = airlinePanel.Find("ServicesOfferedRating").GetComponent<RatingContainerUI>();
        airlineGoodsCostRating = airlinePanel.Find("GoodsCostRating").GetComponent<RatingContainerUI>();
        airlineArrivalTimeRating = airlinePanel.Find("ArrivalTimeRating").GetComponent<RatingContainerUI>();
        airlineDepartureTimeRating = airlinePanel.Find("DepartureTimeRating").GetComponent<RatingContainerUI>();
        airlineBaggageLoadedRating = airlinePanel.Find("BaggageLoadedRating").GetComponent<RatingContainerUI>();
        airlineBaggageUnloadedRating = airlinePanel.Find("BaggageUnloadedRating").GetComponent<RatingContainerUI>();
        currentAirlineRating = airlinePanel.Find("CurrentAirlineRating").GetComponent<RatingContainerUI>();
        averageAirlineRating = airlinePanel.Find("AverageAirlineRating").GetComponent<RatingContainerUI>();

        // Passenger containers. BoardedOnTimeRating is later filled from the PassengerDelaysRating
        // type.
        Transform passengerPanel = ratingsPanel.Find("PassengerRatings");
        passengerQualityRating = passengerPanel.Find("QualityRating").GetComponent<RatingContainerUI>();
        passengerCleanlinessRating = passengerPanel.Find("CleanlinessRating").GetComponent<RatingContainerUI>();
        passengerCostRating = passengerPanel.Find("CostRating").GetComponent<RatingContainerUI>();
        passengerAmenitiesAvailableRating = passengerPanel.Find("AmenitiesAvailableRating").GetComponent<RatingContainerUI>();
        passengerStaffTreatmentRating = passengerPanel.Find("StaffTreatmentRating").GetComponent<RatingContainerUI>();
        passengerTimeSpentRating = passengerPanel.Find("TimeSpentRating").GetComponent<RatingContainerUI>();
        passengerBoardedOnTimeRating = passengerPanel.Find("BoardedOnTimeRating").GetComponent<RatingContainerUI>();
        passengerDistanceWalkedRating = passengerPanel.Find("DistanceWalkedRating").GetComponent<RatingContainerUI>();
        currentPassengerRating = passengerPanel.Find("CurrentPassengerRating").GetComponent<RatingContainerUI>();
        averagePassengerRating = passengerPanel.Find("AveragePassengerRating").GetComponent<RatingContainerUI>();

        // Security containers: operational safety, staff skill, three scanning tiers and cargo
        // correctly destroyed.
        Transform securityPanel = ratingsPanel.Find("SecurityRatings");
        operationalSafetyRating = securityPanel.Find("OperationalSafetyRating").GetComponent<RatingContainerUI>();
        securityStaffSkillRating = securityPanel.Find("SecurityStaffSkillRating").GetComponent<RatingContainerUI>();
        cargoScannedSecurityTierIRating = securityPanel.Find("CargoScannedSecurityTierIRating").GetComponent<RatingContainerUI>();
        cargoScannedSecurityTierIIRating = securityPanel.Find("CargoScannedSecurityTierIIRating").GetComponent<RatingContainerUI>();
        cargoScannedSecurityTierIIIRating = securityPanel.Find("CargoScannedSecurityTierIIIRating").GetComponent<RatingContainerUI>();
        cargoCorrectlyDestroyedRating = securityPanel.Find("CargoCorrectlyDestroyedRating").GetComponent<RatingContainerUI>();
        currentSecurityRating = securityPanel.Find("CurrentSecurityRating").GetComponent<RatingContainerUI>();
        averageSecurityRating = securityPanel.Find("AverageSecurityRating").GetComponent<RatingContainerUI>();

        // Airport summary containers. UpdateRatingsPanel fills them with airport ratings, or with
        // GA ratings when only GA ratings are tracked.
        currentAirportRating = ratingsPanel.Find("AirportRatings").Find("CurrentAirportRating").GetComponent<RatingContainerUI>();
        averageAirportRating = ratingsPanel.Find("AirportRatings").Find("AverageAirportRating").GetComponent<RatingContainerUI>();

        // Passing true lets GetComponentInChildren find the statistics panels while they are
        // inactive. Each one is initialized here, before any toggle can call its UpdatePanel.
        employeeStatisticsPanel = statisticsAndRatingsDisplay.Find("EmployeesStatisticsDisplay").GetComponentInChildren<WorkForceStatisticsPanel>(true);
        employeeStatisticsPanel.Initialize();

        vehicleStatisticsPanel = statisticsAndRatingsDisplay.Find("VehiclesAtAirportStatisticsDisplay").GetComponentInChildren<WorkForceStatisticsPanel>(true);
        vehicleStatisticsPanel.Initialize();

        passengerStatisticsPanel = statisticsAndRatingsDisplay.Find("PassengersStatisticsDisplay").GetComponentInChildren<PassengerStatisticsPanel>(true);
        passengerStatisticsPanel.Initialize();

        baggageStatisticsPanel = statisticsAndRatingsDisplay.Find("ConveyorBeltSystemStatisticsDisplay").GetComponentInChildren<BaggageStatistics>(true);
        baggageStatisticsPanel.Initialize();

        aircraftStatisticsPanel = statisticsAndRatingsDisplay.Find("AircraftAtAirportStatisticsDisplay").GetComponentInChildren<AircraftStatisticsPanel>(true);
        aircraftStatisticsPanel.Initialize();

        // Workload markers beside the employee and vehicle counts, switched by
        // UpdateWorkForceLoadNotificationIcons.
        employeeWorkLoadNotification = statisticsAndRatingsDisplay.Find("EmployeesStatisticsDisplay").Find("Notification").transform;
        vehicleWorkLoadNotification = statisticsAndRatingsDisplay.Find("VehiclesAtAirportStatisticsDisplay").Find("Notification").transform;

        //pooling initialization
        pool = new PoolHandler<FundsTextContainer>(fundsText, fundsUpdateTransform, 64);

        //UI listeners

        //flight planner
        flightPlannerNotificationIcon.parent.GetComponent<Button>().onClick.AddListener(() => {
            Singleton<UIController>.Instance.ToggleFlightPlannerPanel();
        });

        //flight process
        flightProcessNotificationIcon.parent.GetComponent<Button>().onClick.AddListener(() => {
            Singleton<UIController>.Instance.ToggleFlightProcessPanel();
        });

        //management panel
        transform.Find("TopPanel").Find("RightPanelButtons").Find("ManagementPanelButton").GetComponent<Button>().onClick.AddListener(() => {
            if (!ManagementPanelController.Instance.initialLoadPerformed)
            {
                ManagementPanelController.Instance.LoadPanel(true);
            }

            // A second click on the same button closes the panel; a click while another tab is
            // showing switches tabs and keeps the panel open.
            if (ManagementPanelController.Instance.IsPanelTypeSelected(Enums.ManagementPanelType.Dashboard, Enums.ManagementSpecificPanelType.Unspecified))
            {
                Singleton<UIController>.Instance.ToggleManagementPanel(false);
            }
            else
            {
                ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Dashboard, Enums.ManagementSpecificPanelType.Unspecified);
                Singleton<UIController>.Instance.ToggleManagementPanel(true);
            }
        });

        //statistics and ratings display buttons
        //statistics/ratings button
        airportStatusDisplay.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Same toggle pattern, aimed at the operations overview tab.
            if (!ManagementPanelController.Instance.initialLoadPerformed)
            {
                ManagementPanelController.Instance.LoadPanel(false);
            }

            if (ManagementPanelController.Instance.IsPanelTypeSelected(Enums.ManagementPanelType.Operations, Enums.ManagementSpecificPanelType.OperationsOverview))
            {
                Singleton<UIController>.Instance.ToggleManagementPanel(false);
            }
            else
            {
                ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Operations, Enums.ManagementSpecificPanelType.OperationsOverview);
                Singleton<UIController>.Instance.ToggleManagementPanel(true);
            }
        });

        //build panel
        //TerminalObjects
        terminalObjectsButton.onClick.AddListener(() =>
        {
            Singleton<PlaceablePanelUI>.Instance.TogglePlaceablePanel(Enums.PlaceablePanelType.TerminalObjects);
            SetBuildButtonAsSelected(terminalObjectsButton, terminalObjectsRect);
        });

        //ZonesAndRooms
        zonesAndRoomsButton.onClick.AddListener(() =>
        {
            Singleton<PlaceablePanelUI>.Instance.TogglePlaceablePanel(Enums.PlaceablePanelType.ZonesAndRooms);
            SetBuildButtonAsSelected(zonesAndRoomsButton, zonesAndRoomsRect);
        });

        //AircraftInfrastructure
        aircraftInfrastructureButton.onClick.AddListener(() =>
        {
            Singleton<PlaceablePanelUI>.Instance.TogglePlaceablePanel(Enums.PlaceablePanelType.AircraftInfrastructure);
            SetBuildButtonAsSelected(aircraftInfrastructureButton, aircraftInfrastructureRect);
        });

        //InfrastructureAndTransportation
        infrastructureAndTransportationButton.onClick.AddListener(() =>
        {
            Singleton<PlaceablePanelUI>.Instance.TogglePlaceablePanel(Enums.PlaceablePanelType.InfrastructureAndTransportation);
            SetBuildButtonAsSelected(infrastructureAndTransportationButton, infrastructureAndTransportationRect);
        });

        //ConveyorBeltSystem
        conveyorBeltSystemButton.onClick.AddListener(() =>
        {
            Singleton<PlaceablePanelUI>.Instance.TogglePlaceablePanel(Enums.PlaceablePanelType.ConveyorBeltSystem);
            SetBuildButtonAsSelected(conveyorBeltSystemButton, conveyorBeltSystemRect);
        });

        //Staff
        staffButton.onClick.AddListener(() =>
        {
            Singleton<PlaceablePanelUI>.Instance.TogglePlaceablePanel(Enums.PlaceablePanelType.Staff);
            SetBuildButtonAsSelected(staffButton, staffRect);
        });

        //Desks
        desksButton.onClick.AddListener(() =>
        {
            Singleton<PlaceablePanelUI>.Instance.TogglePlaceablePanel(Enums.PlaceablePanelType.Desks);
            SetBuildButtonAsSelected(desksButton, desksRect);
        });

        //Security
        securityButton.onClick.AddListener(() =>
        {
            Singleton<PlaceablePanelUI>.Instance.TogglePlaceablePanel(Enums.PlaceablePanelType.Security);
            SetBuildButtonAsSelected(securityButton, securityRect);
        });

        //Bathroom
        bathroomButton.onClick.AddListener(() =>
        {
            Singleton<PlaceablePanelUI>.Instance.TogglePlaceablePanel(Enums.PlaceablePanelType.Bathroom);
            SetBuildButtonAsSelected(bathroomButton, bathroomRect);
        });

        //ShopRoom
        shopRoomButton.onClick.AddListener(() =>
        {
            Singleton<PlaceablePanelUI>.Instance.TogglePlaceablePanel(Enums.PlaceablePanelType.ShopRoom);
            SetBuildButtonAsSelected(shopRoomButton, shopRoomRect);
        });

        //FoodRoom
        foodRoomButton.onClick.AddListener(() =>
        {
            Singleton<PlaceablePanelUI>.Instance.TogglePlaceablePanel(Enums.PlaceablePanelType.FoodRoom);
            SetBuildButtonAsSelected(foodRoomButton, foodRoomRect);
        });

        //AirlineLounge
        airlineLoungeButton.onClick.AddListener(() =>
        {
            Singleton<PlaceablePanelUI>.Instance.TogglePlaceablePanel(Enums.PlaceablePanelType.AirlineLounge);
            SetBuildButtonAsSelected(airlineLoungeButton, airlineLoungeRect);
        });

        //Seating
        seatingButton.onClick.AddListener(() =>
        {
            Singleton<PlaceablePanelUI>.Instance.TogglePlaceablePanel(Enums.PlaceablePanelType.Seating);
            SetBuildButtonAsSelected(seatingButton, seatingRect);
        });

        //Decoration
        decorationButton.onClick.AddListener(() =>
        {
            Singleton<PlaceablePanelUI>.Instance.TogglePlaceablePanel(Enums.PlaceablePanelType.Decoration);
            SetBuildButtonAsSelected(decorationButton, decorationRect);
        });

        //Templates
        templatesButton.onClick.AddListener(() =>
        {
            Singleton<PlaceablePanelUI>.Instance.TogglePlaceablePanel(Enums.PlaceablePanelType.Templates);
            SetBuildButtonAsSelected(templatesButton, templatesRect);
            // The templates button also asks TemplateController to recheck which templates are
            // unlocked on every click.
            Singleton<TemplateController>.Instance.CheckUnlockedTemplates();
        });

        //color mode
        topPanel.Find("BuildButtons").Find("ColorModeButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            ToggleColorModePanel();
        });

        //DragCopyPaste
        topPanel.Find("BuildButtons").Find("TerminalModeButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<UIController>.Instance.HideAllPanels();
            Singleton<SelectionController>.Instance.ToggleTerminalDragger();
        });

        //Delete tool
        topPanel.Find("BuildButtons").Find("BulldozerButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            ResetAllBuildButtons();
            Singleton<DemolitionController>.Instance.ActivateDemolition();
        });

        //template mod
        topPanel.Find("BuildButtons").Find("TemplateModeButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            OpenHideTemplateModePanel(!templateModePanel.gameObject.activeInHierarchy);
        });

        Transform templatePanel = topPanel.Find("TemplateModePanel");

        // Template panel actions close open panels and then start the template picker or the
        // template saver.
        templatePanel.Find("CopyPasteButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<UIController>.Instance.HideAllPanels();
            Singleton<TemplateController>.Instance.ActivateDeactivateTemplatePicker(true);
        });

        templatePanel.Find("SaveTemplateButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<UIController>.Instance.HideAllPanels();
            Singleton<TemplateController>.Instance.ActivateTemplateSaver();
        });

        // The planning and build-planned toggles change BuildingController's mode first and close
        // panels afterwards. ResetAllBuildButtons reads PlanningMode to choose the build button
        // color.
        templatePanel.Find("PlanningModeButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<BuildingController>.Instance.TogglePlanningMode();
            Singleton<UIController>.Instance.HideAllPanels();
        });

        templatePanel.Find("BuildPlannedButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<BuildingController>.Instance.ToggleBuildPlannedMode();
            Singleton<UIController>.Instance.HideAllPanels();
        });

        //heatmaps mod
        topPanel.Find("BuildButtons").Find("HeatmapsButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            OpenHideHeatMapModePanel(!heatmapsModePanel.gameObject.activeInHierarchy);
        });

        Transform heatMapsPanel = topPanel.Find("HeatmapsPanel");

        heatMapsPanel.Find("HideAllHeatmapsButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<HeatMapManager>.Instance.HideAllHeatmaps();
        });

        // The three heatmap buttons exclude one another. Each forces the other two overlays off,
        // then toggles its own and uses the returned on/off state to show the matching context
        // panel or hide it.
        heatMapsPanel.Find("DisplayWalkableButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<HeatMapManager>.Instance.ToggleArrivalDepartureHeatMap(false);
            Singleton<HeatMapManager>.Instance.ToggleTaxiwayOverlayMap(false);
            if (Singleton<HeatMapManager>.Instance.ToggleWalkableHeatMap())
            {
                Singleton<MainInteractionPanelUI>.Instance.EnableContextPanel(Enums.ContextType.HeatMapPersonWalkable);
                // Only the walkable heatmap records hasOpenedHeatmaps, taking the tutorial's
                // current flag.
                hasOpenedHeatmaps = Singleton<TutorialController>.Instance.canChangeHeatmapStatus;
            }
            else 
            {
                // If the toggle turned the walkable map off, the shared context panel is hidden
                // whatever it was showing.
                Singleton<MainInteractionPanelUI>.Instance.DisableContextPanel();
            }
        });

        heatMapsPanel.Find("DisplayArrivalDepartureButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<HeatMapManager>.Instance.ToggleWalkableHeatMap(false);
            Singleton<HeatMapManager>.Instance.ToggleTaxiwayOverlayMap(false);
            if (Singleton<HeatMapManager>.Instance.ToggleArrivalDepartureHeatMap())
            {
                Singleton<MainInteractionPanelUI>.Instance.EnableContextPanel(Enums.ContextType.ArrivalDeparture);
            }
            else
            {
                Singleton<MainInteractionPanelUI>.Instance.DisableContextPanel();
            }
        });

        heatMapsPanel.Find("DisplayTaxiwayOverlayButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<HeatMapManager>.Instance.ToggleArrivalDepartureHeatMap(false);
            Singleton<HeatMapManager>.Instance.ToggleWalkableHeatMap(false);
            if (Singleton<HeatMapManager>.Instance.ToggleTaxiwayOverlayMap())
            {
                Singleton<MainInteractionPanelUI>.Instance.EnableContextPanel(Enums.ContextType.TaxiwayOverlay);
            }
            else
            {
                Singleton<MainInteractionPanelUI>.Instance.DisableContextPanel();
            }
        });

        //analysis mode
        topPanel.Find("BuildButtons").Find("AnalysisModeButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Same open/close switch as the other mode buttons, for the analysis panel.
            OpenHideAnalysisModePanel(!analysisModePanel.gameObject.activeInHierarchy);
        });

        var analysisPanel = topPanel.Find("AnalysisModePanel");

        // Analysis buttons close other panels, then enable zone analysis or path analysis for one
        // agent type.
        analysisPanel.Find("ZoneAnalysisButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<UIController>.Instance.HideAllPanels();
            Singleton<UIController>.Instance.EnableDisableZoneAnalysis(true);
        });

        analysisPanel.Find("PassengerPathAnalysisButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<UIController>.Instance.HideAllPanels();
            Singleton<UIController>.Instance.EnableDisablePathfindingAnalysis(Enums.AgentType.Passenger, true);
        });

        analysisPanel.Find("EmployeePathAnalysisButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<UIController>.Instance.HideAllPanels();
            Singleton<UIController>.Instance.EnableDisablePathfindingAnalysis(Enums.AgentType.Employee, true);
        });

        analysisPanel.Find("SecurityEmployeePathAnalysisButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<UIController>.Instance.HideAllPanels();
            Singleton<UIController>.Instance.EnableDisablePathfindingAnalysis(Enums.AgentType.SecurityEmployee, true);
        });

        analysisPanel.Find("ContractorPathAnalysisButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<UIController>.Instance.HideAllPanels();
            Singleton<UIController>.Instance.EnableDisablePathfindingAnalysis(Enums.AgentType.Contractor, true);
        });

        analysisPanel.Find("AssetPathAnalysisButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<UIController>.Instance.HideAllPanels();
            Singleton<UIController>.Instance.EnableDisablePathfindingAnalysis(Enums.AgentType.Asset, true);
        });

        analysisPanel.Find("VehiclePathAnalysisButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<UIController>.Instance.HideAllPanels();
            Singleton<UIController>.Instance.EnableDisablePathfindingAnalysis(Enums.AgentType.Vehicle, true);
        });

        analysisPanel.Find("AircraftPathAnalysisButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<UIController>.Instance.HideAllPanels();
            Singleton<UIController>.Instance.EnableDisablePathfindingAnalysis(Enums.AgentType.Aircraft, true);
        });

        //security patrol mode
        topPanel.Find("BuildButtons").Find("SecurityPatrolsButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Same open/close switch, for the security patrol panel.
            OpenHideSecurityPatrolPanel(!securityPatrolPanel.gameObject.activeInHierarchy);
        });

        var securityPatrolsPanel = topPanel.Find("SecurityPatrolPanel");

        // Patrol buttons close other panels and open patrol interaction with an operator and a job
        // type: Add for a new employee or vehicle patrol, None for editing, Subtract for removal.
        securityPatrolsPanel.Find("NewEmployeePatrolButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<UIController>.Instance.HideAllPanels();
            Singleton<UIController>.Instance.EnableDisablePatrolInteraction(true, Enums.OperatorType.Add, Enums.JobTaskType.Employee, true);
        });

        securityPatrolsPanel.Find("NewVehiclePatrolButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<UIController>.Instance.HideAllPanels();
            Singleton<UIController>.Instance.EnableDisablePatrolInteraction(true, Enums.OperatorType.Add, Enums.JobTaskType.Vehicle, true);
        });

        securityPatrolsPanel.Find("EditPatrolButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<UIController>.Instance.HideAllPanels();
            Singleton<UIController>.Instance.EnableDisablePatrolInteraction(true, Enums.OperatorType.None, Enums.JobTaskType.Unspecified, true);
        });

        securityPatrolsPanel.Find("RemovePatrolButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<UIController>.Instance.HideAllPanels();
            Singleton<UIController>.Instance.EnableDisablePatrolInteraction(true, Enums.OperatorType.Subtract, Enums.JobTaskType.Unspecified, true);
        });

        //time controls
        pauseTimeButton.onClick.AddListener(() => {
            Singleton<TimeController>.Instance.StopTime();
        });

        normalTimeButton.onClick.AddListener(() => {
            Singleton<TimeController>.Instance.NormalTime();
        });

        doubleTimeButton.onClick.AddListener(() => {
            Singleton<TimeController>.Instance.DoubleTime();
        });

        tripleTimeButton.onClick.AddListener(() => {
            Singleton<TimeController>.Instance.TripleTime();
        });

        nextDayButton.onClick.AddListener(() => {
            // Skipping to the next day goes through TimeController; the date display updates later
            // through NotifyDayHasPassed.
            Singleton<TimeController>.Instance.InvokeSkipToNextDay();
        });

        //overlay controls
        toggleZonesOverlayButton.onClick.AddListener(() => { Singleton<UIController>.Instance.ToggleZones(); });
        toggleRoomOverlayButton.onClick.AddListener(() => { Singleton<UIController>.Instance.ToggleRooms(); });
        toggleTaxiNodesOverlayButton.onClick.AddListener(() => { Singleton<UIController>.Instance.ToggleTaxiwayOverlay(); });
        toggleQueueOverlayButton.onClick.AddListener(() => { Singleton<UIController>.Instance.ToggleQueueOverlays(); });
        toggleConveyorBeltDirectionArrowOverlaysButton.onClick.AddListener(() => { Singleton<UIController>.Instance.ToggleConveyorBeltsArrowSprites(); });
        toggleTerminalOverlayButton.onClick.AddListener(() => { Singleton<UIController>.Instance.ToggleTerminals(); });

        //email
        emailIcon.transform.parent.GetComponent<Button>().onClick.AddListener(() => {
            if (!ManagementPanelController.Instance.initialLoadPerformed)
            {
                ManagementPanelController.Instance.LoadPanel(false);
            }

            if (ManagementPanelController.Instance.IsPanelTypeSelected(Enums.ManagementPanelType.Email, Enums.ManagementSpecificPanelType.InboxOverview))
            {
                Singleton<UIController>.Instance.ToggleManagementPanel(false);
            }
            else
            {
                ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Email, Enums.ManagementSpecificPanelType.InboxOverview);
                Singleton<UIController>.Instance.ToggleManagementPanel(true);
            }
        });

        //weather panel
        weatherDisplay.GetComponent<Button>().onClick.AddListener(() => {
            // Weather and flight schedule panels are toggled in MainInteractionPanelUI rather than
            // the management panel.
            Singleton<MainInteractionPanelUI>.Instance.ToggleWeatherPanel();
        });

        //flight schedule
        openCloseFlightScheduleBtn.onClick.AddListener(() => {
            Singleton<MainInteractionPanelUI>.Instance.ToggleFlightSchedulePanel();
        });

        //funds
        fundsButton.onClick.AddListener(() =>
        {
            if (!ManagementPanelController.Instance.initialLoadPerformed)
            {
                ManagementPanelController.Instance.LoadPanel(false);
            }

            if (ManagementPanelController.Instance.IsPanelTypeSelected(Enums.ManagementPanelType.Economy, Enums.ManagementSpecificPanelType.BudgetOverview))
            {
                Singleton<UIController>.Instance.ToggleManagementPanel(false);
            }
            else
            {
                ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Economy, Enums.ManagementSpecificPanelType.BudgetOverview);
                Singleton<UIController>.Instance.ToggleManagementPanel(true);
            }
        });

        // The casts select the Subscribe overload for each observer interface this class
        // implements.
        Singleton<TimeController>.Instance.Subscribe((IObserverMinutesTimeInstant)this);
        Singleton<TimeController>.Instance.Subscribe((IObserverFiveMinutesTime)this);
        Singleton<TimeController>.Instance.Subscribe((IObserverDaysTime)this);
        // ProgressionManager calls NotifyProjectCompleted, which shows or hides the terminal
        // overlay button.
        Singleton<ProgressionManager>.Instance.Subscribe(this);

        //get current time from time controller and update interface with information
        WorldTime currentTime = Singleton<TimeController>.Instance.GetCurrentWorldTime();

        UpdateClock(currentTime);
        UpdateDate(currentTime);
        UpdateWeatherSummaryComponents();
        UpdateStatisticsDisplay();
        UpdateEmailIcon();
        UpdateRatingsDisplay();
        UpdateRatingsPanel();

        // Rating containers are disabled or refreshed according to which rating groups
        // AirportRatingManager updates at this moment.
        EnableDisableGARatingContainers(Singleton<AirportRatingManager>.Instance.updateGARatings);
        EnableDisableNonGARatingContainers(Singleton<AirportRatingManager>.Instance.updateNonGARatings);
    }

    /// <summary>
    /// Each frame it moves every floating funds text and lets finished ones go back to the pool.
    /// After the first minute tick, it also closes all statistics and ratings pop-ups whenever the
    /// pointer is not over a UI object.
    /// </summary>
    private void Update()
    {
        // Read once per frame and shared by every container that follows a world position.
        Vector3 cameraUpDirection = Singleton<CameraController>.Instance.GetCameraUpDirection();

        //always update UI for displayed funds events
        //otherwise when UI is off and objects are moved the event UI can get stuck
        for (int i = 0; i < currentlyDisplayedFunds.Count; i++)
        {
            FundsTextContainer container = currentlyDisplayedFunds[i];

            // Texts from the AddFundsText overload without a position move by offset. The others
            // are placed from their world start position and the camera's up direction.
            if (container.addToPosition)
            {
                container.AddToRectPosition();
            }
            else
            {
                container.SetRectPosition(cameraUpDirection);
            }

            // Color is blended each frame against the global showUI flag.
            container.LerpColor(UIController.showUI);

            // Finished containers are only collected here. A container that is not finished gains
            // 0.1 on its counter per frame, so 30 frames add 3.0, tied to the frame rate rather
            // than to elapsed time.
            if (container.ShouldReset)
            {
                displayedFundsToRemove.Add(container);
            }
            else
            {
                container.counter += 0.1f;
            }
        }

        // Each finished container leaves the display list and returns to the pool. The scratch
        // list is then cleared for the next frame.
        if (displayedFundsToRemove.Count > 0)
        {
            for (int i = 0; i < displayedFundsToRemove.Count; i++)
            {
                currentlyDisplayedFunds.Remove(displayedFundsToRemove[i]);

                pool.ReturnPoolObject(displayedFundsToRemove[i]);
            }

            displayedFundsToRemove.Clear();
        }

        // Because each close starts a coroutine, this runs every frame the pointer is elsewhere.
        // It also cancels an open request still in its half-second wait, since clearing
        // isDisplayed stops that panel from appearing.
        if (firstUpdated && !Utils.IsMouseOverGameObject(false))
        {
            ToggleEmployeeWorkforcePanel(false);
            ToggleVehicleWorkforcePanel(false);
            TogglePassengerPanel(false);
            ToggleBaggagePanel(false);
            ToggleAircraftStatisticsPanel(false);
            HideRatingsPanel();
        }
    }

    /// <summary>
    /// Acts only while the global UI is shown, and only when the requested state differs from
    /// isDisplayed. With showUI off, the call does nothing.
    /// </summary>
    public void ShowHidePanel(bool status)
    {
        if (UIController.showUI)
        {
            if (status && !isDisplayed)
            {
                gameObject.SetActive(true);
            }
            else if (!status && isDisplayed)
            {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Marks one build button as selected: 15 percent larger, so 50 x 37.5 becomes 57.5 x 43.125,
    /// with the blue color block. Other buttons keep their current state.
    /// </summary>
    private void SetBuildButtonAsSelected(Button btn, RectTransform rect)
    {
        rect.sizeDelta = buildButtonSize * 1.15f;
        btn.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(Enums.Colors.blue, true);
    }

    /// <summary>
    /// Returns all fifteen build buttons to 50 x 37.5 and one shared color block.
    /// </summary>
    public void ResetAllBuildButtons()
    {
        terminalObjectsRect.sizeDelta = buildButtonSize;
        aircraftInfrastructureRect.sizeDelta = buildButtonSize;
        zonesAndRoomsRect.sizeDelta = buildButtonSize;
        infrastructureAndTransportationRect.sizeDelta = buildButtonSize;
        conveyorBeltSystemRect.sizeDelta = buildButtonSize;
        staffRect.sizeDelta = buildButtonSize;
        desksRect.sizeDelta = buildButtonSize;
        securityRect.sizeDelta = buildButtonSize;
        bathroomRect.sizeDelta = buildButtonSize;
        shopRoomRect.sizeDelta = buildButtonSize;
        foodRoomRect.sizeDelta = buildButtonSize;
        airlineLoungeRect.sizeDelta = buildButtonSize;
        seatingRect.sizeDelta = buildButtonSize;
        decorationRect.sizeDelta = buildButtonSize;
        templatesRect.sizeDelta = buildButtonSize;

        // Light blue while BuildingController is in planning mode, dark blue otherwise, so the bar
        // shows planning mode even with no button selected.
        ColorBlock cb = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(Singleton<BuildingController>.Instance.PlanningMode ? Enums.Colors.lightBlue : Enums.Colors.DarkBlue, true);
        for (int i = 0; i < buildButtons.Length; i++)
        {
            buildButtons[i].colors = cb;
        }
    }

    /// <summary>
    /// Copies UIController's six overlay flags onto the overlay buttons: light blue when on, panel
    /// gray when off. It reads the flags only at the moment it is called.
    /// </summary>
    public void UpdateOverlayButtonSelection()
    {
        if (Singleton<UIController>.Instance.toggledZones)
        {
            toggleZonesOverlayButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue;
        }
        else
        {
            toggleZonesOverlayButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelGray;
        }

        if (Singleton<UIController>.Instance.toggledRooms)
        {
            toggleRoomOverlayButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue;
        }
        else
        {
            toggleRoomOverlayButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelGray;
        }

        if (Singleton<UIController>.Instance.toggledTaxiwayNodes)
        {
            toggleTaxiNodesOverlayButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue;
        }
        else
        {
            toggleTaxiNodesOverlayButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelGray;
        }

        if (Singleton<UIController>.Instance.toggledQueues)
        {
            toggleQueueOverlayButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue;
        }
        else
        {
            toggleQueueOverlayButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelGray;
        }

        if (Singleton<UIController>.Instance.toggledConveyorBeltDirectionArrows)
        {
            toggleConveyorBeltDirectionArrowOverlaysButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue;
        }
        else
        {
            toggleConveyorBeltDirectionArrowOverlaysButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelGray;
        }

        if (Singleton<UIController>.Instance.toggledTerminals)
        {
            toggleTerminalOverlayButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue;
        }
        else
        {
            toggleTerminalOverlayButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelGray;
        }
    }

    //game flow methods

    private void UpdateClock(WorldTime worldTime)
    {
        // Uses the WorldTime's own formatted string; runs on every minute tick.
        timeText.text = worldTime.FormattedTime;
    }

    /// <summary>
    /// Refreshes weekday, date and season icon together, so a season change shows only on a day
    /// tick or the first minute tick.
    /// </summary>
    private void UpdateDate(WorldTime worldTime)
    {
        // The ddd format gives the abbreviated weekday name in the localization culture instead of
        // the thread culture.
        weekdayText.text = worldTime.Time.ToString("ddd", LocalizationManager.Culture);

        string day = worldTime.Day.ToString();

        // The day and year strings fill the placeholders of the localized date template.
        dateText.text = LocalizationManager.GetLocalizedValueVariables("WorldTime.cs.key.2", day, worldTime.Year.ToString());
        seasonIcon.sprite = Singleton<WeatherController>.Instance.GetCurrentSeasonIcon();
    }

    /// <summary>
    /// Paused: the pause button is light red and the speed buttons yellow. Running: pause is yellow
    /// and only the speed matching the state is orange; for Double, the double button is orange
    /// while normal and triple stay yellow. The next-day button is never recolored here.
    /// </summary>
    public void UpdateTimeButtonColors()
    {
        Enums.TimeState timeState = Singleton<TimeController>.Instance.GetCurrentTimeState();
        Color activeButtonsColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
        Color selectedButtonBorderColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;

        if (timeState == Enums.TimeState.Pause)
        {
            pauseTimeButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            normalTimeButton.targetGraphic.color = activeButtonsColor;
            doubleTimeButton.targetGraphic.color = activeButtonsColor;
            tripleTimeButton.targetGraphic.color = activeButtonsColor;
        }
        else
        {
            pauseTimeButton.targetGraphic.color = activeButtonsColor;

            normalTimeButton.targetGraphic.color = timeState == Enums.TimeState.Normal ? selectedButtonBorderColor : activeButtonsColor;
            doubleTimeButton.targetGraphic.color = timeState == Enums.TimeState.Double ? selectedButtonBorderColor : activeButtonsColor;
            tripleTimeButton.targetGraphic.color = timeState == Enums.TimeState.Triple ? selectedButtonBorderColor : activeButtonsColor;
        }
    }

    /// <summary>
    /// Ignored until SaveLoadGameDataController reports the load complete. Enabling resets the
    /// effect's size before starting it again.
    /// </summary>
    public void EnableDisableTimeTextZoomEffect(bool status)
    {
        if (SaveLoadGameDataController.loadComplete)
        {
            if (status)
            {
                timeTextZoomInOutEffect.ResetSize();
                timeTextZoomInOutEffect.EnableBubbleEffect(0.1f, 2);
            }
            else
            {
                timeTextZoomInOutEffect.DisableBubbleEffect();
            }
        }
    }

    /// <summary>
    /// Shows temperature and wind speed joined by a dash when weather is simulated and can be
    /// fetched. Otherwise it shows a localized fallback text and a question mark icon.
    /// </summary>
    public void UpdateWeatherSummaryComponents()
    {
        if (Singleton<WeatherController>.Instance.SimulatingWeather && Singleton<WeatherController>.Instance.CanFetchCurrentWeather())
        {
            WeatherData weatherData = Singleton<WeatherController>.Instance.GetCurrentWeather().weatherData;
            // If the current weather has no data, the previous text and icon stay as they were.
            if (weatherData != null)
            {
                currentWeatherSummaryText.text = weatherData.TemperatureString + " - " + weatherData.WindSpeedKnotsString;
                currentWeatherIcon.sprite = Singleton<WeatherController>.Instance.GetCurrentWeatherIcon();
            }
        }
        else
        {
            currentWeatherSummaryText.text = LocalizationManager.GetLocalizedValue("UI.Game World Panels.Bottom Panel.InteractionPanelUI.cs.key.105");
            currentWeatherIcon.sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.UIQuestionMark;
        }
    }

    /// <summary>
    /// Counts use the N0 format, with the current culture's thousands separators and no decimals.
    /// For example, 12345 passengers shows as 12,345 under an English culture.
    /// </summary>
    private void UpdateStatisticsDisplay()
    {
        passengersAtAirportValueText.text = Singleton<StatisticsRepository>.Instance.NbrPassengersAtAirport.ToString("N0");
        employeesAtAirportValueText.text = Singleton<StatisticsRepository>.Instance.NbrHiredEmployees.ToString("N0");
        cargoInConveyorBeltSystemValueText.text = Singleton<StatisticsRepository>.Instance.NbrBagsInSystem.ToString("N0");
        aircraftAtAirportValueText.text = Singleton<StatisticsRepository>.Instance.NbrOfAircraftAtAirport.ToString("N0");
        vehiclesAtAirportValueText.text = Singleton<StatisticsRepository>.Instance.NbrOfVehiclesAtAirport.ToString("N0");
    }

    /// <summary>
    /// Colors the compact icons from AirportRatingManager. When only GA ratings are updated, the
    /// airport icon is colored from the current GA rating instead.
    /// </summary>
    public void UpdateRatingsDisplay()
    {
        if (Singleton<AirportRatingManager>.Instance.updateGARatings)
        {
            persistentGARating.SetContainerIconColor(Singleton<AirportRatingManager>.Instance.GetRating(Enums.RatingType.CurrentGARating));   
        }

        // Airline, passenger, security and airport icons are written only while non-GA ratings are
        // updated; otherwise they keep their last color.
        if (Singleton<AirportRatingManager>.Instance.updateNonGARatings)
        {
            persistentAirlineRating.SetContainerIconColor(Singleton<AirportRatingManager>.Instance.GetRating(Enums.RatingType.CurrentAirlineRating));
            persistentPassengerRating.SetContainerIconColor(Singleton<AirportRatingManager>.Instance.GetRating(Enums.RatingType.CurrentPassengerRating));
            persistentSecurityRating.SetContainerIconColor(Singleton<AirportRatingManager>.Instance.GetRating(Enums.RatingType.CurrentSecurityRating));
            persistentAirportRating.SetContainerIconColor(Singleton<AirportRatingManager>.Instance.GetRating(Enums.RatingType.CurrentAirportRating));
        }
        else if (Singleton<AirportRatingManager>.Instance.updateGARatings)
        {
            persistentAirportRating.SetContainerIconColor(Singleton<AirportRatingManager>.Instance.GetRating(Enums.RatingType.CurrentGARating));
        }
    }

    /// <summary>
    /// Fills the detailed panel in three passes: summary columns, then the GA breakdown, then the
    /// airline, passenger and security breakdown. Which passes run depends only on the manager's
    /// updateGARatings and updateNonGARatings flags.
    /// </summary>
    public void UpdateRatingsPanel()
    {
        if (Singleton<AirportRatingManager>.Instance.updateGARatings)
        {
            currentGARating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.CurrentGARating));
            averageGARating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.AverageGARating));
        }

        if (Singleton<AirportRatingManager>.Instance.updateNonGARatings)
        {
            currentAirlineRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.CurrentAirlineRating));
            averageAirlineRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.AverageAirlineRating));

            currentPassengerRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.CurrentPassengerRating));
            averagePassengerRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.AveragePassengerRating));

            currentSecurityRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.CurrentSecurityRating));
            averageSecurityRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.AverageSecurityRating));

            currentAirportRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.CurrentAirportRating));
            averageAirportRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.AverageAirportRating));

            // Column backgrounds take the light color for the airport rating value at 10 percent
            // opacity. The GA-only branch below tints them from the GA ratings instead.
            currentRatingsContainer.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetLightColorBasedOnRatingValue(Singleton<AirportRatingManager>.Instance.GetRating(Enums.RatingType.CurrentAirportRating)).Opacity(0.1f);
            averageRatingsContainer.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetLightColorBasedOnRatingValue(Singleton<AirportRatingManager>.Instance.GetRating(Enums.RatingType.AverageAirportRating)).Opacity(0.1f);
        }
        else if (Singleton<AirportRatingManager>.Instance.updateGARatings)
        {
            // With only GA tracked, the airport summary containers show GA values, matching the
            // compact airport icon.
            currentAirportRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.CurrentGARating));
            averageAirportRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.AverageGARating));
            currentRatingsContainer.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetLightColorBasedOnRatingValue(Singleton<AirportRatingManager>.Instance.GetRating(Enums.RatingType.CurrentGARating)).Opacity(0.1f);
            averageRatingsContainer.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetLightColorBasedOnRatingValue(Singleton<AirportRatingManager>.Instance.GetRating(Enums.RatingType.AverageGARating)).Opacity(0.1f);
        }

        // GA breakdown rows are written whenever GA ratings are tracked, regardless of the non-GA
        // flag.
        if (Singleton<AirportRatingManager>.Instance.updateGARatings)
        {
            GAInfraQualityRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.GAInfraQualityRating));
            GAInfraCostRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.GAInfraCostRating));
            GAServicesOfferedRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.GAServicesOfferedRating));
            GAGoodsCostRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.GAGoodsCostRating));
            GAArrivalTimeRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.GAArrivalTimeRating));
            GADepartureTimeRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.GADepartureTimeRating));
        }

        if (Singleton<AirportRatingManager>.Instance.updateNonGARatings)
        {
            airlineInfraQualityRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.AirlineInfraQualityRating));
            airlineInfraCostRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.AirlineInfraCostRating));
            airlineServicesOfferedRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.AirlineServicesOfferedRating));
            airlineGoodsCostRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.AirlineGoodsCostRating));
            airlineArrivalTimeRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.AirlineArrivalTimeRating));
            airlineDepartureTimeRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.AirlineDepartureTimeRating));
            airlineBaggageLoadedRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.AirlineBaggageLoadedRating));
            airlineBaggageUnloadedRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.AirlineBaggageUnloadedRating));

            passengerQualityRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.PassengerQualityRating));
            passengerCleanlinessRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.PassengerCleanlinessRating));
            passengerCostRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.PassengerCostRating));
            passengerAmenitiesAvailableRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.PassengerAmenitiesAvailableRating));
            passengerStaffTreatmentRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.PassengerStaffTreatmentRating));
            passengerTimeSpentRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.PassengerTimeSpentRating));
            passengerBoardedOnTimeRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.PassengerDelaysRating));
            passengerDistanceWalkedRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.PassengerDistanceWalkedRating));

            operationalSafetyRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.OperationalSafetyRating));
            securityStaffSkillRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.SecurityStaffSkillRating));
            cargoScannedSecurityTierIRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.CargoScannedSecurityTierIRating));
            cargoScannedSecurityTierIIRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.CargoScannedSecurityTierIIRating));
            cargoScannedSecurityTierIIIRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.CargoScannedSecurityTierIIIRating));
            cargoCorrectlyDestroyedRating.SetContainerValues(Singleton<AirportRatingManager>.Instance.GetRatings(Enums.RatingType.CargoCorrectlyDestroyedRating));
        }
    }

    /// <summary>
    /// Each Show method opens the pop-up for one rating group next to that group's compact icon.
    /// </summary>
    public void ShowGARatings()
    {
        ShowRatingsPanel(Enums.MajorRatingType.GA, persistentGARating.GetComponent<RectTransform>());
    }

    public void ShowAirlineRatings()
    {
        ShowRatingsPanel(Enums.MajorRatingType.Airline, persistentAirlineRating.GetComponent<RectTransform>());
    }

    public void ShowPassengerRatings()
    {
        ShowRatingsPanel(Enums.MajorRatingType.Passenger, persistentPassengerRating.GetComponent<RectTransform>());
    }

    public void ShowSecurityRatings()
    {
        ShowRatingsPanel(Enums.MajorRatingType.Security, persistentSecurityRating.GetComponent<RectTransform>());
    }

    public void ShowAirportRatings()
    {
        ShowRatingsPanel(Enums.MajorRatingType.Airport, persistentAirportRating.GetComponent<RectTransform>());
    }

    /// <summary>
    /// Closes the workforce pop-ups, places the panel, then shows the matching group. The Airport
    /// type shows every group plus the airport summary, spacers and information button; any other
    /// type shows only its own group. Passenger, baggage and aircraft pop-ups are not closed here.
    /// </summary>
    private void ShowRatingsPanel(Enums.MajorRatingType majorRatingType, RectTransform iconTransform)
    {
        ToggleEmployeeWorkforcePanel(false);
        ToggleVehicleWorkforcePanel(false);

        // Offset of 195 from the icon's anchored x with y kept: an icon at x 40 puts the panel at
        // x 235.
        ratingsPanel.anchoredPosition = new Vector2(iconTransform.anchoredPosition.x + 195, ratingsPanel.anchoredPosition.y);

        // GA, airline, passenger and security sub-panels each appear for their own type and for
        // the Airport type.
        Utils.AttemptEnableDisableGameObject(GARatingsDisplay, majorRatingType == Enums.MajorRatingType.GA || majorRatingType == Enums.MajorRatingType.Airport);
        Utils.AttemptEnableDisableGameObject(airlineRatingsDisplay, majorRatingType == Enums.MajorRatingType.Airline || majorRatingType == Enums.MajorRatingType.Airport);
        Utils.AttemptEnableDisableGameObject(passengerRatingsDisplay, majorRatingType == Enums.MajorRatingType.Passenger || majorRatingType == Enums.MajorRatingType.Airport);
        Utils.AttemptEnableDisableGameObject(securityRatingsDisplay, majorRatingType == Enums.MajorRatingType.Security || majorRatingType == Enums.MajorRatingType.Airport);
        Utils.AttemptEnableDisableGameObject(airportRatingsDisplay, majorRatingType == Enums.MajorRatingType.Airport);

        bool isFullRatingsDisplay = majorRatingType == Enums.MajorRatingType.Airport;

        for (int i = 0; i < spacers.Count; i++)
        {
            Utils.AttemptEnableDisableGameObject(spacers[i].gameObject, isFullRatingsDisplay);
        }

        // The information button is looked up by name on every call and appears only in the full
        // airport view.
        Utils.AttemptEnableDisableGameObject(ratingsPanel.Find("InformationButton").gameObject, isFullRatingsDisplay);
        Utils.AttemptEnableDisableGameObject(ratingsPanel.gameObject, true);
    }

    /// <summary>
    /// Hides the detailed ratings pop-up; the compact icons stay visible.
    /// </summary>
    public void HideRatingsPanel()
    {
        Utils.AttemptEnableDisableGameObject(ratingsPanel.gameObject, false);
    }

    /// <summary>
    /// Disabling greys out every GA container. Enabling refills them through UpdateRatingsPanel,
    /// which writes GA values only if the manager's updateGARatings is true. In both cases the GA
    /// plus and equals signs are recolored to match.
    /// </summary>
    public void EnableDisableGARatingContainers(bool status)
    {
        if (!status)
        {
            persistentGARating.DisableContainer();

            currentGARating.DisableContainer();
            averageGARating.DisableContainer();

            GAInfraQualityRating.DisableContainer();
            GAInfraCostRating.DisableContainer();
            GAGoodsCostRating.DisableContainer();
            GAArrivalTimeRating.DisableContainer();
            GADepartureTimeRating.DisableContainer();
            GAServicesOfferedRating.DisableContainer();
        }
        else
        {
            UpdateRatingsPanel();
        }

        DisableEnableAllRatingPlusSymbols(status, "GA");
    }

    /// <summary>
    /// Same as the GA version for the airline, passenger and security containers. The persistent
    /// airport icon and the airport summary containers are not disabled, because the GA-only
    /// branches of UpdateRatingsDisplay and UpdateRatingsPanel still write them.
    /// </summary>
    public void EnableDisableNonGARatingContainers(bool status)
    {
        if (!status)
        {
            persistentAirlineRating.DisableContainer();
            persistentPassengerRating.DisableContainer();
            persistentSecurityRating.DisableContainer();
 
            currentAirlineRating.DisableContainer();
            averageAirlineRating.DisableContainer();

            currentPassengerRating.DisableContainer();
            averagePassengerRating.DisableContainer();

            currentSecurityRating.DisableContainer();
            averageSecurityRating.DisableContainer();

            airlineInfraQualityRating.DisableContainer();
            airlineInfraCostRating.DisableContainer();
            airlineServicesOfferedRating.DisableContainer();
            airlineGoodsCostRating.DisableContainer();
            airlineArrivalTimeRating.DisableContainer();
            airlineDepartureTimeRating.DisableContainer();
            airlineBaggageLoadedRating.DisableContainer();
            airlineBaggageUnloadedRating.DisableContainer();

            passengerQualityRating.DisableContainer();
            passengerCleanlinessRating.DisableContainer();
            passengerCostRating.DisableContainer();
            passengerAmenitiesAvailableRating.DisableContainer();
            passengerStaffTreatmentRating.DisableContainer();
            passengerTimeSpentRating.DisableContainer();
            passengerBoardedOnTimeRating.DisableContainer();
            passengerDistanceWalkedRating.DisableContainer();

            operationalSafetyRating.DisableContainer();
            securityStaffSkillRating.DisableContainer();
            cargoScannedSecurityTierIRating.DisableContainer();
            cargoScannedSecurityTierIIRating.DisableContainer();
            cargoScannedSecurityTierIIIRating.DisableContainer();
            cargoCorrectlyDestroyedRating.DisableContainer();
        }
        else
        {
            UpdateRatingsPanel();
        }

        // The identifier other selects the plus and equals texts whose names contain it.
        DisableEnableAllRatingPlusSymbols(status, "other");
    }

    /// <summary>
    /// Recolors legacy Text elements whose content is exactly + or =, first in the pop-up and then
    /// in the compact bar. They turn white when enabled and light gray at half opacity when
    /// disabled.
    /// </summary>
    private void DisableEnableAllRatingPlusSymbols(bool status, string identifier)
    {
        Color color = status ? Color.white : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray.Opacity(0.5f);

        Text[] texts;
        for (int j = 0; j < 2; j++)
        {
            if (j == 0)
            {
                texts = ratingsPanel.GetComponentsInChildren<Text>();
            }
            else
            {
                texts = ratingsDisplay.GetComponentsInChildren<Text>();
            }

            for (int i = 0; i < texts.Length; i++)
            {
                if (texts[i].text.Equals("+") || texts[i].text.Equals("="))
                {
                    // Names are matched by substring ignoring case, so GA matches a text named
                    // GAPlus and other matches one named OtherEquals.
                    if (texts[i].name.ToLower().Contains(identifier.ToLower()))
                    {
                        texts[i].color = color;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Full rating refresh after a change in tracked groups. It colors the icons first, then
    /// enables or disables each group as the arguments say, then refills the panel from the
    /// manager's current flags.
    /// </summary>
    public void InvokeUpdateAllRatingsUI(bool updateGARatings, bool updateNonGARatings)
    {
        UpdateRatingsDisplay();
        EnableDisableGARatingContainers(updateGARatings);
        EnableDisableNonGARatingContainers(updateNonGARatings);
        UpdateRatingsPanel();
    }

    /// <summary>
    /// Each Toggle wrapper starts a coroutine. Closing takes effect before StartCoroutine returns,
    /// because that path never yields; opening finishes only after a half-second delay.
    /// </summary>
    public void ToggleEmployeeWorkforcePanel(bool value)
    {
        StartCoroutine(IToggleEmployeeWorkforcePanel(value));
    }

    /// <summary>
    /// Opening sets isDisplayed first, closes the four other pop-ups and the ratings pop-up, and
    /// waits 0.5 seconds of real time, so it still works while game time is paused. It then
    /// refreshes the content and shows the panel only if isDisplayed is still true.
    /// </summary>
    private IEnumerator IToggleEmployeeWorkforcePanel(bool value)
    {
        employeeStatisticsPanel.isDisplayed = value;

        if (value)
        {
            ToggleVehicleWorkforcePanel(false);
            TogglePassengerPanel(false);
            ToggleBaggagePanel(false);
            ToggleAircraftStatisticsPanel(false);
            HideRatingsPanel();
            yield return new WaitForSecondsRealtime(0.5f); //so that panel 'closes' prior to refreshing content
            employeeStatisticsPanel.UpdatePanel();
            // A close call during the wait clears isDisplayed, so the late refresh leaves the
            // panel hidden.
            Utils.AttemptEnableDisableGameObject(employeeStatisticsPanel.gameObject, employeeStatisticsPanel.isDisplayed);
        }
        else
        {
            Utils.AttemptEnableDisableGameObject(employeeStatisticsPanel.gameObject, value);
        }
    }

    public void ToggleVehicleWorkforcePanel(bool value)
    {
        StartCoroutine(IToggleVehicleWorkforcePanel(value));
    }

    /// <summary>
    /// Same open and close sequence as the employee panel, applied to the vehicle panel.
    /// </summary>
    private IEnumerator IToggleVehicleWorkforcePanel(bool value)
    {
        vehicleStatisticsPanel.isDisplayed = value;

        if (value)
        {
            ToggleEmployeeWorkforcePanel(false);
            TogglePassengerPanel(false);
            ToggleBaggagePanel(false);
            ToggleAircraftStatisticsPanel(false);
            HideRatingsPanel();
            yield return new WaitForSecondsRealtime(0.5f); //so that panel 'closes' prior to refreshing content
            vehicleStatisticsPanel.UpdatePanel();
            Utils.AttemptEnableDisableGameObject(vehicleStatisticsPanel.gameObject, vehicleStatisticsPanel.isDisplayed);
        }
        else
        {
            Utils.AttemptEnableDisableGameObject(vehicleStatisticsPanel.gameObject, value);
        }
    }

    public void TogglePassengerPanel(bool value)
    {
        StartCoroutine(ITogglePassengerPanel(value));
    }

    /// <summary>
    /// Same open and close sequence, applied to the passenger panel.
    /// </summary>
    private IEnumerator ITogglePassengerPanel(bool value)
    {
        passengerStatisticsPanel.isDisplayed = value;

        if (value)
        {
            ToggleEmployeeWorkforcePanel(false);
            ToggleVehicleWorkforcePanel(false);
            ToggleBaggagePanel(false);
            ToggleAircraftStatisticsPanel(false);
            HideRatingsPanel();
            yield return new WaitForSecondsRealtime(0.5f); //so that panel 'closes' prior to refreshing content
            passengerStatisticsPanel.UpdatePanel();
            Utils.AttemptEnableDisableGameObject(passengerStatisticsPanel.gameObject, passengerStatisticsPanel.isDisplayed);
        }
        else
        {
            Utils.AttemptEnableDisableGameObject(passengerStatisticsPanel.gameObject, value);
        }
    }

    public void ToggleBaggagePanel(bool value)
    {
        StartCoroutine(IToggleBaggagePanel(value));
    }

    /// <summary>
    /// Same open and close sequence, applied to the baggage panel.
    /// </summary>
    private IEnumerator IToggleBaggagePanel(bool value)
    {
        baggageStatisticsPanel.isDisplayed = value;

        if (value)
        {
            TogglePassengerPanel(false);
            ToggleEmployeeWorkforcePanel(false);
            ToggleVehicleWorkforcePanel(false);
            ToggleAircraftStatisticsPanel(false);
            HideRatingsPanel();
            yield return new WaitForSecondsRealtime(0.5f); //so that panel 'closes' prior to refreshing content
            baggageStatisticsPanel.UpdatePanel();
            Utils.AttemptEnableDisableGameObject(baggageStatisticsPanel.gameObject, baggageStatisticsPanel.isDisplayed);
        }
        else
        {
            Utils.AttemptEnableDisableGameObject(baggageStatisticsPanel.gameObject, value);
        }
    }

    public void ToggleAircraftStatisticsPanel(bool value)
    {
        StartCoroutine(IToggleAircraftStatisticsPanel(value));
    }

    /// <summary>
    /// Same open and close sequence, applied to the aircraft panel.
    /// </summary>
    private IEnumerator IToggleAircraftStatisticsPanel(bool value)
    {
        aircraftStatisticsPanel.isDisplayed = value;

        if (value)
        {
            TogglePassengerPanel(false);
            ToggleEmployeeWorkforcePanel(false);
            ToggleVehicleWorkforcePanel(false);
            ToggleBaggagePanel(false);
            HideRatingsPanel();
            yield return new WaitForSecondsRealtime(0.5f); //so that panel 'closes' prior to refreshing content
            aircraftStatisticsPanel.UpdatePanel();
            Utils.AttemptEnableDisableGameObject(aircraftStatisticsPanel.gameObject, aircraftStatisticsPanel.isDisplayed);
        }
        else
        {
            Utils.AttemptEnableDisableGameObject(aircraftStatisticsPanel.gameObject, value);
        }
    }

    /// <summary>
    /// Closes all five statistics pop-ups and the ratings pop-up at once.
    /// </summary>
    public void HideForcePanels()
    {
        ToggleEmployeeWorkforcePanel(false);
        TogglePassengerPanel(false);
        ToggleVehicleWorkforcePanel(false);
        ToggleBaggagePanel(false);
        ToggleAircraftStatisticsPanel(false);
        HideRatingsPanel();
    }

    /// <summary>
    /// Shows each workload marker only while JobTaskController reports excessive job-task load for
    /// that agent type; called on five-minute ticks.
    /// </summary>
    private void UpdateWorkForceLoadNotificationIcons()
    {
        Utils.AttemptEnableDisableGameObject(employeeWorkLoadNotification.gameObject, Singleton<JobTaskController>.Instance.DoesExcessiveJobTaskLoadForAgentTypeExist(Enums.JobTaskType.Employee));  
        Utils.AttemptEnableDisableGameObject(vehicleWorkLoadNotification.gameObject, Singleton<JobTaskController>.Instance.DoesExcessiveJobTaskLoadForAgentTypeExist(Enums.JobTaskType.Vehicle));
    }

    /// <summary>
    /// A positive unread count shows the number in white. Zero or less shows 0, with the icon and
    /// the text in gray.
    /// </summary>
    public void UpdateEmailIcon()
    {
        int nbrOfUnreadEmails = Singleton<EmailController>.Instance.GetNbrOfUnreadEmails();

        if (nbrOfUnreadEmails > 0)
        {
            unreadEmailsText.text = nbrOfUnreadEmails.ToString();
            emailIcon.color = Color.white;
            unreadEmailsText.color = Color.white;
        }
        else
        {
            unreadEmailsText.text = "0";
            emailIcon.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.gray;
            unreadEmailsText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.gray;
        }
    }

    /// <summary>
    /// Full sandbox shows +/- before the amount and returns before recoloring, so the indicator
    /// keeps its earlier color. All three texts use the same positive-balance localization key.
    /// </summary>
    public void UpdateHourlyBalance(float newBalance, bool fullSandbox)
    {
        if (fullSandbox)
        {
            hourlyBalanceText.text = LocalizationManager.GetLocalizedValueVariables("InteractionPanelUI.cs.key.positive-balance", noChange + Utils.GetCurrencyFormat(newBalance, "C0"));
            return;
        }

        // A non-zero balance is shown as whole-unit currency, while zero gets the +/- prefix. A
        // balance of -120 shows the currency string for -120 with a light red indicator; 0 shows
        // +/- and the currency string for 0 with light green.
        hourlyBalanceText.text = newBalance != 0 ? LocalizationManager.GetLocalizedValueVariables("InteractionPanelUI.cs.key.positive-balance", Utils.GetCurrencyFormat(newBalance, "C0")) : LocalizationManager.GetLocalizedValueVariables("InteractionPanelUI.cs.key.positive-balance", noChange + Utils.GetCurrencyFormat(newBalance, "C0"));
        hourlyBalanceImage.color = newBalance < 0 ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
    }

    /// <summary>
    /// Skipped while the UI is hidden or before the load is complete. Full sandbox shows an
    /// infinity sign, centered, and leaves the button color unchanged.
    /// </summary>
    public void UpdateTotalFundsText(float funds, bool fullSandbox)
    {
        if (UIController.showUI && SaveLoadGameDataController.loadComplete)
        {
            if (fullSandbox)
            {
                totalFundsText.alignment = TextAlignmentOptions.CenterGeoAligned;
                totalFundsText.text = "∞";
                return;
            }

            // Funds are shown as whole-unit currency, left-aligned; the button turns light red
            // below zero and dark gray at zero or above.
            totalFundsText.alignment = TextAlignmentOptions.CaplineLeft;
            totalFundsText.text = Utils.GetCurrencyFormat(funds, "C0");
            fundsButton.targetGraphic.color = funds < 0 ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed : SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelDarkGray;
        }
    }

    /// <summary>
    /// Floating funds text that moves by offset from defaultFundsTransform and plays no sound.
    /// Nothing happens while the UI is hidden or the pool gives nothing back.
    /// </summary>
    public void AddFundsText(float sum, float time)
    {
        FundsTextContainer prefab;
        if (UIController.showUI && pool.TryGetPoolObject(true, out prefab))
        {
            prefab.SetContainer(sum, defaultFundsTransform);

            // Unity does not call Update on an inactive object, so a container added while this
            // panel is inactive would never move; it goes straight back to the pool instead.
            if (gameObject.activeInHierarchy)
            {
                prefab.addToPosition = true;
                prefab.time = time;
                currentlyDisplayedFunds.Add(prefab);
            }
            else
            {
                pool.ReturnPoolObject(prefab);
            }
        }
    }

    /// <summary>
    /// Variant anchored to the world position of an ITransform. The container starts from that
    /// position, and the same inactive-panel rule returns it to the pool at once.
    /// </summary>
    public void AddFundsText(float sum, ITransform positionTransform, float time, bool playSound = true)
    {
        FundsTextContainer prefab;
        if (UIController.showUI && pool.TryGetPoolObject(true, out prefab))
        {
            prefab.SetContainer(sum, defaultFundsTransform);

            // The receive-money clip plays at the source position only for positive sums with
            // playSound set; losses and zero stay silent.
            if (playSound && sum > 0f)
            {
                Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.RecieveMoney, 5f, positionTransform.Position, 50, false);
            }

            if (gameObject.activeInHierarchy)
            {
                prefab.startPosition = positionTransform.Position;
                prefab.time = time;
                currentlyDisplayedFunds.Add(prefab);
            }
            else
            {
                pool.ReturnPoolObject(prefab);
            }
        }
    }

    /// <summary>
    /// Same as the ITransform variant, but takes a plain world position.
    /// </summary>
    public void AddFundsTextAtPosition(float sum, Vector3 position, float time, bool playSound = true)
    {
        FundsTextContainer prefab;
        if (UIController.showUI && pool.TryGetPoolObject(true, out prefab))
        {
            prefab.SetContainer(sum, defaultFundsTransform);

            if (playSound && sum > 0f)
            {
                Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.RecieveMoney, 5f, position, 50, false);
            }

            if (gameObject.activeInHierarchy)
            {
                prefab.startPosition = position;
                prefab.time = time;
                currentlyDisplayedFunds.Add(prefab);
            }
            else
            {
                pool.ReturnPoolObject(prefab);
            }
        }
    }

    /// <summary>
    /// The status icon is light green while the airport data's airportStatus is true, light red
    /// otherwise.
    /// </summary>
    public void UpdateAirportStatus()
    {
        airportStatusIcon.color = Singleton<AirportController>.Instance.AirportData.airportStatus ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
    }

    //pure observable methods

    public void NotifyMinuteHasPassedInstant()
    {
        // The first minute tick also refreshes all data displays and the date, and sets
        // firstUpdated, which lets Update start closing pop-ups. Later ticks only redraw the
        // clock.
        if (!firstUpdated)
        {
            UpdateDataDisplays();
            UpdateDate(Singleton<TimeController>.Instance.GetCurrentWorldTime());
            firstUpdated = true;
        }

        UpdateClock(Singleton<TimeController>.Instance.GetCurrentWorldTime());
    }

    /// <summary>
    /// Every five game minutes the weather, statistics, ratings and email displays are refreshed
    /// and the workload markers rechecked.
    /// </summary>
    public void NotifyFiveMinutesHasPassed()
    {
        UpdateDataDisplays();
        UpdateWorkForceLoadNotificationIcons();
    }

    /// <summary>
    /// Day ticks redraw the weekday, the date and the season icon.
    /// </summary>
    public void NotifyDayHasPassed()
    {
        UpdateDate(Singleton<TimeController>.Instance.GetCurrentWorldTime());
    }

    /// <summary>
    /// The detailed ratings pop-up is refilled only while it is visible; the compact icons are
    /// refreshed in either case.
    /// </summary>
    private void UpdateDataDisplays()
    {
        UpdateWeatherSummaryComponents();
        UpdateStatisticsDisplay();
        UpdateRatingsDisplay();
        if (ratingsPanel.gameObject.activeInHierarchy)
        {
            UpdateRatingsPanel();
        }
        UpdateEmailIcon();
    }

    /// <summary>
    /// Only the MultipleTerminals project matters here: its status shows or hides the terminal
    /// overlay button.
    /// </summary>
    public void NotifyProjectCompleted(Enums.SpecificProjectType project, bool status, bool hideNotifications)
    {
        if (project == Enums.SpecificProjectType.MultipleTerminals)
        {
            Utils.AttemptEnableDisableGameObject(toggleTerminalOverlayButton.gameObject, status);
        }
    }

    /// <summary>
    /// True while any of the security patrol, analysis, template or heatmaps mode panels is active
    /// in the hierarchy.
    /// </summary>
    public bool ExtraPanelOpen
    {
        get
        {
            return securityPatrolPanel.gameObject.activeInHierarchy ||
                   analysisModePanel.gameObject.activeInHierarchy ||
                   templateModePanel.gameObject.activeInHierarchy ||
                   heatmapsModePanel.gameObject.activeInHierarchy;
        }
    }

    /// <summary>
    /// Common reset before a mode panel opens. It closes all panels and switches off zone analysis
    /// and path analysis, passing the Person agent type.
    /// </summary>
    private void HideInteractionPanels()
    {
        Singleton<UIController>.Instance.HideAllPanels();
        Singleton<UIController>.Instance.EnableDisableZoneAnalysis(false);
        Singleton<UIController>.Instance.EnableDisablePathfindingAnalysis(Enums.AgentType.Person, false);
    }

    /// <summary>
    /// Opening closes other interactions first. Closing only hides the heatmaps mode panel and does
    /// not change HeatMapManager's overlays.
    /// </summary>
    public void OpenHideHeatMapModePanel(bool status)
    {
        if (status)
        {
            HideInteractionPanels();
        }

        Utils.AttemptEnableDisableGameObject(heatmapsModePanel.gameObject, status);
    }

    /// <summary>
    /// Same open and close rule, applied to the analysis mode panel.
    /// </summary>
    public void OpenHideAnalysisModePanel(bool status)
    {
        if (status)
        {
            HideInteractionPanels();
        }

        Utils.AttemptEnableDisableGameObject(analysisModePanel.gameObject, status);
    }

    /// <summary>
    /// Opening ends any patrol interaction in InvestigationPanelUI, closes other panels and plots
    /// all patrols with a null argument. Closing clears patrol graphics only when UIController
    /// reports no patrol interaction, so an active patrol edit keeps its drawings.
    /// </summary>
    public void OpenHideSecurityPatrolPanel(bool status)
    {
        if (status)
        {
            Singleton<InvestigationPanelUI>.Instance.ShouldTerminatePatrolInteraction(true, false);
            HideInteractionPanels();
            Singleton<JobTaskController>.Instance.PlotAllPatrols(null);
        }
        else if (!Singleton<UIController>.Instance.isInteractingWithPatrols)
        {
            Singleton<InvestigationPanelUI>.Instance.FlushRelatedUIGraphics();
        }

        Utils.AttemptEnableDisableGameObject(securityPatrolPanel.gameObject, status);
    }

    /// <summary>
    /// Same open and close rule, applied to the template mode panel.
    /// </summary>
    public void OpenHideTemplateModePanel(bool status)
    {
        if (status)
        {
            HideInteractionPanels();
        }

        Utils.AttemptEnableDisableGameObject(templateModePanel.gameObject, status);
    }

    /// <summary>
    /// Closes interaction and object panels, then opens the color picker on the canvas for the
    /// placeholder's PlaceableObject.
    /// </summary>
    private void ToggleColorModePanel()
    {
        HideInteractionPanels();
        Singleton<UIController>.Instance.HideAllObjectPanels();
        Singleton<UIController>.Instance.ToggleColorPickerPanelOnCanvas(placeHolder.GetComponent<PlaceableObject>(), false);
    }

    /// <summary>
    /// The floor buttons set the label from ChangeFloor's return value, whereas this reads
    /// FloorManager.currentFloor directly.
    /// </summary>
    public void UpdateFloorText()
    {
        floorText.text = FloorManager.currentFloor.ToString();
    }

    /// <summary>
    /// Starts the template button's bubble effect with fixed arguments.
    /// </summary>
    public void BubbleTemplateButton()
    {
        templateButtonBubble.EnableBubbleEffect(-1f, 1f, true);
    }
}
