/*
 * Binds one negotiation value to a slider. It shows the label, the formatted offer and the
 * difference text, and calls back on each slider move. Moves change only the local sliderValue.
 * SetNegotiationValue must be called to write that value into the NegotiationValue.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NegotiationSliderContainer : MonoBehaviour
{
    private NegotiationValue negotiationValue;
    private float sliderValue;
    private TextMeshProUGUI valueText;
    private Action callback;

    public void SetContainer(NegotiationValue value, Action callback)
    {
        negotiationValue = value;
        var genericSlider = transform.GetComponentInChildren<GenericSlider>(true);
        // SetValue is registered before valueText is assigned below, so it relies on the slider
        // not firing during setup.
        genericSlider.SetSlider(negotiationValue.CurrentValue, SetValue);

        transform.Find("LabelText").GetComponent<TextMeshProUGUI>().text = negotiationValue.label;
        valueText = transform.Find("OfferValue").GetComponent<TextMeshProUGUI>();
        this.callback = callback;
        sliderValue = value.CurrentValue;
        SetTexts(negotiationValue.CurrentValue);
        // Positive values use a green fill with a red centre, and other values reverse these
        // colours.
        if (value.positive)
        {
            genericSlider.centerSliderColor = Enums.Colors.red;
            genericSlider.fillColor = Enums.Colors.green;
        }
        else
        {
            genericSlider.centerSliderColor = Enums.Colors.green;
            genericSlider.fillColor = Enums.Colors.red;
        }
        genericSlider.SetColors();
    }

    /// <summary>
    /// Refreshes the text before notifying the owner, so the callback sees the new sliderValue
    /// through GetValue.
    /// </summary>
    private void SetValue(float value)
    {
        SetTexts(value);
        callback();
    }

    public void SetNegotiationValue()
    {
        negotiationValue.SetValue(sliderValue);
    }

    private void SetTexts(float value)
    {
        sliderValue = value;
        // The difference is computed from the raw slider value and shown after the formatted
        // currency amount.
        var differenceValue = negotiationValue.GetDifference(sliderValue);
        valueText.text = Utils.GetCurrencyFormat(negotiationValue.GetValue(sliderValue), negotiationValue.format);
        valueText.text += negotiationValue.GetDifferenceText(differenceValue);
    }

    public float GetValue()
    {
        return sliderValue;
    }

    public bool GetPositive()
    {
        return negotiationValue.positive;
    }
}
