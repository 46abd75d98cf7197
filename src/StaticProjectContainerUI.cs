/*
 * Drives one row of the static admin projects list: a lockable project title, an admin counter, a
 * hover tooltip and an efficiency slider. InitializeStaticContainer must run first. It looks up
 * the children, builds the counter whose plus and minus callbacks change assigned admins through
 * ProgressionManager and then refresh every row under the same parent, and subscribes the row to
 * completion and minute notifications. Completion of the row's unlock project toggles its lock
 * state. UpdateContainer applies the two-admin group limit, and minute ticks refresh the tooltip
 * and slider while the project panel is displayed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using TMPro;
using System.Text;

public class StaticProjectContainerUI : MonoBehaviour, IObserverCompletedProject, IPointerEnterHandler, IPointerExitHandler, IObserverMinutesTime
{
    public Enums.SpecificProjectType projectType;
    /// <summary>
    /// Set only by the switch in InitializeStaticContainer. A project type outside its three groups
    /// keeps the enum's default value and a null group key.
    /// </summary>
    private Enums.SpecificProjectType unlockProject;
    /// <summary>
    /// Found among the parent's children, so the list includes this row as well and UpdateSiblings
    /// refreshes it too.
    /// </summary>
    private StaticProjectContainerUI[] siblingsToInvoke;

    private TextMeshProUGUI projectNameText;
    private GenericCounter adminCounter;
    private GameObject lockImage;
    private GameObject info;
    private HoverToolTip hover;
    public TextMeshProUGUI totalAvailableAdminsText;
    public TextMeshProUGUI groupHeader;

    /// <summary>
    /// Changed only by NotifyProjectCompleted. While false, UpdateContainer leaves colors and
    /// buttons alone and hovering shows no info.
    /// </summary>
    private bool isUnlocked = false;
    private string groupLocalizationKey;

    private Slider efficiencySlider;
    private Image sliderImage;

    #region GenericCounter Private Methods

    /// <summary>
    /// Adds exactly one admin whatever value is passed. A row that already has admins may always
    /// add more; an empty row may add one only if the group total is under two. With a group total
    /// of 2, an empty row is refused.
    /// </summary>
    private void IncreaseAmount(int value)
    {
        StaticProject project = (StaticProject)Singleton<ProgressionManager>.Instance.GetProject(projectType);

        if (project.AssignedAdmins > 0 || Singleton<ProgressionManager>.Instance.GetNbrAssignedFromGroup(project.projectGroup) < 2)
        {
            Singleton<ProgressionManager>.Instance.AddAdminToProject(projectType, 1);
            UpdateSiblings();
        }
    }

    private void DecreaseAmount(int value)
    {
        Singleton<ProgressionManager>.Instance.AddAdminToProject(projectType, -1);
        UpdateSiblings();
    }

    #endregion
    #region MonoBehaviour Methods

    public void InitializeStaticContainer()
    {
        // Element references
        projectNameText = transform.Find("ProjectName").GetComponent<TextMeshProUGUI>();
        adminCounter = new GenericCounter(transform.Find("Counter"), 0, 0, 99, IncreaseAmount, DecreaseAmount, false);
        lockImage = transform.Find("Lock").gameObject;
        info = transform.Find("Info").gameObject;
        hover = info.GetComponent<HoverToolTip>();

        siblingsToInvoke = transform.parent.GetComponentsInChildren<StaticProjectContainerUI>();
        efficiencySlider = transform.Find("EfficiencySlider").GetComponent<Slider>();
        sliderImage = efficiencySlider.fillRect.GetComponent<Image>();

        Singleton<TimeController>.Instance.Subscribe(this);

        // Project data
        StaticProject project = (StaticProject)Singleton<ProgressionManager>.Instance.GetProject(projectType);

        Singleton<ProgressionManager>.Instance.Subscribe(this);
        Singleton<TimeController>.Instance.Subscribe(this);

        info.SetActive(false);

        projectNameText.text = project.projectTitle;
        adminCounter.Max = project.maxAdmins;
        adminCounter.Value = project.AssignedAdmins;

        // Each group of four projects shares one unlock project and one header key. The completion
        // check is requested after the Subscribe call above, so a notification it raises can reach
        // this row.
        switch (projectType)
        {
            case Enums.SpecificProjectType.UpkeepReduction:
            case Enums.SpecificProjectType.SalaryReduction:
            case Enums.SpecificProjectType.RepairReduction:
            case Enums.SpecificProjectType.ConstructionSpeed:
                unlockProject = Enums.SpecificProjectType.UnlockStaticsOne;
                Singleton<ProgressionManager>.Instance.InvokeLateCompletionCheck(unlockProject, true);
                groupLocalizationKey = "project-group.key.statics-one";
                break;
            case Enums.SpecificProjectType.ProjectTimeReduction:
            case Enums.SpecificProjectType.PaxSatisfactionBoost:
            case Enums.SpecificProjectType.ProductivityBoost:
            case Enums.SpecificProjectType.Marketing:
                unlockProject = Enums.SpecificProjectType.UnlockStaticsTwo;
                Singleton<ProgressionManager>.Instance.InvokeLateCompletionCheck(unlockProject, true);
                groupLocalizationKey = "project-group.key.statics-two";
                break;
            case Enums.SpecificProjectType.AirlineRelations:
            case Enums.SpecificProjectType.SecurityAlert:
            case Enums.SpecificProjectType.SupplierDiscount:
            case Enums.SpecificProjectType.UnionRelations:
                unlockProject = Enums.SpecificProjectType.UnlockStaticsThree;
                Singleton<ProgressionManager>.Instance.InvokeLateCompletionCheck(unlockProject, true);
                groupLocalizationKey = "project-group.key.statics-three";
                break;
        }

        UpdateContainer();
    }

    public void UpdateContainer()
    {
        StaticProject project = (StaticProject)Singleton<ProgressionManager>.Instance.GetProject(projectType);
        int nbrAssigned = Singleton<ProgressionManager>.Instance.GetNbrAssignedFromGroup(project.projectGroup);
        int nbrAssignedToProject = project.AssignedAdmins;
        adminCounter.Value = nbrAssignedToProject;

        totalAvailableAdminsText.text = LocalizationManager.GetLocalizedValueVariables("projectpanelui.cs.key.available-admins", new string[] { Singleton<ProgressionManager>.Instance.GetNbrAvailableAdmins().ToString() });
        groupHeader.text = LocalizationManager.GetLocalizedValueVariables(groupLocalizationKey, new string[] { nbrAssigned.ToString(), "2" });

        // With the group at two, unlocked empty rows are greyed and both their buttons disabled,
        // while rows holding admins keep their buttons so they can release them. Below two,
        // unlocked rows get their normal color and VerifyInteractable. Locked rows are untouched
        // in both branches.
        if (nbrAssigned == 2)
        {
            if (nbrAssignedToProject == 0 && isUnlocked)
            {
                projectNameText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray;
                adminCounter.SetTextColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray);
                adminCounter.InteractableIncrease = false;
                adminCounter.InteractableDecrease = false;
            }
        }
        else
        {
            if (isUnlocked)
            {
                projectNameText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack;
                adminCounter.SetTextColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack);
                adminCounter.VerifyInteractable();
            }
        }

        UpdateContainerMinute(project);
    }

    private void UpdateContainerMinute(StaticProject project)
    {
        float newEfficiency = project.Efficiency;
        // The slider is hidden when efficiency is zero or less. Its value and color are set
        // further down, after the early return, so with no admins they are left as they were.
        Utils.AttemptEnableDisableGameObject(efficiencySlider.gameObject, newEfficiency > 0);

        // mod has the opposite sign of modifier: 0.05 gives -1 and picks key.0, while a negative
        // modifier gives +1 and picks key.1. Mathf.Sign treats zero as positive.
        float mod = -Mathf.Sign(project.modifier);

        string changeString = (mod < 0) ? LocalizationManager.GetLocalizedValue("StaticProjectContainerUI.cs.key.0") : LocalizationManager.GetLocalizedValue("StaticProjectContainerUI.cs.key.1");

        // The description is a format string whose {0} receives the modifier as a whole
        // percentage, so 0.05 becomes 5.
        StringBuilder stringBuilder = new StringBuilder().AppendLine(string.Format(project.projectDescription, (Mathf.Abs(project.modifier) * 100).ToString("0")));

        if (project.AssignedAdmins == 0)
        {
            hover.textToDisplay = stringBuilder.ToString();
            return;
        }
        
        // Line break
        stringBuilder.AppendLine();
        
        stringBuilder.AppendLine(Utils.StringThreeValues(LocalizationManager.GetLocalizedValue("StaticProjectContainerUI.cs.key.2") + newEfficiency.ToString("P0"), newEfficiency * 100, new Vector2(35, 85)));
        // Shows the current effect as mod times (1 - static modifier), formatted with P0. For
        // example, mod -1 and a static modifier of 0.95 give -0.05, about -5 percent.
        stringBuilder.Append(LocalizationManager.GetLocalizedValue("StaticProjectContainerUI.cs.key.3") + (mod * (1 - Singleton<ProgressionManager>.Instance.GetStaticModifier(project.SpecificProjectType))).ToString("P0") + " " + changeString);
        hover.textToDisplay = stringBuilder.ToString();

        efficiencySlider.value = newEfficiency;
        sliderImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetLightColorBasedOnSatisfactionValue(newEfficiency);
    }

    /// <summary>
    /// Invoke UpdateContainer on all other raw project types
    /// </summary>
    private void UpdateSiblings()
    {
        for (int i = 0; i < siblingsToInvoke.Length; i++)
        {
            siblingsToInvoke[i].UpdateContainer();
        }
    }

    #endregion
    #region Project completed methods

    /// <summary>
    /// Reacts only to this row's unlock project. A false status re-locks the row by restoring the
    /// not-unlocked title, grey color, disabled counter and lock image, then UpdateContainer
    /// reapplies the group limit.
    /// </summary>
    public void NotifyProjectCompleted(Enums.SpecificProjectType project, bool status, bool hideNotifications)
    {
        if (project == unlockProject)
        {
            projectNameText.text = (status) ? Singleton<ProgressionManager>.Instance.GetProject(projectType).projectTitle : LocalizationManager.GetLocalizedValue("project.key.not-unlocked");
            projectNameText.color = (status) ? SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray;

            adminCounter.Toggle(status);
            Utils.AttemptEnableDisableGameObject(lockImage, !status);
            isUnlocked = status;
            UpdateContainer();
        }
    }

    #endregion
    #region Mouse events

    /// <summary>
    /// info is checked for null because pointer events can arrive before InitializeStaticContainer
    /// has assigned it.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isUnlocked && info != null)
            info.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (isUnlocked && info != null)
            info.SetActive(false);
    }
    #endregion

    #region Subscription methods

    public void NotifyMinuteHasPassed()
    {
        // Skips the refresh unless the operations panel exists and its project panel is displayed.
        // It redraws only the tooltip and slider, not the group limits.
        if (OperationsPanelUI.Instance != null && OperationsPanelUI.Instance.projectPanel.isDisplayed)
        {
            UpdateContainerMinute((StaticProject)Singleton<ProgressionManager>.Instance.GetProject(projectType));
        }
    }
    #endregion
}
