/*
 * Runs the object panel for a boarding desk. LoadPanel stores the desk, runs the DeskUI base load,
 * turns on the desk's static queue overlay, fills the flight board through UpdatePanel and starts
 * a coroutine that scrolls a weather banner. LoadButtonsAndMessages rebuilds the buttons and
 * status messages from the desk's stand and airside shuttle bus stop connections. Each connect and
 * remove handler works on one of two paths: for a single desk it checks the desk and shows a
 * dialog when refused; for a multi-selection it loops over the selected desks and silently skips
 * those that fail similar checks. Connection lines are drawn per desk by
 * LoadSingleConnectionLines.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BoardingDeskUI : DeskUI, IObjectPanel<BoardingDeskController>
{
    /// <summary>
    /// Set by LoadPanel. Every handler and override here dereferences it.
    /// </summary>
    BoardingDeskController boardingDesk;

    /// <summary>
    /// Mirrors the visibility of the flight fields, so UpdatePanel toggles them only when the state
    /// changes.
    /// </summary>
    bool currentFlightDisplayActive = false;

    Image airlineLogo;
    TextMeshProUGUI airlineNameText;
    TextMeshProUGUI flightNbrText;
    TextMeshProUGUI destinationText;
    TextMeshProUGUI departureTimeText;
    TextMeshProUGUI classText;
    TextMeshProUGUI statusText;

    TextMeshProUGUI messageText;
    TextMeshProUGUI errorText;

    RectTransform messageTextRect;
    /// <summary>
    /// Resting position of the banner text. ScrollMessageText snaps back to it after the text
    /// passes x = -450.
    /// </summary>
    Vector3 startRectPosition;

    public override void Initialize()
    {
        Transform currentFlightDisplay = transform.Find("CurrentFlightDisplay");
        airlineLogo = currentFlightDisplay.Find("AirlineBanner").Find("AirlineLogo").GetComponent<Image>();
        airlineNameText = currentFlightDisplay.Find("AirlineBanner/AirlineNameText").GetComponent<TextMeshProUGUI>();
        flightNbrText = currentFlightDisplay.Find("FlightNbrText").GetComponent<TextMeshProUGUI>();
        destinationText = currentFlightDisplay.Find("DestinationText").GetComponent<TextMeshProUGUI>();
        departureTimeText = currentFlightDisplay.Find("DepartureTimeText").GetComponent<TextMeshProUGUI>();
        classText = currentFlightDisplay.Find("ClassText").GetComponent<TextMeshProUGUI>();
        statusText = currentFlightDisplay.Find("StatusText").GetComponent<TextMeshProUGUI>();

        Transform messageBanner = currentFlightDisplay.Find("MessageBanner");
        messageText = messageBanner.Find("MessageText").GetComponent<TextMeshProUGUI>();
        messageTextRect = messageText.GetComponent<RectTransform>();
        startRectPosition = messageTextRect.localPosition;

        errorText = currentFlightDisplay.Find("ErrorText").GetComponent<TextMeshProUGUI>();

        // The panel starts with the flight fields hidden and the error text shown.
        ToggleCurrentFlightDisplay(false);
    }

    public void LoadPanel(BoardingDeskController boardingDesk)
    {
        this.boardingDesk = boardingDesk;

        // The field is assigned before base.LoadPanel. LoadButtonsAndMessages, LoadConnectionLines
        // and UpdatePanel here all read boardingDesk.
        base.LoadPanel(boardingDesk);

        ObjectPanelUI.Instance.Width = 0;

        boardingDesk.ActivateDeactivateStaticQueueOverlay(true);

        UpdatePanel();

        Utils.AttemptEnableDisableGameObject(gameObject, true);

        StartCoroutine(ScrollMessageText());
    }

    public override void LoadButtonsAndMessages()
    {
        // Clears earlier message displays and buttons, so repeated calls rebuild the panel instead
        // of stacking duplicates.
        ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
        ObjectPanelUI.Instance.defaultButtonsPanel.Reset();

        //Spawn employee selector (not for mini desks)
        if (boardingDesk.objectSize != Enums.ThreeStepScale.Small)
        {
            ObjectPanelUI.Instance.SpawnNbrOfStationedEmployeesSelector(boardingDesk, LocalizationManager.GetLocalizedValue("generic.key.passenger-service-agent").ToLower());
        }

        //Show/hide stand connection options
        if (boardingDesk.ConnectedStand == null)
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.14"), LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.15"), 
                SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow, 
                SingletonNonDestroy<DataPlaceholderUI>.Instance.UIAircraft, "BoardingDeskUI.cs.key.16", ConnectToStand, "", "");
        }
        else
        {
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIDismissAircraft, 
                "BoardingDeskUI.cs.key.17", RemoveStandConnection, "", "");
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow, 
                SingletonNonDestroy<DataPlaceholderUI>.Instance.UIAircraft, "BoardingDeskUI.cs.key.18", ConnectToStand, "", "");

            //Stand occupancy status
            if (!boardingDesk.ConnectedStand.isActivated)
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.14"), LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.20"),
                    SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
            }

            if (boardingDesk.ConnectedStand.isActivated)
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.14"), LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.22"),
                    SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);

                // A stand that is handling a flight takes priority. Otherwise a flight still due
                // to board at the assigned stand gives the second message, so at most one of the
                // two appears.
                if (boardingDesk.ConnectedStand.IsHandlingFlight)
                {
                    ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.23"), LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.24"),
                    SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
                }
                else if(Singleton<AirTrafficController>.Instance.GetNextBoardingFlightByStand(boardingDesk.assignedStandReferenceID) != null)
                {
                    ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.23"), LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.26"),
                    SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
                }
            }
        }

        //Show/hide bus stop connection options
        if (boardingDesk.ConnectedAirsideShuttleBusStop == null)
        {
            // With no bus stop, the message is red only when the connected stand is remote. A
            // non-remote stand, or no stand at all, gives a gray message.
            if (boardingDesk.ConnectedStand != null)
            {
                if (boardingDesk.ConnectedStand.isRemote == true)
                {
                    ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("StandUI.cs.key.39"), LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.28"),
                    SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
                }
                else
                {
                    ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("StandUI.cs.key.39"), LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.30"),
                    SingletonNonDestroy<DataPlaceholderColors>.Instance.superLightGray);
                }
            }
            else
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("StandUI.cs.key.39"), LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.32"), 
                    SingletonNonDestroy<DataPlaceholderColors>.Instance.superLightGray);
            }

            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow,
                SingletonNonDestroy<DataPlaceholderUI>.Instance.UIAirsideShuttleBusStop, "BoardingDeskUI.cs.key.33", ConnectToAirsideShuttleBusStop, "", "");

        }
        else
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("StandUI.cs.key.39"), LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.35"), 
                SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIAirsideShuttleBusStop,
                "BoardingDeskUI.cs.key.36", ConnectToAirsideShuttleBusStop, "", "");
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIClearAirsideShuttleBusStop, 
                "BoardingDeskUI.cs.key.37", RemoveAirsideShuttleBusStopConnection, "", "");
        }

        // For a multi-selection, SetMultipleSelectionUI is applied on top of the single-desk
        // layout built above.
        if(Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out BoardingDeskController[] deskControllers))
        {
            SetMultipleSelectionUI();
        }
    }

    protected override void LoadConnectionLines()
    {
        base.LoadConnectionLines();

        // The desk's own lines are drawn after the base class lines.
        LoadSingleConnectionLines(boardingDesk);
    }

    /// <summary>
    /// The colour starts light gray. If a stand is found, it becomes red when the desk or stand is
    /// deactivated and green otherwise. If a bus stop is found, the colour is recomputed and a
    /// desk-to-stop line is drawn. The final step then draws desk-to-stand only when there is no
    /// such bus stop line; otherwise it draws stop-to-stand. For example, a desk with both a stand
    /// and a bus stop gets desk→stop and stop→stand, and no direct desk→stand line.
    /// </summary>
    private void LoadSingleConnectionLines(BoardingDeskController desk)
    {
        Color finalColor;
        bool lineAssigned = false;
        finalColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.superLightGray;

        PlaceableObject assignedStand = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(desk.assignedStandReferenceID);

        if (assignedStand != null)
        {
            if (!desk.isActivated || !assignedStand.isActivated)
            {
                finalColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.red;

            }
            else
            {
                finalColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.green;
            }

            if (desk.assignedStandReferenceID != null && !desk.assignedStandReferenceID.Equals(""))
            {
                lineAssigned = true;
            }
        }

        PlaceableObject assignedBusStop = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(desk.assignedAirsideShuttleBusStopReferenceID);

        if (assignedBusStop != null)
        {
            // The bus stop colour depends only on the desk and the stand, not on whether the bus
            // stop itself is activated.
            if (!desk.isActivated || (assignedStand != null && !assignedStand.isActivated))
            {
                finalColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.red;
            }
            else
            {
                finalColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.green;
            }

            if (desk.assignedAirsideShuttleBusStopReferenceID != null && !desk.assignedAirsideShuttleBusStopReferenceID.Equals(""))
            {
                Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(desk.Position, assignedBusStop.Position, finalColor, 0.5f, false, false);
                // Clearing the flag routes the stand link through the bus stop instead of drawing
                // it from the desk.
                lineAssigned = false;
            }
        }

        if (lineAssigned)
        {
            Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(desk.Position, assignedStand.Position, finalColor, 0.5f, false, false);
            return;
        }
        else
        {
            if (assignedStand != null && assignedBusStop != null)
            {
                Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(assignedBusStop.Position, assignedStand.Position, finalColor, 0.5f, false, false);
            }
        }
    }

    private void LoadMultipleConnectionLines(BoardingDeskController[] desks)
    {
        // Clears once before the loop, because LoadSingleConnectionLines only adds lines and never
        // removes them.
        Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();

        for (int i = 0; i < desks.Length; i++)
        {
            LoadSingleConnectionLines(desks[i]);
        }
    }

    public override void UpdatePanel()
    {
        base.UpdatePanel();

        WeatherData currentWeather = Singleton<WeatherController>.Instance.GetCurrentWeatherData();

        messageText.text = LocalizationManager.GetLocalizedValueVariables(
                                                        "BoardingDeskUI.cs.key.40",
                                                        new string[] {
                                                            LocalizationManager.GetGenericKeyFromEnum(currentWeather.weatherState, true),
                                                            currentWeather.TemperatureString,
                                                            currentWeather.WindSpeedKnotsString.ToUpper(),
                                                            currentWeather.PrecipitationChanceString});

        CommercialFlightModel nextFlight;

        // The desk's current flight is used only while it is activated, allocated, not canceled
        // and not completed.
        if (boardingDesk.CurrentFlight != null && boardingDesk.CurrentFlight.isActivated && boardingDesk.CurrentFlight.isAllocated && boardingDesk.CurrentFlight.isCanceled == false && boardingDesk.CurrentFlight.isCompleted == false)
        {
            nextFlight = boardingDesk.CurrentFlight;
        }
        else
        {
            nextFlight = Singleton<AirTrafficController>.Instance.GetNextBoardingFlightByStand(boardingDesk.assignedStandReferenceID);
            // The fallback is the next boarding flight for the assigned stand, kept only if it is
            // not completed and arrives within two hours. For example, at 10:00 an 11:30 arrival
            // is shown, but a 12:30 arrival leaves the board hidden.
            nextFlight = nextFlight != null ? (nextFlight.isCompleted == false && nextFlight.arrivalTimeDT < Singleton<TimeController>.Instance.GetCurrentContinuousTime().AddHours(2)) ? nextFlight : null : null;
        }

        if (nextFlight != null)
        {
            if (currentFlightDisplayActive == false)
                ToggleCurrentFlightDisplay(true);

            AirlineModel nextFlightAirline = nextFlight.Airline;

            // A flight without an airline hides the fields and returns before any text or status
            // is written.
            if(nextFlightAirline == null)
            {
                ToggleCurrentFlightDisplay(false);
                return;
            }

            Utils.AttemptEnableDisableGameObject(airlineLogo.gameObject, true);
            airlineLogo.sprite = nextFlightAirline.BusinessLogo;
            airlineNameText.text = nextFlightAirline.businessName.ToUpper();
            flightNbrText.text = nextFlight.departureFlightNbr;
            // Shown as "City (IATA)".
            destinationText.text = nextFlight.departureRoute.ToAirport.city.cityName + " (" + nextFlight.departureRoute.ToAirport.airportIATACode + ")";
            departureTimeText.text = Utils.GetTimeBasedOnUnitSystem(nextFlight.departureTimeDT, GameSettingManager.AmPM);
            classText.text = LocalizationManager.GetLocalizedValue("DataPlaceholderAudio.cs.key.5");

            // A flight that is not boarding shows its opening time unless boarding has already
            // closed, in which case the boarding-closed branch runs.
            if(nextFlight.IsBoarding == false && nextFlight.boardingClosed == false)
            {
                // The status has three cases: the boarding opening time, a boarding message, or a
                // closed message. Only the first applies when boarding is neither open nor closed.
                statusText.text = LocalizationManager.GetLocalizedValueVariables("BoardingDeskUI.cs.key.48", new string[] { Utils.GetTimeBasedOnUnitSystem(nextFlight.BoardingOpenTime, GameSettingManager.AmPM) });
            }else if(nextFlight.IsBoarding == true)
            {
                statusText.text = LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.49");
            }
            else if(nextFlight.boardingClosed == true)
            {
                // The closing time is the opening time plus boardingDuration. For example, opening
                // at 14:00 with 30 minutes shows 14:30.
                statusText.text = LocalizationManager.GetLocalizedValueVariables("BoardingDeskUI.cs.key.50", new string[] { Utils.GetTimeBasedOnUnitSystem(nextFlight.BoardingOpenTime.Add(nextFlight.boardingDuration), GameSettingManager.AmPM) });
            }
        }
        else
        {
            if (currentFlightDisplayActive == true)
                ToggleCurrentFlightDisplay(false);
        }

    }

    public void RemoveStandConnection()
    {
        // A multi-selection skips the dialog and applies bulk checks in
        // RemoveMultipleStandConnections.
        if(Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out BoardingDeskController[] deskControllers))
        {
            RemoveMultipleStandConnections(deskControllers);
            return;
        }

        if (boardingDesk.CanDisconnectFromStand() == false)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.51"), false);
            return;
        }

        // The stand ID is removed from this desk, with ReloadObjectPanelPrefabChildren passed as
        // the callback.
        ObjectPanelUI.Instance.RemoveConnectableObjectConnection(boardingDesk.assignedStandReferenceID, boardingDesk, ReloadObjectPanelPrefabChildren);
    }

    /// <summary>
    /// A desk is skipped when its stand IsHandlingAircraft or when a flight is still due to board
    /// at its assigned stand. These checks differ from the single path, which uses
    /// CanDisconnectFromStand.
    /// </summary>
    private void RemoveMultipleStandConnections(BoardingDeskController[] desks)
    {
        for (int i = 0; i < desks.Length; i++)
        {
            if (desks[i].ConnectedStand != null && desks[i].ConnectedStand.IsHandlingAircraft)
            {
                continue;
            }

            if(Singleton<AirTrafficController>.Instance.GetNextBoardingFlightByStand(desks[i].assignedStandReferenceID) != null)
            {
                continue;
            }

            ObjectPanelUI.Instance.RemoveConnectableObjectConnection(desks[i].assignedStandReferenceID, desks[i], ReloadObjectPanelPrefabChildren);
        }
    }

    public void RemoveAirsideShuttleBusStopConnection()
    {
        if(Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out BoardingDeskController[] deskControllers))
        {
            RemoveMultipleBusStopConnections(deskControllers);
            return;
        }

        // Removal is blocked only while a connected stand is handling a flight. A desk with no
        // stand proceeds directly.
        if (boardingDesk.ConnectedStand != null)
        {
            if (boardingDesk.ConnectedStand.IsHandlingFlight)
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.52"), false);
                return;
            }
        }

        ObjectPanelUI.Instance.RemoveConnectableObjectConnection(boardingDesk.assignedAirsideShuttleBusStopReferenceID, boardingDesk, ReloadObjectPanelPrefabChildren);
    }

    private void RemoveMultipleBusStopConnections(BoardingDeskController[] desks)
    {
        for (int i = 0; i < desks.Length; i++)
        {
            if (desks[i].ConnectedStand != null)
            {
                if (desks[i].ConnectedStand.IsHandlingFlight)
                {
                    continue;
                }
            }

            ObjectPanelUI.Instance.RemoveConnectableObjectConnection(desks[i].assignedAirsideShuttleBusStopReferenceID, desks[i], ReloadObjectPanelPrefabChildren);
        }
    }

    public void ConnectToStand()
    {
        if(Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out BoardingDeskController[] deskControllers))
        {
            ConnectMultipleToStand(deskControllers);
            return;
        }

        // Connecting is refused while the current stand handles a flight or while a flight is
        // still due to board at the assigned stand.
        if ((boardingDesk.ConnectedStand != null && boardingDesk.ConnectedStand.IsHandlingFlight) || Singleton<AirTrafficController>.Instance.GetNextBoardingFlightByStand(boardingDesk.assignedStandReferenceID) != null)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.53"), false);
            return;
        }

        ObjectPanelUI.Instance.ConnectToConnectableObject(Enums.ConnectableObjectType.AircraftStand, boardingDesk.Position, boardingDesk, ReloadObjectPanelPrefabChildren);
    }

    private void ConnectMultipleToStand(BoardingDeskController[] desks)
    {
        for (int i = 0; i < desks.Length; i++)
        {
            if (desks[i].ConnectedStand != null)
            {
                if (desks[i].ConnectedStand.IsHandlingFlight)
                {
                    continue;
                }
            }

            if (Singleton<AirTrafficController>.Instance.GetNextBoardingFlightByStand(desks[i].assignedStandReferenceID) != null)
                continue;

            // Only the desk at array position 0 gets ReloadObjectPanelPrefabChildren, and each
            // call carries the desk's loop index. If desk 0 is skipped above, no call is passed a
            // callback.
            int index = i;

            if(index == 0)
                ObjectPanelUI.Instance.ConnectMultipleToConnectableObject(Enums.ConnectableObjectType.AircraftStand, desks[i].Position, desks[i], ReloadObjectPanelPrefabChildren, index);
            else
                ObjectPanelUI.Instance.ConnectMultipleToConnectableObject(Enums.ConnectableObjectType.AircraftStand, desks[i].Position, desks[i], null, index);
        }
    }

    public void ConnectToAirsideShuttleBusStop()
    {
        if(Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out BoardingDeskController[] deskControllers))
        {
            ConnectMultipleToBusStop(deskControllers);
            return;
        }

        if (boardingDesk.ConnectedStand != null)
        {
            if (boardingDesk.ConnectedStand.IsHandlingFlight)
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("BoardingDeskUI.cs.key.54"), false);
                return;
            }
        }

        ObjectPanelUI.Instance.ConnectToConnectableObject(Enums.ConnectableObjectType.AirsideShuttleBusStop, boardingDesk.Position, boardingDesk, ReloadObjectPanelPrefabChildren);
    }

    private void ConnectMultipleToBusStop(BoardingDeskController[] desks)
    {
        for (int i = 0; i < desks.Length; i++)
        {
            if (desks[i].ConnectedStand != null)
            {
                if (desks[i].ConnectedStand.IsHandlingFlight)
                {
                    continue;
                }
            }

            if(i == 0)
            {
                // Unlike the stand path, the first desk gets SetMultipleSelectionUI as its
                // callback, and every call passes -1 instead of the loop index.
                ObjectPanelUI.Instance.ConnectMultipleToConnectableObject(Enums.ConnectableObjectType.AirsideShuttleBusStop, desks[i].Position, desks[i], SetMultipleSelectionUI, -1);
            }
            else
            {
                ObjectPanelUI.Instance.ConnectMultipleToConnectableObject(Enums.ConnectableObjectType.AirsideShuttleBusStop, desks[i].Position, desks[i], null, -1);
            }
        }
    }

    public override void HidePanel()
    {
        StopCoroutine(ScrollMessageText());

        // Turns off the queue overlay that LoadPanel enabled, before the base class hides the
        // panel.
        boardingDesk.ActivateDeactivateStaticQueueOverlay(false);

        base.HidePanel();
    }

    private void ToggleCurrentFlightDisplay(bool status)
    {
        Utils.AttemptEnableDisableGameObject(airlineLogo.gameObject, status);
        Utils.AttemptEnableDisableGameObject(airlineNameText.gameObject, status);
        Utils.AttemptEnableDisableGameObject(flightNbrText.gameObject, status);
        Utils.AttemptEnableDisableGameObject(destinationText.gameObject, status);
        Utils.AttemptEnableDisableGameObject(departureTimeText.gameObject, status);
        Utils.AttemptEnableDisableGameObject(classText.gameObject, status);
        Utils.AttemptEnableDisableGameObject(statusText.gameObject, status);
        currentFlightDisplayActive = status;

        // The error text is shown exactly when the flight fields are hidden.
        Utils.AttemptEnableDisableGameObject(errorText.gameObject, !status);
    }

    public IEnumerator ScrollMessageText()
    {
        // Starts at a random x between -450 and the resting x, so the banner does not begin from
        // the same spot each time.
        messageTextRect.localPosition = new Vector3(Utils.RandomRangeF(-450, startRectPosition.x), messageTextRect.localPosition.y, messageTextRect.localPosition.z);

        while (true)
        {
            // Moves 0.5 units left per step. Starting from x = 0, it passes -450 after 901 steps
            // and snaps back to the resting position.
            messageTextRect.localPosition = new Vector3(messageTextRect.localPosition.x - 0.5f, messageTextRect.localPosition.y, messageTextRect.localPosition.z);

            if (messageTextRect.localPosition.x < -450)
            {
                messageTextRect.localPosition = startRectPosition;
            }

            // Steps are paced by the fixed physics update rather than by the frame rate.
            yield return new WaitForFixedUpdate();
        }
    }

    public override void SetMultipleSelectionUI()
    {
        base.SetMultipleSelectionUI();

        // The base class layout comes first, then connection lines for every selected desk.
        if(Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out BoardingDeskController[] deskControllers))
        {
            LoadMultipleConnectionLines(deskControllers);
        }
    }
}
