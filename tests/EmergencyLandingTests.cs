using System;
using System.Linq;
using UnityEngine;
using Xunit;

// An aircraft emergency answered: with an emergency response station and a fire truck at the
// airport, the player accepts a GA flight's emergency landing; its aircraft comes back with an
// engine on fire and lands, and the fire truck is sent to the runway, drives up to it and puts the
// fire out. Built on the aircraft flow world.
public class EmergencyLandingTests : IDisposable
{
    private readonly AircraftFlowTests flow = new AircraftFlowTests();

    public void Dispose()
    {
        GameSettingManager.NormalTimeOnIncident = true;
        SaveLoadGameDataController.loadComplete = false;
        flow.Dispose();
    }

    [Fact]
    public void AnAcceptedEmergencyLandsOnFireAndAFireTruckIsSentToIt()
    {
        RunwayModel runway = flow.Runway();
        // Placed inside the map, as a scene's runway is, where vehicles can head for it.
        runway.transform.position = new Vector3(80, 20, 0);
        runway.acceptGA = true;
        flow.Stand().acceptGA = true;
        TaxiwayController.Instance.UpdateAllTaxiwayNodes();
        EmergencyResponseStationController station = OpsStationTests.FireStation();
        station.reference = new Reference();
        station.isBuilt = station.isActivated = true;
        BuildingController.Instance.AddToObjectsList(station);
        FireTruckController truck = flow.world.Truck<FireTruckController>(Enums.VehicleType.FireTruck, prefab =>
        {
            GameObject extension = VehicleWorld.Child(VehicleWorld.Child(VehicleWorld.Child(prefab.transform.Find("Sprite").gameObject, "CraneBase"), "ExtensionBase"), "Extension");
            extension.AddComponent<ParticleSystem>();
            extension.AddComponent<Light>();
            flow.world.Traffic.fireTruckPrefab = prefab;
        });
        flow.world.Root.AddComponent<JobTaskController>().InitializeJobTaskController();
        EmergencyIncidentTests.NotificationsPanel(flow.world.Root);
        EmergencyIncidentTests.InvestigationPanel(flow.world.Root, 1);
        IncidentController.Instance.IncidentSystemActive = true;
        GameSettingManager.NormalTimeOnIncident = false;
        // An engine on the aircraft, as the scene's aircraft carry, and the smoke and fire effect
        // a broken engine shows.
        VehicleWorld.Child(AirTrafficController.Instance.aircraftPrefabs[0].transform.Find("Effects").gameObject, "Engine").AddComponent<ParticleSystem>();
        GameObject smoke = new GameObject("EngineSmoke");
        foreach (string effect in new[] { "MovingFire", "StaticFire", "Smoke", "AudioSource" })
            VehicleWorld.Child(smoke, effect).AddComponent<ParticleSystem>();
        smoke.transform.Find("AudioSource").gameObject.AddComponent<AudioSource>();
        DataPlaceholderVehicles.Instance.aircraftEngineSmoke = smoke;
        // The map's grid reaches over the runway; the fire truck is on the service road north of
        // it, the game loaded.
        GridManager.CreateCustomSizeGrid(new Vector3(240, 60, 5));
        flow.world.Root.AddComponent<PathRequestManagerVehicle>().Initialize();
        flow.world.Road(new Vector2(148.5f, 40.5f), new Vector2(88.5f, 40.5f));
        truck.transform.position = new Vector3(140.5f, 40.5f, 0);
        truck.vehicleModel.isAtAirport = true;
        truck.vehicleModel.roadType = Enums.RoadType.ServiceRoad;
        SaveLoadGameDataController.loadComplete = true;
        truck.Launch();
        GeneralFlightModel flight = new GeneralFlightModel { flightType = Enums.FlightType.GeneralAviation };
        flight.InitializeFlightDetails("SMALLJET", TimeSpan.FromHours(1), "1", new Route(1, 1, 500f), new Route(1, 1, 500f));
        AirTrafficController.Instance.AddToFlightList(flight);
        flow.world.Errors.Clear();

        Assert.True(flight.TrySetDepartureEmergency(Enums.IncidentType.BirdStrike));
        Notification dialog = NotificationController.Instance.GetNotifications().Single(n => n.IsChoiceDialog);
        dialog.dialogConfirmAction(dialog.dialogObjectReferenceID, true);

        Assert.True(IncidentController.Instance.GetIncident(flight.referenceID).isActive);
        AircraftController aircraft = flight.Aircraft;
        Assert.True(aircraft.IsOnFire);
        EngineLoop.FrameDelta = 1f / 3f;
        Assert.True(EngineLoop.RunUntil(() => aircraft.am.hasLanded || flow.world.Errors.Count > 0, 3000), aircraft.am.AircraftAction + " at " + aircraft.Position);
        flow.world.AssertNoErrors();
        Assert.Equal(1, runway.nbrOfLandings);
        Assert.True(JobTaskController.Instance.CheckIfJobTaskExists(runway.ReferenceID, flight.referenceID, Enums.VehicleJobTaskType.ExtinguishFire));
        // The burning aircraft holds on the runway; the truck comes up to it and sprays until the
        // fire is out, before the aircraft is written off.
        Assert.True(EngineLoop.RunUntil(() => flight.extinguishingCompleted || flow.world.Errors.Count > 0, 300), truck.ServiceVehicleModel.currentActivity + " at " + truck.Position);
        flow.world.AssertNoErrors();
        Assert.False(aircraft.IsOnFire || aircraft.IsTotaled);
        Assert.True(Vector2.Distance(truck.Position, aircraft.Position) <= 40f);
    }
}
