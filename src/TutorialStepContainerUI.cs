using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Represents a visual representation of a Tutorial object. Made to be dynamically instantiated and customized through code.
/// </summary>
public class TutorialStepContainerUI : MonoBehaviour
{
    #region MEMBERS
    private TextMeshProUGUI headerText;
    private TextMeshProUGUI startInstructionText;

    private Transform tutorialTipsListTransform;
    private Transform tutorialChecklistTransform;
    private Transform instructionImagesListTransform;
    private Transform instructionVideosListTransform;

    private Image availabilityOverlayImage;
    private Transform completionBarTransform;
    private Image completionBarImage;
    private TextMeshProUGUI completionBarStatusText;

    private Tutorial tutorial;
    private TutorialToggle[] tutorialToggles;

    private Button skipButton;

    // Note: Prefab shortcuts.
    public GameObject tutorialTipContainerPrefab;
    public GameObject tutorialChecklistStepContainerPrefab;
    public GameObject imageContainerPrefab;
    public GameObject videoContainerPrefab;
    #endregion

    /// <summary>
    /// Initializes and sets up the tutorial step container UI with references to its components.
    /// </summary>
    public void InitializeContainer()
    {
        // Must run before SetContainerValues or Update, since both read the child references found
        // here. Each child is looked up by its exact name under this transform, so renaming one in
        // the prefab breaks setup.
        headerText = transform.Find("HeaderText").GetComponent<TextMeshProUGUI>();
        startInstructionText = transform.Find("StartInstructionText").GetComponent<TextMeshProUGUI>();

        tutorialTipsListTransform = transform.Find("TutorialTipsList");
        tutorialChecklistTransform = transform.Find("TutorialChecklist");
        instructionImagesListTransform = transform.Find("InstructionImagesList");
        instructionVideosListTransform = transform.Find("InstructionVideosList");

        completionBarTransform = transform.Find("CompletionBar");
        completionBarImage = completionBarTransform.GetComponent<Image>();
        completionBarStatusText = completionBarTransform.Find("StatusText").GetComponent<TextMeshProUGUI>();

        availabilityOverlayImage = transform.Find("AvailabilityOverlayImage").GetComponent<Image>();

        skipButton = transform.Find("SkipButton").GetComponent<Button>();
        // The listener is added on every call, so calling this twice makes one click open the skip
        // question twice.
        skipButton.onClick.AddListener(AttemptSkipTutorial);
    }

    /// <summary>
    /// Reads tutorial and tutorialToggles every frame, so the container must not be active before
    /// SetContainerValues has run.
    /// </summary>
    private void Update()
    {
        if (gameObject.activeInHierarchy)
        {
            UpdateTutorialToggles();
            UpdateTutorialStatus();
        }
    }

