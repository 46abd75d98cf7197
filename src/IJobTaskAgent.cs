/*
 * Agent that takes job tasks: it identifies itself, reports pause, fatigue and blocking state,
 * names its current task and types, and accepts or refuses tasks.
 */
using UnityEngine;
using static Enums;

public interface IJobTaskAgent : IFloorPosition
{
    string ReferenceID { get; }
    GameObject gameObject { get; }
    string IdentifyingName { get; }
    bool IsPaused { get; }
    bool IsFatigued { get; }
    /// <summary>
    /// A query by task reference ID; it assigns nothing.
    /// </summary>
    bool CanAssignJobTask(string jobTaskReferenceID);
    bool JobTaskExecutionBlocked { get; }
    /// <summary>
    /// Returns a bool, so callers learn whether the assignment actually happened.
    /// </summary>
    bool AttemptAssignJobTask(JobTaskModel jobTask);
    string CurrentJobTaskReferenceID { get; }
    JobTaskType AgentJobTaskType { get; }
    EmployeeType EmployeeType { get; }
    VehicleType VehicleType { get; }
    string AssignedJobTaskObject { get; }
    /// <summary>
    /// Settable, unlike the other members, so callers can change the assigned terminal.
    /// </summary>
    int AssignedTerminalNbr { get; set; }
}
