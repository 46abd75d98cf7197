/*
 * Drives the on-screen development console: it wires the input field and three filter buttons to
 * DevelopmentConsoleController, turns each LogEntry into a timestamped, colored text row under
 * LogMessageList, and lets Up/Down recall earlier commands. InitializeDevelopmentConsole must run
 * before anything else, since it sets Instance and looks up every child object and component the
 * other methods use. Each submitted command is stored in logEntryHistory, and
 * currentLogEntryReproductionIndex tracks the recall position within it. Update only reacts to
 * keys while isDisplayed is true, which ShowHidePanel sets along with the object's active state.
 */
using UnityEngine;
using UnityEngine.UI;

public class DevelopmentConsoleUI : MonoBehaviour {
    public static DevelopmentConsoleUI Instance;

    private bool isDisplayed = false;
    /// <summary>
    /// Starts at -1; it is only read when logEntryHistory is non-empty, and by then
    /// ProcessConsoleInput has set it to the history length.
    /// </summary>
    private int currentLogEntryReproductionIndex = -1;

    private System.Collections.Generic.List<string> logEntryHistory;
    private Transform logMessageList;
    public GameObject logMessageContainerPrefab;
    /// <summary>
    /// Scratch values that GenerateLogEntryMessage rebuilds for every entry.
    /// </summary>
    private string tempLogMessage;
    private Color tempLogMessageColor;

    private Button showLogsButton;
    private Button showErrorsButton;
    private Button showWarningsButton;

    /// <summary>
    /// Captured at initialization so a filter button can return to its idle color when its filter
    /// is turned off.
    /// </summary>
    private Color showLogsButtonOriginalColor;
    private Color showErrorsButtonOriginalColor;
    private Color showWarningsButtonOriginalColor;

    public Color showLogsButtonHighlightedColor;
    public Color showErrorsButtonHighlightedColor;
    public Color showWarningsButtonHighlightedColor;

    private InputField consoleInputField;

    /*/
     * 
     * Core Methods
     * 
    /*/

    public void InitializeDevelopmentConsole() {
        Instance = this;
        logEntryHistory = new System.Collections.Generic.List<string>();
        logMessageList = transform.Find("LogMessageList");
        consoleInputField = transform.Find("ConsoleInputField").GetComponent<InputField>();

        showLogsButton = transform.Find("HeaderBar").Find("ShowLogsButton").GetComponent<Button>();
        showErrorsButton = transform.Find("HeaderBar").Find("ShowErrorsButton").GetComponent<Button>();
        showWarningsButton = transform.Find("HeaderBar").Find("ShowWarningsButton").GetComponent<Button>();

        // The original colors must be read before HighlightButton runs below, or a highlighted
        // color would be saved as the idle one.
        showLogsButtonOriginalColor = showLogsButton.image.color;
        showErrorsButtonOriginalColor = showErrorsButton.image.color;
        showWarningsButtonOriginalColor = showWarningsButton.image.color;

        consoleInputField.onEndEdit.AddListener(delegate (string value) {
            ProcessConsoleInput(value);
        });

        showLogsButton.onClick.AddListener(delegate {
            UpdateConsoleLogPreferences("logs");
        });

        showErrorsButton.onClick.AddListener(delegate {
            UpdateConsoleLogPreferences("errors");
        });

        showWarningsButton.onClick.AddListener(delegate {
            UpdateConsoleLogPreferences("warnings");
        });

        // Only the logs and errors buttons are recolored from the controller's flags here; the
        // warnings button keeps its captured color until it is clicked.
        ClearAllLogMessageEntries();
        HighlightButton("logs");
        HighlightButton("errors");
    }

    public void ShowHidePanel(bool status) {
        isDisplayed = status;
        gameObject.SetActive(status);
    }

