/*
 * Holds a deicing pad's state in serializable fields for saving. SetObjectForSerializer fills the
 * shared structure fields through the base class, then the job-task fields required by
 * IJobTaskItemSerializer, then the current aircraft and the queue, the accept flags, and the
 * occupier of each parking space.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class DeicingStandModelSerializable : PlaceableStructureSerializable, IJobTaskItemSerializer
{
    public List<string> aircraftDeicingQueue;

    public bool acceptGA;
    public bool acceptCommercial;
    public bool acceptMediumOnLarge;

    public bool hasCreatedJobTasks;
    /// <summary>
    /// The regeneration time is kept as a string produced by Utils.GetStringFromDateTime.
    /// </summary>
    public string timeToRegenerateJobTasksString;
    public int nbrOfStationedEmployees;
    public bool HasCreatedJobTasks { get { return hasCreatedJobTasks; } set { hasCreatedJobTasks = value; } }
    public int NbrOfStationedEmployees { get { return nbrOfStationedEmployees; } set { nbrOfStationedEmployees = value; } }
    public string TimeToRegenerateJobTasksString { get { return timeToRegenerateJobTasksString; } set { timeToRegenerateJobTasksString = value; } }

    public void SetObjectForSerializer(DeicingPadController dsc)
    {
        base.SetObjectForSerializer(dsc);

        // IJobTaskItemSerializer
        hasCreatedJobTasks = dsc.HasCreatedJobTasks;
        timeToRegenerateJobTasksString = Utils.GetStringFromDateTime(dsc.TimeToRegenerateJobTasks);
        nbrOfStationedEmployees = dsc.NbrOfStationedEmployees;

        currentAircraftReferenceID = dsc.currentAircraftReferenceID;
        // The queue is assigned by reference, so this field and the controller share one list
        // object.
        aircraftDeicingQueue = dsc.aircraftDeicingQueue;

        acceptMediumOnLarge = dsc.acceptMediumOnLarge;
        acceptCommercial = dsc.acceptCommercial;
        acceptGA = dsc.acceptGA;

        // IDs are appended in parking-space order, so entry i belongs to parkingSpaces[i]; the
        // list starts empty from its initializer.
        for (int i = 0; i < dsc.parkingSpaces.Count; i++)
        {
            parkingSpaceOccupierReferenceIDs.Add(dsc.parkingSpaces[i].OccupyingVehicleReferenceID);
        }
    }
    public string currentAircraftReferenceID = "";
    public List<string> parkingSpaceOccupierReferenceIDs = new List<string>();
}
