/*
 * Switches the operations management panel among four sub-panels: overview, projects, job tasks
 * and construction. InitializePanel finds and initializes them once, guarded by
 * initialLoadPerformed, and sets the static Instance. Each Display method activates this object
 * and then sets the isDisplayed flag and active state of every sub-panel, so that at most one is
 * shown, before loading the chosen one. LoadPanel shows the overview on the first load and
 * afterwards reopens whichever sub-panel is still flagged as displayed. UpdatePanel passes
 * periodic refreshes to the displayed job tasks, construction and overview panels.
 */
using UnityEngine;

public class OperationsPanelUI : ManagementPanelUI
{
    /// <summary>
    /// Assigned on the first InitializePanel call and stays null before it.
    /// </summary>
    public static OperationsPanelUI Instance;

    private OperationsOverviewPanelUI overviewPanel;
    /// <summary>
    /// Found by the child name "ProjectPanel", while the other three sub-panels are found by
    /// component type, including inactive children.
    /// </summary>
    public ProjectPanelUI projectPanel;
    private JobTasksPanelUI jobTasksPanel;
    private ConstructionPanelUI constructionPanel;

    public void InitializePanel()
    {
        // Makes repeated calls harmless, so LoadPanel can call this every time.
        if (initialLoadPerformed) return;

        Instance = this;
        overviewPanel = GetComponentInChildren<OperationsOverviewPanelUI>(true);
        projectPanel = transform.Find("ProjectPanel").GetComponent<ProjectPanelUI>();
        jobTasksPanel = GetComponentInChildren<JobTasksPanelUI>(true);
        constructionPanel = GetComponentInChildren<ConstructionPanelUI>(true);

        overviewPanel.InitializePanel();
        // The project panel is initialized through its own public method, which can also be called
        // on its own.
        InitializeProgressionPanel();
        jobTasksPanel.InitializePanel();
        constructionPanel.InitializePanel();
        initialLoadPerformed = true;
    }

    public void InitializeProgressionPanel()
    {
        projectPanel.InitializePanel();
    }

    public override void LoadPanel()
    {
        base.LoadPanel();

        // Must be read before InitializePanel, because InitializePanel sets initialLoadPerformed
        // to true.
        bool firstLoad = !initialLoadPerformed;
        InitializePanel();

        // When no sub-panel is flagged as displayed, none of the branches below runs and nothing
        // new is shown.
        if (firstLoad)
        {
            DisplayOverviewPanel();
            initialLoadPerformed = true;
        }
        else if (overviewPanel.IsDisplayed)
        {
            DisplayOverviewPanel();
        }
        else if (projectPanel.isDisplayed)
        {
            DisplayProjectPanel();
        }
        else if (jobTasksPanel.isDisplayed)
        {
            DisplayEmployeeJobTasksPanel();
        }
        else if (constructionPanel.isDisplayed)
        {
            DisplayConstructionPanel();
        }
    }

    /// <summary>
    /// The same pattern is used by every Display method: turn this panel on, clear every other
    /// sub-panel's flag and deactivate it, then flag, activate and load the target.
    /// </summary>
    public void DisplayOverviewPanel()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);

        overviewPanel.IsDisplayed = true;
        Utils.AttemptEnableDisableGameObject(overviewPanel.gameObject, true);

        projectPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(projectPanel.gameObject, false);

        jobTasksPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(jobTasksPanel.gameObject, false);

        constructionPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(constructionPanel.gameObject, false);

        overviewPanel.LoadPanel();
    }

    public void DisplayProjectPanel()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);

        overviewPanel.IsDisplayed = false;
        Utils.AttemptEnableDisableGameObject(overviewPanel.gameObject, false);

        projectPanel.isDisplayed = true;
        Utils.AttemptEnableDisableGameObject(projectPanel.gameObject, true);

        jobTasksPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(jobTasksPanel.gameObject, false);

        constructionPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(constructionPanel.gameObject, false);


        // The project panel is loaded through LoadMainPanel instead of LoadPanel.
        projectPanel.LoadMainPanel();
    }

    public void DisplayEmployeeJobTasksPanel()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);

        overviewPanel.IsDisplayed = false;
        Utils.AttemptEnableDisableGameObject(overviewPanel.gameObject, false);

        projectPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(projectPanel.gameObject, false);

        jobTasksPanel.isDisplayed = true;
        Utils.AttemptEnableDisableGameObject(jobTasksPanel.gameObject, true);

        constructionPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(constructionPanel.gameObject, false);


        // Shares the job tasks panel with the vehicle view; only the JobTaskType passed to
        // LoadPanel differs.
        jobTasksPanel.LoadPanel(Enums.JobTaskType.Employee);
    }

    public void DisplayVehiclesJobTasksPanel()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);

        overviewPanel.IsDisplayed = false;
        Utils.AttemptEnableDisableGameObject(overviewPanel.gameObject, false);

        projectPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(projectPanel.gameObject, false);

        jobTasksPanel.isDisplayed = true;
        Utils.AttemptEnableDisableGameObject(jobTasksPanel.gameObject, true);

        constructionPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(constructionPanel.gameObject, false);


        // Same switch as the employee view, but the panel is loaded for vehicle tasks.
        jobTasksPanel.LoadPanel(Enums.JobTaskType.Vehicle);
    }

    public void DisplayJobTasksPanel()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);

        overviewPanel.IsDisplayed = false;
        Utils.AttemptEnableDisableGameObject(overviewPanel.gameObject, false);

        projectPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(projectPanel.gameObject, false);

        jobTasksPanel.isDisplayed = true;
        Utils.AttemptEnableDisableGameObject(jobTasksPanel.gameObject, true);

        constructionPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(constructionPanel.gameObject, false);


        // Loads the job tasks panel without a task type.
        jobTasksPanel.LoadPanel();
    }

    /// <summary>
    /// Leaves all four sub-panels hidden and unflagged and loads none of them.
    /// </summary>
    public void DisplayIncidentPanel()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);

        overviewPanel.IsDisplayed = false;
        Utils.AttemptEnableDisableGameObject(overviewPanel.gameObject, false);

        projectPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(projectPanel.gameObject, false);

        jobTasksPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(jobTasksPanel.gameObject, false);

        constructionPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(constructionPanel.gameObject, false);
    }

    public void DisplayConstructionPanel()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);

        overviewPanel.IsDisplayed = false;
        Utils.AttemptEnableDisableGameObject(overviewPanel.gameObject, false);

        projectPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(projectPanel.gameObject, false);

        jobTasksPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(jobTasksPanel.gameObject, false);

        constructionPanel.isDisplayed = true;
        Utils.AttemptEnableDisableGameObject(constructionPanel.gameObject, true);
        constructionPanel.LoadPanel();
    }

    /// <summary>
    /// The project panel is not in this list, so it gets no periodic updates from here.
    /// </summary>
    public void UpdatePanel()
    {
        if (jobTasksPanel.isDisplayed)
            jobTasksPanel.UpdatePanel();

        if (constructionPanel.isDisplayed)
            constructionPanel.UpdatePanel();

        if (overviewPanel.IsDisplayed)
            overviewPanel.UpdatePanel();
    }
}
