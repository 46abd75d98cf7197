/*
 * Builds the gameplay settings panel once, by finding named child controls under "Panel" and
 * wiring each control's change event to write straight into GameSettingManager. InitializePanel
 * also stores an onLoad closure that copies the current settings back into the controls.
 * ShowHidePanel runs InitializePanel and then onLoad each time the panel goes from hidden to
 * shown, so the controls always match the stored values on opening. Hiding the panel saves the
 * settings. The save button hides this panel together with any main menu sub panels and the other
 * settings panels.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary> Gameplay settings panel controller. </summary>
public class GameplaySettingsPanel : MonoBehaviour, IPanel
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
        var panel = base.transform.Find("Panel");

        var autoSaveToggle = panel.Find("NewAutoSaveToggle").GetComponent<Toggle>();
        var autoSaveIntervalText = panel.Find("AutoSaveModifierHeader").GetComponent<TextMeshProUGUI>();
        // The numeric arguments are read by SliderWithText. onLoad sets this slider to the stored
        // minutes divided by 5, so 15 minutes gives 3, and ForceSetText then rewrites the label
        // with the minute count.
        var autoSaveIntervalSlider = new SliderWithText(panel.Find("AutoSaveIntervalSlider").GetComponent<Slider>(),
            "", "", new Action<float>[] {
                GameSettingManager.SetAutoSaveInterval
            }, 5f, 5f, 1f, 12f);

        // A local function closing over the slider and its header. When auto-save is off, it
        // blocks input and hides the handle and fill.
        void UpdateAutoSaveIntervalState(bool value)
        {
            autoSaveIntervalSlider.GetSlider().interactable = value;
            autoSaveIntervalSlider.GetSlider().handleRect.gameObject.SetActive(value);
            autoSaveIntervalSlider.GetSlider().fillRect.gameObject.SetActive(value);
            // The header colour depends on the scene: white in the main menu and black elsewhere
            // when enabled, and gray in both when disabled.
            if (SceneManager.GetActiveScene().name.Equals("MainMenuWorld"))
                autoSaveIntervalText.color = value ? Color.white : Color.gray;
            else
                autoSaveIntervalText.color = value ? Color.black : Color.gray;
        }

        // Stores the setting before refreshing the visuals. The minute label is rewritten only
        // when auto-save is turned on.
        void SetAutoSaveStatus(bool value)
        {
            GameSettingManager.AutoSave = value;
            UpdateAutoSaveIntervalState(value);

            if (value)
            {
                autoSaveIntervalSlider.ForceSetText($"{GameSettingManager.AutoSaveIntervalMinutes}");
            }
        }

        // AutoSave settings
        UpdateAutoSaveIntervalState(GameSettingManager.AutoSave);
        // The toggle's isOn is not set here. onLoad sets it later, and that fires this listener
        // only if the value actually changes.
        autoSaveToggle.onValueChanged.AddListener(new(SetAutoSaveStatus));

        // Unit settings
        var unitSystemDropdown = panel.Find("NewUnitSystemDropdown")
            .GetComponent<Dropdown>();
        unitSystemDropdown.onValueChanged.AddListener(new((index) =>
        {
            // Enum.GetValues returns values ordered by their underlying number, and onLoad maps
            // back by casting the enum to int. The two directions agree only while the enum values
            // run 0, 1, 2 in order.
            GameSettingManager.UnitSystem = (Enums.UnitSystem)Enum.GetValues(typeof(Enums.UnitSystem))
            .GetValue(index);
        }));

        // Currency settings
        var currencySystemDropdown = panel.Find("CurrencySystemDropdown")
            .GetComponent<Dropdown>();
        currencySystemDropdown.onValueChanged.AddListener(new((index) =>
        {
            // Uses the same index-to-enum mapping as the unit dropdown. onLoad reverses it with an
            // int cast.
            GameSettingManager.CurrencySystem = (Enums.CurrencySystem)Enum.GetValues(typeof(Enums.CurrencySystem))
            .GetValue(index);
        }));

        // Clock settings
        var clockSettingDropdown = panel.Find("NewClockSettingDropdown")
            .GetComponent<Dropdown>();
        clockSettingDropdown.onValueChanged.AddListener(new((index) =>
        {
            // Dropdown index 0 maps to false and any other index maps to true. onLoad writes 1 or
            // 0 back.
            GameSettingManager.AmPM = index != 0; // 24-Hours: false | 12-Hours: true
        }));

        // Stand Size Settings.
        var realisticInternationalStandsToggle = panel.Find("NewRealisticInternationalStandsToggle")
            .GetComponent<Toggle>();
        realisticInternationalStandsToggle.onValueChanged.AddListener(new((value) =>
        {
            // Acts only on a real change. When onLoad assigns the already stored value, the stand
            // and progression updates are skipped.
            if (value != GameSettingManager.RealisticInternationalStands)
            {
                // Stands and progression exist only in the game scene. In the main menu, only the
                // setting is stored.
                if (SceneManager.GetActiveScene().name.Equals("GameWorld"))
                {
                    Singleton<AirTrafficController>.Instance.UpdateAllStandsInternationalOnlyStatus(value);
                    // Re-sends the current completion status of the large aircraft project to
                    // observers, so they re-evaluate under the new stand rule.
                    Singleton<ProgressionManager>.Instance.NotifyObservers(Enums.SpecificProjectType.LargeAircraft, Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.LargeAircraft), true);
                    Singleton<ProgressionManager>.Instance.NotifyObservers(Enums.SpecificProjectType.CommercialLicense, Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.CommercialLicense), true);
                }
            }
            // Stored whether or not the value changed and in every scene. The updates above
            // therefore run while the setting still holds the old value.
            GameSettingManager.RealisticInternationalStands = value;
        }));

        // Schengen Settings.
        var schengenToggle = panel.Find("SchengenToggle")
            .GetComponent<Toggle>();
        schengenToggle.onValueChanged.AddListener(new((value) =>
        {
            GameSettingManager.SchengenRules = value;
        }));

        // Alternative drag settings.
        var alternativeDragToggle = panel.Find("NewAlternativeDragToggle")
            .GetComponent<Toggle>();
        alternativeDragToggle.onValueChanged.AddListener(new((value) =>
        {
            GameSettingManager.AlternativeDrag = value;
        }));

        // Enable tutorial pop out.
        var enableTutorialWindowPopOutOnSegmentCompletionToggle = panel.Find("NewTutorialWindowPoputButton")
            .GetComponent<Toggle>();
        enableTutorialWindowPopOutOnSegmentCompletionToggle.onValueChanged.AddListener(new((value) =>
        {
            GameSettingManager.EnableTutorialWindowPopOutOnSegmentCompletion = value;
        }));

        // Normal time speed on incident.
        var normalTimeOnIncidentToggle = panel.Find("NormalTimeOnIncident")
            .GetComponent<Toggle>();
        // These toggles get their value before the listener is attached, so this first assignment
        // does not write back to the manager.
        normalTimeOnIncidentToggle.isOn = GameSettingManager.NormalTimeOnIncident;
        normalTimeOnIncidentToggle.onValueChanged.AddListener(new((value) =>
        {
            GameSettingManager.NormalTimeOnIncident = value;
        }));

        // Pause on game start.
        var pauseOnStartToggle = panel.Find("PauseOnStartToggle")
            .GetComponent<Toggle>();
        // Set before the listener is attached, like the toggle above. onLoad does not refresh it
        // later.
        pauseOnStartToggle.isOn = GameSettingManager.PauseOnStart;
        pauseOnStartToggle.onValueChanged.AddListener(new((value) =>
        {
            GameSettingManager.PauseOnStart = value;
        }));

        // Auto-connect boarding desk to stand
        var autoConnectBoardingDeskToStand = panel.Find("BoardingDeskStand")
               .GetComponent<Toggle>();
        // Also refreshed by onLoad each time the panel opens.
        autoConnectBoardingDeskToStand.isOn = GameSettingManager.AutoConnectBoardingDeskToStand;
        autoConnectBoardingDeskToStand.onValueChanged.AddListener(new((value) =>
        {
            GameSettingManager.AutoConnectBoardingDeskToStand = value;
        }));

        // Easter Egg.
        var easterEggToggle = panel.Find("EasterEggToggle")
                        .GetComponent<Toggle>();
        // Assigned before its listener. onLoad reassigns it on every show.
        easterEggToggle.isOn = GameSettingManager.AllowEasterEggs;
        easterEggToggle.onValueChanged.AddListener(new((value) =>
        {
            GameSettingManager.AllowEasterEggs = value;
        }));

        // Transition count override.
        var overrideTransitionCountToggle = panel.Find("OverrideTransitionCountToggle")
                        .GetComponent<Toggle>();
        // Set only here, at first initialization. onLoad does not refresh it, so it shows the
        // value from when the panel was built.
        overrideTransitionCountToggle.isOn = GameSettingManager.OverrideTransitionCount;
        overrideTransitionCountToggle.onValueChanged.AddListener(new((value) =>
        {
            GameSettingManager.OverrideTransitionCount = value;
        }));

        // Realistic Use of GA Fuel.
        var useRealisticGAFuelToggle = panel.Find("UseRealisticGAFuelToggle")
                .GetComponent<Toggle>();
        // Also refreshed by onLoad on every show.
        useRealisticGAFuelToggle.isOn = GameSettingManager.UseRealisticGAFuel;
        useRealisticGAFuelToggle.onValueChanged.AddListener(new((value) =>
        {
            GameSettingManager.UseRealisticGAFuel = value;
        }));

        // Language settings.
        panel.Find("LanguageButtons/ChangeLanguageButton").GetComponent<Button>().onClick.AddListener(delegate
        {
            // Only opens the language selection panel held by the main menu controller singleton.
            // Nothing is stored here.
            Singleton<MainMenuWorldController>.Instance.languageSelectionPanel.gameObject.SetActive(true);
        });

        // Save settings and hide panel.
        new GenericButton(base.transform.Find("SaveButton").GetComponent<Button>(), new Action[]
        {
            HidePanel,
            GameSettingManager.SaveGameSettings
        });

        // Passenger settings
        var passengerSlider = new SliderWithText(panel.Find("NewPassengerPerFlightSlider").GetComponent<Slider>(),
            "", "%", new Action<float>[] {
                GameSettingManager.SetPassengerModifier
            }, 100f, 1f);

        // Runs after every listener is attached. Any assignment that differs from a control's
        // current value fires that control's listener, which writes the same value back.
        onLoad = new(delegate
        {
            // Auto-save and interval settings.
            autoSaveIntervalSlider.Value = GameSettingManager.AutoSaveIntervalMinutes / 5;
            // Stored as the raw modifier. The "%" suffix and step belong to SliderWithText.
            passengerSlider.Value = GameSettingManager.PassengerModifierValue;
            // Setting this may trigger SetAutoSaveStatus, which updates the slider's interactable
            // state and colours.
            autoSaveToggle.isOn = GameSettingManager.AutoSave;
            realisticInternationalStandsToggle.isOn = GameSettingManager.RealisticInternationalStands;
            alternativeDragToggle.isOn = GameSettingManager.AlternativeDrag;
            enableTutorialWindowPopOutOnSegmentCompletionToggle.isOn = GameSettingManager.EnableTutorialWindowPopOutOnSegmentCompletion;
            autoConnectBoardingDeskToStand.isOn = GameSettingManager.AutoConnectBoardingDeskToStand;
            normalTimeOnIncidentToggle.isOn = GameSettingManager.NormalTimeOnIncident;
            schengenToggle.isOn = GameSettingManager.SchengenRules;
            easterEggToggle.isOn = GameSettingManager.AllowEasterEggs;
            useRealisticGAFuelToggle.isOn = GameSettingManager.UseRealisticGAFuel;
            // Reverses the index-to-enum mapping used by the dropdown listener.
            unitSystemDropdown.value = (int)GameSettingManager.UnitSystem;
            currencySystemDropdown.value = (int)GameSettingManager.CurrencySystem;
            clockSettingDropdown.value = GameSettingManager.AmPM ? 1 : 0;
            // Runs even when auto-save is off, because SetAutoSaveStatus rewrites the label only
            // when the toggle turns on and only on a change.
            autoSaveIntervalSlider.ForceSetText($"{GameSettingManager.AutoSaveIntervalMinutes}");
        });

        // Options are appended after onLoad is defined but before it first runs, so the dropdown
        // values assigned in onLoad have entries to select. The initialized guard keeps repeat
        // calls from appending duplicates.
        unitSystemDropdown.AddOptions(Utils.GetEnumStringValues<Enums.UnitSystem>(true).ToList());
        // Passes false where the unit dropdown passes true. The flag's meaning belongs to Utils.
        currencySystemDropdown.AddOptions(Utils.GetEnumStringValues<Enums.CurrencySystem>(false).ToList());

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
            // Returns at once after the first call, so onLoad is always assigned before it is
            // invoked.
            InitializePanel();
            onLoad.Invoke();
            // Set after onLoad, so a repeated show request while displayed is ignored by the guard
            // above.
            IsDisplayed = true;
        }

        // Disabling panel, save settings.
        else if (!value && ((IPanel)this).IsDisplayed)
        {
            // Reached from HidePanel or from an external hide. The save button also calls
            // SaveGameSettings after HidePanel, so that path saves twice.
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
            // The instance is null outside the main menu, so this step is skipped in the game
            // scene.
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
}
