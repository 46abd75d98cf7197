using System;
using System.Linq;
using UnityEngine;
using Xunit;

// An arriving passenger's way out, run by the engine loop with the person systems of the scene:
// off the aircraft at its stand into the secure zone, through the secure-area exit on the zone's
// edge into the open zone, and away on the subway.
public class JourneyExitTests : IDisposable
{
    private readonly BoardingDeboardTests arrival = new BoardingDeboardTests();
    private Action clear = () => { };

    public void Dispose()
    {
        clear();
        arrival.Dispose();
    }

    /// <summary>The secure-area exit prefab: its door animators, the open-zone span and connector it
    /// checks on placement, one lane with its entry point on the secure side and exit point on the open side.</summary>
    internal static SecurityAreaExitController ExitPrefab()
    {
        GameObject go = new GameObject("SecurityAreaExit");
        go.SetActive(false);
        VehicleWorld.Boundary(go, 0.5f);
        GameObject sprite = VehicleWorld.Child(go, "Sprite");
        foreach (string doors in new[] { "DoorsRightEntry", "DoorsRightExit", "DoorsLeftEntry", "DoorsLeftExit" })
            VehicleWorld.Child(sprite, doors).AddComponent<Animator>();
        GameObject points = VehicleWorld.Child(go, "LocationPoints");
        VehicleWorld.Child(points, "OpenZoneStartPos", 0, -1);
        VehicleWorld.Child(points, "OpenZoneEndPos", 0, -1);
        GameObject overlay = VehicleWorld.Child(go, "Overlay");
        VehicleWorld.Child(overlay, "OverlaySprite").AddComponent<SpriteRenderer>();
        overlay.AddComponent<OverlayHandler>();
        SecurityAreaExitController exit = go.AddComponent<SecurityAreaExitController>();
        exit.itemType = Enums.ItemType.SecureAreaExit;
        exit.itemPlacementArea = Enums.ItemPlacementArea.Both;
        exit.hasOverlaySprite = true;
        exit.objectGridSize = Vector2.one;
        exit.colorableSprites = new SpriteRenderer[0];
        exit.nonLegalTiles = new Enums.TileType[0];
        exit.connectorTransform = new[] { VehicleWorld.Child(go, "ConnectorA", 0, -1).transform, VehicleWorld.Child(go, "ConnectorB", 0, -1).transform };
        exit.entryPointTransformsList = new[] { VehicleWorld.Child(points, "Entry", 0, 1).transform };
        exit.exitPointTransformsList = new[] { VehicleWorld.Child(points, "Exit", 0, -1).transform };
        exit.circleIndicator = VehicleWorld.Child(go, "Circle").AddComponent<SpriteRenderer>();
        exit.directionArrows = new[] { VehicleWorld.Child(go, "Arrow").AddComponent<SpriteRenderer>() };
        go.SetActive(true);
        return exit;
    }

    /// <summary>A subway entrance as its prefab carries it: its boarding and deboarding points, no road side.</summary>
    internal static TransitStructureController SubwayPrefab()
    {
        return VehicleWorld.Structure<TransitStructureController>(Enums.StructureType.SubwayEntrance, go =>
        {
            GameObject points = VehicleWorld.Child(go, "LocationPoints");
            VehicleWorld.Child(points, "PersonBoardingPoint", 0, 0);
            VehicleWorld.Child(points, "PersonDeboardingPoint", 0, -1);
            GameObject overlay = VehicleWorld.Child(go, "Overlay");
            VehicleWorld.Child(overlay, "OverlaySprite").AddComponent<SpriteRenderer>();
            overlay.AddComponent<OverlayHandler>();
        }, subway =>
        {
            subway.hasOverlaySprite = true;
            subway.parkingSpaces = VehicleWorld.Spaces(0);
        });
    }

    [Fact]
    public void ArrivingPassengersLeaveTheSecureZoneThroughItsExitAndTakeTheSubway()
    {
        VehicleWorld world = arrival.flow.world;
        // The person grid reaches the flow's stand, on the far side of the terminal.
        GridManager.CreateCustomSizeGrid(new Vector3(136, 40, 5));
        StandModel stand = arrival.PlacedStand();
        clear = PaxWorld.People(world.Root);
        // The secure zone beside the stand, down to its edge at y = 21; open ground below it.
        PaxWorld.Ground(new Vector2(60, 4), new Vector2(118, 20), false);
        PaxWorld.Ground(new Vector2(84, 21), new Vector2(118, 36), true);
        // The player, owning the land north of the centre, moves the exit over the zone's edge, its open
        // side on the open ground, and places it there.
        AirportController.Instance.AirportData.topUnlocked = true;
        SecurityAreaExitController prefab = ExitPrefab();
        prefab.transform.position = new Vector3(100, 21, 0);
        string helperText = "";
        Assert.True(prefab.IsLegalPosition(new[] { new Vector3(100, 21, 0) }, ref helperText), helperText);
        PlacementUtils.InstantiateObject(prefab, new Vector2(100, 21), 0, 0);
        PlacementUtils.InstantiateObject(SubwayPrefab(), new Vector2(70, 10), 0, 0);
        world.AssertNoErrors();
        float handled = StatisticsRepository.Instance.GetCurrentStatisticValue(Enums.StatisticType.PassengersHandled);

        // Time runs, as the speed buttons start it: the needs updates that drive the passengers' activities on.
        // The player's delay setting holds a late departure at its stand without a prompt.
        PersonNeedUpdateSystem.ToggleUpdateNeeds(true);
        AirportController.Instance.AirportData.delayActionType = Enums.DelayActionType.AlwaysDelay;
        CommercialFlightModel flight = arrival.flow.Flight(stand);
        EngineLoop.FrameDelta = 1f / 3f;
        Assert.True(EngineLoop.RunUntil(() => flight.deboardingCompleted || world.Errors.Count > 0, 3000), flight.nbrOfDeboardedArrivingPassengers + " of " + flight.currentTotalNbrOfArrivingPassengers);
        world.AssertNoErrors();
        PassengerController[] passengers = flight.arrivalPassengersReferenceList.Select(id => AirportController.Instance.GetPersonByReferenceID<PassengerController>(id)).ToArray();
        Assert.NotEmpty(passengers);

        // Each walks to the exit, through it into the open zone, to the subway and away.
        Assert.True(EngineLoop.RunUntil(() => passengers.All(p => p == null) || world.Errors.Count > 0, 1200),
            string.Join("\n", passengers.Where(p => p != null).Select(PaxWorld.Trace)));
        world.AssertNoErrors();
        Assert.Equal(handled + passengers.Length, StatisticsRepository.Instance.GetCurrentStatisticValue(Enums.StatisticType.PassengersHandled));
    }
}
