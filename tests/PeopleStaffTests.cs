/*
 * Tests hiring, executive posts, working hours and training of employees through the candidate
 * controller. Each test starts from a reset engine loop and ends with the UI shown again.
 * Applicant starts a candidate pool, generates one candidate of a type and returns the first
 * unhired employee of that type.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Enums;

public class PeopleStaffTests : IDisposable
{
    public PeopleStaffTests()
    {
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        UIController.showUI = true;
        EngineLoop.Reset();
    }

    private static EmployeeController FirstApplicant(EmployeeType type)
    {
        // Returns null while no unhired employee of the type is on the airport's list.
        return Singleton<AirportController>.Instance.allEmployees.FirstOrDefault(e => e.EmployeeModel.employeeType == type && !e.EmployeeModel.isHired);
    }

    /// <summary>A started candidate pool and a fresh applicant of the given type in it.</summary>
    private static EmployeeController Applicant(EmployeeType type, out CandidateController candidates)
    {
        candidates = PeopleWorld.Add<CandidateController>();
        candidates.InitializeCandidateSystem();
        candidates.GenerateCandidate(type);
        return FirstApplicant(type);
    }

    [Fact]
    public void ApplicantIsHiredAsEmployeeWithSalary()
    {
        PeopleWorld.Staff();
        CandidateController candidates = PeopleWorld.Add<CandidateController>();

        candidates.InitializeCandidateSystem();
        // Applicants come from the started pool on their own; the test waits up to 1800 frames for
        // a janitor.
        Assert.True(EngineLoop.RunUntil(() => FirstApplicant(EmployeeType.Janitor) != null, 60 * 30));

        EmployeeController janitor = FirstApplicant(EmployeeType.Janitor);
        Assert.False(string.IsNullOrEmpty(janitor.EmployeeModel.FullName.Trim()));
        Assert.True(candidates.HireEmployee(janitor));
        Assert.True(janitor.EmployeeModel.isHired);
        Assert.True(janitor.EmployeeModel.isWorking);
        // A janitor's salary falls between 5 and 5 × 2 × 1.2 = 12.
        Assert.InRange(janitor.EmployeeModel.salary, 5f, 5f * 2f * 1.2f);
    }

    [Fact]
    public void ExecutivePostIsFilledOnceAndFreedByFiring()
    {
        PeopleWorld.Staff();
        EmployeeController cfo = Applicant(EmployeeType.CFO, out CandidateController candidates);

        Assert.True(candidates.HireEmployee(cfo));
        // Hiring a CFO blocks a second CFO but leaves the COO post open, and firing the CFO opens
        // the post again.
        Assert.False(candidates.CanHireEmployee(EmployeeType.CFO));
        Assert.True(candidates.CanHireEmployee(EmployeeType.COO));

        candidates.FireEmployee(cfo);
        Assert.True(cfo.EmployeeModel.isFired);
        Assert.True(candidates.CanHireEmployee(EmployeeType.CFO));
    }

    [Fact]
    public void AdminHiredAfterHoursStartsWorkingWhenOfficeOpens()
    {
        PeopleWorld.Staff(10);
        JobTaskController jobs = Singleton<JobTaskController>.Instance;
        // Admin hours run from 540 to 1020 minutes after midnight, that is 9:00 to 17:00.
        jobs.JobTaskData.SetWorkingHours(EmployeeType.Admin, 9 * 60, 17 * 60);
        Singleton<TimeController>.Instance.ForceSetWorldTime(1, 1, 1, 20, 0, 0);
        jobs.NotifyMinuteHasPassedInstant();
        EmployeeController admin = Applicant(EmployeeType.Admin, out CandidateController candidates);

        Assert.True(candidates.HireEmployee(admin));
        // Hired at 20:00, the admin does not start working. After the minute tick at 8:30, the
        // test expects them at work.
        Assert.False(admin.EmployeeModel.isWorking);

        Singleton<TimeController>.Instance.ForceSetWorldTime(1, 1, 1, 8, 30, 0);
        jobs.NotifyMinuteHasPassedInstant();
        Assert.True(admin.EmployeeModel.isWorking);
    }

    [Fact]
    public void TrainingChargesThePriceShownBeforeTraining()
    {
        PeopleWorld.Staff();
        EconomyController economy = PeopleWorld.Economy(100000f);
        EmployeeController agent = Applicant(EmployeeType.RampAgent, out CandidateController candidates);
        agent.EmployeeModel.salary = 100f;
        // The price is read before training. With a salary of 100 it is 5000, the exact amount
        // taken from the funds, and the salary then rises to 110.
        float shownPrice = agent.TrainingPrice;

        agent.TrainEmployee();

        Assert.Equal(5000f, shownPrice);
        Assert.Equal(100000f - shownPrice, economy.economyData.funds, 2);
        Assert.Equal(110f, agent.EmployeeModel.salary, 3);
    }
}
