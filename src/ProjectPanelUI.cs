/*
 * Drives the projects panel, which switches one object among three views: a main view of active
 * project slots and static group containers, a list of unlocked specific projects grouped by
 * project group, and an info list of completed projects. InitializePanel must run first, since it
 * subscribes to the time controller and the progression manager, caches child objects by path,
 * creates the slot buttons and wires every button. LoadMainPanel rebuilds the main view and
 * refreshes headers, slots and static containers. The minute notification refreshes only while
 * isDisplayed is true, and the completion notification reloads the main view only then. Spawned
 * list buttons and group grids are tracked so DestroyContainers can clear them when the panel
 * returns to the main view or is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using TMPro;

public class ProjectPanelUI : MonoBehaviour, IObserverMinutesTime, IObserverCompletedProject
{
    // Different project buttons
    public GameObject projectButton;
    /// <summary>
    /// Prefab used both for the entries in the unlocked project list and for the completed project
    /// rows in the info panel.
    /// </summary>
    public GameObject specificProjectButton;
    /// <summary>
    /// Prefab instantiated once for each run of consecutive unlocked projects that share a project
    /// group; it holds the group text, the group icon and that group's buttons.
    /// </summary>
    public GameObject specificProjectGroupGrid;


    // Different container used for toggling and text updates
    [HideInInspector]
    public bool isDisplayed;
    /// <summary>
    /// Handed to every ActiveProjectButtonUI during initialization and rewritten by UpdatePanel
    /// with the number of available admins.
    /// </summary>
    TextMeshProUGUI nbrAvailableText;
    GameObject projectContainer;
    GameObject specificProjectPanel; // Panel for all specific projects
    /// <summary>
    /// Shown only while a specific project is being chosen, and always toggled opposite to
    /// projectContainer.
    /// </summary>
    GameObject specificScrollRect;
    /// <summary>
    /// Assigned in the inspector; its "Scroll View/Viewport/CustomVerticalLayoutGroup" child holds
    /// the completed project rows that DestroyButtons clears.
    /// </summary>
    public Transform infoPanel;

    // Static level headers text
    TextMeshProUGUI groupOneHeader,
                    groupTwoHeader,
                    groupThreeHeader;

    // Admins working indicator
    Button adminsWorkingButton;
    Image adminsWorkingImage;
    TextMeshProUGUI adminsWorkingText;

    // Different handled buttons and scripts
    ActiveProjectButtonUI[] projectButtonsScript;
    /// <summary>
    /// Indexed by project slot; each slot's click handler captures that index.
    /// </summary>
    Button[] projectButtons;
    StaticProjectContainerUI[] staticProjectContainers;
    /// <summary>
    /// Every button spawned by SetSpecificButtons, kept so DestroyContainers can destroy them; it
    /// is null until InitializePanel creates it.
    /// </summary>
    List<Transform> specificProjectButtons;

    // Count project paths
    int nbrOfProjects;

    // Neighbouring buttons
    Button backButton, infoButton;


    /// <summary>
    /// Every cached field is assigned here, so this must run before any other member; a second call
    /// would subscribe again and add another set of slot buttons and listeners.
    /// </summary>
    public void InitializePanel()
    {
        // Get references to progressionManager
        ProgressionManager projectManager = Singleton<ProgressionManager>.Instance;
        Singleton<TimeController>.Instance.Subscribe(this);
        projectManager.Subscribe(this);
        // Initalize arrays and count
        nbrOfProjects = projectManager.nbrOfProjects;
        // This array is replaced further down by GetComponentsInChildren, so its final length
        // follows the components found, not nbrOfProjects.
        projectButtonsScript = new ActiveProjectButtonUI[nbrOfProjects];
        projectButtons = new Button[nbrOfProjects];
        specificProjectButtons = new List<Transform>();
        
        // Get references
        nbrAvailableText = transform.Find("AvailableAdminsText").GetComponent<TextMeshProUGUI>();
        projectContainer = transform.Find("FirstPanel").gameObject;
        specificScrollRect = transform.Find("SpecificProjectPanelScroll").gameObject;
        specificProjectPanel = transform.Find("SpecificProjectPanelScroll/Viewport/SpecificProjectPanel").gameObject;

        infoButton = transform.Find("TopPanel/InfoButton").GetComponent<Button>();

        // Admin Panel
        adminsWorkingButton = transform.Find("TopPanel/AdminsWorking").GetComponent<Button>();
        adminsWorkingText = adminsWorkingButton.transform.Find("Text").GetComponent<TextMeshProUGUI>();
        adminsWorkingImage = adminsWorkingButton.targetGraphic.GetComponent<Image>();
        // General panel set up
        Utils.AttemptEnableDisableGameObject(projectContainer, true);
        Utils.AttemptEnableDisableGameObject(specificScrollRect, false);
        Utils.AttemptEnableDisableGameObject(infoPanel.gameObject, false);
        Utils.AttemptEnableDisableGameObject(infoButton.gameObject, true);
        Utils.AttemptEnableDisableGameObject(adminsWorkingButton.gameObject, true);

        // Header text
        groupOneHeader = transform.Find("FirstPanel/StaticProjectContainer/StaticsGroupOne/GroupOneHeader").GetComponent<TextMeshProUGUI>();
        groupTwoHeader = transform.Find("FirstPanel/StaticProjectContainer/StaticsGroupTwo/GroupTwoHeader").GetComponent<TextMeshProUGUI>();
        groupThreeHeader = transform.Find("FirstPanel/StaticProjectContainer/StaticsGroupThree/GroupThreeHeader").GetComponent<TextMeshProUGUI>();

        // Set up button actions
        for (int i = 0; i < nbrOfProjects; i++)
        {
            // Copies the loop index so each listener captures its own slot; capturing i directly
            // would give every listener the final value, nbrOfProjects.
            int x = i;
            // The prefab is placed under ProjectContainerContainer, and the Button kept is its
            // ProjectSpecsContainer child, not the prefab root.
            projectButtons[i] = Instantiate(projectButton, projectContainer.transform.Find("ProjectContainerContainer")).transform.Find("ProjectSpecsContainer").GetComponent<Button>();
            projectButtons[i].onClick.AddListener(delegate {
                // Records the clicked slot on the progression manager before either view opens.
                projectManager.projectToSetIndex = x;
                // A slot holding an unfinished project opens that project's details; an empty
                // slot, or one whose project is complete, switches to the unlocked project list.
                // Example: slot 2 holds a project whose completion status is false, so
                // SelectedProjectUI opens; slot 2 is empty, so the list view appears.
                if (projectManager.GetActiveProject(x) != null && !projectManager.GetProjectCompletionStatus(projectManager.GetActiveProject(x)))
                {
                    Singleton<SelectedProjectUI>.Instance.SetPanel(Singleton<ProgressionManager>.Instance.GetActiveProject(x), null, ManagementPanelController.Instance.transform);
                }
                else
                {
                    Utils.AttemptEnableDisableGameObject(projectContainer, false);
                    Utils.AttemptEnableDisableGameObject(specificScrollRect, true);
                    // backButton is assigned further down in InitializePanel; this works because
                    // the listener runs only on a later click.
                    backButton.interactable = true;
                    // The list is built from scratch on every visit; earlier entries are removed
                    // by DestroyContainers when returning to the main view or hiding the panel.
                    SetSpecificButtons(projectManager.GetAllUnlockedProjects());
                }
            });
            // The InfoImage button re-fires its slot's own click, so both share one behavior.
            projectButtons[i].transform.Find("InfoImage").GetComponent<Button>().onClick.AddListener(delegate {
                projectButtons[x].onClick.Invoke();
            });
        }

        // Initialize scripts
        projectButtonsScript = GetComponentsInChildren<ActiveProjectButtonUI>();
        for (int i = 0; i < projectButtonsScript.Length; i++)
        {
            // Each script receives its position in the found array as its index.
            projectButtonsScript[i].InitializeProjectButton(i, nbrAvailableText);
        }

        // Get back button
        backButton = transform.Find("TopPanel/BackButton").GetComponent<Button>();
        // Sets back button
        backButton.onClick.AddListener(delegate {
            LoadMainPanel();
        });

        // Info button action
        infoButton.onClick.AddListener(delegate {
            LoadInfoPanel();
        });

        // Static container management
        staticProjectContainers = GetComponentsInChildren<StaticProjectContainerUI>();
        for (int i = 0; i < staticProjectContainers.Length; i++)
        {
            staticProjectContainers[i].InitializeStaticContainer();
        }

        // The admins working indicator opens the staff management panel on its shifts view.
        adminsWorkingButton.onClick.AddListener(delegate {
            ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Staff, Enums.ManagementSpecificPanelType.Shifts);
        });
    }

    /// <summary>
    /// Returns to the root view, clearing the info rows and the specific list, so the back button
    /// is disabled here.
    /// </summary>
    public void LoadMainPanel()
    {
        DestroyButtons(infoPanel);
        Utils.AttemptEnableDisableGameObject(projectContainer, true);
        Utils.AttemptEnableDisableGameObject(specificScrollRect, false);
        Utils.AttemptEnableDisableGameObject(infoPanel.gameObject, false);
        Utils.AttemptEnableDisableGameObject(infoButton.gameObject, true);
        // The admins indicator is shown only if an admin has been hired.
        Utils.AttemptEnableDisableGameObject(adminsWorkingButton.gameObject, Singleton<AirportController>.Instance.HasHiredEmployeeType(Enums.EmployeeType.Admin));
        backButton.interactable = false;

        // Without this clear, the next visit to the list view would append new grids to the old
        // ones.
        DestroyContainers();

        // Update static container header text
        groupOneHeader.text = Singleton<ProgressionManager>.Instance.GetNbrAssignedFromGroup(Enums.ProjectGroup.StaticGroupOne).ToString();
        groupTwoHeader.text = Singleton<ProgressionManager>.Instance.GetNbrAssignedFromGroup(Enums.ProjectGroup.StaticGroupTwo).ToString();
        groupThreeHeader.text = Singleton<ProgressionManager>.Instance.GetNbrAssignedFromGroup(Enums.ProjectGroup.StaticGroupThree).ToString();


        // Update containers
        for (int i = 0; i < projectButtonsScript.Length; i++)
        {
            projectButtonsScript[i].UpdateContainer();
        }
        // UpdatePanel runs after the slot containers refresh and before the static containers do;
        // it also refreshes the admins indicator and slot progress.
        UpdatePanel();
        for (int j = 0; j < staticProjectContainers.Length; j++)
        {
            staticProjectContainers[j].UpdateContainer();
        }
    }

    /// <summary>
    /// Hides every other view and both top buttons, then adds one row per completed project id
    /// stored in the airport data, in stored order.
    /// </summary>
    void LoadInfoPanel()
    {
        // Clearing first stops rows from doubling when the info view is opened again.
        DestroyButtons(infoPanel);
        Utils.AttemptEnableDisableGameObject(projectContainer, false);
        Utils.AttemptEnableDisableGameObject(specificScrollRect, false);
        Utils.AttemptEnableDisableGameObject(infoButton.gameObject, false);
        Utils.AttemptEnableDisableGameObject(adminsWorkingButton.gameObject, false);
        Utils.AttemptEnableDisableGameObject(infoPanel.gameObject, true);
        backButton.interactable = true;

        Transform projectListContainer = infoPanel.Find("Scroll View/Viewport/CustomVerticalLayoutGroup");
        for (int i = 0; i < Singleton<AirportController>.Instance.AirportData.completedProjects.Count; i++)
        {
            Project project = Singleton<ProgressionManager>.Instance.GetProject(Singleton<AirportController>.Instance.AirportData.completedProjects[i]);
            SpecificProjectButtonUI infoText = Instantiate(specificProjectButton, projectListContainer).transform.GetComponent<SpecificProjectButtonUI>();
            // Rows get no callback and false as the last argument, unlike list entries, which pass
            // LoadMainPanel and true.
            infoText.SetButton(project, null, false);
            infoText.ShowHover = true;
        }
    }

    void DestroyButtons(Transform parent)
    {
        Transform containerParent = parent.Find("Scroll View/Viewport/CustomVerticalLayoutGroup");
        // Walks from the last child to the first, removing every child of the layout group; parent
        // must contain that path or Find returns null.
        for (int i = containerParent.childCount - 1; i >= 0; i--)
        {
            Destroy(containerParent.GetChild(i).gameObject);
        }
    }

    void UpdatePanel()
    {
        // Priority order: an active staff strike overrides everything; then, during admin working
        // hours, zero admins at the airport shows red and any other count shows green; outside
        // working hours shows red. Example: during working hours with 0 admins, the key.4 text
        // appears in red.
        if (Singleton<IncidentController>.Instance.IsIncidentActive(Enums.IncidentType.StaffStrike))
        {
            adminsWorkingImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            adminsWorkingText.text = LocalizationManager.GetLocalizedValue("ProjectPanelUI.cs.key.5");
        }
        else if (Singleton<JobTaskController>.Instance.IsEmployeeWorkingHours(Enums.EmployeeType.Admin))
        {
            if (Singleton<ProgressionManager>.Instance.GetNbrAdminsAtAirport() == 0)
            {
                adminsWorkingText.text = LocalizationManager.GetLocalizedValue("ProjectPanelUI.cs.key.4");
                adminsWorkingImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            }
            else
            {
                adminsWorkingText.text = LocalizationManager.GetLocalizedValue("ProjectPanelUI.key.adminsWorking");
                adminsWorkingImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
            }
        }
        else
        {
            adminsWorkingImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            adminsWorkingText.text = LocalizationManager.GetLocalizedValue("ProjectPanelUI.key.adminsNotWorking");
        }

        nbrAvailableText.text = LocalizationManager.GetLocalizedValueVariables("projectpanelui.cs.key.available-admins", new string[] 
        {
            Singleton<ProgressionManager>.Instance.GetNbrAvailableAdmins().ToString()
        });

        // Also refreshes each slot's progress, which is why the minute notification calls this
        // method.
        for (int i = 0; i < projectButtonsScript.Length; i++)
        {
            projectButtonsScript[i].UpdateContainerProgress();
        }
    }

    /// <summary>
    /// Expects projects of the same group to be adjacent, because a new grid starts whenever the
    /// group differs from the previous entry. Example: groups A, A, B give an A grid with two
    /// buttons and a B grid with one; A, B, A would create a second A grid.
    /// </summary>
    void SetSpecificButtons(List<Project> unlocked)
    {
        for (int i = 0; i < unlocked.Count; i++)
        {
            Project project = unlocked[i];
            Transform container;
            if (i == 0 || project.projectGroup != unlocked[i-1].projectGroup)
            {
                container = Instantiate(specificProjectGroupGrid, specificProjectPanel.transform).transform;
                container.Find("ProjectGroupText").GetComponent<Text>().text = LocalizationManager.GetGenericKeyFromEnum<Enums.ProjectGroup>(project.projectGroup, true);
                // The logo is picked by the enum's integer value, so projectGroupLogos needs an
                // entry for every group value that appears.
                container.Find("ProjectGroupIcon").GetComponent<Image>().sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.projectGroupLogos[(int)project.projectGroup];
                // Naming the open grid "SpecificProjectContainer" lets the else branch find it by
                // name; Find returns the first matching child, so finished grids must be renamed.
                container.name = "SpecificProjectContainer";

            }
            else
                container = specificProjectPanel.transform.Find("SpecificProjectContainer");
            Transform button = Instantiate(specificProjectButton, container).transform;
            // Each list entry passes LoadMainPanel as its callback and true as its last argument.
            button.GetComponent<SpecificProjectButtonUI>().SetButton(project, LoadMainPanel, true);
            specificProjectButtons.Add(button);
            // When the next entry starts another group, the current grid is renamed GridDone so
            // the lookup by name skips it; the last grid keeps its name until DestroyContainers
            // removes it.
            if (i + 1 < unlocked.Count && project.projectGroup != unlocked[i + 1].projectGroup)
                container.name = "GridDone";
        }
    }



    /// <summary>
    /// Updates the panel every minute while it is displayed.
    /// </summary>
    public void NotifyMinuteHasPassed()
    {
        if (isDisplayed)
        {
            // Only text, colors and progress refresh here; the visible view is not rebuilt.
            UpdatePanel();
        }
    }

    // Show/hide
    public void ShowHidePanel(bool status)
    {
        // Hiding clears the spawned list entries; showing only reactivates the object and does not
        // call LoadMainPanel.
        gameObject.SetActive(status);
        isDisplayed = status;
        if (!status) DestroyContainers();
    }

    void DestroyContainers()
    {
        // Returns early if InitializePanel has not created the list yet.
        if (specificProjectButtons == null) return;
        for (int i = 0; i < specificProjectButtons.Count; i++)
        {
            Destroy(specificProjectButtons[i].gameObject);
        }
        // Destroys the group grids left under the panel; Unity's Destroy takes effect at the end
        // of the frame, so childCount stays steady while this loop runs.
        for (int j = 0; j < specificProjectPanel.transform.childCount; j++)
        {
            Destroy(specificProjectPanel.transform.GetChild(j).gameObject);
        }
        if (specificProjectButtons.Count > 0) specificProjectButtons.RemoveRange(0, specificProjectButtons.Count);
    }

    void IObserverCompletedProject.NotifyProjectCompleted(Enums.SpecificProjectType project, bool status, bool hideNotifications)
    {
        // Only the three static unlock projects change header colors: dark green when status is
        // true, light gray otherwise.
        if (project == Enums.SpecificProjectType.UnlockStaticsOne)
            groupOneHeader.color = status ? SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray;
        else if (project == Enums.SpecificProjectType.UnlockStaticsTwo)
            groupTwoHeader.color = status ? SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray;
        else if (project == Enums.SpecificProjectType.UnlockStaticsThree)
            groupThreeHeader.color = status ? SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray;

        // Reloading while displayed also returns the user to the main view from the list or info
        // view.
        if (isDisplayed)
            LoadMainPanel();
    }

}
