/*
 * Base record for one job task, holding its type, timing, operator, location and status flags,
 * plus string copies of its time values; the employee and vehicle subclasses set jobTaskType in
 * their constructors.
 */
using System;
using UnityEngine;

[Serializable]
public class JobTaskModel : IComparable<JobTaskModel>
{   
    public string referenceID = "";
    public Enums.JobTaskType jobTaskType;
    public TimeSpan jobTaskTimeLength;
    public string jobTaskOperatorIdentifier = "";
    public string jobTaskOperatorReferenceID = "";
    public DateTime startTime;
    public DateTime completionTime;
    public Enums.JobTaskStatusType statusType;
    public Enums.JobTaskOccuranceType occuranceType;
    public JobTaskLocationData jobTaskLocationData;
    public bool isAvailable;
    public bool isAssigned;
    public bool isStarted;
    public bool isCompleted;
    public bool isPrioritized;
    public bool isFlightJobTask;
    public Enums.TravelDirection flightJobTaskDirection;
    public bool hasBeenFailed;
    public bool hasBeenDuplicated;
    public float percentage;
    public string jobTaskTimeLengthString = "";
    public string startTimeString = "";
    public string completionTimeString = "";
    public string businessObjectReferenceID = "";
    public bool shouldBeRemoved;

    /// <summary>
    /// A new task gets a fresh GUID reference ID and its own location data object, so
    /// jobTaskLocationData is non-null after construction.
    /// </summary>
    public JobTaskModel()
    {
        this.referenceID = Guid.NewGuid().ToString();
        this.jobTaskLocationData = new JobTaskLocationData();
    }

    /// <summary>
    /// Returns 0 when the reference IDs match and 1 for any other pair, whichever task is compared
    /// with which.
    /// </summary>
    public int CompareTo(JobTaskModel other)
    {
        return other.referenceID.Equals(this.referenceID) ? 0 : 1;
    }
}
