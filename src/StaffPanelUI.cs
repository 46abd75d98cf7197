/*
 * Hosts the staff management screen and switches between three child panels: employees for the
 * staff overview and applicants views, shifts, and the executive committee board. The children are
 * found and initialized once, lazily, on the first DisplayPanel call. The static Instance lets
 * other code request refreshes without holding a reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaffPanelUI : ManagementPanelUI
{
    public static StaffPanelUI Instance;

    BoardPanelUI boardPanel;
    ShiftsPanelUI shiftsPanel;
    EmployeePanelUI employeePanel;

    public void InitializePanel()
    {
        // Makes repeated calls harmless, so the child lookups and their initialization happen only
        // once.
        if (initialLoadPerformed)
        {
            return;
        }

        Instance = this;

        shiftsPanel = transform.Find("ShiftsPanel").GetComponent<ShiftsPanelUI>();
        shiftsPanel.InitializePanel();

        boardPanel = transform.Find("BoardPanel").GetComponent<BoardPanelUI>();
        boardPanel.InitializePanel();

        employeePanel = transform.Find("EmployeePanel").GetComponent<EmployeePanelUI>();
        employeePanel.InitializePanel();

        initialLoadPerformed = true;
    }

    public void DisplayPanel(Enums.ManagementSpecificPanelType panelType)
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);
        InitializePanel();

        ManagementPanelController.specificPanelTypeDisplayed = panelType;

        // Each of the four handled types switches on exactly one child. Any other type leaves all
        // three off and loads nothing.
        employeePanel.gameObject.SetActive(panelType == Enums.ManagementSpecificPanelType.StaffOverview || panelType == Enums.ManagementSpecificPanelType.Applicants);
        shiftsPanel.gameObject.SetActive(panelType == Enums.ManagementSpecificPanelType.Shifts);
        boardPanel.gameObject.SetActive(panelType == Enums.ManagementSpecificPanelType.ExecutiveCommittee);

        switch (panelType)
        {
            case Enums.ManagementSpecificPanelType.StaffOverview:
            case Enums.ManagementSpecificPanelType.Applicants:
                employeePanel.LoadPanel(panelType);
                break;
            case Enums.ManagementSpecificPanelType.Shifts:
                shiftsPanel.LoadPanel();
                // The selected-employee panel goes with the employee list, so it is closed when
                // switching to shifts or the board.
                SelectedEmployeeUI.Instance.ClosePanel();
                break;
            case Enums.ManagementSpecificPanelType.ExecutiveCommittee:
                boardPanel.LoadPanel();
                SelectedEmployeeUI.Instance.ClosePanel();
                break;
        }
    }

    public void LoadPanelIfActive(Enums.ManagementSpecificPanelType panelType)
    {
        // Only the board supports this refresh, and only while it is visible. Any other type is
        // ignored.
        if (panelType == Enums.ManagementSpecificPanelType.ExecutiveCommittee && boardPanel.gameObject.activeInHierarchy)
        {
            boardPanel.LoadPanel();
        }
    }

    public override void HidePanel()
    {
        base.HidePanel();

        // The employee panel's own displayed flag is also cleared, so it is not treated as shown
        // while the staff screen is hidden.
        employeePanel.isDisplayed = false;
    }

    public void UpdateApplicantsPanel()
    {
        // Rebuilds through DisplayPanel only while the applicants view is on screen, so applicant
        // changes never pull the player to another view.
        if (isDisplayed && ManagementPanelController.specificPanelTypeDisplayed == Enums.ManagementSpecificPanelType.Applicants)
        {
            DisplayPanel(ManagementPanelController.specificPanelTypeDisplayed);
        }
    }

    public void RefreshEmployeePanel()
    {
        employeePanel.GenerateEmployeeContainers();
    }
}
