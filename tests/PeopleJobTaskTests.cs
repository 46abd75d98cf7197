/*
 * Tests the job task controller's shift-bound tasks and the slider that sets a shift length. Each
 * test starts and ends with a reset of the engine loop, so time and objects do not carry over
 * between tests.
 */
using System;
using UnityEngine;
using Xunit;
using static Enums;

public class PeopleJobTaskTests : IDisposable
{
    public PeopleJobTaskTests()
    {
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    [Fact]
    public void DeskJobTaskIsCreatedForItsShiftAndCompletedByItsObject()
    {
        PeopleWorld.Staff(10);
        Singleton<StatisticsRepository>.Instance.InitializeStatisticsSystem();
        JobTaskController jobs = Singleton<JobTaskController>.Instance;

        // A one-off information desk task starting at 10:30 for the object "desk", which the
        // controller then finds by that object.
        JobTaskModelEmployee task = jobs.CreateGenericJobTask(new TimeSpan(10, 30, 0), JobTaskOccuranceType.Once, "business", EmployeeType.PassengerServiceAgent, EmployeeJobTaskType.InformationDesk, new string[] { "desk" }, false, Vector3.one, Vector3.zero, GenericZoneType.OpenZone);

        Assert.True(jobs.CheckIfJobTaskExists("desk", EmployeeJobTaskType.InformationDesk, true));
        // Its completion time is 10:30 on day 1 plus the configured shift length. For example, a
        // 6-hour shift gives 16:30.
        Assert.Equal(new DateTime(1, 1, 1, 10, 30, 0).AddHours(jobs.JobTaskData.operateInformationDeskShiftLengthHours), task.completionTime);
        Assert.True(task.isAvailable);

        // Completing by object marks the task completed and unavailable, so it no longer counts as
        // existing. It also adds 1 to the executed-tasks statistic started above.
        jobs.CompleteJobTaskByJobTaskObject("desk");

        Assert.True(task.isCompleted);
        Assert.False(task.isAvailable);
        Assert.False(jobs.CheckIfJobTaskExists("desk", EmployeeJobTaskType.InformationDesk, true));
        Assert.Equal(1f, Singleton<StatisticsRepository>.Instance.GetCurrentStatisticValue(StatisticType.ExecutedEmployeeJobTasks));
    }

    [Fact]
    public void FranchiseStaffingTaskStartsUnavailableAndLastsUntilClosing()
    {
        PeopleWorld.Staff(15);
        PeopleWorld.Add<BusinessController>();
        JobTaskController jobs = Singleton<JobTaskController>.Instance;

        // A franchise staffing task is created unavailable and lasts until 22:00: starting at
        // 15:00 gives 22 - 15 = 7 hours.
        JobTaskModelEmployee task = jobs.CreateGenericJobTask(new TimeSpan(15, 0, 0), JobTaskOccuranceType.Once, "franchise", EmployeeType.FranchiseStaff, EmployeeJobTaskType.FranchiseStaffing, new string[] { "desk" }, false, Vector3.one, Vector3.zero, GenericZoneType.OpenZone);

        Assert.False(task.isAvailable);
        Assert.Equal(TimeSpan.FromHours(22 - 15), task.jobTaskTimeLength);
    }

    [Fact]
    public void ShiftLengthSliderWithoutTextStoresTheHoursItIsSetTo()
    {
        PeopleWorld.Staff(10);
        JobTaskController jobs = Singleton<JobTaskController>.Instance;
        // An hours slider that shows no text, wired as the shifts panel wires it after it wakes.
        GameObject go = new GameObject("ShiftLengthSlider");
        // The object stays inactive while it is configured, so the slider's Awake runs only after
        // its fields are set.
        go.SetActive(false);
        UiWorld.Child<UnityEngine.UI.Slider>(go.transform, "Slider").maxValue = 12;
        ValueSliderContainerUI slider = go.AddComponent<ValueSliderContainerUI>();
        slider.sliderType = SliderType.TimeSlider;
        slider.sliderValueType = SliderValueType.Integer;
        slider.disregardText = true;
        go.SetActive(true);
        slider.OnValueChanged.AddListener((value) => { jobs.JobTaskData.operateInformationDeskShiftLengthHours = (int)value; });

        // Setting Value fires OnValueChanged, which stores the integer hours even though the
        // slider shows no text.
        slider.Value = 6;

        Assert.Equal(6, jobs.JobTaskData.operateInformationDeskShiftLengthHours);
    }
}
