/*
 * Exercises the settings panels and dialogs against a real settings file. Each test gets its own
 * temporary folder, and the static GameSettings is cleared and loaded from it. Errors and
 * exceptions logged through Application.logMessageReceived are collected so that tests can require
 * none. Scenes are built by hand with UiWorld, using the child paths the panels look up, and each
 * panel component is added once its children exist. A save is checked by reading GameSetting.json
 * back. Settings are then reloaded and the panel reopened to see the values shown again. Dispose
 * restores every static value the tests change and deletes the folder.
 */
using System;
using System.IO;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The settings panels: what the player changes is applied, saved to the settings file and shown
// again when the panel reopens; a new resolution is asked for first; the game menu opens the audio page.
public class UiSettingsTests : IDisposable
{
    /// <summary>
    /// A Guid suffix gives each test its own folder, so no test reads a settings file left by
    /// another.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "UiSettingsTests-" + Guid.NewGuid().ToString("N"));
    private readonly Transform canvas;
    private readonly System.Collections.Generic.List<string> errors = new System.Collections.Generic.List<string>();

    public UiSettingsTests()
    {
        EngineLoop.Reset();
        Directory.CreateDirectory(folder);
        // Cleared before each load, here and again in the tests, so the settings in use are the
        // ones read from this folder.
        GameSettingManager.GameSettings = null;
        GameSettingManager.LoadGameSettings(folder);
        canvas = new GameObject("Canvas").transform;
        // Application.logMessageReceived is a static event, so the handler is removed in Dispose;
        // otherwise it would keep collecting from later tests.
        Application.logMessageReceived += OnLog;
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        // Only errors and exceptions count; warnings and plain logs are ignored.
        if (type == LogType.Exception || type == LogType.Error)
            errors.Add(condition + "\n" + stackTrace);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        GameSettingManager.GameSettings = null;
        GameSettingManager.gameSettingsFailed = false;
        // vSyncCount and AudioListener.volume are engine-wide, and the audio test changes the
        // volume, so both are put back to fixed values.
        QualitySettings.vSyncCount = 0;
        AudioListener.volume = 1f;
        EngineLoop.Reset();
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// A slider with Handle and Fill rects and a label under the handle. The panels write the value
    /// text into that label, and the tests read it back through handleRect.GetComponentInChildren.
    /// </summary>
    private static Slider SliderWithLabel(Transform panel, string path)
    {
        Slider slider = UiWorld.Child<Slider>(panel, path);
        slider.handleRect = UiWorld.Child<RectTransform>(panel, path + "/Handle");
        slider.fillRect = UiWorld.Child<RectTransform>(panel, path + "/Fill");
        UiWorld.Child<TextMeshProUGUI>(panel, path + "/Handle/Label");
        return slider;
    }

    private static GameSetting SavedFile(string folder)
    {
        // Reads what was saved straight from GameSetting.json, not from the settings held in
        // memory.
        return JsonUtility.FromJson<GameSetting>(File.ReadAllText(Path.Combine(folder, "GameSetting.json")));
    }

    [Fact]
    public void GameplayChangesAreSavedAndShownWhenThePanelReopens()
    {
        // Every control sits under the Panel child except SaveButton, which hangs directly off the
        // panel object.
        GameObject panelObject = new GameObject("GameplaySettingsPanel");
        panelObject.transform.SetParent(canvas);
        Transform panel = UiWorld.Child<RectTransform>(panelObject.transform, "Panel");
        UiWorld.Child<TextMeshProUGUI>(panel, "AutoSaveModifierHeader");
        Slider interval = SliderWithLabel(panel, "AutoSaveIntervalSlider");
        SliderWithLabel(panel, "NewPassengerPerFlightSlider");
        foreach (string dropdown in new[] { "NewUnitSystemDropdown", "CurrencySystemDropdown", "NewClockSettingDropdown" })
            UiWorld.Child<Dropdown>(panel, dropdown);
        // The clock dropdown gets the two options 24 and 12. Setting value 1 below selects 12 and
        // is expected to save amPM as true.
        UiWorld.Child<Dropdown>(panel, "NewClockSettingDropdown").AddOptions(new System.Collections.Generic.List<string> { "24", "12" });
        foreach (string toggle in new[] { "NewAutoSaveToggle", "NewRealisticInternationalStandsToggle", "SchengenToggle", "NewAlternativeDragToggle",
            "NewTutorialWindowPoputButton", "NormalTimeOnIncident", "PauseOnStartToggle", "BoardingDeskStand", "EasterEggToggle",
            "OverrideTransitionCountToggle", "UseRealisticGAFuelToggle" })
            UiWorld.Child<Toggle>(panel, toggle);
        UiWorld.Button(panel, "LanguageButtons/ChangeLanguageButton");
        UiWorld.Button(panelObject.transform, "SaveButton");
        // Added only after all of its named children exist.
        GameplaySettingsPanel gameplay = panelObject.AddComponent<GameplaySettingsPanel>();

        gameplay.ShowHidePanel(true);
        // Slider position 6 is expected to show as 30 and to save as 30 minutes, so one slider
        // step is five minutes.
        interval.value = 6f;
        Assert.Equal("30", interval.handleRect.GetComponentInChildren<TextMeshProUGUI>().text);
        // The auto-save toggle starts on with the loaded defaults, so one click turns it off, and
        // the interval slider is then expected to be non-interactable.
        UiWorld.Click(panel.Find("NewAutoSaveToggle").GetComponent<Toggle>());
        Assert.False(interval.interactable);
        panel.Find("CurrencySystemDropdown").GetComponent<Dropdown>().value = (int)Enums.CurrencySystem.Euro;
        panel.Find("NewClockSettingDropdown").GetComponent<Dropdown>().value = 1;
        // The Schengen toggle is expected to be saved as false after one click, so it too starts
        // on.
        UiWorld.Click(panel.Find("SchengenToggle").GetComponent<Toggle>());
        // Save is expected to write the file and to hide the panel object.
        UiWorld.Click(panelObject.transform.Find("SaveButton").GetComponent<Button>());

        GameSetting saved = SavedFile(folder);
        Assert.False(panelObject.activeSelf);
        Assert.Equal((false, 30), (saved.autoSave, saved.autoSaveIntervalMinutes));
        Assert.Equal((Enums.CurrencySystem.Euro, true, false), (saved.currency, saved.amPM, saved.schengenRules));

        // After a reload and reopen, the panel must show the saved values: the toggle off, the
        // slider back at 6 for 30 minutes, and Euro selected.
        GameSettingManager.GameSettings = null;
        GameSettingManager.LoadGameSettings(folder);
        gameplay.ShowHidePanel(true);
        Assert.False(panel.Find("NewAutoSaveToggle").GetComponent<Toggle>().isOn);
        Assert.Equal(6f, interval.value);
        Assert.Equal((int)Enums.CurrencySystem.Euro, panel.Find("CurrencySystemDropdown").GetComponent<Dropdown>().value);
    }

    private static DialogPanel Dialog()
    {
        // Built inactive, so the components added below do not wake until SetActive(true), when
        // every child and sibling component is in place. The PlayerInputController added here
        // provides the Enter-key hook that the callback test checks.
        GameObject dialog = new GameObject("DialogPanel");
        dialog.SetActive(false);
        dialog.AddComponent<DataPlaceholderColors>();
        dialog.AddComponent<PlayerInputController>();
        UiWorld.Child<Image>(dialog.transform, "DialogDisplay");
        UiWorld.Child<TextMeshProUGUI>(dialog.transform, "DialogDisplay/MessageText");
        foreach (string button in new[] { "OKButton", "YesButton", "NoButton" })
        {
            UiWorld.Button(dialog.transform, "DialogDisplay/Buttons/" + button);
            UiWorld.Child<TextMeshProUGUI>(dialog.transform, "DialogDisplay/Buttons/" + button + "/Label");
        }
        UiWorld.Button(dialog.transform, "DialogDisplay/CloseButton").gameObject.AddComponent<SimpleButton>();
        DialogPanel panel = dialog.AddComponent<DialogPanel>();
        dialog.SetActive(true);
        return panel;
    }

    private static Button DialogButton(DialogPanel dialog, string name)
    {
        return dialog.transform.Find("DialogDisplay/Buttons/" + name).GetComponent<Button>();
    }

    [Fact]
    public void ABubbleStartedOnActivationPulsesOverItsOwnTimer()
    {
        // The bubble starts inactive, so that activating it is what triggers enableOnActivation.
        GameObject bubble = new GameObject("Bubble");
        bubble.AddComponent<RectTransform>();
        bubble.SetActive(false);
        BubbleEffectHandler2 effect = bubble.AddComponent<BubbleEffectHandler2>();
        effect.enableOnActivation = true;
        effect.timer = 0.4f;
        effect.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        bubble.SetActive(true);
        EngineLoop.RunFrames(2);

        // After two frames the scale is expected between 0.5 and 1.5, and the configured timer is
        // expected to still read 0.4, so the pulse does not count that field down.
        Assert.InRange(bubble.transform.localScale.x, 0.5f, 1.5f);
        Assert.Equal(0.4f, effect.timer);
    }

    [Fact]
    public void NewResolutionIsAskedForAndNoKeepsTheSavedOne()
    {
        DialogPanel dialog = Dialog();
        Resolution saved = GameSettingManager.ScreenResolution;

        // Assigning a resolution is expected to open a yes/no question with no OK button, rather
        // than applying the new resolution at once.
        GameSettingManager.ScreenResolution = new Resolution { width = 1280, height = 720, refreshRate = 60 };

        Assert.True(dialog.isDisplayed && dialog.isQuestion);
        Assert.Equal("GameSettingManager.cs.key.0", dialog.transform.Find("DialogDisplay/MessageText").GetComponent<TextMeshProUGUI>().text);
        Assert.False(DialogButton(dialog, "OKButton").gameObject.activeSelf);
        // Answering No is expected to close and deactivate the dialog and put back the saved
        // resolution. The screen's current width stays at 1920.
        UiWorld.Click(DialogButton(dialog, "NoButton"));

        Assert.False(dialog.isDisplayed || dialog.gameObject.activeSelf);
        Assert.Equal((saved.width, saved.height), (GameSettingManager.ScreenResolution.width, GameSettingManager.ScreenResolution.height));
        Assert.Equal(1920, Screen.currentResolution.width);
    }

    [Fact]
    public void QuestionAndMessageDialogsCallTheChosenCallback()
    {
        DialogPanel dialog = Dialog();
        System.Collections.Generic.List<string> calls = new System.Collections.Generic.List<string>();

        // Yes is expected to call the answer callback with true. With forceHide false, the dialog
        // is expected to stay displayed afterwards.
        dialog.ShowQuestionPanel(answer => calls.Add("answer " + answer), "Demolish the terminal?", forceHide: false);
        UiWorld.Click(DialogButton(dialog, "YesButton"));
        Assert.True(dialog.isDisplayed);
        dialog.ShowMessagePanel(() => calls.Add("ok"), "Terminal demolished.");
        // OK calls the message callback and hides the dialog. The Enter-key hook on
        // PlayerInputController is then expected to be null.
        UiWorld.Click(DialogButton(dialog, "OKButton"));

        Assert.Equal(new[] { "answer True", "ok" }, calls);
        Assert.False(dialog.isDisplayed);
        Assert.Null(PlayerInputController.Instance.onEnterButton);
    }

    [Fact]
    public void APlainMessageAfterAnActionMessageOnlyHidesOnOK()
    {
        DialogPanel dialog = Dialog();
        int calls = 0;

        // The first message's action must not run again when the later plain message is confirmed,
        // so calls stays at 1.
        dialog.ShowMessagePanel(() => calls++, "Terminal demolished.");
        UiWorld.Click(DialogButton(dialog, "OKButton"));
        dialog.ShowMessagePanel("Runway open.");
        UiWorld.Click(DialogButton(dialog, "OKButton"));

        Assert.Equal(1, calls);
        Assert.False(dialog.isDisplayed);
    }

    [Fact]
    public void AColoredMessageShowsItsColorAndThePlainOneTheOriginal()
    {
        DialogPanel dialog = Dialog();
        Image background = dialog.transform.Find("DialogDisplay").GetComponent<Image>();
        // The background colour before any message, which a plain message is expected to restore
        // after a coloured one.
        Color original = background.color;

        dialog.ShowMessagePanel("Runway closed.", Color.red);
        Assert.Equal(Color.red, background.color);
        dialog.ShowMessagePanel("Runway open.");

        Assert.Equal(original, background.color);
    }

    /// <summary>The game's audio controller with one song on its soundtrack, started as the game world starts it.</summary>
    private static AudioSource GameAudio()
    {
        GameObject audioObject = new GameObject("AudioController");
        foreach (string source in new[] { "DayAmbienceAudioSource", "NightAmbienceAudioSource", "SoundtrackAudioSource",
            "WeatherAudioSources/MediumPrecipitationAudioSource", "WeatherAudioSources/HeavyPrecipitationAudioSource", "WeatherAudioSources/ThunderAudioSource" })
            UiWorld.Child<AudioSource>(audioObject.transform, "ContinuousAudioSources/" + source);
        UiWorld.Child<AudioSource>(audioObject.transform, "UIAudioSources/UIEffectAudioSource");
        UiWorld.Child<AudioSource>(audioObject.transform, "UIAudioSources/PitchedUIEffectAudioSource");
        // The clip is made through Activator with non-public construction allowed, and its length
        // is set by reflection to 180 seconds.
        AudioClip song = (AudioClip)Activator.CreateInstance(typeof(AudioClip), true);
        typeof(AudioClip).GetProperty("length").SetValue(song, 180f);
        AudioController audio = audioObject.AddComponent<AudioController>();
        // With a single song on the soundtrack, any song the controller picks is this clip.
        // InitializeAudio(false) and LaunchAudio run in that order. The soundtrack source is
        // returned so the test can watch it start and stop.
        audio.soundtrackSongs = new[] { new SoundtrackSong { modus = Enums.Modus.Indifferent, tempo = Enums.Tempo.Normal, audioClip = song } };
        audio.InitializeAudio(false);
        audio.LaunchAudio();
        return audioObject.transform.Find("ContinuousAudioSources/SoundtrackAudioSource").GetComponent<AudioSource>();
    }

    /// <summary>
    /// The game menu and the settings container with its seven pages, as the game scene holds them, set up as
    /// UIController.InitializeUI sets them up. The container slides in and out; the pages that are not opened here
    /// carry only their class. Returns the container.
    /// </summary>
    private static Transform SettingsScene()
    {
        GameObject ui = new GameObject("Panels");
        // The root stays inactive until every component below is added. The menu and the container
        // are then initialised in that order, after activation.
        ui.SetActive(false);
        ui.AddComponent<RectTransform>();
        ui.AddComponent<CanvasScaler>();
        Transform panels = ui.transform;

        // Opening the game menu closes the side panels of the main interaction panel, which its set-up wires.
        MainInteractionPanelUI bar = UiWorld.Child<MainInteractionPanelUI>(panels, "MainInteractionPanel");
        // The three side panels are assigned to the bar by field name, so opening the game menu
        // has panels to close.
        VehicleWorld.SetField(bar, "notificationsPanel", UiWorld.Child<NotificationsPanelUI>(panels, "MainInteractionPanel/NotificationsPanel"));
        VehicleWorld.SetField(bar, "weatherPanel", UiWorld.Child<WeatherPanelUI>(panels, "MainInteractionPanel/WeatherPanel"));
        VehicleWorld.SetField(bar, "flightSchedulePanel", UiWorld.Child<FlightScheduleUI>(panels, "MainInteractionPanel/FlightSchedulePanel"));

        foreach (string button in new[] { "ReportBugButton", "SaveGameButton", "LoadGameButton", "GameplaySettingsButton", "ControlsSettingsButton",
            "GraphicsSettingsButton", "AudioSettingsButton", "QuitToMenuButton", "QuitGameButton" })
            UiWorld.Button(panels, "GameMenuPanel/" + button);
        PanelAnimationHandler menuAnimation = UiWorld.Child<PanelAnimationHandler>(panels, "GameMenuPanel");
        // Empty movement and fade lists, so the menu shows and hides with no animation.
        menuAnimation.animationMovementDataPoints = new System.Collections.Generic.List<PanelMovementData>();
        menuAnimation.animationFadeDataPoints = new System.Collections.Generic.List<PanelFadingData>();
        GameMenuPanelUI menu = menuAnimation.gameObject.AddComponent<GameMenuPanelUI>();

        RectTransform shown = UiWorld.Child<RectTransform>(panels, "GameSettingsShownPosition");
        PanelAnimationHandler slide = UiWorld.Child<PanelAnimationHandler>(panels, "GameSettingsPanel");
        Transform settings = slide.transform;
        ((RectTransform)settings).anchoredPosition = new Vector2(0f, -1200f);
        slide.animationMovementDataPoints = new System.Collections.Generic.List<PanelMovementData> {
            new PanelMovementData { animationPositionTargetTransform = shown, movementAnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f) } };
        slide.animationFadeDataPoints = new System.Collections.Generic.List<PanelFadingData>();
        UiWorld.Button(settings, "ClosePanelButton");

        // The save and load pages share one layout and differ only in their action button.
        foreach ((string page, string button) in new[] { ("SavePanel/SaveGamePanel", "SaveButton"), ("LoadPanel/LoadGamePanel", "LoadButton") })
        {
            UiWorld.Child<RectTransform>(settings, page + "/Scroll View/Viewport/Content");
            UiWorld.Child<RectTransform>(settings, page + "/InfoPanel");
            UiWorld.Child<TextMeshProUGUI>(settings, page + "/LoadedSaveName");
            UiWorld.Button(settings, page + "/" + button);
        }
        settings.Find("SavePanel").gameObject.AddComponent<SavePanelUI>();
        settings.Find("LoadPanel").gameObject.AddComponent<LoadPanelUI>();
        UiWorld.Child<GameplaySettingsPanel>(settings, "GameplaySettingsPanel");
        UiWorld.Child<GraphicsSettingPanel>(settings, "GraphicsSettingPanel");
        UiWorld.Child<ControlSettingPanel>(settings, "ControlsSettingPanel");

        // The issue-reporting page needs its full form, screenshot, error and feedback parts
        // before its component is added.
        Transform issue = UiWorld.Child<RectTransform>(settings, "IssueReportingPanel");
        foreach (string field in new[] { "SummaryInputField", "DescriptionInputField" })
        {
            UiWorld.Control<InputField>(issue, "FormPanel/" + field);
            UiWorld.Child<Text>(issue, "FormPanel/" + field + "/Placeholder");
        }
        UiWorld.Child<Canvas>(issue, "FormPanel");
        UiWorld.Control<Dropdown>(issue, "FormPanel/IssueTypesDropdown");
        UiWorld.Child<Image>(issue, "FormPanel/ScreenshotDisplay/ScreenshotImage");
        UiWorld.Button(issue, "FormPanel/ScreenshotDisplay/CaptureScreenshotButton");
        UiWorld.Child<Image>(issue, "FormPanel/ErrorDisplay").gameObject.AddComponent<Canvas>();
        UiWorld.Child<Text>(issue, "FormPanel/ErrorDisplay/HeaderText");
        UiWorld.Child<Text>(issue, "FormPanel/ErrorDisplay/DescriptionText");
        UiWorld.Child<Canvas>(issue, "FeedbackPanel");
        UiWorld.Child<Text>(issue, "FeedbackPanel/FeedbackText");
        UiWorld.Button(issue, "FeedbackPanel/CloseFeedbackPanelButton");
        UiWorld.Button(issue, "SendButton");
        issue.gameObject.AddComponent<IssueReportingPanel>();

        Transform audio = UiWorld.Child<RectTransform>(settings, "AudioSettingsPanel");
        foreach (string slider in new[] { "VolumeSlider", "UIVolumeSlider", "MusicVolumeSlider" })
            SliderWithLabel(UiWorld.Child<RectTransform>(audio, "Panel"), slider);
        audio.gameObject.AddComponent<AudioSettingsPanel>();
        // The container is added last, once all seven pages exist under it.
        GameSettingsPanelUI container = settings.gameObject.AddComponent<GameSettingsPanelUI>();

        ui.SetActive(true);
        menu.InitializePanel();
        container.InitializePanel();
        return settings;
    }

