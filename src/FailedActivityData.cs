/*
 * Records one failed agent activity: which kind of agent failed, the activity enum for that kind,
 * the start and end positions, whether pathing caused it, and when it happened. Each constructor
 * stores its own activity enum and then calls Initialize. Initialize sets the shared fields and
 * stamps the current continuous game time as a string. That string is parsed back into a DateTime
 * lazily, the first time it is read.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FailedActivityData {
    public Enums.PassengerActivity passengerActivity;
    public Enums.EmployeeActivity employeeActivity;
    public Enums.ServiceVehicleActivity serviceVehicleActivity;
    public Enums.AircraftAction aircraftActivity;
    public Enums.AgentType AgentType { get; set; }
    public Vector3 OriginPosition { get; set; }
    public Vector3 TargetPosition { get; set; }
    public bool PathIssue { get; set; }
    /// <summary>
    /// Vector3's default is (0,0,0), so a failure exactly at the world origin counts as having no
    /// valid positions.
    /// </summary>
    public bool IsPositionsValid => OriginPosition != default && TargetPosition != default;
    public string occuranceDateTimeString;
    private DateTime occuranceDateTime = default(DateTime);
    /// <summary>
    /// Parses the stored string on first read and caches the result. If parsing yields
    /// default(DateTime), nothing is cached and the string is parsed again on every read.
    /// </summary>
    public DateTime ActivityOccuranceDateTime => occuranceDateTime == default ? occuranceDateTime = Utils.GetDateTimeFromString(occuranceDateTimeString)
                                                                              : occuranceDateTime;

    /// <summary>
    /// Only the activity field that matches AgentType is read; the other three keep whatever values
    /// they hold. Any other agent type gives an empty string.
    /// </summary>
    public string ActivityText => AgentType switch {
        Enums.AgentType.Passenger => LocalizationManager.GetGenericKeyFromEnum(passengerActivity),
        Enums.AgentType.Employee => LocalizationManager.GetGenericKeyFromEnum(employeeActivity),
        Enums.AgentType.ServiceVehicle => LocalizationManager.GetGenericKeyFromEnum(serviceVehicleActivity),
        Enums.AgentType.Aircraft => LocalizationManager.GetGenericKeyFromEnum(aircraftActivity),
        _ => ""
    };

    public FailedActivityData(Enums.PassengerActivity activity, Vector3 originPosition, Vector3 targetPosition, bool pathIssue) {
        passengerActivity = activity;
        Initialize(Enums.AgentType.Passenger, originPosition, targetPosition, pathIssue);
    }

    public FailedActivityData(Enums.EmployeeActivity activity, Vector3 originPosition, Vector3 targetPosition, bool pathIssue) {
        employeeActivity = activity;
        Initialize(Enums.AgentType.Employee, originPosition, targetPosition, pathIssue);
    }

    public FailedActivityData(Enums.ServiceVehicleActivity activity, Vector3 originPosition, Vector3 targetPosition, bool pathIssue) {
        serviceVehicleActivity = activity;
        Initialize(Enums.AgentType.ServiceVehicle, originPosition, targetPosition, pathIssue);
    }

    public FailedActivityData(Enums.AircraftAction activity, Vector3 originPosition, Vector3 targetPosition, bool pathIssue) {
        aircraftActivity = activity;
        Initialize(Enums.AgentType.Aircraft, originPosition, targetPosition, pathIssue);
    }

    /// <summary>
    /// The time is kept in a public string field, which the serializer writes, while the DateTime
    /// is rebuilt from it on demand.
    /// </summary>
    public void Initialize(Enums.AgentType agentType, Vector3 originPosition, Vector3 targetPosition, bool pathIssue) {
        AgentType = agentType;
        OriginPosition = originPosition;
        TargetPosition = targetPosition;
        PathIssue = pathIssue;
        occuranceDateTimeString = Utils.GetStringFromDateTime(Singleton<TimeController>.Instance.GetCurrentContinuousTime());
    }
}
