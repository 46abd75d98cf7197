/*
 * Wraps a UI Slider to add colour theming, optional step rounding, a centre fill, a second dual
 * fill bar, a handle icon and positioning by pointer x. Awake caches the images and installs one
 * onValueChanged listener. That listener snaps the value, forwards it to the callback set by
 * SetSlider only when it differs from the last reported value, and refreshes the centre fill.
 * SetSliderValue can silence that callback by raising disableCallback around the assignment.
 * Clicks and drags map screen x across the width to a value and go through SetSliderValue with the
 * callback on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GenericSlider : MonoBehaviour, IPointerClickHandler, IDragHandler
{
    [Header("Generic")]
    public Slider slider;
    private Image fill;
    private Image background;
    public Enums.Colors fillColor;
    public Enums.Colors backgroundColor;
    public Sprite handleImage;
    public Enums.Colors handleColor;

    [Space(5)][Header("Center Slider")]
    public bool useCenterSlider;
    public Image centerSliderFill;
    public Enums.Colors centerSliderColor;

    [Space(5)][Header("Dual Slider")]
    public bool useDualSliderSlider;
    public Image dualSliderFill;
    public Enums.Colors dualSliderColor;

    [Space(5)][Header("Handle")]
    public bool hasHandle = true;

    [Space(5)][Header("Audio")]
    public bool emitSound;
    public Enums.AudioClip sound;
    public float pitchStart = 1;
    public bool sliderValueAsPitchModifier;

    [HideInInspector]
    public float divisions;

    private float width;
    private bool disableCallback = false;
    private float oldValue;

    public bool isInteractable = true;

    private Action<float> callback;

    void Awake()
    {
        if (slider == null)
        {
            Debug.LogError("Check connections in GenericSlider!");
        }
        if (useCenterSlider && centerSliderFill == null)
        {
            // A centre slider without its fill image is switched off here, so RefreshSlider never
            // reaches for it.
            useCenterSlider = false;
        }
        background = transform.Find("Background").GetComponent<Image>();
        fill = transform.Find("FillArea/Fill").GetComponent<Image>();
        // Width is read once; later size changes do not reach the fill or pointer maths.
        width = GetComponent<RectTransform>().sizeDelta.x;
        SetColors();

        if (hasHandle && handleImage != null)
        {
            slider.handleRect.Find("Icon").GetComponent<Image>().sprite = handleImage;
            slider.handleRect.GetComponent<Image>().color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(handleColor);
        }

        slider.onValueChanged.AddListener((value)=> {
            // With callbacks silenced the raw value is only remembered, so a later real change to
            // the same value does not fire.
            if (disableCallback)
            {
                oldValue = value;
                return;
            }

            // Assigning slider.value inside its own listener can re-enter this handler with the
            // snapped value; the oldValue check keeps the callback to one call per change.
            slider.value = GetClampedValue(value);
            if(slider.value != oldValue)
            {
                oldValue = slider.value;
                callback?.Invoke(slider.value);
            }
            RefreshSlider();
        });
    }


    /// <summary>
    /// Below the range midpoint the centre fill width is Lerp(width, 0, value), with the value
    /// itself as the 0..1 factor; at or above it the width is zero. For a 0..1 slider 200 wide,
    /// 0.25 gives 150.
    /// </summary>
    private void RefreshSlider()
    {
        if (useCenterSlider)
        {
            var middle = Mathf.Lerp(slider.minValue, slider.maxValue, 0.5f);
            var centerSliderFillRectTrans = centerSliderFill.GetComponent<RectTransform>();
            if (slider.value < middle)
            {
                centerSliderFillRectTrans.sizeDelta = new Vector2(Mathf.Lerp(width, 0, slider.value), centerSliderFillRectTrans.sizeDelta.y);
            }
            else
            {
                centerSliderFillRectTrans.sizeDelta = new Vector2(0, centerSliderFillRectTrans.sizeDelta.y);
            }
        }
    }


    private float GetClampedValue(float value)
    {
        float result;

        // The value goes to Utils.RoundToNearest with step 1 / divisions, 0.25 for divisions 4;
        // zero skips rounding and avoids dividing by zero.
        if (divisions != 0)
        {
            result = Utils.RoundToNearest(Utils.Clamp(value, slider.minValue, slider.maxValue), (1 / divisions));
        }
        else
        {
            result = Utils.Clamp(value, slider.minValue, slider.maxValue);
        }

        return result;
    }


    public void SetSlider(float value, Action<float> callback, float divisions = 0)
    {
        // The value is set before the new callback and divisions are stored, so any onValueChanged
        // it raises goes to the previous callback with the old divisions.
        slider.value = value;
        this.divisions = divisions;
        this.callback = callback;
    }

    public void SetSlider(float value, Action<float> callback, float divisions, float min, float max)
    {
        slider.minValue = min;
        slider.maxValue = max;
        slider.value = value;
        this.divisions = divisions;
        this.callback = callback;
        RefreshSlider();
    }


    public void SetSliderValue(float leftValue, bool noCallback = true)
    {
        // The silencing lasts only for this assignment; passing false lets the callback fire, as
        // pointer input does.
        disableCallback = noCallback;
        slider.value = GetClampedValue(leftValue);
        disableCallback = false;

        if (emitSound)
        {
            // Pitch is pitchStart plus the requested value before clamping, so with pitchStart 1 a
            // value of 0.5 plays at 1.5.
            Singleton<AudioController>.Instance.PlayAudio(sound, false, 0.6f, pitchStart + leftValue, false);
        }

        RefreshSlider();
    }

    
    public void SetColors()
    {
        background.color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(backgroundColor);
        fill.color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(fillColor);

        if(centerSliderFill != null)
        {
            centerSliderFill.color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(centerSliderColor);
        }
    }

    public void SetDualSlider(float value01)
    {
        if (useDualSliderSlider)
        {
            RectTransform dualFillRect = dualSliderFill.GetComponent<RectTransform>();
            // value01 is mapped into the slider range, and the result is then used as a 0..1
            // factor on width; on a 0..1 slider 200 wide, 0.3 gives a 60-wide fill.
            float normalizedLocation = Mathf.Lerp(slider.minValue, slider.maxValue, value01);
            dualFillRect.sizeDelta = new Vector2(Mathf.Lerp(0, width, normalizedLocation),
                dualFillRect.sizeDelta.y);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isInteractable)
        {
            SliderOnSlider(eventData.position.x);
        }
    }


    public void OnDrag(PointerEventData eventData)
    {
        if (isInteractable)
        {
            SliderOnSlider(eventData.position.x);
        }
    }

    private void SliderOnSlider(float mouseX)
    {
        // Span is taken as position ± half the width, which assumes the pivot is centred. t outside 0..1 is
        // clamped by Lerp.
        float s = transform.position.x - width / 2f;
        float e = transform.position.x + width / 2f;
        // With the slider centred at x 500 and 200 wide, a pointer at 450 gives t 0.25, a quarter
        // of the way from min to max.
        float t = (mouseX - s) / ((e - s));
        float v = Mathf.Lerp(slider.minValue, slider.maxValue, t);
        SetSliderValue(v, false);
    }
}
