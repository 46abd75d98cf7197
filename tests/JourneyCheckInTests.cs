using System;
using System.Linq;
using UnityEngine;
using Xunit;

// A flight's check-in as the traffic controller runs it: once the flight is active its check-in
// desks are assigned; an automated desk opens at the check-in time, a manned one asks for agents.
public class JourneyCheckInTests : IDisposable
{
    private readonly VehicleWorld world = PaxWorld.World();
    private readonly JobTaskController jobs;

    public JourneyCheckInTests()
    {
        jobs = world.Root.AddComponent<JobTaskController>();
        jobs.InitializeJobTaskController();
        // The taxiway connection checker is not started: no taxiways here.
        world.Root.AddComponent<TaxiwayConnectionManager>().enabled = false;
    }

    public void Dispose()
    {
        SaveLoadGameDataController.loadComplete = false;
        world.Dispose();
    }

    // A medium airliner's flight allocated to a stand on the grid, its check-in opening in the given
    // hours; loading is done (the desks stand built) and the traffic controller's flight loop runs.
    private static CommercialFlightModel Flight(double hoursToCheckIn)
    {
        CommercialFlightModel flight = PaxWorld.Flight(60);
        GameObject go = new GameObject("Stand");
        go.SetActive(false);
        go.transform.position = new Vector3(30, 30, 0);
        StandModel stand = go.AddComponent<StandModel>();
        stand.reference = new Reference();
        stand.overlay = VehicleWorld.Child(go, "Overlay").AddComponent<OverlayHandler>();
        stand.boardingDeskReferenceIDs = new System.Collections.Generic.List<string>();
        BuildingController.Instance.AddToObjectsList(stand);
        DateTime arrival = TimeController.Instance.GetCurrentContinuousTime().AddHours(3 + hoursToCheckIn);
        flight.AllocateFlight(arrival, arrival.AddHours(1), stand);
        SaveLoadGameDataController.loadComplete = true;
        AirTrafficController.Instance.InitializeAirTraffic();
        return flight;
    }

    [Fact]
    public void ActiveFlightGetsItsAutomatedDeskWhichOpensAtCheckInTime()
    {
        CheckInDeskController desk = PaxCheckInTests.AutomatedDesk(10);
        CommercialFlightModel flight = Flight(0);

        Assert.True(EngineLoop.RunUntil(() => flight.isCheckingIn || world.Errors.Count > 0, 600));
        world.AssertNoErrors();
        Assert.True(flight.isActivated);
        Assert.Equal(new[] { desk.ReferenceID }, flight.checkInDeskReferenceIDs);
        Assert.Same(flight, desk.GetFirstFlight());
        Assert.True(desk.isOperated);
        Assert.Same(desk, flight.GetRandomCheckInDesk());
    }

    [Fact]
    public void ActiveFlightsMannedDeskAsksForAnAgentForTheCheckInHoursAndStaysShutUntilThen()
    {
        CheckInDeskController desk = PaxQueueTests.MannedDesk();
        CommercialFlightModel flight = Flight(1);

        Assert.True(EngineLoop.RunUntil(() => flight.checkInDeskReferenceIDs.Count > 0 || world.Errors.Count > 0, 600));
        EngineLoop.RunFrames(120);
        world.AssertNoErrors();
        JobTaskModelEmployee task = Assert.Single(jobs.allEmployeeJobTasksArray.array.Take(jobs.allEmployeeJobTasksArray.Length));
        Assert.Equal(Enums.EmployeeJobTaskType.CheckInDesk, task.employeeJobTaskType);
        Assert.Equal(Enums.EmployeeType.PassengerServiceAgent, task.employeeType);
        Assert.Equal(flight.referenceID, task.businessObjectReferenceID);
        Assert.Equal(new[] { desk.ReferenceID }, task.jobTaskLocationData.jobTaskObjectReferenceIDs);
        Assert.Equal(flight.CheckInOpenTime, task.startTime);
        Assert.Equal(flight.CheckInCloseTime, task.completionTime);
        Assert.False(desk.isOperated);
        Assert.False(flight.isCheckingIn);
    }
}
