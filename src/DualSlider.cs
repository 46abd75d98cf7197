/*
 * Combines two Unity sliders on one 0–1 track into a min/max range picker. leftSlider holds the
 * lower bound directly, while rightSlider stores the upper bound inverted, as 1 minus its value.
 * Each slider's listener clamps its own value so the handles stay at least a minimum gap apart,
 * snaps to steps of 1/divisions when divisions is set, and reports the result to a caller
 * callback. SetSliders installs the values, step, gap and callbacks; SetSliderValues moves the
 * handles without running the listeners, and Nudge re-runs both listeners afterward.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DualSlider : MonoBehaviour
{
    // For double slider with min and max values

    public Slider leftSlider;
    public Slider rightSlider;

    private Image leftBackground;
    private Image centerBackground;
    private Image rightBackground;

    /// <summary>
    /// Enum choices resolved into real colors through DataPlaceholderColors whenever Awake or
    /// SetColors runs.
    /// </summary>
    public Enums.Colors leftColor;
    public Enums.Colors centerColor;
    public Enums.Colors rightColor;

    public Sprite handleImageLeft = null;
    public Sprite handleImageRight = null;
    public bool reverseRightHandleIcon = false;

    public Enums.Colors handleColor;

    // Size of the handles
    public float handleSize = 1;

#pragma warning disable 414
    /// <summary>
    /// When nonzero, values snap to steps of 1/divisions and the gap below is counted in those
    /// steps; at zero there is no snapping and the gap is a raw fraction of the track.
    /// </summary>
    [HideInInspector]
    public float divisions = 0;
    [HideInInspector]
    public float minimumUnitsDistance = 0;
#pragma warning restore 414

    /// <summary>
    /// Set only inside SetSliderValues, where it makes both listeners return early.
    /// </summary>
    private bool disableCallback = false;

    private System.Action<float> leftCallback;
    private System.Action<float> rightCallback;

    private void Awake()
    {
        if (leftSlider == null || rightSlider == null)
        {
            Debug.LogError("Check connections in DoubleSlider!");
        }

        rightBackground = transform.Find("RightFillArea/RightFill").GetComponent<Image>();
        centerBackground = transform.Find("Background").GetComponent<Image>();
        leftBackground = transform.Find("LeftFillArea/LeftFill").GetComponent<Image>();

        rightBackground.color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(rightColor);
        centerBackground.color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(centerColor);
        leftBackground.color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(leftColor);

        SetColors();

        if (handleImageLeft != null)
        {
            leftSlider.handleRect.Find("Icon").GetComponent<Image>().sprite = handleImageLeft;
            leftSlider.handleRect.GetComponent<Image>().color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(handleColor);
        }
        if (handleImageRight != null)
        {
            rightSlider.handleRect.Find("Icon").GetComponent<Image>().sprite = handleImageRight;
            rightSlider.handleRect.GetComponent<Image>().color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(handleColor);
            // The reversed right icon is turned 180 degrees about the screen axis.
            if (reverseRightHandleIcon)
                rightSlider.handleRect.Find("Icon").rotation = Quaternion.Euler(0, 0, 180);
        }

        leftSlider.handleRect.localScale = Vector2.one * handleSize;
        rightSlider.handleRect.localScale = Vector2.one * handleSize;

        // Navigation is off so keyboard or gamepad input can't move the handles.
        leftSlider.navigation = new Navigation() { mode = Navigation.Mode.None };
        rightSlider.navigation = new Navigation() { mode = Navigation.Mode.None };

        leftSlider.onValueChanged.AddListener((float arg0) =>
        {
            if (disableCallback)
                return;

            // Writing the clamped value back fires this listener again when the value differs; the
            // second pass clamps to the same value and stops there.
            leftSlider.value = GetClampedValue(arg0, true);

            if (divisions != 0)
            {
                leftCallback?.Invoke(Utils.RoundToNearest(leftSlider.value, 1 / divisions));
            }
            else
            {
                leftCallback?.Invoke(leftSlider.value);
            }
        });

        rightSlider.onValueChanged.AddListener((float arg0) =>
        {
            if (disableCallback)
                return;

            rightSlider.value = GetClampedValue(arg0, false);

            if (divisions != 0)
            {
                // The right callback receives 1 minus the stored value, which is the upper bound
                // measured from the left end.
                rightCallback?.Invoke(Utils.RoundToNearest(1 - rightSlider.value, 1 / divisions));
            }
            else
            {
                rightCallback?.Invoke(1 - rightSlider.value);
            }

        });
    }

    /// <summary>
    /// Caps one handle so the two slider values plus the gap add up to at most 1. Example with
    /// maxValue 1, divisions 0 and gap 0.1: if rightSlider.value is 0.3 (upper bound 0.7), a left
    /// request of 0.65 is first kept under 1 - 0.3 = 0.7, then capped at 1 - 0.3 - 0.1 = 0.6.
    /// </summary>
    private float GetClampedValue(float value, bool left)
    {
        float returnValue;
        if (left)
        {
            if (divisions != 0)
            {
                returnValue = Utils.RoundToNearest(Utils.Clamp(value, leftSlider.minValue, rightSlider.maxValue - rightSlider.value), 1 / divisions);
                // With divisions 10 and a gap of 2, the cap becomes 1 - right - 0.2 and is applied
                // after snapping.
                returnValue = Utils.Clamp(returnValue, 0, 1 - rightSlider.value - minimumUnitsDistance / divisions);
            }
            else
            {
                returnValue = Utils.Clamp(value, leftSlider.minValue, rightSlider.maxValue - rightSlider.value);
                returnValue = Utils.Clamp(returnValue, 0, 1 - rightSlider.value - minimumUnitsDistance);
            }
            return returnValue;
        }

        // right
        if (divisions != 0)
        {
            returnValue = Utils.RoundToNearest(Utils.Clamp(value, rightSlider.minValue, leftSlider.maxValue - leftSlider.value), 1 / divisions);
            returnValue = Utils.Clamp(returnValue, 0, 1 - leftSlider.value - minimumUnitsDistance / divisions);
        }
        else
        {
            returnValue = Utils.Clamp(value, rightSlider.minValue, leftSlider.maxValue - leftSlider.value);
            returnValue = Utils.Clamp(returnValue, 0, 1 - leftSlider.value - minimumUnitsDistance);
        }
        return returnValue;
    }

    public void SetSliders(float leftValue, float rightValue, Action<float> leftCallback, System.Action<float> rightCallback, float divisions, float distance)
    {
        leftSlider.value = leftValue;
        // The right slider gets the inverted value; an upper bound of 0.8 is stored as 0.2.
        rightSlider.value = 1 - rightValue;
        // Reapply the left value so it is clamped against the new right value.
        leftSlider.value = leftValue;
        // These settings are stored after the values above, so those assignments are clamped and
        // reported with the divisions, gap and callbacks from before this call.
        this.divisions = divisions;
        minimumUnitsDistance = distance;
        this.leftCallback = leftCallback;
        this.rightCallback = rightCallback;
    }

    public void SetSliderValues(float leftValue, float rightValue, bool noCallback = true)
    {
        // With noCallback true, the listeners return early, so these values are neither clamped
        // nor reported.
        disableCallback = noCallback;
        leftSlider.value = leftValue;
        rightSlider.value = 1 - rightValue;
        disableCallback = false;
    }

    // Use this after setting the sliders from elsewhere to re-run the value callbacks
    public void Nudge()
    {
        // Invoking onValueChanged directly runs the clamp-and-report logic on the current values.
        leftSlider.onValueChanged.Invoke(leftSlider.value);
        rightSlider.onValueChanged.Invoke(rightSlider.value);
    }

    // USED FOR RUNTIME COLOR CHANGE
    public void SetColors()
    {
        rightBackground.color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(rightColor);
        centerBackground.color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(centerColor);
        leftBackground.color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(leftColor);
    }

    [ExecuteInEditMode]
    public void SetColorsEditor()
    {
        // Looks up the images directly instead of using the cached fields, which are only set in
        // Awake.
        transform.Find("RightFillArea/RightFill").GetComponent<Image>().color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(rightColor);
        transform.Find("Background").GetComponent<Image>().color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(centerColor);
        transform.Find("LeftFillArea/LeftFill").GetComponent<Image>().color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(leftColor);
    }
}
