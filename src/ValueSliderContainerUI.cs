using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ValueSliderContainerUI : MonoBehaviour
{

    public Enums.SliderType sliderType;

    public Enums.SliderValueType sliderValueType;

    public bool reverseScale;
    public bool altenrativeLimitValues;
    private float currentValue;

    private Slider slider;
    private TextMeshProUGUI sliderValueText;

    public bool isSalarySlider;
    public bool isBonusSlider;

    public float roundValue;
    public int decimals;
    public bool disregardText;

    /// <summary>
    /// Gets/sets the current value of the slider
    /// </summary>
    /// <value></value>
    public float Value
    {
        get => slider.value;
        set => slider.value = value;
    }

    /// <summary>
    /// Gets/sets the current interactable state of the slider
    /// </summary>
    /// <value></value>
    public bool Interactable
    {
        get => slider.interactable;
        set => slider.interactable = value;
    }

    /// <summary>
    /// Sets the max value of the slider
    /// </summary>
    /// <value></value>
    public float MaxValue
    {
        set => slider.maxValue = value;
    }

    /// <summary>
    /// Gets the on value changed event.
    /// </summary>
    /// <value></value>
    public Slider.SliderEvent OnValueChanged {
        get => slider.onValueChanged;
    }

    // Use this for initialization
    void Awake()
    {
        slider = transform.Find("Slider").GetComponent<Slider>();
        // Navigation is turned off so keyboard or controller focus never moves onto this slider.
        slider.navigation = new Navigation
        {
            mode = Navigation.Mode.None
        };

        // When disregardText is set there is no text reference, and only the TimeSlider branch
        // and the integer colour update check for that; the other branches would fail on null.
        if (!disregardText) {
            sliderValueText = transform.Find("SliderValueDisplay/SliderValueText").GetComponent<TextMeshProUGUI>();
        }

        slider.onValueChanged.AddListener((value) => {
            RoundValueChanged(value);
            UpdateContainer();
        });
    }

    /// <summary>
    /// Executes if the round value chanes.
    /// </summary>
    public void RoundValueChanged(float value) {
        if(roundValue > 0) {
            // Setting slider.value again fires onValueChanged, but the rounded value rounds to
            // itself, so the recursion stops after one more call.
            slider.value = Utils.RoundToNearestGivenNumber(value, roundValue);
        }
    }
    
    /// <summary>
    /// Update the container slider values based on the enum types (MoneyType/TimeType) and the limi
    /// </summary>
    public void UpdateContainer()
    {
        DataPlaceholderColors dataPlaceholderColors = DataPlaceholderColors.Instance;

        // Save the current value
        currentValue = slider.value;

        // Get the correct type of value that we'll show in the text
        switch (sliderValueType)
        {
            case Enums.SliderValueType.Integer:

                switch (sliderType)
                {
                    // If it's a money, show +-K/M
                    case Enums.SliderType.MoneySlider:
                        sliderValueText.text = Utils.GetCurrencyFormat(currentValue, "C" + decimals);
                        break;

                    // If it's time, show the localized hours
                    case Enums.SliderType.TimeSlider:
                        if(!disregardText) {
                            // Values greater than 1 use the plural key, so exactly 1 or less is
                            // singular.
                            sliderValueText.text = currentValue > 1 ? LocalizationManager.GetLocalizedValueVariables("generic.key.plural-hour", currentValue.ToString("N" + decimals)) : LocalizationManager.GetLocalizedValueVariables("generic.key.hour", currentValue.ToString("N" + decimals));
                        }
                        break;
                }

                // Without a text reference there is no colour to update
                if (disregardText) break;

                // Reverses the colors if it's maintenance
                if (!reverseScale)
                {
                    // Check and change the color if from the -100 to 0 green
                    if (currentValue <= slider.maxValue * (altenrativeLimitValues ? 0.25f : 0.5f))
                    {
                        sliderValueText.color = dataPlaceholderColors.lightGreen;
                        break;
                    }
                    // This will represent 2 - 3.66m values which is orange
                    if (currentValue > slider.maxValue * (altenrativeLimitValues ? 0.25f : 0.5f) && currentValue <= slider.maxValue * 0.75f)
                    {
                        sliderValueText.color = dataPlaceholderColors.orange;
                        break;
                    }
                    // From 3.67m to 5m, clamps at red
                    if (currentValue > slider.maxValue * 0.75f)
                    {
                        sliderValueText.color = dataPlaceholderColors.lightRed;
                        break;
                    }
                }
                else
                {
                    // When the relation is inverted
                    // Check and change the color if from the 180 to 40 green
                    if (currentValue >= slider.maxValue * 0.5f)
                    {
                        sliderValueText.color = dataPlaceholderColors.lightGreen;
                        break;
                    }
                    // This will represent 74-100 values which is orange
                    if (currentValue < slider.maxValue * 0.5f && currentValue >= slider.maxValue * 0.25f)
                    {
                        sliderValueText.color = dataPlaceholderColors.orange;
                        break;
                    }
                    // From 22 to 0, clamps at red
                    if (currentValue < slider.maxValue * 0.25f)
                    {
                        sliderValueText.color = dataPlaceholderColors.lightRed;
                        break;
                    }
                }

                // The breaks inside the colour checks leave the switch, so each colour is set only
                // once.
                break;

            case Enums.SliderValueType.Percent:
                // The band from -0.5 to 0.5 is taken as neutral zero and shown in white. Because
                // of the strict comparisons, exactly ±0.5 matches no branch and leaves the text
                // unchanged.
                if (currentValue < -0.5f)
                {
                    sliderValueText.text = currentValue.ToString("P1");
                    sliderValueText.color = reverseScale ? dataPlaceholderColors.lightRed : dataPlaceholderColors.lightGreen;
                }
                else if (currentValue > 0.5f)
                {
                    sliderValueText.text = "+" + currentValue.ToString("P1");

                    if (!reverseScale)
                    {
                        // Values above 0.5 are compared against 25 here, on the same scale as the
                        // P1 display, where 25 shows as 2500%.
                        if (currentValue <= 25)
                        {
                            // Orange
                            sliderValueText.color = dataPlaceholderColors.orange;
                        }
                        else if (currentValue > 25)
                        {
                            sliderValueText.color = dataPlaceholderColors.lightRed;
                        }
                    }
                    else
                    {
                        if (currentValue >= 25)
                        {
                            sliderValueText.color = dataPlaceholderColors.lightGreen;
                        }
                        else if (currentValue < 25)
                        {
                            sliderValueText.color = dataPlaceholderColors.orange;
                        }
                    }

                }
                // Check if the value is within 0.5 above or below, 0, if so, just change it to 0 and show white colored.
                if (currentValue < 0.5f && currentValue > -0.5f)
                {
                    currentValue = 0;
                    sliderValueText.text = "+/-   " + currentValue.ToString("P1");
                    sliderValueText.color = Color.white;
                }
                break;

            case Enums.SliderValueType.AltPercent:
                sliderValueText.text = "+" + currentValue.ToString("P1");

                // Used for union, raising the difficulty and chances of false in union.
                if (currentValue < slider.maxValue * 0.5f) {
                    sliderValueText.color = dataPlaceholderColors.lightGreen;
                } else if (currentValue < slider.maxValue * 0.75f) {
                    sliderValueText.color = dataPlaceholderColors.orange;
                } else {
                    sliderValueText.color = dataPlaceholderColors.lightRed;
                }
                break;
            default:
                break;
        }
    }
}
