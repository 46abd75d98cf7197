using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Very simple slider script for a slider that before showed dots.
/// </summary>
public class ToggleSliderHandler : MonoBehaviour
{

    public IconData[] sliderHandleIconsData;

    public Slider slider;

    private Image sliderHandleIcon;
    private Image sliderBackgroundImage;


    /// <summary>
    /// Get/set the value of the slider option
    /// </summary>
    /// <value></value>
    public int Value
    {
        get => (int)slider.value;
        set => slider.value = value;
    }

    /// <summary>
    /// Get/set the interactibility of the slider
    /// </summary>
    /// <value></value>
    public bool Interactable
    {
        get => slider.interactable;
        set => slider.interactable = value;
    }

    private void Awake()
    {
        slider = transform.GetComponent<Slider>();
        // The handle needs a child named "Icon", and the fill rect needs an Image.
        sliderHandleIcon = slider.handleRect.Find("Icon").GetComponent<Image>();
        sliderBackgroundImage = slider.fillRect.GetComponent<Image>();
        
        // Runs once at start so the icon matches the initial value before any change happens.
        UpdateHandleIcon();

        slider.onValueChanged.AddListener((v) => {
            UpdateHandleIcon();
        });
    }

    /// <summary>
    /// Set the action when the slider changes its value, will simulate the buttons in the toggler.
    /// </summary>
    /// <param name="sliderOnValueChangeAction"></param>
    public void SetToggleSliderAction(Action sliderOnValueChangeAction)
    {
        // Adds a listener each time it is called, so calling it twice makes the action run twice
        // per change.
        slider.onValueChanged.AddListener((v) => {
            sliderOnValueChangeAction();
        });
    }

    /// <summary>
    /// Update the icon and background colors of the slider as necessary for accessibility.
    /// </summary>
    private void UpdateHandleIcon() {
        // The slider value is truncated to an integer and used as an index, so the icon array
        // needs an entry for every whole value from 0 to maxValue.
        sliderHandleIcon.sprite = sliderHandleIconsData[Value].sprite;
        sliderHandleIcon.color = sliderHandleIconsData[Value].color;
        sliderBackgroundImage.color = sliderHandleIconsData[Value].backgroundColor;
    }
}
