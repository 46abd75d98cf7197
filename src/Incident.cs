/*
 * Tracks one incident through its life: its text, timing, the object it concerns, and how far its
 * resolution has progressed. Progress is a fraction from 0 to 1 that IncreaseCompletion advances
 * by completionPart per step, so the step counts and the completed flag all derive from those two
 * numbers. Durations are kept both as TimeSpan and as strings; the setters write both, and the
 * getters rebuild the TimeSpan from the string while it is zero. The investigated object is stored
 * by reference ID and looked up through the airport controller on first access. IsDuplicate
 * decides whether another incident repeats this one.
 */
using System;
using UnityEngine;

[Serializable]
public class Incident : IInvestigationData, IFailedInvestigationData
{
    public Enums.IncidentType type;

    public string header;

    public string text;

    public WorldTime startTime;

    public string durationTimeSpanString;

    public string maxDurationTimeSpanString;

    public Enums.IncidentStateType stateType;

    public Enums.InteractableObjectType investigatableObjectType;

    public bool isResolved;

    public float completionPercentage;

    /// <summary>
    /// Empty until an object is assigned; with investigatableObjectType it is the key the lazy
    /// InvestigatableObject getter looks up.
    /// </summary>
    public string investigatableObjectReferenceID = "";

    public string businessObjectReferenceID = "";

    public float completionPart = 1;    // One for every work step that needs to be executed; Example: Resolving a traffic light collapse might require 5 different operations - each operation would be 20% of the total completion value

    public float modifierValue = 1;     // Example: The more workers you instruct -> the more quickly an incident gets resolved

    public Enums.IncidentResolveReason resolveReason;

    public bool canBeRefused;

    public bool isActive;

    /// <summary>
    /// Cache filled on demand; only the reference ID and type are public, so the object can be
    /// resolved again from them whenever this is null.
    /// </summary>
    private IInvestigatable investigatableObject;

    /// <summary>
    /// Caches for the string fields above; a zero value means not yet parsed.
    /// </summary>
    private TimeSpan duration;
    private TimeSpan maxDuration;

    /// <summary>
    /// Approximately catches sums of completionPart that end just short of exactly 1.
    /// </summary>
    public bool IsCompleted { get { return Mathf.Approximately(completionPercentage, 1f) || completionPercentage >= 1f; } }
    public string Header
    {
        get
        {
            return header;
        }
        set
        {
            header = value;
        }
    }


    public string Text
    {
        get
        {
            return text;
        }
        set
        {
            text = value;
        }
    }

    /// <summary>
    /// Inverts completionPart: 0.2 gives 5 steps and 1/90 gives 90. The clamp keeps the count from
    /// going below zero.
    /// </summary>
    public int TotalCompletionSteps
    {
        get
        {
            return Utils.ClampMin(Utils.RoundToIntLikeANormalPerson(1f / completionPart), 0);
        }
    }

    /// <summary>
    /// Scales the fraction back to steps: 0.4 of 5 steps rounds to 2.
    /// </summary>
    public int CompletedSteps
    {
        get
        {
            return Utils.ClampMin(Utils.RoundToIntLikeANormalPerson(completionPercentage * TotalCompletionSteps), 0);
        }
    }

    /// <summary>
    /// The setter clamps, so progress stays within 0 to 1 whatever is added.
    /// </summary>
    public float CompletionPercentage { get => completionPercentage; set => completionPercentage = Utils.Clamp(value, 0, 1); }
    /// <summary>
    /// True once at least one completionPart has been added.
    /// </summary>
    public bool ResolvementInProgress => CompletionPercentage >= completionPart;
    /// <summary>
    /// Only passive incidents with a nonzero duration finish by time; the constructor then sizes
    /// completionPart per minute.
    /// </summary>
    public bool ResolvesAfterDuration { get => stateType == Enums.IncidentStateType.Passive ? Duration != new TimeSpan() : false; }

    public bool IsResolved { get => isResolved; set => isResolved = value; }

    public FailedActivityData FailedActivityData { get; set; }

    /// <summary>
    /// Resolves the object lazily from type and reference ID. The setter copies the value's
    /// ReferenceID, so it needs a non-null value.
    /// </summary>
    public IInvestigatable InvestigatableObject
    {
        get
        {
            if (investigatableObject == null)
            {
                investigatableObject = Singleton<AirportController>.Instance.GetInvestigatableObject(investigatableObjectType, investigatableObjectReferenceID);
            }

            return investigatableObject;
        }

        set
        {
            investigatableObject = value;
            investigatableObjectReferenceID = investigatableObject.ReferenceID;
        }
    }

