/*
 * Wraps a UI Slider found under a root transform so it can serve as an on/off switch (values 0 and
 * 1) or as a plain integer slider. Each constructor finds and colors the slider parts and
 * registers one value-change callback. Clicking the handle flips the switch, and ToggleNoInvoke
 * sets the state without firing the stored callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GenericSliderToggleHandler
{
    public int Value
    {
        // The int cast truncates, so a slider value of 0.7 reads as 0.
        get => (int)slider.value;
        set => slider.value = value;
    }

    public bool Toggle
    {
        get => Value == 1;
        set => Value = value ? 1 : 0;
    }

    /// <summary>
    /// All listeners are removed before the write so the change raises no callback, and then both
    /// wrappers are added back. The null-conditional calls keep whichever callback was never set
    /// silent. Listeners added by other code are dropped as well.
    /// </summary>
    public bool ToggleNoInvoke
    {
        set
        {
            slider.onValueChanged.RemoveAllListeners();
            Value = value ? 1 : 0;
            slider.onValueChanged.AddListener(delegate { this.action?.Invoke(); });
            slider.onValueChanged.AddListener(delegate (float val) { this.floatAction?.Invoke(val); });
        }
    }

    public float MaxValue => slider.maxValue;

    public bool Interactable
    {
        get => slider.interactable;
        // The background color shows whether the slider is enabled: superLightGray when
        // interactable, veryLightGray when not.
        set
        {
            backgroundImage.color = value ?
                DataPlaceholderColors.Instance.superLightGray : DataPlaceholderColors.Instance.veryLightGray;
            slider.interactable = value;
        }
    }

    public Transform Transform { get; private set; }

    private Slider slider;
    private Image backgroundImage;
    private Image handleImage;
    private readonly Action action;
    private readonly Action<float> floatAction;

    public GenericSliderToggleHandler(Transform root, Action sliderOnValueChange, bool useFillRect = true)
    {
        Initialize(root, useFillRect, true);
        
        action = sliderOnValueChange;
        slider.onValueChanged.AddListener(delegate { this.action(); });

    }

    public GenericSliderToggleHandler(Transform root, Action<float> sliderOnValueChange, bool useFillRect = true)
    {
        Initialize(root, useFillRect, true);
        floatAction = sliderOnValueChange;
        slider.onValueChanged.AddListener(delegate (float value) { sliderOnValueChange(value); });
    }

    /// <summary>
    /// Expects children named Slider, Handle Slide Area/Handle, its Image, and Background. If one
    /// is missing, Find returns null and the GetComponent call on it throws.
    /// </summary>
    private void Initialize(Transform root, bool useFillRect, bool useClickToChange = true)
    {
        Transform = root;
        slider = root.Find("Slider").GetComponent<Slider>();
        var handle = slider.transform.Find("Handle Slide Area/Handle");
        // The handle must receive raycasts for the ClickHandler added below to get clicks.
        handle.GetComponent<Image>().raycastTarget = true;
        if (useClickToChange)
        {
            handle.gameObject.AddComponent<ClickHandler>().onClick = ToggleState;
        }

        if (useFillRect)
        {
            slider.fillRect.GetComponent<Image>().color = DataPlaceholderColors.Instance.lightGreen;
        }

        handleImage = slider.transform.Find("Handle Slide Area/Handle/Image").GetComponent<Image>();
        backgroundImage = slider.transform.Find("Background").GetComponent<Image>();
        backgroundImage.color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(Enums.Colors.superLightGray);
    }

    public void SetHandleImage(Sprite handleSprite, float rotation = 0)
    {
        handleImage.sprite = handleSprite;
        // Rotation is written only when it differs, compared against the handle image's world z
        // angle.
        if (!Mathf.Approximately(handleImage.transform.eulerAngles.z, rotation))
        {
            handleImage.transform.eulerAngles = new Vector3(0,0, rotation);
        }
    }

    public void ToggleGameObject(bool value)
    {
        Utils.AttemptEnableDisableGameObject(Transform.gameObject, value);
    }

    private void ToggleState()
    {
        // Only two-state sliders (max below 2) flip on click, and only while interactable. The
        // flip goes through Toggle, so the value-change callback fires.
        if (MaxValue < 2 && Interactable)
        {
            Toggle = !Toggle;
        }
    }
}
