/*
 * Lists saved games, keeps the one the player picks, and deletes it after a yes from a
 * confirmation dialog. Opening rebuilds the rows and clears the selection. After a deletion the
 * panel reopens itself so the removed save drops out of the list.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class DeleteGamePanel : MonoBehaviour, IPanel {
    /// <summary>
    /// Set to the latest panel that ran InitializePanel.
    /// </summary>
    public static DeleteGamePanel Instance = null;
    
    Transform IPanel.transform { get { return base.transform; } }
    public bool IsDisplayed { get; set; }

    private Transform content;
    private Transform infoPanel;
    public GameObject loadContainer;
    [HideInInspector] public string selectedSave = "";

    void Awake() {
        this.InitializePanel();
    }

    public void InitializePanel() {
        Instance = this;

        this.content = this.transform.Find("Scroll View/Viewport/Content");

        this.transform.Find("DeleteButton").GetComponent<Button>().onClick.AddListener(() => DeleteGame());

        this.infoPanel = this.transform.Find("InfoPanel");

        ShowHidePanel(false);
    }

    public void ShowHidePanel(bool status) {
        if(status){
            this.selectedSave = "";
            ResetContainers();
            // Rows report picks through SetSelected. Unlike the continue panel, the last argument
            // here is always false.
            LoadHandler.GenerateLoads(this.content, this.loadContainer, MainMenuWorldLoadHandler.Instance.userSavedDataSearchPath, SetSelected, false);
        }
        
        Utils.AttemptEnableDisableGameObject(base.gameObject, status);
        // IsDisplayed mirrors the status passed in, whether showing or hiding.
        this.IsDisplayed = status;
    }

    public void UpdatePanel() {}

    private void SetSelected(string selectedSave){
        this.selectedSave = selectedSave;
    }

    /// <summary>
    /// Initiate the deletion of the selected game.
    /// </summary>
    public void DeleteGame(){
        // With nothing picked, a message is shown and no dialog opens.
        if (!this.selectedSave.Equals("")){
            // The dialog calls Delete with the player's answer.
            DialogPanel.Instance.ShowQuestionPanel(new Action<bool>(this.Delete), LocalizationManager.GetLocalizedValue("DeleteGamePanel.cs.key.7"), true, false, false);
        }else {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("DeleteGamePanel.cs.key.8"), false, TMPro.TextAlignmentOptions.Center);
        }
    }

    /// <summary>
    /// Method called by the question panel after the player has decided on wether or not deleting the selected save.
    /// </summary>
    private void Delete(bool value){
        // A false answer leaves the save untouched.
        if(value){
            // Deletes the files directly inside the save folder first, then the folder itself
            // through Utils.TryDeleteDirectory.
            String[] filePaths = Directory.GetFiles(Path.Combine(MainMenuWorldLoadHandler.Instance.userSavedDataSearchPath, this.selectedSave));
            foreach(var saveFilePath in filePaths){
                File.Delete(saveFilePath);
            }
            Utils.TryDeleteDirectory(Path.Combine(MainMenuWorldLoadHandler.Instance.userSavedDataSearchPath, this.selectedSave), "", true);
            // Reopening clears selectedSave and regenerates the rows, so the deleted save is
            // neither listed nor still selected.
            ShowHidePanel(true);
        }
    }

    public void SetInfoPanelValues(string loadPath){
        String screenshotPath = Path.Combine(loadPath, "thumbnail.png");
        String logoPath = Path.Combine(loadPath, "rendered_logo.png");

        // Shown only when a thumbnail exists. The logo is loaded only alongside it.
        bool active = File.Exists(screenshotPath);
        if(active){
            Image screenshotImage = this.infoPanel.Find("SaveImage").GetComponent<Image>();

            screenshotImage.sprite = Utils.LoadImage(screenshotPath, 100, false, false, false);
            screenshotImage.preserveAspect = true; 
            
            if (File.Exists(logoPath)){
                this.infoPanel.Find("SaveImage/Logo").GetComponent<Image>().sprite = Utils.LoadImage(logoPath, 100, false, false, false);
            }
        }
        Utils.AttemptEnableDisableGameObject(this.infoPanel.gameObject, active);
    }
    
    private void ResetContainers() {
        // Removes the old rows before GenerateLoads adds new ones.
        foreach (Transform child in this.content) {
            Destroy(child.gameObject);
        }
    }
}
