/*
 * Runs the in-game menu panel. Most of its buttons open one sub-panel of the GameSettingsPanelUI
 * singleton. The two quit buttons open a dialog, and the player's save-or-not choice reaches
 * QuitGameToMenu or QuitGameToDesktop as a bool. If saving is chosen and no save name is set, the
 * save panel opens with the matching GameController quit method as its on-save action. If a save
 * name is set, the player is asked whether to overwrite it, and the Overwrite methods either save
 * under that name and quit or fall back to the save panel. ShowHidePanel keeps IsDisplayed in step
 * with the panel's animation.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.IO;

public class GameMenuPanelUI : Singleton<GameMenuPanelUI>, IPanel
{
    Button reportBugButton;
    Button saveGameButton;
    Button loadGameButton;
    Button gameplaySettingsButton;
    Button controlsSettingsButton;
    Button graphicsSettingsButton;
    Button audioSettingsButton;
    Button quitToMenuButton;
    Button quitGameButton;

    PanelAnimationHandler panelAnimationHandler;

    public bool IsDisplayed { get; set; }

    /// <summary>
    /// Finds each button by its exact child name under this transform, so renaming a child object
    /// in the scene breaks the lookup. It ends by passing its own game object to
    /// Utils.AttemptEnableDisableGameObject with false.
    /// </summary>
    public void InitializePanel()
    {
        reportBugButton = transform.Find("ReportBugButton").GetComponent<Button>();
        saveGameButton = transform.Find("SaveGameButton").GetComponent<Button>();
        loadGameButton = transform.Find("LoadGameButton").GetComponent<Button>();
        gameplaySettingsButton = transform.Find("GameplaySettingsButton").GetComponent<Button>();
        controlsSettingsButton = transform.Find("ControlsSettingsButton").GetComponent<Button>();
        graphicsSettingsButton = transform.Find("GraphicsSettingsButton").GetComponent<Button>();
        audioSettingsButton = transform.Find("AudioSettingsButton").GetComponent<Button>();
        quitToMenuButton = transform.Find("QuitToMenuButton").GetComponent<Button>();
        quitGameButton = transform.Find("QuitGameButton").GetComponent<Button>();

        panelAnimationHandler = transform.GetComponent<PanelAnimationHandler>();

        // Logs one warning if any button reference is null.
        if(reportBugButton == null || saveGameButton == null || loadGameButton == null || controlsSettingsButton == null || gameplaySettingsButton == null ||
            graphicsSettingsButton == null || audioSettingsButton == null || quitToMenuButton == null || quitGameButton == null)
        {
            Debug.Log("WARNING: Game menu panel unit test failed! Check button assignments.");
        }

        reportBugButton.onClick.AddListener(delegate { Singleton<GameSettingsPanelUI>.Instance.ShowIssueReportingPanel(); });
        // Passes no on-save action, unlike the quit flows, which pass a GameController quit method
        // to the same panel.
        saveGameButton.onClick.AddListener(delegate { Singleton<GameSettingsPanelUI>.Instance.ShowSavePanel(null); });
        loadGameButton.onClick.AddListener(delegate { Singleton<GameSettingsPanelUI>.Instance.ShowLoadPanel(); });
        gameplaySettingsButton.onClick.AddListener(delegate { Singleton<GameSettingsPanelUI>.Instance.ShowGameplaySettingsPanel(); });
        controlsSettingsButton.onClick.AddListener(delegate { Singleton<GameSettingsPanelUI>.Instance.ShowControlsSettingsPanel(); });
        graphicsSettingsButton.onClick.AddListener(delegate { Singleton<GameSettingsPanelUI>.Instance.ShowGraphicSettingsPanel(); });
        audioSettingsButton.onClick.AddListener(delegate { Singleton<GameSettingsPanelUI>.Instance.ShowAudioSettingsPanel(); });
        // Both quit buttons use the same localized prompt and option labels. Only the callback
        // given to the dialog differs: QuitGameToMenu here, QuitGameToDesktop on the next line.
        quitToMenuButton.onClick.AddListener(delegate { DialogPanel.Instance.ShowQuestionPanelCustomOptions(QuitGameToMenu, LocalizationManager.GetLocalizedValue("GameMenuPanelUI.cs.key.10"), LocalizationManager.GetLocalizedValue("generic.key.save-and-quit"), LocalizationManager.GetLocalizedValue("main-menu.key.quit"), false, true); });
        quitGameButton.onClick.AddListener(delegate { DialogPanel.Instance.ShowQuestionPanelCustomOptions(QuitGameToDesktop, LocalizationManager.GetLocalizedValue("GameMenuPanelUI.cs.key.10"), LocalizationManager.GetLocalizedValue("generic.key.save-and-quit"), LocalizationManager.GetLocalizedValue("main-menu.key.quit"), false, true); });

        Utils.AttemptEnableDisableGameObject(gameObject, false);
    }

    /// <summary>
    /// Acts only on a change of state. Showing an already shown panel, or hiding an already hidden
    /// one, does nothing and starts no animation. Interaction panels are hidden before the menu is
    /// shown.
    /// </summary>
    public void ShowHidePanel(bool status)
    {
        if(status && IsDisplayed == false)
        {
            Singleton<MainInteractionPanelUI>.Instance.HideAllInteractionPanels();
            IsDisplayed = true;
            panelAnimationHandler.EnableDisableAnimation(true);
        }
        else if(status == false && IsDisplayed == true)
        {
            IsDisplayed = false;
            panelAnimationHandler.EnableDisableAnimation(false);
        }
    }

    /// <summary>
    /// Kept empty to meet IPanel; the menu has nothing to refresh.
    /// </summary>
    public void UpdatePanel()
    {

    }

    /// <summary>
    /// Called by the dialog with the player's choice. If shouldSave is false, the game quits to the
    /// menu at once without saving.
    /// </summary>
    public void QuitGameToMenu(bool shouldSave)
    {
        if(shouldSave == true)
        {
            // An empty saveName means there is no current save to overwrite. The dialog is reset
            // and hidden before the save panel opens, and GameController.QuitGameToMenu is handed
            // over so that quitting follows the save.
            if (Singleton<SaveLoadGameDataController>.Instance.saveName.Equals(""))
            {
                DialogPanel.Instance.ResetButtons();
                DialogPanel.Instance.HidePanel();

                Singleton<GameSettingsPanelUI>.Instance.ShowSavePanel(Singleton<GameController>.Instance.QuitGameToMenu);
            }
            else
            {
                // With a save name set, the player is asked whether to overwrite it, with the name
                // inserted into the localized text. The answer goes to OverwriteCurrentSaveMenu.
                DialogPanel.Instance.ShowQuestionPanel(OverwriteCurrentSaveMenu, LocalizationManager.GetLocalizedValueVariables("GameMenuPanelUI.cs.key.0", new string[] { Singleton<SaveLoadGameDataController>.Instance.saveName }), true, true, false);
            }
        }
        else
        {
            Singleton<GameController>.Instance.QuitGameToMenu();
        }
    }

    /// <summary>
    /// Same branches as QuitGameToMenu, but every exit leads to GameController.QuitGameToDesktop
    /// instead.
    /// </summary>
    public void QuitGameToDesktop(bool shouldSave)
    {
        if (shouldSave == true)
        {
            if (Singleton<SaveLoadGameDataController>.Instance.saveName.Equals(""))
            {
                DialogPanel.Instance.ResetButtons();
                DialogPanel.Instance.HidePanel();

                Singleton<GameSettingsPanelUI>.Instance.ShowSavePanel(Singleton<GameController>.Instance.QuitGameToDesktop);
            }
            else
            {
                DialogPanel.Instance.ShowQuestionPanel(OverwriteCurrentSaveDesktop, LocalizationManager.GetLocalizedValueVariables("GameMenuPanelUI.cs.key.0", new string[] { Singleton<SaveLoadGameDataController>.Instance.saveName }), true, true, false);
            }
        }
        else
        {
            Singleton<GameController>.Instance.QuitGameToDesktop();
        }
    }

    /// <summary>
    /// If the player agrees, it saves to the current save name inside the user save folder and then
    /// quits to the menu. For example, saveName "slot1" gives Path.Combine(searchPath, "slot1"). If
    /// the player declines, it opens the save panel so another name can be chosen, and quitting to
    /// the menu still follows that save.
    /// </summary>
    public void OverwriteCurrentSaveMenu(bool status)
    {
        if(status == true)
        {
            Singleton<SaveLoadGameDataController>.Instance.InvokeSaveGameData(Path.Combine(Singleton<SaveLoadGameDataController>.Instance.GetUserSavedDataSearchPath(), Singleton<SaveLoadGameDataController>.Instance.saveName), "");
            Singleton<GameController>.Instance.QuitGameToMenu();
        }
        else
        {
            Singleton<GameSettingsPanelUI>.Instance.ShowSavePanel(Singleton<GameController>.Instance.QuitGameToMenu);
        }
    }

    /// <summary>
    /// Desktop counterpart of OverwriteCurrentSaveMenu. It saves to the same combined path and ends
    /// in QuitGameToDesktop.
    /// </summary>
    public void OverwriteCurrentSaveDesktop(bool status)
    {
        if (status == true)
        {
            Singleton<SaveLoadGameDataController>.Instance.InvokeSaveGameData(Path.Combine(Singleton<SaveLoadGameDataController>.Instance.GetUserSavedDataSearchPath(), Singleton<SaveLoadGameDataController>.Instance.saveName), "");
            Singleton<GameController>.Instance.QuitGameToDesktop();
        }
        else
        {
            Singleton<GameSettingsPanelUI>.Instance.ShowSavePanel(Singleton<GameController>.Instance.QuitGameToDesktop);
        }
    }
}
