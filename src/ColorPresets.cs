using UnityEngine;

/// <summary>
/// The row of preset swatches in the colour picker. A swatch sets the picker's colour on left
/// click, and on right click takes the picker's colour and saves it with the airport.
/// </summary>
public class ColorPresets : MonoBehaviour
{
    public static ColorPresets Instance;

    private ColorPreset[] presets;

    private void Awake()
    {
        Instance = this;
        presets = GetComponentsInChildren<ColorPreset>(true);
    }

    /// <summary>
    /// The colour currently chosen in the picker.
    /// </summary>
    public Color GetColor()
    {
        return ColorPickerPanelUI.Instance.CurrentColor;
    }

    public void SetColor(Color color)
    {
        ColorPickerPanelUI.Instance.SetColor(color);
    }

    /// <summary>
    /// Stores the swatch colour in the airport data so it is saved and restored with the game.
    /// </summary>
    public void SaveColor(int index, Color color)
    {
        Color[] savedPresets = Singleton<AirportController>.Instance.AirportData.colorPickerPresets;
        if (index >= 0 && index < savedPresets.Length)
        {
            savedPresets[index] = color;
        }
    }

    /// <summary>
    /// Fills the swatches from saved colours; swatches without a saved colour are set to white.
    /// </summary>
    public void SetPresets(Color[] colors)
    {
        for (int i = 0; i < presets.Length; i++)
        {
            presets[i].SetColor(colors != null && i < colors.Length ? colors[i] : Color.white, i);
        }
    }
}
