/*
 * Holds every saved structure of a map in one object that Unity's JsonUtility builds from the
 * structure save text through CreateFromJSON. Each structure kind has its own list of serializable
 * records. The taxiway graph is stored as the node objects themselves, and the earth patches as
 * bare positions. TotalObjectsCount adds up the structure lists to give one count for the whole
 * file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Save file content of the structures (StructureData.json), one list per structure kind, plus the
/// taxiway graph and the earth patch positions.
/// </summary>
[Serializable]
public class StructureWrapper
{
    /// <summary>
    /// Earth patches are saved only as positions, with no further record per patch.
    /// </summary>
    public List<Vector3> earthPatches = new List<Vector3>();
    public List<EnvironmentTerrainObjectSerializable> environmentTerrainObjects = new List<EnvironmentTerrainObjectSerializable>();
    public List<PlaceableTerminalSerializable> terminalFoundations = new List<PlaceableTerminalSerializable>();
    public List<PlaceableRoadSerializable> roads = new List<PlaceableRoadSerializable>();
    public List<RunwayModelSerializeable> runways = new List<RunwayModelSerializeable>();
    public List<RunwayEntranceSerializable> runwayEntrances = new List<RunwayEntranceSerializable>();
    /// <summary>
    /// Unlike the other lists, this one holds Nodes.TaxiwayNode objects directly rather than a
    /// separate Serializable record type.
    /// </summary>
    public List<Nodes.TaxiwayNode> taxiwayNodes = new List<Nodes.TaxiwayNode>();
    public List<StandModelSerializable> stands = new List<StandModelSerializable>();
    public List<HangarControllerSerializable> hangars = new List<HangarControllerSerializable>();
    public List<DeicingStandModelSerializable> deicingStands = new List<DeicingStandModelSerializable>();
    public List<TransitStructureControllerSerializable> personTransitStructures = new List<TransitStructureControllerSerializable>();
    public List<VehicleDepotSerializable> vehicleDepotStructures = new List<VehicleDepotSerializable>();
    public List<CateringDepotSerializable> cateringDepotStructures = new List<CateringDepotSerializable>();
    public List<ParkingLotSerializable> parkingLotStructures = new List<ParkingLotSerializable>();
    public List<FuelDepotSerializable> fuelDepotStructures = new List<FuelDepotSerializable>();
    public List<AttachableFuelTankSerializable> attachableFuelTankStructures = new List<AttachableFuelTankSerializable>();
    public List<DeicingFluidDepotSerializable> deicingFluidDepotStructures = new List<DeicingFluidDepotSerializable>();
    public List<WasteDepotSerializable> wasteDepotStructures = new List<WasteDepotSerializable>();
    public List<AirportPoliceStationSerializable> airportPoliceStations = new List<AirportPoliceStationSerializable>();
    public List<EmergencyResponseStationSerializable> emergencyResponseStations = new List<EmergencyResponseStationSerializable>();
    public List<BirdPreventionSystemSerializable> bspsSerializables = new List<BirdPreventionSystemSerializable>();
    public List<WorldEntranceTunnelSerializable> worldEntranceTunnelSerializables = new List<WorldEntranceTunnelSerializable>();
    /// <summary>
    /// Holds records of the base PlaceableStructureSerializable type and is summed into
    /// TotalObjectsCount along with the kind-specific lists.
    /// </summary>
    public List<PlaceableStructureSerializable> structures = new List<PlaceableStructureSerializable>();

    /// <summary>
    /// Structures of every kind; earth patches and taxiway nodes are not counted.
    /// </summary>
    public int TotalObjectsCount
    {
        get
        {
            // Adds the Count of 21 of the 23 lists. A list added to this class is counted only
            // once it is also added to this sum.
            return environmentTerrainObjects.Count + terminalFoundations.Count + roads.Count + runways.Count + runwayEntrances.Count
                + stands.Count + hangars.Count + deicingStands.Count + personTransitStructures.Count + vehicleDepotStructures.Count
                + cateringDepotStructures.Count + parkingLotStructures.Count + fuelDepotStructures.Count + attachableFuelTankStructures.Count
                + deicingFluidDepotStructures.Count + wasteDepotStructures.Count + airportPoliceStations.Count + emergencyResponseStations.Count
                + bspsSerializables.Count + worldEntranceTunnelSerializables.Count + structures.Count;
        }
    }

    public static StructureWrapper CreateFromJSON(string jsonString)
    {
        // JsonUtility fills the public fields by matching their names, so renaming a list here
        // stops it from reading save text written under the old name.
        return JsonUtility.FromJson<StructureWrapper>(jsonString);
    }
}
