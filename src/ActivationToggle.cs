/*
 * Wraps a UI Toggle and a cross Image so the cross is visible only while the toggle is off; each
 * value change is passed to the given callback and then applied back through SetToggle.
 */
using UnityEngine.UI;

public class ActivationToggle {

    private Toggle toggle;
    private Image crossImage;

    public ActivationToggle(System.Action<bool> OnToggleChange, Toggle toggle, Image crossImage, bool initialState) {
        this.toggle = toggle;
        this.crossImage = crossImage;

        toggle.onValueChanged.AddListener((bool value) => {
            OnToggleChange(value);
            SetToggle(value);
        });

        SetToggle(initialState);
    }

    public void SetToggle(bool value) {
        toggle.isOn = value;
        crossImage.enabled = !value;
    }
    public void ToggleActivationToggle(bool value) {
        Utils.AttemptEnableDisableGameObject(toggle.gameObject, value);
    }
}