    [Fact]
    public void AudioPageOpensFromTheGameMenuAppliesTheVolumesAndSavesThemOnClose()
    {
        AudioSource soundtrack = GameAudio();
        Transform settings = SettingsScene();
        // Waits up to 3600 frames for the soundtrack to start, so stopping it when music is set to
        // 0 is an observable change.
        Assert.True(EngineLoop.RunUntil(() => soundtrack.isPlaying, 60 * 60));
        Transform panel = settings.Find("AudioSettingsPanel/Panel");
        Slider master = panel.Find("VolumeSlider").GetComponent<Slider>();
        Slider ui = panel.Find("UIVolumeSlider").GetComponent<Slider>();
        Slider music = panel.Find("MusicVolumeSlider").GetComponent<Slider>();
        Button audioButton = GameMenuPanelUI.Instance.transform.Find("AudioSettingsButton").GetComponent<Button>();

        // The menu is shown first. The audio button is then expected to hide the menu and bring in
        // the container with the audio page.
        GameMenuPanelUI.Instance.ShowHidePanel(true);
        UiWorld.Click(audioButton);
        EngineLoop.RunFrames(30);

        Assert.False(GameMenuPanelUI.Instance.IsDisplayed);
        Assert.True(panel.gameObject.activeInHierarchy);
        // The loaded defaults are 0.75, 0.5 and 0.15. The label shows a percentage, so 0.15 reads
        // 15%.
        Assert.Equal((0.75f, 0.5f, 0.15f), (master.value, ui.value, music.value));
        Assert.Equal("15%", music.handleRect.GetComponentInChildren<TextMeshProUGUI>().text);
        // Music at 0 is expected to stop the soundtrack at once, and the master slider is expected
        // to set AudioListener.volume directly.
        music.value = 0f;
        Assert.False(soundtrack.isPlaying);
        master.value = 0.4f;
        Assert.Equal(0.4f, AudioListener.volume);
        ui.value = 0.25f;

        // Closing is expected to save the file and, after 30 frames, to bring the menu back,
        // deactivate the container and leave no page displayed.
        UiWorld.Click(settings.Find("ClosePanelButton").GetComponent<Button>());
        EngineLoop.RunFrames(30);

        Assert.True(GameMenuPanelUI.Instance.IsDisplayed);
        Assert.False(settings.gameObject.activeSelf);
        foreach (IPanel page in settings.GetComponentsInChildren<IPanel>(true))
            Assert.False(page.IsDisplayed);
        GameSetting saved = SavedFile(folder);
        Assert.Equal((0.4f, 0.25f, 0f), (saved.volume, saved.UIVolume, saved.musicVolume));

        // After a reload, the audio page is reopened without showing the menu first. The sliders
        // are expected to read 0.4, 0.25 and 0, and 0.4 is labelled 40%.
        GameSettingManager.GameSettings = null;
        GameSettingManager.LoadGameSettings(folder);
        UiWorld.Click(audioButton);
        Assert.Equal((0.4f, 0.25f, 0f), (master.value, ui.value, music.value));
        Assert.Equal("40%", master.handleRect.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.True(errors.Count == 0, string.Join("\n----\n", errors));
    }

    [Fact]
    public void ConvertedInputFieldsStayOnTheirOwnObjects()
    {
        // The converter sits on the form, and the input field is a child of it. After conversion,
        // TMP_InputField must be on that child only, never on the form.
        RectTransform form = UiWorld.Child<RectTransform>(canvas, "Form");
        TextToTMPConverter converter = form.gameObject.AddComponent<TextToTMPConverter>();
        InputField field = UiWorld.Child<InputField>(form, "NameInputField");
        field.textComponent = UiWorld.Child<Text>(form, "NameInputField/Text");
        field.textComponent.font = Font.CreateDynamicFontFromOSFont("Arial", 14);

        converter.ConvertInputFields();

        Assert.NotNull(form.Find("NameInputField").GetComponent<TMP_InputField>());
        Assert.Null(form.GetComponent<TMP_InputField>());
        Assert.True(errors.Count == 0, string.Join("\n----\n", errors));
    }
}
