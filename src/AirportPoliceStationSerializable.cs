/*
 * Saved form of the police station: base structure data plus one occupier reference ID per parking
 * space, in list order, read back by index on load.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AirportPoliceStationSerializable : PlaceableStructureSerializable
{
    public List<string> parkingSpaceOccupierReferenceIDs = new();

    public void SetObjectForSerializer(AirportPoliceStationController airportPoliceStationController)
    {
        base.SetObjectForSerializer(airportPoliceStationController);

        // Entry i holds space i's ID, with free spaces included, so the list length matches the
        // space count.
        for (int i = 0; i < airportPoliceStationController.parkingSpaces.Count; i++)
        {
            parkingSpaceOccupierReferenceIDs.Add(airportPoliceStationController.parkingSpaces[i].OccupyingVehicleReferenceID);
        }
    }
}
