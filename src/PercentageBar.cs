/*
 * Shows a value on a UI slider with a percentage label and a fill colour that moves between green,
 * orange and red. Initialize caches the slider parts and must run before SetValues or UpdateValue.
 * Those two store the value, write the label, move the slider and recolour it through UpdateBar.
 * Dragging the slider rounds it through RoundValueChanged, while the colour always follows the
 * value last passed in, held in tempValue.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PercentageBar : MonoBehaviour
{
    Enums.SliderValueType sliderValueType;
    bool reverseScale;
    float roundValue;
    string valueStringPrefix;

    Slider slider;
    TextMeshProUGUI sliderText;
    Image sliderFillArea;

    /// <summary>
    /// Last value handed to SetValues or UpdateValue; UpdateBar colours from this and not from
    /// slider.value, so a drag alone does not change the colour.
    /// </summary>
    float tempValue;

    public void Initialize()
    {
        slider = transform.Find("Slider").GetComponent<Slider>();
        sliderText = slider.transform.Find("SliderText").GetComponent<TextMeshProUGUI>();
        sliderFillArea = slider.fillRect.GetComponent<Image>();

        // Assigning slider.value inside this listener raises onValueChanged again only when
        // rounding changed the value, and that second pass rounds to the same number and stops.
        slider.onValueChanged.AddListener(delegate
        {
            RoundValueChanged();
            UpdateBar();
        });
    }

    public void SetValues(Enums.SliderValueType sliderValueType, bool reverseScale, float roundValue, string valueStringPrefix, float value)
    {
        this.sliderValueType = sliderValueType;
        this.reverseScale = reverseScale;
        this.roundValue = roundValue;
        this.valueStringPrefix = valueStringPrefix;

        // tempValue is set before slider.value because that assignment can fire the listener
        // above, whose UpdateBar call reads tempValue.
        tempValue = value;
        // Integer values are divided by maxValue before the P0 format, so 30 with a maxValue of 40
        // shows as 75 percent; Percent values are formatted as given, so 0.42 shows as 42 percent.
        sliderText.text = valueStringPrefix + " " + (sliderValueType == Enums.SliderValueType.Integer ? value / slider.maxValue : value).ToString("P0");
        slider.value = value;

        UpdateBar();
    }

    public void RoundValueChanged()
    {
        // A roundValue of zero or less turns rounding off.
        if (roundValue > 0)
        {
            slider.value = Utils.RoundToNearestGivenNumber(slider.value, roundValue);
        }
    }

    public void UpdateBar()
    {
        DataPlaceholderColors colorPlaceholder = SingletonNonDestroy<DataPlaceholderColors>.Instance;
        switch (sliderValueType)
        {
            case Enums.SliderValueType.Percent:
                // With maxValue 1, a value below 0.25 is lightGreen, up to 0.75 is orange and
                // above that is lightRed; reverseScale gives lightRed below 0.25, orange below
                // 0.75 and lightGreen from 0.75. A value exactly at 0.25 matches neither branch
                // and keeps the previous colour.
                if (tempValue < slider.maxValue * 0.25f)
                {
                    sliderFillArea.color = reverseScale ? colorPlaceholder.lightRed : colorPlaceholder.lightGreen;
                }
                else if (tempValue > slider.maxValue * 0.25f)
                {
                    if (!reverseScale)
                    {
                        if (tempValue <= slider.maxValue * 0.75f)
                        {
                            sliderFillArea.color = colorPlaceholder.orange;
                        }
                        else if (tempValue > slider.maxValue * 0.75f)
                        {
                            sliderFillArea.color = colorPlaceholder.lightRed;
                        }
                    }
                    else
                    {
                        if (tempValue >= slider.maxValue * 0.75f)
                        {
                            sliderFillArea.color = colorPlaceholder.lightGreen;
                        }
                        else if (tempValue < slider.maxValue * 0.75f)
                        {
                            sliderFillArea.color = colorPlaceholder.orange;
                        }
                    }

                }
                break;

            case Enums.SliderValueType.Integer:
                // With maxValue 100 and no reverse, 50 or less is lightGreen, up to 75 is orange
                // and above 75 is lightRed; when reversed, 50 or more is lightGreen, 25 to below
                // 50 is orange and below 25 is lightRed.
                if (!reverseScale)
                {
                    if (tempValue <= slider.maxValue * 0.5f)
                    {
                        sliderFillArea.color = colorPlaceholder.lightGreen;
                    }
                    else if (tempValue > slider.maxValue * 0.5f && tempValue <= slider.maxValue * 0.75f)
                    {
                        sliderFillArea.color = colorPlaceholder.orange;
                    }
                    else if (tempValue > slider.maxValue * 0.75f)
                    {
                        sliderFillArea.color = colorPlaceholder.lightRed;
                    }
                }
                else
                {
                    if (tempValue >= slider.maxValue * 0.5f)
                    {
                        sliderFillArea.color = colorPlaceholder.lightGreen;
                    }
                    else if (tempValue < slider.maxValue * 0.5f && tempValue >= slider.maxValue * 0.25f)
                    {
                        sliderFillArea.color = colorPlaceholder.orange;
                    }
                    else if (tempValue < slider.maxValue * 0.25f)
                    {
                        sliderFillArea.color = colorPlaceholder.lightRed;
                    }
                }
                break;
        }
    }

    public void UpdateValue(float value)
    {
        tempValue = value;
        sliderText.text = valueStringPrefix + " " + (sliderValueType == Enums.SliderValueType.Integer ? value / slider.maxValue : value).ToString("P0");
        slider.value = value;

        UpdateBar();
    }

    public void ToggleProcessBar(bool value)
    {
        gameObject.SetActive(value);
    }

}
