/*
 * Copies a hangar's saveable state into plain fields. SetObjectForSerializer first has the base
 * class copy the shared structure data, then copies the aircraft and pushback truck references,
 * the acceptance flags, the airline filter and each parking space's occupier ID.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class HangarControllerSerializable : PlaceableStructureSerializable
{
    public string currentAircraftReferenceID = "";
    public string currentPushbackTruckReferenceID = "";

    public bool acceptGA;
    public bool acceptCommercial;
    public bool acceptMediumOnLarge;

    public string acceptOnlyAirline = ""; // "" means any

    public List<string> parkingSpaceOccupierReferenceIDs = new List<string>();

    public void SetObjectForSerializer(HangarController hc)
    {
        base.SetObjectForSerializer(hc);

        currentAircraftReferenceID = hc.currentAircraftReferenceID;
        currentPushbackTruckReferenceID = hc.currentPushbackTruckReferenceID;
        acceptGA = hc.acceptGA;
        acceptCommercial = hc.acceptCommercial;
        acceptMediumOnLarge = hc.acceptMediumOnLarge;
        acceptOnlyAirline = hc.acceptOnlyAirline;

        for (int i = 0; i < hc.parkingSpaces.Count; i++)
        {
            // Entries follow the order of hc.parkingSpaces, so position i records the occupant of
            // parking space i.
            parkingSpaceOccupierReferenceIDs.Add(hc.parkingSpaces[i].OccupyingVehicleReferenceID);
        }
    }
}
