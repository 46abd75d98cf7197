/*
 * Lists either hired staff or job applicants, depending on which management view is showing, as
 * pooled container rows split into pages of 15. InitializePanel must run first: it wires the skill
 * slider, the type dropdown, the auto-assign switch and the page shifter, and it builds the pool.
 * LoadPanel and every filter, slider or page change then call GenerateEmployeeContainers. That
 * method returns the current rows to the pool and rebuilds the page from
 * AirportController.allEmployees. Page index, category and dropdown index are each kept separately
 * for the two views through properties keyed on
 * ManagementPanelController.specificPanelTypeDisplayed.
 */
using SyveNo.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class EmployeePanelUI : MonoBehaviour, IPageShifter
{
    /// <summary>
    /// Parent of the pooled rows; any children it has at start-up are destroyed in InitializePanel.
    /// </summary>
    Transform employeeList;

    /// <summary>
    /// Readable type names in dropdown order, with "All" at index 0; a dropdown index is resolved
    /// to an enum value through this list, not through the localized option text.
    /// </summary>
    private List<string> employeeEnumStrings;
    private TMP_Dropdown filterEmployeeTypeDropdown;
    private TextMeshProUGUI filterEmployeeTypeDropdownLabel;

    private Michsky.UI.ModernUIPack.SwitchManager autoAssignSlider;
    private TextMeshProUGUI noMoreApplicationsText;

    private DualSlider skillSlider;
    /// <summary>
    /// Slider fractions on a 0..1 scale; GenerateEmployeeContainers doubles them, so the defaults 0
    /// and 1 span skill 0 to 2.
    /// </summary>
    private float minSkillFilter;
    private float maxSkillFilter = 1f;

    private TextMeshProUGUI happinessValueText;

    public bool isDisplayed;
    PageShifterComponent<EmployeePanelUI> pageShifter;
    private int currentPageHired;
    private int currentPageApplicants;


    /// <summary>
    /// Rows per page; with maxPages this sets which slice of the filtered list is shown.
    /// </summary>
    private const int CONTAINERS_PER_PAGE = 15;
    Enums.EmployeeType employeeSearchCategory;
    Enums.EmployeeType applicantSearchCategory;
    int employeeFilterValue;
    int applicantFilterValue;

    public GameObject employeeContainerPrefab;
    /// <summary>
    /// Rows taken from the pool for the current page; ClearContainers gives each one back.
    /// </summary>
    readonly List<EmployeeContainerUI> currentlyDisplayedEmployees = new List<EmployeeContainerUI>();
    PoolHandler<EmployeeContainerUI> pool;

    /// <summary>
    /// Reads and writes the staff page or the applicant page, so each view keeps its own position
    /// when the user switches views.
    /// </summary>
    public int CurrentPage
    {
        get => ManagementPanelController.specificPanelTypeDisplayed == Enums.ManagementSpecificPanelType.StaffOverview ? currentPageHired : currentPageApplicants;
        set
        {
            if (ManagementPanelController.specificPanelTypeDisplayed == Enums.ManagementSpecificPanelType.StaffOverview)
                currentPageHired = value;
            else
                currentPageApplicants = value;
        }
    }

    /// <summary>
    /// Same per-view split as CurrentPage, for the employee-type filter.
    /// </summary>
    Enums.EmployeeType FilterCategory
    {
        get => ManagementPanelController.specificPanelTypeDisplayed == Enums.ManagementSpecificPanelType.StaffOverview ? employeeSearchCategory : applicantSearchCategory;
        set
        {
            if (ManagementPanelController.specificPanelTypeDisplayed == Enums.ManagementSpecificPanelType.StaffOverview)
                employeeSearchCategory = value;
            else
                applicantSearchCategory = value;
        }
    }
    /// <summary>
    /// Dropdown index matching FilterCategory, stored per view so SetFilterLabel can restore the
    /// dropdown after a view switch.
    /// </summary>
    int FilterValue
    {
        get => ManagementPanelController.specificPanelTypeDisplayed == Enums.ManagementSpecificPanelType.StaffOverview ? employeeFilterValue : applicantFilterValue;
        set
        {
            if (ManagementPanelController.specificPanelTypeDisplayed == Enums.ManagementSpecificPanelType.StaffOverview)
                employeeFilterValue = value;
            else
                applicantFilterValue = value;
        }
    }

    /// <summary>
    /// Must run before LoadPanel, because every field used later is found or created here.
    /// </summary>
    public void InitializePanel()
    {
        Transform interactionBar = ManagementPanelController.Instance.interactionBarTransforms.Find("StaffInteractionBar");

        skillSlider = interactionBar.Find("SkillFilter/DualSlider").GetComponent<DualSlider>();
        // The MinSkillFilter and MaxSkillFilter method groups are passed in as the slider's change
        // callbacks.
        skillSlider.SetSliders(0, 1, MinSkillFilter, MaxSkillFilter, 0.4f * 100, 0.08f * 100);
        // Colours the slider track from red at the low end to dark green near the top, as a skill
        // scale.
        skillSlider.transform.Find("Background").GetComponent<UIGradient>().LinearGradient.SetKeys(
            new GradientColorKey[]
            {
                new GradientColorKey(){color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, time = 0f},
                new GradientColorKey(){color = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange, time = 0.25f},
                new GradientColorKey(){color = SingletonNonDestroy<DataPlaceholderColors>.Instance.green, time = 0.5f},
                new GradientColorKey(){color = SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGreen, time = 0.9f}
            }, new GradientAlphaKey[0]);

        //Filter By Employee Type Dropdown
        filterEmployeeTypeDropdown = interactionBar.Find("SortByEmployeeTypeDropdown").GetComponent<TMP_Dropdown>();
        filterEmployeeTypeDropdownLabel = filterEmployeeTypeDropdown.transform.Find("Label").GetComponent<TextMeshProUGUI>();

        autoAssignSlider = interactionBar.Find("AutoAssign/StandardSwitch").GetComponent<Michsky.UI.ModernUIPack.SwitchManager>();
        // The switch writes straight into AirportData, and SetToggle reads it back on each load.
        autoAssignSlider.toggleEvent = ChangeAutoAssignSliderValue;

        happinessValueText = interactionBar.Find("Happiness/HappinessValueText").GetComponent<TextMeshProUGUI>();

        employeeList = transform.Find("ScrollView/EmployeeList").transform;
        noMoreApplicationsText = transform.Find("NoMoreAppText").GetComponent<TextMeshProUGUI>();
        this.noMoreApplicationsText.enabled = false;

        Transform pageShifterTransform = transform.Find("PageShifter");
        // The page shifter calls GenerateEmployeeContainers after it changes CurrentPage.
        this.pageShifter = new PageShifterComponent<EmployeePanelUI>(pageShifterTransform, GenerateEmployeeContainers, this);

        // filterEmployeeTypeDropdown
        filterEmployeeTypeDropdown.onValueChanged.AddListener(delegate { FilterEmployeeByType(); });
        var employeeTypes = Utils.hireableEmployeeTypes;

        filterEmployeeTypeDropdown.ClearOptions();

        // One extra slot is reserved for the "All" entry added below.
        this.employeeEnumStrings = new List<string>(employeeTypes.Length + 1);

        // Generate the list of readable enum strings.
        for (int i = 0; i < employeeTypes.Length; i++)
            this.employeeEnumStrings.Add(Utils.ConvertEnumStringToReadableString(employeeTypes[i].ToString()));

        // The list is sorted by readable name before "All" is inserted, so "All" stays first
        // whatever the names are.
        this.employeeEnumStrings = this.employeeEnumStrings.OrderBy(s => s).ToList();

        this.employeeEnumStrings.Insert(0, Enums.EmployeeType.All.ToString());
        filterEmployeeTypeDropdown.AddOptions(this.employeeEnumStrings);

        // Option i was added from employeeEnumStrings[i], so the two indexes line up; only the
        // visible text is localized.
        for (int i = 0; i < filterEmployeeTypeDropdown.options.Count; i++)
            filterEmployeeTypeDropdown.options[i].text = LocalizationManager.GetGenericKeyFromReadableEnumString(this.employeeEnumStrings[i], true);

        // Clears any rows already placed under the list so that only pooled rows appear.
        for (int i = 0; i < employeeList.childCount; i++)
            Destroy(employeeList.GetChild(i).gameObject);

        pool = new PoolHandler<EmployeeContainerUI>(employeeContainerPrefab, employeeList, 16);
    }
    /// <summary>
    /// Call after InitializePanel, passing the view that is now showing.
    /// </summary>
    public void LoadPanel(Enums.ManagementSpecificPanelType panelType)
    {
        this.noMoreApplicationsText.enabled = (panelType != Enums.ManagementSpecificPanelType.StaffOverview);
        // Runs before the rebuild; setting the dropdown value can raise onValueChanged, which
        // triggers an extra filter-and-rebuild pass.
        SetFilterLabel();
        GenerateEmployeeContainers();
        SetToggle();

        // A value above zero is shown as a percentage, for example 0.734 with "P0" gives about
        // 73%; otherwise the localized "n/a" text is shown.
        if (Singleton<AirportController>.Instance.GetAverageEmployeeHappiness() > 0)
            this.happinessValueText.text = LocalizationManager.GetLocalizedValue("generic.key.staff-happiness") + ": " + Singleton<AirportController>.Instance.GetAverageEmployeeHappiness().ToString("P0");
        else this.happinessValueText.text = LocalizationManager.GetLocalizedValue("generic.key.staff-happiness") + ": " + LocalizationManager.GetLocalizedValue("generic.key.na");


        Utils.AttemptEnableDisableGameObject(this.happinessValueText.transform.parent.gameObject, true);
        isDisplayed = true;
    }

    /// <summary>
    /// Generates the containers.
    /// </summary>
    public void GenerateEmployeeContainers()
    {
        // Clears first, so if allEmployees is null the panel is left empty.
        ClearContainers();

        List<EmployeeController> ls = Singleton<AirportController>.Instance.allEmployees;

        if (ls == null)
            return;

        //Sort the container by employee type.
        ls = ls.OrderBy(emp => emp.EmployeeModel.employeeType.ToString()).ThenBy(emp => emp.EmployeeModel.firstName).ToList();
        // Before a row is kept, skill must lie strictly between 2×minSkillFilter and
        // 2×maxSkillFilter; for example, min 0.25 and max 1 keep only skills above 0.5 and below
        // 2.
        List<EmployeeController> filteredList = new List<EmployeeController>();

        for (int i = 0; i < ls.Count; i++)
        {
            EmployeeController x = ls[i];

            if (x == null)
                continue;

            // CEO and franchise staff never appear here, whatever the filter.
            if (x.EmployeeModel.employeeType == Enums.EmployeeType.CEO || x.EmployeeModel.employeeType == Enums.EmployeeType.FranchiseStaff)
            {
                continue;
            }
            if (x.EmployeeModel.isFired) continue;
            if (x.EmployeeModel.ignoreActivityExecution) continue;
            // This is an application for hiring.
            if (!x.EmployeeModel.isHired && ManagementPanelController.specificPanelTypeDisplayed == Enums.ManagementSpecificPanelType.StaffOverview)
                continue;

            // This is supposed to be 'your' employee.
            if (x.EmployeeModel.isHired && ManagementPanelController.specificPanelTypeDisplayed == Enums.ManagementSpecificPanelType.Applicants)
                continue;

            // Filter by Skill.
            if (x.EmployeeModel.skill <= this.minSkillFilter * 2 || maxSkillFilter * 2 <= x.EmployeeModel.skill) continue;

            // "Executives" matches every type that IsExecutiveEmployee accepts, not one enum
            // value.
            if ((FilterCategory == Enums.EmployeeType.All) || (x.EmployeeModel.employeeType == FilterCategory) || (FilterCategory == Enums.EmployeeType.Executives && Singleton<AirportController>.Instance.IsExecutiveEmployee(x.EmployeeModel.employeeType)))
            {
                filteredList.Add(x);
            }
        }

        // The division is on integers, so this is a floor of a zero-based last-page index: 15 rows
        // give 14/15 = 0 (one page), 16 rows give 1 (two pages), and 0 rows give 0.
        int maxPages = Mathf.CeilToInt((filteredList.Count - 1) / CONTAINERS_PER_PAGE);

        // Keeps the current page within the new page count after the list has shrunk, for example
        // after a stricter filter.
        CurrentPage = Utils.ClampMax(CurrentPage, maxPages);

        // Pages are zero-based inside the code but shown one-based, for example "2/3".
        pageShifter.SetText($"{CurrentPage + 1}/{maxPages + 1}");

        // starting at page 0
        int amountCreated = 0;
        // Starts at the first row of the current page; for page 1 that is index 15.
        for (int i = CurrentPage * CONTAINERS_PER_PAGE; i < filteredList.Count; i++)
        {
            if (amountCreated >= CONTAINERS_PER_PAGE)
                break;

            EmployeeController x = filteredList[i];

            if (x == null)
                continue;

            // amountCreated counts only rows the pool actually handed out.
            if (pool.TryGetPoolObject(true, out EmployeeContainerUI employeeDataContainerUI))
            {
                employeeDataContainerUI.transform.localScale = Vector3.one;
                employeeDataContainerUI.transform.SetAsLastSibling();
                // Each row gets GenerateEmployeeContainers as a callback, so its actions can
                // refresh the whole list.
                employeeDataContainerUI.SetContainerValues(x, GenerateEmployeeContainers);
                currentlyDisplayedEmployees.Add(employeeDataContainerUI);
                ++amountCreated;
            }
        }

        // After generating the employees, set the text active or not based on the result.
        this.noMoreApplicationsText.enabled = ManagementPanelController.specificPanelTypeDisplayed == Enums.ManagementSpecificPanelType.Applicants && this.currentlyDisplayedEmployees.Count == 0;
    }

    /// <summary>
    /// Dropdown callback; it stores the index for the current view, then maps it to an enum value.
    /// </summary>
    void FilterEmployeeByType()
    {
        FilterValue = filterEmployeeTypeDropdown.value;
        string sEnum = this.employeeEnumStrings[FilterValue];

        // The readable name is turned back into its enum identifier before parsing; "All" is
        // stored unconverted at index 0.
        FilterCategory = (Enums.EmployeeType)Enum.Parse(typeof(Enums.EmployeeType), Utils.ConvertReadableStringToEnumParseableString(sEnum));
        SetFilterLabel();

        GenerateEmployeeContainers();
    }

    /// <summary>
    /// Rows go back to the pool rather than being destroyed, so rebuilding on each filter change
    /// reuses them.
    /// </summary>
    public void ClearContainers()
    {
        for (int i = 0; i < currentlyDisplayedEmployees.Count; i++)
            pool.ReturnPoolObject(currentlyDisplayedEmployees[i]);

        this.currentlyDisplayedEmployees.Clear();
    }

    /// <summary>
    /// Rebuilds only when the value changes; MaxSkillFilter below does the same.
    /// </summary>
    void MinSkillFilter(float value)
    {
        if (minSkillFilter != value)
        {
            minSkillFilter = value;
            GenerateEmployeeContainers();
        }
    }
    void MaxSkillFilter(float value)
    {
        if (this.maxSkillFilter != value)
        {
            this.maxSkillFilter = value;
            GenerateEmployeeContainers();
        }
    }

    /// <summary>
    /// Shows a localized prefix followed by the selected option's text.
    /// </summary>
    void SetFilterLabel()
    {
        filterEmployeeTypeDropdownLabel.text = LocalizationManager.GetLocalizedValue("ContractPanelUI.cs.key.8") + filterEmployeeTypeDropdown.options[FilterValue].text;
        // Moves the dropdown to the stored index for this view when the user switches between
        // staff and applicants.
        filterEmployeeTypeDropdown.value = FilterValue;
    }
    void SetToggle()
    {
        // The switch can be used only once the MultipleTerminals project is complete; its state
        // always mirrors the saved airport setting.
        autoAssignSlider.Interactable = Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.MultipleTerminals);
        autoAssignSlider.Toggle = Singleton<AirportController>.Instance.AirportData.autoAssignEmployees;
    }

    void ChangeAutoAssignSliderValue(bool value)
    {
        Singleton<AirportController>.Instance.AirportData.autoAssignEmployees = value;
    }
}
