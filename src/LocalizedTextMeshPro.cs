using TMPro;
using UnityEngine;

/// <summary>
/// Sets a TextMeshPro label once at Start from a localization key, with the addition appended when
/// useAddition is set.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedTextMeshPro : MonoBehaviour {

    public string key;
    public string addition;
    public bool useAddition = false;

    void Start() {
        TextMeshProUGUI text = this.GetComponent<TextMeshProUGUI>();
        string outputText = LocalizationManager.GetLocalizedValue(key);
        if (useAddition && !string.IsNullOrEmpty(addition)) {
            outputText += addition;
        }
        text.text = outputText;
    }
}
