/*
 * Object that creates job tasks, is switched on or off by an agent, tracks stationed employees and
 * regeneration time, and can be ordered against other job-task objects.
 */
using static Enums;
using System;

public interface IJobTaskObject : IComparable<IJobTaskObject>
{
    void CreateJobTasks(bool forceCreation);
    bool ActivateDeactivateJobTaskObject(IJobTaskAgent jobTaskAgent, bool status);
    void InvokeJobtaskAudio();
    bool JobTaskObjectActive { get; }
    /// <summary>
    /// A DateTime here, while the serializer keeps the same value as a string.
    /// </summary>
    DateTime TimeToRegenerateJobTasks { get; set; }
    int NbrOfStationedEmployees { get; set; }
    int MaxNbrOfStationedEmployeesPossible { get; }
    bool HasCreatedJobTasks { get; set; }
    bool GenerateJobTasksContinuously { get; }
    string ReferenceID { get; }
    bool HasJobTaskAgentTypeAssigned(JobTaskType agentJobTaskType, EmployeeType employeeType, VehicleType vehicleType);
    /// <summary>
    /// Takes its saved state from a serializer, which carries the three matching values.
    /// </summary>
    void SetJobTaskDataFromSerializer(IJobTaskItemSerializer jtis);
}
