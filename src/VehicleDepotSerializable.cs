/*
 * Saves a vehicle depot's base placeable data plus one occupier ID per parking space, in list
 * order, so loading can restore each space by index.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class VehicleDepotSerializable : PlaceableStructureSerializable
{
    public List<string> parkingSpaceOccupierReferenceIDs = new List<string>();

    public void SetObjectForSerializer(VehicleDepotController vehicleDepot)
    {
        base.SetObjectForSerializer(vehicleDepot);

        // Appends to the existing list, so each call adds another full set of IDs.
        for (int i = 0; i < vehicleDepot.parkingSpaces.Count; i++)
        {
            parkingSpaceOccupierReferenceIDs.Add(vehicleDepot.parkingSpaces[i].OccupyingVehicleReferenceID);
        }
    }
}
