/*
 * Copies a RunwayModel's runway settings into a serializable record, after the base call fills in
 * the state that every placeable structure shares.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RunwayModelSerializeable : PlaceableStructureSerializable
{
    public Enums.FoundationType runwayFoundation;
    public Enums.RunwayOperationTypes runwayOperationTypes;
    public Enums.Direction direction;
    public float length;
    public List<Enums.ThreeStepScale> acceptedAircraftType;
    public bool acceptCommercial, acceptGA, hasApproachLights, useSpecificTakeoffPoints;
    public int nbrOfLandings, nbrOfTakeoffs;
    public int currentDirectionIndex;

    public void SetObjectForSerializer(RunwayModel rm)
    {
        base.SetObjectForSerializer(rm);

        runwayFoundation = rm.Foundation;
        runwayOperationTypes = rm.runwayOperationTypes;
        direction = rm.direction;

        nbrOfLandings = rm.nbrOfLandings;
        nbrOfTakeoffs = rm.nbrOfTakeoffs;

        acceptCommercial = rm.acceptCommercial;
        acceptGA = rm.acceptGA;
        hasApproachLights = rm.hasApproachLights;
        useSpecificTakeoffPoints = rm.useSpecificTakeoffPoints;

        // List is a reference type, so this stores the model's own list rather than a copy, and
        // later edits to that list show up here until the record is serialized.
        acceptedAircraftType = rm.acceptedAircraftType;

        currentDirectionIndex = rm.currentDirectionIndex;
    }
}
