/*
 * Holds job scheduling settings: shift lengths in hours, a patrol list, and the working-hour
 * windows for admin and executive staff. Each window is kept twice, as TimeSpan fields used at run
 * time and as string fields that get serialized. SetJobTaskDataForSerialization copies the
 * TimeSpans into the strings before saving, and SetJobTaskDataFromSerialization rebuilds the
 * TimeSpans from them after loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class JobTaskData
{
    // Job tasks that require more than 1 interval are defined in terms of number of working hours
    public int operateInformationDeskShiftLengthHours = 4;
    public int operateSecurityStationShiftLengthHours = 6;
    public int operateCargoBayShiftLengthHours = 6;
    public int operateConveyorBeltScannerShiftLengthHours = 4;
    public int operatePassportCheckpointShiftLengthHours = 4;
    public int patrolRoundFrequencySeparationHours = 6;

    public string adminStartTimeString = "";
    public string adminStopTimeString = "";
    public string executiveStartTimeString = "";
    public string executiveStopTimeString = "";

    public List<Patrol> patrols = new List<Patrol>();
    public string mostRecentStaffStrikeDateTimeString = "";

    /// <summary>
    /// Default windows span the whole day, midnight to 23:59:59, until SetWorkingHours or loading
    /// replaces them.
    /// </summary>
    public TimeSpan adminStartTime = new TimeSpan(0, 0, 0);
    public TimeSpan adminStopTime = new TimeSpan(23, 59, 59);
    public TimeSpan executiveStartTime = new TimeSpan(0, 0, 0);
    public TimeSpan executiveStopTime = new TimeSpan(23, 59, 59);

    /// <summary>
    /// Values are minutes from midnight, so 480 and 1020 give 08:00 to 17:00; any other employee
    /// type leaves all four fields unchanged.
    /// </summary>
    public void SetWorkingHours(Enums.EmployeeType employeeType, float startValue, float endValue)
    {
        if (employeeType == Enums.EmployeeType.Admin)
        {
            adminStartTime = TimeSpan.FromMinutes(startValue);
            adminStopTime = TimeSpan.FromMinutes(endValue);
        }
        else if (employeeType == Enums.EmployeeType.Executives)
        {
            executiveStartTime = TimeSpan.FromMinutes(startValue);
            executiveStopTime = TimeSpan.FromMinutes(endValue);
        }
    }

    public void SetJobTaskDataForSerialization()
    {
        adminStartTimeString = Utils.GetStringFromTimeSpan(adminStartTime);
        adminStopTimeString = Utils.GetStringFromTimeSpan(adminStopTime);
        executiveStartTimeString = Utils.GetStringFromTimeSpan(executiveStartTime);
        executiveStopTimeString = Utils.GetStringFromTimeSpan(executiveStopTime);
    }

    public void SetJobTaskDataFromSerialization()
    {
        // If any one of the four strings is null or empty, none is parsed and both windows reset
        // to the full day, ending at 23:59:00 rather than the field default of 23:59:59.
        bool emptyString =
            String.IsNullOrEmpty(adminStartTimeString)
            || String.IsNullOrEmpty(adminStopTimeString)
            || String.IsNullOrEmpty(executiveStartTimeString)
            || String.IsNullOrEmpty(executiveStopTimeString);

        if (emptyString)
        {
            adminStartTime = new TimeSpan(0, 0, 0);
            adminStopTime = new TimeSpan(23, 59, 00);
            executiveStartTime = new TimeSpan(0, 0, 0);
            executiveStopTime = new TimeSpan(23, 59, 00);
        }
        else
        {
            adminStartTime = Utils.GetTimeSpanFromString(adminStartTimeString);
            adminStopTime = Utils.GetTimeSpanFromString(adminStopTimeString);
            executiveStartTime = Utils.GetTimeSpanFromString(executiveStartTimeString);
            executiveStopTime = Utils.GetTimeSpanFromString(executiveStopTimeString);
        }
    }
}
