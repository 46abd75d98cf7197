using Michsky.UI.ModernUIPack;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary> Graphics setting panel controller. </summary>
public class GraphicsSettingPanel : MonoBehaviour, IPanel
{
    /// <summary> Keep track if panel has been initialized. </summary>
    private bool initialized;

    /// <summary> Function to invoke on panel believing shown. </summary>
    private Action onLoad;

    // Panel transform.
    Transform IPanel.transform => base.transform;

    // Panel displayed state.
    public bool IsDisplayed { get; set; }

    /// <summary> Called by the UI by button clicks to initialize values visually. </summary>
    public void InitializePanel()
    {
        // Already been initialized?
        if (initialized) return;

        // Panel transform.
        var panel = transform.Find("Panel");

        // Vsync settings
        var vsyncToggle = panel.Find("VsyncToggle/StandardSwitch")
            .GetComponent<SwitchManager>();
        // The switch event is replaced instead of added to, so these lambdas are its only
        // handlers.
        vsyncToggle.toggleEvent = new((value) =>
        {
            GameSettingManager.Vsync = value;
        });

        // Disable weather effects settings
        var disableWeatherEffectsToggle = panel.Find("DisableWeatherEffectsToggle/StandardSwitch")
            .GetComponent<SwitchManager>();
        disableWeatherEffectsToggle.toggleEvent = new((value) =>
        {
            GameSettingManager.DisableWeatherEffects = value;
        });

        // Windowed mode settings
        var windowedToggle = panel.Find("Windowed/StandardSwitch")
            .GetComponent<SwitchManager>();
        windowedToggle.toggleEvent = new((value) =>
        {
            GameSettingManager.WindowedMode = value;
        });

        // Edge Smoothing settings
        var edgeSmoothToggle = panel.Find("EdgeSmoothToggle/StandardSwitch")
            .GetComponent<SwitchManager>();
        edgeSmoothToggle.toggleEvent = new((value) =>
        {
            GameSettingManager.ExteriorEdgeSmooth = value;
        });

        // Compress Images setting
        var compressImagesToggle = panel.Find("CompressImagesToggle/StandardSwitch")
            .GetComponent<SwitchManager>();
        compressImagesToggle.toggleEvent = new((value) =>
        {
            // The dialog appears only when the value actually changes, so setting the switch in
            // onLoad does not bring it up.
            if (value != GameSettingManager.CompressImages)
            {
                // The new value is stored before the prompt, so a refusal can undo it by flipping
                // it back.
                GameSettingManager.CompressImages = value;
                // Restart game scene to clear image textures?
                if (SceneManager.GetActiveScene().name.Equals("MainMenuWorld"))
                    DialogPanel.Instance.ShowQuestionPanel(SetCompressionAndRestart, LocalizationManager.GetLocalizedValue("GraphicsSettingPanel.cs.key.0"), true);
                else if (SceneManager.GetActiveScene().name.Equals("GameWorld"))
                    DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("GraphicsSettingPanel.cs.key.1"));
            }
        });

        // Quality settings
        var qualityLevelText = panel.Find("QualityLevel/QualityLevelText").GetComponent<TextMeshProUGUI>();

        // UI Scaling settings.
        var UIScalingSlider = new SliderWithText(panel.Find("NewUIScalingSlider").GetComponent<Slider>(),
            "", "%", new Action<float>[] {
                GameSettingManager.SetUIScaler
            }, 100f, 0.05f, 0.5f, 1f);

        // Zone Overlay Oppacity settings
        var zoneOpacitySlider = new SliderWithText(panel.Find("ZoneOverlayOpacity").GetComponent<Slider>(),
            "", "%", new Action<float>[] {
                GameSettingManager.SetZoneOpacity
            }, 100f, 0.25f, 0.25f, 1f);

        // Quality settings
        var qualityLevelSilder = panel.Find("QualityLevel/QualityLevelSlider").GetComponent<Slider>();
        // The slider value is truncated to an int before being stored as the quality level.
        qualityLevelSilder.onValueChanged.AddListener(new((value) =>
        {
            GameSettingManager.QualityLevel = (int)value;
            // The label comes from the stored level, so it is updated after the level is written.
            UpdateQualityText(new((value) => qualityLevelText.text = value));
        }));

        // Resolution Settings
        var resolutionDropdown = panel.Find("ScreenResolution/Dropdown")
            .GetComponent<TMP_Dropdown>();
        // Options are cleared first so only the entries built here are listed.
        resolutionDropdown.ClearOptions();
        Resolution[] resolutions = Screen.resolutions;
        List<string> options = new();
        for (int i = 0; i < resolutions.Length; i++)
        {
            // Each entry follows Screen.resolutions order, so a dropdown index is also an index
            // into that array.
            options.Add(resolutions[i].width + "x" + resolutions[i].height + " " + resolutions[i].refreshRate + "Hz");
        }

        resolutionDropdown.AddOptions(options);
        // If the saved resolution is not in the list, the first entry is selected.
        resolutionDropdown.value = GetResolutionIndex();
        resolutionDropdown.onValueChanged.AddListener(new((value) =>
        {
            // After the resolution changes, the UI scale slider is reloaded from the setting,
            // which may have been changed along with the resolution.
            SetResolution(value, new(() => UIScalingSlider.Value = GameSettingManager.UiScaler));
        }));

        // Cursor color settings.
        var cursorColor = panel.Find("CursorColor/Dropdown")
            .GetComponent<TMP_Dropdown>();
        // The resolution list was already handed to the dropdown, so the name is reused for a new
        // list.
        options.Clear();
        options = new()
        {
            LocalizationManager.GetLocalizedValue("generic.key.default"),
            LocalizationManager.GetLocalizedValue("generic.key.black"),
            LocalizationManager.GetLocalizedValue("generic.key.green"),
            LocalizationManager.GetLocalizedValue("generic.key.white-color")
        };

