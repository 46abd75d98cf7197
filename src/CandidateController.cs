/*
 * Keeps a rolling supply of job applicants and handles hiring, firing and rejecting them.
 * InitializeCandidateSystem starts SendApplications, which waits, then repeatedly runs
 * ValidateApplications and pauses for a random interval. Each pass first counts pending applicants
 * per type from AirportController.allEmployees, then calls GenerateCandidate for each type still
 * under its cap, refreshing the applicants panel after each candidate it adds. Passenger service
 * agents, security officers, ramp agents and the CIO, HR, procurement and strategy directors are
 * offered only once the commercial license project is complete. Hiring updates the employee's
 * flags and registers it with AirportController, JobTaskController and ProgressionManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Enums;

public class CandidateController : Singleton<CandidateController>
{
    /// <summary>
    /// Every candidate made by GenerateCandidate is appended here; the list is created in
    /// InitializeCandidateSystem, so GenerateCandidate needs that call first or Add hits a null
    /// list.
    /// </summary>
    List<EmployeeController> candidateStream;
    /// <summary>
    /// Caps pending applicants per non-executive type, while executive types use a fixed cap of 2;
    /// a pass adds at most one per type, so going from 0 to 8 takes 8 passes.
    /// </summary>
    const int maxCandidates = 8; // Number of candidates to generate

    // Conditions to generate certain employee types
    bool generateAirportStaff;
    bool generateSecurity;
    bool generateJanitor;
    bool generateServiceTechnician;
    bool generateRampAgent;
    bool generateAdmin;

    /// <summary>
    /// Pending-applicant counts, rebuilt from zero by CalculateCNbrOfCandidates at the start of
    /// each pass and read only by that pass.
    /// </summary>
    int nbrOfAirportStaff;
    int nbrOfSecurityStaff;
    int nbrOfJanitors;
    int nbrOfServiceTechnicians;
    int nbrOfRampAgents;
    int nbrOfCOO;
    int nbrOfCIO;
    int nbrOfCFO;
    int nbrOfHR;
    int nbrOfStrategy;
    int nbrOfProcurement;

    int nbrOfAdmins;

    #region Initialization
    /// <summary>
    /// Each call starts another SendApplications loop alongside any already running, and replaces
    /// candidateStream with an empty list.
    /// </summary>
    public void InitializeCandidateSystem()
    {
        candidateStream = new List<EmployeeController>();
        generateAirportStaff = true;
        generateSecurity = true;
        generateJanitor = true;
        generateServiceTechnician = true;
        generateRampAgent = true;
        generateAdmin = true;
        StartCoroutine(SendApplications());
    }

    /// <summary>
    /// One generation pass; counts are taken once at the top and not updated as candidates are
    /// added, so each type gains at most one candidate per pass.
    /// </summary>
    IEnumerator ValidateApplications()
    {
        CalculateCNbrOfCandidates();

        bool shouldRefreshPanel = false;
        // This wait and the one after every check run even when nothing is generated, so a pass
        // always costs 13 Utils.halfSecondWait pauses with the license and 6 without.
        yield return Utils.halfSecondWait;

        // We check if player has unlocked the commercial license
        // Without this we don't accept airport staff, nor any executives
        if (Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(SpecificProjectType.CommercialLicense))
        {
            // We check if its allowed to generate such employee, and then we check if a new one needs to be generated
            if (generateAirportStaff && nbrOfAirportStaff < maxCandidates)
            {
                shouldRefreshPanel = true;
                GenerateCandidate(EmployeeType.PassengerServiceAgent);
            }
            // The panel is redrawn only when this step actually added a candidate, so idle steps
            // cause no UI work.
            Refresh(shouldRefreshPanel);
            yield return Utils.halfSecondWait;

            shouldRefreshPanel = false;

            if (generateSecurity && nbrOfSecurityStaff < maxCandidates)
            {
                shouldRefreshPanel = true;
                GenerateCandidate(EmployeeType.SecurityOfficer);
            }
            Refresh(shouldRefreshPanel);
            yield return Utils.halfSecondWait;

            shouldRefreshPanel = false;

            if (generateRampAgent && nbrOfRampAgents < maxCandidates)
            {
                shouldRefreshPanel = true;
                GenerateCandidate(EmployeeType.RampAgent);
            }
            Refresh(shouldRefreshPanel);
            yield return Utils.halfSecondWait;

            shouldRefreshPanel = false;

            // This check is required to generate new CIOs
            if (nbrOfCIO < 2)
            {
                shouldRefreshPanel = true;
                GenerateCandidate(EmployeeType.CIO);
            }
            Refresh(shouldRefreshPanel);
            yield return Utils.halfSecondWait;
            shouldRefreshPanel = false;

            // This check is required to generate new HR Directors
            if (nbrOfHR < 2)
            {
                shouldRefreshPanel = true;
                GenerateCandidate(EmployeeType.HRDirector);
            }
            Refresh(shouldRefreshPanel);
            yield return Utils.halfSecondWait;

            shouldRefreshPanel = false;

            // This check is required to generate new Procurement Directors
            if (nbrOfProcurement < 2)
            {
                shouldRefreshPanel = true;
                GenerateCandidate(EmployeeType.ProcurementDirector);
            }
            Refresh(shouldRefreshPanel);
            yield return Utils.halfSecondWait;

            shouldRefreshPanel = false;


            // This check is required to generate new Strategy Directors
            if (nbrOfStrategy < 2)
            {
                shouldRefreshPanel = true;
                GenerateCandidate(EmployeeType.StrategyDirector);
            }
            Refresh(shouldRefreshPanel);
            yield return Utils.halfSecondWait;
        }

        // From here on the checks sit outside the license branch, so janitors, service
        // technicians, admins, CFOs and COOs can appear before the commercial license.
        shouldRefreshPanel = false;

        // This check is required as ground maintenance systems unlock earlier
        if (generateJanitor && nbrOfJanitors < maxCandidates)
        {
            shouldRefreshPanel = true;
            GenerateCandidate(EmployeeType.Janitor);
        }
        Refresh(shouldRefreshPanel);
        yield return Utils.halfSecondWait;

        shouldRefreshPanel = false;

        if (generateServiceTechnician && nbrOfServiceTechnicians < maxCandidates)
        {
            shouldRefreshPanel = true;
            GenerateCandidate(EmployeeType.ServiceTechnician);
        }

        Refresh(shouldRefreshPanel);
        yield return Utils.halfSecondWait;

        shouldRefreshPanel = false;


        if (generateAdmin && nbrOfAdmins < maxCandidates)
        {
            shouldRefreshPanel = true;
            GenerateCandidate(EmployeeType.Admin);
        }
        Refresh(shouldRefreshPanel);
        yield return Utils.halfSecondWait;

        shouldRefreshPanel = false;

        if (nbrOfCFO < 2)
        {
            shouldRefreshPanel = true;
            GenerateCandidate(EmployeeType.CFO);
        }
        Refresh(shouldRefreshPanel);
        yield return Utils.halfSecondWait;

        shouldRefreshPanel = false;

        if (nbrOfCOO < 2)
        {
            shouldRefreshPanel = true;
            GenerateCandidate(EmployeeType.COO);
        }
        Refresh(shouldRefreshPanel);
        yield return Utils.halfSecondWait;
    }

    /// <summary>
    /// Skips the panel update when false; the null-conditional call tolerates a missing
    /// StaffPanelUI instance.
    /// </summary>
    void Refresh(bool value)
    {
        if (value)
            StaffPanelUI.Instance?.UpdateApplicantsPanel();
    }

    /// <summary>
    /// Reuses a pooled employee; the flags are set after Initialize so they hold whatever
    /// Initialize assigned, marking it as an unhired applicant not at the airport.
    /// </summary>
    public void GenerateCandidate(EmployeeType employeeType)
    {
        EmployeeController newCandidate = Singleton<ObjectPoolController>.Instance.GetEmployee();
        newCandidate.Initialize(employeeType);
        newCandidate.EmployeeModel.isAtAirport = false;
        newCandidate.EmployeeModel.isHired = false;
        // Registering with AirportController is what makes the candidate part of the airport's
        // people alongside this class's own list.
        Singleton<AirportController>.Instance.AddPersonToList(newCandidate);
        candidateStream.Add(newCandidate);
    }

    IEnumerator SendApplications()
    {
        // The first pass starts only after this initial wait.
        yield return Utils.fiveSecondWait;

        while (true)
        {
            // Yielding the started coroutine blocks until the pass finishes, so passes never
            // overlap; the random Utils.RandomRangeI(15, 30) delay is then added between them.
            yield return StartCoroutine(ValidateApplications());
            yield return new WaitForSeconds(Utils.RandomRangeI(15, 30));
        }
    }

    #endregion

    #region Candidate Employment



    /// <summary>
    /// Returns false and shows a localized message when CanHireEmployee refuses, for example when
    /// an executive post of this type is already filled; otherwise hires and returns true.
    /// </summary>
    public bool HireEmployee(EmployeeController employee)
    {
        // We check if executive crew is only 1 per type, as they also have special capacities 
        if (CanHireEmployee(employee.EmployeeModel.employeeType))
        {
            employee.EmployeeModel.isHired = true;
            employee.EmployeeModel.isWorking = true;
            // The hiring date comes from the game's world clock in TimeController rather than real
            // time.
            employee.EmployeeModel.hiringDate = TimeController.Instance.GetCurrentWorldTime();
            employee.EmployeeModel.currentActivity = Enums.EmployeeActivity.EnrouteToAirport;
            // Called for every hired type, not just executives; CanHireEmployee reads the same
            // AirportController executive slots back.
            Singleton<AirportController>.Instance.SetExecutiveByType(employee.EmployeeModel.employeeType, employee.ReferenceID);

            WhiteCollarEmployeeType candidateType = Singleton<JobTaskController>.Instance.GetWhiteCollarEmployeeType(employee.EmployeeModel.employeeType);

            if (candidateType != WhiteCollarEmployeeType.None)
            {
                Singleton<JobTaskController>.Instance.AddWhiteCollarWorkerToList(employee.EmployeeModel);
                // For white-collar types the isWorking set above is overwritten by whether that
                // type is currently within working hours.
                employee.EmployeeModel.isWorking = Singleton<JobTaskController>.Instance.IsEmployeeWorkingHours(candidateType);
            }

            switch (employee.EmployeeModel.employeeType)
            {
                case EmployeeType.Admin:
                    // Admins are also registered with ProgressionManager; every other type needs
                    // no extra step here.
                    Singleton<ProgressionManager>.Instance.AddAdmin(employee);
                    break;
                default:
                    break;
            }

            // We try to assign job tasks to employees if auto assign job task option is checked
            if (Singleton<AirportController>.Instance.AirportData.autoAssignEmployees)
            {
                // Runs only when the airport's autoAssignEmployees option is on; otherwise job
                // tasks are left for manual assignment.
                Singleton<JobTaskController>.Instance.TryAssignJobTaskAgentToPreferredTerminal(employee);
            }

            return true;
        }
        else
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValueVariables("CandidateController.cs.key.5",
                new string[] { Utils.ConvertEnumStringToReadableString(employee.EmployeeModel.employeeType.ToString()) }));
            return false;
        }
    }

    // We check if the employee type can be hired, executives only while their post is vacant
    public bool CanHireEmployee(EmployeeType employeeType)
    {
        // We check if we already have the executive hired

        switch (employeeType)
        {
            // Each executive type is hireable only while AirportController reports no executive of
            // that type, so at most one is held per post even though two applicants may be
            // pending.
            case EmployeeType.CFO:
                return Singleton<AirportController>.Instance.GetExecutiveByType(EmployeeType.CFO) == null;
            case EmployeeType.COO:
                return Singleton<AirportController>.Instance.GetExecutiveByType(EmployeeType.COO) == null;
            case EmployeeType.CIO:
                return Singleton<AirportController>.Instance.GetExecutiveByType(EmployeeType.CIO) == null;
            case EmployeeType.HRDirector:
                return Singleton<AirportController>.Instance.GetExecutiveByType(EmployeeType.HRDirector) == null;
            case EmployeeType.ProcurementDirector:
                return Singleton<AirportController>.Instance.GetExecutiveByType(EmployeeType.ProcurementDirector) == null;
            case EmployeeType.StrategyDirector:
                return Singleton<AirportController>.Instance.GetExecutiveByType(EmployeeType.StrategyDirector) == null;
            default:
                // Non-executive types have no limit on how many can be hired.
                return true;
        }
    }

    public void FireEmployee(EmployeeController employee)
    {
        employee.FireEmployee();
        // Reset is requested for every fired type, mirroring HireEmployee, which sets an executive
        // slot for every type.
        Singleton<AirportController>.Instance.ResetExecutiveByType(employee.EmployeeModel.employeeType);


        // Only white-collar types were added to JobTaskController's list on hire, so only they are
        // removed here.
        if (Singleton<JobTaskController>.Instance.GetWhiteCollarEmployeeType(employee.EmployeeModel.employeeType) != WhiteCollarEmployeeType.None)
        {
            Singleton<JobTaskController>.Instance.RemoveWhiteCollarWorkerFromList(employee.EmployeeModel);
        }

        // An employee who is not at the airport is removed from the world immediately instead of
        // leaving it by other means.
        if (!employee.EmployeeModel.isAtAirport)
        {
            employee.RemovePersonFromWorld(true);
        }
    }
    /// <summary>
    /// Only removes the applicant from AirportController's person list and refreshes the panel;
    /// candidateStream is left unchanged.
    /// </summary>
    public void RejectEmployee(EmployeeController employee)
    {
        Singleton<AirportController>.Instance.RemoveFromPersonList(employee);
        StaffPanelUI.Instance?.UpdateApplicantsPanel();
    }

    #endregion


    // Method to calculate the nbr of existing candidate, if under a certain number, then we will generate a new one
    // This prevent candidate spam, and allows for more controlled generation of specific employees
    void CalculateCNbrOfCandidates()
    {
        // Reset counters
        nbrOfAirportStaff = 0;
        nbrOfSecurityStaff = 0;
        nbrOfJanitors = 0;
        nbrOfServiceTechnicians = 0;
        nbrOfRampAgents = 0;
        nbrOfCFO = 0;
        nbrOfHR = 0;
        nbrOfCIO = 0;
        nbrOfCOO = 0;
        nbrOfProcurement = 0;
        nbrOfStrategy = 0;

        nbrOfAdmins = 0;

        // Walks every employee AirportController holds, hired or not, and filters down to pending
        // applicants below.
        for (int i = 0; i < Singleton<AirportController>.Instance.allEmployees.Count; i++)
        {
            EmployeeController employee = Singleton<AirportController>.Instance.allEmployees[i];
            if (!employee.EmployeeModel.isHired && !employee.EmployeeModel.isFired)
            { // Only applicants that are neither hired nor fired are counted
                switch (employee.EmployeeModel.employeeType)
                {
                    case EmployeeType.PassengerServiceAgent:
                        nbrOfAirportStaff++;
                        break;
                    case EmployeeType.SecurityOfficer:
                        nbrOfSecurityStaff++;
                        break;
                    case EmployeeType.Janitor:
                        nbrOfJanitors++;
                        break;
                    case EmployeeType.ServiceTechnician:
                        nbrOfServiceTechnicians++;
                        break;
                    case EmployeeType.RampAgent:
                        nbrOfRampAgents++;
                        break;
                    case EmployeeType.CFO:
                        nbrOfCFO++;
                        break;
                    case EmployeeType.CIO:
                        nbrOfCIO++;
                        break;
                    case EmployeeType.COO:
                        nbrOfCOO++;
                        break;
                    case EmployeeType.HRDirector:
                        nbrOfHR++;
                        break;
                    case EmployeeType.ProcurementDirector:
                        nbrOfProcurement++;
                        break;
                    case EmployeeType.StrategyDirector:
                        nbrOfStrategy++;
                        break;
                    case EmployeeType.Admin:
                        nbrOfAdmins++;
                        break;
                    // Types not listed here are not counted, and ValidateApplications never
                    // generates them.
                    default:
                        break;
                }
            }
        }
    }
}
