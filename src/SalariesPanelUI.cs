/*
 * Shows salary and bonus sliders that are gated on a hired HR director. Without one, LoadPanel
 * shows the info panel, sets nine of the sixteen sliders to zero and locks them. With one, it
 * hides the info panel and unlocks the same nine, leaving their values as they were. The slider
 * references are public fields, and InitializePanel must run before LoadPanel so the info panel
 * has been found.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

public class SalariesPanelUI : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is assigned when the object first becomes active, unlike FeesPanelUI,
    /// which assigns its Instance during initialization.
    /// </summary>
    public static SalariesPanelUI Instance;

    public bool isDisplayed;

    // Employee Salaries
    public ValueSliderContainerUI airportStaffSliderContainer;
    public ValueSliderContainerUI securityStaffSliderContainer;
    public ValueSliderContainerUI rampAgentSliderContainer;
    public ValueSliderContainerUI mechanicSliderContainer;
    public ValueSliderContainerUI janitorSliderContainer;

    // Executive Salaries
    public ValueSliderContainerUI CEOSliderContainer;
    public ValueSliderContainerUI CFOSliderContainer;
    public ValueSliderContainerUI CIOSliderContainer;
    public ValueSliderContainerUI HRDirectorSliderContainer;
    public ValueSliderContainerUI procurementDirectorSliderContainer;
    public ValueSliderContainerUI strategyDirectorSliderContainer;
    public ValueSliderContainerUI corporateAffairsDirectorSliderContainer;
    public ValueSliderContainerUI generalCounselSliderContainer;

    // Bonuses
    public ValueSliderContainerUI operationsPerformanceSliderContainer;
    public ValueSliderContainerUI maintenancePerformanceSliderContainer;
    public ValueSliderContainerUI executivePerformanceSliderContainer;
    private GameObject infoPanel;

    private void Awake()
    {
        Instance = this;
    }

    public void InitializePanel()
    {
        // If the InfoPanel child is missing, Find returns null and this line throws.
        infoPanel = transform.Find("InfoPanel").gameObject;
    }

    public void LoadPanel()
    {
        // If there's no HR Director, give them a warning and don't let them access this panel
        if (!AirportController.Instance.HasHiredEmployeeType(Enums.EmployeeType.HRDirector))
        {
            // Display Warning
            Utils.AttemptEnableDisableGameObject(infoPanel, true);

            // Employees
            airportStaffSliderContainer.Value = 0;
            securityStaffSliderContainer.Value = 0;
            rampAgentSliderContainer.Value = 0;
            mechanicSliderContainer.Value = 0;
            janitorSliderContainer.Value = 0;

            // Exec
            CEOSliderContainer.Value = 0;

            // Bonuses
            operationsPerformanceSliderContainer.Value = 0;
            maintenancePerformanceSliderContainer.Value = 0;
            executivePerformanceSliderContainer.Value = 0;

            airportStaffSliderContainer.Interactable = false;
            securityStaffSliderContainer.Interactable = false;
            rampAgentSliderContainer.Interactable = false;
            mechanicSliderContainer.Interactable = false;
            janitorSliderContainer.Interactable = false;
            CEOSliderContainer.Interactable = false;
            operationsPerformanceSliderContainer.Interactable = false;
            maintenancePerformanceSliderContainer.Interactable = false;
            executivePerformanceSliderContainer.Interactable = false;

            return;
        }

        // This path sets no values, so the sliders keep whatever they held, including zeros left
        // by an earlier load without an HR director.
        Utils.AttemptEnableDisableGameObject(infoPanel, false);

        airportStaffSliderContainer.Interactable = true;
        securityStaffSliderContainer.Interactable = true;
        rampAgentSliderContainer.Interactable = true;
        mechanicSliderContainer.Interactable = true;
        janitorSliderContainer.Interactable = true;
        CEOSliderContainer.Interactable = true;
        operationsPerformanceSliderContainer.Interactable = true;
        maintenancePerformanceSliderContainer.Interactable = true;
        executivePerformanceSliderContainer.Interactable = true;
    }
}
