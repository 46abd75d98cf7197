/*
 * Drives the tutorial panel in two phases, using tutorial data read from the TutorialController
 * singleton. The first phase is an introduction that the next and previous buttons step through:
 * each step moves a bubble highlight between dashboard buttons and opens or closes management
 * panels. After that, the panel shows either the current step of the active tutorial as one
 * toggle, or a browsable checklist of every step of a tutorial in the current branch. The panel is
 * refreshed by the time and tutorial controllers, which it subscribes to as an observer, and by a
 * coroutine that polls while it is displayed. InitializeFrontTutorialPanel looks up every child
 * and wires every listener, so it has to run before anything else touches the panel's fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FrontTutorialUI : MonoBehaviour, IObserverMinutesTimeInstant, IObserverTutorial {

    /// <summary>
    /// Assigned in InitializeFrontTutorialPanel, so it refers to whichever panel was initialised
    /// last.
    /// </summary>
    public static FrontTutorialUI Instance;
    /// <summary>
    /// Changed only by ShowHideFrontTutorialPanel. It gates the periodic refresh, the minute
    /// notification and PopOutIfAllowed.
    /// </summary>
    public bool isDisplayed;

    /// <summary>
    /// When true, the panel lists every step of the tutorial at tutorialToShowIndex and the next
    /// and previous buttons browse the branch. When false, it shows only the controller's current
    /// step.
    /// </summary>
    private bool showChecklist;
    /// <summary>
    /// True while the panel shows a tutorial's start text and waits for the player. It suppresses
    /// the periodic refresh and makes the next button call StartNextTutorial.
    /// </summary>
    private bool showNextTutorialIntro;

    private TextMeshProUGUI timeText;
    private Image frontTutorialPanel;

    // Toggle containers
    public GameObject toggleLine;
    /// <summary>
    /// The toggle pool has a fixed size, so the checklist can show at most 15 steps of a tutorial.
    /// </summary>
    private const int maxNbrOfToggles = 15;
    private TutorialToggle[] toggles;

    // Image containers
    public GameObject stepImagePrefab;
    private const int maxNbrOfImages = 5;
    private GameObject[] stepImageObject;
    private Image[] stepImages;

    // Text
    private TextMeshProUGUI branchHeader;
    private TextMeshProUGUI tutorialIntroText;
    private TextMeshProUGUI tutorialTipsText;
    private Color tutorialBlue, tutorialGreen, notActiveTextColor;

    //Buttons
    private GameObject buttonContainer;
    private GameObject skipButtonContainer;
    private Button nextButton;
    private Button previousButton;
    private Button disablePopButton;
    private SimpleButton hidePanelButton;
    private Button toggleChecklistButton;
    [Space]
    public Button tutorialPanelButton;
    [Space]
    //Introduction the bubble that goes around the build button
    public BubbleEffectHandler2 buildBubble;
    public BubbleEffectHandler2 dashboardBubble;
    public BubbleEffectHandler2 economyBubble;
    public BubbleEffectHandler2 operationBubble;
    public BubbleEffectHandler2 openBubble;
    public BubbleEffectHandler2 contractorBubble;
    public BubbleEffectHandler2 emailBubble;
    public BubbleEffectHandler2 flightPlannerBubble;
    public BubbleEffectHandler2 ratingBubble;

    /// <summary>
    /// Index into ActiveTutorialBranch of the tutorial shown in the checklist.
    /// NotifyBranchCompleted sets it to -1, and StartNextTutorial or the clamp in
    /// NotifyTutorialCompleted brings it back to 0.
    /// </summary>
    private int tutorialToShowIndex;
    /// <summary>
    /// One-based position in the introduction, set to 1 by StartIntroduction and moved by the next
    /// and previous buttons.
    /// </summary>
    private int introductionStep;
    /// <summary>
    /// Index of the last step SetToggleValues has seen. A larger index reported by the controller
    /// counts as a newly completed step.
    /// </summary>
    private int lastCompletedStep;

    private PanelAnimationHandler panelAnimationHandler;

    /// <summary>
    /// These properties query the controller on every access, so the branch and tutorial always
    /// reflect its current state.
    /// </summary>
    private List<Tutorial> ActiveTutorialBranch => Singleton<TutorialController>.Instance.GetCurrentBranch();
    private Tutorial ActiveTutorial => Singleton<TutorialController>.Instance.GetCurrentTutorial();
    /// <summary>
    /// The flag is stored on the controller, so any other code that reads it sees the same value.
    /// </summary>
    private bool IntroductionCompleted
    {
        get => Singleton<TutorialController>.Instance.IntroductionCompleted;
        set => Singleton<TutorialController>.Instance.IntroductionCompleted = value;
    }

    /// <summary>
    /// Looks up children, builds the toggle and image pools, wires the buttons and subscribes to
    /// both controllers. It must run once before Start's coroutine or any button click.
    /// </summary>
    public void InitializeFrontTutorialPanel()
    {
        Instance = this;
        timeText = transform.Find("TimeText").GetComponent<TextMeshProUGUI>();
        frontTutorialPanel = transform.Find("PanelBackground").GetComponent<Image>();

        InitializeToggleContainer();
        InitializeImageContainer();

        // The toggle lines were instantiated at the end of the child list. Moving the image
        // container, tips text and buttons back to the end keeps them after the toggles in
        // hierarchy order, which controls both layout and draw order.
        transform.Find("ImageContainer").SetAsLastSibling();

        tutorialTipsText = transform.Find("FrontTutorialTips").GetComponent<TextMeshProUGUI>();
        tutorialTipsText.transform.SetAsLastSibling();

        transform.Find("ButtonContainer").SetAsLastSibling();

        SetColors();
        InitializeButtons();

        branchHeader = transform.Find("FrontTutorialBar/Text").GetComponent<TextMeshProUGUI>();
        branchHeader.text = LocalizationManager.GetLocalizedValue("generic.key.introduction");
        tutorialIntroText = transform.Find("FrontTutorialStepText").GetComponent<TextMeshProUGUI>();

        panelAnimationHandler = GetComponent<PanelAnimationHandler>();

        showNextTutorialIntro = false;
        isDisplayed = false;
        showChecklist = false;

        // Only the Introduction branch carries the introduction; starting in any later branch marks
        // it as already done.
        IntroductionCompleted = Singleton<TutorialController>.Instance.currentBranchType != TutorialController.TutorialBranch.Introduction;
        // Seeds lastCompletedStep with the current step so that the first refresh does not treat
        // progress already made as a fresh completion.
        Singleton<TutorialController>.Instance.GetCurrentTutorialStep(out lastCompletedStep);

        if (!IntroductionCompleted) {
            tutorialIntroText.text = LocalizationManager.GetLocalizedValue("TutorialController.cs.key.3");
        }

        // Listeners and subscriptions come last, so no click or notification arrives before the
        // fields are assigned.
        AddListeners();
        Singleton<TimeController>.Instance.Subscribe(this);
        Singleton<TutorialController>.Instance.Subscribe(this);
    }

    public void Start()
    {
        // Starts the polling loop that keeps the step view up to date.
        StartCoroutine(UpdatePanel());
    }

    private void SetColors()
    {
        tutorialBlue = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue;
        // Color is a struct, so changing alpha here leaves the shared palette colour untouched.
        // The value 0.78 makes the panel background partly transparent.
        tutorialBlue.a = 0.78f;

        tutorialGreen = SingletonNonDestroy<DataPlaceholderColors>.Instance.green;
        tutorialGreen.a = 0.78f;

        notActiveTextColor = Color.white;
        notActiveTextColor.a = 0.6f;
    }

    private void InitializeToggleContainer()
    {
        toggles = new TutorialToggle[maxNbrOfToggles];

        for (int i = 0; i < maxNbrOfToggles; i++) {
            // Each line is parented to this panel, and the TutorialToggle constructor hides it and
            // unchecks its toggle.
            var go = Instantiate(toggleLine, transform);
            // Passing true lets GetComponentInChildren find components on inactive children too.
            toggles[i] = new TutorialToggle(go, go.GetComponentInChildren<Toggle>(true), go.GetComponentInChildren<TextMeshProUGUI>(true));
        }
    }

    private void InitializeImageContainer()
    {
        // Creating the image containers
        stepImageObject = new GameObject[maxNbrOfImages];
        stepImages = new Image[maxNbrOfImages];

        for (int i = 0; i < stepImages.Length; i++) {

            stepImageObject[i] = Instantiate(stepImagePrefab, transform.Find("ImageContainer").transform);
            stepImages[i] = stepImageObject[i].GetComponent<Image>();
            // Each image object is named with a localised prefix followed by its pool index.
            stepImages[i].transform.name = LocalizationManager.GetLocalizedValue("FrontTutorialUI.cs.key.4") + i;
            stepImageObject[i].SetActive(false);
        }
    }

    private void InitializeButtons()
    {
        buttonContainer = transform.Find("ButtonContainer").gameObject;
        skipButtonContainer = transform.Find("SkipButtonContainer").gameObject;

        nextButton = transform.Find("ButtonContainer/NextTutorialButton").GetComponent<Button>();
        // Initial button state: next is visible, while previous and disable-pop stay hidden until
        // a step needs them.
        nextButton.gameObject.SetActive(true);

        previousButton = transform.Find("ButtonContainer/PreviousTutorialButton").GetComponent<Button>();
        previousButton.gameObject.SetActive(false);

        disablePopButton = transform.Find("ButtonContainer/DisablePopButton").GetComponent<Button>();
        disablePopButton.gameObject.SetActive(false);

        var startIntroductionButton = transform.Find("SkipButtonContainer/StartIntroButton").GetComponent<Button>();
        startIntroductionButton.onClick.AddListener(() => { StartIntroduction(); });

        var skipIntroductionButton = transform.Find("SkipButtonContainer/SkipIntroButton").GetComponent<Button>();
        // Skipping also hides the panel. ShowHideFrontTutorialPanel acts only while the UI is
        // shown and the panel is currently displayed.
        skipIntroductionButton.onClick.AddListener(() =>
        {
            SkipIntroduction();
            ShowHideFrontTutorialPanel(false);
        });

        hidePanelButton = transform.Find("FrontTutorialBar/CloseButton").GetComponent<SimpleButton>();
        // Closing is disabled until the introduction is finished or skipped.
        ToggleCloseButton(false);

        toggleChecklistButton = transform.Find("FrontTutorialBar/ToggleChecklistButton").GetComponent<Button>();
        ((Graphic)toggleChecklistButton.GetComponent<Image>()).color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue;

        // The checklist button stays hidden until a tutorial is started.
        ToggleCheckListButton(false);

    }

    public void AddListeners()
    {
        // Before the introduction is done, next advances the intro. Afterwards it either starts
        // the pending tutorial or browses forward in the checklist.
        nextButton.onClick.AddListener(() =>
        {
            if (IntroductionCompleted)
            {
                if (showNextTutorialIntro) StartNextTutorial();
                else ShowNextTutorialStep();
            }
            else
            {
                SetNextIntroductionStep();
                SetIntroductionValues();
            }
        });

        previousButton.onClick.AddListener(() =>
        {
            if (IntroductionCompleted)
            {
                ShowPreviousTutorialStep();
            }
            else
            {
                GoToPreviousIntroductionStep();
                SetIntroductionValues();
            }
        });

        // Turns the pop-out-on-completion setting off, then hides the button and the panel.
        disablePopButton.onClick.AddListener(() =>
        {
            GameSettingManager.EnableTutorialWindowPopOutOnSegmentCompletion = false;
            disablePopButton.gameObject.SetActive(false);
            ShowHideFrontTutorialPanel(false);
        });

        // The close button can hide the panel only after the introduction, so the intro cannot be
        // dismissed this way.
        hidePanelButton.OnClick = () =>
        {
            if (IntroductionCompleted) {
                ShowHideFrontTutorialPanel(false);
            }
        };

        // Flips between the step view and the checklist, then redraws.
        toggleChecklistButton.onClick.AddListener(() => {
            showChecklist = !showChecklist;
            SetValues();
        });

        // The launcher button reopens the panel, again only after the introduction.
        tutorialPanelButton.onClick.AddListener(() =>
        {
            if (IntroductionCompleted) {
                ShowHideFrontTutorialPanel(true);
            }
        });
    }

    /// <summary>
    /// Uses real-time waits, so it keeps running while game time is paused. While the panel shows
    /// the step view it refreshes every second; otherwise it rechecks every three seconds. Once the
    /// branch is Completed, it refreshes one last time and the coroutine ends for good.
    /// </summary>
    IEnumerator UpdatePanel()
    {
        while (true) {

            if (isDisplayed && !showNextTutorialIntro && IntroductionCompleted) {

                NotifyMinuteHasPassedInstant();

                if (Singleton<TutorialController>.Instance.currentBranchType == TutorialController.TutorialBranch.Completed) break;

                yield return new WaitForSecondsRealtime((float)1.0);
            }
            else {
                yield return new WaitForSecondsRealtime((float)3.0);
            }
        }
    }

    /// <summary>
    /// Leaves the start-text view: shows the navigation buttons, blue background, close and
    /// checklist buttons, then draws the current tutorial.
    /// </summary>
    private void StartNextTutorial()
    {
        Utils.AttemptEnableDisableGameObject(nextButton.gameObject, true);
        Utils.AttemptEnableDisableGameObject(previousButton.gameObject, true);
        Utils.AttemptEnableDisableGameObject(disablePopButton.gameObject, false);

        showNextTutorialIntro = false;
        // Recovers from the -1 set by NotifyBranchCompleted.
        if (tutorialToShowIndex < 0) tutorialToShowIndex = 0;
        frontTutorialPanel.color = tutorialBlue;
        ToggleCloseButton(true);
        ToggleCheckListButton(true);
        SetValues();
    }

    private void ShowNextTutorialStep()
    {
        ToggleCheckListButton(true);

        // If the branch is null, Count - 1 is null and the lifted comparison is false, so the
        // index stays put. With Count 3 the index can reach 2 and then stops.
        if (tutorialToShowIndex < ActiveTutorialBranch?.Count - 1) tutorialToShowIndex++;
        SetValues();
    }

    private void ShowPreviousTutorialStep()
    {
        if (tutorialToShowIndex > 0) tutorialToShowIndex--;
        SetValues();
    }

    /// <summary>
    /// When SetToggleValues returns false, text, images and buttons keep their current content, so
    /// the panel goes on showing the step that was just completed.
    /// </summary>
    private void SetValues()
    {
        if (SetToggleValues()) {
            SetTextValues();
            SetImageValues();
            SetButtonValues();
        }
    }

    // Every x minute (in the Updater) and when the player changes to next tutorial
    //Sets the toggles in the incomplete tutorial to display the values of the steps that are not complete
    //Or when u complete a segment - this tells ur next steps
    private bool SetToggleValues()
    {
        // Checklist view: every step of the browsed tutorial is listed. All steps are ticked if
        // the tutorial is completed; otherwise each step's condition is evaluated live.
        if (showChecklist) {
            if (ActiveTutorialBranch != null) {
                bool thisTrigger = ActiveTutorialBranch[tutorialToShowIndex].isCompleted;

                for (int i = 0; i < toggles.Length; i++) {
                    // This is the same test as i < tutorialSteps.Length, so pool slots beyond the
                    // step count are hidden.
                    if (i <= ActiveTutorialBranch[tutorialToShowIndex].tutorialSteps.Length - 1) {
                        TutorialStep step = ActiveTutorialBranch[tutorialToShowIndex].tutorialSteps[i];
                        toggles[i].SetToggle(thisTrigger || step.stepCompleteCondition(), step.instructionText);
                    } else {
                        toggles[i].ShowHideToggle(false);
                    }
                }
            }
        }
        else {
            // Step view: only toggles[0] is used, to show the controller's current step.
            HideAllToggles();

            // If the step has just been completed we should first still be telling the player the step has been completed and stop there.
            // User needs to push the next button to get the view updated to the next instructions. 
            if (Singleton<TutorialController>.Instance.GetCurrentTutorialStep(out int currentStep) is { } step) {
                // Example: lastCompletedStep is 2 and the controller now reports 3. The code
                // stores 3, shows step index 2 ticked with its own text, and returns false. On the
                // next refresh 3 is no longer greater, so step 3 is shown unticked.
                if (currentStep > lastCompletedStep) {
                    
                    lastCompletedStep = currentStep;
                    
                    // Step 0 has no earlier step to show as done.
                    if (currentStep > 0) {
                        toggles[0].SetToggle(true, this.ActiveTutorial?.tutorialSteps[currentStep - 1].instructionText);
                    }
                    
                    return false;
                }
                
                toggles[0].SetToggle(false, step.instructionText);
            }
        }
        return true;
    }

    private void SetButtonValues()
    {
        // Browsing buttons exist only in the checklist view.
        buttonContainer.SetActive(showChecklist);

        toggleChecklistButton.interactable = !showNextTutorialIntro;

        if (showChecklist) {
            // With a null branch both lifted comparisons are false, so next is disabled.
            nextButton.interactable = tutorialToShowIndex < ActiveTutorialBranch?.Count - 1;
            previousButton.interactable = tutorialToShowIndex > 0;
        }
    }

    /// <summary>
    /// All images are hidden first. Only the step view shows sprites, taken from the current step;
    /// the checklist view shows none.
    /// </summary>
    private void SetImageValues()
    {
        for (int i = 0; i < stepImages.Length; i++) {
            Utils.AttemptEnableDisableGameObject(stepImages[i].gameObject, false);
        }

        if (!showChecklist) {
            if (Singleton<TutorialController>.Instance.GetCurrentTutorialStep(out _) is not { } tutorialStep ||
                tutorialStep.stepSprites == null) {
                return;
            }

            // Sprites map one-to-one onto pool slots by index.
            for (int i = 0; i < tutorialStep.stepSprites.Length; i++)
            {
                Utils.AttemptEnableDisableGameObject(stepImages[i].gameObject, true);
                stepImages[i].sprite = tutorialStep.stepSprites[i];
            }
        }
    }

    // Just puts the information from the respective tooltip to the text field in the bottom
    private void SetTextValues()
    {
        Utils.AttemptEnableDisableGameObject(tutorialTipsText.gameObject, true);
        StringBuilder sb = new StringBuilder();
        
        // The heading is wrapped in TextMeshPro bold tags and followed by a blank line. Each tip
        // is appended with a blank line after it.
        sb.AppendLine("<b>" + LocalizationManager.GetLocalizedValue("generic.key.did-you-know-tooltip") + "</b>");
        sb.AppendLine();

        if (showChecklist) {
            if (ActiveTutorialBranch != null)
            {
                // In the checklist the header follows the tutorial being browsed, not the
                // controller's active tutorial.
                tutorialIntroText.text = ActiveTutorialBranch[tutorialToShowIndex].headerText;

                for (int i = 0; i < ActiveTutorialBranch[tutorialToShowIndex].tipTexts.Length; i++)
                {
                    sb.AppendLine(ActiveTutorialBranch[tutorialToShowIndex].tipTexts[i]);
                    sb.AppendLine();
                }
            }
        } else {
            if (this.ActiveTutorial is {} tutorial)
            {
                tutorialIntroText.text = tutorial.headerText;

                for (int i = 0; i < tutorial.tipTexts.Length; i++)
                {
                    sb.AppendLine(tutorial.tipTexts[i]);
                    sb.AppendLine();
                }
            }
        }

        tutorialTipsText.text = sb.ToString();
    }

    // When the user has completed all segments - not just a single intro branch
    private void SetCompletedValues()
    {
        frontTutorialPanel.color = tutorialGreen;

        branchHeader.text = LocalizationManager.GetLocalizedValue("TutorialController.cs.key.222");
        tutorialIntroText.text = LocalizationManager.GetLocalizedValue("TutorialController.cs.key.223");

        Utils.AttemptEnableDisableGameObject(toggleChecklistButton.gameObject, false);
        Utils.AttemptEnableDisableGameObject(buttonContainer.gameObject, false);
    }

    private void HideAllToggles()
    {
        for (int i = 0; i < toggles.Length; i++)
        {
            toggles[i].ShowHideToggle(false);
        }
    }

    /// <summary>
    /// Wraps one pooled toggle line. It starts unchecked and hidden, and SetToggle makes it visible
    /// again.
    /// </summary>
    private class TutorialToggle
    {
        private readonly Toggle toggle;
        private readonly TextMeshProUGUI textMesh;
        private readonly GameObject parentObject;

        public TutorialToggle(GameObject go, Toggle toggle, TextMeshProUGUI textMesh)
        {
            this.parentObject = go;
            this.toggle = toggle;
            this.textMesh = textMesh;

            toggle.isOn = false;
            this.ShowHideToggle(false);
        }

        public void ShowHideToggle(bool status)
        {
            Utils.AttemptEnableDisableGameObject(this.parentObject, status);
        }

        public void SetToggle(bool isOn, string text)
        {
            this.ShowHideToggle(true);
            this.toggle.isOn = isOn;
            this.textMesh.text = text;
        }
    }

    /// <summary>
    /// Does nothing while the UI is globally hidden or when the panel is already in the requested
    /// state. Passing updateValues false keeps the current content, as PopOutIfAllowed does. A
    /// refresh that throws is logged, and the show or hide still goes ahead.
    /// </summary>
    public void ShowHideFrontTutorialPanel(bool status, bool updateValues = true)
    {
        if (UIController.showUI && isDisplayed != status) {

            if (updateValues) {

                try {
                    if (Singleton<TutorialController>.Instance.currentBranchType == TutorialController.TutorialBranch.Completed) {
                        SetCompletedValues();
                    }
                    else if (IntroductionCompleted && !showNextTutorialIntro)
                    {
                        SetValues();
                    }
                }
                catch (Exception e) {
                    print("ERROR: An exception was thrown when attempting to update the interactive tutorial panel. Stack: " + e);
                }
            }

            // AttemptHighlightPanel is handed to the animation as its callback.
            panelAnimationHandler.EnableDisableAnimation(status, AttemptHighlightPanel);
            isDisplayed = status;
            // The launcher button is visible only while the panel is hidden.
            tutorialPanelButton.gameObject.SetActive(!status);
        }
    }
    
    /// <summary>
    /// Ignores status and turns highlighting on only while the introduction is unfinished.
    /// </summary>
    public void AttemptHighlightPanel(bool status)
    {
        if (!IntroductionCompleted) {
            panelAnimationHandler.EnableDisablePanelHighlighting(true);
        }
    }
    
    // All things Introduction specific
    /// <summary>
    /// Sets all the values in the introduction part
    /// </summary>
    private void SetIntroductionValues()
    {
        // Makes the previous button visible. Whether it is interactable is decided by the step
        // logic.
        previousButton.gameObject.SetActive(true);
        // If the controller has no text for this step, the previous text stays.
        if (Singleton<TutorialController>.Instance.TryGetIntroductionText(introductionStep, out var text))
        {
            tutorialIntroText.text = text;
        }
    }

    /// <summary>
    /// Activates intro screens
    /// </summary>
    public void StartIntroduction()
    {
        // Shows the first intro text, toggles the game's time pause and starts the build button
        // bubble. It also swaps the start and skip buttons for the navigation buttons.
        introductionStep = 1;
        SetIntroductionValues();
        Singleton<TimeController>.Instance.TogglePauseTime();

        buildBubble.enabled = true;
        skipButtonContainer.SetActive(false);
        buttonContainer.SetActive(true);
        previousButton.interactable = false;

        // Stops the highlight that AttemptHighlightPanel turned on before the intro began.
        panelAnimationHandler.EnableDisablePanelHighlighting(false);
    }

    /// <summary>
    /// Skips intro screens
    /// </summary>
    public void SkipIntroduction()
    {
        IntroductionCompleted = true;
        skipButtonContainer.SetActive(false);
        tutorialToShowIndex = 0;
        lastCompletedStep = 0;
        showNextTutorialIntro = true;
        Singleton<TutorialController>.Instance.TryMoveToNextTutorial(false);
        SetTutorialIntroValues();
    }

    /// <summary>
    /// This will play the intro to the game on new games.
    /// </summary>
    private void SetNextIntroductionStep()
    {
        introductionStep++;
        previousButton.interactable = true;
        if (introductionStep == 2)
        {
            // Step 2 keeps previous disabled even though the line above enabled it.
            previousButton.interactable = false;

            DashBoardController(dashboardBubble, buildBubble, true, DashboardCallback);

        }
        else if (introductionStep == 3)
        {
            DashBoardController(economyBubble, dashboardBubble, true, EconomyCallback);

        }
        else if (introductionStep == 4)
        {
            DashBoardController(operationBubble, economyBubble, true, OperationCallback);
            // The open bubble is lit only on step 4 and turned off again on step 5.
            openBubble.enabled = true;
        }
        else if (introductionStep == 5)
        {
            DashBoardController(ratingBubble, operationBubble, false, null);
            openBubble.enabled = false;
        }
        else if(introductionStep == 6)
        {
            DashBoardController(emailBubble, ratingBubble, false, null);
        }
        else if(introductionStep == 7)
        {
            DashBoardController(flightPlannerBubble, emailBubble, false, null);
            // Step 7 opens the flight planner, and step 8 closes it again.
            FlightPlannerPanelUI.Instance.ShowHidePanel(true);
        }
        else if(introductionStep == 8)
        {
            FlightPlannerPanelUI.Instance.ShowHidePanel(false);
            DashBoardController(null, flightPlannerBubble, false, null);
        }
        else if(introductionStep == Singleton<TutorialController>.Instance.IntroductionSteps)
        {
            SkipIntroduction();
        }
    }

    /// <summary>
    /// This will go back to previos introductionsteps - 
    /// </summary>
    private void GoToPreviousIntroductionStep()
    {
        if (introductionStep > 1)
        {
            introductionStep--;
        }
        if (introductionStep == 1)
        {
            previousButton.interactable = false;
            DashBoardController(buildBubble, dashboardBubble, false, null);
        }
        else if (introductionStep == 2)
        {
            DashBoardController(dashboardBubble, economyBubble, true, DashboardCallback);
        }
        else if (introductionStep == 3)
        {
            DashBoardController(economyBubble, operationBubble, true, EconomyCallback);
            openBubble.enabled = false;
        }
        else if (introductionStep == 4)
        {
            DashBoardController(operationBubble, ratingBubble, true, OperationCallback);
            openBubble.enabled = true;
        }
        else if (introductionStep == 5)
        {
            DashBoardController(ratingBubble, emailBubble, false, null);
        }
        else if (introductionStep == 6)
        {
            DashBoardController(emailBubble, flightPlannerBubble, false, null);
            FlightPlannerPanelUI.Instance.ShowHidePanel(false);
        }
        else if (introductionStep == 7)
        {
            // Going back from step 8, which started no bubble, relights the flight planner bubble
            // and reopens the planner that step 8 closed.
            flightPlannerBubble.enabled = true;
            FlightPlannerPanelUI.Instance.ShowHidePanel(true);
        }
    }

    /// <summary>
    /// Sets the shared flag and arranges the buttons to match. A true status enables close,
    /// checklist and previous; a false status brings back the start and skip buttons.
    /// </summary>
    public void SetIntroductionCompleted(bool status)
    {
        IntroductionCompleted = status;

        previousButton.gameObject.SetActive(status);
        buttonContainer.SetActive(false);
        skipButtonContainer.SetActive(!status);
        tutorialToShowIndex = 0;

        ToggleCloseButton(status);
        ToggleCheckListButton(status);
    }

    /// <summary>
    /// These callbacks ignore their argument and open the management panel on a fixed page.
    /// </summary>
    private void DashboardCallback(bool status) {
        ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Dashboard, Enums.ManagementSpecificPanelType.Unspecified);
    }

    private void EconomyCallback(bool status) {
        ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Economy, Enums.ManagementSpecificPanelType.BudgetOverview);
    }

    private void OperationCallback(bool status) {
        ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Operations,Enums.ManagementSpecificPanelType.OperationsOverview);
    }

    /// <summary>
    /// Skips down to tutorial part - called when introduction is complete or skipped
    /// </summary>
    private void SetTutorialIntroValues()
    {
        if (ActiveTutorial != null) {
            if (ActiveTutorial.imagePaths.Length > 0) {

                stepImageObject[0].SetActive(true);
                stepImages[0].sprite = ActiveTutorial.imagePaths[0];
            }
            else {
                stepImageObject[0].SetActive(false);
            }
        }


        HideAllToggles();
        frontTutorialPanel.color = tutorialGreen;

        Utils.AttemptEnableDisableGameObject(tutorialIntroText.gameObject, true);
        tutorialIntroText.text = ActiveTutorial?.startInstructionText;

        buttonContainer.SetActive(true);
        previousButton.gameObject.SetActive(false);
        tutorialTipsText.gameObject.SetActive(false);

        nextButton.interactable = true;

        ToggleCheckListButton(false);
    }

    /// <summary>
    /// Pops the panel open without refreshing content, and offers a button that turns this
    /// behaviour off.
    /// </summary>
    public void PopOutIfAllowed()
    {
        if (GameSettingManager.EnableTutorialWindowPopOutOnSegmentCompletion && !isDisplayed)
        {
            disablePopButton.gameObject.SetActive(true);
            ShowHideFrontTutorialPanel(true, false);
        }
    }

    /// <summary>
    /// Called by the time controller and by UpdatePanel every real second. It refreshes only while
    /// the panel is displayed.
    /// </summary>
    public void NotifyMinuteHasPassedInstant() {

        if (isDisplayed) {

            try {

                if (Singleton<TutorialController>.Instance.currentBranchType == TutorialController.TutorialBranch.Completed) {
                    SetCompletedValues();
                }
                else if (IntroductionCompleted && !showNextTutorialIntro)
                {
                    SetValues();
                }
            }
            catch (Exception e) {

                print("ERROR: An exception was thrown when attempting to update the interactive tutorial panel. Stack: " + e);
            }

            // The clock text is updated on every displayed refresh, even when the tutorial refresh
            // threw.
            timeText.text = Utils.GetTimeBasedOnUnitSystem(Singleton<TimeController>.Instance.GetCurrentWorldTime().Time, GameSettingManager.AmPM);
        }
    }

    /// <summary>
    /// Moves the checklist to the following tutorial and shows the new start view. Clamp example:
    /// index 1 with Count 4 gives 2; index 3 stays 3; a null branch gives 0.
    /// </summary>
    public void NotifyTutorialCompleted()
    {
        showNextTutorialIntro = true;
        lastCompletedStep = 0;
        tutorialToShowIndex = Utils.Clamp(tutorialToShowIndex + 1, 0, ActiveTutorialBranch != null ? ActiveTutorialBranch.Count - 1 : 0);
        SetTutorialIntroValues();
        PopOutIfAllowed();
    }

    public void NotifyBranchCompleted(TutorialController.TutorialBranch branch)
    {
        // -1 makes the next +1 clamp, or StartNextTutorial, land on index 0 of the new branch.
        tutorialToShowIndex = -1;
        branchHeader.text = LocalizationManager.GetGenericKeyFromEnum(branch, true);
    }

    /// <summary>
    /// Misc function to include all actions required for highlighting the buttons in Dashboard.
    /// </summary>
    /// <param name="toStart">Button to start blinking</param>
    /// <param name="toStop">Button to stop blinking</param>
    /// <param name="shouldBeOpen">Dashboard should be open here</param>
    /// <param name="callback">Callback expanding the proper management panel.</param>
    public void DashBoardController(BubbleEffectHandler2 toStart, BubbleEffectHandler2 toStop, bool shouldBeOpen, Action<bool> callback)
    {
        if (shouldBeOpen && ManagementPanelController.Instance.isDisplayed)
        {
            //Alread opened UI push directly to event
            callback(false);
        }
        else if (!ManagementPanelController.Instance.isDisplayed && shouldBeOpen)
        {
            //This is needed to handle fast intru playing - before Dashbord is open.
            StartCoroutine(BlockButtons());
            ManagementPanelController.Instance.ShowManagementPanel(callback);
        }
        else if (!shouldBeOpen)
        {
            ManagementPanelController.Instance.ShowHideManagementPanel(false);
        }

        if (toStart != null)
            toStart.enabled = true;
        if (toStop != null)
            toStop.enabled = false;
    }

    /// <summary>
    /// Disables next and previous for half a real second, then re-enables both regardless of their
    /// earlier state.
    /// </summary>
    private IEnumerator BlockButtons()
    {
        nextButton.interactable = false;
        previousButton.interactable = false;
        yield return new WaitForSecondsRealtime(0.5f);
        nextButton.interactable = true;
        previousButton.interactable = true;
    }

    /// <summary>
    /// Sets the close button's interactable and toggle state together.
    /// </summary>
    private void ToggleCloseButton(bool value)
    {
        hidePanelButton.Interactable = value;
        hidePanelButton.Toggle = value;
    }

    /// <summary>
    /// The checklist button is always shown and enabled together, or hidden and disabled together.
    /// </summary>
    private void ToggleCheckListButton(bool value)
    {
        toggleChecklistButton.interactable = value;
        Utils.AttemptEnableDisableGameObject(toggleChecklistButton.gameObject, value);
    }
}
