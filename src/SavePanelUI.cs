/*
 * Runs the save dialog. LoadSavePanel shows it, lists existing saves through LoadHandler and
 * remembers an optional action to run after saving. Picking a listed save or typing a name goes
 * through SetSelectedSavePath, which records the save name on SaveLoadGameDataController and keeps
 * a cleaned folder name here. The save button calls SetSave, which checks that a folder is
 * selected and that the drive-space check passes, and asks before writing over an existing folder;
 * after saving it runs the stored action or hides all panels. While the panel is displayed, player
 * keyboard input is held off every frame.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SavePanelUI : Singleton<SavePanelUI>, IPanel
{
    public InputFieldOnClick inputFieldOnClick;
    Button saveButton;
    Transform savePanelContent, saveTransform;
    string selectedSaveFolder = "";
    string oldSaveName = "";
    TextMeshProUGUI loadedSaveText;
    Transform infoPanel;

    System.Action onSaveAction;
    public bool IsDisplayed { get; set; }

    public GameObject loadContainer;

    private void Awake()
    {
        base.Awake();
        InitializePanel();
    }

    private void Update()
    {
        if (IsDisplayed)
        {
            PlayerInputController.allowPlayerKeyboardInput = false;
        }
    }

    public void InitializePanel()
    {
        saveTransform = base.transform.Find("SaveGamePanel");
        savePanelContent = saveTransform.Find("Scroll View/Viewport/Content");
        saveButton = saveTransform.Find("SaveButton").GetComponent<Button>();
        loadedSaveText = saveTransform.Find("LoadedSaveName").GetComponent<TextMeshProUGUI>();
        infoPanel = saveTransform.Find("InfoPanel");

        saveButton.onClick.AddListener(() => SetSave());
    }

    public void ShowHidePanel(bool value)
    {
        // State changes only on a real transition; repeated calls with the same value skip this
        // part.
        if (value == true && IsDisplayed == false)
        {
            IsDisplayed = true;
            SetCurrentSaveText();
        }
        else if (value == false && IsDisplayed == true)
        {
            HidePanel();
            IsDisplayed = false;
        }

        // When the parent has a PanelAnimationHandler the GameObject is left as it is; otherwise
        // it is switched directly to match IsDisplayed.
        if (transform.parent.GetComponent<PanelAnimationHandler>() == null)
        {
            Utils.AttemptEnableDisableGameObject(gameObject, IsDisplayed);
        }
    }

    public void LoadSavePanel(System.Action onSaveAction)
    {
        ShowHidePanel(true);
        SetSelectedSavePath("");
        Utils.AttemptEnableDisableGameObject(saveTransform.gameObject, true);
        PlayerInputController.allowPlayerKeyboardInput = false;

        ResetContainers();
        // Old containers are destroyed first so repeated opens do not stack lists, and
        // SetSelectedSavePath is handed to LoadHandler as the selection callback.
        LoadHandler.GenerateLoads(savePanelContent
            , loadContainer, Singleton<SaveLoadGameDataController>.Instance.GetUserSavedDataSearchPath(), SetSelectedSavePath, false);

        // Stored after the list is built; a null action makes a successful save hide all panels
        // instead.
        this.onSaveAction = onSaveAction;
    }

    public void HidePanel()
    {
        SetSelectedSavePath("");
        PlayerInputController.allowPlayerKeyboardInput = true;
        Utils.AttemptEnableDisableGameObject(saveTransform.gameObject, false);
        Singleton<GameSettingsPanelUI>.Instance.isSavePanel = false;
    }

    public void UpdatePanel()
    {

    }

    public void SetSelectedSavePath(string path)
    {
        // Empty paths are ignored; names containing "autosave" or "_temp" in any case clear the
        // selection, so those folders cannot be chosen for saving.
        if (string.IsNullOrEmpty(path))
        {
            return;
        }
        // When the path is refused here, SaveSelectedGame later finds selectedSaveFolder empty and
        // shows its no-selection message.
        if (path.ToLower().Contains("autosave")
            || path.ToLower().Contains("_temp")) // <--- just extra prevenebtion of saving these
        {
            selectedSaveFolder = "";
            return; 
        }

        // Save Game, Save folder
        Singleton<SaveLoadGameDataController>.Instance.saveName = path.Replace(Singleton<SaveLoadGameDataController>.Instance.GetUserSavedDataSearchPath(), "");
        Singleton<SaveLoadGameDataController>.Instance.saveName = Singleton<SaveLoadGameDataController>.Instance.saveName.Replace("\\", "");

        // Only the last path segment is kept. Every character the platform reports as invalid in
        // file names or paths is then removed, and the result becomes the save folder and is
        // written back into the input field.
        path = Path.GetFileName(path);
        // Delete all very bad chars from user trying to trick and break the system
        // Check all Invalid names
        string invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
        foreach (char c in invalidChars)
        {
            path = path.Replace(c.ToString(), "");
        }

        selectedSaveFolder = path;
        inputFieldOnClick.SetText(path);
    }

    void SetCurrentSaveText()
    {
        string saveName = Singleton<SaveLoadGameDataController>.Instance.saveName;
        if (string.IsNullOrEmpty(saveName))
        {
            // With no current save name, a bracketed localized text is shown instead.
            loadedSaveText.text = "[" + LocalizationManager.GetLocalizedValue("LoadPanelUI.cs.key.0") + "]";
        }
        else
        {
            loadedSaveText.text = saveName;
        }
    }

    void ResetContainers()
    {
        // Destroy last loaded save containers
        for (int i = savePanelContent.childCount, x = 0;
            x < i;
            x++)
        {
            Destroy(savePanelContent.GetChild(x).gameObject);
        }
    }

    #region SAVE DATA
    void SaveSelectedGame()
    {
        // The checks run in order: a folder must be selected, the drive-space check must pass, and
        // the folder must not already exist. A failure shows a dialog and stops without saving.
        if (selectedSaveFolder.Equals(""))
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("SavePanelUI.cs.key.11"), false, TextAlignmentOptions.Center);
            return;
        }

        string saveFolderPath = Path.Combine(Singleton<SaveLoadGameDataController>.Instance.GetUserSavedDataSearchPath(), selectedSaveFolder);

        // drive space, backup game
        if (!Utils.DriveSpaceAvailable(50_000))
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("SavePanelUI.cs.key.0"), false, TextAlignmentOptions.Center);
            return;
        }

        if (Utils.DirectoryExists(saveFolderPath))
        {
            // For an existing folder, the save happens only in OverwriteSave after the player
            // answers the question panel; the prompt shows oldSaveName.
            DialogPanel.Instance.ShowQuestionPanel(OverwriteSave, LocalizationManager.GetLocalizedValue("SavePanelUI.cs.key.10") + "\n (" + oldSaveName + ")");
            return;
        }

        // Save Game
        Singleton<SaveLoadGameDataController>.Instance.InvokeSaveGameData(saveFolderPath, oldSaveName);
        // After saving, the stored action runs if there is one; otherwise every panel is hidden.
        if (onSaveAction != null)
        {
            onSaveAction();
        }
        else
        {
            // No custom save action, hide panels
            Singleton<UIController>.Instance.HideAllPanels();
        }
    }

    void OverwriteSave(bool value)
    {
        // Only a yes answer saves; a no leaves the panel open with the selection unchanged.
        if (value)
        {
            Singleton<SaveLoadGameDataController>.Instance.InvokeSaveGameData(selectedSaveFolder);

            if (onSaveAction != null)
            {
                onSaveAction();
            }
            else
            {
                // No custom save action, hide panels
                Singleton<UIController>.Instance.HideAllPanels();
            }
        }
    }

    public void SetSave()
    {
        // The current save name is captured before SetSelectedSavePath overwrites it, so the
        // overwrite prompt and the save call get the previous name.
        oldSaveName = Singleton<SaveLoadGameDataController>.Instance.saveName;
        SetSelectedSavePath(inputFieldOnClick.GetText());
        SaveSelectedGame();
    }
    #endregion

    public void SetInfoPanelValues(string loadPath)
    {
        string thumbnailPath = Path.Combine(loadPath, "thumbnail.png");
        string logoPath = Path.Combine(loadPath, "rendered_logo.png");

        // The info panel is shown only when thumbnail.png exists in the folder. The logo is
        // optional and is loaded onto the SaveImage's Logo child.
        bool hasInfo = File.Exists(thumbnailPath);
        if (hasInfo)
        {
            Image image = infoPanel.Find("SaveImage").GetComponent<Image>();
            image.sprite = Utils.LoadImage(thumbnailPath);
            image.preserveAspect = true;

            if (File.Exists(logoPath))
            {
                infoPanel.Find("SaveImage/Logo").GetComponent<Image>().sprite = Utils.LoadImage(logoPath);
            }
        }

        Utils.AttemptEnableDisableGameObject(infoPanel.gameObject, hasInfo);
    }
}
