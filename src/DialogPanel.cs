/*
 * Drives one on-screen dialog, reached through the static Instance, that shows a plain message
 * with an OK button, a message whose OK runs a caller's action, or a yes/no question with default
 * or custom option labels. Every show path fills the text, picks which buttons are active, resets
 * the background color, sets suppressAudio on all child AudioEmitters and ends in ShowPanel.
 * Button listeners and the shared PlayerInputController Enter delegates are rewired on each show.
 * HidePanel clears both Enter delegates, so Enter handlers from one dialog don't carry into the
 * next once it closes. isQuestion decides whether a click on the panel itself closes it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DialogPanel : MonoBehaviour, IPointerClickHandler
{
    // A simple dialog to show on top of the screen if there's an error message.

    public static DialogPanel Instance;

    /// <summary>
    /// True between ShowPanel and HidePanel, tracking whether the panel object was enabled through
    /// these methods.
    /// </summary>
    public bool isDisplayed = false;
    /// <summary>
    /// When true, OnPointerClick ignores clicks, so a question closes only through its buttons, the
    /// Enter handlers or the close button.
    /// </summary>
    public bool isQuestion = false;

    Transform dialogDisplay;
    Image dialogDisplayBackground;
    private TextMeshProUGUI messageText;
    SimpleButton quitButton;

    private Button OKButton;
    private TextMeshProUGUI OKButtonText;

    private Button yesButton;
    private TextMeshProUGUI yesButtonText;

    private Button noButton;
    private TextMeshProUGUI noButtonText;

    private AudioEmitter[] audioEmitters;

    /// <summary>
    /// Background color captured in Awake; every show path restores it before any per-call color is
    /// applied.
    /// </summary>
    private Color originalColor;

    private void Awake()
    {
        Instance = this;

        // The lookups below depend on exact child names; if a child is missing or renamed, Find
        // returns null and the next call throws.
        dialogDisplay = transform.Find("DialogDisplay").transform;
        dialogDisplayBackground = dialogDisplay.GetComponent<Image>();
        originalColor = dialogDisplayBackground.color;

        messageText = dialogDisplay.Find("MessageText").GetComponent<TextMeshProUGUI>();

        OKButton = dialogDisplay.Find("Buttons").Find("OKButton").GetComponent<Button>();
        OKButtonText = OKButton.GetComponentInChildren<TextMeshProUGUI>();

        yesButton = dialogDisplay.Find("Buttons").Find("YesButton").GetComponent<Button>();
        yesButtonText = yesButton.GetComponentInChildren<TextMeshProUGUI>();

        noButton = dialogDisplay.Find("Buttons").Find("NoButton").GetComponent<Button>();
        noButtonText = noButton.GetComponentInChildren<TextMeshProUGUI>();

        quitButton = dialogDisplay.Find("CloseButton").GetComponent<SimpleButton>();
        // The close button also restores the default yes/no/OK labels, which custom-option
        // questions overwrite.
        quitButton.OnClick = () =>
        {
            HidePanel();
            ResetButtons();
        };

        // Passing true includes inactive children, so emitters under hidden parts of the dialog
        // are still collected.
        audioEmitters = transform.GetComponentsInChildren<AudioEmitter>(true);

        OKButton.onClick.AddListener(() =>
        {
            HidePanel();
        });

        // Labels start out localized, so the first question already shows the yes/no text.
        ResetButtons();
    }

    public void ShowMessagePanel(string message, Color dialogDisplayBackgroundColor, bool suppressDefaultAudioEmission = false)
    {
        // The override color is applied after the shared show path, which resets the background
        // to originalColor.
        ShowMessagePanel(message, suppressDefaultAudioEmission);
        dialogDisplayBackground.color = dialogDisplayBackgroundColor;
    }

    public void ShowMessagePanelAtWorldPosition(string message, Vector2 cameraWorldPositon, Color dialogDisplayBackgroundColor, bool suppressDefaultAudioEmission = false)
    {
        // The camera moves before the panel shows; the background color is set last for the same
        // reason as in the overload above.
        Singleton<CameraController>.Instance.CenterCameraOnObject(cameraWorldPositon, 50f);
        ShowMessagePanel(message, suppressDefaultAudioEmission);
        dialogDisplayBackground.color = dialogDisplayBackgroundColor;
    }

    public void ShowMessagePanel(string message, bool suppressDefaultAudioEmission = false, TextAlignmentOptions alignment = TextAlignmentOptions.Center)
    {
        // Puts back the hide-only OK listener that an earlier action dialog replaced.
        OKButton.onClick.RemoveAllListeners();
        OKButton.onClick.AddListener(() =>
        {
            HidePanel();
        });

        InvokeShowMessagePanel(message, suppressDefaultAudioEmission, alignment);
    }

    /// <summary>
    /// Action-taking overload: the OK button and Enter key both run the given action, replacing any
    /// earlier OK listener until a plain message dialog restores the hide-only one.
    /// </summary>
    public void ShowMessagePanel(Action action, string message, bool suppressDefaultAudioEmission = false)
    {
        // Clearing first drops Enter handlers left by an earlier dialog. The action is then added,
        // and the show step appends HidePanel, so Enter runs the action and then hides the panel.
        Singleton<PlayerInputController>.Instance.onEnterButton = null;
        OKButton.onClick.RemoveAllListeners();
        OKButton.onClick.AddListener(() =>
        {
            action();
            HidePanel();
        });

        Singleton<PlayerInputController>.Instance.onEnterButton += action;

        InvokeShowMessagePanel(message, suppressDefaultAudioEmission);
    }

    /// <summary>
    /// Shared by both message overloads: hides the close button, clears the question flag and
    /// leaves only the OK button active.
    /// </summary>
    private void InvokeShowMessagePanel(string message, bool suppressDefaultAudioEmission, TextAlignmentOptions textAlignment = TextAlignmentOptions.Center)
    {
        quitButton.Toggle = false;
        isQuestion = false;

        dialogDisplayBackground.color = originalColor;

        Utils.AttemptEnableDisableGameObject(OKButton.gameObject, true);
        Utils.AttemptEnableDisableGameObject(yesButton.gameObject, false);
        Utils.AttemptEnableDisableGameObject(noButton.gameObject, false);
        messageText.alignment = textAlignment;
        messageText.text = message;

        // This adds to whatever onEnterButton already holds rather than replacing it; HidePanel
        // sets it back to null.
        Singleton<PlayerInputController>.Instance.onEnterButton += HidePanel;

        for (int i = 0; i < audioEmitters.Length; i++)
        {
            // A true flag silences every emitter on this panel for this show only; the next show
            // call sets the flag again.
            audioEmitters[i].suppressAudio = suppressDefaultAudioEmission;
        }

        ShowPanel();
    }

    public void ShowQuestionPanel(Action<bool> confirmationAction, string message, bool forceHide = true, bool showCloseButton = false, bool suppressDefaultAudioEmission = false)
    {
        InvokeShowQuestionPanel(confirmationAction, message, forceHide, showCloseButton, suppressDefaultAudioEmission);
    }

    private void InvokeShowQuestionPanel(Action<bool> confirmationAction, string message, bool forceHide, bool showCloseButton, bool suppressDefaultAudioEmission)
    {
        // Both Enter delegates are cleared before rewiring, so only this question's handlers
        // remain.
        Singleton<PlayerInputController>.Instance.onEnterYesButton = null;
        Singleton<PlayerInputController>.Instance.onEnterButton = null;

        quitButton.Toggle = showCloseButton;
        isQuestion = true;
        dialogDisplayBackground.color = originalColor;

        Utils.AttemptEnableDisableGameObject(OKButton.gameObject, false);
        Utils.AttemptEnableDisableGameObject(yesButton.gameObject, true);
        Utils.AttemptEnableDisableGameObject(noButton.gameObject, true);
        messageText.text = message;
        yesButton.onClick.RemoveAllListeners();
        // With forceHide false, the panel stays open after an answer and the caller has to close
        // it.
        yesButton.onClick.AddListener(() =>
        {
            confirmationAction(true);
            if (forceHide)
                HidePanel();
        });
        noButton.onClick.RemoveAllListeners();
        noButton.onClick.AddListener(() =>
        {
            confirmationAction(false);
            if (forceHide)
                HidePanel();
        });

        // Enter-yes passes the controller's bool to confirmationAction and then hides whatever
        // forceHide says; plain Enter only hides.
        Singleton<PlayerInputController>.Instance.onEnterYesButton += confirmationAction;
        Singleton<PlayerInputController>.Instance.onEnterYesButton += (bool status) => { HidePanel(); };
        Singleton<PlayerInputController>.Instance.onEnterButton += HidePanel;

        for (int i = 0; i < audioEmitters.Length; i++)
        {
            audioEmitters[i].suppressAudio = suppressDefaultAudioEmission;
        }

        ShowPanel();
    }

    public void ShowQuestionPanelCustomOptions(Action<bool> option, string message, string optionOneText, string optionTwoText, bool forceHide, bool suppressDefaultAudioEmission)
    {
        InvokeQuestionPanelCustomOptions(option, message, optionOneText, optionTwoText, forceHide, suppressDefaultAudioEmission);
    }

    /// <summary>
    /// Unlike InvokeShowQuestionPanel, this path leaves the PlayerInputController Enter delegates
    /// as they are and always shows the close button.
    /// </summary>
    private void InvokeQuestionPanelCustomOptions(Action<bool> option, string message, string optionOneText, string optionTwoText, bool forceHide, bool suppressDefaultAudioEmission)
    {
        quitButton.Toggle = true;
        isQuestion = true;

        dialogDisplayBackground.color = originalColor;

        Utils.AttemptEnableDisableGameObject(OKButton.gameObject, false);
        Utils.AttemptEnableDisableGameObject(yesButton.gameObject, true);
        Utils.AttemptEnableDisableGameObject(noButton.gameObject, true);
        messageText.text = message;
        // The custom labels stay on the buttons until ResetButtons runs, which each answer and the
        // close button do.
        yesButtonText.text = optionOneText;
        noButtonText.text = optionTwoText;
        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(() =>
        {
            option.Invoke(true);
            // The answer callback runs before the labels reset and before the optional hide.
            ResetButtons();
            if (forceHide)
                HidePanel();
        });
        noButton.onClick.RemoveAllListeners();
        noButton.onClick.AddListener(() =>
        {
            option.Invoke(false);
            ResetButtons();
            if (forceHide)
                HidePanel();
        });

        for (int i = 0; i < audioEmitters.Length; i++)
        {
            audioEmitters[i].suppressAudio = suppressDefaultAudioEmission;
        }

        ShowPanel();
    }

    private void ShowPanel()
    {
        isDisplayed = true;
        Utils.AttemptEnableDisableGameObject(gameObject, true);
        transform.SetAsLastSibling(); // Always displays the dialog panel on top of other dialogs.
    }

    /// <summary>
    /// With both delegates cleared, Enter does nothing until the next show call rewires it.
    /// </summary>
    public void HidePanel()
    {
        isDisplayed = false;
        Singleton<PlayerInputController>.Instance.onEnterYesButton = null;
        Singleton<PlayerInputController>.Instance.onEnterButton = null;
        Utils.AttemptEnableDisableGameObject(gameObject, false);
    }

    /// <summary>
    /// Ignores its argument; the bool parameter only lets it match an Action&lt;bool&gt; signature.
    /// </summary>
    public void HidePanel(bool status)
    {
        HidePanel();
    }

    public void ResetButtons()
    {
        noButtonText.text = LocalizationManager.GetLocalizedValue("generic.key.no");
        yesButtonText.text = LocalizationManager.GetLocalizedValue("generic.key.yes");
        OKButtonText.text = LocalizationManager.GetLocalizedValue("generic.key.ok");
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A message panel closes on any click on the panel, while a question needs an explicit
        // answer.
        if (!isQuestion)
            HidePanel();
    }
}
