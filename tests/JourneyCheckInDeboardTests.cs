using System;
using System.Linq;
using UnityEngine;
using Xunit;

// An arriving flight's passengers: the aircraft taxis to its stand in the aircraft flow's world, and
// each passenger the stand asks for as it deboards is made by the flight, until all are off.
public class JourneyCheckInDeboardTests : IDisposable
{
    private readonly AircraftFlowTests flow = new AircraftFlowTests();

    public void Dispose()
    {
        // The person systems' lists are static: emptied of the passengers this test launched.
        PersonNeedUpdateSystem.ClearSystem();
        PersonPercieveTimeSystem.ClearSystem();
        PersonPercieveWorldSystem.ClearSystem();
        flow.Dispose();
    }

    [Fact]
    public void AircraftAtItsStandDeboardsTheFlightsNewlyMadeArrivingPassengers()
    {
        PaxWorld.PassengerPrefab(ObjectPoolController.Instance);
        flow.Runway();
        StandModel stand = flow.Stand();
        TaxiwayController.Instance.UpdateAllTaxiwayNodes();
        CommercialFlightModel flight = flow.Flight(stand);
        EngineLoop.FrameDelta = 1f / 3f;
        // Before its aircraft is at the stand, the flight has no one to deboard.
        Assert.Null(AirportController.Instance.GetPersonToDeboard(Enums.PersonType.Any, Enums.PersonWealthClass.Any, Enums.VehicleType.Aircraft, flight.referenceID));

        Assert.True(EngineLoop.RunUntil(() => flight.Aircraft != null && flight.Aircraft.IsShutDown, 3000));
        Assert.True(flight.HasOccupiedStand);
        // The stand's deboarding asks for the next passenger as each steps off (StandModel.Deboarding).
        for (int i = 0; i < flight.currentTotalNbrOfArrivingPassengers; i++)
        {
            PassengerController passenger = Assert.IsType<PassengerController>(AirportController.Instance.GetPersonToDeboard(Enums.PersonType.Any, Enums.PersonWealthClass.Any, Enums.VehicleType.Aircraft, flight.referenceID));
            Assert.Equal(Enums.TravelDirection.Arrival, passenger.PassengerModel.travelDirection);
            Assert.Equal(flight.referenceID, passenger.PassengerModel.flightReferenceID);
            Assert.Equal(i + 1, flight.nbrOfDeboardedArrivingPassengers);
            passenger.Launch();
        }
        Assert.True(flight.DeboardingComplete);
        Assert.Equal(flight.currentTotalNbrOfArrivingPassengers, flight.arrivalPassengersReferenceList.Distinct().Count());
        // Every arriving passenger is off: the aircraft asks for no more.
        Assert.Null(AirportController.Instance.GetPersonToDeboard(Enums.PersonType.Any, Enums.PersonWealthClass.Any, Enums.VehicleType.Aircraft, flight.referenceID));
        flow.world.AssertNoErrors();
    }
}
