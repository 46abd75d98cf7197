/*
 * Fills a flight detail panel with status rows for one commercial flight and keeps it current
 * while it is shown. SetContainer stores the flight and the hide callback, writes each row's text
 * and background color from the flight, its aircraft and several controller singletons, then
 * subscribes to the time controller and enables the canvas. Each minute tick reruns SetContainer
 * with the stored flight, the current continuous time and the stored callback, until HideContainer
 * unsubscribes and hides the canvas. Some rows get click actions that move the camera or open
 * another panel; the aircraft and passenger actions call the stored hide callback first.
 * Initialize must run before any other call because it caches the canvas, the tooltip and the
 * original image colors.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FlightProcessContainer : MonoBehaviour, IObserverMinutesTimeInstant
{
    /// <summary>
    /// Set by SetContainer and reused by the minute refresh and by the locate actions.
    /// </summary>
    CommercialFlightModel flight = null;

    public TextMeshProUGUI flightNbr;
    public Image airlineLogo, aircraftSize, flightStatusImage, paxStatusImage, aircraftTurnaroundImage;

    /// <summary>
    /// Assigned at the end of SetContainer and invoked by LocateAircraft and LocatePassenger before
    /// focus moves to another panel.
    /// </summary>
    private Action hidePanel;
    private Canvas canvas;

    public ProcessDataHandler stand, flightStatus, numberOfArrivingPax, numberOfDepartingPax, arrivalTime, turnaroundTimeLeft, departureTime;
    public ProcessDataHandler passengersAtAirport, checkedInPassengers, passengersPassedSecurity, boardedPassengers, deboardedPassengers;
    public ProcessDataHandler serviceRoundStatus, unloadedBaggage, loadedBaggage, refuelingStatus, cateringStatus, cleaningStatus, notifications;

    HoverToolTip notificationsHoverToolTip;
    /// <summary>
    /// Original section image colors, cached in Initialize so the emergency red tint can be
    /// reverted when the flight is no longer an emergency.
    /// </summary>
    Color flightStatusImageColor, paxStatusImageColor, aircraftTurnaroundStatusImageColor;

    bool CanLocateStand { get => flight != null && flight.StandIsAssigned; }
    /// <summary>
    /// Requires an assigned aircraft whose position lies strictly inside the world bounds checked
    /// by InsideWorld.
    /// </summary>
    bool CanLocateAircraft { get => flight.AircraftIsAssigned && InsideWorld(flight.Aircraft.Position); }
    /// <summary>
    /// Draws a random passenger only to test that one exists; LocatePassenger draws again, so the
    /// followed passenger can differ from the one tested here.
    /// </summary>
    bool CanLocateDepartingPassenger { get => flight != null && flight.GetRandomPassengerInTravelDirection(Enums.TravelDirection.Departure) != null; }
    bool CanLocateArrivingPassenger { get => flight != null && flight.GetRandomPassengerInTravelDirection(Enums.TravelDirection.Arrival) != null; }

    public void Initialize()
    {
        this.canvas = GetComponent<Canvas>();
        // The panel starts hidden and only becomes visible at the end of SetContainer.
        this.canvas.enabled = false;
        this.notificationsHoverToolTip = notifications.GetComponentInChildren<HoverToolTip>();

        // Captured before any emergency tint is applied, so these are the colors restored for
        // non-emergency flights.
        this.flightStatusImageColor = flightStatusImage.color;
        this.paxStatusImageColor = paxStatusImage.color;
        this.aircraftTurnaroundStatusImageColor = aircraftTurnaroundImage.color;
    }

    public void HideContainer()
    {
        // Stops the minute ticks from refreshing a hidden panel.
        Singleton<TimeController>.Instance.Unsubscribe(this);
        this.canvas.enabled = false;
    }

    public void NotifyMinuteHasPassedInstant()
    {
        SetContainer(flight, Singleton<TimeController>.Instance.GetCurrentContinuousTime(), hidePanel);
    }

    /// <summary>
    /// Inserts line by line data into the containers and sets the colors of the text depending on their statues.
    /// The status are checked based on passengers arriving/departing, flight has landed, turnaround time, requested but not completed services etc and colored.
    /// </summary>
    public void SetContainer(CommercialFlightModel flight, DateTime currentTime, Action hidePanel)
    {
        this.flight = flight;
        DataPlaceholderColors colorHolder = SingletonNonDestroy<DataPlaceholderColors>.Instance;
        AirportController airportController = Singleton<AirportController>.Instance;

        // Data colors
        Color defaultBGColor = colorHolder.defaultDataBackgroundColor;
        Color lineBGColor = defaultBGColor;
        // Every status color except the default background is drawn at 90% opacity.
        float colorTransparency = 0.9f;
        Color bgSuccessColor = colorHolder.lightGreen.Opacity(colorTransparency);
        Color bgErrorColor = colorHolder.lightRed.Opacity(colorTransparency);
        Color bgWarningColor = colorHolder.orange.Opacity(colorTransparency);

        flightNbr.text = flight.departureFlightNbr;
        if (flight.Airline == null) airlineLogo.sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.UIQuestionMark; else airlineLogo.sprite = flight.Airline.BusinessLogo;
        aircraftSize.sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.GetAircraftSizeIcon(flight.weightClass, flight.aircraftTypeString, flight.isHelicopter);

        // ------------ FlightStatus ------------
        FlightStatus flightStatusOut = Singleton<AirTrafficController>.Instance.GetFlightStatus(flight);

        // High severity gives orange, Critical gives red, and any other severity keeps the default
        // background set above.
        if (flightStatusOut.statusSeverity == Enums.MessageSeverity.High)
        {
            lineBGColor = bgWarningColor;
        }
        else if (flightStatusOut.statusSeverity == Enums.MessageSeverity.Critical)
        {
            lineBGColor = bgErrorColor;
        }

        // Clicking the status row runs LocateAircraft, which does nothing unless the aircraft can
        // be located.
        flightStatus.SetDataText(flightStatusOut.statusMessage, lineBGColor, LocateAircraft);

        stand.SetDataText(flight.StandIsAssigned ? flight.Stand.ObjectName : LocalizationManager.GetLocalizedValue("Turnaround Process Panel.FlightProcessContainer.cs.key.0"), defaultBGColor, LocateStand);
        // A click action is attached only if a passenger in that direction exists at refresh time;
        // the cast gives the conditional expression a common type.
        numberOfArrivingPax.SetDataText(flight.currentTotalNbrOfArrivingPassengers.ToString(), defaultBGColor, CanLocateArrivingPassenger ? LocateArrivingPassenger : (Action)null);
        numberOfDepartingPax.SetDataText(flight.currentTotalNbrOfDepartingPassengers.ToString(), defaultBGColor, CanLocateDepartingPassenger ? LocateDepartingPassenger : (Action)null);

        // ------------ Arrival ------------
        arrivalTime.SetDataText(Utils.GetTimeBasedOnUnitSystem(flight.arrivalTimeDT, GameSettingManager.AmPM, false), defaultBGColor);
        arrivalTime.dataText.fontSize = GameSettingManager.AmPM ? 10 : 12;

        // ------------ Turnaround ------------
        TimeSpan turnaroundTimeLeft = flight.departureTimeDT - currentTime;
        TimeSpan oneHour = new TimeSpan(0, 60, 0);

        lineBGColor = defaultBGColor;
        // Clamped so that, long before departure, the row shows the full turnaround time:
        // departure 14:00, now 10:00 and a 1:30 turnaround give 01:30 rather than 04:00.
        if (turnaroundTimeLeft > flight.TurnaroundTime)
            turnaroundTimeLeft = flight.TurnaroundTime;

        // At or below zero minutes the row is red and under 30 is orange; 25 minutes left gives
        // orange.
        if (turnaroundTimeLeft.TotalMinutes <= 0)
            lineBGColor = bgErrorColor;
        else if (turnaroundTimeLeft.TotalMinutes < 30)
            lineBGColor = bgWarningColor;

        // The sign comes from Hours or Minutes because a span such as minus twenty minutes has
        // Hours of 0, and both parts are shown as padded absolute values, so minus 1:05 prints
        // "-01:05".
        this.turnaroundTimeLeft.SetDataText((turnaroundTimeLeft.Hours < 0 || turnaroundTimeLeft.Minutes < 0 ? "-" : "") + Utils.AddZeroPad(Math.Abs(turnaroundTimeLeft.Hours)) + ":" + Utils.AddZeroPad(Math.Abs(turnaroundTimeLeft.Minutes)), lineBGColor);
        // The departure time row shares the turnaround row's color.
        departureTime.SetDataText(Utils.GetTimeBasedOnUnitSystem(flight.departureTimeDT, GameSettingManager.AmPM, false), lineBGColor);
        departureTime.dataText.fontSize = GameSettingManager.AmPM ? 10 : 12;

        // ------------ Passengers ------------
        passengersAtAirport.SetDataText(flight.NbrOfArrivedDepartingPassengers + "/" + flight.currentTotalNbrOfDepartingPassengers, colorHolder.GetColorBasedOnPercentValue((float)flight.NbrOfArrivedDepartingPassengers / flight.currentTotalNbrOfDepartingPassengers, flight.arrivalTimeDT < currentTime).Opacity(colorTransparency));
        // Once check-in is closed the row is graded as complete whatever the count.
        checkedInPassengers.SetDataText(flight.NbrOfCheckedInPassengers + "/" + flight.currentTotalNbrOfDepartingPassengers, colorHolder.GetColorBasedOnPercentValue(flight.checkinClosed ? 1 : (float)flight.NbrOfCheckedInPassengers / flight.currentTotalNbrOfDepartingPassengers, flight.arrivalTimeDT < currentTime).Opacity(colorTransparency));

        // After check-in closes the denominator becomes the checked-in count: 150 checked in and
        // 120 through security show "120/150" and grade as 0.8.
        passengersPassedSecurity.SetDataText(flight.checkinClosed ? flight.NbrOfPassengersPassedSecurity + "/" + flight.NbrOfCheckedInPassengers : flight.NbrOfPassengersPassedSecurity + "/" + flight.currentTotalNbrOfDepartingPassengers, colorHolder.GetColorBasedOnPercentValue(flight.checkinClosed ? (float)flight.NbrOfPassengersPassedSecurity / flight.NbrOfCheckedInPassengers : (float)flight.NbrOfPassengersPassedSecurity / flight.currentTotalNbrOfDepartingPassengers, turnaroundTimeLeft < oneHour).Opacity(colorTransparency));
        deboardedPassengers.SetDataText(flight.nbrOfDeboardedArrivingPassengers + "/" + flight.currentTotalNbrOfArrivingPassengers, colorHolder.GetColorBasedOnPercentValue((float)flight.nbrOfDeboardedArrivingPassengers / flight.currentTotalNbrOfArrivingPassengers, turnaroundTimeLeft < oneHour).Opacity(colorTransparency));
        // A completed boarding shows plain green; otherwise the urgency flag is raised only once
        // the departure time has passed.
        boardedPassengers.SetDataText(flight.NbrOfBoardedDepartingPassengers + "/" + flight.currentTotalNbrOfDepartingPassengers, (flight.boardingCompleted ? colorHolder.lightGreen : colorHolder.GetColorBasedOnPercentValue((float)flight.NbrOfBoardedDepartingPassengers / flight.currentTotalNbrOfDepartingPassengers, turnaroundTimeLeft < TimeSpan.Zero)).Opacity(colorTransparency));

        // !!! Must be set to zero if aircraft has left and is deallocated !!!!
        if (flight.AircraftIsAssigned == false)
        {
            unloadedBaggage.SetDataText("0", defaultBGColor);
            loadedBaggage.SetDataText("0", defaultBGColor);
            serviceRoundStatus.SetDataText("0%", defaultBGColor);
            refuelingStatus.SetDataText("0%", defaultBGColor);
            cateringStatus.SetDataText("0%", defaultBGColor);
            cleaningStatus.SetDataText("0%", defaultBGColor);
        }
        else
        {
            // Large aircraft show current over expected ULD counts, clamped to the expected value,
            // instead of the raw cargo numbers.
            bool isUldDataType = flight.Aircraft.am.weightClass == Enums.ThreeStepScale.Large;
            // -------------- Cargo handling -----------
            int unloaded = flight.Aircraft.am.UnloadedCargo;
            lineBGColor = defaultBGColor;
            // Both baggage rows depend on cargoLoadingRequested: not requested stays default,
            // completed is green, partial progress is orange, no progress with under an hour left
            // is red, and anything else stays default.
            if (flight.cargoLoadingRequested == false)
                lineBGColor = defaultBGColor;
            else if (flight.cargoUnloadingCompleted)
                lineBGColor = bgSuccessColor;
            else if (unloaded > 0)
                lineBGColor = bgWarningColor;
            else if (turnaroundTimeLeft < oneHour)
                lineBGColor = bgErrorColor;

            // With 7 ULDs unloaded against 6 expected, the clamp makes the row read "6/6".
            this.unloadedBaggage.SetDataText(!isUldDataType ? unloaded.ToString() : Utils.ClampMax(flight.currentULDUnloaded, flight.expectedULDsToUnload).ToString() + "/" + flight.expectedULDsToUnload, lineBGColor);

            int loaded = flight.Aircraft.am.LoadedCargo;
            lineBGColor = defaultBGColor;
            if (flight.cargoLoadingRequested == false)
                lineBGColor = defaultBGColor;
            else if (flight.cargoLoadingCompleted)
                lineBGColor = bgSuccessColor;
            else if (loaded > 0)
                lineBGColor = bgWarningColor;
            else if (turnaroundTimeLeft < oneHour)
                lineBGColor = bgErrorColor;

            this.loadedBaggage.SetDataText(!isUldDataType ? loaded.ToString() : Utils.ClampMax(flight.currentULDLoaded, flight.expectedULDsToLoad).ToString() + "/" + flight.expectedULDsToLoad, lineBGColor);

            // ------------ Miscellaneous ------------
            lineBGColor = defaultBGColor;
            // The service rows share one rule: not requested stays default, completed is green,
            // otherwise the color is graded by the progress fraction and raised to urgent under an
            // hour before departure.
            if (flight.rampAgentServiceRequested == false)
                lineBGColor = defaultBGColor;
            else if (flight.rampAgentServiceCompleted)
                lineBGColor = bgSuccessColor;
            else
                lineBGColor = colorHolder.GetColorBasedOnPercentValue(flight.Aircraft.am.ServiceCondition, turnaroundTimeLeft < oneHour).Opacity(colorTransparency);

            // P0 formats the fraction as a whole percentage, so 0.75 shows as 75%.
            this.serviceRoundStatus.SetDataText(flight.Aircraft.am.ServiceCondition.ToString("P0"), lineBGColor);


            lineBGColor = defaultBGColor;
            if (flight.refuelingRequested == false)
                lineBGColor = defaultBGColor;
            else if (flight.refuelingCompleted)
                lineBGColor = bgSuccessColor;
            else
                lineBGColor = colorHolder.GetColorBasedOnPercentValue(flight.RequestedFuelPercentage, turnaroundTimeLeft < oneHour).Opacity(colorTransparency);

            this.refuelingStatus.SetDataText(flight.RequestedFuelPercentage.ToString("P0"), lineBGColor);


            lineBGColor = defaultBGColor;
            if (flight.cateringServiceRequested == false)
                lineBGColor = defaultBGColor;
            else if (flight.cateringServiceCompleted)
                lineBGColor = bgSuccessColor;
            else
                lineBGColor = colorHolder.GetColorBasedOnPercentValue(flight.RequestedCateringMealsPercentage, turnaroundTimeLeft < oneHour).Opacity(colorTransparency);

            this.cateringStatus.SetDataText(flight.RequestedCateringMealsPercentage.ToString("P0"), lineBGColor);


            lineBGColor = defaultBGColor;
            if (flight.cabinCleaningServiceRequested == false)
                lineBGColor = defaultBGColor;
            else if (flight.cabinCleaningServiceCompleted)
                lineBGColor = bgSuccessColor;
            else
                lineBGColor = colorHolder.GetColorBasedOnPercentValue(flight.TrashBagRemovalPercentage, turnaroundTimeLeft < oneHour).Opacity(colorTransparency);

            // Cleaning shows 0% until the service is in progress or completed, even if the trash
            // removal value is already above zero.
            if (flight.cabinCleaningServiceRequested == false) this.cleaningStatus.SetDataText("0%", lineBGColor);
            else this.cleaningStatus.SetDataText((flight.cabinCleaningServiceInProgress || flight.cabinCleaningServiceCompleted ? flight.TrashBagRemovalPercentage.ToString("P0") : "0%"), lineBGColor);
        }

        // ------------ Notifications ------------
        List<Notification> notifications = Singleton<NotificationController>.Instance.GetNotificationsByObjectReferenceAsList(flight.ReferenceBytes);
        // Raised by the first critical notification and used below both for the red row color and
        // for the flag passed to the row.
        bool isAnyNotificationCritical = false;

        if (notifications.Count > 0)
        {
            StringBuilder toolTip = new StringBuilder();
            for (int i = 0; i < notifications.Count; i++)
            {
                // Every notification for this flight is marked seen on each refresh, including the
                // ones triggered by the minute tick.
                notifications[i].hasBeenSeen = true;
                if (isAnyNotificationCritical == false && notifications[i].isCritical)
                    isAnyNotificationCritical = true;

                // Critical notifications get a suffix, and each entry is followed by a blank line.
                toolTip.Append(notifications[i].Text + (notifications[i].isCritical ? " (CRITICAL)" : ""));
                toolTip.AppendLine();
                toolTip.AppendLine();
            }

            notificationsHoverToolTip.textToDisplay = toolTip.ToString();
            // The tooltip is enabled only while the flight has notifications.
            notificationsHoverToolTip.enabled = true;
        }
        else
        {
            notificationsHoverToolTip.enabled = false;
        }

        lineBGColor = defaultBGColor;
        // Any critical notification makes the row red regardless of count; otherwise 0 to 3 is
        // green, 4 to 10 orange and more than 10 red, so 5 notifications give orange.
        if (isAnyNotificationCritical)
            lineBGColor = bgErrorColor;
        else if (notifications.Count <= 3)
        {
            lineBGColor = bgSuccessColor;
        }
        else if (notifications.Count <= 10)
        {
            lineBGColor = bgWarningColor;
        }
        else
        {
            lineBGColor = bgErrorColor;
        }

        this.notifications.SetDataText(notifications.Count.ToString(), lineBGColor, null, isAnyNotificationCritical);

        // An emergency tints all three section images red; otherwise they get the colors cached in
        // Initialize.
        this.flightStatusImage.color = flight.isEmergency ? bgErrorColor : flightStatusImageColor;
        this.paxStatusImage.color = flight.isEmergency ? bgErrorColor : paxStatusImageColor;
        this.aircraftTurnaroundImage.color = flight.isEmergency ? bgErrorColor : aircraftTurnaroundStatusImageColor;

        // Subscribing here keeps the panel refreshing each minute until HideContainer runs.
        Singleton<TimeController>.Instance.Subscribe(this);

        this.canvas.enabled = true;
        // Stored after the rows are built; only the locate actions read it.
        this.hidePanel = hidePanel;
    }

    /// <summary>
    /// Centers the camera on the stand's floor position without hiding the panel.
    /// </summary>
    public void LocateStand()
    {
        if (CanLocateStand)
            Singleton<CameraController>.Instance.CenterCameraOnObject(flight.Stand.FloorPosition, 5f);
    }

    /// <summary>
    /// Hides the panel, puts the aircraft into its investigation state and opens the flight
    /// information panel for it.
    /// </summary>
    private void LocateAircraft()
    {
        if (CanLocateAircraft)
        {
            this.hidePanel();
            flight.Aircraft.InvokeInvestigationState();
            FlightInformationDisplayUI.Instance.LoadPanel(flight.Aircraft);
        }
    }

    private void LocateDepartingPassenger()
    {
        if (CanLocateDepartingPassenger)
            LocatePassenger(Enums.TravelDirection.Departure);
    }

    private void LocateArrivingPassenger()
    {
        if (CanLocateArrivingPassenger)
            LocatePassenger(Enums.TravelDirection.Arrival);
    }

    /// <summary>
    /// Picks a fresh random passenger in the given direction, has the camera follow it and opens
    /// its passenger panel.
    /// </summary>
    private void LocatePassenger(Enums.TravelDirection travelDirection)
    {
        PassengerController passenger = flight.GetRandomPassengerInTravelDirection(travelDirection);
        this.hidePanel();
        Singleton<CameraController>.Instance.SetTargetToFollow(true, passenger);
        PassengerUI.Instance.LoadPanel(passenger);
    }

    /// <summary>
    /// The bounds are strict, so a position exactly on 0 or on the world size counts as outside;
    /// the position is also printed on each check.
    /// </summary>
    bool InsideWorld(Vector2 position)
    {
        print(position);
        return position.x > 0 && position.x < GridManager.worldSizeX && position.y > 0 && position.y < GridManager.worldSizeY;
    }
}
