/*
 * Fills and updates one card in the tutorial branch picker. InitializeContainer runs once per
 * card: it caches the overlay, completion bar and button, makes clicks call displayBranch with
 * this card's branch type, and sets a localized header and description for the three known
 * branches. SetContainerValues then reflects progress: the card is locked behind an overlay until
 * the earlier step is completed, and the completion bar shows whether the branch is started or
 * done.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TutorialBranchContainerUI : MonoBehaviour
{
    private TextMeshProUGUI completionBarStatusText;
    private Transform completionBarTransform;

    private Image availabilityOverlayImage;

    private Button button;

    public void InitializeContainer(Action<Enums.TutorialBranchType> displayBranch, Enums.TutorialBranchType branchType)
    {
        var headerText = transform.Find("TutorialHeaderText").GetComponent<TextMeshProUGUI>();
        var descriptionText = transform.Find("TutorialDescriptionText").GetComponent<TextMeshProUGUI>();
        completionBarTransform = transform.Find("CompletionBar");
        completionBarStatusText = completionBarTransform.Find("StatusText").GetComponent<TextMeshProUGUI>();

        availabilityOverlayImage = transform.Find("AvailabilityOverlayImage").GetComponent<Image>();
        button = GetComponent<Button>();
        // The branch type is captured by the lambda, so every click reports the type given at
        // initialization.
        button.onClick.AddListener(() => {displayBranch(branchType);});

        switch(branchType)
        {
            case Enums.TutorialBranchType.SmallAirfield:
                headerText.text = LocalizationManager.GetLocalizedValue("TutorialBranchContainerUI.cs.key.5");
                descriptionText.text = LocalizationManager.GetLocalizedValue("TutorialBranchContainerUI.cs.key.6");
                break;
            case Enums.TutorialBranchType.RegionalAirport:
                headerText.text = LocalizationManager.GetLocalizedValue("TutorialBranchContainerUI.cs.key.7");
                descriptionText.text = LocalizationManager.GetLocalizedValue("TutorialBranchContainerUI.cs.key.8");
                break;
            case Enums.TutorialBranchType.InternationalAirport:
                headerText.text = LocalizationManager.GetLocalizedValue("TutorialBranchContainerUI.cs.key.9");
                descriptionText.text = LocalizationManager.GetLocalizedValue("TutorialBranchContainerUI.cs.key.10");
                break;
            // Any other branch type leaves the header and description texts as they are.
            default:
                break;
        }
    }

    public void SetContainerValues(bool isStarted, bool isCompleted, bool earlierStepCompleted)
    {
        // The overlay and interactable are always opposites: a card is locked and not clickable
        // until the earlier step is completed.
        availabilityOverlayImage.gameObject.SetActive(!earlierStepCompleted);
        button.interactable = earlierStepCompleted;

        // Not started and not done hides the bar. Started but not done shows the bar without
        // touching its status text. Done always shows the bar, even if isStarted is false.
        if(!isCompleted)
        {
            Utils.AttemptEnableDisableGameObject(completionBarTransform.gameObject, isStarted);
        }
        else
        {
            Utils.AttemptEnableDisableGameObject(completionBarTransform.gameObject, true);
            // The "done" label is uppercased with ToUpper, which follows the current culture's
            // casing rules.
            completionBarStatusText.text = LocalizationManager.GetLocalizedValue("generic.key.done").ToUpper();
        }
    }
}
