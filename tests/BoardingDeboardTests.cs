using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The arriving side of a stand: the stand is switched on as the game places it (its Awake with the
// prefab's location points, then ChangeToPlaced, which starts its occupancy watch); once its aircraft
// is shut down the watch starts the turnaround, and the stand's deboarding loop lets the flight's
// arriving passengers off one by one.
public class BoardingDeboardTests : IDisposable
{
    internal readonly AircraftFlowTests flow = new AircraftFlowTests();

    public void Dispose()
    {
        SaveLoadGameDataController.loadComplete = false;
        flow.Dispose();
    }

    // The stand prefab's children its Awake looks up, at the flow stand's places.
    private static void StandPrefabParts(GameObject go)
    {
        VehicleWorld.Boundary(go, 1);
        GameObject sprite = VehicleWorld.Child(go, "Sprite");
        VehicleWorld.Child(sprite, "Crosswalk");
        VehicleWorld.Child(sprite, "GateDoor");
        VehicleWorld.Child(sprite, "FoundationSprite").AddComponent<SpriteRenderer>();
        VehicleWorld.Child(go, "BoardingDeskConnector");
        GameObject tear = VehicleWorld.Child(sprite, "Tear");
        tear.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        go.GetComponent<StandModel>().tearRenderer = tear.AddComponent<TearRenderer>();
        VehicleWorld.Child(go.transform.Find("Overlay").gameObject, "OverlaySprite").AddComponent<SpriteRenderer>();
        GameObject points = VehicleWorld.Child(go, "LocationPoints");
        VehicleWorld.Child(points, "AircraftParkingPosition", 120, 30);
        GameObject path = VehicleWorld.Child(points, "AircraftParkingPath");
        VehicleWorld.Child(path, "Park0", 120, 24);
        VehicleWorld.Child(path, "Park1", 120, 30);
        foreach (string name in new[] { "ServiceVehicleEntryPosition", "ServiceVehicleExitPosition", "BeltLoaderTruckPosition", "PrimaryStairTruckPosition", "SecondaryStairTruckPosition", "PrimaryCateringTruckPosition", "SecondaryCateringTruckPosition", "AircraftCabinCleaningTruckPosition", "RampAgentTransition", "PassengerTransitPathFront", "PassengerTransitPathRear" })
            VehicleWorld.Child(points, name, 126, 30);
        VehicleWorld.Child(VehicleWorld.Child(points, "RampAgentIdlePositions"), "Idle0", 124, 28);
        GameObject waiting = VehicleWorld.Child(points, "ServiceVehicleWaitingPositions");
        foreach (string name in new[] { "FuelTruck", "ServiceTruck", "ServiceCar", "PushbackTruck", "BeltLoaderTruck", "PrimaryStairTruck", "SecondaryStairTruck", "PrimaryAirsideShuttleBus", "SecondaryAirsideShuttleBus", "PrimaryCateringTruck", "SecondaryCateringTruck", "AircraftCabinCleaningTruck", "AirportPoliceCar", "Ambulance", "FireTruck" })
            VehicleWorld.Child(waiting, name + "WaitingPosition", 128, 30);
        GameObject boarding = VehicleWorld.Child(points, "BoardingPosition", 116, 30);
        foreach (string name in new[] { "BoardingDoorPosition", "GateDoorWallA", "GateDoorWallD", "BlockPositionA", "BlockPositionB" })
            VehicleWorld.Child(boarding, name, 114, 30);
    }

    // The flow's stand, woken with its prefab parts and placed as the loader places a saved stand
    // (the loader rebuilds the zone areas for the whole map), then the load is marked done.
    internal StandModel PlacedStand()
    {
        PaxWorld.PassengerPrefab(ObjectPoolController.Instance);
        flow.world.Root.AddComponent<DataPlaceholderMaterials>();
        flow.world.Root.AddComponent<DataPlaceholderStructures>();
        flow.world.Root.AddComponent<JobTaskController>().InitializeJobTaskController();
        // The airliner's front access door, at its nose.
        GameObject aircraft = AirTrafficController.Instance.aircraftPrefabs[0];
        AircraftDoorManager doors = aircraft.GetComponentInChildren<AircraftDoorManager>();
        doors.accessDoors = new[] { VehicleWorld.Child(doors.gameObject, "AccessDoor0", 1, 1).transform };
        // The world notification marker, for the stand's "not functional" notice (it has no desk).
        GameObject marker = new GameObject("WorldNotification");
        marker.SetActive(false);
        marker.AddComponent<SpriteRenderer>();
        VehicleWorld.Child(marker, "Background").AddComponent<SpriteRenderer>();
        marker.AddComponent<WorldNotificationHandler>();
        DataPlaceholderUI.Instance.worldNoitificationContainerPrefab = marker;
        NotificationController.Instance.InitializeNotificationSystem();
        flow.Runway();
        StandModel stand = flow.Stand();
        StandPrefabParts(stand.gameObject);
        stand.parkingSpaces = VehicleWorld.Spaces(0);
        stand.colorableSprites = new SpriteRenderer[0];
        stand.nonLegalTiles = new Enums.TileType[0];
        stand.shouldBeActivated = true;
        stand.spawnFromSerializable = true;
        stand.gameObject.SetActive(true);
        flow.world.AssertNoErrors();
        stand.isTaxiwayConnected = true;
        // The flow's stand is listed already; placing lists it again.
        BuildingController.Instance.RemoveFromObjectList(stand);
        stand.ChangeToPlaced(false);
        EngineLoop.RunFrame();
        SaveLoadGameDataController.loadComplete = true;
        TaxiwayController.Instance.UpdateAllTaxiwayNodes();
        return stand;
    }

    [Fact]
    public void PlacedStandDeboardsItsShutDownAircraftsArrivingPassengers()
    {
        StandModel stand = PlacedStand();
        CommercialFlightModel flight = flow.Flight(stand);
        EngineLoop.FrameDelta = 1f / 3f;
        flow.world.AssertNoErrors();

        Assert.True(EngineLoop.RunUntil(() => (flight.Aircraft != null && flight.Aircraft.IsShutDown) || flow.world.Errors.Count > 0, 3000));
        flow.world.AssertNoErrors();
        Assert.True(flight.currentTotalNbrOfArrivingPassengers > 0);
        Assert.True(EngineLoop.RunUntil(() => flight.deboardingCompleted || flow.world.Errors.Count > 0, 3000), flight.nbrOfDeboardedArrivingPassengers + " of " + flight.currentTotalNbrOfArrivingPassengers);
        flow.world.AssertNoErrors();
        Assert.True(stand.turnaroundInProgress);
        Assert.True(flight.DeboardingComplete);
        Assert.Equal(flight.currentTotalNbrOfArrivingPassengers, flight.nbrOfDeboardedArrivingPassengers);
        Assert.Equal(flight.currentTotalNbrOfArrivingPassengers, flight.arrivalPassengersReferenceList.Distinct().Count());
        Assert.All(flight.arrivalPassengersReferenceList, id => Assert.True(AirportController.Instance.GetPersonByReferenceID<PassengerController>(id).hasBeenLaunched));
        // With everyone off, the stand's turnaround turns the flight round for its departure.
        Assert.True(EngineLoop.RunUntil(() => flight.currentTravelDirection == Enums.TravelDirection.Departure || flow.world.Errors.Count > 0, 60));
        flow.world.AssertNoErrors();
    }
}
