/*
 * Binds the shift-settings screen to the shared job task data. Six value sliders write whole-hour
 * shift lengths and patrol spacing straight into that data. Two dual sliders edit the working-hour
 * windows of admin staff and executives, holding times as fractions of a day and converting them
 * to and from minutes on every write and read. InitializePanel must run once before LoadPanel,
 * because it finds the access display and attaches the listeners. LoadPanel then copies the stored
 * values back onto the controls each time the panel is shown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShiftsPanelUI : MonoBehaviour
{
    /// <summary>
    /// Looked up on every access, so each edit goes to whichever job task data the controller holds
    /// at that moment.
    /// </summary>
    JobTaskData JobTaskData => Singleton<JobTaskController>.Instance.JobTaskData;

    public ValueSliderContainerUI operateInformationDeskShiftLengthSlider;
    public ValueSliderContainerUI operateSecurityStationShiftLengthSlider;
    public ValueSliderContainerUI operatePassportCheckpointShiftLengthSlider;
    public ValueSliderContainerUI operateConveyorBeltScannerShiftLengthSlider;
    public ValueSliderContainerUI operateCargoBayShiftLengthSlider;
    public ValueSliderContainerUI patrolRoundFrequencySeparationHoursSlider;

    public DualSlider adminWorkingHoursSlider;
    public DualSlider executivesWorkingHoursSlider;
    public TextMeshProUGUI adminHoursText;
    public TextMeshProUGUI executivesHoursText;

    /// <summary>
    /// Overlay that LoadPanel shows only while no HR director has been hired.
    /// </summary>
    Transform accessDisplay;

    const float MINUTES_PER_DAY = 1440f;

    /// <summary>
    /// Minutes since midnight divided by 1440 gives a 0–1 slider position. For example, a 09:00
    /// start is 540 minutes, giving 0.375.
    /// </summary>
    float AdminStartTimeValue => ((float)JobTaskData.adminStartTime.TotalMinutes) / MINUTES_PER_DAY;
    float AdminEndTimeValue => ((float)JobTaskData.adminStopTime.TotalMinutes) / MINUTES_PER_DAY;
    float ExecutiveStartTimeValue => ((float)JobTaskData.executiveStartTime.TotalMinutes) / MINUTES_PER_DAY;
    float ExecutiveEndTimeValue => ((float)JobTaskData.executiveStopTime.TotalMinutes) / MINUTES_PER_DAY;

    public void InitializePanel()
    {
        // The object is switched on for the setup below and off again at the end, so the panel
        // stays hidden until it is displayed.
        Utils.AttemptEnableDisableGameObject(this.gameObject, true);

        accessDisplay = this.transform.Find("AccessDisplay");

        // The int cast truncates slider values to whole hours, so 7.8 is stored as 7.
        operateInformationDeskShiftLengthSlider.OnValueChanged.AddListener((value) => { JobTaskData.operateInformationDeskShiftLengthHours = (int)value; });
        operateSecurityStationShiftLengthSlider.OnValueChanged.AddListener((value) => { JobTaskData.operateSecurityStationShiftLengthHours = (int)value; });
        operatePassportCheckpointShiftLengthSlider.OnValueChanged.AddListener((value) => { JobTaskData.operatePassportCheckpointShiftLengthHours = (int)value; });
        operateConveyorBeltScannerShiftLengthSlider.OnValueChanged.AddListener((value) => { JobTaskData.operateConveyorBeltScannerShiftLengthHours = (int)value; });
        operateCargoBayShiftLengthSlider.OnValueChanged.AddListener((value) => { JobTaskData.operateCargoBayShiftLengthHours = (int)value; });
        patrolRoundFrequencySeparationHoursSlider.OnValueChanged.AddListener((value) => { JobTaskData.patrolRoundFrequencySeparationHours = (int)value; });

        // Each handle's callback reads the other end from the stored data when it fires. Dragging
        // the start keeps the stop already saved, and dragging the stop keeps the saved start.
        adminWorkingHoursSlider.SetSliders(AdminStartTimeValue, AdminEndTimeValue,
                (value) => { SetWorkingHours(Enums.EmployeeType.Admin, value, AdminEndTimeValue); },
                (value) => { SetWorkingHours(Enums.EmployeeType.Admin, AdminStartTimeValue, value); },
                48f, 2f);

        executivesWorkingHoursSlider.SetSliders(ExecutiveStartTimeValue, ExecutiveEndTimeValue,
                (value) => { SetWorkingHours(Enums.EmployeeType.Executives, value, ExecutiveEndTimeValue); },
                (value) => { SetWorkingHours(Enums.EmployeeType.Executives, ExecutiveStartTimeValue, value); },
                48f, 2f);

        adminWorkingHoursSlider.Nudge();
        executivesWorkingHoursSlider.Nudge();

        Utils.AttemptEnableDisableGameObject(this.gameObject, false);
    }

    public void LoadPanel()
    {
        JobTaskData jobTaskData = JobTaskData;

        operateInformationDeskShiftLengthSlider.Value = jobTaskData.operateInformationDeskShiftLengthHours;
        operateSecurityStationShiftLengthSlider.Value = jobTaskData.operateSecurityStationShiftLengthHours;
        operatePassportCheckpointShiftLengthSlider.Value = jobTaskData.operatePassportCheckpointShiftLengthHours;
        operateConveyorBeltScannerShiftLengthSlider.Value = jobTaskData.operateConveyorBeltScannerShiftLengthHours;
        operateCargoBayShiftLengthSlider.Value = jobTaskData.operateCargoBayShiftLengthHours;
        patrolRoundFrequencySeparationHoursSlider.Value = jobTaskData.patrolRoundFrequencySeparationHours;

        // The label is written directly here rather than through SetWorkingHours, so reloading
        // shows the stored window without writing it back to the job data.
        adminWorkingHoursSlider.SetSliderValues(AdminStartTimeValue, AdminEndTimeValue, false);
        SetWorkingHoursText(adminHoursText, AdminStartTimeValue, AdminEndTimeValue);
        executivesWorkingHoursSlider.SetSliderValues(ExecutiveStartTimeValue, ExecutiveEndTimeValue, false);
        SetWorkingHoursText(executivesHoursText, ExecutiveStartTimeValue, ExecutiveEndTimeValue);

        accessDisplay.gameObject.SetActive(!Singleton<AirportController>.Instance.HasHiredEmployeeType(Enums.EmployeeType.HRDirector));
    }

    /// <summary>
    /// Scales the fractions back to minutes before storing them (0.375 × 1440 = 540), then
    /// refreshes the matching label. Any type other than Admin updates the executives label.
    /// </summary>
    void SetWorkingHours(Enums.EmployeeType employeeType, float startValue, float stopValue)
    {
        JobTaskData.SetWorkingHours(employeeType, startValue * MINUTES_PER_DAY, stopValue * MINUTES_PER_DAY);
        SetWorkingHoursText(employeeType == Enums.EmployeeType.Admin ? adminHoursText : executivesHoursText, startValue, stopValue);
    }

    void SetWorkingHoursText(TextMeshProUGUI textElement, float start, float end)
    {
        // Each fraction is scaled to minutes and truncated, so 0.3754 gives 540. The result is
        // formatted with the game's AmPM setting.
        textElement.text = $"{Utils.GetTimeOfDayStringFromMinutes((int)(MINUTES_PER_DAY * start), GameSettingManager.AmPM)} - {Utils.GetTimeOfDayStringFromMinutes((int)(MINUTES_PER_DAY * end), GameSettingManager.AmPM)}";
    }
}
