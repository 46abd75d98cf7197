/*
 * Drives the check-in desk's object panel. Initialize caches the child widgets, and LoadPanel
 * binds a desk, draws the panel and starts the scrolling weather banner. UpdatePanel is then
 * called again to refresh the schedule, the weather text and the current-flight card. It rebuilds
 * the buttons and connection lines only when the desk's baggage-bay connection flag has changed
 * since the last call. Button handlers act on every selected check-in desk when several are
 * selected, and otherwise on the bound desk, passing a callback that reloads the panel's children
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Unity.Mathematics;
using System.Linq;

public class CheckInDeskUI : DeskUI, IObjectPanel<CheckInDeskController>
{
    /// <summary>
    /// Desk bound by LoadPanel; every refresh and handler below reads it, so Initialize alone
    /// leaves the panel unusable until a desk is loaded.
    /// </summary>
    private CheckInDeskController checkInDesk;

    /// <summary>
    /// Mirrors whether the flight fields are shown, so UpdatePanel toggles the card only on a real
    /// change.
    /// </summary>
    private bool currentFlightDisplayActive;
    private Transform scheduleList;

    private Image airlineLogo;
    private TextMeshProUGUI airlineNameText;
    private TextMeshProUGUI flightNbrText;
    private TextMeshProUGUI destinationText;
    private TextMeshProUGUI departureTimeText;
    private TextMeshProUGUI classText;
    private TextMeshProUGUI statusText;
    private TextMeshProUGUI errorText;

    private TextMeshProUGUI messageText;
    private RectTransform messageTextRect;
    /// <summary>
    /// Local position of the banner text captured at Initialize; the scroll coroutine resets to it
    /// on each wrap.
    /// </summary>
    private Vector3 startRectPosition;

    /// <summary>
    /// Prefab instantiated under scheduleList, one per listed flight.
    /// </summary>
    public GameObject checkInScheduleContainer;

    public override void Initialize()
    {
        // All lookups are fixed hierarchy paths; renaming a child object in the prefab makes Find
        // return null and the GetComponent call on it throw.
        Transform currentFlightDisplay = transform.Find("CurrentFlightDisplay");
        airlineLogo = currentFlightDisplay.Find("AirlineBanner/AirlineLogo").GetComponent<Image>();
        airlineNameText = currentFlightDisplay.Find("AirlineBanner/AirlineNameText").GetComponent<TextMeshProUGUI>();
        flightNbrText = currentFlightDisplay.Find("FlightNbrText").GetComponent<TextMeshProUGUI>();
        destinationText = currentFlightDisplay.Find("DestinationText").GetComponent<TextMeshProUGUI>();
        departureTimeText = currentFlightDisplay.Find("DepartureTimeText").GetComponent<TextMeshProUGUI>();
        classText = currentFlightDisplay.Find("ClassText").GetComponent<TextMeshProUGUI>();
        statusText = currentFlightDisplay.Find("StatusText").GetComponent<TextMeshProUGUI>();

        messageText = currentFlightDisplay.Find("MessageBanner/MessageText").GetComponent<TextMeshProUGUI>();
        messageTextRect = messageText.GetComponent<RectTransform>();
        // Must be captured before the scroll coroutine first moves the text, or the wrap target
        // would be a shifted position.
        startRectPosition = messageTextRect.localPosition;
        errorText = currentFlightDisplay.Find("ErrorText").GetComponent<TextMeshProUGUI>();
        // Set true so that the following call is treated as a change; the call itself stores
        // false, leaving the flight fields hidden and the error text shown until a valid flight
        // appears.
        currentFlightDisplayActive = true;

        scheduleList = transform.Find("ScheduleDisplay/ContainerList/List");

        ActivateDeactivateCurrentFlightDisplay(false);
    }

    public void LoadPanel(CheckInDeskController checkInDesk)
    {
        this.checkInDesk = checkInDesk;
        // Snapshot taken before the first UpdatePanel, so that call does not see a connection
        // change and rebuild buttons and lines a second time.
        isConnectedToBaggageBay = checkInDesk.connectedToBaggageBay;
        base.LoadPanel(checkInDesk);
        ObjectPanelUI.Instance.Width = 0;
        checkInDesk.ActivateDeactivateStaticQueueOverlay(true);
        UpdatePanel();
        gameObject.SetActive(true);
        // Scrolls the banner for as long as the panel object stays active.
        StartCoroutine(ScrollPanelMessageText());
    }

    /// <summary>
    /// Last connection flag the panel has reacted to; compared with the desk on every update.
    /// </summary>
    private bool isConnectedToBaggageBay;
    public override void UpdatePanel()
    {
        base.UpdatePanel();

        // Buttons and lines depend on the connection state, so a change detected here redraws them
        // without reopening the panel.
        if(checkInDesk.connectedToBaggageBay != isConnectedToBaggageBay)
        {
            isConnectedToBaggageBay = checkInDesk.connectedToBaggageBay;
            LoadButtonsAndMessages();
            LoadConnectionLines();
        }

        // The schedule list is destroyed and rebuilt on every update.
        GenerateCheckInScheduleContainers();
        WeatherData localWeather = Singleton<WeatherController>.Instance.GetCurrentWeatherData();
        messageText.text = LocalizationManager.GetLocalizedValueVariables("BoardingDeskUI.cs.key.40", new string[] { LocalizationManager.GetGenericKeyFromEnum(localWeather.weatherState), localWeather.TemperatureString,  localWeather.WindSpeedKnotsString.ToUpper(),  localWeather.PrecipitationChanceString });
        // Default status text; the branches below overwrite it when a flight is shown.
        statusText.text = LocalizationManager.GetLocalizedValue("CheckInDeskUI.cs.key.21");
        // Prefers the first entry of currentFlights when it is non-null and falls back to the
        // desk's GetFirstFlight; with neither available, f stays null and the card is hidden.
        CommercialFlightModel f = (checkInDesk.currentFlights.Count > 0 && checkInDesk.currentFlights[0] != null) ? checkInDesk.currentFlights[0] : null;
        if (f == null && checkInDesk.GetFlightCount() > 0)
        {
            f = checkInDesk.GetFirstFlight();
        }

        if (f != null)
        {
            if (f.isAllocated && !f.isCanceled && !f.isCompleted)
            {
                if (!currentFlightDisplayActive)
                {
                    ActivateDeactivateCurrentFlightDisplay(true);
                }

                // Staffed desks show the full flight card; automated desks show a generic label
                // instead.
                if (!checkInDesk.isAutomated)
                {
                    AirlineModel airline = f.Airline;
                    // Without an airline there is no logo or name to show, so the card is hidden
                    // and the rest of the refresh is skipped.
                    if (airline == null || f.isCompleted)
                    {
                        ActivateDeactivateCurrentFlightDisplay(false);
                        return;
                    }

                    Utils.AttemptEnableDisableGameObject(airlineLogo.gameObject, true);
                    airlineLogo.sprite = airline.BusinessLogo;
                    airlineNameText.text = airline.businessName.ToUpper();
                    flightNbrText.text = f.departureFlightNbr;
                    destinationText.text = f.departureRoute.ToAirport.city.cityName + " (" + f.departureRoute.ToAirport.airportIATACode + ")";
                    departureTimeText.text = Utils.GetTimeBasedOnUnitSystem(f.departureTimeDT, GameSettingManager.AmPM);
                    classText.text = LocalizationManager.GetLocalizedValue("DataPlaceholderAudio.cs.key.5");
                    // Before check-in opens, the status shows the opening time, and while check-in
                    // runs it shows an in-progress message.
                    if (!f.isCheckingIn)
                    {
                        statusText.text = LocalizationManager.GetLocalizedValueVariables("CheckInDeskUI.cs.key.25", new string[] { Utils.GetTimeBasedOnUnitSystem(f.CheckInOpenTime, GameSettingManager.AmPM) });
                    }
                    else if (f.isCheckingIn)
                    {
                        statusText.text = LocalizationManager.GetLocalizedValue("CheckInDeskUI.cs.key.26");
                    }
                    // Checked last so a closed check-in always wins; the closing time is
                    // CheckInOpenTime plus checkInDuration, so an opening at 08:00 with a two-hour
                    // duration shows 10:00.
                    if (f.checkinClosed)
                    {
                        statusText.text = LocalizationManager.GetLocalizedValueVariables("CheckInDeskUI.cs.key.27", new string[] { Utils.GetTimeBasedOnUnitSystem(f.CheckInOpenTime.Add(f.checkInDuration), GameSettingManager.AmPM) });
                    }
                }
                else
                {
                    Utils.AttemptEnableDisableGameObject(airlineLogo.gameObject, false);
                    airlineNameText.text = LocalizationManager.GetLocalizedValue("CheckInDeskUI.cs.key.0");
                    // Fields are blanked rather than hidden so the card keeps its layout for
                    // automated desks.
                    flightNbrText.text = "";
                    destinationText.text = "";
                    departureTimeText.text = "";
                    classText.text = "";
                    if (f.isCheckingIn)
                    {
                        statusText.text = LocalizationManager.GetLocalizedValue("CheckInDeskUI.cs.key.1");
                    }
                    else
                    {
                        statusText.text = LocalizationManager.GetLocalizedValue("RunwayUI.cs.key.29");
                    }
                }
            }
            else
            {
                // Canceled, completed or unallocated flights hide the card.
                if (currentFlightDisplayActive)
                {
                    ActivateDeactivateCurrentFlightDisplay(false);
                }
            }
        }
        else
        {
            if (currentFlightDisplayActive)
            {
                ActivateDeactivateCurrentFlightDisplay(false);
            }
        }
    }

    public override void LoadButtonsAndMessages()
    {
        // Clears all spawned panel children and resets the button row, so this method can be
        // called repeatedly without duplicating entries.
        ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
        ObjectPanelUI.Instance.defaultButtonsPanel.Reset();

        if (!checkInDesk.isAutomated)
        {
            // Small desks get no employee selector here.
            if (checkInDesk.objectSize != Enums.ThreeStepScale.Small)
            {
                ObjectPanelUI.Instance.SpawnNbrOfStationedEmployeesSelector(checkInDesk, LocalizationManager.GetLocalizedValue("generic.key.passenger-service-agent").ToLower()); //Nbr of Passenger Service Agents
            }
        }

        // Exactly one status message is spawned per call: inactive, baggage system off, bay in
        // reach or not, no bay, or plain active for small desks without a bay.
        if (checkInDesk.isActivated)
        {
            if (Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled)
            {
                if (checkInDesk.ConnectedBaggageBay != null)
                {
                    if (checkInDesk.connectedToBaggageBay)
                    {
                        ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("StandUI.cs.key.31"), LocalizationManager.GetLocalizedValue("CheckInDeskUI.cs.key.30"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen); //Connected to a baggage bay
                    }
                    else
                    {
                        ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("BaggageClaimAreaUI.cs.key.4"), LocalizationManager.GetLocalizedValue("CheckInDeskUI.cs.key.32"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed); //Baggage claimout of reach
                    }
                }
                else
                {
                    //If the check-in desk is small, there is no need to have a connection with a baggage bay, because it can't connect to bins and bags
                    if (checkInDesk.objectSize != Enums.ThreeStepScale.Small)
                    {
                        ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("StandUI.cs.key.31"), LocalizationManager.GetLocalizedValue("CheckInDeskUI.cs.key.34"), SingletonNonDestroy<DataPlaceholderColors>.Instance.orange); //No baggage bay in reach
                    }
                    else
                    {
                        ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("StandUI.cs.key.31"), LocalizationManager.GetLocalizedValue("CheckInDeskUI.cs.key.2"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray); //Active
                    }
                }
            }
            else
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("StandUI.cs.key.31"), LocalizationManager.GetLocalizedValue("CheckInDeskUI.cs.key.36"), SingletonNonDestroy<DataPlaceholderColors>.Instance.superLightGray); //Baggage handling system off
            }
        }
        else
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("StandUI.cs.key.31"), LocalizationManager.GetLocalizedValue("CheckInDeskUI.cs.key.38"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed); //Inactive
        }

        // A desk inside the secure zone gets an extra warning on top of its status message.
        if(checkInDesk.currentGenericZoneType == Enums.GenericZoneType.SecureZone)
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("StandUI.cs.key.50"), LocalizationManager.GetLocalizedValue("CheckInDeskUI.cs.key.security-not-allowed"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
        }

        // Baggage buttons exist only for desks larger than small; the connect button's label and
        // subtitle switch on whether a bay is assigned.
        if (checkInDesk.objectSize != Enums.ThreeStepScale.Small)
        {
            bool connected = (checkInDesk.ConnectedBaggageBay != null);
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.orange, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIBag, (connected) ? "BaggageClaimAreaUI.cs.key.12" : "BaggageClaimAreaUI.cs.key.13", //Connect to bay || Connect to intake
                (connected) ? LocalizationManager.GetLocalizedValue("StandUI.cs.key.63") : "", ConnectToBaggageBay, "", ""); //Connected to
            // The button that removes the connection appears only when there is a bay to remove.
            if (connected)
            {
                ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIClearBaggageBay, "StandUI.cs.key.62", "StandUI.cs.key.63", RemoveCargoBayConnection, "", "");  //Show destination of bags //Connected to
            }
        }
        if (!checkInDesk.isAutomated)
        {
            SpawnQueueButton();
        }
        SpawnToggleButton(checkInDesk);

        // With several check-in desks selected, the panel switches to its multi-selection layout
        // and lines.
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<CheckInDeskController>(out CheckInDeskController[] desks))
        {
            SetMultipleSelectionUI();
        }
    }

    protected override void LoadConnectionLines()
    {
        base.LoadConnectionLines();
        // Multi-selection draws one line per selected desk and skips the single-desk line.
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<CheckInDeskController>(out CheckInDeskController[] desks))
        {
            LoadMultipleConnectionLines(desks);
            return;
        }

        LoadSingleConnectionLines(this.checkInDesk);
    }

    /// <summary>
    /// Draws nothing when no bay is assigned. The colour is red when the desk is inactive or the
    /// bay is out of reach, super-light gray when the baggage system is off, and light green
    /// otherwise; the red test comes first, so an inactive desk stays red even with the system off.
    /// </summary>
    private void LoadSingleConnectionLines(CheckInDeskController checkInDesk)
    {
        Color colour;
        PlaceableObject target = checkInDesk.ConnectedBaggageBay;
        if (target != null)
        {
            if (!checkInDesk.isActivated || !checkInDesk.connectedToBaggageBay)
            {
                colour = SingletonNonDestroy<DataPlaceholderColors>.Instance.red;
            }
            else if (!Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled)
            {
                colour = SingletonNonDestroy<DataPlaceholderColors>.Instance.superLightGray;
            }
            else
            {
                colour = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
            }

            Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(checkInDesk.Position, target.Position, colour, 0.5f, false, false);
        }
    }

    private void LoadMultipleConnectionLines(CheckInDeskController[] desks)
    {
        // Clears any existing lines first so each desk ends up with one line, not duplicates from
        // earlier calls.
        Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();
        for(int i = 0; i < desks.Length; i++)
        {
            LoadSingleConnectionLines(desks[i]);
        }
    }

    public override void HidePanel()
    {
        StopCoroutine(ScrollPanelMessageText());
        // Undoes the queue overlay that LoadPanel switched on.
        checkInDesk.ActivateDeactivateStaticQueueOverlay(false);
        Singleton<ConnectionLineController>.Instance.ResetConnectionLine();
        base.HidePanel();
    }

    protected override void ToggleActivateDeactivate()
    {
        base.ToggleActivateDeactivate();
        // Activation changes the line colour, so lines are redrawn after the toggle.
        LoadConnectionLines();
    }

    private void ActivateDeactivateCurrentFlightDisplay(bool status)
    {
        Utils.AttemptEnableDisableGameObject(airlineLogo.gameObject, status);
        Utils.AttemptEnableDisableGameObject(airlineNameText.gameObject, status);
        Utils.AttemptEnableDisableGameObject(flightNbrText.gameObject, status);
        Utils.AttemptEnableDisableGameObject(destinationText.gameObject, status);
        Utils.AttemptEnableDisableGameObject(departureTimeText.gameObject, status);
        Utils.AttemptEnableDisableGameObject(classText.gameObject, status);
        Utils.AttemptEnableDisableGameObject(statusText.gameObject, status);
        // The error text is the inverse of the flight fields, so exactly one of the two is
        // visible.
        Utils.AttemptEnableDisableGameObject(errorText.gameObject, !status);
        currentFlightDisplayActive = status;
    }

    public IEnumerator ScrollPanelMessageText()
    {
        // Starts at a random x between -450 and the stored start, so the text does not always
        // begin at the same point when the panel opens.
        messageTextRect.localPosition = new Vector3(Utils.RandomRangeF(-450, startRectPosition.x), messageTextRect.localPosition.y, messageTextRect.localPosition.z);
        do
        {
            // Moves 0.5 units left per fixed update; for a start x of 300, reaching -450 takes
            // (300 + 450) / 0.5 = 1500 steps before the text jumps back to the stored start.
            messageTextRect.localPosition = new Vector3(messageTextRect.localPosition.x - 0.5f, messageTextRect.localPosition.y, messageTextRect.localPosition.z);
            if (messageTextRect.localPosition.x < -450)
            {
                messageTextRect.localPosition = startRectPosition;
            }
            // Paced by physics steps, so the scroll speed follows the fixed timestep rather than
            // the frame rate.
            yield return new WaitForFixedUpdate();
        }
        while (true);
    }

    /// <summary>
    /// With several desks selected, every one of them enters bay connection; otherwise only the
    /// bound desk does.
    /// </summary>
    public void ConnectToBaggageBay()
    {
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<CheckInDeskController>(out CheckInDeskController[] desks))
        {
            ConnectMultipleToBaggageBay(desks);
            return;
        }

        // The callback reloads the panel children once the connection finishes, so labels and
        // buttons reflect the new bay.
        ObjectPanelUI.Instance.ConnectToConnectableObject(Enums.ConnectableObjectType.BaggageBay, checkInDesk.Position, checkInDesk, () => ReloadObjectPanelPrefabChildren());
    }

    public void ConnectMultipleToBaggageBay(CheckInDeskController[] desks)
    {
        for(int i = 0; i < desks.Length; i++)
        {
            // One connection request and one reload callback per desk.
            ObjectPanelUI.Instance.ConnectMultipleToConnectableObject(Enums.ConnectableObjectType.BaggageBay, desks[i].Position, desks[i], ()=>ReloadObjectPanelPrefabChildren());
        }
    }

    public void RemoveCargoBayConnection()
    {
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<CheckInDeskController>(out CheckInDeskController[] desks))
        {
            RemoveMultipleCargoBayConnections(desks);
            return;
        }

        // Removal goes by the reference ID stored on the desk; the callback then refreshes the
        // panel.
        ObjectPanelUI.Instance.RemoveConnectableObjectConnection(checkInDesk.connectedCargoBayReferenceID, checkInDesk, () => ReloadObjectPanelPrefabChildren());
    }

    public void RemoveMultipleCargoBayConnections(CheckInDeskController[] desks)
    {
        for(int i = 0; i < desks.Length; i++)
        {
            ObjectPanelUI.Instance.RemoveConnectableObjectConnection(desks[i].connectedCargoBayReferenceID, desks[i], () => ReloadObjectPanelPrefabChildren());
        }
    }

    public override void SetMultipleSelectionUI()
    {
        base.SetMultipleSelectionUI();
        // Lines for every selected desk are drawn on top of the base multi-selection layout.
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<CheckInDeskController>(out CheckInDeskController[] desks))
        {
            LoadMultipleConnectionLines(desks);
        }
    }

    public void GenerateCheckInScheduleContainers()
    {
        DestroyContainers();

        // Copies the list so sorting does not reorder the desk's own currentFlights.
        CommercialFlightModel[] candidates = checkInDesk.currentFlights.ToArray();

        // Sort by hour, then by minute
        candidates = candidates.OrderBy((f) => f == null ? int.MaxValue : f.departureTimeDT.Hour).ThenBy((f) => f == null ? 0 : f.departureTimeDT.Minute).ToArray();

        // At most five entries are examined. Filtering happens after this cut, so with seven
        // flights where two of the first five are closed, only three rows appear even though later
        // flights might qualify.
        int count = Utils.ClampMax(candidates.Length, 5);

        for(int i = 0; i < count; i++)
        {
            CommercialFlightModel f = candidates[i];
            if (f != null)
            {
                // Only active, allocated, open flights whose check-in has not closed get a row.
                if(f.isActivated && f.isAllocated && !f.isCanceled && !f.isCompleted && !f.checkinClosed)
                {
                    GameObject container = Instantiate(checkInScheduleContainer, scheduleList);
                    container.GetComponent<CheckInScheduleContainerUI>().SetContainer(f);
                }
            }
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount and the child indices stay stable
    /// while this loop runs. The old rows remain until then, next to the new ones spawned in the
    /// same frame.
    /// </summary>
    private void DestroyContainers()
    {
        int children = scheduleList.childCount;
        for (int j = 0; j < children; j++)
        {
            Destroy(scheduleList.GetChild(j).gameObject);
        }
    }
}
