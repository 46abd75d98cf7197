/*
 * Splits aircraft sizes three ways using two sliders: the small and large shares are set directly,
 * and the medium share is whatever remains. Awake checks the links, colours the slider parts and
 * icons from the shared DataPlaceholderColors instance, and wires both sliders so each change is
 * clamped against the other and then relabelled.
 */
using UnityEngine;
using UnityEngine.UI;

public class AircraftSizeSliderHandler : MonoBehaviour
{
    // LINK THESE
    public Slider smallSlider;
    public Slider largeSlider;
    public Text smallAircraftText;
    public Text mediumAircraftText;
    public Text largeAircraftText;


    private void Awake()
    {
        // A missing link is only logged, and Awake carries on, so a null reference still fails
        // further down.
        if (smallSlider == null ||
            largeSlider == null ||
            smallAircraftText == null ||
            mediumAircraftText == null ||
            largeAircraftText == null)
        {
            Debug.LogError("Check connections in AircraftSizeSliderHandler!");
        }

        //background and fillareas need to be swapped here since mysteriously ordering in update callback got messed up somehow
        transform
            .Find("Slider")
                .Find("Background")
                    .GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.
                                                        Instance.MediumStandUIColor;
        transform
            .Find("Slider")
                .Find("Background")
                    .GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.
                                                        Instance.MediumStandUIColor;
        // FillArea1 takes the large colour and FillArea2 the small colour, with Background showing
        // the medium colour. The child names must match the hierarchy, or Find returns null and
        // the chain throws.
        transform
            .Find("Slider")
                .Find("FillArea1")
                .Find("Fill")
                    .GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.
                                                        Instance.LargeStandUIColor;
        transform
            .Find("Slider")
                .Find("FillArea2")
                    .Find("Fill")
                        .GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.
                                                        Instance.SmallStandUIColor;

        smallAircraftText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack;
        transform
            .Find("SmallAircraft")
                .GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.SmallStandUIColor;
        mediumAircraftText.color =   SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack;
        transform
            .Find("MediumAircraft")
                .GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.MediumStandUIColor;
        largeAircraftText.color =  SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack;
        transform
            .Find("LargeAircraft")
                .GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.LargeStandUIColor;

        // Both listeners clamp first so that the labels and StoreSliderInfo see the bounded value,
        // and the flag tells which slider moved.
        smallSlider.onValueChanged.AddListener((float arg0) =>
        {
            ClampSliders(arg0, true);

            CalculatePercentage();
            StoreSliderInfo(true);
        });

        largeSlider.onValueChanged.AddListener((float arg0) =>
        {
            ClampSliders(arg0, false);

            CalculatePercentage();
            StoreSliderInfo(false);
        });

        CalculatePercentage();
    }

    private void CalculatePercentage()
    {
        // "P0" multiplies by 100 and rounds, so a slider value of 0.05 becomes 0.5 and shows as 50
        // %. Medium is smallSlider.maxValue minus both slider values.
        smallAircraftText.text = (smallSlider.value * 10).ToString("P0");
        mediumAircraftText.text = ((smallSlider.maxValue - smallSlider.value - largeSlider.value) * 10).ToString("P0");
        largeAircraftText.text = (largeSlider.value * 10).ToString("P0");
    }

    /// <summary>
    /// The moved slider is bounded between 0 and the other slider's maxValue minus its current
    /// value. Assigning the bounded value raises onValueChanged again, and that nested call gives
    /// the same value, so it settles.
    /// </summary>
    private void ClampSliders(float value, bool small)
    {
        if (small)
        {
            smallSlider.value = Utils.Clamp(value, 0f, largeSlider.maxValue - largeSlider.value);
        }
        else
        {
            largeSlider.value = Utils.Clamp(value, 0f, smallSlider.maxValue - smallSlider.value);
        }
    }

    public void SetSliders(AirportData airportData)
    {
    }

    private void StoreSliderInfo(bool small)
    {
    }
}
