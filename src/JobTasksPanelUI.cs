/*
 * Shows unfinished job tasks as a scrolling list of containers, one per task, filtered by an
 * employee or vehicle mode, a task category dropdown and a status dropdown. InitializePanel must
 * run first: it finds every child transform, text and dropdown the other methods use, fills the
 * status dropdown and hooks both dropdowns to their sort methods. LoadPanel and the Display
 * methods pick the mode and rebuild the list. GenerateJobTaskContainers matches the list's
 * children against the job task controller's task array, then creates, refreshes or destroys
 * containers. The sort methods write the mode and the three filter fields, and the generator reads
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class JobTasksPanelUI : MonoBehaviour
{
    public bool isDisplayed = false;

    /// <summary>
    /// Set true by either LoadPanel overload on its first call, so later calls with the same mode
    /// only refresh the list instead of rebuilding it.
    /// </summary>
    bool initialLoadPerformed = false;

    /// <summary>
    /// The list's mode; only tasks whose jobTaskType equals this value get containers, so while it
    /// is still Unspecified the parameterless LoadPanel shows nothing.
    /// </summary>
    Enums.JobTaskType currentlySelectedJobTaskType = Enums.JobTaskType.Unspecified;

    /// <summary>
    /// Filters chosen through the dropdowns; Unspecified means the filter lets every task through,
    /// and only the category field that matches the current mode is read.
    /// </summary>
    Enums.EmployeeJobTaskType searchCategoryEmployee = Enums.EmployeeJobTaskType.Unspecified;
    Enums.VehicleJobTaskType searchCategoryVehicle = Enums.VehicleJobTaskType.Unspecified;
    Enums.JobTaskStatusType searchCategoryStatusType = Enums.JobTaskStatusType.Unspecified;

    public GameObject jobTaskContainerPrefab;

    /// <summary>
    /// Background colours that alternate on newly created containers.
    /// </summary>
    public Color jobTaskContainerLightColor;
    public Color jobTaskContainerDarkColor;

    public List<WorkforceStatisticsContainerUI> workforceStatisticsContainers;

    Transform jobTaskList;
    Transform interactionBar;
    Transform workforceStaticticsContainerDisplay;

    Text workforceHeaderTypeText;
    Text nbrWorkforceObjectText;

    Dropdown sortByJobTaskTypeDropdown;
    Text sortByJobTaskTypeDropdownLabel;

    Dropdown sortByJobTaskStatusDropdown;
    Text sortByJobTaskStatusDropdownLabel;

    /// <summary>
    /// Scratch reference reused while a newly instantiated container is set up.
    /// </summary>
    JobTaskContainerUI tempJobTaskContainerUI;
    /// <summary>
    /// Colour of the last container created; Color.clear means none yet, so the next one is light.
    /// It is only reset in InitializePanel, so alternation carries on from where the previous batch
    /// stopped.
    /// </summary>
    Color previousContainerColor;

    /// <summary>
    /// Must run once before any other method, because every later method uses the transforms, texts
    /// and dropdowns cached here. Transform.Find returns null for a missing child name, so a wrong
    /// hierarchy makes the chained lookups throw here.
    /// </summary>
    public void InitializePanel()
    {
        jobTaskList = transform.Find("JobTasksDisplay").Find("ScrollView").Find("JobTaskList").transform;
        interactionBar = ManagementPanelController.Instance.interactionBarTransforms.Find("OperationsInteractionBar");
        workforceHeaderTypeText = transform.Find("WorkforceStatisticsDisplay").Find("HeaderDisplay").Find("WorkforceTypeHeader").GetComponent<Text>();
        nbrWorkforceObjectText = transform.Find("WorkforceStatisticsDisplay").Find("HeaderDisplay").Find("NbrWorkforceObjectText").GetComponent<Text>();
        sortByJobTaskTypeDropdown = interactionBar.Find("SortByJobTaskTypeDropdown").GetComponent<Dropdown>();
        sortByJobTaskTypeDropdownLabel = sortByJobTaskTypeDropdown.transform.Find("Label").GetComponent<Text>();
        sortByJobTaskStatusDropdown = interactionBar.Find("SortByJobTaskStatusDropdown").GetComponent<Dropdown>();
        sortByJobTaskStatusDropdownLabel = sortByJobTaskStatusDropdown.transform.Find("Label").GetComponent<Text>();

        // One statistics container is collected per child of the statistics list, in child order.
        workforceStatisticsContainers = new List<WorkforceStatisticsContainerUI>();
        workforceStaticticsContainerDisplay = transform.Find("WorkforceStatisticsDisplay");
        Transform workforceStatisticsList = workforceStaticticsContainerDisplay.Find("StatisticsList").transform;
        for (int i = 0; i < workforceStatisticsList.childCount; i++)
        {
            workforceStatisticsContainers.Add(workforceStatisticsList.GetChild(i).GetComponent<WorkforceStatisticsContainerUI>());
        }

        // Changing either dropdown reapplies its filter and then regenerates the list.
        sortByJobTaskTypeDropdown.onValueChanged.AddListener(delegate { SortJobTaskByType(); });
        sortByJobTaskStatusDropdown.onValueChanged.AddListener(delegate { SortJobTaskByStatus(); });

        previousContainerColor = Color.clear;

        // Removes any children already under the list before the first load.
        DestroyJobTaskContainers();

        // Options are built in Enum.GetValues order, so option index i stands for the i-th status
        // value; SortJobTaskByStatus relies on this when it maps the dropdown value back to a
        // status.
        sortByJobTaskStatusDropdown.ClearOptions();
        List<string> jobTaskStatusOptions = new List<string>();
        List<Enums.JobTaskStatusType> jobTaskStatusOptionTypes = Enum.GetValues(typeof(Enums.JobTaskStatusType)).Cast<Enums.JobTaskStatusType>().ToList();
        for (int i = 0; i < jobTaskStatusOptionTypes.Count; i++)
        {
            jobTaskStatusOptions.Add(Utils.ConvertEnumStringToReadableString(jobTaskStatusOptionTypes[i].ToString()));
        }
        sortByJobTaskStatusDropdown.AddOptions(jobTaskStatusOptions);

        // The readable names stay in jobTaskStatusOptions and only each option's shown text is
        // replaced by the localized result, so indices stay aligned.
        for (int i = 0; i < sortByJobTaskStatusDropdown.options.Count; i++)
        {
            sortByJobTaskStatusDropdown.options[i].text = LocalizationManager.GetGenericKeyFromReadableEnumString(jobTaskStatusOptions[i], true);
        }
    }

    /// <summary>
    /// Rebuilds from scratch when the mode changes or nothing has been loaded yet, and otherwise
    /// only refreshes. For example, passing Vehicle while Employee is shown clears every container
    /// and refills the type dropdown, while passing Employee again only adds, updates or removes
    /// containers. Any other mode shows nothing but still marks the initial load as done.
    /// </summary>
    public void LoadPanel(Enums.JobTaskType selectedJobTaskType)
    {
        if (currentlySelectedJobTaskType != selectedJobTaskType || !initialLoadPerformed)
        {
            if (selectedJobTaskType == Enums.JobTaskType.Employee)
            {
                DisplayEmployeeJobTasks();
            }
            else if (selectedJobTaskType == Enums.JobTaskType.Vehicle)
            {
                DisplayVehicleJobTasks();
            }

            initialLoadPerformed = true;
        }
        else
        {
            GenerateJobTaskContainers();
        }
    }

    /// <summary>
    /// Like the other overload but keeps the stored mode; a first call while the mode is still
    /// Unspecified runs no branch and leaves the list empty, yet later calls take the refresh path.
    /// </summary>
    public void LoadPanel()
    {
        if (!initialLoadPerformed)
        {
            if (currentlySelectedJobTaskType == Enums.JobTaskType.Employee)
            {
                DisplayEmployeeJobTasks();
            }
            else if (currentlySelectedJobTaskType == Enums.JobTaskType.Vehicle)
            {
                DisplayVehicleJobTasks();
            }

            initialLoadPerformed = true;
        }
        else
        {
            GenerateJobTaskContainers();
        }
    }

    /// <summary>
    /// Switches to employee mode, clears every container and builds the new set. It then refills
    /// the type dropdown so that option index i matches the i-th EmployeeJobTaskType value, which
    /// SortJobTaskByType expects. The category filters are not reset here, so the generator still
    /// applies whichever category was last chosen.
    /// </summary>
    public void DisplayEmployeeJobTasks()
    {
        currentlySelectedJobTaskType = Enums.JobTaskType.Employee;

        DestroyJobTaskContainers();
        GenerateJobTaskContainers();
        GenerateWorkforceStatisticsContainers(Enums.JobTaskType.Employee);


        // Header texts come from fixed localization keys.
        workforceHeaderTypeText.text = LocalizationManager.GetLocalizedValue("JobTasksPanelUI.cs.key.14");
        nbrWorkforceObjectText.text = LocalizationManager.GetLocalizedValue("JobTasksPanelUI.cs.key.15");

        sortByJobTaskTypeDropdown.ClearOptions();
        List<string> jobTaskTypeOptions = new List<string>();
        List<Enums.EmployeeJobTaskType> jobTaskTypeOptionTypes = Enum.GetValues(typeof(Enums.EmployeeJobTaskType)).Cast<Enums.EmployeeJobTaskType>().ToList();
        for (int i = 0; i < jobTaskTypeOptionTypes.Count; i++)
        {
            jobTaskTypeOptions.Add(Utils.ConvertEnumStringToReadableString(jobTaskTypeOptionTypes[i].ToString()));
        }
        sortByJobTaskTypeDropdown.AddOptions(jobTaskTypeOptions);

        // Each option's text is swapped for its localized form, while the readable names list
        // keeps the lookup strings.
        for (int i = 0; i < sortByJobTaskTypeDropdown.options.Count; i++)
        {
            sortByJobTaskTypeDropdown.options[i].text = LocalizationManager.GetGenericKeyFromReadableEnumString(jobTaskTypeOptions[i], true);
        }
    }

    /// <summary>
    /// Vehicle version of DisplayEmployeeJobTasks; the type dropdown is rebuilt from
    /// VehicleJobTaskType values in enum order, so SortJobTaskByType's index mapping holds for this
    /// mode too.
    /// </summary>
    public void DisplayVehicleJobTasks()
    {
        currentlySelectedJobTaskType = Enums.JobTaskType.Vehicle;

        DestroyJobTaskContainers();
        GenerateJobTaskContainers();
        GenerateWorkforceStatisticsContainers(Enums.JobTaskType.Vehicle);

        workforceHeaderTypeText.text = LocalizationManager.GetLocalizedValue("JobTasksPanelUI.cs.key.16");
        nbrWorkforceObjectText.text = LocalizationManager.GetLocalizedValue("JobTasksPanelUI.cs.key.17");

        sortByJobTaskTypeDropdown.ClearOptions();
        List<string> jobTaskTypeOptions = new List<string>();
        List<Enums.VehicleJobTaskType> jobTaskTypeOptionTypes = Enum.GetValues(typeof(Enums.VehicleJobTaskType)).Cast<Enums.VehicleJobTaskType>().ToList();
        for (int i = 0; i < jobTaskTypeOptionTypes.Count; i++)
        {
            jobTaskTypeOptions.Add(Utils.ConvertEnumStringToReadableString(jobTaskTypeOptionTypes[i].ToString()));
        }
        sortByJobTaskTypeDropdown.AddOptions(jobTaskTypeOptions);

        for (int i = 0; i < sortByJobTaskTypeDropdown.options.Count - 1; i++)
        {
            sortByJobTaskTypeDropdown.options[i].text = LocalizationManager.GetGenericKeyFromReadableEnumString(jobTaskTypeOptions[i], true);
        }
    }

    /// <summary>
    /// Full refresh: reconciles the containers, then reapplies both dropdown filters, and each of
    /// those regenerates the list again, so the generator runs three times per call.
    /// </summary>
    public void UpdatePanel()
    {
        GenerateJobTaskContainers();
        GenerateWorkforceStatisticsContainers(currentlySelectedJobTaskType);
        SortJobTaskByType();
        SortJobTaskByStatus();
    }

    /// <summary>
    /// Matches the list's children against the controller's task array. Containers whose task no
    /// longer exists are removed first. Then each non-null, unfinished task is checked against the
    /// status filter, the mode and the category filter. A task that fails a check loses its
    /// container if it has one; a task that passes gets a new container or has its existing one
    /// refreshed. Null and completed entries are skipped without touching any container.
    /// </summary>
    public void GenerateJobTaskContainers()
    {
        DestroyJobTaskContainersByMissingJobTask();

        // Task store owned by the controller; this method only reads it.
        DynamicArray<JobTaskModel> allJobTasks = JobTaskController.Instance.allJobTasksArray;

        // Length is the bound, so array slots past it are never read.
        for (int i = 0; i < allJobTasks.Length; i++)
        {
            if (allJobTasks.array[i] != null && !allJobTasks.array[i].isCompleted)
            {
                GameObject jobTaskContainerObject;
                // The status filter is checked first: once a status is chosen, a task with any
                // other status loses its container whatever its type.
                if (searchCategoryStatusType != Enums.JobTaskStatusType.Unspecified && allJobTasks.array[i].statusType != searchCategoryStatusType)
                {
                    jobTaskContainerObject = GetJobTaskContainerByJobTaskModel(allJobTasks.array[i]);
                    if (jobTaskContainerObject != null)
                    {
                        Destroy(jobTaskContainerObject);
                    }
                }
                else if (allJobTasks.array[i].jobTaskType != currentlySelectedJobTaskType)
                {
                    jobTaskContainerObject = GetJobTaskContainerByJobTaskModel(allJobTasks.array[i]);
                    if (jobTaskContainerObject != null)
                    {
                        Destroy(jobTaskContainerObject);
                    }
                }
                else
                {
                    // Floor cleaning and object cleaning employee tasks never get a container
                    // here, and any existing container for them is left alone.
                    if (allJobTasks.array[i] is JobTaskModelEmployee)
                    {
                        if ((allJobTasks.array[i] as JobTaskModelEmployee).employeeJobTaskType == Enums.EmployeeJobTaskType.FloorCleaning ||
                            (allJobTasks.array[i] as JobTaskModelEmployee).employeeJobTaskType == Enums.EmployeeJobTaskType.ObjectCleaning)
                        {
                            continue;
                        }
                        else if (searchCategoryEmployee == Enums.EmployeeJobTaskType.Unspecified || searchCategoryEmployee == (allJobTasks.array[i] as JobTaskModelEmployee).employeeJobTaskType)
                        {
                            // Everything is OK
                        }
                        else
                        {
                            jobTaskContainerObject = GetJobTaskContainerByJobTaskModel(allJobTasks.array[i]);
                            if (jobTaskContainerObject != null)
                            {
                                Destroy(jobTaskContainerObject);
                            }
                            continue;
                        }
                    }
                    else if (allJobTasks.array[i] is JobTaskModelVehicle)
                    {
                        // A vehicle task is dropped when a vehicle category is chosen and differs
                        // from its own.
                        if (searchCategoryVehicle != Enums.VehicleJobTaskType.Unspecified && searchCategoryVehicle != (allJobTasks.array[i] as JobTaskModelVehicle).vehicleJobTaskType)
                        {
                            jobTaskContainerObject = GetJobTaskContainerByJobTaskModel(allJobTasks.array[i]);
                            if (jobTaskContainerObject != null)
                            {
                                Destroy(jobTaskContainerObject);
                            }
                            continue;
                        }
                    }

                    // Looked up by referenceID, so a task that is already shown is updated in
                    // place instead of being added twice.
                    jobTaskContainerObject = GetJobTaskContainerByJobTaskModel(allJobTasks.array[i]);

                    if (jobTaskContainerObject == null)
                    {
                        jobTaskContainerObject = Instantiate(jobTaskContainerPrefab, jobTaskList);
                        tempJobTaskContainerUI = jobTaskContainerObject.GetComponent<JobTaskContainerUI>();
                        tempJobTaskContainerUI.InitializeContainer();
                        tempJobTaskContainerUI.rectTransform.localScale = Vector3.one;
                        tempJobTaskContainerUI.SetContainerValues(allJobTasks.array[i]);
                        // The first container ever created is light and each new one then takes
                        // the other colour; for example, three new containers come out light,
                        // dark, light. Refreshed containers keep their colour.
                        if (previousContainerColor == Color.clear)
                        {
                            tempJobTaskContainerUI.containerBackground.color = jobTaskContainerLightColor;
                            previousContainerColor = jobTaskContainerLightColor;
                        }
                        else if (previousContainerColor == jobTaskContainerLightColor)
                        {
                            tempJobTaskContainerUI.containerBackground.color = jobTaskContainerDarkColor;
                            previousContainerColor = jobTaskContainerDarkColor;
                        }
                        else
                        {
                            tempJobTaskContainerUI.containerBackground.color = jobTaskContainerLightColor;
                            previousContainerColor = jobTaskContainerLightColor;
                        }

                        tempJobTaskContainerUI.UpdateSetContainerBackgroundColor();
                    }
                    else
                    {
                        jobTaskContainerObject.GetComponent<JobTaskContainerUI>().UpdateContainerValues();
                    }
                }
            }
        }

        return;
    }

    public void GenerateWorkforceStatisticsContainers(Enums.JobTaskType jobTaskType)
    {
    }

    /// <summary>
    /// Searches the list's children in order for a container whose task has the same referenceID,
    /// compared with Equals, and returns the first match or null. Every child is expected to carry
    /// a JobTaskContainerUI with a task set.
    /// </summary>
    GameObject GetJobTaskContainerByJobTaskModel(JobTaskModel inputJobTask)
    {
        for (int i = 0; i < jobTaskList.childCount; i++)
        {
            if (jobTaskList.GetChild(i).GetComponent<JobTaskContainerUI>().currentJobTask.referenceID.Equals(inputJobTask.referenceID))
            {
                return jobTaskList.GetChild(i).gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Applies the category dropdown. It updates the label and stores the chosen category for the
    /// current mode. It then shows or hides existing containers to match and regenerates the list,
    /// so containers are also created or destroyed by the same rule.
    /// </summary>
    public void SortJobTaskByType()
    {
        // The clamp keeps the label lookup inside the option list.
        int clampedValue = Utils.Clamp(sortByJobTaskTypeDropdown.value, 0, sortByJobTaskTypeDropdown.options.Count - 1);
        string sortTypeString = sortByJobTaskTypeDropdown.options[clampedValue].text.ToLower();
        // Names longer than 25 characters are cut; for example, a 30-character name shows its
        // first 25 characters in upper case followed by an ellipsis.
        if (sortTypeString.Length > 25)
        {
            sortByJobTaskTypeDropdownLabel.text = LocalizationManager.GetLocalizedValue("JobTasksPanelUI.cs.key.26") + Utils.SafeSubstring(sortTypeString.ToUpper(), 0, 25) + "...";
        }
        else
        {
            sortByJobTaskTypeDropdownLabel.text = LocalizationManager.GetLocalizedValue("JobTasksPanelUI.cs.key.26") + sortTypeString.ToUpper();
        }
        // Both categories are reset so that the one not used by the current mode stays Unspecified
        // and filters nothing.
        searchCategoryEmployee = Enums.EmployeeJobTaskType.Unspecified;
        searchCategoryVehicle = Enums.VehicleJobTaskType.Unspecified;

        if (currentlySelectedJobTaskType == Enums.JobTaskType.Employee)
        {
            // The dropdown index is mapped back to an enum value by its position in
            // Enum.GetValues, the same order used to build the options.
            searchCategoryEmployee = (Enums.EmployeeJobTaskType)Enum.GetValues(typeof(Enums.EmployeeJobTaskType)).GetValue(sortByJobTaskTypeDropdown.value);
            if (searchCategoryEmployee == Enums.EmployeeJobTaskType.Unspecified)
            {
                for (int i = 0; i < jobTaskList.childCount; i++)
                {
                    jobTaskList.GetChild(i)?.gameObject.SetActive(true);
                }
            }
            else
            {
                for (int i = 0; i < jobTaskList.childCount; i++)
                {
                    // Containers of other categories are hidden at once here, and the regeneration
                    // below then destroys them because it applies the same filter.
                    if ((jobTaskList.GetChild(i).GetComponent<JobTaskContainerUI>().currentJobTask as JobTaskModelEmployee).employeeJobTaskType == searchCategoryEmployee)
                    {
                        jobTaskList.GetChild(i)?.gameObject.SetActive(true);
                    }
                    else
                    {
                        jobTaskList.GetChild(i)?.gameObject.SetActive(false);
                    }
                }
            }
        }
        else if (currentlySelectedJobTaskType == Enums.JobTaskType.Vehicle)
        {
            searchCategoryVehicle = (Enums.VehicleJobTaskType)Enum.GetValues(typeof(Enums.VehicleJobTaskType)).GetValue(sortByJobTaskTypeDropdown.value);
            if (searchCategoryVehicle == Enums.VehicleJobTaskType.Unspecified)
            {
                for (int i = 0; i < jobTaskList.childCount; i++)
                {
                    jobTaskList.GetChild(i)?.gameObject.SetActive(true);
                }
            }
            else
            {
                for (int i = 0; i < jobTaskList.childCount; i++)
                {
                    if ((jobTaskList.GetChild(i).GetComponent<JobTaskContainerUI>().currentJobTask as JobTaskModelVehicle).vehicleJobTaskType == searchCategoryVehicle)
                    {
                        jobTaskList.GetChild(i)?.gameObject.SetActive(true);
                    }
                    else
                    {
                        jobTaskList.GetChild(i)?.gameObject.SetActive(false);
                    }
                }
            }
        }

        // Regeneration creates containers for tasks that now pass the filter and removes the rest.
        GenerateJobTaskContainers();

        return;
    }

    /// <summary>
    /// Status version of SortJobTaskByType: it updates the status label, stores
    /// searchCategoryStatusType, shows or hides containers and regenerates the list.
    /// </summary>
    public void SortJobTaskByStatus()
    {
        string sortTypeString = sortByJobTaskStatusDropdown.options[sortByJobTaskStatusDropdown.value].text;
        if (sortTypeString.Length > 25)
        {
            sortByJobTaskStatusDropdownLabel.text = LocalizationManager.GetLocalizedValue("operation-panel.key.status") + Utils.SafeSubstring(sortTypeString.ToUpper(), 0, 25) + "...";
        }
        else
        {
            sortByJobTaskStatusDropdownLabel.text = LocalizationManager.GetLocalizedValue("operation-panel.key.status") + sortTypeString.ToUpper();
        }

        // The index-to-status mapping relies on InitializePanel having built the options in
        // Enum.GetValues order.
        searchCategoryStatusType = (Enums.JobTaskStatusType)Enum.GetValues(typeof(Enums.JobTaskStatusType)).GetValue(sortByJobTaskStatusDropdown.value);

        if (searchCategoryStatusType == Enums.JobTaskStatusType.Unspecified)
        {
            // Showing every container here also brings back those hidden by the category filter,
            // and the regeneration below then destroys any that fail it.
            for (int i = 0; i < jobTaskList.childCount; i++)
            {
                jobTaskList.GetChild(i).gameObject.SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < jobTaskList.childCount; i++)
            {
                if (jobTaskList.GetChild(i).GetComponent<JobTaskContainerUI>().currentJobTask.statusType == searchCategoryStatusType)
                {
                    jobTaskList.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    jobTaskList.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        GenerateJobTaskContainers();

        return;
    }

    /// <summary>
    /// Removes containers whose task the controller no longer reports as existing. Destroy only
    /// takes effect at the end of the frame, so the children stay in place during the loop and the
    /// index-based walk visits each one once.
    /// </summary>
    void DestroyJobTaskContainersByMissingJobTask()
    {
        for (int i = 0; i < jobTaskList.childCount; i++)
        {
            if (!JobTaskController.Instance.CheckIfJobTaskExists(jobTaskList.GetChild(i).GetComponent<JobTaskContainerUI>().currentJobTask))
            {
                Destroy(jobTaskList.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Destroys every child of the list, from the last index down; since destruction is deferred to
    /// the end of the frame, the children stay under the list for the rest of this frame.
    /// </summary>
    void DestroyJobTaskContainers()
    {
        int jobTaskListChildCount = jobTaskList.childCount;
        if (jobTaskListChildCount > 0)
        {
            for (int i = jobTaskListChildCount; i > 0; i--)
            {
                Destroy(jobTaskList.GetChild(i - 1).gameObject);
            }
        }
    }
}
