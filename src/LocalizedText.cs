using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets a legacy Text label once at Start from a localization key. No RequireComponent: the
/// converters remove the Text before this component.
/// </summary>
public class LocalizedText : MonoBehaviour {

    public string key;

    void Start() {
        Text text = this.GetComponent<Text>();
        text.text = LocalizationManager.GetLocalizedValue(key);
    }
}
