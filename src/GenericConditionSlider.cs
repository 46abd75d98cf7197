/*
 * Wraps a UI Slider and its caption found under a parent transform, fixing the range and
 * whole-number mode at construction. SetSlider then writes the value, the caption and a fill
 * colour derived from the value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GenericConditionSlider
{
    private readonly Slider slider;
    private readonly TextMeshProUGUI sliderText;
    private readonly Image sliderFillImage;

    public GenericConditionSlider(Transform parent, float min, float max, bool useWholeNumbers)
    {
        slider = parent.GetComponentInChildren<Slider>();
        sliderText = parent.Find("SliderText")
            .GetComponent<TextMeshProUGUI>();
        sliderText.color = DataPlaceholderColors.Instance.softBlack;
        sliderFillImage = slider.fillRect.GetComponent<Image>();
        slider.minValue = min;
        slider.maxValue = max;
        slider.wholeNumbers = useWholeNumbers;
    }

    /// <summary>
    /// The fill colour uses the value passed in, not the slider's clamped value, so a value past
    /// max still chooses its own colour.
    /// </summary>
    public void SetSlider(float value, string text)
    {
        slider.value = value;
        sliderText.text = text;
        sliderFillImage.color = DataPlaceholderColors.Instance.GetLightColorBasedOnSatisfactionValue(value);
    }

}
