/*
 * Describes where a job task happens: a start pose, an optional transfer point, referenced object
 * IDs and extra positions. When either transfer flag is set, the transfer location replaces the
 * start location both in JobTaskStartLocation and in the terminal number lookup.
 */
using System;
using UnityEngine;

[Serializable]
public class JobTaskLocationData
{
    public bool jobTaskObjectCanBeAssignedJobTaskAgents = false;
    public Vector3 jobTaskStartLocation = Vector3.zero;
    public Vector3 jobTaskStartRotation = Vector3.zero;
    public bool jobTaskHasTransferPoint = false;
    public bool jobTaskHasNonVehicleBasedTransferPoint = false;
    public Vector3 jobTaskTransferLocation = Vector3.zero;
    public string[] jobTaskObjectReferenceIDs = new string[0];
    /// <summary>
    /// Unlike the empty reference ID array, positions default to null, so HasMultiplePositions
    /// checks for null and needs at least two entries.
    /// </summary>
    public Vector3[] jobTaskPositions = null;
    public bool hasRelatedPhysicalJobTaskObject = true; // Default to true as most job tasks are related to a physical job task object
    public Enums.GenericZoneType jobGenericZoneType;

    public Vector3 JobTaskStartLocation
    {
        get
        {
            return this.JobTaskHasTransferPoint == true ? this.jobTaskTransferLocation : this.jobTaskStartLocation;
        }
    }

    public bool JobTaskHasTransferPoint
    {
        get
        {
            return this.jobTaskHasTransferPoint || this.jobTaskHasNonVehicleBasedTransferPoint;
        }
    }
    
    public bool HasMultiplePositions
    {
        get
        {
            return this.jobTaskPositions != null && this.jobTaskPositions.Length > 1;
        }
    }

    public int TerminalNumber
    {
        get
        {
            return AreaManager<TerminalArea>.GetAreaNumber(this.JobTaskHasTransferPoint == true ? this.jobTaskTransferLocation : this.jobTaskStartLocation);
        }
    }
}
