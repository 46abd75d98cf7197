/*
 * Adds a general aviation flight whose turnaround time is always derived from its arrival and
 * departure times, and whose setup schedules arrival shortly after the current time.
 */
using System;
using UnityEngine;

[Serializable]
public class GeneralFlightModel : FlightModel
{
    // Services
    public override TimeSpan TurnaroundTime
    {
        get { return departureTimeDT - arrivalTimeDT; }
    }

    public AircraftModel InitializeFlightDetails(string aircraftType, TimeSpan parkingTime, string flightNbr, Route arrivalRoute, Route departureRoute)
    {
        // Arrival is ten minutes after the current continuous time and departure follows after the
        // parking time: now 12:00 with two hours of parking gives 12:10 and 14:10.
        arrivalTimeDT = Singleton<TimeController>.Instance.GetCurrentContinuousTime().AddMinutes(10);
        departureTimeDT = arrivalTimeDT.Add(parkingTime);
        departureFlightNbr = flightNbr;
        return base.InitializeFlightDetails(aircraftType, arrivalRoute, departureRoute);
    }

    public override void ActivateFlight()
    {
        base.ActivateFlight();
        cargoLoadingRequested = false;
        cargoUnloadingRequested = false;
    }
}
