/*
 * Builds a flat snapshot of a stand's state for saving, through SetObjectForSerializer, which
 * reads a live StandModel. The inherited placeable-structure fields are filled first, then
 * job-task bookkeeping, the jetway data, the string reference IDs of linked and assigned objects,
 * the acceptance flags, and a position and Euler-angle pair for each vehicle spot. Parking-space
 * occupants are stored last, one entry per parking space in the model's order.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StandModelSerializable : PlaceableStructureSerializable, IJobTaskItemSerializer
{
    /// <summary>
    /// Stays null on a fresh instance unless the stand has a jetway when SetObjectForSerializer
    /// runs.
    /// </summary>
    public JetwayData[] jetwayData;

    public Enums.FoundationType foundationType;

    public Enums.ThreeStepScale size;

    public bool gaIsParked;

    public string currentFlightReferenceID;

    public List<string> boardingDeskReferenceIDs;

    public string connectedArrivalOnlyAirsideShuttleBusStopReferenceID;

    public string connectedCargoBayReferenceID;

    public string connectedServiceCarStopReferenceID;

    public string currentFuelTruckReferenceID;

    public string currentServiceTruckReferenceID;

    public string currentServiceCarReferenceID;

    public string currentCateringTruckReferenceID;

    public string currentSecondaryCateringTruckReferenceID;

    public string currentPushbackTruckReferenceID;

    public string currentPrimaryBeltLoaderTruckReferenceID;

    public string currentPrimaryStairTruckReferenceID;

    public string currentSecondaryStairTruckReferenceID;

    /// <summary>
    /// Holds the model's primary airside shuttle bus reference, even though the name has no
    /// "Primary".
    /// </summary>
    public string currentAirsideShuttleBusReferenceID;

    public string currentSecondaryAirsideShuttleBusReferenceID;

    public string currentAircraftCabinCleaningTruckReferenceID;

    public string currentAirportPoliceCarReferenceID;

    public string currentAmbulanceReferenceID;

    public string currentFireTruckReferenceID;

    public bool acceptGA;

    public bool acceptHelicopter;

    public bool hasJetway;

    public bool acceptMediumOnLarge;

    public bool isRemote;

    public bool acceptNightFlights;

    public string acceptOnlyAirline;

    public bool onlyAcceptInternational;

    /// <summary>
    /// SetObjectForSerializer writes the model's acceptOnlyAirline value into this field.
    /// </summary>
    public string aOA;

    public Vector3 pushbackPoint;

    public Vector3 beltLoaderTruckPosition;

    public Vector3 beltLoaderTruckEulerAngles;

    public Vector3 stairTruckPosition;

    public Vector3 stairTruckEulerAngles;

    public Vector3 secondaryStairTruckPosition;

    public Vector3 secondaryStairTruckEulerAngles;

    public Vector3 cateringTruckPosition;

    public Vector3 cateringTruckEulerAngles;

    public Vector3 secondaryCateringTruckPosition;

    public Vector3 secondaryCateringTruckEulerAngles;

    public Vector3 aircraftCabinCleaningTruckPosition;

    public Vector3 aircraftCabinCleaningTruckEulerAngles;

    public Vector3 vacuumTruckPosition;

    public Vector3 vacuumTruckEulerAngles;

    public bool hasCreatedJobTasks;

    public string timeToRegenerateJobTasksString;

    public int nbrOfStationedEmployees;

    /// <summary>
    /// Starts as true on a new instance, and SetObjectForSerializer overwrites it with the model's
    /// value.
    /// </summary>
    public bool autoPlan = true;

    /// <summary>
    /// Created empty so SetObjectForSerializer can append to it without a null check.
    /// </summary>
    public List<string> parkingSpaceOccupierReferenceIDs = new List<string>();

    /// <summary>
    /// This property and the two after it only pass through to their backing fields, which
    /// SetObjectForSerializer also writes directly.
    /// </summary>
    public bool HasCreatedJobTasks
    {
        get
        {
            return this.hasCreatedJobTasks;
        }
        set
        {
            this.hasCreatedJobTasks = value;
        }
    }

    public int NbrOfStationedEmployees
    {
        get
        {
            return this.nbrOfStationedEmployees;
        }
        set
        {
            this.nbrOfStationedEmployees = value;
        }
    }

    public string TimeToRegenerateJobTasksString
    {
        get
        {
            return this.timeToRegenerateJobTasksString;
        }
        set
        {
            this.timeToRegenerateJobTasksString = value;
        }
    }

    /// <summary>
    /// Copies every value straight from the model, so the snapshot matches the model as it is at
    /// the moment of the call.
    /// </summary>
    public void SetObjectForSerializer(StandModel sm)
    {
        // Fills the fields inherited from PlaceableStructureSerializable before the stand-specific
        // ones.
        base.SetObjectForSerializer(sm);
        this.hasCreatedJobTasks = sm.HasCreatedJobTasks;
        // The regeneration time is stored as a string produced by Utils.GetStringFromDateTime, so
        // it must be read back with the matching conversion.
        this.timeToRegenerateJobTasksString = Utils.GetStringFromDateTime(sm.TimeToRegenerateJobTasks);
        this.nbrOfStationedEmployees = sm.NbrOfStationedEmployees;
        // Only stands with a jetway are asked for jetway data. Without one, jetwayData keeps its
        // earlier value, which is null on a new instance.
        if (sm.hasJetway)
        {
            this.jetwayData = sm.jetway.GetJetwayData();
        }
        this.foundationType = sm.Foundation;
        this.gaIsParked = sm.gaIsParked;
        this.currentFlightReferenceID = sm.currentFlightReferenceID;
        this.boardingDeskReferenceIDs = sm.boardingDeskReferenceIDs;
        this.connectedArrivalOnlyAirsideShuttleBusStopReferenceID = sm.connectedArrivalOnlyAirsideShuttleBusStopReferenceID;
        this.connectedCargoBayReferenceID = sm.connectedCargoBayReferenceID;
        this.connectedServiceCarStopReferenceID = sm.connectedServiceCarStopReferenceID;
        this.currentFuelTruckReferenceID = sm.currentFuelTruckReferenceID;
        this.currentServiceTruckReferenceID = sm.currentServiceTruckReferenceID;
        this.currentServiceCarReferenceID = sm.currentServiceCarReferenceID;
        this.currentPushbackTruckReferenceID = sm.currentPushbackTruckReferenceID;
        this.currentPrimaryBeltLoaderTruckReferenceID = sm.currentPrimaryBeltLoaderTruckReferenceID;
        this.currentPrimaryStairTruckReferenceID = sm.currentPrimaryStairTruckReferenceID;
        this.currentSecondaryStairTruckReferenceID = sm.currentSecondaryStairTruckReferenceID;
        this.currentAirsideShuttleBusReferenceID = sm.currentPrimaryAirsideShuttleBusReferenceID;
        this.currentSecondaryAirsideShuttleBusReferenceID = sm.currentSecondaryAirsideShuttleBusReferenceID;
        this.currentCateringTruckReferenceID = sm.currentPrimaryCateringTruckReferenceID;
        this.currentSecondaryCateringTruckReferenceID = sm.currentSecondaryCateringTruckReferenceID;
        this.currentAircraftCabinCleaningTruckReferenceID = sm.currentAircraftCabinCleaningTruckReferenceID;
        this.currentAirportPoliceCarReferenceID = sm.currentAirportPoliceCarReferenceID;
        this.currentAmbulanceReferenceID = sm.currentAmbulanceReferenceID;
        this.currentFireTruckReferenceID = sm.currentFireTruckReferenceID;
        this.hasJetway = sm.hasJetway;
        this.acceptGA = sm.AcceptGA;
        this.acceptHelicopter = sm.acceptHelicopter;
        this.autoPlan = sm.autoPlan;
        this.acceptMediumOnLarge = sm.acceptMediumOnLarge;
        this.isRemote = sm.isRemote;
        this.acceptNightFlights = sm.acceptNightFlights;
        this.onlyAcceptInternational = sm.onlyAcceptInternational;
        this.aOA = sm.acceptOnlyAirline;
        // The pushback point is saved as a plain Vector3 taken from the model's PushbackPosition.
        this.pushbackPoint = sm.PushbackPosition;
        // Each vehicle spot is saved only if its transform exists. A missing spot leaves that
        // position and angle pair at the Vector3 default, zero on a new instance.
        if (sm.beltLoaderTruckPosition != null)
        {
           this.beltLoaderTruckPosition = sm.beltLoaderTruckPosition.position;
            this.beltLoaderTruckEulerAngles = sm.beltLoaderTruckPosition.eulerAngles;
        }
        if (sm.primaryStairTruckPosition != null)
        {
            this.stairTruckPosition = sm.primaryStairTruckPosition.position;
            this.stairTruckEulerAngles = sm.primaryStairTruckPosition.eulerAngles;
        }
        // Uses Unity's implicit bool test on the object, which is false both for null and for a
        // destroyed object, so a missing spot is skipped the same way as with the != null checks.
        if (sm.secondaryStairTruckPosition)
        {
            this.secondaryStairTruckPosition = sm.secondaryStairTruckPosition.position;
            this.secondaryStairTruckEulerAngles = sm.secondaryStairTruckPosition.eulerAngles;
        }
        if (sm.primaryCateringTruckPosition != null)
        {
            this.cateringTruckPosition = sm.primaryCateringTruckPosition.position;
            this.cateringTruckEulerAngles = sm.primaryCateringTruckPosition.eulerAngles;
        }
        if (sm.secondaryCateringTruckPosition)
        {
            this.secondaryCateringTruckPosition = sm.secondaryCateringTruckPosition.position;
            this.secondaryCateringTruckEulerAngles = sm.secondaryCateringTruckPosition.eulerAngles;
        }
        if (sm.aircraftCabinCleaningTruckPosition != null)
        {
            this.aircraftCabinCleaningTruckPosition = sm.aircraftCabinCleaningTruckPosition.position;
            this.aircraftCabinCleaningTruckEulerAngles = sm.aircraftCabinCleaningTruckPosition.eulerAngles;
        }
        // Appends one entry per parking space, so index i here matches sm.parkingSpaces[i]. For
        // example, three spaces with only the second one occupied give three entries, where
        // entries 0 and 2 hold whatever an empty space reports.
        for (int i = 0; i < sm.parkingSpaces.Count; i++)
        {
            // Entries are appended, not replaced. The list lines up with the model's parking
            // spaces only if it starts empty, as it does on a new instance.
            this.parkingSpaceOccupierReferenceIDs.Add(sm.parkingSpaces[i].OccupyingVehicleReferenceID);
        }
    }
}
