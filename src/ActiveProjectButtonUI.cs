/*
 * Builds and refreshes one active-project slot, linking its child UI to the project that
 * ProgressionManager reports for this slot's index. InitializeProjectButton looks up the child
 * widgets by hierarchy path and creates an admin counter whose increase and decrease callbacks go
 * through ProgressionManager.AddAdminToProject. It subscribes slots 1 and 2 to completion notices,
 * so they can lock or unlock, and then runs a first UpdateContainer. UpdateContainer either shows
 * the project details, progress bar and admin limits, or a placeholder info image when there is no
 * project or nothing is unlocked. InitializeProjectButton must run first, because every other
 * method uses the fields it fills.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static Enums;
using static GridManager;
using static ProgressionManager;


/* This class is the UI & non-universal behaviour of the three active project buttons per project domain.
 * When a project is unlocked, an amount of workers can be assigned with blips. The status of the project is displayed.
 * Because a project group contains multipole projects, children get intialized on call 
 * and specific children get connected to their corresponding project script.
 * initialize: defines where to grab corresponding gameObjects
 * IncreaseAmount: logic of how to increase workers
 * UpdateContainer: custom update method called when needed elsewhere in code. updates project info and admin blips.
 */
public class ActiveProjectButtonUI : MonoBehaviour, IObserverCompletedProject
{
    /// <summary>
    /// Slot number passed to GetActiveProject; slots 1 and 2 are the unlockable ones and get
    /// completion notices.
    /// </summary>
    [HideInInspector]
    public int index;

