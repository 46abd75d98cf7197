/*
 * Shows the relevant flights in a fixed pool of reusable rows that page through a sorted list.
 * InitializeFightProcessPanel builds the rows and wires one sort button per column. Every redraw
 * then goes through GeneratePanel, which gets the relevant flights, sorts them with SortList by
 * the current column and direction, and binds the window that starts at scrollIndex. Sort clicks,
 * the arrow buttons, the mouse-wheel coroutine and the quarter notification each change the sort
 * state or scrollIndex and then redraw. isDisplayed gates the wheel loop and the quarter refresh,
 * and InitializeFightProcessPanel must run first because it sets the rows, arrow buttons and
 * animation handler that the other methods use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Contains the functions that control the UI panel where information about each relevant flight is visualized.
/// </summary>
public class FlightProcessPanelUI : MonoBehaviour, IObserverQuartersTime
{
    /// <summary>
    /// Assigned in InitializeFightProcessPanel rather than in Awake, so it stays null until that
    /// method has run.
    /// </summary>
    public static FlightProcessPanelUI Instance;
    /// <summary>
    /// Set before the show animation starts and cleared on hide; ScrollUpdate and
    /// NotifyQuarterHasPassed both read it to decide whether to keep working.
    /// </summary>
    public bool isDisplayed;

    public Transform contentPanel;

    /// <summary>
    /// Fetched from this GameObject during initialization; it runs the show and hide animations.
    /// </summary>
    PanelAnimationHandler panelAnimationHandler;

    /// <summary>
    /// Starts at the enum default, FlightNbr, until initialization picks DepartureTime.
    /// </summary>
    SortingOptions currentSortingOption;
    bool currentSortingAscending;

    public Button flightNbrSortBtn;
    public Button aircraftSizeSortBtn;
    public Button airlineSortBtn;
    public Button statusSortBtn;
    public Button standSortBtn;
    public Button arrivalPaxSortBtn;
    public Button departurePaxSortBtn;
    public Button arrivalTimeSortBtn;
    public Button turnaroundTimeSortBtn;
    public Button departureTimeSortBtn;

    public Button passengersArrivedSortBtn;
    public Button passengersCheckedInSortBtn;
    public Button passengersPassedSecuritySortBtn;
    public Button passengersBoardedSortBtn;
    public Button passengersDeboardedSortBtn;

    public Button serviceRoundStatusSortBtn;
    public Button unloadedLuggageSortBtn;
    public Button loadedLuggageSortBtn;

    public Button refuelingStatusSortBtn;
    public Button cateringBtn;
    public Button cleaningBtn;

    public Button notificationBtn;

    /// <summary>
    /// Moved under whichever sort button was last clicked, then rotated and tinted to show the
    /// direction.
    /// </summary>
    public Image sortingIndicator;

    /// <summary>
    /// One value per sortable column; each has a matching case in SortList and a button wired in
    /// InitializeFightProcessPanel.
    /// </summary>
    enum SortingOptions
    {
        FlightNbr, Airline, AircraftSize, Status, Stand, ArrivalPax, DeparturePax, ArrivalTime, TurnaroundTimeLeft, DepartureTime, PassengersArrived, PassengersCheckedIn, PassengersPassedSecurity, PassengersBoarded, PassengersDeboarded,
        ServiceRoundStatus, UnloadedLuggage, LoadedLuggage, RefuelingStatus, CateringStatus, CleaningStatus, NotificationStatus
    }

    Button downButton;
    Button upButton;
    /// <summary>
    /// A fixed pool of 25 rows. Scrolling and sorting rebind data into these rows instead of
    /// creating or destroying objects, so the panel never shows more than 25 flights at once.
    /// </summary>
    readonly FlightProcessContainer[] flightProcessContainers = new FlightProcessContainer[25];
    /// <summary>
    /// Index into the sorted flight list of the flight shown in the first row; row i shows flight i
    /// + scrollIndex.
    /// </summary>
    int scrollIndex;

    public GameObject processDataContainerPrefab;

    /// <summary>
    /// Sets the default values, creates the flight containers and applies the default sorting.
    /// </summary>
    public void InitializeFightProcessPanel()
    {
        Instance = this;
        panelAnimationHandler = GetComponent<PanelAnimationHandler>();

        //generic init
        for (int i = 0; i < contentPanel.childCount; i++)
        {
            // Unity defers Destroy to the end of the frame, so childCount does not shrink during
            // this loop and every old child is visited.
            Destroy(contentPanel.GetChild(i).gameObject);
        }

        // Each row is instantiated under contentPanel and initialized once; later redraws only
        // call SetContainer or HideContainer on it.
        for (int i = 0; i < flightProcessContainers.Length; i++)
        {
            GameObject tempObject = Instantiate(processDataContainerPrefab, contentPanel);
            flightProcessContainers[i] = tempObject.GetComponent<FlightProcessContainer>();
            flightProcessContainers[i].Initialize();
        }

        // Find looks these names up among the direct children of this panel and throws a null
        // reference if either is missing.
        downButton = transform.Find("DownButton").GetComponent<Button>();
        upButton = transform.Find("UpButton").GetComponent<Button>();

        downButton.onClick.AddListener(() => ScrollDown());
        upButton.onClick.AddListener(() => ScrollUp());

        flightNbrSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.FlightNbr, flightNbrSortBtn.transform));
        aircraftSizeSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.AircraftSize, aircraftSizeSortBtn.transform));
        airlineSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.Airline, airlineSortBtn.transform));
        statusSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.Status, statusSortBtn.transform));
        standSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.Stand, standSortBtn.transform));
        arrivalPaxSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.ArrivalPax, arrivalPaxSortBtn.transform));
        departurePaxSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.DeparturePax, departurePaxSortBtn.transform));
        arrivalTimeSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.ArrivalTime, arrivalTimeSortBtn.transform));
        turnaroundTimeSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.TurnaroundTimeLeft, turnaroundTimeSortBtn.transform));
        departureTimeSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.DepartureTime, departureTimeSortBtn.transform));

        passengersArrivedSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.PassengersArrived, passengersArrivedSortBtn.transform));
        passengersCheckedInSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.PassengersCheckedIn, passengersCheckedInSortBtn.transform));
        passengersPassedSecuritySortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.PassengersPassedSecurity, passengersPassedSecuritySortBtn.transform));
        passengersBoardedSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.PassengersBoarded, passengersBoardedSortBtn.transform));
        passengersDeboardedSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.PassengersDeboarded, passengersDeboardedSortBtn.transform));

        serviceRoundStatusSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.ServiceRoundStatus, serviceRoundStatusSortBtn.transform));
        unloadedLuggageSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.UnloadedLuggage, unloadedLuggageSortBtn.transform));
        loadedLuggageSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.LoadedLuggage, loadedLuggageSortBtn.transform));

        refuelingStatusSortBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.RefuelingStatus, refuelingStatusSortBtn.transform));
        cateringBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.CateringStatus, cateringBtn.transform));
        cleaningBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.CleaningStatus, cleaningBtn.transform));

        notificationBtn.onClick.AddListener(() => SetSortingOption(SortingOptions.NotificationStatus, notificationBtn.transform));

        currentSortingAscending = false;
        // Because the stored option is still FlightNbr at this point, SetSortingOption takes its
        // new-column branch, so the panel starts ascending by departure time and draws once.
        SetSortingOption(SortingOptions.DepartureTime, departureTimeSortBtn.transform);
        // Registers this panel as an IObserverQuartersTime with the time controller, so quarter
        // notifications can reach NotifyQuarterHasPassed.
        Singleton<TimeController>.Instance.Subscribe(this);
    }

    /// <summary>
    /// Resets the panel.
    /// </summary>
    void ResetPanel()
    {
        // Hiding every row first lets GeneratePanel fill only as many rows as there are flights.
        for (int i = 0; i < flightProcessContainers.Length; i++)
        {
            flightProcessContainers[i].HideContainer();
        }
    }

    /// <summary>
    /// Notifies that a quarter has passed
    /// </summary>
    public void NotifyQuarterHasPassed()
    {
        // While hidden, the panel does no work on a quarter; showing it redraws through
        // LoadFlightProcessComponents instead.
        if (isDisplayed)
        {
            CommercialFlightModel[] currentRelevantFlights = Singleton<AirTrafficController>.Instance.GetRelevantFlights();

            // Pulls the window back so it ends at the last flight if the list shrank. For example,
            // with 30 flights and scrollIndex 10, the loop stops at 5, because 25 + 5 is no longer
            // greater than 30.
            while (flightProcessContainers.Length + scrollIndex > currentRelevantFlights.Length)
            {
                scrollIndex--;
            }
            // With fewer flights than rows, the loop above drives the index negative (10 flights
            // gives -15), so it is clamped to the top.
            if (scrollIndex < 0)
            {
                scrollIndex = 0;
            }

            GeneratePanel(currentRelevantFlights, true);
        }
    }

    /// <summary>
    /// Scroll loop for the panel. Scrolls the list according to the mouse wheel while the panel is displayed.
    /// </summary>
    IEnumerator ScrollUpdate()
    {
        // Runs once per frame while shown and is started by LoadFlightProcessComponents. Each
        // wheel tick moves the list by one row.
        while (true)
        {
            float scrollStatus = Input.mouseScrollDelta.y;
            bool hasScrolled = false;
            if (scrollStatus > 0) //up scroll
            {
                ScrollUp();
                hasScrolled = true;
            }
            else if (scrollStatus < 0) //down scroll
            {
                ScrollDown();
                hasScrolled = true;
            }

            // The scroll is applied before this check, so the loop ends on the first frame after
            // isDisplayed turns false.
            if (!isDisplayed)
            {
                break;
            }
            else
            {
                if (hasScrolled)
                {
                    // Uses real time so the short pause after a scroll still passes when the
                    // game's time scale is zero.
                    yield return new WaitForSecondsRealtime(0.01f);
                }
                else
                {
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Shows or Hides the Flight Process Panel.
    /// </summary>
    public void ShowHidePanel(bool status)
    {
        // Only a true status on a hidden panel shows it. Every other case, including true while
        // already shown, goes to HidePanel.
        if (status && !isDisplayed)
        {
            TogglePanel();
        }
        else
        {
            HidePanel();
        }
    }

    /// <summary>
    /// Toggles the visibility of the panel.
    /// </summary>
    public void TogglePanel()
    {
        if (isDisplayed)
        {
            HidePanel();
        }
        else
        {
            // Set before the animation so ScrollUpdate does not exit at once and quarter refreshes
            // resume.
            isDisplayed = true;
            // LoadFlightProcessComponents is handed to the animation handler as its callback; that
            // method fills the rows and starts the wheel loop.
            panelAnimationHandler.EnableDisableAnimation(isDisplayed, LoadFlightProcessComponents, true);
        }
    }

    /// <summary>
    /// Forces the panel to become hidden.
    /// </summary>
    public void HidePanel()
    {
        // Rows are cleared and the scroll position reset even when the panel is already hidden;
        // the animation runs only on an actual hide.
        ResetPanel();
        scrollIndex = 0;

        if (isDisplayed)
        {
            // Clearing the flag stops ScrollUpdate on its next pass and stops the quarter refresh.
            isDisplayed = false;
            panelAnimationHandler.EnableDisableAnimation(isDisplayed, null, true);
        }
    }

    /// <summary>
    /// Sorts a given list by a given sorting criteria and in a given direction.
    /// </summary>
    CommercialFlightModel[] SortList(CommercialFlightModel[] unsortedList, SortingOptions sorting, bool ascending)
    {
        // Every case builds an ascending order with OrderBy, which is stable, so flights with
        // equal keys keep their input order.
        DateTime currentTime;
        switch (sorting)
        {
            case SortingOptions.FlightNbr:
                unsortedList = unsortedList.OrderBy(f => f.departureFlightNbr).ToArray();
                break;

            case SortingOptions.AircraftSize:
                unsortedList = unsortedList.OrderBy(f => f.weightClass).ToArray();
                break;

            case SortingOptions.Airline:
                // Flights without an airline (and, below, without a stand or aircraft) get a null
                // key, which the default comparer places before all values, so they lead in
                // ascending order.
                unsortedList = unsortedList.OrderBy(f => f.Airline?.businessName).ToArray();
                break;

            case SortingOptions.Stand:
                unsortedList = unsortedList.OrderBy(f => f.Stand?.ObjectName).ToArray();
                break;

            case SortingOptions.Status:
                // Sorts alphabetically by the status text, not by any progress order.
                unsortedList = unsortedList.OrderBy(f => f.GetCurrentFlightStatus().statusMessage).ToArray();
                break;

            case SortingOptions.ArrivalPax:
                unsortedList = unsortedList.OrderBy(f => f.currentTotalNbrOfArrivingPassengers).ToArray();
                break;

            case SortingOptions.DeparturePax:
                unsortedList = unsortedList.OrderBy(f => f.currentTotalNbrOfDepartingPassengers).ToArray();
                break;

            case SortingOptions.ArrivalTime:
                // The key goes no finer than the minute, so flights within the same minute keep
                // their input order.
                unsortedList = unsortedList.OrderBy(f => f.arrivalTimeDT.Date).ThenBy(f => f.arrivalTimeDT.Hour).ThenBy(f => f.arrivalTimeDT.Minute).ToArray();
                break;

            case SortingOptions.TurnaroundTimeLeft:
                // Read once, so every flight is measured against the same moment. Departures
                // already past give negative spans and sort first.
                currentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
                unsortedList = unsortedList.OrderBy(f => f.departureTimeDT - currentTime).ToArray();
                break;

            case SortingOptions.DepartureTime:
                unsortedList = unsortedList.OrderBy(f => f.departureTimeDT.Date).ThenBy(f => f.departureTimeDT.Hour).ThenBy(f => f.departureTimeDT.Minute).ToArray();
                break;

            case SortingOptions.PassengersArrived:
                unsortedList = unsortedList.OrderBy(f => f.NbrOfArrivedDepartingPassengers).ToArray();
                break;

            case SortingOptions.PassengersCheckedIn:
                unsortedList = unsortedList.OrderBy(f => f.NbrOfCheckedInPassengers).ToArray();
                break;

            case SortingOptions.PassengersPassedSecurity:
                unsortedList = unsortedList.OrderBy(f => f.NbrOfPassengersPassedSecurity).ToArray();
                break;

            case SortingOptions.PassengersBoarded:
                unsortedList = unsortedList.OrderBy(f => f.NbrOfBoardedDepartingPassengers).ToArray();
                break;

            case SortingOptions.PassengersDeboarded:
                unsortedList = unsortedList.OrderBy(f => f.nbrOfDeboardedArrivingPassengers).ToArray();
                break;

            case SortingOptions.ServiceRoundStatus:
                unsortedList = unsortedList.OrderBy(f => f.Aircraft?.am.ServiceCondition).ToArray();
                break;

            case SortingOptions.UnloadedLuggage:
                unsortedList = unsortedList.OrderBy(f => f.Aircraft?.am.UnloadedCargo).ToArray();
                break;

            case SortingOptions.LoadedLuggage:
                unsortedList = unsortedList.OrderBy(f => f.Aircraft?.am.LoadedCargo).ToArray();
                break;

            case SortingOptions.RefuelingStatus:
                unsortedList = unsortedList.OrderBy(f => f.RequestedFuelPercentage).ToArray();
                break;

            case SortingOptions.CateringStatus:
                unsortedList = unsortedList.OrderBy(f => f.RequestedCateringMealsPercentage).ToArray();
                break;

            case SortingOptions.CleaningStatus:
                // The cleaning column reads 0% until cleaning is in progress or completed.
                unsortedList = unsortedList.OrderBy(f => f.cabinCleaningServiceInProgress || f.cabinCleaningServiceCompleted ? f.TrashBagRemovalPercentage : 0f).ToArray();
                break;

            case SortingOptions.NotificationStatus:
                // Sorts by how many notifications refer to each flight's ReferenceBytes; the
                // controller is queried once for each flight.
                unsortedList = unsortedList.OrderBy(f => Singleton<NotificationController>.Instance.GetNotificationsByObjectReference(f.ReferenceBytes).Length).ToArray();
                break;
        }

        // Descending is the ascending result reversed, so ties also come out in reverse input
        // order.
        if (!ascending)
        {
            unsortedList = unsortedList.Reverse().ToArray();
        }

        return unsortedList;
    }

    /// <summary>
    /// Generates the panel with the given array of Flights.
    /// </summary>
    /// <param name="flights"></param>
    void GeneratePanel(CommercialFlightModel[] flights, bool isRelevant)
    {
        // Reads the time once so every row is drawn against the same moment.
        ResetPanel();
        DateTime now = Singleton<TimeController>.Instance.GetCurrentContinuousTime();

        // Either way the rows show relevant flights: true means the caller has already fetched
        // them, false fetches them here.
        if (isRelevant)
        {
            flights = SortList(flights, currentSortingOption, currentSortingAscending);
        }
        else
        {
            flights = SortList(Singleton<AirTrafficController>.Instance.GetRelevantFlights(), currentSortingOption, currentSortingAscending);
        }

        // Up is usable whenever the window is not at the top.
        upButton.interactable = scrollIndex != 0;
        // Down is usable only while flights remain past the last row. With 30 flights and
        // scrollIndex 5, the window ends exactly at 30, so down is disabled.
        downButton.interactable = flights.Length > flightProcessContainers.Length + scrollIndex;

        for (int i = 0; i < flightProcessContainers.Length; i++)
        {
            if (i + scrollIndex < flights.Length)
            {
                // Each row receives HidePanel as its callback, so a row action can close the whole
                // panel.
                flightProcessContainers[i].SetContainer(flights[i + scrollIndex], now, HidePanel);
            }
            else
            {
                flightProcessContainers[i].HideContainer();
            }
        }
    }

    /// <summary>
    /// Updates the Flight Process Panel with the updated information.
    /// </summary>
    public void LoadFlightProcessComponents(bool status)
    {
        GeneratePanel(Singleton<AirTrafficController>.Instance.GetCommercialFlights(), false);
        // Starts the wheel loop; it ends on its own when isDisplayed turns false.
        StartCoroutine(ScrollUpdate());
    }

    /// <summary>
    /// Sets the current sorting option to the value sent by the call
    /// </summary>
    void SetSortingOption(SortingOptions sorting, Transform buttonTransform)
    {
        // Every sort click jumps back to the top of the list.
        scrollIndex = 0;

        // Clicking the active column flips the direction; clicking a different column starts it
        // ascending.
        if (currentSortingOption == sorting)
        {
            currentSortingAscending = !currentSortingAscending;
        }
        else
        {
            currentSortingAscending = true;
        }

        currentSortingOption = sorting;

        // Reparents the indicator under the clicked button and places it at a fixed local offset
        // there.
        sortingIndicator.transform.SetParent(buttonTransform);
        sortingIndicator.transform.localPosition = new Vector3(5, -5, 0);
        // Rotated 270 degrees and green for ascending, 90 degrees and red for descending.
        sortingIndicator.transform.eulerAngles = currentSortingAscending ? new Vector3(0, 0, 270) : new Vector3(0, 0, 90);
        sortingIndicator.color = currentSortingAscending ? SingletonNonDestroy<DataPlaceholderColors>.Instance.green : SingletonNonDestroy<DataPlaceholderColors>.Instance.red;
        GeneratePanel(Singleton<AirTrafficController>.Instance.GetCommercialFlights(), false);
    }

    /// <summary>
    /// Scrolls up of the flight control panel.
    /// </summary>
    void ScrollUp()
    {
        // Does nothing at the top, so wheel ticks past the top neither change the index nor
        // redraw.
        if (scrollIndex > 0)
        {
            scrollIndex--;
            GeneratePanel(Singleton<AirTrafficController>.Instance.GetCommercialFlights(), false);
        }
    }

    /// <summary>
    /// Scrolls down of the flight control panel.
    /// </summary>
    void ScrollDown()
    {
        CommercialFlightModel[] currentRelevantFlights = Singleton<AirTrafficController>.Instance.GetRelevantFlights();

        // Allows a step only while at least one flight lies past the last row. With 27 flights the
        // index goes 0 to 1 to 2 and then stops, because 27 is less than 28; the window then ends
        // on the last flight.
        if (currentRelevantFlights.Length >= flightProcessContainers.Length + scrollIndex + 1)
        {
            scrollIndex++;
            // Reuses the list it just checked, passing true so GeneratePanel sorts it instead of
            // fetching it again.
            GeneratePanel(currentRelevantFlights, true);
        }
    }
}
