/*
 * Tests the vehicle stations. The emergency response station routes a fire truck to one bay
 * through that bay's two entry points, opens only that bay's door and closes it again later. Fire
 * and police stations are multi-selectable only with stations of their own kind. FireStation and
 * PoliceStation build just the children the controllers look up: road connector, entry and exit
 * points, doors and parking spaces.
 */
using System;
using UnityEngine;
using Xunit;

// The emergency response station garages fire trucks and ambulances bay by bay behind doors; it
// and the police station are multi-selected with their own kind.
public class OpsStationTests : IDisposable
{
    private readonly VehicleWorld world = new VehicleWorld();

    public void Dispose()
    {
        world.Dispose();
    }

    internal static EmergencyResponseStationController FireStation()
    {
        return VehicleWorld.Structure<EmergencyResponseStationController>(Enums.StructureType.EmergencyResponseStation, go =>
        {
            VehicleWorld.Child(go, "GenericVehicleEntryPoint");
            VehicleWorld.Child(VehicleWorld.Child(go, "RoadConnectors"), "Connector");
            GameObject entries = VehicleWorld.Child(go, "VehicleEntryPoints");
            GameObject exits = VehicleWorld.Child(go, "VehicleExitPoints");
            GameObject doors = VehicleWorld.Child(go.transform.Find("Sprite").gameObject, "Doors");
            // Bay 0 and bay 1 each get two entry points, an exit, a door and a parking space
            // placed at x equal to the bay index, so a path can be checked by point names.
            for (int bay = 0; bay < 2; bay++)
            {
                VehicleWorld.Child(entries, "Entry" + bay + "a", bay, -3);
                VehicleWorld.Child(entries, "Entry" + bay + "b", bay, -2);
                VehicleWorld.Child(exits, "Exit" + bay, bay, -4);
                VehicleWorld.Child(doors, "Door" + bay, bay, -1);
            }
        }, station =>
        {
            station.parkingSpaces = VehicleWorld.Spaces(2);
            for (int bay = 0; bay < 2; bay++)
                station.parkingSpaces[bay].transform = VehicleWorld.Child(station.gameObject, "Bay" + bay, bay, 0).transform;
        });
    }

    private static AirportPoliceStationController PoliceStation()
    {
        return VehicleWorld.Structure<AirportPoliceStationController>(Enums.StructureType.AirportPoliceStation, go =>
        {
            VehicleWorld.Child(go, "GenericVehicleEntryPoint");
            VehicleWorld.Child(VehicleWorld.Child(go, "RoadConnectors"), "Connector");
            VehicleWorld.Child(VehicleWorld.Child(go, "VehicleEntryPoints"), "Entry0");
            VehicleWorld.Child(VehicleWorld.Child(go, "VehicleExitPoints"), "Exit0");
        }, station => station.parkingSpaces = VehicleWorld.Spaces(1));
    }

    [Fact]
    public void ABaysDoorOpensWhileItsTruckIsRoutedInAndShutsAgainLater()
    {
        EmergencyResponseStationController station = FireStation();

        // Asks for a fire truck's arrival path into bay 1.
        VehicleNonNodePath path = station.GetEntryPath(Enums.VehicleType.FireTruck, Enums.TravelDirection.Arrival, 1, Vector3.zero, false);
        EngineLoop.RunFrame();

        // The path runs through bay 1's two entry points and ends at its parking-space transform.
        Assert.Equal(new[] { "Entry1a", "Entry1b", "Bay1" }, path.path.ConvertAll(point => point.name));
        Transform door = station.transform.Find("Sprite/Doors/Door1");
        // The door is shown inactive while open, so after one frame only Door1 is hidden and Door0
        // stays active.
        Assert.False(door.gameObject.activeSelf);
        Assert.True(station.transform.Find("Sprite/Doors/Door0").gameObject.activeSelf);
        EngineLoop.FrameDelta = 0.5f;
        // With half-second frames, Door1 must come back (shut) within 100 frames.
        Assert.True(EngineLoop.RunUntil(() => door.gameObject.activeSelf, 100));
        // Sets the shared frame step back to 1/60 s for the tests that follow.
        EngineLoop.FrameDelta = 1f / 60f;
        world.AssertNoErrors();
    }

    [Fact]
    public void StationsAreMultiSelectedOnlyWithTheirOwnKind()
    {
        EmergencyResponseStationController fire = FireStation(), otherFire = FireStation();
        AirportPoliceStationController police = PoliceStation(), otherPolice = PoliceStation();
        // A depot built with only the children its controller needs, so it can be compared as a
        // station of another kind.
        DeicingFluidDepotController depot = VehicleWorld.Structure<DeicingFluidDepotController>(Enums.StructureType.DeicingFluidDepot, go =>
        {
            foreach (string child in new[] { "InputRoadConnector", "OutputRoadConnector", "GenericVehicleEntryPoint", "VehicleEntryPoints" })
                VehicleWorld.Child(go, child);
        }, d => { d.parkingSpaces = VehicleWorld.Spaces(1); d.fluidLines = new ParticleSystem[] { d.gameObject.AddComponent<ParticleSystem>() }; });

        Assert.True(fire.IsMultiCompatible(otherFire));
        Assert.True(police.IsMultiCompatible(otherPolice));
        Assert.False(fire.IsMultiCompatible(depot));
        Assert.False(police.IsMultiCompatible(depot));
        // Fire and police stations are not mixed in a multi-selection, and neither is either one
        // with a depot.
        Assert.False(fire.IsMultiCompatible(police));
    }
}
