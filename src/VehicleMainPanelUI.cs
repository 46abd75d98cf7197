/*
 * Runs the vehicles management window, switching between an overview subpanel and a procurement
 * subpanel that share one filter and one auto-assign switch on the interaction bar. Each Display
 * method loads the base panel and performs the one-time setup. It then shows one subpanel, hides
 * the other, loads the visible one, points the filter at that subpanel's refresh method and syncs
 * the switch.
 */
using UnityEngine;
using Michsky.UI.ModernUIPack;


public class VehicleMainPanelUI : ManagementPanelUI
{
    private VehiclesPanelUI vehicleOverviewPanel;
    private ProcurementPanelUI procurementPanel;

    // Interaction Bar UI refs
    /// Overview
    private SwitchManager autoAssignSlider;

    /// Filter
    private VehicleFilter filter;

    // Done once, the first time the panel is opened
    public void InitializePanel()
    {
        // initialLoadPerformed makes the lookups and subpanel setup run once; it is set only at
        // the end, so an exception midway lets the next call retry.
        if (initialLoadPerformed) return;

        // Get the transforms used for this panel
        Transform interactionBarTransform = ManagementPanelController.Instance.interactionBarTransforms.Find("VehiclesInteractionBar");

        // Set values for the interactables
        /// Overview

        // AutoAssignment
        autoAssignSlider = interactionBarTransform.Find("AutoAssign/StandardSwitch").GetComponent<SwitchManager>();
        // Flipping the switch writes straight into the airport data through SetAutoAssignToggle.
        autoAssignSlider.toggleEvent = SetAutoAssignToggle;

        /// Filter
        filter = interactionBarTransform.GetComponent<VehicleFilter>();

        // Inside the WindowContainer
        vehicleOverviewPanel = GetComponentInChildren<VehiclesPanelUI>(true);
        procurementPanel = GetComponentInChildren<ProcurementPanelUI>(true);

        // Both subpanels receive the same filter getter, so they read one shared filter state.
        vehicleOverviewPanel.InitializePanel(filter.GetVehicleFilters);
        procurementPanel.InitializePanel(filter.GetVehicleFilters);

        initialLoadPerformed = true;
    }

    public void DisplayVehicleOverviewPanel()
    {
        LoadPanel();

        InitializePanel();
        vehicleOverviewPanel.isDisplayed = true;
        Utils.AttemptEnableDisableGameObject(vehicleOverviewPanel.gameObject, true);
        procurementPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(procurementPanel.gameObject, false);

        // Filter changes are then routed to whichever subpanel is visible through the
        // SetFilterType call below.
        vehicleOverviewPanel.LoadPanel();

        // Set the generation call
        filter.SetFilterType(vehicleOverviewPanel.GenerateVehicleContainers);

        SetToggle();
    }

    public void DisplayProcurementPanel()
    {
        LoadPanel();

        InitializePanel();
        vehicleOverviewPanel.isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(vehicleOverviewPanel.gameObject, false);
        procurementPanel.isDisplayed = true;
        Utils.AttemptEnableDisableGameObject(procurementPanel.gameObject, true);

        procurementPanel.LoadPanel();

        // Set the generation call
        filter.SetFilterType(procurementPanel.UpdateFilter);

        SetToggle();
    }

    /// <summary>
    /// Only the procurement subpanel is refreshed here.
    /// </summary>
    public void UpdatePanel()
    {
        procurementPanel.UpdatePanel();
    }

    private void SetToggle()
    {
        // The switch can be used only once the MultipleTerminals project is complete, and it
        // always shows the stored airport setting.
        autoAssignSlider.Interactable = Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.MultipleTerminals);
        autoAssignSlider.Toggle = Singleton<AirportController>.Instance.AirportData.autoAssignVehicles;
    }

    // AutoAssignment Routines
    private void SetAutoAssignToggle(bool value)
    {
        Singleton<AirportController>.Instance.AirportData.autoAssignVehicles = value;
    }
}
