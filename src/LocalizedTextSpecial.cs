/*
 * Fills a legacy UI Text on Start from a localization key, optionally upper-cased and with a
 * suffix; Convert swaps that Text and this component for a TextMeshProUGUI plus a
 * LocalizedTextMeshPro carrying the same key and suffix.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedTextSpecial : MonoBehaviour {

    public string key;
    public string addition;
    public bool upperCase = false;

    void Start() {
        Text text = this.GetComponent<Text>();
        string outputText = LocalizationManager.GetLocalizedValue(key);
        if(upperCase) {
            outputText = outputText.ToUpper();
        }
        // The suffix is appended after upper-casing, so it keeps its own case: a value of "score"
        // with upperCase true and addition ":" gives "SCORE:".
        if (!addition.Equals("")) {
            outputText = outputText + addition;
        }
        text.text = outputText;

    }

    public void Convert() {
        print("Convert");
        RectTransform rect = this.GetComponent<RectTransform>();
        Vector2 dela = rect.sizeDelta;

        Text text = this.GetComponent<Text>();
        string textValue = text.text;
        float fontSize = text.fontSize;
        Color color = text.color;

        LocalizedTextSpecial localizedTextSpecial = this.GetComponent<LocalizedTextSpecial>();
        string key = localizedTextSpecial.key;
        string addition = localizedTextSpecial.addition;
        bool upperCase = localizedTextSpecial.upperCase;

        // The old Text is removed before TextMeshProUGUI is added, since Unity allows only one
        // Graphic component per GameObject.
        DestroyImmediate(text);

        TMPro.TextMeshProUGUI textMeshPro = this.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
        textMeshPro.text = textValue;
        textMeshPro.fontSize = fontSize;
        textMeshPro.color = color;
        textMeshPro.raycastTarget = false;

        LocalizedTextMeshPro localizedTextMeshPro = this.gameObject.AddComponent<LocalizedTextMeshPro>();
        localizedTextMeshPro.key = key;
        localizedTextMeshPro.addition = addition;
        localizedTextMeshPro.useAddition = !string.IsNullOrEmpty(addition);

        DestroyImmediate(localizedTextSpecial);
        // Restores the size captured before the component swap.
        rect.sizeDelta = dela;
    }
}