    /// <summary>
    /// Sets the values of UI elements from the provided tutorial object.
    /// </summary>
    /// <param name="tutorialStep">Tutorial step containing values to update the container UI with.</param>
    public void SetContainerValues(int tutorialStepIndex, Tutorial tutorialStep)
    {
        tutorial = tutorialStep;

        // Note: Ensure completion status feedback is updated in-case tutorial was previously completed.
        UpdateTutorialStatus();

        // Update header text.
        headerText.text = LocalizationManager.GetLocalizedValueVariables
            ("TutorialStepContainerUI.cs.key.10", new string[2]
            { tutorialStepIndex.ToString(), tutorialStep.headerText });

        // Update start instruction text.
        startInstructionText.text = tutorialStep.startInstructionText;

        // Update tip texts.
        if (tutorialStep.tipTexts.Length != 0)
        {
            // Empty tip strings are skipped, so the list can end up with no tips while still being
            // shown.
            for (int i = 0; i < tutorialStep.tipTexts.Length; i++)
            {
                if (!tutorialStep.tipTexts[i].Equals(""))
                {
                    GameObject tipContainer = Instantiate(tutorialTipContainerPrefab, tutorialTipsListTransform);
                    TextMeshProUGUI tipText = tipContainer.transform.Find("TipText").GetComponent<TextMeshProUGUI>();
                    // The trailing newline adds a blank line of spacing below each tip.
                    tipText.text = tutorialStep.tipTexts[i] + "\n";
                }
            }
        }
        else
        {
            // Only an array of length zero hides the list. An array holding only empty strings
            // leaves it visible and empty.
            Utils.AttemptEnableDisableGameObject(tutorialTipsListTransform.gameObject, false);
        }

        // Create tutorial toggles.
        CreateTutorialToggles(); // NOTE: SUPPOSED TO BE ALWAYS POPULATED!

        // Update instruction images.
        if (tutorialStep.imagePaths.Length != 0)
        {
            for (int i = 0; i < tutorialStep.imagePaths.Length; i++)
            {
                // NOTE: Need to be assigned in inspector!
                if (tutorialStep.imagePaths[i] != null)
                {
                    GameObject imageContainer = Instantiate(imageContainerPrefab, instructionImagesListTransform);
                    Sprite instructionImage = tutorialStep.imagePaths[i];
                    if (instructionImage != null)
                    {
                        // Fits the image inside a 1000 x 400 box and keeps its aspect ratio. For
                        // example, a 2000 x 400 texture gives ratios 0.5 and 1.0, so the smaller,
                        // 0.5, yields 1000 x 200.
                        float widthRatio = 1000.0f / instructionImage.texture.width;
                        float heightRatio = 400.0f / instructionImage.texture.height;
                        float ratio = Mathf.Min(widthRatio, heightRatio);

                        // Apply uniform scaling to the image.
                        int scaledWidth = (int)(instructionImage.texture.width * ratio);
                        // The cast truncates toward zero, so sizes can come out one pixel short.
                        int scaledHeight = (int)(instructionImage.texture.height * ratio);

                        imageContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(scaledWidth, scaledHeight);
                        imageContainer.GetComponent<Image>().sprite = instructionImage;
                    }
                }
            }
        }
        else
        {
            instructionImagesListTransform.gameObject.SetActive(false);
        }

        // Update instruction videos.
        if (tutorialStep.videoPaths.Length != 0)
        {
            for (int i = 0; i < tutorialStep.videoPaths.Length; i++)
            {
                if (!tutorialStep.videoPaths[i].Equals(""))
                {
                    GameObject videoDisplayContainer = Instantiate(videoContainerPrefab, instructionVideosListTransform);
                    VideoPlayer videoPlayer = videoDisplayContainer.GetComponent<VideoPlayer>();
                    Image displayScreen = videoDisplayContainer.GetComponent<Image>();
                    // The path is appended straight to Application.dataPath, so each entry has to
                    // begin with a separator.
                    videoPlayer.url = Application.dataPath + tutorialStep.videoPaths[i];

                    // Each video gets its own 1000 x 1000 render texture, which is created here
                    // and never released in this class.
                    RenderTexture renderTexture = new RenderTexture(1000, 1000, 0);
                    videoPlayer.targetTexture = renderTexture;
                    // Assigns to a copy of the Image's material, so each video container has its
                    // own material.
                    displayScreen.material = new Material(displayScreen.material);
                    displayScreen.material.mainTexture = renderTexture;

                    displayScreen.GetComponent<RectTransform>().sizeDelta = new Vector2(600f, 500f);
                }
            }
        }
        else
        {
            instructionVideosListTransform.gameObject.SetActive(false);
        }
    }

    public void CreateTutorialToggles()
    {
        // Destroy is deferred to the end of the frame, so the old children still sit under the
        // checklist while the new ones are added.
        for (int childIndex = 0; childIndex < tutorialChecklistTransform.childCount; childIndex++)
        {
            Destroy(tutorialChecklistTransform.GetChild(childIndex).gameObject);
        }

        if (tutorial.tutorialSteps.Length != 0)
        {
            // UpdateTutorialToggles indexes this array by step, so it must have one entry per
            // step. If there are no steps, the array is never created, and it is only safe because
            // the update loop then runs zero times.
            tutorialToggles = new TutorialToggle[tutorial.tutorialSteps.Length];

            for (int i = 0; i < tutorial.tutorialSteps.Length; i++)
            {
                // Instantiate tutorial toggle relative instruction text.
                GameObject tutorialChecklistStepContainer = Instantiate(tutorialChecklistStepContainerPrefab, tutorialChecklistTransform);
                TutorialToggle tutorialToggle = new TutorialToggle(tutorialChecklistStepContainer.GetComponentInChildren<Toggle>(),
                                tutorialChecklistStepContainer.GetComponentInChildren<Toggle>().GetComponentInChildren<TextMeshProUGUI>(),
                                tutorialChecklistStepContainer.GetComponent<Image>(),
                                tutorialChecklistStepContainer.transform.Find("AvailabilityOverlayImage").gameObject);

                tutorialToggle.toggleText.text = tutorial.tutorialSteps[i].instructionText;
                tutorialToggle.toggle.interactable = false;
                // Once the whole tutorial is completed, every step shows as checked, whatever its
                // own condition says.
                tutorialToggle.toggle.isOn = tutorial.tutorialSteps[i].stepCompleteCondition() || tutorial.isCompleted;

                tutorialToggle.toggleImage.color = tutorialToggle.toggle.isOn ? DataPlaceholderColors.Instance.lightGreen : DataPlaceholderColors.Instance.orange;
                // The overlay is shown on completed steps and hidden on pending ones.
                Utils.AttemptEnableDisableGameObject(tutorialToggle.availabilityOverlayImage, tutorialToggle.toggle.isOn);

                tutorialToggles[i] = tutorialToggle;
            }
        }
        else
        {
            // No step is defined for this tutorial, disable tutorial checklist.
            Utils.AttemptEnableDisableGameObject(tutorialChecklistTransform.gameObject, false);
        }

    }

