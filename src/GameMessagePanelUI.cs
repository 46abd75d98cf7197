/*
 * Shows one on-screen message panel, either until it is hidden or for a set time with a fade in
 * and out. InitializePanel must run first. It registers the static Instance, caches the child text
 * and display image, records the panel's starting size and then hides the panel. The
 * ShowTextMiddle, ShowTextAtPos and ShowTextDuration overloads only choose a screen position and
 * colours. They then pass to ShowText, which fills in the text and the canvas sorting, or to the
 * fade coroutine, which calls ShowText itself and ends in HidePanel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GameMessagePanelUI : MonoBehaviour
{
    /// <summary>
    /// Assigned only in InitializePanel, so it is null until that method has run.
    /// </summary>
    public static GameMessagePanelUI Instance;
    private Transform gameMessageDisplay;
    private Image gameMessageBackground;
    public Text messageText;
    public Image panelImage;
    public RectTransform rect;
    /// <summary>
    /// Size captured before InitializePanel stretches the width to the screen; HidePanel restores
    /// it.
    /// </summary>
    private Vector2 originalSize;
    public Color gameMessageBackgroundColor;

    public Canvas textCanvas;
    public Canvas panelCanvas;

    /// <summary>
    /// True from a non-empty ShowText until the next HidePanel.
    /// </summary>
    public bool isDisplayed = false;
    
    /// <summary>
    /// Sorting orders written on every shown message: canvasSortingLayer goes to textCanvas and
    /// textSortingLayer goes to panelCanvas.
    /// </summary>
    public int canvasSortingLayer;
    public int textSortingLayer;

    public void InitializePanel()
    {
        Instance = this;
        // Default background for the overloads that take no colour argument;
        // DataPlaceholderColors.Instance must already exist when this runs.
        gameMessageBackgroundColor = DataPlaceholderColors.Instance.defaultPanelColor;
        rect = transform.GetComponent<RectTransform>();
        originalSize = rect.sizeDelta;

        // The prefab must hold a GameMessageText child with GameMessageDisplay under it, because
        // each Find result is used directly.
        messageText = transform.Find("GameMessageText").GetComponent<Text>();
        gameMessageDisplay = messageText.transform.Find("GameMessageDisplay");
        gameMessageBackground = gameMessageDisplay.GetComponent<Image>();
        // Stretches the panel to the full screen width at 25 units high; on a 1920-wide screen
        // sizeDelta becomes (1920, 25).
        rect.sizeDelta = new Vector2(Screen.width, 25);

        gameObject.SetActive(true);
        
        // Leaves the object active but with empty text and the background image off.
        HidePanel();
    }

    public void ShowText(string text, Color textColor, bool displayBackground, Color backgroundColor)
    {
        // An empty string is handled as a hide request, so callers can clear the panel through the
        // same call; text must not be null, since Equals is called on it.
        if (!text.Equals(""))
        {
            // The colour is set before the visibility choice, so it is applied whatever
            // displayBackground is.
            panelImage.color = backgroundColor;
            if (displayBackground)
            {
                if (!panelImage.enabled) { panelImage.enabled = true; }
            }
            else
            {
                if (panelImage.enabled) { panelImage.enabled = false; }
            }
            gameMessageDisplay.gameObject.SetActive(true);
            // Messages are always shown upper-cased.
            messageText.text = text.ToUpper();
            messageText.color = textColor;

            // Both canvases need overrideSorting on for their sortingOrder to take effect apart
            // from the parent canvas.
            textCanvas.overrideSorting = true;
            textCanvas.sortingOrder = canvasSortingLayer;

            panelCanvas.overrideSorting = true;
            panelCanvas.sortingOrder = textSortingLayer;

            isDisplayed = true;
        }
        else
        {
            HidePanel();
        }
    }

    public void ShowTextMiddle(string text, Color textColor, bool displayBackground = true)
    {
        // Screen.width / 2 is integer division, so on an odd width such as 1365 the panel sits at
        // x 682.
        rect.position = new Vector2(Screen.width / 2, Screen.height / 2);
        ShowText(text, textColor, displayBackground, gameMessageBackgroundColor);
    }

    public void ShowTextMiddle(string text, Color textColor, bool displayBackground, float seconds)
    {
        rect.position = new Vector2(Screen.width / 2, Screen.height / 2);
        ShowTextDuration(text, textColor, displayBackground, gameMessageBackgroundColor, seconds);
    }

    public void ShowTextMiddle(string text, Color textColor, bool displayBackground, Color backgroundColor)
    {
        rect.position = new Vector2(Screen.width / 2, Screen.height / 2);
        ShowText(text, textColor, displayBackground, backgroundColor);
    }

    public void ShowTextMiddle(string text, Color textColor, bool displayBackground, Color backgroundColor, float seconds)
    {
        rect.position = new Vector2(Screen.width / 2, Screen.height / 2);
        ShowTextDuration(text, textColor, displayBackground, backgroundColor, seconds);
    }

    /// <summary>
    /// Show the text panel near position, not exactly there, to avoid covering the unit
    /// </summary>
    public void ShowTextAtPos(string text, Color textColor, bool displayBackground, Vector2 position)
    {
        // The panel is placed 75 units lower; a point at (400, 300) puts it at (400, 225).
        rect.position = new Vector2(position.x, position.y - 75);
        ShowText(text, textColor, displayBackground, gameMessageBackgroundColor);
    }

    public void ShowTextAtPos(string text, Color textColor, bool displayBackground, Vector2 position, Color backgroundColor)
    {
        rect.position = new Vector2(position.x, position.y - 75);
        ShowText(text, textColor, displayBackground, backgroundColor);
    }

    public void ShowTextDuration(string text, Color textColor, bool displayBackground, Vector2 position, float seconds)
    {   
        // Unlike the other overloads, position is a world point and is converted to screen space
        // through the main camera.
        rect.position = CameraController.Instance.mainCamera.WorldToScreenPoint(position);
        ShowTextDurationStartup(text, textColor, displayBackground, gameMessageBackgroundColor, seconds);
    }

    public void ShowTextDuration(string text, Color textColor, bool displayBackground, Color backgroundColor, float seconds)
    {
        rect.position = new Vector2(Screen.width / 2, Screen.height / 2);
        ShowTextDurationStartup(text, textColor, displayBackground, backgroundColor, seconds);
    }

    /// <summary>
    /// Sets background visibility, then stops every coroutine on this component, including an
    /// earlier timer and its fades, so an older timer cannot hide the new message early.
    /// </summary>
    private void ShowTextDurationStartup(string text, Color textColor, bool displayBackground, Color backgroundColor, float seconds) 
    {
        if (displayBackground)
        {
            if (!panelImage.enabled) { panelImage.enabled = true; }
        }
        else
        {
            if (panelImage.enabled) { panelImage.enabled = false; }
        }
        
        StopAllCoroutines();
        StartCoroutine(ShowTextDurationEnumerator(text, textColor, displayBackground, backgroundColor, seconds));
    }

    /// <summary>
    /// Centres the panel and shows a localised message picked by type: 2 seconds for insufficient
    /// funds in light red and for time-speed changes in white, and 5 seconds for loading and
    /// saving. Types not listed show nothing. This path does not stop running coroutines or touch
    /// panelImage.enabled.
    /// </summary>
    public void ShowTextDuration(Enums.GenericMessageType messageType, bool displayBackground)
    {
        rect.position = new Vector2(Screen.width / 2, Screen.height / 2);
        switch (messageType)
        {
            case Enums.GenericMessageType.InsufficientFunds:
                StartCoroutine(ShowTextDurationEnumerator(LocalizationManager.GetLocalizedValue("EnvironmentController.cs.key.41"), DataPlaceholderColors.Instance.lightRed, displayBackground, gameMessageBackgroundColor, 2f));
                break;
            case Enums.GenericMessageType.PausedTime:
                StartCoroutine(ShowTextDurationEnumerator(LocalizationManager.GetLocalizedValue("GameMessagePanelUI.cs.key.4"), Color.white, displayBackground, gameMessageBackgroundColor, 2f));
                break;
            case Enums.GenericMessageType.NormalTime:
                StartCoroutine(ShowTextDurationEnumerator(LocalizationManager.GetLocalizedValue("GameMessagePanelUI.cs.key.5"), Color.white, displayBackground, gameMessageBackgroundColor, 2f));
                break;
            case Enums.GenericMessageType.DoubleTime:
                StartCoroutine(ShowTextDurationEnumerator(LocalizationManager.GetLocalizedValue("GameMessagePanelUI.cs.key.6"), Color.white, displayBackground, gameMessageBackgroundColor, 2f));
                break;
            case Enums.GenericMessageType.TrippleTime:
                StartCoroutine(ShowTextDurationEnumerator(LocalizationManager.GetLocalizedValue("GameMessagePanelUI.cs.key.7"), Color.white, displayBackground, gameMessageBackgroundColor, 2f));
                break;
            case Enums.GenericMessageType.SlowMoTime:
                StartCoroutine(ShowTextDurationEnumerator(LocalizationManager.GetLocalizedValue("GameMessagePanelUI.cs.key.8"), Color.white, displayBackground, gameMessageBackgroundColor, 2f));
                break;
            case Enums.GenericMessageType.Loading:
                StartCoroutine(ShowTextDurationEnumerator(LocalizationManager.GetLocalizedValue("GameMessagePanelUI.cs.key.9"), Color.white, displayBackground, gameMessageBackgroundColor, 5f));
                break;
            case Enums.GenericMessageType.Saving:
                StartCoroutine(ShowTextDurationEnumerator(LocalizationManager.GetLocalizedValue("GameMessagePanelUI.cs.key.10"), Color.white, displayBackground, gameMessageBackgroundColor, 5f));
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// ShowText sets the content, and then both colours are blanked so the fades start from
    /// transparent. The wait uses realtime seconds, so the hold is unaffected by Time.timeScale.
    /// After the fade back to clear, one more second passes before HidePanel.
    /// </summary>
    IEnumerator ShowTextDurationEnumerator(string text, Color textColor, bool displayBackground, Color backgroundColor, float seconds)
    {
        ShowText(text, textColor, displayBackground, backgroundColor);
        // gameMessageBackground is the child display image, apart from panelImage, which keeps
        // backgroundColor throughout.
        gameMessageBackground.color = Color.clear;
        messageText.color = Color.clear;

        StartCoroutine(UIController.Instance.FadeComponentColor(gameMessageBackground.transform, backgroundColor, 10));
        StartCoroutine(UIController.Instance.FadeComponentColor(messageText.transform, textColor, 10));

        yield return new WaitForSecondsRealtime(seconds);

        StartCoroutine(UIController.Instance.FadeComponentColor(gameMessageBackground.transform, Color.clear, 10));
        StartCoroutine(UIController.Instance.FadeComponentColor(messageText.transform, Color.clear, 10));
        
        yield return new WaitForSecondsRealtime(1);

        HidePanel();
    }


    /// <summary>
    /// Clears the text, disables the background image and restores the starting size; the
    /// GameObject itself stays active.
    /// </summary>
    public void HidePanel()
    {
        messageText.text = "";
        panelImage.enabled = false;
        rect.sizeDelta = originalSize;
       
        isDisplayed = false;
    }

}
