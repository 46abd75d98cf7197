using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Dropdown))]
public class DropdownComponent : MonoBehaviour, IPointerClickHandler
{
    // Super generic dropdown
    // When receiving the values initially, call setValues, which
    // has the options, the callback when an option is selected
    // and a callback when the dropdown is opened

    private Dropdown dropdown;

    private System.Action<int> onOpenDropdown;

    // To make Value assignment nicer
    public int Value { get { return dropdown.value; } set { dropdown.value = value; } }

    private void Awake()
    {
        dropdown = GetComponent<Dropdown>();
    }

    public void SetValues(List<string> options, System.Action<int> onValueChanged, System.Action<int> onOpenDropdown)
    {
        // Old options and listeners are dropped so repeated calls never accumulate callbacks.
        dropdown.ClearOptions();
        dropdown.AddOptions(options);
        // An empty option list leaves the dropdown non-interactable.
        dropdown.interactable = options.Count > 0;
        this.onOpenDropdown = onOpenDropdown;
        dropdown.onValueChanged.RemoveAllListeners();
        dropdown.onValueChanged.AddListener((int value) => { onValueChanged(value); });
    }

    public void ToggleDropdown(bool value)
    {
        gameObject.SetActive(value);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Passes the dropdown's instance id so the receiver can tell which dropdown opened, and
        // compare it via Equals.
        onOpenDropdown?.Invoke(dropdown.GetInstanceID());
    }

    public string GetValueText(int value)
    {
        // Throws if value is outside the current options.
        return dropdown.options[value].text;
    }

    public void Hide() { dropdown.Hide(); }

    public bool Equals(int other) { return dropdown.GetInstanceID() == other; }

    public void HideHoverToolTip()
    {
        GetComponent<HoverToolTip>().enabled = false;
    }
}
