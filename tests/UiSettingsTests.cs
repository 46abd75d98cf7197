using System;
using System.IO;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The settings panels: what the player changes is applied, saved to the settings file and shown
// again when the panel reopens; a new resolution is asked for first.
public class UiSettingsTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "UiSettingsTests-" + Guid.NewGuid().ToString("N"));
    private readonly Transform canvas;

    public UiSettingsTests()
    {
        EngineLoop.Reset();
        Directory.CreateDirectory(folder);
        GameSettingManager.GameSettings = null;
        GameSettingManager.LoadGameSettings(folder);
        canvas = new GameObject("Canvas").transform;
    }

    public void Dispose()
    {
        GameSettingManager.GameSettings = null;
        GameSettingManager.gameSettingsFailed = false;
        QualitySettings.vSyncCount = 0;
        EngineLoop.Reset();
        Directory.Delete(folder, true);
    }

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
        return JsonUtility.FromJson<GameSetting>(File.ReadAllText(Path.Combine(folder, "GameSetting.json")));
    }

    [Fact]
    public void GameplayChangesAreSavedAndShownWhenThePanelReopens()
    {
        GameObject panelObject = new GameObject("GameplaySettingsPanel");
        panelObject.transform.SetParent(canvas);
        Transform panel = UiWorld.Child<RectTransform>(panelObject.transform, "Panel");
        UiWorld.Child<TextMeshProUGUI>(panel, "AutoSaveModifierHeader");
        Slider interval = SliderWithLabel(panel, "AutoSaveIntervalSlider");
        SliderWithLabel(panel, "NewPassengerPerFlightSlider");
        foreach (string dropdown in new[] { "NewUnitSystemDropdown", "CurrencySystemDropdown", "NewClockSettingDropdown" })
            UiWorld.Child<Dropdown>(panel, dropdown);
        UiWorld.Child<Dropdown>(panel, "NewClockSettingDropdown").AddOptions(new System.Collections.Generic.List<string> { "24", "12" });
        foreach (string toggle in new[] { "NewAutoSaveToggle", "NewRealisticInternationalStandsToggle", "SchengenToggle", "NewAlternativeDragToggle",
            "NewTutorialWindowPoputButton", "NormalTimeOnIncident", "PauseOnStartToggle", "BoardingDeskStand", "EasterEggToggle",
            "OverrideTransitionCountToggle", "UseRealisticGAFuelToggle" })
            UiWorld.Child<Toggle>(panel, toggle);
        UiWorld.Button(panel, "LanguageButtons/ChangeLanguageButton");
        UiWorld.Button(panelObject.transform, "SaveButton");
        GameplaySettingsPanel gameplay = panelObject.AddComponent<GameplaySettingsPanel>();

        gameplay.ShowHidePanel(true);
        interval.value = 6f;
        Assert.Equal("30", interval.handleRect.GetComponentInChildren<TextMeshProUGUI>().text);
        UiWorld.Click(panel.Find("NewAutoSaveToggle").GetComponent<Toggle>());
        Assert.False(interval.interactable);
        panel.Find("CurrencySystemDropdown").GetComponent<Dropdown>().value = (int)Enums.CurrencySystem.Euro;
        panel.Find("NewClockSettingDropdown").GetComponent<Dropdown>().value = 1;
        UiWorld.Click(panel.Find("SchengenToggle").GetComponent<Toggle>());
        UiWorld.Click(panelObject.transform.Find("SaveButton").GetComponent<Button>());

        GameSetting saved = SavedFile(folder);
        Assert.False(panelObject.activeSelf);
        Assert.Equal((false, 30), (saved.autoSave, saved.autoSaveIntervalMinutes));
        Assert.Equal((Enums.CurrencySystem.Euro, true, false), (saved.currency, saved.amPM, saved.schengenRules));

        GameSettingManager.GameSettings = null;
        GameSettingManager.LoadGameSettings(folder);
        gameplay.ShowHidePanel(true);
        Assert.False(panel.Find("NewAutoSaveToggle").GetComponent<Toggle>().isOn);
        Assert.Equal(6f, interval.value);
        Assert.Equal((int)Enums.CurrencySystem.Euro, panel.Find("CurrencySystemDropdown").GetComponent<Dropdown>().value);
    }

    private static DialogPanel Dialog()
    {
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
    public void NewResolutionIsAskedForAndNoKeepsTheSavedOne()
    {
        DialogPanel dialog = Dialog();
        Resolution saved = GameSettingManager.ScreenResolution;

        GameSettingManager.ScreenResolution = new Resolution { width = 1280, height = 720, refreshRate = 60 };

        Assert.True(dialog.isDisplayed && dialog.isQuestion);
        Assert.Equal("GameSettingManager.cs.key.0", dialog.transform.Find("DialogDisplay/MessageText").GetComponent<TextMeshProUGUI>().text);
        Assert.False(DialogButton(dialog, "OKButton").gameObject.activeSelf);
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

        dialog.ShowQuestionPanel(answer => calls.Add("answer " + answer), "Demolish the terminal?", forceHide: false);
        UiWorld.Click(DialogButton(dialog, "YesButton"));
        Assert.True(dialog.isDisplayed);
        dialog.ShowMessagePanel(() => calls.Add("ok"), "Terminal demolished.");
        UiWorld.Click(DialogButton(dialog, "OKButton"));

        Assert.Equal(new[] { "answer True", "ok" }, calls);
        Assert.False(dialog.isDisplayed);
        Assert.Null(PlayerInputController.Instance.onEnterButton);
    }
}