    /// <summary>
    /// Updates the status of tutorial toggles based on completion conditions.
    /// </summary>
    private void UpdateTutorialToggles()
    {
        // Update listed instruction toggles.
        for (int i = 0; i < tutorial.tutorialSteps.Length; i++)
        {
            tutorialToggles[i].toggleText.text = tutorial.tutorialSteps[i].instructionText;
            tutorialToggles[i].toggle.interactable = false;
            // The toggles are re-evaluated every frame, so a condition that goes back to false
            // unchecks its toggle again.
            tutorialToggles[i].toggle.isOn = tutorial.tutorialSteps[i].stepCompleteCondition() || tutorial.isCompleted;

            if (tutorialToggles[i].toggle.isOn)
            {
                Utils.AttemptEnableDisableGameObject(tutorialToggles[i].availabilityOverlayImage, true);
                tutorialToggles[i].toggleImage.color = DataPlaceholderColors.Instance.lightGreen;
            }
            else
            {
                Utils.AttemptEnableDisableGameObject(tutorialToggles[i].availabilityOverlayImage, false);
                tutorialToggles[i].toggleImage.color = DataPlaceholderColors.Instance.orange;
            }
        }
    }

    /// <summary>
    /// Updates the tutorial status feedback to indicate whether it is active, not activated, or completed.
    /// </summary>
    private void UpdateTutorialStatus()
    {
        // An inactive tutorial shows the overlay only if it is not yet completed. A completed but
        // inactive one keeps the red "not active" bar with no overlay.
        if (!tutorial.isActive)
        {
            // Notify player that this tutorial is yet to be activated after completing a previous one.
            Utils.AttemptEnableDisableGameObject(availabilityOverlayImage.gameObject, !tutorial.isCompleted);
            completionBarImage.color = DataPlaceholderColors.Instance.lightRed;
            completionBarStatusText.text = LocalizationManager.GetLocalizedValue("TutorialStepContainerUI.cs.key.17");
        }
        else
        {
            Utils.AttemptEnableDisableGameObject(availabilityOverlayImage.gameObject, false);

            if (!tutorial.isCompleted)
            {
                // Notify player that this tutorial is active and yet to be completed.
                completionBarImage.color = DataPlaceholderColors.Instance.orange;
                completionBarStatusText.text = LocalizationManager.GetLocalizedValue("ProcurementContainerUI.cs.key.22");
            }
            else
            {
                // Notify player that this tutorial has been completed.
                completionBarImage.color = DataPlaceholderColors.Instance.lightGreen;
                completionBarStatusText.text = LocalizationManager.GetLocalizedValue("JobTaskContainerUI.cs.key.23");
            }
        }

    }

    private void AttemptSkipTutorial()
    {
        // SkipTutorial runs as the answer callback, with true when the player confirms.
        DialogPanel.Instance.ShowQuestionPanel(SkipTutorial, LocalizationManager.GetLocalizedValue("TutorialStepContainerUI.cs.key.20"), true, true, false);
    }

    private void SkipTutorial(bool action)
    {
        if (action)
        {
            // Passing true asks the controller to move on even though the current tutorial is not
            // complete.
            Singleton<TutorialController>.Instance.TryMoveToNextTutorial(true);
        }
    }
}

/// <summary>
/// <para>Represents a tutorial checklist toggle.</para>
/// <para>Needed to track changes independent to tutorial step instruction text changes.</para>
/// </summary>
public struct TutorialToggle
{
    /// <summary>
    /// This is a struct, so a copy taken from the array is separate from the array entry. The
    /// fields are references, though, so changing the widgets through a copy still shows on screen.
    /// </summary>
    public Toggle toggle;
    public TextMeshProUGUI toggleText;
    public Image toggleImage;
    public GameObject availabilityOverlayImage;

    public TutorialToggle(Toggle toggle, TextMeshProUGUI tutorialText, Image tutorialImage, GameObject availabilityOverlayImage)
    {
        this.toggle = toggle;
        toggleText = tutorialText;
        toggleImage = tutorialImage;
        this.availabilityOverlayImage = availabilityOverlayImage;
    }
}
