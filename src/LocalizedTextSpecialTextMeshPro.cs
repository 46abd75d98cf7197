/*
 * Sets the required TextMeshProUGUI text once on Start from a localization key, upper-cased and
 * suffixed as configured, or, when variableIsCurrency is set, replaced entirely by valueCurrency
 * formatted by Utils.GetCurrencyFormat with "C0".
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedTextSpecialTextMeshPro : MonoBehaviour {

    public string key;
    public string addition;
    public bool upperCase = false;
    public bool variableIsCurrency = false;
    public float valueCurrency;

    void Start() {
        TextMeshProUGUI text = this.GetComponent<TextMeshProUGUI>();
        string outputText = LocalizationManager.GetLocalizedValue(key);
        if(upperCase) {
            outputText = outputText.ToUpper();
        }
        if (!string.IsNullOrEmpty(addition)) {
            outputText +=  addition;
        }
        if(variableIsCurrency) {
            outputText = Utils.GetCurrencyFormat(valueCurrency,"C0");
        }
        text.text = outputText;
    }
}
