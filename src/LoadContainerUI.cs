/*
 * Shows one save file in a save or load list and turns clicks on it into selection or action.
 * SetText stores the path, shows the file name and last-save label, and wires the row click and
 * the upload button. A single click reports the path to the caller and fills whichever info panel
 * is active: the delete or continue panel in the main menu scene, or the save or load panel in
 * game. A second click judged a double click by Utils.DoubleClick then runs that panel's action,
 * and the upload button opens the share panel for the file.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadContainerUI : MonoBehaviour {

    private TextMeshProUGUI mainText;
    /// <summary>
    /// Full path of the save; only its file name is displayed.
    /// </summary>
    private string loadPath = "";

    /// <summary>
    /// Double-click state kept between clicks: whether a first click is pending and the Time.time
    /// it happened.
    /// </summary>
    private bool isClicked = false;
    private float startTime = 0;
    

    /// <summary>
    /// Each call adds new listeners to both buttons, so it is meant to run once per row.
    /// </summary>
    public void SetText(string loadPath, string lastSave, Action<string> setSelected, bool enableUpload) {
        mainText = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        Button uploadButton = transform.Find("UploadSave").GetComponent<Button>();
        uploadButton.onClick.AddListener(() => ShareSave());
        
        this.loadPath = loadPath;

        string fileName = Path.GetFileName(loadPath);
        mainText.text = fileName;
        transform.Find("LastSave").GetComponent<TextMeshProUGUI>().text = lastSave;
        GetComponent<Button>().onClick.AddListener(() => ClickedLoadSave(setSelected));
        Utils.AttemptEnableDisableGameObject(uploadButton.gameObject, enableUpload);
    }

    private void ShareSave() {
        string desc = "";
        string modName = "";
        if (ModManager.GetModData(this.loadPath, out ModData modData)) {
            desc = modData.description;
            modName = modData.name;
        }
        // The mod name is the upload title when mod data exists and has a non-empty name;
        // otherwise the displayed file name is used.
        ShareSavePanel.Instance.SetShareSavePanel(this.loadPath, modName.Equals("") ? mainText.text : modName, desc, ModManager.UploadSave);
    }

    private void ClickedLoadSave(Action<string> setSelected) {
        // This is the "first click"
        setSelected(loadPath);

        // The active scene's name decides which pair of panels receives the selection.
        bool isMainMenu = SceneManager.GetActiveScene().name.Equals("MainMenuWorld");
        if (isMainMenu) {
            if (DeleteGamePanel.Instance.IsDisplayed) {
                DeleteGamePanel.Instance.SetInfoPanelValues(loadPath);
            } else {
                ContinueGamePanel.Instance.SetInfoPanelValues(loadPath);
            }
        } else {
            if (GameSettingsPanelUI.Instance.isSavePanel) {
                SavePanelUI.Instance.SetInfoPanelValues(loadPath);
            } else {
                LoadPanelUI.Instance.SetInfoPanelValues(loadPath);
            }
        }
        
        // First click: record its time and wait for a possible second click.
        if (!isClicked) {
            startTime = Time.time;
            isClicked = true;
        } else {
            // Fast enough: clear the pending state first, so a third click starts a new pair, then
            // run the active panel's action.
            if (Utils.DoubleClick(startTime, Time.time)) {
                isClicked = false;
                startTime = 0;
                //This is the "second click"
                if (isMainMenu) {
                    if (DeleteGamePanel.Instance.IsDisplayed) {
                        DeleteGamePanel.Instance.DeleteGame();
                    } else {
                        ContinueGamePanel.Instance.InitiateLoadGame();
                    }
                } else {
                    if (GameSettingsPanelUI.Instance.isSavePanel) {
                        SavePanelUI.Instance.SetSave();
                    } else {
                        LoadPanelUI.Instance.LoadSelectedGame();
                    }
                }
            }
            else {
                // Too slow: clear the state and handle this click again as a new first click. The
                // recursion goes only one level deep because isClicked is false on re-entry,
                // though the selection callback and info panel run twice.
                isClicked = false;
                startTime = 0;
                ClickedLoadSave(setSelected);
            }

        }
    }
}
