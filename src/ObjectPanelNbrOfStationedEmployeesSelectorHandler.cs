/*
 * Binds a counter widget to a job task object's number of stationed employees. Awake creates the
 * counter and must run before LoadHandler, which sets the counter's maximum and value from the
 * object. Each counter change writes the new count back to the object and refreshes the label.
 */
using UnityEngine;
using TMPro;

public class ObjectPanelNbrOfStationedEmployeesSelectorHandler : MonoBehaviour
{
    private IJobTaskObject currentJobTaskObject;
    private string employeeTitle;
    private TextMeshProUGUI nbrOfStationedEmployeesValueText;
    private GenericCounter counter;

    void Awake()
    {
        counter = new GenericCounter(transform.Find("Counter"), 0, 1, 10, UpdateNbrOfStationedEmployees, UpdateNbrOfStationedEmployees, false);
        nbrOfStationedEmployeesValueText = transform.Find("StationedEmployeesAmountDisplay/ValueText").GetComponent<TextMeshProUGUI>();
    }

    /* A method that is being called by other scripts. It is used to set the values of the variables. */
    public void LoadHandler(IJobTaskObject currentJobTaskObject, string employeeTitle)
    {
        // A null object is ignored, and the previous target stays bound.
        if (currentJobTaskObject != null)
        {
            this.currentJobTaskObject = currentJobTaskObject;
            this.employeeTitle = employeeTitle;
            counter.Max = currentJobTaskObject.MaxNbrOfStationedEmployeesPossible;
            counter.Value = currentJobTaskObject.NbrOfStationedEmployees;
            SetNbrOfEmployeesText();
        }
    }

    void SetNbrOfEmployeesText()
    {
        // The label text is built from the employee title, the object's current count and an empty
        // third variable.
        nbrOfStationedEmployeesValueText.text = LocalizationManager.GetLocalizedValueVariables("ObjectPanelNbrOfStationedEmployeesSelectorHandler.cs.key.stationed", new string[] { employeeTitle, currentJobTaskObject.NbrOfStationedEmployees.ToString(), "" });
    }

    void UpdateNbrOfStationedEmployees(int value)
    {
        // Writes straight to the bound object. This assumes LoadHandler has bound one before the
        // counter is changed.
        currentJobTaskObject.NbrOfStationedEmployees = value;
        SetNbrOfEmployeesText();
    }
}
