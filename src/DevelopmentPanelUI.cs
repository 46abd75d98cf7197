/*
 * Sets up the development panel, made of an action display and a console display, and exposes show
 * and hide calls for each. InitializeDevelopmentPanel initializes both children, hides them, and
 * then activates the panel. Opening the console has DevelopmentConsoleController regenerate its
 * entries, and closing it destroys the rows, so the log is rebuilt on every open.
 */
using UnityEngine;

public class DevelopmentPanelUI : MonoBehaviour {
    private DevelopmentActionDisplayUI actionDisplay;
    private DevelopmentConsoleUI consoleDisplay;

    public void Awake() {
        // Each child is passed to the helper with true and then false, so the last call for each
        // child asks for it to be disabled.
        for (int i = 0; i < transform.childCount; i++) {
            Utils.AttemptEnableDisableGameObject(transform.GetChild(i).gameObject, true);
            Utils.AttemptEnableDisableGameObject(transform.GetChild(i).gameObject, false);
        }
    }

    public void InitializeDevelopmentPanel() {
        actionDisplay = transform.Find("ActionDisplay").GetComponent<DevelopmentActionDisplayUI>();
        consoleDisplay = transform.Find("ConsoleDisplay").GetComponent<DevelopmentConsoleUI>();

        actionDisplay.InitializeDevelopmentActionDisplay();
        consoleDisplay.InitializeDevelopmentConsole();

        HideActionDisplay();
        HideConsoleDisplay();

        gameObject.SetActive(true);
    }

    public void ShowActionDisplay() {
        // OpenActionDisplay is called before the display is activated.
        actionDisplay.OpenActionDisplay();
        actionDisplay.gameObject.SetActive(true);
    }

    public void HideActionDisplay() {
        actionDisplay.gameObject.SetActive(false);
    }

    public void ShowConsoleDisplay() {
        consoleDisplay.ShowHidePanel(true);
        // The panel is activated first, so regenerated entries are created under an active list.
        DevelopmentConsoleController.Instance.GenerateLogEntries();
    }

    public void HideConsoleDisplay() {
        consoleDisplay.ShowHidePanel(false);
        consoleDisplay.ClearAllLogMessageEntries();
    }
}
