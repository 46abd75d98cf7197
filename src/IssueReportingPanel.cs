/*
 * Runs an in-game bug report form. It gathers its child UI references once and wires listeners so
 * each text field is checked again as the player types or finishes editing. On send it validates
 * every control and then passes the issue type, summary and description to a manager singleton.
 * That manager reports back through SetPanelAsConnected, SetPanelAsDisconnected and
 * SetFeedbackPanelAccordingToIssueSendCompletionResult, which drive one shared feedback overlay.
 * Screenshot capture shows a one-second notice, asks the manager for an image and fills the
 * preview in a callback. The touched flags, set on end edit and cleared by ResetPanel, decide
 * whether a failing field turns red.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class IssueReportingPanel : Singleton<IssueReportingPanel>, IPanel
{
    /// <summary>
    /// Logical visibility. ShowHidePanel acts only when this flag changes, and Update skips all
    /// input handling while it is false.
    /// </summary>
    public bool IsDisplayed { get; set; }

    /// <summary>
    /// Raised while a timed feedback message is on screen, so that SetPanelAsConnected does not
    /// close that message early.
    /// </summary>
    private bool isDisplayingFeedbackMessage;
    /// <summary>
    /// These stay false until the matching field fires onEndEdit. Until then a failing field keeps
    /// its normal color, so an untouched form is not painted red while the player is still typing.
    /// </summary>
    private bool hasAttemptedEditSummaryInputField;
    private bool hasAttemptedEditDescriptionInputField;

    private Canvas formPanel;
    private Dropdown issueTypesDropdown;
    private InputField summaryInputField;
    private InputField descriptionInputField;
    private Image screenshotImage;
    private Button captureScreenshotButton;
    private Canvas errorCanvas;
    private RectTransform errorRectTrans;
    private Image errorDisplay;
    private Text errorDisplayHeaderText;
    private Text errorDisplayDescriptionText;
    private Canvas feedbackPanel;
    private Text feedbackText;
    private Button closeFeedbackPanelButton;

    /// <summary>
    /// Color restored to a control once it passes validation. It is read from the summary field and
    /// also applied to the dropdown.
    /// </summary>
    private Color originalInputFieldColor;
    
    private void Awake() {
        base.Awake();
        // Every other method reads the references gathered here, so they must be in place before
        // any listener or Update runs.
        InitializePanel();
    }

    /// <summary>
    /// Children are looked up by fixed names under FormPanel and FeedbackPanel. If a child is
    /// renamed, Find returns null and the GetComponent call that follows throws.
    /// </summary>
    public void InitializePanel() {
        // Get corresponding references
        formPanel = transform.Find("FormPanel").GetComponent<Canvas>();
        issueTypesDropdown = formPanel.transform.Find("IssueTypesDropdown").GetComponent<Dropdown>();
        summaryInputField = formPanel.transform.Find("SummaryInputField").GetComponent<InputField>();
        descriptionInputField = formPanel.transform.Find("DescriptionInputField").GetComponent<InputField>();
        screenshotImage = formPanel.transform.Find("ScreenshotDisplay").Find("ScreenshotImage").GetComponent<Image>();
        captureScreenshotButton = formPanel.transform.Find("ScreenshotDisplay").Find("CaptureScreenshotButton").GetComponent<Button>();
        errorDisplay = formPanel.transform.Find("ErrorDisplay").GetComponent<Image>();
        errorCanvas = errorDisplay.GetComponent<Canvas>();
        errorRectTrans = errorDisplay.GetComponent<RectTransform>();
        errorDisplayHeaderText = errorDisplay.transform.Find("HeaderText").GetComponent<Text>();
        errorDisplayDescriptionText = errorDisplay.transform.Find("DescriptionText").GetComponent<Text>();
        feedbackPanel = transform.Find("FeedbackPanel").GetComponent<Canvas>();
        feedbackText = feedbackPanel.transform.Find("FeedbackText").GetComponent<Text>();
        closeFeedbackPanelButton = feedbackPanel.transform.Find("CloseFeedbackPanelButton").GetComponent<Button>();

        // Set event listeners
        // On end edits, check whether we've attempted an input -- and then update validity
        summaryInputField.onEndEdit.AddListener(a => {
            // The field is marked as touched before it is validated, so this first check can
            // already color it red as well as show the error popup.
            SetInputFieldAsHasAttemptedEdited(ref hasAttemptedEditSummaryInputField);
            UpdateSummaryInputFieldValidation(true);
        });

        descriptionInputField.onEndEdit.AddListener(a => {
            SetInputFieldAsHasAttemptedEdited(ref hasAttemptedEditDescriptionInputField);
            UpdateDescriptionInputFieldValidation(true);
        });

        // On value changed, update the validity of the field (but don't show the error display this first time)
        summaryInputField.onValueChanged.AddListener(a => {
            // While typing, false is passed so the popup is not moved or shown on each keystroke,
            // but the color still follows the result once the field has been touched.
            UpdateSummaryInputFieldValidation(false);
        });

        descriptionInputField.onValueChanged.AddListener(a => {
            UpdateDescriptionInputFieldValidation(false);
        });

        // Screenshot capturing listener
        captureScreenshotButton.onClick.AddListener(() => { StartCoroutine(BeginScreenshotCapture()); });

        // Send button event listener
        transform.Find("SendButton").GetComponent<Button>().onClick.AddListener(() => { AttemptSendIssue(); });

        // Close feedback panel button
        closeFeedbackPanelButton.onClick.AddListener(() => { HideFeedbackPanel(); });

        // Set original input field colors
        originalInputFieldColor = summaryInputField.image.color;

        // Hide panel
        ShowHidePanel(false);
        // IsDisplayed is still false at this point, so ShowHidePanel(false) changes no flag and
        // only runs its final enable/disable step. ResetPanel then clears the form.
        ResetPanel();
    }

    /// <summary>
    /// Acts only on a real change of state. Showing the panel while a send is still pending
    /// re-enables the overlay so the pending message stays visible, and hiding an open panel
    /// disables the overlay. The GameObject itself is toggled only when the parent has no
    /// PanelAnimationHandler; otherwise visibility is left to that handler.
    /// </summary>
    public void ShowHidePanel(bool value) {
        if (value && !IsDisplayed) {
            IsDisplayed = true;
            if (Singleton<JiraManager>.Instance.isAttemptingToSendIssue) feedbackPanel.enabled = true;
        } else if (!value && IsDisplayed) {
            IsDisplayed = false;
            feedbackPanel.enabled = false;
        }

        if (transform.parent.GetComponent<PanelAnimationHandler>() == null) 
            Utils.AttemptEnableDisableGameObject(gameObject, IsDisplayed);
    }

    /// <summary>
    /// While the panel is shown, the player keyboard input flag is cleared whenever either text
    /// field has focus, and Tab moves focus between the two fields.
    /// </summary>
    private void Update() {
        if (IsDisplayed) {
            // Check whether we need to allow player input right now
            PlayerInputController.allowPlayerKeyboardInput = !summaryInputField.isFocused && !descriptionInputField.isFocused;

            // Tab navigation between input fields
            if (Input.GetKeyDown(KeyCode.Tab)) {
                SetInputFieldFocusByTabAction();
            }
        }
    }

    public void UpdatePanel() {
        
    }

    /// <summary>
    /// Closes a connection-error overlay once the connection returns, but leaves a timed message
    /// alone while isDisplayingFeedbackMessage is set.
    /// </summary>
    public void SetPanelAsConnected() {
        if (!isDisplayingFeedbackMessage && feedbackPanel.enabled) HideFeedbackPanel();
    }

    public void SetPanelAsDisconnected(string resultMessage) {
        // Shows an untimed error overlay with no close button. The guard stops repeated calls from
        // overwriting an overlay that is already open.
        if (!feedbackPanel.enabled) DisplayFeedbackPanel(
            "Cannot connect to server...\n" +
            "\n" +
            "Error: " + resultMessage + ".",
            SingletonNonDestroy<DataPlaceholderColors>.Instance.offWhite,
            SingletonNonDestroy<DataPlaceholderColors>.Instance.darkRed.Opacity(0.75f),
            false
        );
    }

    // Returns whether validation passed or not
    private bool UpdateSummaryInputFieldValidation(bool displayErrorDisplay) {
        // Check for empty field first
        if (summaryInputField.text.Equals("") 
        || summaryInputField.text.Equals("Summarize the bug in a short title (in English)") 
        || summaryInputField.text.Equals("You need to enter a bug title!") 
        || summaryInputField.text.Equals("You need to enter a longer bug title!")) {
            // Text equal to the placeholder prompt or to one of the earlier error prompts counts
            // as empty. The popup is shown only on end edit or send, never while typing.
            if (displayErrorDisplay) DisplayErrorDisplay(
                summaryInputField.GetComponent<RectTransform>(), 
                "Field not valid!", 
                "You need to enter a valid bug title!"
            );

            // Red is applied only after the player has finished editing the field once, so a
            // freshly reset form is not highlighted.
            if (hasAttemptedEditSummaryInputField) summaryInputField.image.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            
            return false;
        } else if (summaryInputField.text.Length < 10) {
            // Reached only for text that is non-empty and not a prompt. For example, "Crash" has 5
            // characters and fails here, while "Game froze" has exactly 10 and passes.
            if (displayErrorDisplay) DisplayErrorDisplay(
                summaryInputField.GetComponent<RectTransform>(),
                "Field not valid!",
                "You need to enter a longer bug title (at least 10 characters)!"
            );

            if (hasAttemptedEditSummaryInputField) summaryInputField.image.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;

            return false;
        } else {
            // On success the popup is hidden only when popups were requested, but the field color
            // is reset in both cases.
            if (displayErrorDisplay) HideErrorDisplay();
            summaryInputField.image.color = originalInputFieldColor;

            return true;
        }
    }

    // Returns whether validation passed or not
    private bool UpdateDescriptionInputFieldValidation(bool displayErrorDisplay) {
        // Check for empty field first
        if (descriptionInputField.text == "" 
        || descriptionInputField.text.Equals("You need to enter a description!") 
        || descriptionInputField.text.Equals("You need to enter a description!")) {
            // Same rule order as the summary: empty or prompt text fails first, then any text
            // shorter than 10 characters.
            if (displayErrorDisplay) DisplayErrorDisplay(
                descriptionInputField.GetComponent<RectTransform>(), 
                "Field not valid!", 
                "You need to enter a description!"
            );

            if (hasAttemptedEditDescriptionInputField) descriptionInputField.image.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;

            return false;
        } else if (descriptionInputField.text.Length < 10) {
            if (displayErrorDisplay) DisplayErrorDisplay(
                descriptionInputField.GetComponent<RectTransform>(), 
                "Field not valid!", 
                "You need to enter a longer description (at least 10 characters)!"
            );

            if (hasAttemptedEditDescriptionInputField) descriptionInputField.image.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            
            return false;
        } else {
            // The popup is hidden here whatever displayErrorDisplay says. A passing description
            // therefore hides whichever field's error the shared popup was showing.
            HideErrorDisplay();
            descriptionInputField.image.color = originalInputFieldColor;

            return true;
        }
    }

    // Use ref to update the input fields' "edited" properties
    private void SetInputFieldAsHasAttemptedEdited(ref bool boolValue) {
        // A ref parameter lets one helper set whichever of the two touched flags the listener
        // passes in.
        boolValue = true;
    }

    // Validates the stuff within the input fields
    private bool InputFieldValuesValidated() {
        // All three checks run even after one fails, so every invalid control is highlighted at
        // once instead of stopping at the first failure.
        bool isValidated = true;

        // Dropdown validation -- set resulting panel under this condition to red color & set isValidated to false
        if (issueTypesDropdown.value != 0) {
            // Any selection other than index 0 is marked red and fails validation.
            issueTypesDropdown.image.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            isValidated = false;
        } else {
            issueTypesDropdown.image.color = originalInputFieldColor;
        }

        // Summary field validation -- set resulting panel under this condition to red color & set isValidated to false
        if (!UpdateSummaryInputFieldValidation(true)) isValidated = false;

        // Description field validation -- set resulting panel under this condition to red color & set isValidated to false
        if (!UpdateDescriptionInputFieldValidation(true)) isValidated = false;

        // Both field checks use the same popup. When both fail, the description's message is the
        // one left showing, because it is written last.
        return isValidated;
    }

    private void DisplayErrorDisplay(RectTransform transformToAttachTo, string header, string description) {
        // Keeps the popup's own x and moves it to the target field's anchored y plus 10. For
        // example, a field at y = -120 puts the popup at -110.
        errorRectTrans.anchoredPosition = new Vector2(errorRectTrans.anchoredPosition.x, transformToAttachTo.anchoredPosition.y + 10);
        errorDisplayHeaderText.text = header;
        errorDisplayDescriptionText.text = description;
        errorCanvas.enabled = true;
    }

    private void HideErrorDisplay() {
        errorCanvas.enabled = false;
    }

    private IEnumerator BeginScreenshotCapture() {
        // The button stays disabled for the whole capture, so no second capture can start until
        // CompleteScreenshotCapture turns it back on.
        captureScreenshotButton.enabled = false;

        // Waits out the one-second "Capturing screenshot..." notice, which hides the overlay when
        // it ends, before the capture is requested.
        yield return StartCoroutine(DisplayFeedbackPanelDuringSeconds("Capturing screenshot...", 1, SingletonNonDestroy<DataPlaceholderColors>.Instance.offWhite, SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack, false));
    
        // CompleteScreenshotCapture is handed to the manager as the callback to run once it has
        // the image.
        Singleton<JiraManager>.Instance.InvokeCaptureIssueScreenshot(new System.Action(CompleteScreenshotCapture));
    }

    private void CompleteScreenshotCapture() {
        // Obtain screenshot texture
        Texture2D texture2D = Singleton<JiraManager>.Instance.screenshotImage;

        // Create rect
        Rect rect = new Rect(0, 0, texture2D.width, texture2D.height);

        // Create sprite
        Sprite sprite = Sprite.Create(texture2D, rect, new Vector2(0, 0), 1f);
        // The preview sprite covers the whole stored texture with a bottom-left pivot. It reads
        // the texture the manager saved, so it depends on running from the capture callback.
        screenshotImage.sprite = Sprite.Create(texture2D, rect, new Vector2(0, 0), 0.01f);
        screenshotImage.enabled = true;

        // Update feedback panel
        HideFeedbackPanel();

        // Turning the button back on last allows another capture only after the preview and
        // overlay are updated.
        captureScreenshotButton.enabled = true;
    }

    private void AttemptSendIssue() {
        if (InputFieldValuesValidated()) {
            string summary, description;
            summary = summaryInputField.text;
            description = descriptionInputField.text;
            // The issue type sent is the text of the selected option, so it depends on the list
            // supplied by SetIssueTypeDropdown.
            string issueType = issueTypesDropdown.options[issueTypesDropdown.value].text;

            Singleton<JiraManager>.Instance.SendForm(issueType, summary, description);
            // This overlay has no timer and no close button. It stays until a result callback
            // replaces it or SetPanelAsConnected hides it.
            DisplayFeedbackPanel("Sending bug report...", SingletonNonDestroy<DataPlaceholderColors>.Instance.offWhite, SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack, false);
        }
    }

    public void EnableDisableMetaPanels(bool status) {
        Singleton<GameSettingsPanelUI>.Instance.gameObject.SetActive(status);
    }

    public void SetFeedbackPanelAccordingToIssueSendCompletionResult(bool result, string resultMessage) {
        // Success shows a 30-second message with a close button and clears the form. Failure shows
        // a 10-second message on dark red and keeps the entered text so the player can try again.
        if (result) {
            DisplayFeedbackPanel(
            "Bug report sent!\n" +
            "\n" +
            "Issue number is: " + resultMessage + "\n" +
            "\n" +
            "The issue key has been printed in your game log.\n" + 
            "\n" +
            "Thank you for helping out in making \n Airport CEO a more stable game!", 30, SingletonNonDestroy<DataPlaceholderColors>.Instance.offWhite, SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack, true);
        
            ResetPanel();
        } else {
            DisplayFeedbackPanel(
                "Bug report failed! Error: " + resultMessage + ".\n" +
                "\n" +
                "Please try again later or let us know at support@studio.example (include error code)."
            , 10, SingletonNonDestroy<DataPlaceholderColors>.Instance.offWhite, SingletonNonDestroy<DataPlaceholderColors>.Instance.darkRed, true);
        }
    }

    public void DisplayFeedbackPanel(string feedbackMessage, Color inputTextColor, Color inputPanelColor, bool displayCancelButton) {
        // Overwrites the message, colors and close-button state of the one shared overlay, so any
        // later call replaces whatever is shown.
        closeFeedbackPanelButton.gameObject.SetActive(displayCancelButton);
        feedbackText.text = feedbackMessage;
        feedbackText.color = inputTextColor;
        feedbackPanel.transform.GetComponent<Image>().color = inputPanelColor.Opacity(0.75f);
        feedbackPanel.enabled = true;
    }

    private void DisplayFeedbackPanel(string feedbackMessage, int secondsToDisplay, Color inputTextColor, Color inputPanelColor, bool displayCancelButton) {
        // Coroutines cannot start on an inactive GameObject, so when the panel is inactive the
        // timed message is simply not shown.
        if (gameObject.activeInHierarchy) StartCoroutine(DisplayFeedbackPanelDuringSeconds(feedbackMessage, secondsToDisplay, inputTextColor, inputPanelColor, displayCancelButton));
    }

    public IEnumerator DisplayFeedbackPanelDuringSeconds(string feedbackMessage, int secondsToDisplay, Color inputTextColor, Color inputPanelColor, bool displayCancelButton) {
        // The flag stays raised for the display period. WaitForSecondsRealtime ignores time scale,
        // so a paused game does not stretch the message.
        isDisplayingFeedbackMessage = true;
        DisplayFeedbackPanel(feedbackMessage, inputTextColor, inputPanelColor, displayCancelButton);
        yield return new WaitForSecondsRealtime(secondsToDisplay);
        HideFeedbackPanel();
        isDisplayingFeedbackMessage = false;
    }

    private void HideFeedbackPanel() {
        StopCoroutine("DisplayFeedbackPanelDuringSeconds");
        feedbackPanel.enabled = false;
        // The text is cleared as well as the canvas disabled, so no stale message remains for the
        // next display.
        feedbackText.text = "";
    }

    public void SetIssueTypeDropdown(List<string> dropdownOptions) {
        // Replaces every option and refreshes the caption, which AttemptSendIssue reads back by
        // index.
        issueTypesDropdown.ClearOptions();
        issueTypesDropdown.AddOptions(dropdownOptions);
        issueTypesDropdown.RefreshShownValue();
    }

    private void SetInputFieldFocusByTabAction() {
        // Tab switches between the two fields only when one of them has focus. With neither
        // focused, nothing happens.
        InputField currentField = null;
        InputField nextField = null;

        // Check what field we are currently focused on
        if (summaryInputField.isFocused) {
            currentField = summaryInputField;
            nextField = descriptionInputField;
        } else if (descriptionInputField.isFocused) {
            currentField = descriptionInputField;
            nextField = summaryInputField;
        }

        // Deactivate first to make sure focus is properly set after
        if (nextField != null && currentField != null) {
            currentField.DeactivateInputField();
            nextField.Select();
            nextField.ActivateInputField();
        }
    }

    private void ResetPanel() {
        // Reset form elements
        issueTypesDropdown.value = 0;

        // The flags are cleared before the texts are emptied. The change callbacks that setting
        // the text fires therefore do not paint the empty fields red.
        hasAttemptedEditSummaryInputField = false;
        hasAttemptedEditDescriptionInputField = false;
        
        summaryInputField.text = "";
        summaryInputField.transform.Find("Placeholder").GetComponent<Text>().text = "Summarize the bug in a short title (in English)";

        descriptionInputField.text = "";
        descriptionInputField.transform.Find("Placeholder").GetComponent<Text>().text = "Tell us what happened and how can we reproduce the issue. Please note that we will only process bug reports written in English.";

        // The preview is hidden and its sprite dropped, so a screenshot from an earlier report is
        // not kept.
        screenshotImage.enabled = false;
        screenshotImage.sprite = null;
    }
}
