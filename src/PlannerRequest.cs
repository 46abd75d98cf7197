using System;

/// <summary>
/// A flight, or a series of flights on consecutive days, for the auto planner to fit onto a stand.
/// The planner moves requestedArrivalTime forward while it searches; it gives up after
/// maxDateForAutoPlan. Without the night flight upgrade, arrival and departure must avoid the hours
/// from restrictedTimeStart to restrictedTimeEnd.
/// </summary>
public struct PlannerRequest
{
    public CommercialFlightModel flightModel;
    public CommercialFlightModel[] flightsInSerie;
    public Enums.ThreeStepScale aircraftSize;
    public DateTime requestedArrivalTime;
    public DateTime maxDateForAutoPlan;
    public TimeSpan turnaroundTime;
    public int flightSeparator;
    public int restrictedTimeStart;
    public int restrictedTimeEnd;
    public bool hasNightFlightUpgrade;
}
