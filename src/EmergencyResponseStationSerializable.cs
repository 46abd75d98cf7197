/*
 * Saves an emergency response station as the base structure data plus one occupier ID per parking
 * space, in space order, so reload can restore each space by index.
 */
using System.Collections.Generic;

[System.Serializable]
public class EmergencyResponseStationSerializable : PlaceableStructureSerializable
{
    public List<string> parkingSpaceOccupierReferenceIDs = new List<string>();

    public void SetObjectForSerializer(EmergencyResponseStationController emergencyResponseStation)
    {
        base.SetObjectForSerializer(emergencyResponseStation);

        /// Connect parking space occupiers
        for (int i = 0; i < emergencyResponseStation.parkingSpaces.Count; i++)
        {
            // Appends without clearing the list, so each call expects a fresh instance.
            parkingSpaceOccupierReferenceIDs.Add(emergencyResponseStation.parkingSpaces[i].OccupyingVehicleReferenceID);
        }
    }
}
