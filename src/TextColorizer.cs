/*
 * Tints each active Text on this object and its children once, on Awake, with the colour mapped
 * from color.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextColorizer : MonoBehaviour
{
    public Enums.Colors color;

    private void Awake()
    {
        foreach (Text text in GetComponentsInChildren<Text>())
        {
            text.color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(color);
        }
    }
}
