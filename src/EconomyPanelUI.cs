/*
 * Hosts four economy sub-panels as children (budget overview, fees, loans and contracts) and
 * switches between them like tabs. InitializePanel finds each child component, including inactive
 * ones, and initializes it once. LoadPanel calls InitializePanel, then reopens whichever child was
 * last flagged as displayed. Each Display method activates this panel's own object, sets the
 * isDisplayed flag and active state of all four children so only one is on, and then has the
 * chosen child load its data. UpdatePanel refreshes only the budget overview, and only while that
 * child is the displayed one.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EconomyPanelUI : ManagementPanelUI
{
    /// <summary>
    /// Set by InitializePanel, so it stays null until the first initialization.
    /// </summary>
    public static EconomyPanelUI Instance;

    [Header("--- Economy Panel UI ---")]
    // Budget Panel
    BudgetOverviewPanelUI budgetOverviewPanel;

    FeesPanelUI feesPanel;

    LoansPanelUI loansPanel;

    ContractPanelUI contractPanel;

    public void InitializePanel()
    {
        // initialLoadPerformed is inherited. The early return keeps the child lookups and each
        // child's InitializePanel from running more than once, which matters for FeesPanelUI
        // because its InitializePanel adds slider listeners.
        if (initialLoadPerformed) return;
        Instance = this;

        // Get panels
        budgetOverviewPanel = GetComponentInChildren<BudgetOverviewPanelUI>(true);
        // Passing true makes GetComponentInChildren also search inactive children, which is needed
        // because the Display methods deactivate hidden sub-panels.
        feesPanel = GetComponentInChildren<FeesPanelUI>(true);
        loansPanel = GetComponentInChildren<LoansPanelUI>(true);
        contractPanel = GetComponentInChildren<ContractPanelUI>(true);

        // Initialize panels
        budgetOverviewPanel.InitializePanel();
        feesPanel.InitializePanel();
        loansPanel.InitializePanel();
        contractPanel.InitializePanel();

        initialLoadPerformed = true;
    }

    public override void LoadPanel()
    {
        base.LoadPanel();
        // InitializePanel runs after base.LoadPanel and before the isDisplayed checks, because
        // those checks dereference the child references it fills in.
        InitializePanel();

        // The first flagged child in this order wins. If no child has isDisplayed set, nothing is
        // shown or loaded here.
        if (budgetOverviewPanel.isDisplayed)
        {
            DisplayBudgetOverviewPanel();
        }
        else if (feesPanel.isDisplayed)
        {
            DisplayFeesPanel();
        }
        else if (loansPanel.isDisplayed)
        {
            DisplayLoansPanel();
        }
        else if (contractPanel.isDisplayed)
        {
            DisplayContractsPanel();
        }
    }

    public void DisplayBudgetOverviewPanel()
    {
        // Each Display method follows the same steps: enable this panel, set every child's flag
        // and active state so only the target is on, then load the target's data last, once it is
        // active.
        Utils.AttemptEnableDisableGameObject(gameObject, true);
        budgetOverviewPanel.isDisplayed = true;
        Utils.AttemptEnableDisableGameObject(budgetOverviewPanel.gameObject, true);

        feesPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(feesPanel.gameObject, false);

        loansPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(loansPanel.gameObject, false);

        contractPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(contractPanel.gameObject, false);

        // Load Data
        budgetOverviewPanel.LoadPanel();
    }

    public void DisplayFeesPanel()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);
        budgetOverviewPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(budgetOverviewPanel.gameObject, false);

        feesPanel.isDisplayed = true;
        Utils.AttemptEnableDisableGameObject(feesPanel.gameObject, true);

        loansPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(loansPanel.gameObject, false);

        contractPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(contractPanel.gameObject, false);

        // Load Data
        feesPanel.LoadPanel();
    }

    /// <summary>
    /// Enables this panel and hides all four children it holds, and loads no data.
    /// </summary>
    public void DisplaySalariesPanel()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);
        budgetOverviewPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(budgetOverviewPanel.gameObject, false);

        feesPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(feesPanel.gameObject, false);

        loansPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(loansPanel.gameObject, false);

        contractPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(contractPanel.gameObject, false);
    }

    public void DisplayLoansPanel()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);
        budgetOverviewPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(budgetOverviewPanel.gameObject, false);

        feesPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(feesPanel.gameObject, false);

        loansPanel.isDisplayed = true;
        Utils.AttemptEnableDisableGameObject(loansPanel.gameObject, true);

        contractPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(contractPanel.gameObject, false);

        // Load Data
        loansPanel.LoadPanel();
    }

    /// <summary>
    /// Works like the parameterless overload, except that displayAccepted is passed on to the
    /// contract panel's LoadPanel.
    /// </summary>
    public void DisplayContractsPanel(bool displayAccepted)
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);
        budgetOverviewPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(budgetOverviewPanel.gameObject, false);

        feesPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(feesPanel.gameObject, false);

        loansPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(loansPanel.gameObject, false);

        contractPanel.isDisplayed = true;
        Utils.AttemptEnableDisableGameObject(contractPanel.gameObject, true);

        // Load Data
        contractPanel.LoadPanel(displayAccepted);
    }

    public void DisplayContractsPanel()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);
        budgetOverviewPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(budgetOverviewPanel.gameObject, false);

        feesPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(feesPanel.gameObject, false);

        loansPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(loansPanel.gameObject, false);

        contractPanel.isDisplayed = true;
        Utils.AttemptEnableDisableGameObject(contractPanel.gameObject, true);

        // Load Data
        contractPanel.LoadPanel();
    }

    public void UpdatePanel()
    {
        // The other children are not refreshed by this method.
        if (budgetOverviewPanel.isDisplayed)
        {
            budgetOverviewPanel.UpdatePanel();
        }
    }
}
