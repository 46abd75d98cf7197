/*
 * A statistics page that lists, for each employee type or each service vehicle type, the workforce
 * size, the claimed job tasks and the unclaimed ones, with a load label and a colour. Initialize
 * collects the row containers under StatisticsList before the base initialization. UpdatePanel
 * runs the base update, fills one row per type in order and hides rows beyond the number of types.
 * Both branches count against CurrentPage and pass their counts to SetTextAndColor, which picks
 * the label and colour.
 */
using UnityEngine;

public class WorkForceStatisticsPanel : PageStatisticsPanel
{
    /// <summary>
    /// Rows are taken in hierarchy order; row i shows type i.
    /// </summary>
    private WorkforceStatisticsContainerUI[] statisticsContainers;

    /// <summary>
    /// Selects the branch in UpdatePanel and is also passed to every job task count.
    /// </summary>
    public Enums.JobTaskType jobtaskType;

    public override void Initialize()
    {
        this.statisticsContainers = base.transform.Find("StatisticsList").GetComponentsInChildren<WorkforceStatisticsContainerUI>();
        base.Initialize();
    }

    public override void UpdatePanel()
    {
        base.UpdatePanel();

        // Any job task type other than Employee is treated as vehicle work.
        if (this.jobtaskType == Enums.JobTaskType.Employee)
        {
            // Only non-executive employee types get rows.
            Enums.EmployeeType[] nonExecutiveEmployeeTypes = Utils.nonExecutiveEmployeeTypes;

            for (int i = 0; i < this.statisticsContainers.Length; i++)
            {
                WorkforceStatisticsContainerUI container = this.statisticsContainers[i];

                // Extra rows are hidden: with 8 rows and 5 types, rows 5 to 7 are disabled.
                if (i > nonExecutiveEmployeeTypes.Length - 1)
                {
                    Utils.AttemptEnableDisableGameObject(container.gameObject, false);
                }
                else
                {
                    // For employees, the workforce figure is the number hired of this type on the
                    // current page.
                    int hiredEmployeeCount = Singleton<AirportController>.Instance.GetHiredEmployeesCount(nonExecutiveEmployeeTypes[i], CurrentPage);

                    // Claimed and unclaimed tasks come from the same query, with the true or false
                    // flag. VehicleType.Unspecified restricts matching to the employee type.
                    int nbrOfClaimed = Singleton<JobTaskController>.Instance.GetNbrOfJobTasksByAgentType(jobtaskType, nonExecutiveEmployeeTypes[i], Enums.VehicleType.Unspecified, true, CurrentPage);
                    int nbrOfUnclaimed = Singleton<JobTaskController>.Instance.GetNbrOfJobTasksByAgentType(jobtaskType, nonExecutiveEmployeeTypes[i], Enums.VehicleType.Unspecified, false, CurrentPage);

                    // These defaults remain only when SetTextAndColor matches none of its cases.
                    string jobLoad = LocalizationManager.GetLocalizedValue("JobTasksPanelUI.cs.key.20");
                    Color containerBackgroundColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGray;

                    this.SetTextAndColor(nbrOfUnclaimed, hiredEmployeeCount, nbrOfClaimed, ref jobLoad, ref containerBackgroundColor);

                    container.SetContainerValues(containerBackgroundColor, SingletonNonDestroy<DataPlaceholderUI>.Instance.GetStaffIcon(nonExecutiveEmployeeTypes[i]), LocalizationManager.GetGenericKeyFromEnum<Enums.EmployeeType>(nonExecutiveEmployeeTypes[i], true), hiredEmployeeCount, nbrOfClaimed, nbrOfUnclaimed, jobLoad);
                    Utils.AttemptEnableDisableGameObject(container.gameObject, true);
                }
            }
        }
        else
        {
            // The vehicle branch uses the service vehicle types from TrafficController, called
            // with false.
            Enums.VehicleType[] vehicleTypes = Singleton<TrafficController>.Instance.GetArrayOfServiceVehicleTypes(false);

            for (int i = 0; i < this.statisticsContainers.Length; i++)
            {
                WorkforceStatisticsContainerUI container = this.statisticsContainers[i];

                if(i > vehicleTypes.Length - 1)
                {
                    Utils.AttemptEnableDisableGameObject(container.gameObject, false);
                }
                else
                {
                    // For vehicles, the workforce figure is the number of vehicles of this type in
                    // the world.
                    int nbrOfVehiclesActive = Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(vehicleTypes[i], false, CurrentPage);

                    // EmployeeType.All lets tasks be matched by vehicle type alone.
                    int nbrOfClaimed = Singleton<JobTaskController>.Instance.GetNbrOfJobTasksByAgentType(jobtaskType, Enums.EmployeeType.All, vehicleTypes[i], true, CurrentPage);
                    int nbrOfUnclaimed = Singleton<JobTaskController>.Instance.GetNbrOfJobTasksByAgentType(jobtaskType, Enums.EmployeeType.All, vehicleTypes[i], false, CurrentPage);

                    string jobLoad = LocalizationManager.GetLocalizedValue("JobTasksPanelUI.cs.key.20");
                    Color containerBackgroundColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGray;

                    this.SetTextAndColor(nbrOfUnclaimed, nbrOfVehiclesActive, nbrOfClaimed, ref jobLoad, ref containerBackgroundColor);

                    container.SetContainerValues(containerBackgroundColor, SingletonNonDestroy<DataPlaceholderUI>.Instance.GetVehicleIcon(vehicleTypes[i]), LocalizationManager.GetGenericKeyFromEnum<Enums.VehicleType>(vehicleTypes[i], true), nbrOfVehiclesActive, nbrOfClaimed, nbrOfUnclaimed, jobLoad);
                    Utils.AttemptEnableDisableGameObject(container.gameObject, true);
                }

            }
        }

    }

    /// <summary>
    /// Cases are tested in order. Any unclaimed task gives key.19 in light red. Otherwise equal
    /// workforce and claimed counts give key.20, dark gray at 0/0 and orange otherwise (4 and 4
    /// gives orange). A larger workforce gives key.21 in light green (4 workers, 2 claimed). Fewer
    /// workers than claimed tasks, with none unclaimed, changes nothing, so the caller's defaults
    /// stay.
    /// </summary>
    private void SetTextAndColor(int nbrOfUnclaimedJobs, int nbrOfWorkforceAvailable, int nbrOfClaimedJobs, ref string jobLoad, ref Color containerBackgroundColor)
    {
        if (nbrOfUnclaimedJobs > 0)
        {
            jobLoad = LocalizationManager.GetLocalizedValue("JobTasksPanelUI.cs.key.19");
            containerBackgroundColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            return;
        }

        if (nbrOfWorkforceAvailable == nbrOfClaimedJobs)
        {
            jobLoad = LocalizationManager.GetLocalizedValue("JobTasksPanelUI.cs.key.20");
            containerBackgroundColor = nbrOfWorkforceAvailable == 0 ? SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGray : SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
            return;
        }

        if (nbrOfWorkforceAvailable > nbrOfClaimedJobs)
        {
            jobLoad = LocalizationManager.GetLocalizedValue("JobTasksPanelUI.cs.key.21");
            containerBackgroundColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
        }
    }

}
