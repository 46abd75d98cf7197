/*
 * Drives a union negotiation panel where a slider sets a salary increase offer, and a second
 * slider shows the resulting acceptance chance. Initialize must run first: it finds the child
 * texts and sliders by path, hooks SliderCallback to the negotiation slider, and hides both the
 * stamp and the panel. SetUnionPanelValues resets the offer to zero and fills in the localized
 * messages. Each offer change goes through SliderCallback into CalculateProbability, which updates
 * Chance and SalaryIncrease. SetOfferState then stamps the result as accepted or declined.
 */
using TMPro;
using UnityEngine;

public class UnionPanelUI : MonoBehaviour
{
    private TextMeshProUGUI message1;
    private TextMeshProUGUI message2;
    private TextMeshProUGUI message3;
    private GenericSlider negotiationSlider;
    private TextMeshProUGUI offerValueText;
    private GenericSlider probabilitySlider;
    private TextMeshProUGUI probabilityValueText;

    /// <summary>
    /// Top of the offer range; CalculateProbability maps 0 to 0.1 onto 0 to 1 before evaluating the
    /// curve.
    /// </summary>
    private const float MAX_PERCENTAGE = 0.1f;

    private TextMeshProUGUI stempel;

    public void Initialize()
    {
        message1 = transform.Find("Message1").GetComponent<TextMeshProUGUI>();
        message2 = transform.Find("Message2").GetComponent<TextMeshProUGUI>();
        message3 = transform.Find("Message3").GetComponent<TextMeshProUGUI>();
        
        negotiationSlider = transform.Find("SliderContainer").GetComponentInChildren<GenericSlider>(true);
        negotiationSlider.SetSlider(0, SliderCallback, 200, 0, MAX_PERCENTAGE);
        offerValueText = transform.Find("SliderContainer/OfferValue").GetComponent<TextMeshProUGUI>();
        
        probabilitySlider = transform.Find("ProbabilityContainer").GetComponentInChildren<GenericSlider>(true);
        probabilitySlider.SetSlider(0, null, 0, 0, 1);
        probabilityValueText = transform.Find("ProbabilityContainer/ProbabilityValue").GetComponent<TextMeshProUGUI>();
        
        stempel = transform.Find("Stempel").GetComponent<TextMeshProUGUI>();
        Utils.AttemptEnableDisableGameObject(stempel.gameObject, false);

        // The panel itself starts hidden, as does the stamp above.
        Utils.AttemptEnableDisableGameObject(transform.gameObject, false);
    }

    public void SetUnionPanelValues()
    {
        // Get HEX of colors.
        string colorHappy = ColorUtility.ToHtmlStringRGBA(DataPlaceholderColors.Instance.darkGreen);
        string colorAngry = ColorUtility.ToHtmlStringRGBA(DataPlaceholderColors.Instance.red);

        message1.text = LocalizationManager.GetLocalizedValue("UnionPanelUI.cs.key.0") + "\n\n";
        Utils.AttemptEnableDisableGameObject(stempel.gameObject, false);

        negotiationSlider.SetSliderValue(0, true);
        // The callback is invoked directly so the offer text, SalaryIncrease and Chance are
        // refreshed for the zeroed slider.
        SliderCallback(0);

        message2.text = $"{LocalizationManager.GetLocalizedValueVariables("UnionPanelUI.cs.key.2", colorHappy)}\n\n" +
                        $"{LocalizationManager.GetLocalizedValueVariables("UnionPanelUI.cs.key.3", colorAngry)}\n\n" +
                        LocalizationManager.GetLocalizedValue("UnionPanelUI.cs.key.1");
        message3.text = LocalizationManager.GetLocalizedValue("UnionPanelUI.cs.key.4");
    }

    private void SliderCallback(float value)
    {
        negotiationSlider.SetSliderValue(value, false);
        SalaryIncrease = value;
        // Example: 0.05 gets a "+" prefix and one decimal, showing 5.0%; zero gets no sign.
        offerValueText.text = (value > 0 ? "+" : "") + SalaryIncrease.ToString("P1");
        CalculateProbability(SalaryIncrease);
    }

    private void CalculateProbability(float value)
    {
        float unionRelationsModifier = ProgressionManager.Instance.GetStaticModifier(Enums.SpecificProjectType.UnionRelations);
        
        // Map and clamp the values to a 0-1 range.
        value = Utils.Map(value, 0, MAX_PERCENTAGE, 0, 1);
        // Average happiness 0 maps to 7 and 0.5 maps to 4; the result is the last argument passed
        // to CalculateSigmaoidal.
        float initialProbability = Utils.Map(AirportController.Instance.GetAverageEmployeeHappiness(), 0f, 0.5f, 7f, 4f);
        
        // Case when there is a bonus for the relationship with union, besides the first loop (0%) the chance would be zero.
        if (unionRelationsModifier > 1)
        {
            // Example: value 0.5 with modifier 1.2 gives bonusValue 0.6 and bonusDifference 0.1,
            // so the curve is evaluated at 0.6.
            float bonusValue = value * unionRelationsModifier;
            float bonusDifference = bonusValue - value;
            
            // The curve result is clamped to 0 to 1 because it is shown as a percentage and set on
            // the probability slider.
            Chance = Utils.Clamp(Utils.CalculateSigmaoidal(value + bonusDifference, 1, 1, 11, initialProbability), 0, 1);
            probabilityValueText.text = Chance.ToString("P0");
            if (value != 0)
            {
                // The shown bonus is bonusValue / value − 1, which equals the modifier minus one,
                // e.g. 1.2 shows +20%; skipped at zero to avoid dividing by zero.
                probabilityValueText.text += $"( +{(((bonusValue / value) - 1f)).ToString("P0")})";
            }
            probabilitySlider.SetSliderValue(Chance, true);
            return;
        }
        Chance = Utils.Clamp(Utils.CalculateSigmaoidal(value, 1, 1, 11, initialProbability), 0, 1);
        
        probabilityValueText.text = Chance.ToString("P0");
        probabilitySlider.SetSliderValue(Chance, true);
    }

    public void SetOfferState(bool status)
    {
        Utils.AttemptEnableDisableGameObject(stempel.gameObject, true);
        AudioController.Instance.PlayAudio(Enums.AudioClip.StampDocument, false, 1, 1);
        // The stamp reads as the localized accepted or declined word in square brackets, tinted
        // dark green or red.
        stempel.text = "[";
        if (status)
        {
            stempel.color = DataPlaceholderColors.Instance.darkGreen;
            stempel.text += LocalizationManager.GetLocalizedValue("generic.key.accepted");
        }
        else {
            stempel.color = DataPlaceholderColors.Instance.red;
            stempel.text += LocalizationManager.GetLocalizedValue("generic.key.declined");
        }

        stempel.text += "]";
    }

    /// <summary>
    /// Last computed acceptance chance, between 0 and 1; set only in CalculateProbability.
    /// </summary>
    public float Chance { get; private set; }

    /// <summary>
    /// Last offered increase as a fraction, e.g. 0.05 for 5%; set only in SliderCallback.
    /// </summary>
    public float SalaryIncrease { get; private set; }
}
