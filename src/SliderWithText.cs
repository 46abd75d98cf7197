/*
 * Binds a UI Slider to the TextMeshPro label under its handle, so every value change runs the
 * given callbacks in order and then rewrites the label as prefix, scaled and rounded value,
 * suffix.
 */
using System;
using TMPro;
using UnityEngine.UI;

public class SliderWithText
{
    private Slider slider;
    private TextMeshProUGUI sliderText;
    private readonly float multiplier;
    private readonly float rounder;
    private string prefix;
    private string suffix;

    /// <summary>
    /// The label is refreshed after assignment, so it updates even when the value did not change.
    /// </summary>
    public float Value { get => slider.value; set { slider.value = value; SetText(); } }

    public SliderWithText(Slider newSlider, string prefix, string suffix, Action<float>[] actions, float multiplier, float rounder, float min, float max)
    {
        this.multiplier = multiplier;
        this.rounder = rounder;
        Initialize(newSlider, prefix, suffix, actions);

        slider.minValue = min;
        slider.maxValue = max;
    }

    public SliderWithText(Slider newSlider, string prefix, string suffix, Action<float>[] actions, float multiplier, float rounder)
    {
        this.multiplier = multiplier;
        this.rounder = rounder;
        Initialize(newSlider, prefix, suffix, actions);
    }

    /// <summary>
    /// rounder stays at its default 0 in this overload.
    /// </summary>
    public SliderWithText(Slider newSlider, string prefix, string suffix, Action<float>[] actions) 
    {
        multiplier = 1;
        Initialize(newSlider, prefix, suffix, actions);
    }

    private void Initialize(Slider newSlider, string prefix, string suffix, Action<float>[] actions) 
    {
        slider = newSlider;
        this.prefix = prefix;
        this.suffix = suffix;

        // The label must sit under handleRect; if none is found this is null and the first SetText
        // throws.
        sliderText = slider.handleRect.GetComponentInChildren<TextMeshProUGUI>();

        slider.onValueChanged.AddListener((arg0) => 
        {
            for (int i = 0; i < actions.Length; i++)
            {
                actions[i](arg0);
            }

            SetText();
        });
    }

    private void SetText() 
    {
        // E.g. Value 0.25 with multiplier 100 hands 25 to the rounding helper.
        sliderText.text = prefix + Utils.RoundToNearestGivenNumber(Value * multiplier, rounder) + suffix;
    }

    /// <summary>
    /// Skips scaling and rounding; the next value change overwrites this text.
    /// </summary>
    public void ForceSetText(string text)
    {
        sliderText.text = prefix + text + suffix;
    }
    public Slider GetSlider() => slider ?? null;
}
