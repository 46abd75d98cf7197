using System;
using UnityEngine;
using Xunit;

// How a departing passenger comes into being: a land vehicle asks the airport for a person to bring,
// and when no one waits, the planned flights make one as their check-in draws near.
public class JourneyArriveTests : IDisposable
{
    private readonly VehicleWorld world = PaxWorld.World();

    public JourneyArriveTests()
    {
        PaxWorld.PassengerPrefab(world.Root.AddComponent<ObjectPoolController>());
    }

    public void Dispose()
    {
        world.Dispose();
    }

    // A car deboarding at a terminal asks as TransportationVehicleController.Deboarding does.
    private static PersonController CarAsks()
    {
        return AirportController.Instance.GetPersonToDeboard(Enums.PersonType.Any, Enums.PersonWealthClass.Any, Enums.VehicleType.PersonCar, "", 1, true);
    }

    [Fact]
    public void CarGetsANewDepartingPassengerOfAFlightOnlyAsItsCheckInDrawsNear()
    {
        CommercialFlightModel flight = PaxWorld.Flight(2);
        DateTime now = TimeController.Instance.GetCurrentContinuousTime();
        // A medium airliner: check-in opens 3 hours before arrival, here 5 hours from now.
        flight.arrivalTimeDT = now.AddHours(8);
        Assert.Null(CarAsks());
        Assert.False(AirportController.Instance.NeedToBringPersonsToAirportExist(Enums.PersonType.Any, Enums.PersonWealthClass.Any, Enums.VehicleType.All));
        Assert.Empty(flight.departurePassengersReferenceList);

        // Check-in opens within the hour: the flight's first departing passenger is made for the car.
        flight.arrivalTimeDT = now.AddHours(3.5);
        PassengerController passenger = Assert.IsType<PassengerController>(CarAsks());
        Assert.Equal(flight.referenceID, passenger.PassengerModel.flightReferenceID);
        Assert.Equal(Enums.TravelDirection.Departure, passenger.PassengerModel.travelDirection);
        Assert.Equal(new[] { passenger.ReferenceID }, flight.departurePassengersReferenceList);
        // Aircraft and contractor shuttles bring no departing passengers.
        Assert.Null(AirportController.Instance.GetPersonToDeboard(Enums.PersonType.Any, Enums.PersonWealthClass.Any, Enums.VehicleType.Aircraft, flight.referenceID));
        Assert.Null(AirportController.Instance.GetPersonToDeboard(Enums.PersonType.Any, Enums.PersonWealthClass.Any, Enums.VehicleType.ContractorShuttle, "", 1));
        Assert.Single(flight.departurePassengersReferenceList);
        world.AssertNoErrors();
    }
}