    public Enums.InvestigationType InvestigationType { get { return Enums.InvestigationType.Incident; } }

    public WorldTime StartTime { get => startTime; set => startTime = value; }
    /// <summary>
    /// A zero cache triggers parsing durationTimeSpanString, and the setter writes both forms so
    /// they stay equal. A duration that is really zero is parsed again on every read.
    /// </summary>
    public TimeSpan Duration
    {
        get
        {
            if (duration == new TimeSpan())
            {
                duration = Utils.GetTimeSpanFromString(durationTimeSpanString);
            }

            return duration;
        }
        set
        {
            duration = value;
            durationTimeSpanString = Utils.GetStringFromTimeSpan(duration);
        }
    }
    /// <summary>
    /// Same caching as Duration, against maxDurationTimeSpanString.
    /// </summary>
    public TimeSpan MaxDuration
    {
        get
        {
            if (maxDuration == new TimeSpan())
            {
                maxDuration = Utils.GetTimeSpanFromString(maxDurationTimeSpanString);
            }

            return maxDuration;
        }
        set
        {
            maxDuration = value;
            maxDurationTimeSpanString = Utils.GetStringFromTimeSpan(maxDuration);
        }
    }

    public WorldTime EndTime { get; set; }

    public Incident(Enums.IncidentType type, string header, string text, TimeSpan duration, Enums.IncidentStateType stateType, IInvestigatable investigatableObject = null, Enums.InteractableObjectType investigatableObjectType = Enums.InteractableObjectType.Unspecified, string businessObjectReferenceID = "", bool canBeRefused = true, TimeSpan maxDuration = new TimeSpan())
    {
        this.type = type;
        this.header = header;
        this.text = text;
        StartTime = null;
        Duration = duration;
        // A zero max duration means none was given and becomes five days.
        MaxDuration = maxDuration == new TimeSpan() ? new TimeSpan(5, 0, 0, 0, 0) : maxDuration;
        EndTime = null;
        this.stateType = stateType;
        // Skipped for null because the setter reads ReferenceID from the value.
        if (investigatableObject != null) InvestigatableObject = investigatableObject;
        this.investigatableObjectType = investigatableObjectType;
        this.businessObjectReferenceID = businessObjectReferenceID;
        this.completionPercentage = 0f;
        this.canBeRefused = canBeRefused;
        isActive = false;

        // Must come after stateType and Duration are assigned, because ResolvesAfterDuration reads
        // both. Example: a passive 90 minute incident gets completionPart 1/90, so each
        // IncreaseCompletion adds one minute's share.
        if (ResolvesAfterDuration) SetCompletionValues((int)Duration.TotalMinutes);
    }

    public void SetInvestigatableObject(IInvestigatable investigatableObject, Enums.InteractableObjectType investigatableObjectType)
    {
        InvestigatableObject = investigatableObject;
        this.investigatableObjectType = investigatableObjectType;
    }

    public void SetCompletionValues( int completionSteps )
    {
        // Example: 5 steps gives 0.2.
        completionPart = 1f / (float)completionSteps;
    }

    public void IncreaseCompletion()
    {
        // The += already stores the sum through the clamping setter, and the outer clamp repeats
        // that. From 0.9 with a part of 0.2 the result is 1, not 1.1.
        CompletionPercentage = Utils.Clamp(CompletionPercentage += completionPart, 0, 1);
    }

    /// <summary>
    /// Both incidents must share a type. Passive incidents of one type always count as duplicates.
    /// Active ones count only when they concern the same non-null object, compared by reference.
    /// Other state types never count. Only this incident's state type is checked.
    /// </summary>
    public bool IsDuplicate(Incident incident)
    {
        if(incident.type == type)
        {
            if(stateType == Enums.IncidentStateType.Passive)
            {
                return true;
            } 
            else if(stateType == Enums.IncidentStateType.Active) //Duplicate if on the same object!!
            {
                if(InvestigatableObject != null && InvestigatableObject == incident.InvestigatableObject)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            } 
            else
            {
                return false;
            }
        } 
        else
        {
            return false;
        }
    }
}
