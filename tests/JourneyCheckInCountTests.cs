using System;
using UnityEngine;
using Xunit;

// A flight's departing passengers come to the kiosk and bag drop one after another, the baggage handling
// system off (as a new airport has it): each is counted once on the flight, check-in stays open until the
// last is in, and all of them board.
public class JourneyCheckInCountTests : IDisposable
{
    private readonly JourneyDepartureTests departure = new JourneyDepartureTests();
    private readonly int[] bagCount = Utils.bagCount;

    public void Dispose()
    {
        Utils.bagCount = bagCount;
        departure.Dispose();
    }

    [Fact]
    public void EachPassengerIsCountedOnceAtCheckInWithACheckedBagAndTheBaggageSystemOff()
    {
        VehicleWorld world = departure.arrival.flow.world;
        // The airport as JourneyDepartureTests lays it out: kiosk and bag drop, checkpoint, automated gate.
        // The aircraft is due in 40 minutes, so the gate opens after the last of the three is through
        // security: it closes once no passenger through security is left waiting.
        CommercialFlightModel flight = departure.arrival.flow.Flight(departure.Airport(() => PaxCheckInTests.AutomatedDesk(70)), 40);
        flight.currentTotalNbrOfDepartingPassengers = 3;
        Assert.False(AirportController.Instance.AirportData.baggageHandlingSystemEnabled);
        EngineLoop.FrameDelta = 1f / 3f;
        Assert.True(EngineLoop.RunUntil(() => flight.isCheckingIn || world.Errors.Count > 0, 600));
        world.AssertNoErrors();

        PassengerModel[] passengers = new PassengerModel[3];
        for (int i = 0; i < passengers.Length; i++)
        {
            // Check-in is still open for the next one; the first packs a carry-on and a checked bag,
            // the others a carry-on only.
            Assert.True(flight.isCheckingIn);
            Utils.bagCount = new[] { i == 0 ? 2 : 1 };
            PassengerController passenger = (PassengerController)AirportController.Instance.GetPersonToDeboard(Enums.PersonType.Any, Enums.PersonWealthClass.Any, Enums.VehicleType.PersonCar, "");
            PaxWorld.StepOff(passenger, new Vector3(80, 16, 0));
            PassengerModel model = passengers[i] = passenger.PassengerModel;
            Assert.Equal(i == 0, passenger.AssetHandler.IsCarryingAsset(Enums.DeliveryContainerType.CheckedInBaggage));

            Assert.True(EngineLoop.RunUntil(() => (model.isCheckedIn && model.currentActivity != Enums.PassengerActivity.CheckingIn) || world.Errors.Count > 0, 900), PaxWorld.Trace(passenger));
            world.AssertNoErrors();
            Assert.Equal(i + 1, flight.NbrOfCheckedInPassengers);
        }

        Assert.True(EngineLoop.RunUntil(() => flight.checkinClosed || world.Errors.Count > 0, 120));
        Assert.True(EngineLoop.RunUntil(() => Array.TrueForAll(passengers, m => m.isOnAircraft || m.shouldLeaveAirport) || world.Errors.Count > 0, 2400));
        world.AssertNoErrors();
        Assert.All(passengers, m => Assert.True(m.hasBoarded));
        Assert.Equal(3, flight.NbrOfCheckedInPassengers);
        Assert.Equal(3, flight.NbrOfBoardedDepartingPassengers);
    }
}
