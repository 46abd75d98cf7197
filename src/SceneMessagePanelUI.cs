/*
 * Controls a scene overlay used for messages and loading progress. ShowSceneMessagePanel fades the
 * overlay to a set background color and then turns it off. ShowHideLoadingPanel either switches
 * the header, description and slider at once or fades the whole panel through FadeLoadingDisplay.
 * During loading, SetLoadingText updates the description and slider, and SetConsoleText appends
 * lines to a log text.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SceneMessagePanelUI : Singleton<SceneMessagePanelUI>
{
    TextMeshProUGUI loadingText;
    public TextMeshProUGUI loadingDesc;
    public TextMeshProUGUI consoleText;
    public Slider loadingSlider;
    public Color newGameFadedBackgroundColor;

    private void Awake()
    {
        base.Awake();

        // Only the header is found by child name; the other texts and the slider are assigned in
        // the inspector. The description and slider start hidden, with the slider at 0.
        loadingText = transform.Find("LoadingText").GetComponent<TextMeshProUGUI>();

        Utils.AttemptEnableDisableGameObject(loadingDesc.gameObject, false);
        Utils.AttemptEnableDisableGameObject(loadingSlider.gameObject, false);

        loadingSlider.value = 0;
    }

    public IEnumerator ShowSceneMessagePanel()
    {
        Utils.AttemptEnableDisableGameObject(loadingText.gameObject, false);
        Utils.AttemptEnableDisableGameObject(loadingDesc.gameObject, false);
        Utils.AttemptEnableDisableGameObject(loadingSlider.gameObject, false);

        // Raises the canvas sorting order to 20 before fading.
        transform.GetComponent<Canvas>().sortingOrder = 20;

        // The header fade is started without waiting; only the background fade is awaited before
        // the overlay is switched off.
        StartCoroutine(Singleton<UIController>.Instance.FadeComponentColor(loadingText.transform, Color.clear, 10));
        yield return StartCoroutine(Singleton<UIController>.Instance.FadeComponentColor(transform, newGameFadedBackgroundColor, 10));

        Utils.AttemptEnableDisableGameObject(loadingText.gameObject, false);
        Utils.AttemptEnableDisableGameObject(gameObject, false);
    }

    public void ShowHideLoadingPanel(bool status, bool fadePanel, string loadingHeaderText)
    {
        if(fadePanel)
        {
            // The GameObject is activated first because Unity cannot start a coroutine on an
            // inactive object. This path always hides the description and slider.
            Utils.AttemptEnableDisableGameObject(gameObject, true);
            StartCoroutine(FadeLoadingDisplay(status, false, loadingHeaderText));
            return;
        }

        Utils.AttemptEnableDisableGameObject(loadingText.gameObject, true);
        loadingText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
        loadingText.text = loadingHeaderText;

        // Without fading, the header is always shown, while the description, the slider and the
        // panel itself follow status.
        Utils.AttemptEnableDisableGameObject(loadingDesc.gameObject, status);
        Utils.AttemptEnableDisableGameObject(loadingSlider.gameObject, status);
        Utils.AttemptEnableDisableGameObject(gameObject, status);
    }

    public IEnumerator FadeLoadingDisplay(bool status, bool loadWithSlider, string loadingHeaderText)
    {
        Utils.AttemptEnableDisableGameObject(loadingText.gameObject, true);
        loadingText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
        loadingText.text = loadingHeaderText;

        Utils.AttemptEnableDisableGameObject(loadingDesc.gameObject, loadWithSlider);
        Utils.AttemptEnableDisableGameObject(loadingSlider.gameObject, loadWithSlider);

        CanvasGroup panelCanvasGroup = transform.GetComponent<CanvasGroup>();
        float maxAlpha;

        // Fading in starts from alpha 0 and rises to 1; fading out starts from 1 and falls to 0.
        if (status)
        {
            panelCanvasGroup.alpha = 0;
            maxAlpha = 1;
        }
        else
        {
            panelCanvasGroup.alpha = 1;
            maxAlpha = 0;
        }

        yield return StartCoroutine(Singleton<UIController>.Instance.FadeCanvasGroup(panelCanvasGroup, maxAlpha, 50));

        // After a fade out the panel is turned off. Alpha is then put back to 1 so a later direct
        // show is visible.
        if (!status)
        {
            Utils.AttemptEnableDisableGameObject(gameObject, false);
        }

        panelCanvasGroup.alpha = 1;
    }

    public void EnableSliderAndText()
    {
        if (loadingDesc != null)
        {
            Utils.AttemptEnableDisableGameObject(loadingDesc.gameObject, true);
        }

        if (loadingSlider != null)
        {
            Utils.AttemptEnableDisableGameObject(loadingSlider.gameObject, true);
        }

        if (consoleText != null)
        {
            Utils.AttemptEnableDisableGameObject(consoleText.gameObject, true);
        }
    }

    public void SetLoadingText(string text, int value)
    {
        if (loadingDesc != null)
        {
            loadingDesc.text = text;
        }

        if (loadingSlider != null)
        {
            // The int is assigned to the slider's float value, which Unity's Slider keeps within
            // its min and max.
            loadingSlider.value = value;
        }
    }

    public void SetConsoleText(string text)
    {
        if (consoleText != null)
        {
            // Each call adds a newline before the text. Starting from empty text, calls with A and
            // then B give a leading blank line, then A, then B.
            consoleText.text += "\n" + text;
        }
    }
}