        cursorColor.ClearOptions();
        cursorColor.AddOptions(options);
        // The stored cursor index picks an entry by position, so the order here must match the
        // order of the stored colours: default, black, green, white.
        cursorColor.value = GameSettingManager.CursorColorIndex;
        cursorColor.onValueChanged.AddListener(new((value) =>
        {
            SetCursorColor(value);
        }));

        // The cursor dropdown is not reset here, so it only reflects the stored value from the
        // time the panel was first set up.
        onLoad = new(delegate
        {
            // Required settings.
            vsyncToggle.Toggle = GameSettingManager.Vsync;
            // Setting a switch state in onLoad can fire its event; the compression handler ignores
            // it when the value equals the saved one.
            disableWeatherEffectsToggle.Toggle = GameSettingManager.DisableWeatherEffects;
            UIScalingSlider.Value = GameSettingManager.UiScaler;
            zoneOpacitySlider.Value = GameSettingManager.ZoneOpacity;
            qualityLevelSilder.value = GameSettingManager.QualityLevel;
            windowedToggle.Toggle = GameSettingManager.WindowedMode;
            edgeSmoothToggle.Toggle = GameSettingManager.ExteriorEdgeSmooth;
            compressImagesToggle.Toggle = GameSettingManager.CompressImages;
            // The resolution is reselected each time in case it changed while the panel was
            // closed.
            resolutionDropdown.value = GetResolutionIndex();
            UpdateQualityText(new((value) => qualityLevelText.text = value));
        });

        // Save settings and hide panel.
        new GenericButton(base.transform.Find("SaveButton").GetComponent<Button>(), new Action[]
        { 
            GameSettingManager.SaveGameSettings,
            HidePanel
        });

        // Mark complete. No further initialization needed.
        initialized = true;
    }

    /// <summary> Called by the UI by button
    /// clicks to show/hide the panel. </summary>
    public void ShowHidePanel(bool value)
    {
        // Enabling panel and ready to be loaded.
        if (value && !((IPanel)this).IsDisplayed)
        {
            InitializePanel();
            onLoad.Invoke();
            IsDisplayed = true;
        }

        // Disabling panel, save settings.
        else if (!value && ((IPanel)this).IsDisplayed)
        {
            IsDisplayed = false;
            GameSettingManager.SaveGameSettings();
        }

        // Toggle display.
        if (transform.parent.GetComponent<PanelAnimationHandler>() == null)
            Utils.AttemptEnableDisableGameObject(gameObject, ((IPanel)this).IsDisplayed);
    }

    /// <summary> Hides the panel and any of its sub panels. </summary>
    private void HidePanel()
    {
        // Main menu scene? Hide all sub panels.
        if (MainMenuUI.Instance != null)
        {
            MainMenuUI.Instance.HideAllSubPanels();
        }

        // Hide panel.
        ShowHidePanel(false);

        // Hide all other settings panels too.
        if (Singleton<GameSettingsPanelUI>.Instance != null)
            Singleton<GameSettingsPanelUI>.Instance.HideAllSettingsPanels(true);
    }

    /// <summary> Update panel state. </summary>
    public void UpdatePanel()
    {

    }

    /// <summary> Passes the localized name of the current quality level to the given setter. </summary>
    private void UpdateQualityText(Action<string> setText)
    {
        // Levels other than 0 to 3 leave the label empty.
        string item = "";
        switch (GameSettingManager.QualityLevel)
        {
            case 0:
                item = LocalizationManager.GetLocalizedValue("generic.key.fast");
                break;
            case 1:
                item = LocalizationManager.GetLocalizedValue("generic.key.simple");
                break;
            case 2:
                item = LocalizationManager.GetLocalizedValue("generic.key.good");
                break;
            case 3:
                item = LocalizationManager.GetLocalizedValue("generic.key.fantastic");
                break;
        }

        setText.Invoke(item);
    }

    /// <summary> Updates the cursor color. </summary>
    private void SetCursorColor(int value)
    {
        // Dropdown indexes are 0 to 3, so they fit in a byte.
        GameSettingManager.CursorColorIndex = (byte)value;
    }

    /// <summary> Sets the screen resolution. </summary>
    private void SetResolution(int value, Action setUIScale)
    {
        // Screen.resolutions is read again and is assumed to be in the same order as the list used
        // to build the dropdown.
        GameSettingManager.ScreenResolution = Screen.resolutions[value];
        setUIScale.Invoke();
    }

    /// <summary> Gets the screen resolution index. </summary>
    private int GetResolutionIndex()
    {
        Resolution[] resolutions = Screen.resolutions;
        for (int i = 0; i < resolutions.Length; i++)
        {
            if (resolutions[i].width == GameSettingManager.ScreenResolution.width)
                if (resolutions[i].height == GameSettingManager.ScreenResolution.height)
                    if (resolutions[i].refreshRate == GameSettingManager.ScreenResolution.refreshRate)
                        return i;
        }

        // With no exact match on width, height and refresh rate, the first resolution is used.
        return 0;
    }

    /// <summary> Sets the comporession flag and restarts the game if confirmed; otherwise reverts the change. </summary>
    private void SetCompressionAndRestart(bool status)
    {
        // On confirmation the game restarts with the new compression setting already stored.
        if (status)
            Singleton<MainMenuWorldController>.Instance.RestartGame();
        else
        {
            // On refusal the flag goes back to its earlier value, and onLoad puts the switch back;
            // because the value now matches, no second prompt appears.
            GameSettingManager.CompressImages = !GameSettingManager.CompressImages;
            onLoad.Invoke();
        }
    }
}
