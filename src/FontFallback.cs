/*
 * Serializable pair mapping a font asset to the asset that replaces it.
 */
using TMPro;

[System.Serializable]
public struct FontFallback
{
    public TMP_FontAsset brokenFont;
    public TMP_FontAsset replacingFont;
}
