using TMPro;
using UnityEngine;
using UnityEngine.UI;

// This monobehaviour will convert any text (UnityEngine.UI.Text) into a TMPText. It will also convert the LocalizedText into a LocalizedTextMeshPro
public class TextConverter : MonoBehaviour
{
    // This function needs to be called manually and is for converting from text to textmeshpro. It worsk only with the LocalizedText component
    // It removes the original text components and adds the TMPtext components.
    public void Convert()
    {
        // Must be called manually, and it needs both a Text and a LocalizedText on this object.
        print("Convert");
        // get references to current components
        Text text = GetComponent<Text>();
        string textString = text.text;
        Font textFont = text.font;
        float textFontSize = text.fontSize;
        Color textColor = text.color;
        // The Text is destroyed immediately so another Graphic can be added, and the values are
        // read before it so they survive.
        DestroyImmediate(text);

        LocalizedText localizedText = GetComponent<LocalizedText>();
        string localizedTextKey = localizedText.key;
        Destroy(localizedText);

        // now add the TMPText components
        TextMeshProUGUI tmpText = gameObject.AddComponent<TextMeshProUGUI>();
        tmpText.text = textString;
        // The font itself is captured but not applied; only the string, size and colour carry
        // over.
        tmpText.fontSize = textFontSize;
        tmpText.color = textColor;

        gameObject.AddComponent<LocalizedTextMeshPro>().key = localizedTextKey;
    }
}
