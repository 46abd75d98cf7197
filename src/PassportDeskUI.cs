/*
 * Provides the object panel for a passport desk, built on DeskUI. LoadPanel keeps the desk, runs
 * the base loading, sets the panel width to zero and turns on the desk's static queue overlay,
 * which HidePanel turns off again before the base hiding. LoadButtonsAndMessages shows one status
 * message and spawns the queue and toggle buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PassportDeskUI : DeskUI, IObjectPanel<PassportDeskController>
{

    /// <summary>
    /// Set by LoadPanel; LoadButtonsAndMessages and HidePanel read it, so LoadPanel must run before
    /// either of them.
    /// </summary>
    private PassportDeskController passportDesk;

    public override void Initialize()
    {
    }

    public void LoadPanel(PassportDeskController passportDesk)
    {
        this.passportDesk = passportDesk;
        base.LoadPanel(passportDesk);
        ObjectPanelUI.Instance.Width = 0.0f;
        passportDesk.ActivateDeactivateStaticQueueOverlay(true);
        gameObject.SetActive(true);
    }

    public override void LoadButtonsAndMessages()
    {
        ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
        ObjectPanelUI.Instance.defaultButtonsPanel.Reset();

        // Operated takes precedence over activated: green when operated, orange when activated but
        // not operated, red otherwise.
        if (passportDesk.isOperated)
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.passport-desk"),
                 LocalizationManager.GetLocalizedValue("PassportDeskUI.cs.key.8"),
                 SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
        }
        else if (passportDesk.isActivated)
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.passport-desk"),
                 LocalizationManager.GetLocalizedValue("PassportDeskUI.cs.key.10"),
                 SingletonNonDestroy<DataPlaceholderColors>.Instance.orange);
        }
        else
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.passport-desk"),
                 LocalizationManager.GetLocalizedValue("PassportDeskUI.cs.key.12"),
                 SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
        }

        SpawnQueueButton();
        SpawnToggleButton(passportDesk);

        PassportDeskController[] controllers;
        // With several desks selected, the single-desk layout is adjusted afterwards by
        // SetMultipleSelectionUI, which here only calls DeskUI's version.
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out controllers))
        {
            SetMultipleSelectionUI();
        }
    }

    public override void HidePanel()
    {
        // The overlay is switched off before the base hiding, undoing what LoadPanel turned on.
        passportDesk.ActivateDeactivateStaticQueueOverlay(false);
        base.HidePanel();
    }

    public override void SetMultipleSelectionUI()
    {
        base.SetMultipleSelectionUI();
    }
}
