/*
 * Holds a scanning station's save data: the scanner data plus the stationed employee's reference
 * ID and the job-task state, with the regeneration time kept as a string.
 */
using UnityEngine;

[System.Serializable]
public class ConveyorBeltScanningStationSerializable : ConveyorBeltScannerControllerSerializable, IJobTaskItemSerializer
{
    public string stationedEmployeeReferenceID;
    public bool hasCreatedJobTasks;
    public string timeToRegenerateJobTasksString;
    public int nbrOfStationedEmployees;
    /// <summary>
    /// These properties expose the fields through IJobTaskItemSerializer, which
    /// SetJobTaskDataFromSerializer reads on load.
    /// </summary>
    public bool HasCreatedJobTasks { get => hasCreatedJobTasks; set => hasCreatedJobTasks = value; }
    public int NbrOfStationedEmployees { get => nbrOfStationedEmployees; set => nbrOfStationedEmployees = value; }
    public string TimeToRegenerateJobTasksString { get => timeToRegenerateJobTasksString; set => timeToRegenerateJobTasksString = value; }

    public void SetObjectForSerializer(ConveyorBeltScanningStationController cbss)
    {
        hasCreatedJobTasks = cbss.HasCreatedJobTasks;
        timeToRegenerateJobTasksString = Utils.GetStringFromDateTime(cbss.TimeToRegenerateJobTasks);
        nbrOfStationedEmployees = cbss.NbrOfStationedEmployees;
        // Null when no employee is stationed, and on load that null is what gets passed to the
        // employee lookup.
        stationedEmployeeReferenceID = cbss.stationedEmployee?.ReferenceID;

        // The cast selects the scanner overload, so the content type and base data are saved after
        // the station fields.
        SetObjectForSerializer(cbss as ConveyorBeltScannerController);
    }
}
