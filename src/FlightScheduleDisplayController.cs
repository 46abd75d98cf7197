using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Basically all the logic for the Flight Schedule Display
/// </summary>
public class FlightScheduleDisplayController : MonoBehaviour
{
    public static FlightScheduleDisplayController Instance;

    public RectTransform rectTransform;

    public GameObject flightScheduleRowContainerPrefab;

    public FlightScheduleRowManager flightScheduleRowMgr;

    private void Awake()
    {
        // The last instance to wake replaces any earlier one.
        Instance = this;
        rectTransform = GetComponent<RectTransform>();

        // Transform.Find returns null unless a direct child named FlightScheduleRowList exists.
        flightScheduleRowMgr = new FlightScheduleRowManager(flightScheduleRowContainerPrefab, transform.Find("FlightScheduleRowList"));
    }

    /// <summary>
    /// Once a flight container is dropped, this method will snap it to the nearest row
    /// </summary>
    public void SnapFlightSlotContainerToRow(FlightSlotContainerUI flightSlot)
    {
        FlightScheduleRowContainerUI flightScheduleRowContainerUI = flightScheduleRowMgr.GetNearestSnappingRow((flightSlot).transform.position);
        flightSlot.SnapToRow(flightScheduleRowContainerUI);
        // In Unity UI the last sibling renders last, so this keeps the row's name drawn above the
        // snapped slot.
        flightScheduleRowContainerUI.SetNameDisplayAsLastSibling();
    }

    /// <summary>
    /// Takes the x value of a position and converts it into a TimeSpan of whole minutes
    /// </summary>
    public TimeSpan GetMinuteValueFromRectTransform(float xValue)
    {
        // The cast truncates toward zero, so 90.7 gives 90 minutes and -0.5 gives 0.
        return TimeSpan.FromMinutes((int)xValue);
    }

    public FlightScheduleRowContainerUI GetRowTransformByStandReferenceID(string assignedStandReferenceID)
    {
        return flightScheduleRowMgr.GetRowTransformByStandReferenceID(assignedStandReferenceID);
    }

    public FlightScheduleRowContainerUI GetRowBasedOnPosition(Vector2 position)
    {
        return flightScheduleRowMgr.GetRowBasedOnPosition(position);
    }

    public int GetNbrOfDisplayedRows()
    {
        return flightScheduleRowMgr.GetNbrOfDisplayedRows();
    }

    public FlightScheduleRowContainerUI GetNearestSnappingRow(Vector2 position)
    {
        return flightScheduleRowMgr.GetNearestSnappingRow(position);
    }

    public bool CanSnapToRow(Vector3 flightSlotContainerPosition)
    {
        return flightScheduleRowMgr.GetNearestSnappingRow(flightSlotContainerPosition) != null;
    }

    // -----------------------------------------------------------
    // Methods regarding if row is compatible with type of flight
    // -----------------------------------------------------------
    public bool IsRowStandCompatibleWithAircraftType(StandModel stand, bool isHelicopter)
    {
        // Equality makes this two-way: helicopter stands reject fixed-wing flights, and other
        // stands reject helicopters.
        return stand != null && stand.acceptHelicopter == isHelicopter;
    }

    public bool IsRowStandCompatibleWithFlightWeightClass(StandModel stand, Enums.ThreeStepScale aircraftSize)
    {
        if (stand != null)
        {
            // Allow medium to park at a large stand
            if (stand.objectSize == Enums.ThreeStepScale.Large && aircraftSize == Enums.ThreeStepScale.Medium && stand.acceptMediumOnLarge)
            {
                return true;
            }

            // Apart from medium on large, sizes must match exactly, so a small aircraft is
            // rejected at a medium stand.
            return stand.objectSize == aircraftSize;
        }

        return false;
    }

    public bool IsFlightNationalityCompatible(StandModel stand, CommercialFlightModel flight, out bool isInternational)
    {
        // The out value is set before the comparison, so callers always receive it, even when the
        // stand is rejected.
        isInternational = AirTrafficController.IsInternational(flight);

        // Equality makes the flag two-way: an international-only stand rejects domestic flights,
        // and any other stand rejects international ones.
        if (stand.onlyAcceptInternational == isInternational)
        {
            return true;
        }

        return false;
    }

    public bool IsStandPlannable(StandModel stand)
    {
        if (!Singleton<AirportController>.Instance.AirportData.enableAutoPlanner)
        {
            return true;
        }

        // With the auto planner on, only stands not marked for auto planning can be planned by
        // hand, and a null stand never can.
        return (stand != null) ? !stand.autoPlan : false;
    }

    public bool DoesStandHaveBoardingDesk(StandModel stand)
    {
        // A null stand counts as having no desk.
        return stand != null ? stand.BoardingDesks.Count > 0 : false;
    }
    // -----------------------------------------------------------

    /// <summary>
    /// Runs a check on all rows, and hides the ones that are incompatible with the given flight
    /// </summary>
    public void HideUnAllocatableRows(Enums.ThreeStepScale flightWeight, string airlineReference, bool isInternationalFlight, bool isEmergency, string currentStand, bool isHelicopter)
    {
        flightScheduleRowMgr.HideUnAllocatableRows(flightWeight, airlineReference, isInternationalFlight, isEmergency, currentStand, isHelicopter);
    }

    /// <summary>
    /// Set all rows back to their default color
    /// </summary>
    public void ResetAllRowColors()
    {
        flightScheduleRowMgr.ResetAllRowColors();
    }
}
