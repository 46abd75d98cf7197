using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary> Audio setting panel controller. </summary>
public class AudioSettingsPanel : MonoBehaviour, IPanel
{
    /// <summary> Keep track if panel has been initialized. </summary>
    private bool initialized;

    /// <summary> Function to invoke when the panel is shown. </summary>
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

        // Each slider runs from 0 to 1 and hands its value straight to the audio controller
        // through the setting; its label shows the value in percent.
        var volumeSlider = new SliderWithText(panel.Find("VolumeSlider").GetComponent<Slider>(),
            "", "%", new Action<float>[] {
                GameSettingManager.SetVolume
            }, 100f, 1f, 0f, 1f);

        var UIVolumeSlider = new SliderWithText(panel.Find("UIVolumeSlider").GetComponent<Slider>(),
            "", "%", new Action<float>[] {
                GameSettingManager.SetUIVolume
            }, 100f, 1f, 0f, 1f);

        var musicVolumeSlider = new SliderWithText(panel.Find("MusicVolumeSlider").GetComponent<Slider>(),
            "", "%", new Action<float>[] {
                GameSettingManager.SetMusicVolume
            }, 100f, 1f, 0f, 1f);

        // Setting a slider in onLoad fires its event when the value changes, which passes the saved
        // value to the audio controller again.
        onLoad = new(delegate
        {
            volumeSlider.Value = GameSettingManager.Volume;
            UIVolumeSlider.Value = GameSettingManager.UIVolume;
            musicVolumeSlider.Value = GameSettingManager.MusicVolume;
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

    /// <summary> Update panel state. </summary>
    public void UpdatePanel()
    {

    }
}