    /// <summary>
    /// Label passed in from outside; UpdateAdminAmount rewrites it on every admin change.
    /// </summary>
    TextMeshProUGUI totalAvailableAdminsText;
    TextMeshProUGUI projectName;
    TextMeshProUGUI projectDescription;
    TextMeshProUGUI minAdmins;
    TextMeshProUGUI maxAdmins;
    Image minAdminsIcon;
    Image maxAdminsIcon;
    GameObject infoText;
    GameObject iconObject;
    GameObject infoImage;
    /// <summary>
    /// Project-info graphics that UpdateContainer recolours together, white when complete and soft
    /// black otherwise.
    /// </summary>
    MaskableGraphic[] graphicsToUpdateAsText;
    Image projectLogo;
    RectTransform progressionBackground;
    GenericCounter adminCounter;
    Button lockedButton;
    /// <summary>
    /// Every name passed to Find must match the prefab hierarchy; a missing child makes the
    /// following call throw.
    /// </summary>
    public void InitializeProjectButton(int index, TextMeshProUGUI adminsText)
    {
        this.index = index;
        Transform projectSpecsContainer = transform.Find("ProjectSpecsContainer");
        infoImage = projectSpecsContainer.Find("InfoImage").gameObject;
        projectName = projectSpecsContainer.Find("ProjectNameText").GetComponent<TextMeshProUGUI>();
        projectDescription = projectSpecsContainer.Find("ProjectDescriptionText").GetComponent<TextMeshProUGUI>();
        minAdmins = projectSpecsContainer.Find("MinAdmins").GetComponentInChildren<TextMeshProUGUI>();
        minAdminsIcon = projectSpecsContainer.Find("MinAdmins").GetComponentInChildren<Image>();
        maxAdmins = projectSpecsContainer.Find("MaxAdmins").GetComponentInChildren<TextMeshProUGUI>();
        maxAdminsIcon = projectSpecsContainer.Find("MaxAdmins").GetComponentInChildren<Image>();
        projectLogo = projectSpecsContainer.Find("ProjectGroupLogo").GetComponent<Image>();
        progressionBackground = projectSpecsContainer.Find("ProgressionBackground").GetComponent<RectTransform>();
        iconObject = transform.Find("ProjectText/Icon").gameObject;
        infoText = projectSpecsContainer.Find("InfoText").gameObject;
        // The counter starts at 0 with a cap of 99; UpdateContainer later replaces the cap with
        // the project's maxAdmins.
        adminCounter = new GenericCounter(transform.Find("AdminCounter"), 0, 0, 99, IncreaseAmount, DecreaseAmount, false);
        lockedButton = transform.Find("LockImage").GetComponent<Button>();
        lockedButton.onClick.AddListener(() => {
            BubbleEffectHandler2 ELB = lockedButton.GetComponentInChildren<BubbleEffectHandler2>();
            // Returns early while the effect is running, so repeated clicks on the lock do not
            // restart the bubble animation.
            if (ELB.isEnabled)
                return;
            ELB.EnableBubbleEffect(1, 0.2f, true);
        });

        if (index == 1 || index == 2)
        {
            // Subscribing before the late completion check lets NotifyProjectCompleted, the method
            // that shows or hides lockedButton here, react to that check.
            Singleton<ProgressionManager>.Instance.Subscribe(this); //Optional project subscribed
            transform.Find("ProjectText").GetComponent<TextMeshProUGUI>().text = index == 1 ? LocalizationManager.GetLocalizedValue("project-title.key.project-two") : LocalizationManager.GetLocalizedValue("project-title.key.project-three");
            Singleton<ProgressionManager>.Instance.InvokeLateCompletionCheck(index == 1 ? SpecificProjectType.UnlockProjectTwo : SpecificProjectType.UnlockProjectThree, true); //This will lock/highlight the button as needed by checking if they were/are unlocked already
        }
        else
            transform.Find("ProjectText").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetLocalizedValue("project-title.key.project-one"); //project1

        this.totalAvailableAdminsText = adminsText;
        // Built only after every referenced field is assigned, because UpdateContainer loops over
        // this array straight away.
        graphicsToUpdateAsText = new MaskableGraphic[] { projectName, projectDescription, minAdmins, maxAdmins, minAdminsIcon, maxAdminsIcon, projectLogo };
        UpdateContainer();
    }
    /// <summary>
    /// The callback's value is ignored: each press adds exactly one admin through
    /// ProgressionManager, and the label and counter are then refreshed from the project.
    /// </summary>
    private void IncreaseAmount(int value)
    {
        Project projectInfo = Singleton<ProgressionManager>.Instance.GetActiveProject(index);
        Singleton<ProgressionManager>.Instance.AddAdminToProject(projectInfo, 1);
        UpdateAdminAmount(projectInfo);
    }
    private void DecreaseAmount(int value)
    {
        Project projectInfo = Singleton<ProgressionManager>.Instance.GetActiveProject(index);
        Singleton<ProgressionManager>.Instance.AddAdminToProject(projectInfo, -1);
        UpdateAdminAmount(projectInfo);
    }
    public void UpdateContainer()
    {
        // Details appear only when this slot holds a project and ExistsUnlockedProjects is true;
        // any other case falls to the placeholder branch.
        Project project = Singleton<ProgressionManager>.Instance.GetActiveProject(index);
        bool unlockedExistingProjects = Singleton<ProgressionManager>.Instance.ExistsUnlockedProjects();
        if (project != null && unlockedExistingProjects)
        {
            //Once extra projects are unlocked, disable info image and display actual info
            Utils.AttemptEnableDisableGameObject(infoImage, false);

            // The info text is shown only once the project is completed.
            Utils.AttemptEnableDisableGameObject(infoText, project.isCompleted);
            Utils.AttemptEnableDisableGameObject(iconObject, true);
            adminCounter.Toggle(true);
            adminCounter.Max = project.maxAdmins;
            // Max and Value come from the project before VerifyInteractable, so the counter's
            // buttons are checked against the new range.
            adminCounter.Value = project.AssignedAdmins;
            adminCounter.VerifyInteractable();

            //Scales the dark green progression to the amount of completion this project is at. (GetProgression)
            UpdateContainerProgress();

            UpdateAdminAmount(project);
            minAdmins.text = Utils.ToCategory(LocalizationManager.GetLocalizedValue("SelectedProjectUI.cs.key.2")) + project.minAdmins.ToString();
            maxAdmins.text = Utils.ToCategory(LocalizationManager.GetLocalizedValue("SelectedProjectUI.cs.key.3")) + project.maxAdmins.ToString();
            projectDescription.text = "\n" + LocalizationManager.GetLocalizedValue(project.projectDescription);
            // Uses the project's own icon if it has one; otherwise it picks a group logo by
            // casting projectGroup to an index into projectGroupLogos.
            projectLogo.sprite = project.projectIcon != null ? project.projectIcon : DataPlaceholderUI.Instance.projectGroupLogos[(int)project.projectGroup];

            // Completed projects get white text on a green background, and others get soft black
            // on very light gray.
            Color32 textColor = (project.isCompleted) ? DataPlaceholderColors.Instance.white : DataPlaceholderColors.Instance.softBlack;
            Color32 color = (project.isCompleted) ? DataPlaceholderColors.Instance.green : DataPlaceholderColors.Instance.superLightGray;
            for (int i = 0; i < graphicsToUpdateAsText.Length; i++)
                graphicsToUpdateAsText[i].color = textColor;
            //If project isn't finished, display minAdmin text red when below min
            SetMinimumAdminTextColor(project);

            // Depends on sibling order: the second child must carry the Image used as the slot
            // background.
            transform.GetChild(1).GetComponent<Image>().color = color;
        }
        else
        {
            //Dormant/Locked project
            //Inactive missions show a warning sign instead of displaying all idle project information
            Utils.AttemptEnableDisableGameObject(infoImage, true);

            // The counter is reset to 0 before being hidden, so a stale count is not shown if the
            // slot becomes active again.
            adminCounter.Value = 0;
            adminCounter.Toggle(false);

            Utils.AttemptEnableDisableGameObject(iconObject, false);
            Utils.AttemptEnableDisableGameObject(infoText, false);

            //Change info text depending on whether projects are unlocked or not
            TextMeshProUGUI txt = infoImage.GetComponentInChildren<TextMeshProUGUI>();
            // With no unlocked projects the placeholder shows a message with its button disabled;
            // otherwise it invites a click to start and enables the button.
            if (!unlockedExistingProjects)
            {
                txt.text = LocalizationManager.GetLocalizedValue("ActiveProjectButtonUI.cs.key.2");
                txt.color = DataPlaceholderColors.Instance.darkGreen;
                infoImage.GetComponentInChildren<Button>().interactable = false;
            }
            else
            {
                txt.text = LocalizationManager.GetLocalizedValue("ProjectContainer.key.click-to-start");
                txt.color = DataPlaceholderColors.Instance.darkGreen;
                infoImage.GetComponentInChildren<Button>().interactable = true;
            }
        }
    }
    /// <summary>
    /// Shows the completion percentage in projectName and fills progressionBackground upward from
    /// the bottom by lowering its top edge. For a parent 200 high and Progress 0.25, offsetMax.y =
    /// 200 × 0.75 × −1 = −150, so the bar covers the bottom 50.
    /// </summary>
    public void UpdateContainerProgress()
    {
        Project project = Singleton<ProgressionManager>.Instance.GetActiveProject(index);
        if (project == null)
            return;

        string textProgression;
        // An exact 0 hides the bar, and any value of 1 or more is shown as a full bar at 100%.
        if (project.Progress == 0)
        {
            textProgression = LocalizationManager.GetLocalizedValue(project.projectTitle) + " 0%";
            Utils.AttemptEnableDisableGameObject(progressionBackground.gameObject, false);
        }
        else if (project.Progress >= 1)
        {
            textProgression = LocalizationManager.GetLocalizedValue(project.projectTitle) + " 100%";
            Utils.AttemptEnableDisableGameObject(progressionBackground.gameObject, true);
            progressionBackground.offsetMax = new Vector2(progressionBackground.offsetMax.x, 0);
        }
        else
        {
            // The P1 format gives one decimal, so 0.256 appears as 25.6 in the current culture's
            // percent format.
            textProgression = LocalizationManager.GetLocalizedValue(project.projectTitle) + " " + project.Progress.ToString("P1");
            Utils.AttemptEnableDisableGameObject(progressionBackground.gameObject, true);
            progressionBackground.offsetMax = new Vector2(progressionBackground.offsetMax.x, progressionBackground.parent.GetComponent<RectTransform>().rect.height * (1 - project.Progress) * -1);
        }
        projectName.text = textProgression;
    }

