/*
 * Tests that an automated check-in desk, built beside its self check-in kiosk, starts checking in
 * the flights it is handed and stops once they close. xUnit makes a new instance for each test, so
 * each test gets its own VehicleWorld, disposed afterwards. Each test builds a desk with
 * AutomatedDesk and departing flights with PaxWorld.Flight due two hours ahead. It then drives the
 * desk's activation calls and engine frames, checking the desk and flight flags and that the world
 * logged no errors.
 */
using System;
using UnityEngine;
using Xunit;

public class PaxCheckInTests : IDisposable
{
    private readonly VehicleWorld world = PaxWorld.World();

    public void Dispose()
    {
        world.Dispose();
    }

    /// <summary>
    /// Builds a kiosk prefab with an employee point at index 0 and a passenger point at index 1,
    /// plus a dynamic queue anchored 2 below and turned 90 degrees. It places the kiosk at (x, 12),
    /// two units above where AutomatedDesk puts its desk.
    /// </summary>
    internal static SelfCheckInDesk Kiosk(float x)
    {
        SelfCheckInDesk prefab = PaxWorld.Item<SelfCheckInDesk>(Enums.ItemType.SelfCheckInDesk, new[] { Enums.PersonType.Employee, Enums.PersonType.Passenger },
            go => PaxWorld.Queue(go, Enums.QueueType.Dynamic, 0, -2, 90), kiosk => kiosk.isAutomated = true);
        return (SelfCheckInDesk)PlacementUtils.InstantiateObject(prefab, new Vector2(x, 12), 0, 0);
    }

    // An automated bag-drop desk, next to the self check-in kiosk it needs to switch on.
    internal static CheckInDeskController AutomatedDesk(float x)
    {
        Kiosk(x);
        CheckInDeskController prefab = PaxWorld.Item<CheckInDeskController>(Enums.ItemType.CheckInDesk,
            new[] { Enums.PersonType.Employee, Enums.PersonType.Passenger },
            go => PaxWorld.Queue(go, Enums.QueueType.Dynamic, 0, -2, 90),
            desk =>
            {
                desk.isAutomated = true;
                desk.objectSize = Enums.ThreeStepScale.Small;
                desk.doorAnimators = new Animator[0];
                desk.allSpriteRenderers = new SpriteRenderer[0];
            });
        // The desk goes at (x, 10), so with the kiosk at (x, 12) the two share a column.
        return (CheckInDeskController)PlacementUtils.InstantiateObject(prefab, new Vector2(x, 10), 0, 0);
    }

    [Fact]
    public void AutomatedDeskChecksInAFlightAndClosesItOnceEveryPassengerIsIn()
    {
        CheckInDeskController desk = AutomatedDesk(10);
        CommercialFlightModel flight = PaxWorld.Flight(2);
        // The flight is due two hours after the current game time, so check-in is not cut short by
        // departure during the test.
        flight.arrivalTimeDT = TimeController.Instance.GetCurrentContinuousTime().AddHours(2);

        // Activating with a flight puts the desk in operation, opens check-in on the flight and
        // queues it as the desk's first flight.
        desk.AutomatedActivateDeactivateJobTaskObject(true, flight);
        Assert.True(desk.isOperated);
        Assert.True(flight.isCheckingIn);
        Assert.Same(flight, desk.GetFirstFlight());

        // With 1 of 2 passengers checked in, 120 frames later the flight is still checking in: the
        // desk does not close a flight that is partly done.
        flight.NbrOfCheckedInPassengers = 1;
        EngineLoop.RunFrames(120);
        Assert.True(flight.isCheckingIn);

        flight.NbrOfCheckedInPassengers = 2;
        // Once all 2 of 2 are in, the desk closes check-in within 300 frames, goes out of
        // operation and drops the flight.
        Assert.True(EngineLoop.RunUntil(() => flight.checkinClosed, 300));
        Assert.False(flight.isCheckingIn);
        Assert.False(desk.isOperated);
        Assert.Equal(0, desk.GetFlightCount());
        Assert.Empty(world.Errors);
    }

    [Fact]
    public void AutomatedDeskKeepsRunningUntilItsLastFlightCloses()
    {
        CheckInDeskController desk = AutomatedDesk(10);
        CommercialFlightModel early = PaxWorld.Flight(50);
        CommercialFlightModel late = PaxWorld.Flight(50);
        early.arrivalTimeDT = late.arrivalTimeDT = TimeController.Instance.GetCurrentContinuousTime().AddHours(2);
        desk.AutomatedActivateDeactivateJobTaskObject(true, early);
        desk.AutomatedActivateDeactivateJobTaskObject(true, late);
        // One queuer is added so the test can see that closing the first flight keeps it and
        // closing the last flight resets it.
        desk.IncreaseCurrentQueuerCount();
        Assert.Equal(2, desk.GetFlightCount());

        // Deactivating one of two flights closes only that flight's check-in. The desk stays
        // operated, the remaining flight moves to the front and the queuer count stays at 1.
        desk.AutomatedActivateDeactivateJobTaskObject(false, early);
        Assert.True(early.checkinClosed);
        Assert.True(desk.isOperated);
        Assert.True(late.isCheckingIn);
        Assert.Same(late, desk.GetFirstFlight());
        Assert.Equal(1, desk.GetCurrentQueuerCount());

        // With its last flight gone, the desk stops, its queuer count returns to 0 and queuers no
        // longer wait.
        desk.AutomatedActivateDeactivateJobTaskObject(false, late);
        Assert.False(desk.isOperated);
        Assert.Equal(0, desk.GetCurrentQueuerCount());
        Assert.False(desk.queuersShouldWait);
        Assert.Empty(world.Errors);
    }

    [Fact]
    public void AutomatedDeskGoesOnCheckingInItsOtherFlightOnceTheFirstIsComplete()
    {
        CheckInDeskController desk = AutomatedDesk(10);
        CommercialFlightModel early = PaxWorld.Flight(2);
        CommercialFlightModel late = PaxWorld.Flight(50);
        early.arrivalTimeDT = late.arrivalTimeDT = TimeController.Instance.GetCurrentContinuousTime().AddHours(2);
        desk.AutomatedActivateDeactivateJobTaskObject(true, early);
        desk.AutomatedActivateDeactivateJobTaskObject(true, late);

        early.NbrOfCheckedInPassengers = 2;
        // The early flight fills (2 of 2) and closes by itself. The extra 120 frames show that the
        // desk carries on with the late flight instead of shutting down.
        Assert.True(EngineLoop.RunUntil(() => early.checkinClosed, 300));
        EngineLoop.RunFrames(120);
        Assert.True(desk.isOperated);
        Assert.True(late.isCheckingIn);
        Assert.Same(late, desk.GetFirstFlight());

        late.NbrOfCheckedInPassengers = 50;
        Assert.True(EngineLoop.RunUntil(() => late.checkinClosed, 300));
        Assert.False(desk.isOperated);
        Assert.Equal(0, desk.GetFlightCount());
        Assert.Empty(world.Errors);
    }
}
