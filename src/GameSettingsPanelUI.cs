/*
 * Hosts the settings container that holds the save, load, gameplay, graphics, audio, controls and
 * issue-reporting sub-panels. Each Show method follows one order: hide everything, show this
 * container, then show one sub-panel, so only that sub-panel is left displayed.
 * HideAllSettingsPanels is also the close button's action, and there it brings the game menu back.
 * The Show methods pass false, so the game menu stays hidden while settings are open.
 * DisplayLoadedPanel is passed to the container's show animation and sets each sub-panel's game
 * object to match its IsDisplayed flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSettingsPanelUI : Singleton<GameSettingsPanelUI>, IPanel
{
    IPanel savePanel;
    IPanel loadPanel;
    IPanel gameplaySettingsPanel;
    IPanel graphicsSettingsPanel;
    IPanel audioSettingsPanel;
    IPanel controlsSettingsPanel;
    IPanel issueReportingPanel;

    Button closePanelButton;

    PanelAnimationHandler panelAnimationHandler;

    public bool IsDisplayed { get; set; }

    /// <summary>
    /// Set to true by ShowSavePanel; no method in this class sets it back.
    /// </summary>
    public bool isSavePanel;

    private void Awake()
    {
        // Runs the Singleton base setup before the children are handled.
        base.Awake();

        Utils.AttemptEnableDisableAllChildrenInTransform(transform);
    }

    public void InitializePanel()
    {
        // Children are found by exact name. GraphicsSettingPanel and ControlsSettingPanel are
        // singular here, unlike the other names, and must match the scene as written.
        savePanel = transform.Find("SavePanel").GetComponent<IPanel>();
        loadPanel = transform.Find("LoadPanel").GetComponent<IPanel>();
        gameplaySettingsPanel = transform.Find("GameplaySettingsPanel").GetComponent<IPanel>();
        graphicsSettingsPanel = transform.Find("GraphicsSettingPanel").GetComponent<IPanel>();
        audioSettingsPanel = transform.Find("AudioSettingsPanel").GetComponent<IPanel>();
        controlsSettingsPanel = transform.Find("ControlsSettingPanel").GetComponent<IPanel>();
        issueReportingPanel = transform.Find("IssueReportingPanel").GetComponent<IPanel>();

        closePanelButton = transform.Find("ClosePanelButton").GetComponent<Button>();

        panelAnimationHandler = transform.GetComponent<PanelAnimationHandler>();

        closePanelButton.onClick.AddListener(delegate { HideAllSettingsPanels(true); });
    }

    public void ShowHidePanel(bool status)
    {
        // Same change-only guard as the game menu. The IssueReportingPanel singleton is hidden
        // before the show animation starts.
        if (status && IsDisplayed == false)
        {
            IsDisplayed = true;
            Singleton<IssueReportingPanel>.Instance.ShowHidePanel(false);

            panelAnimationHandler.EnableDisableAnimation(true, DisplayLoadedPanel);
        }
        else if (status == false && IsDisplayed == true)
        {
            IsDisplayed = false;

            panelAnimationHandler.EnableDisableAnimation(false);
        }
    }

    /// <summary>
    /// The status argument is not read. Each sub-panel's game object is set to its current
    /// IsDisplayed value, so the one chosen by a Show method ends up active.
    /// </summary>
    void DisplayLoadedPanel(bool status)
    {
        Utils.AttemptEnableDisableGameObject(savePanel.transform.gameObject, savePanel.IsDisplayed);
        Utils.AttemptEnableDisableGameObject(loadPanel.transform.gameObject, loadPanel.IsDisplayed);
        Utils.AttemptEnableDisableGameObject(gameplaySettingsPanel.transform.gameObject, gameplaySettingsPanel.IsDisplayed);
        Utils.AttemptEnableDisableGameObject(graphicsSettingsPanel.transform.gameObject, graphicsSettingsPanel.IsDisplayed);
        Utils.AttemptEnableDisableGameObject(audioSettingsPanel.transform.gameObject, audioSettingsPanel.IsDisplayed);
        Utils.AttemptEnableDisableGameObject(controlsSettingsPanel.transform.gameObject, controlsSettingsPanel.IsDisplayed);
        Utils.AttemptEnableDisableGameObject(issueReportingPanel.transform.gameObject, issueReportingPanel.IsDisplayed);
    }

    public void ShowLoadPanel()
    {
        HideAllSettingsPanels(false);

        ShowHidePanel(true);

        loadPanel.ShowHidePanel(true);
    }

    public void ShowSavePanel(System.Action onSaveAction)
    {
        HideAllSettingsPanels(false);

        ShowHidePanel(true);

        // Unlike the other Show methods, savePanel.ShowHidePanel is not called here. The on-save
        // action is handed to SavePanelUI.LoadSavePanel instead.
        isSavePanel = true;
        Singleton<SavePanelUI>.Instance.LoadSavePanel(onSaveAction);
    }

    public void ShowGameplaySettingsPanel()
    {
        HideAllSettingsPanels(false);

        ShowHidePanel(true);

        gameplaySettingsPanel.ShowHidePanel(true);
    }

    public void ShowAudioSettingsPanel()
    {
        HideAllSettingsPanels(false);

        ShowHidePanel(true);

        audioSettingsPanel.ShowHidePanel(true);
    }

    public void ShowGraphicSettingsPanel()
    {
        HideAllSettingsPanels(false);

        ShowHidePanel(true);

        graphicsSettingsPanel.ShowHidePanel(true);
    }

    public void ShowControlsSettingsPanel()
    {
        HideAllSettingsPanels(false);

        ShowHidePanel(true);

        controlsSettingsPanel.ShowHidePanel(true);
    }

    public void ShowIssueReportingPanel()
    {
        HideAllSettingsPanels(false);

        ShowHidePanel(true);

        issueReportingPanel.ShowHidePanel(true);

        // Also starts a connection test on JiraManager as a coroutine owned by this component.
        StartCoroutine(JiraManager.Instance.TestJiraInstanceConnection());
    }

    /// <summary>
    /// Hides the container first, then every sub-panel, and last shows or hides the game menu. For
    /// example, the close button passes true, so the game menu reappears. Each Show method passes
    /// false, so it stays hidden.
    /// </summary>
    public void HideAllSettingsPanels(bool showGameMenuPanel)
    {
        ShowHidePanel(false);

        loadPanel.ShowHidePanel(false);
        savePanel.ShowHidePanel(false);
        gameplaySettingsPanel.ShowHidePanel(false);
        audioSettingsPanel.ShowHidePanel(false);
        graphicsSettingsPanel.ShowHidePanel(false);
        controlsSettingsPanel.ShowHidePanel(false);
        issueReportingPanel.ShowHidePanel(false);
        Singleton<GameMenuPanelUI>.Instance.ShowHidePanel(showGameMenuPanel);
    }

    /// <summary>
    /// Kept empty to meet IPanel.
    /// </summary>
    public void UpdatePanel()
    {

    }
}
