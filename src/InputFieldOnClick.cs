/*
 * Keeps an input field's text free of characters that are invalid in file names or paths, cleaning
 * it on every value change and on every click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;

public class InputFieldOnClick : MonoBehaviour, IPointerClickHandler
{
    public InputField inputField;
    private void Awake()
    {
        inputField.onValueChanged.AddListener((string text) =>
        {
            ValidateText(inputField.text);
        });
    }

    public void SetText(string text)
    {
        inputField.text = text;
    }
    public string GetText()
    {
        return inputField.text;
    }
    public void ValidateText(string text)
    {
        // Duplicates between the two sets are harmless, since a second Replace finds nothing left
        // to remove.
        string invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());

        foreach(char c in invalidChars)
        {
            text = text.Replace(c.ToString(), "");
        }

        inputField.text = text;
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        ValidateText(inputField.text);
    }
}
