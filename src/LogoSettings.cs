/*
 * Holds one logo's settings as read from its JSON file, plus the text drawn on it; the sprite and
 * font are loaded from the stored path or font name when first read.
 */
using UnityEngine;

[System.Serializable]
public struct LogoSettings
{
    public string logoName;
    public string logoPath;
    private Sprite airportLogo;
    public Sprite AirportLogo
    {
        get
        {
            if (airportLogo != null)
            {
                return airportLogo;
            }
            // The image is loaded from logoPath; if that fails, a placeholder question mark is
            // returned and nothing is stored, so the next read tries again.
            Sprite sprite = Utils.LoadImage(logoPath, 100, false, false, false);
            if (sprite != null)
            {
                airportLogo = sprite;
                // Reading the property again after storing the sprite returns it through the first
                // branch.
                return AirportLogo;
            }
            return SingletonNonDestroy<DataPlaceholderUI>.Instance.UIQuestionMark;
        }
        set => airportLogo = value;
    }

    public bool shouldShowIATA;
    public TextSettings textSettingsIATA;

    public TextSettings[] additionalText;
}

[System.Serializable]
public struct TextSettings
{
    public string logoKey;
    public Vector4 textPos;
    public float textRot;
    public string fontName;
    public int fontSize;
    public Color32 color;
    public TextAnchor textAlignment;
    public float letterSpacing;
    private Font textFont;
    public Font TextFont
    {
        get
        {
            if (textFont != null)
            {
                return textFont;
            }
            if (fontName.Contains("ACEO_default_"))
            {
                // The 13-character ACEO_default_ prefix is skipped, so ACEO_default_2 selects
                // built-in font 2; an id past the end of the font array falls back to font 0.
                int id = int.Parse(fontName.Substring(13));
                if (id > SingletonNonDestroy<DataPlaceholder>.Instance.fonts.Length - 1)
                {
                    textFont = SingletonNonDestroy<DataPlaceholder>.Instance.fonts[0];
                }
                else
                {
                    textFont = SingletonNonDestroy<DataPlaceholder>.Instance.fonts[id];
                }
                return TextFont;
            }
            textFont = Font.CreateDynamicFontFromOSFont(fontName, 0);
            return TextFont;
        }
        set => textFont = value;
    }
}
