using UnityEngine;
using UnityEngine.EventSystems; 
using System.Collections;

/// <summary>
/// Menu button drawn as a split-flap row that flips to highlightText on hover and back to
/// standardText when hover ends.
/// </summary>
public class FlipRowButtonHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    private FlipRowHandler flipRowHandler;
    private bool hasFocus;
    private bool focusReset;

    public Enums.ColorType currentColor;
    public string standardText;
    public string highlightText;
    
    void Awake() {
        this.flipRowHandler = this.transform.Find("FlipRow").GetComponent<FlipRowHandler>();
        // Starting as true means the first hover triggers the highlight animation.
        this.focusReset = true;
    }

    void Start() {
        // Both fields hold localisation keys until Start, after which they hold the upper-cased
        // text, so Start must run only once.
        this.standardText = LocalizationManager.GetLocalizedValue(this.standardText).ToUpper();
        this.highlightText = LocalizationManager.GetLocalizedValue(this.highlightText).ToUpper();

        this.flipRowHandler.ForceRowColor(this.currentColor);

        StartCoroutine(this.AnimateFlipRow());
    }

    /// <summary>
    /// Sets text on row.
    /// </summary>
    /// <param name="text">The text to use in the row.</param>
    public void SetStartText(string text){
        this.flipRowHandler.ForceRowText(text);
    }

    /// <summary>
    /// Resets the text of the row to the initial state.
    /// </summary>
    public void ResetStartTextByAnimation(){
        // The last flag passed to HighlightRow is true only when the game language is "en".
        StartCoroutine(this.flipRowHandler.HighlightRow(this.currentColor, this.standardText, GameSettingManager.GameLanguage == "en"));
    }

    public void ForceResetStartText(){
        this.flipRowHandler.ForceRowText(this.standardText);
        this.flipRowHandler.ForceRowColor(this.currentColor);
    }

    /// <summary>
    /// Simular the text to be set when the scene is loading.
    /// </summary>
    /// <param name="text">Text.</param>
    public void SetSceneChangeTextByAnimation(string text){
        // Each call swaps the row between black and white; other colours stay as they are.
        StartCoroutine(this.flipRowHandler.HighlightRow(this.CycleRowColor(), text, true));
    }

    /// <summary>
    /// Initiate the FlipRowAnimation after the row is hightlightter or reset.
    /// </summary>
    private IEnumerator AnimateFlipRow(){
        // focusReset makes sure each hover change plays only one animation. Because each animation
        // is awaited before the state is checked again, a quick hover and exit finishes the first
        // flip before the reverse one starts.
        while(true){
            if(this.hasFocus && this.focusReset){
                this.focusReset = false;
                yield return StartCoroutine(this.flipRowHandler.HighlightRow(Enums.ColorType.AirportCEOYellow, this.highlightText, false));
            }else if(!this.hasFocus && !this.focusReset){
                this.focusReset = true;
                yield return StartCoroutine(this.flipRowHandler.HighlightRow(this.currentColor, this.standardText, false));
            }
            yield return null;
        }
    }
    
    /// <summary>
    /// Called when the mouse cursors hovers over the object.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) {
        this.hasFocus = true;
        this.transform.localScale = new Vector3(1.06f, 1.06f, 1f);
    }

    /// <summary>
    /// Called when the mouse cursors stops hovers over the object.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData) {
        this.hasFocus = false;
        this.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Swaps black and white and stores the new colour, so it also becomes the row's resting
    /// colour.
    /// </summary>
    private Enums.ColorType CycleRowColor(){
        if(this.currentColor == Enums.ColorType.Black){
            this.currentColor = Enums.ColorType.White;
            return Enums.ColorType.White;
        }else if(this.currentColor == Enums.ColorType.White){
            this.currentColor = Enums.ColorType.Black;
            return Enums.ColorType.Black;
        }
        return this.currentColor;
    }
}