    /// <summary>
    /// Returns early on a null project. Otherwise it refreshes the minimum colour, the counter
    /// value and the shared available-admins label.
    /// </summary>
    public void UpdateAdminAmount(Project project)
    {
        if (project == null)
            return;
        SetMinimumAdminTextColor(project);

        adminCounter.Value = project.AssignedAdmins;
        //total available admins
        if (!JobTaskController.Instance.IsEmployeeWorkingHours(WhiteCollarEmployeeType.Admin))
            totalAvailableAdminsText.text = LocalizationManager.GetLocalizedValue("ActiveProjectButtonUI.cs.key.0");
        else
            totalAvailableAdminsText.text = LocalizationManager.GetLocalizedValueVariables("projectpanelui.cs.key.available-admins", Singleton<ProgressionManager>.Instance.GetNbrAvailableAdmins().ToString());
    }
    /// <summary>
    /// Reacts only to the unlock type matching this slot: UnlockProjectTwo for slot 1 and
    /// UnlockProjectThree for slot 2. A status of true hides the lock overlay, shows the counter
    /// and icon, and darkens the title.
    /// </summary>
    public void NotifyProjectCompleted(SpecificProjectType project, bool status, bool hideNotifications)
    {
        //Check if an unlockable project has been unlocked (the two or the three) based on index. Display/hide each of them
        //accordingly by changing interactiveness of its button and display/hide project specifications.
        if ((project == SpecificProjectType.UnlockProjectTwo && index == 1 || project == SpecificProjectType.UnlockProjectThree && index == 2))
        {
            lockedButton.gameObject.SetActive(!status);
            adminCounter.Toggle(status);
            Utils.AttemptEnableDisableGameObject(iconObject, status);
            transform.Find("ProjectText").GetComponent<TextMeshProUGUI>().color = status ? DataPlaceholderColors.Instance.softBlack : DataPlaceholderColors.Instance.lightGray;
        }
    }
    void SetMinimumAdminTextColor(Project project)
    {
        // Runs only while the project is unfinished, so completed projects keep the colours
        // UpdateContainer gave them.
        if (project.Progress < 1)
        {
            // With minAdmins 3 and 2 assigned, the label and icon turn light red and bold; at 3 or
            // more they return to normal soft black.
            bool aboveMinAdmins = project.AssignedAdmins >= project.minAdmins;
            minAdmins.color = aboveMinAdmins ? DataPlaceholderColors.Instance.softBlack : DataPlaceholderColors.Instance.lightRed;
            minAdmins.fontStyle = aboveMinAdmins ? FontStyles.Normal : FontStyles.Bold;
            minAdminsIcon.color = aboveMinAdmins ? DataPlaceholderColors.Instance.softBlack : DataPlaceholderColors.Instance.lightRed;
        }
    }
}
