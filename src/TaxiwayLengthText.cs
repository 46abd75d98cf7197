/*
 * Wraps a TextMeshPro label whose text can be cleared or appended to.
 */
using TMPro;
using UnityEngine;

public class TaxiwayLengthText : MonoBehaviour
{
    public TextMeshPro lengthText;

    public void ClearText()
    {
        lengthText.text = "";
    }
    public void AddText(string text) => lengthText.text+= text;
}
