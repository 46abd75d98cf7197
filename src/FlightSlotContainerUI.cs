using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One flight in the flight planner. On a stand row its left edge marks the arrival and its width
/// the turnaround time; in the list of flights not yet planned it waits to be dragged onto a row.
/// Dropping it on a row plans the flight there, at the time under its left edge. Clicking it opens
/// the flight information panel.
/// </summary>
public class FlightSlotContainerUI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    /// <summary>
    /// Dropped slots snap to whole steps of this many minutes.
    /// </summary>
    private const int SNAP_MINUTES = 5;

    public FlightModel flight;

    private RectTransform rect;
    private Image background;
    private TextMeshProUGUI flightNbrText;
    private Transform parentBeforeDrag;
    private Vector3 positionBeforeDrag;
    private bool isDragged;

    /// <summary>
    /// Screen position of the slot's pivot, which sits at its left edge.
    /// </summary>
    public Vector2 RectPosition => rect.position;

    public float LeftEdgeX => rect.position.x;

    public float RightEdgeX => rect.position.x + rect.sizeDelta.x * rect.lossyScale.x;

    private void Awake()
    {
        rect = GetComponent<RectTransform>();
        background = GetComponent<Image>();
        flightNbrText = GetComponentInChildren<TextMeshProUGUI>(true);
    }

    /// <summary>
    /// Shows the flight. With a row the slot is placed on it by time; without one it stays in the
    /// list it was made in.
    /// </summary>
    public void SetFlight(FlightModel flight, FlightScheduleRowContainerUI row)
    {
        this.flight = flight;
        flightNbrText.text = flight.departureFlightNbr;
        background.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetStandColor(flight.weightClass);
        rect.pivot = new Vector2(0f, 0.5f);
        transform.localScale = Vector3.one;

        if (row != null)
        {
            PlaceOnRow(row);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Flights already under way keep their plan.
        if (flight == null || flight.isActivated)
        {
            return;
        }

        isDragged = true;
        parentBeforeDrag = transform.parent;
        positionBeforeDrag = transform.position;
        // Moved to the planner itself so the slot is drawn above every row while it is dragged.
        transform.SetParent(FlightPlannerPanelUI.Instance.transform, true);
        transform.SetAsLastSibling();

        CommercialFlightModel commercialFlight = flight as CommercialFlightModel;
        bool isInternational = commercialFlight != null && AirTrafficController.IsInternational(commercialFlight);
        string airlineReference = commercialFlight != null && commercialFlight.Airline != null ? commercialFlight.Airline.referenceID : "";
        FlightScheduleDisplayController.Instance.HideUnAllocatableRows(flight.weightClass, airlineReference, isInternational, flight.isEmergency, flight.assignedStandReferenceID, flight.isHelicopter);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (isDragged)
        {
            transform.position = eventData.position;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!isDragged)
        {
            return;
        }
        isDragged = false;

        FlightScheduleDisplayController.Instance.ResetAllRowColors();
        if (FlightScheduleDisplayController.Instance.CanSnapToRow(transform.position))
        {
            FlightScheduleDisplayController.Instance.SnapFlightSlotContainerToRow(this);
        }
        else
        {
            ReturnToPlaceBeforeDrag();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left && flight != null)
        {
            FlightInformationDisplayUI.Instance.isSelected = true;
            FlightInformationDisplayUI.Instance.LoadPanel(this);
        }
    }

    /// <summary>
    /// Plans the flight on the row's stand, arriving at the time under the slot's left edge on the
    /// selected day. A stand that cannot take the flight, or a time already passed, leaves the plan
    /// as it was and puts the slot back.
    /// </summary>
    public void SnapToRow(FlightScheduleRowContainerUI row)
    {
        CommercialFlightModel commercialFlight = flight as CommercialFlightModel;
        StandModel stand = row.assignedStand;
        FlightScheduleDisplayController display = FlightScheduleDisplayController.Instance;

        if (commercialFlight == null
            || !display.IsRowStandCompatibleWithAircraftType(stand, flight.isHelicopter)
            || !display.IsRowStandCompatibleWithFlightWeightClass(stand, flight.weightClass)
            || !display.IsStandPlannable(stand)
            || (GameSettingManager.RealisticInternationalStands && !flight.isEmergency && !display.IsFlightNationalityCompatible(stand, commercialFlight, out bool _)))
        {
            ReturnToPlaceBeforeDrag();
            return;
        }

        // The row spans 24 hours from its left edge, e.g. a slot dropped at a quarter of the row
        // arrives at 06:00.
        float localX = row.transform.InverseTransformPoint(transform.position).x;
        int minutes = Mathf.RoundToInt(localX / row.GetSnappingXAxis(SNAP_MINUTES)) * SNAP_MINUTES;
        minutes = Utils.Clamp(minutes, 0, 24 * 60 - SNAP_MINUTES);

        DateTime arrivalTime = FlightPlannerPanelUI.Instance.GetSelectedDate().AddMinutes(minutes);
        if (arrivalTime <= Singleton<TimeController>.Instance.GetCurrentContinuousTime())
        {
            ReturnToPlaceBeforeDrag();
            return;
        }

        commercialFlight.AllocateFlight(arrivalTime, arrivalTime.Add(flight.TurnaroundTime), stand);
        transform.SetParent(row.transform, true);
        PlaceOnRow(row);
    }

    /// <summary>
    /// Cancels the flight; the planner then shows the plan without it.
    /// </summary>
    public void CancelFlightPlan()
    {
        flight.CancelFlight();
        FlightPlannerPanelUI.Instance.RefreshPlanner();
    }

    /// <summary>
    /// Takes the flight off its stand and back to the flights not yet planned.
    /// </summary>
    public void RescheduleFlightPlan()
    {
        flight.isAllocated = false;
        flight.assignedStandReferenceID = "";
        flight.assignedStandReference = null;
        FlightPlannerPanelUI.Instance.RefreshPlanner();
    }

    private void PlaceOnRow(FlightScheduleRowContainerUI row)
    {
        TimeSpan arrival = flight.arrivalTimeDT.TimeOfDay;
        rect.sizeDelta = new Vector2(row.GetSnappingXAxis((int)flight.TurnaroundTime.TotalMinutes), FlightPlannerPanelUI.flightSlotContainerHeight);
        transform.localPosition = new Vector3(row.GetSnappingXAxis((int)arrival.TotalMinutes), 0f, 0f);
    }

    private void ReturnToPlaceBeforeDrag()
    {
        transform.SetParent(parentBeforeDrag, true);
        transform.position = positionBeforeDrag;
    }
}
