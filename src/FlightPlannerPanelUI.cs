using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The flight planner. Each stand is a row covering one day, 00:00 at the left edge and 24:00 at
/// the right; the planned flights of the selected weekday sit on their stands' rows as slots, and
/// the flights not yet planned wait in a list to be dragged onto a row.
/// </summary>
public class FlightPlannerPanelUI : MonoBehaviour
{
    /// <summary>
    /// Set when the panel is initialized. Only one panel is expected to exist at a time.
    /// </summary>
    public static FlightPlannerPanelUI Instance;

    /// <summary>
    /// Height of a stand row and of the slots on it. FlightScheduleRowManager finds the row under a
    /// position within half of it, 30 units, above or below the row's centre.
    /// </summary>
    public static float flightSlotContainerHeight = 60f;

    public bool isDisplayed;
    /// <summary>
    /// 0 is Monday and 6 is Sunday, as TimeController counts day indexes.
    /// </summary>
    public int selectedWeekdayIndex;

    // Prefab(s) need to be assigned in the inspector.
    public GameObject flightSlotContainerPrefab;

    private FlightScheduleDisplayController flightScheduleDisplay;
    private PanelAnimationHandler panelAnimationHandler;
    private Transform unallocatedFlightList;
    private RectTransform timeMarker;
    private Button[] weekdayButtons;
    private bool showTimeMarker;
    private readonly List<FlightSlotContainerUI> flightSlots = new List<FlightSlotContainerUI>();

    /// <summary>
    /// Finds the panel parts and hides the panel. Called once by UIController.
    /// </summary>
    public void InitializeFlightPlannerPanel()
    {
        Instance = this;
        panelAnimationHandler = GetComponent<PanelAnimationHandler>();
        flightScheduleDisplay = GetComponentInChildren<FlightScheduleDisplayController>(true);
        unallocatedFlightList = transform.Find("UnallocatedFlights/ScrollView/Viewport/FlightList");
        timeMarker = flightScheduleDisplay.transform.Find("TimeMarker").GetComponent<RectTransform>();

        weekdayButtons = transform.Find("WeekdayButtons").GetComponentsInChildren<Button>(true);
        for (int i = 0; i < weekdayButtons.Length; i++)
        {
            // The index is copied so each listener keeps its own day.
            int dayIndex = i;
            weekdayButtons[i].onClick.AddListener(() => SelectWeekday(dayIndex));
        }
        transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(() => ShowHidePanel(false));

        if (flightScheduleDisplay == null || unallocatedFlightList == null || timeMarker == null || panelAnimationHandler == null)
        {
            Debug.Log("WARNING: FlightPlannerPanelUI unit test failed! Check components connections.");
        }

        Utils.AttemptEnableDisableGameObject(gameObject, false);
    }

    private void Update()
    {
        if (isDisplayed && showTimeMarker)
        {
            SetTimeMarkerPosition();
        }
    }

    /// <summary>
    /// Opening the panel shows today's plan.
    /// </summary>
    public void ShowHidePanel(bool status)
    {
        if (status && !isDisplayed)
        {
            isDisplayed = true;
            Utils.AttemptEnableDisableGameObject(gameObject, true);
            selectedWeekdayIndex = Singleton<TimeController>.Instance.GetTodaysIndex();
            RefreshPlanner();
            panelAnimationHandler.EnableDisableAnimation(true, null, false);
        }
        else if (!status && isDisplayed)
        {
            isDisplayed = false;
            DestroyDropdownBlocker();
            flightScheduleDisplay.flightScheduleRowMgr.HideSettings(null);
            panelAnimationHandler.EnableDisableAnimation(false, null, false);
        }
    }

    /// <summary>
    /// Rebuilds the stand rows and the slots for the selected weekday.
    /// </summary>
    public void RefreshPlanner()
    {
        ClearFlightSlots();
        flightScheduleDisplay.flightScheduleRowMgr.RegenerateStandRows();

        DateTime selectedDay = GetSelectedDate();
        FlightModel[] flights = Singleton<AirTrafficController>.Instance.GetAllFlights();
        for (int i = 0; i < flights.Length; i++)
        {
            // Only commercial flights are planned by hand.
            if (!(flights[i] is CommercialFlightModel flight) || flight.isCompleted || flight.isCanceled)
            {
                continue;
            }

            if (!flight.isAllocated)
            {
                AddFlightSlot(flight, unallocatedFlightList, null);
            }
            else if (flight.arrivalTimeDT.Date == selectedDay && flight.StandIsAssigned)
            {
                FlightScheduleRowContainerUI row = flightScheduleDisplay.GetRowTransformByStandReferenceID(flight.Stand.ReferenceID);
                if (row != null)
                {
                    AddFlightSlot(flight, row.transform, row);
                }
            }
        }

        ToggleTimeMarker(true, selectedWeekdayIndex);
    }

    /// <summary>
    /// The date of the selected weekday within the coming week; today when today is selected.
    /// </summary>
    public DateTime GetSelectedDate()
    {
        TimeController timeController = Singleton<TimeController>.Instance;
        return timeController.GetNextPossibleDateBaseOnWeekday(timeController.GetWeekdayByDayIndex(selectedWeekdayIndex)).Date;
    }

    /// <summary>
    /// The marker showing the current time is only shown on today's plan, and only while status is
    /// true; stand settings hide it while they are open.
    /// </summary>
    public void ToggleTimeMarker(bool status, int weekdayIndex)
    {
        showTimeMarker = status && weekdayIndex == Singleton<TimeController>.Instance.GetTodaysIndex();
        Utils.AttemptEnableDisableGameObject(timeMarker.gameObject, showTimeMarker);
        if (showTimeMarker)
        {
            SetTimeMarkerPosition();
        }
    }

    /// <summary>
    /// An open stand dropdown leaves a full-screen blocker under the root canvas; it is removed
    /// together with the dropdown list so clicks reach the planner again.
    /// </summary>
    public void DestroyDropdownBlocker()
    {
        Transform blocker = transform.root.Find("Blocker");
        if (blocker != null)
        {
            Destroy(blocker.gameObject);
        }
    }

    private void SelectWeekday(int dayIndex)
    {
        selectedWeekdayIndex = dayIndex;
        RefreshPlanner();
    }

    private void AddFlightSlot(CommercialFlightModel flight, Transform parent, FlightScheduleRowContainerUI row)
    {
        FlightSlotContainerUI slot = Instantiate(flightSlotContainerPrefab, parent).GetComponent<FlightSlotContainerUI>();
        slot.SetFlight(flight, row);
        flightSlots.Add(slot);
    }

    private void ClearFlightSlots()
    {
        for (int i = 0; i < flightSlots.Count; i++)
        {
            if (flightSlots[i] != null)
            {
                Destroy(flightSlots[i].gameObject);
            }
        }
        flightSlots.Clear();
    }

    private void SetTimeMarkerPosition()
    {
        // The rows span 24 hours across the schedule display, so 12:00 is at half its width.
        TimeSpan timeOfDay = Singleton<TimeController>.Instance.GetCurrentContinuousTime().TimeOfDay;
        float width = flightScheduleDisplay.rectTransform.rect.width;
        timeMarker.anchoredPosition = new Vector2(width * (float)(timeOfDay.TotalMinutes / (24 * 60)), timeMarker.anchoredPosition.y);
    }
}
