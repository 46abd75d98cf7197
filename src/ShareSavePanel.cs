/*
 * Singleton panel, hidden on Awake, that edits a save's title and description and passes them with
 * the save's path to a caller-supplied action when the share button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareSavePanel : MonoBehaviour {
    public static ShareSavePanel Instance;

    public InputField titleInputField;
    public InputField descriptionInputField;
    public Button shareSaveButton;

    private void Awake() {
        Instance = this;
        TogglePanel(false);
    }

    public void SetShareSavePanel(string path, string title, string description, System.Action<string, string, string> shareSaveAction) {
        TogglePanel(true);
        this.titleInputField.text = title;
        this.descriptionInputField.text = description;
        // Clears listeners from earlier calls so only the latest action and path fire on click.
        this.shareSaveButton.onClick.RemoveAllListeners();
        this.shareSaveButton.onClick.AddListener(() => {
            shareSaveAction.Invoke(path, titleInputField.text, descriptionInputField.text);
            TogglePanel(false);
        } );
    }

    public void TogglePanel(bool value) {
        Utils.AttemptEnableDisableGameObject(gameObject,value);
    }
}
