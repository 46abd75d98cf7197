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
        UiWorld.Click(panel.Find("NewAutoSaveToggle").GetComponent<Toggle>());
        interval.value = 6f;
        panel.Find("CurrencySystemDropdown").GetComponent<Dropdown>().value = (int)Enums.CurrencySystem.Euro;
        panel.Find("NewClockSettingDropdown").GetComponent<Dropdown>().value = 1;
        UiWorld.Click(panel.Find("SchengenToggle").GetComponent<Toggle>());
        UiWorld.Click(panelObject.transform.Find("SaveButton").GetComponent<Button>());

        GameSetting saved = SavedFile(folder);
        Assert.False(panelObject.activeSelf);
        Assert.True(saved.autoSave);
        Assert.Equal(30, saved.autoSaveIntervalMinutes);
        Assert.Equal((Enums.CurrencySystem.Euro, true, true), (saved.currency, saved.amPM, saved.schengenRules));
        Assert.Equal("30", interval.handleRect.GetComponentInChildren<TextMeshProUGUI>().text);

        GameSettingManager.GameSettings = null;
        GameSettingManager.LoadGameSettings(folder);
        gameplay.ShowHidePanel(true);
        Assert.True(panel.Find("NewAutoSaveToggle").GetComponent<Toggle>().isOn);
        Assert.Equal(6f, interval.value);
        Assert.Equal((int)Enums.CurrencySystem.Euro, panel.Find("CurrencySystemDropdown").GetComponent<Dropdown>().value);
    }
}
