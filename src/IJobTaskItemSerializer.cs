/*
 * Saved job-task state: regeneration time as a string, stationed employee count and creation flag.
 */
using UnityEngine;

public interface IJobTaskItemSerializer
{
    string TimeToRegenerateJobTasksString { get; set; }
    int NbrOfStationedEmployees { get; set; }
    bool HasCreatedJobTasks { get; set; }
}
