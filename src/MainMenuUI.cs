using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu's button column, drawn as split-flap rows. It also closes the menu's sub panels
/// (continue, settings, mods...) when one of them asks for it.
/// </summary>
public class MainMenuUI : MonoBehaviour
{
    /// <summary>
    /// Set while the main menu scene is loaded, and null in the game world.
    /// </summary>
    public static MainMenuUI Instance;
    public bool isDisplayed;

    /// <summary>
    /// Localization keys of the words the rows flip to while the next scene loads, one per row
    /// from the top. Rows without a key flip to blank.
    /// </summary>
    public string[] sceneChangeTextKeys;

    private PanelAnimationHandler panelAnimationHandler;
    private FlipRowButtonHandler[] flipRowButtons;
    private IPanel[] subPanels;

    private void Awake()
    {
        Instance = this;
        panelAnimationHandler = GetComponent<PanelAnimationHandler>();
        flipRowButtons = GetComponentsInChildren<FlipRowButtonHandler>(true);
        // The sub panels sit beside this panel under the main menu.
        subPanels = transform.parent.GetComponentsInChildren<IPanel>(true);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Shows or hides the button column. Without a transition time the animation handler's default
    /// is used.
    /// </summary>
    public void ShowHidePanel(bool status, int transitionTime = -1)
    {
        isDisplayed = status;

        if (transitionTime < 0)
        {
            panelAnimationHandler.EnableDisableAnimation(status);
        }
        else
        {
            panelAnimationHandler.EnableDisableAnimation(status, transitionTime);
        }
    }

    /// <summary>
    /// Hides every sub panel. Their own hide methods call this first and then hide themselves, so
    /// at most one sub panel is open at a time.
    /// </summary>
    public void HideAllSubPanels()
    {
        for (int i = 0; i < subPanels.Length; i++)
        {
            subPanels[i].ShowHidePanel(false);
        }
    }

    /// <summary>
    /// Locks the buttons and flips the rows, one after the other, to the scene change words.
    /// </summary>
    public IEnumerator SetSceneChangeButtonTexts()
    {
        Button[] buttons = GetComponentsInChildren<Button>(true);
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].interactable = false;
        }

        for (int i = 0; i < flipRowButtons.Length; i++)
        {
            string text = sceneChangeTextKeys != null && i < sceneChangeTextKeys.Length ? LocalizationManager.GetLocalizedValue(sceneChangeTextKeys[i]).ToUpper() : "";
            flipRowButtons[i].SetSceneChangeTextByAnimation(text);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
