using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of split-flap tiles, one letter per tile. Each child is a tile: an Image background with a
/// TextMeshProUGUI letter. Text longer than the row is cut off; shorter text leaves tiles blank.
/// </summary>
public class FlipRowHandler : MonoBehaviour {
    private const string FlipCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

    /// <summary>
    /// Seconds between two flips of one tile.
    /// </summary>
    public float flipInterval = 0.03f;
    /// <summary>
    /// How many letters a tile passes through before it settles when the flips are shown.
    /// </summary>
    public int flipsPerTile = 4;

    private Image[] tileBackgrounds;
    private TextMeshProUGUI[] tileTexts;
    private bool initialized;

    void Awake() {
        this.Initialize();
    }

    /// <summary>
    /// The button handler can reach the row before this object's Awake has run, so setup runs on
    /// demand.
    /// </summary>
    private void Initialize() {
        if (this.initialized) {
            return;
        }
        int tileCount = this.transform.childCount;
        this.tileBackgrounds = new Image[tileCount];
        this.tileTexts = new TextMeshProUGUI[tileCount];
        for (int i = 0; i < tileCount; i++) {
            Transform tile = this.transform.GetChild(i);
            this.tileBackgrounds[i] = tile.GetComponent<Image>();
            this.tileTexts[i] = tile.GetComponentInChildren<TextMeshProUGUI>(true);
        }
        this.initialized = true;
    }

    /// <summary>
    /// Flips the row to the given colour and text, one tile after the other. With
    /// flipThroughLetters each changed tile first passes through a few letters of the Latin
    /// alphabet, as a real split-flap board does; otherwise each tile flips straight to its letter.
    /// </summary>
    public IEnumerator HighlightRow(Enums.ColorType colorType, string text, bool flipThroughLetters) {
        this.Initialize();
        GetRowColors(colorType, out Color backgroundColor, out Color textColor);

        for (int i = 0; i < this.tileTexts.Length; i++) {
            string letter = GetLetter(text, i);
            if (flipThroughLetters && this.tileTexts[i].text != letter) {
                for (int j = 0; j < this.flipsPerTile; j++) {
                    this.tileTexts[i].text = FlipCharacters[Utils.RandomRangeI(0, FlipCharacters.Length - 1)].ToString();
                    yield return new WaitForSecondsRealtime(this.flipInterval);
                }
            }
            this.SetTile(i, letter, backgroundColor, textColor);
            yield return new WaitForSecondsRealtime(this.flipInterval);
        }
    }

    /// <summary>
    /// Sets the colour of every tile at once, keeping the letters.
    /// </summary>
    public void ForceRowColor(Enums.ColorType colorType) {
        this.Initialize();
        GetRowColors(colorType, out Color backgroundColor, out Color textColor);
        for (int i = 0; i < this.tileTexts.Length; i++) {
            this.SetTile(i, this.tileTexts[i].text, backgroundColor, textColor);
        }
    }

    /// <summary>
    /// Sets the letters of every tile at once, keeping the colours.
    /// </summary>
    public void ForceRowText(string text) {
        this.Initialize();
        for (int i = 0; i < this.tileTexts.Length; i++) {
            this.tileTexts[i].text = GetLetter(text, i);
        }
    }

    private void SetTile(int index, string letter, Color backgroundColor, Color textColor) {
        this.tileTexts[index].text = letter;
        this.tileTexts[index].color = textColor;
        if (this.tileBackgrounds[index] != null) {
            this.tileBackgrounds[index].color = backgroundColor;
        }
    }

    private static string GetLetter(string text, int index) {
        return text != null && index < text.Length ? text[index].ToString() : "";
    }

    /// <summary>
    /// White and yellow rows carry dark letters; black rows carry white letters.
    /// </summary>
    private static void GetRowColors(Enums.ColorType colorType, out Color backgroundColor, out Color textColor) {
        DataPlaceholderColors colors = SingletonNonDestroy<DataPlaceholderColors>.Instance;
        switch (colorType) {
            case Enums.ColorType.Black:
                backgroundColor = colors.softBlack;
                textColor = colors.white;
                break;
            case Enums.ColorType.AirportCEOYellow:
                backgroundColor = colors.airportCEOYellow;
                textColor = colors.softBlack;
                break;
            default:
                backgroundColor = colors.white;
                textColor = colors.softBlack;
                break;
        }
    }
}
