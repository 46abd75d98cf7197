using System;
using UnityEngine;

/// <summary>
/// A flight spawned on the spot from the development tools. It has no flight type of its own and
/// flies from the player's airport back to it (airport id 1 resolves to the player's airport), so
/// no route has to be generated.
/// </summary>
[Serializable]
public class TestFlightModel : FlightModel
{
    public AircraftModel InitializeFlightDetails(string aircraftType)
    {
        arrivalTimeDT = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        departureTimeDT = arrivalTimeDT;
        return base.InitializeFlightDetails(aircraftType, new Route(1, 1, 0f), new Route(1, 1, 0f));
    }
}
