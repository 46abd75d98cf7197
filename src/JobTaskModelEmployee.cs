/*
 * Employee job task: sets its type to Employee and adds employee and task kinds.
 */
using System;
using UnityEngine;

[Serializable]
public class JobTaskModelEmployee : JobTaskModel
{
    public Enums.EmployeeType employeeType;

    public Enums.EmployeeJobTaskType employeeJobTaskType;

    /// <summary>
    /// Zone area number found at the transfer location when the task has one, otherwise at the
    /// start location.
    /// </summary>
    public int SecureAreaNumber
    {
        get
        {
            return AreaManager<ZoneArea>.GetAreaNumber(this.jobTaskLocationData.JobTaskHasTransferPoint == true ? this.jobTaskLocationData.jobTaskTransferLocation : this.jobTaskLocationData.jobTaskStartLocation);
        }
    }

    public JobTaskModelEmployee()
    {
        this.jobTaskType = Enums.JobTaskType.Employee;
    }
}
