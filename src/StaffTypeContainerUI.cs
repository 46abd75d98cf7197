/*
 * A labeled toggle row for one employee type. Clicking anywhere on the row flips the toggle, and
 * each change reports the row's type to the callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StaffTypeContainerUI : MonoBehaviour, IPointerClickHandler
{
    [HideInInspector] public Enums.EmployeeType employeeType;

    TextMeshProUGUI labelText;
    Toggle toggle;

    /// <summary>
    /// Must run before SetContainer or SetToggle, which use these references.
    /// </summary>
    public void InitializeContainer()
    {
        labelText = transform.Find("Label").GetComponent<TextMeshProUGUI>();
        toggle = transform.Find("Toggle").GetComponent<Toggle>();
    }

    public void SetContainer(string text, System.Action<Enums.EmployeeType, bool> toggleAction, Enums.EmployeeType employeeType)
    {
        labelText.text = text;
        this.employeeType = employeeType;

        toggle.onValueChanged.AddListener((value) => { toggleAction(employeeType, value); });
    }

    public void SetToggle(bool value)
    {
        // Changes the shown state without invoking the callback.
        toggle.SetIsOnWithoutNotify(value);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        toggle.isOn = !toggle.isOn;
    }
}