    private void Update() {
        if (isDisplayed) {
            // Player keyboard input is turned off while the console field has focus, so typing a
            // command does not also control the player.
            PlayerInputController.allowPlayerKeyboardInput = (consoleInputField.isFocused ? false : true);

            // Up/Down is checked first, so it wins over Escape pressed in the same frame.
            if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow)) {
                ReproduceRecentLogEntry(Input.GetKeyDown(KeyCode.UpArrow));
            } else if (Input.GetKeyDown(KeyCode.Escape)) {
                SelectDeselectCommandInputField(false);
            }
        }
    }

    public void UpdateConsoleLogPreferences(string preferenceIdentifier) {
        // The controller updates its flag before HighlightButton reads it, so the button shows the
        // new state.
        DevelopmentConsoleController.Instance.UpdateConsolePreferences(preferenceIdentifier);
        HighlightButton(preferenceIdentifier);
    }

    public void ProcessConsoleInput(string consoleInputMessage) {
        // The field contents are cleared before the command runs.
        consoleInputField.text = "";
        DevelopmentConsoleController.Instance.ProcessConsoleInput(consoleInputMessage);

        // The raw text is stored even if empty, and the index is set one past the end so the next
        // Up press recalls this entry.
        logEntryHistory.Add(consoleInputMessage);
        currentLogEntryReproductionIndex = logEntryHistory.Count;
        SelectDeselectCommandInputField(true);
    }

    public void GenerateLogEntryMessage(LogEntry logEntry) {
        tempLogMessage = "";
        tempLogMessageColor = Color.white;

        // Console-tagged entries use stackTrace as a marker and are matched before the generic Log
        // and Error cases, so they get the prompt prefixes rather than the plain formats. Example:
        // a Log entry "hi" tagged consoleOutput becomes "<short time> - >> hi" in green. A type
        // matching no branch leaves an empty message in white.
        if (logEntry.type == LogType.Log && logEntry.stackTrace.Equals("consoleInput")) {
            tempLogMessage = "<< " + logEntry.logString;
            tempLogMessageColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.gray;
        } else if (logEntry.type == LogType.Log && logEntry.stackTrace.Equals("consoleOutput")) {
            tempLogMessage = ">> " + logEntry.logString;
            tempLogMessageColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.green;
        } else if (logEntry.type == LogType.Error && logEntry.stackTrace.Equals("consoleOutput")) {
            tempLogMessage = ">> " + logEntry.logString;
            tempLogMessageColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.red;
        } else if (logEntry.type == LogType.Log) {
            tempLogMessage = logEntry.logString;
            tempLogMessageColor = Color.white;
        } else if (logEntry.type == LogType.Error || logEntry.type == LogType.Exception) {
            tempLogMessage = logEntry.logString + " ||| STACK TRACE: " + logEntry.stackTrace;
            tempLogMessageColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
        } else if (logEntry.type == LogType.Warning) {
            tempLogMessage = logEntry.logString;
            tempLogMessageColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
        }

        // Every row gets the short time string and " - " in front, whatever branch was taken.
        tempLogMessage = Singleton<TimeController>.Instance.GetCurrentContinuousTime().ToShortTimeString() + " - " + tempLogMessage;

        GenerateLogEntryContainer(tempLogMessage, tempLogMessageColor);
    }

    /// <summary>
    /// Destroy is deferred until the end of the frame, so childCount stays fixed during the loop
    /// and every child is visited.
    /// </summary>
    public void ClearAllLogMessageEntries() {
        for (int i = 0; i < logMessageList.childCount; i++) {
            Destroy(logMessageList.GetChild(i).gameObject);
        }
    }

    private void GenerateLogEntryContainer(string logMessage, Color logMessageColor) {
        GameObject container = Instantiate(logMessageContainerPrefab, logMessageList);
        // The row is forced to unit scale whatever scale it got on creation; the prefab must carry
        // both a RectTransform and a Text.
        container.GetComponent<RectTransform>().localScale = Vector3.one;
        container.GetComponent<Text>().text = logMessage;
        container.GetComponent<Text>().color = logMessageColor;
    }

    public void HighlightButton(string preferenceIdentifier) {
        // Unknown identifiers match no case and leave all buttons unchanged.
        switch (preferenceIdentifier) {
            case "logs":
                showLogsButton.image.color = DevelopmentConsoleController.Instance.showLogs ? showLogsButtonHighlightedColor : showLogsButtonOriginalColor;
                break;
            case "errors":
                showErrorsButton.image.color = DevelopmentConsoleController.Instance.showErrors ? showErrorsButtonHighlightedColor : showErrorsButtonOriginalColor;
                break;
            case "warnings":
                showWarningsButton.image.color = DevelopmentConsoleController.Instance.showWarnings ? showWarningsButtonHighlightedColor : showWarningsButtonOriginalColor;
                break;
        }
    }

    private void ReproduceRecentLogEntry(bool upArrowPressed) {
        if (logEntryHistory.Count > 0) {
            if (upArrowPressed) {
                currentLogEntryReproductionIndex--;
            } else {
                currentLogEntryReproductionIndex++;
            }

            // The index is clamped to the history bounds. Example: with ["a","b"] and index 2, Up
            // gives 1 ("b"), Up gives 0 ("a"), and a further Up clamps at 0; Down from 1 goes to 2
            // and clamps back to 1.
            if (currentLogEntryReproductionIndex < 0) {
                currentLogEntryReproductionIndex = 0;
            } else if (currentLogEntryReproductionIndex >= logEntryHistory.Count) {
                currentLogEntryReproductionIndex = (logEntryHistory.Count - 1);
            }

            if (currentLogEntryReproductionIndex < logEntryHistory.Count) {
                consoleInputField.text = logEntryHistory[currentLogEntryReproductionIndex];
            }
        }
    }

    private void SelectDeselectCommandInputField(bool status) {
    }
}
