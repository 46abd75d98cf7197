/*
 * Copies a transit structure controller's base placeable data, zone type, occupying object ID, the
 * queueing, boarding and connected boarding desk ID lists and its entry side into this
 * serializable form.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TransitStructureControllerSerializable : PlaceableStructureSerializable
{
    public Enums.SpecificZoneType specificZoneType;

    public string occupyingObjectReferenceID;
    public List<string> currentlyQueueingPersonReferenceIDs;
    public List<string> currentlyBoardingPersonRefIDs;

    public List<string> connectedBoardingDeskReferenceIDs;

    public byte entrySide;
    public void SetObjectForSerializer(TransitStructureController tsc)
    {
        base.SetObjectForSerializer(tsc);

        this.specificZoneType = tsc.specificZoneType;
        this.occupyingObjectReferenceID = tsc.occupyingObjectReferenceID;
        this.currentlyQueueingPersonReferenceIDs = tsc.currentlyQueueingPersonReferenceIDs;
        // The field here is spelled RefIDs while the controller's is ReferenceIDs, so a rename on
        // either side has to keep this pairing.
        this.currentlyBoardingPersonRefIDs = tsc.currentlyBoardingPersonReferenceIDs;
        this.connectedBoardingDeskReferenceIDs = tsc.connectedBoardingDeskReferenceIDs;
        // Entry side is a byte on the controller too (0 main, 1 alternative), so it is copied as is.
        this.entrySide = tsc.entrySide;
    }
}
