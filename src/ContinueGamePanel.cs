/*
 * Lists saved games as rows, keeps the save the player picks, and starts the airport with it as a
 * continued game. Opening the panel clears the selection and rebuilds the rows, which report picks
 * back through SetSelected. Loading without a pick shows a localized message instead.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ContinueGamePanel : MonoBehaviour, IPanel {
    /// <summary>
    /// Set to the latest panel that ran InitializePanel.
    /// </summary>
    public static ContinueGamePanel Instance = null;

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

        Button LoadButton = this.transform.Find("LoadButton").GetComponent<Button>();
        // Clearing first keeps a repeated InitializePanel from attaching a second load handler.
        LoadButton.onClick.RemoveAllListeners();
        LoadButton.onClick.AddListener(() => InitiateLoadGame(false));

        this.infoPanel = this.transform.Find("InfoPanel");

        ShowHidePanel(false);
    }

    public void ShowHidePanel(bool status) {
        if (status) {
            this.selectedSave = "";
            base.gameObject.SetActive(true);

            ResetContainers();
            // Each generated row calls SetSelected with its save when picked. The last argument is
            // true unless this is the non-Steam version.
            LoadHandler.GenerateLoads(this.content, this.loadContainer, MainMenuWorldLoadHandler.Instance.userSavedDataSearchPath, SetSelected, !SteamManager.Instance.isNonSteamVersion);
        }else {
            base.gameObject.SetActive(false);
        }
    }

    public void UpdatePanel() {}

    public void SetSelected(string selectedSave){
        this.selectedSave = selectedSave;
    }

    /// <summary>
    /// Initiate the load of the selected game.
    /// </summary>
    public void InitiateLoadGame(bool isMod = false){
        // An empty selection, which every opening of the panel starts with, shows the message
        // instead of loading.
        if (!String.IsNullOrEmpty(this.selectedSave)){
            Singleton<MainMenuWorldController>.Instance.LaunchAirport(Enums.GameLoadSetting.ContinueGame, this.selectedSave, isMod);
            ShowHidePanel(false);
        }else {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("ContinueGamePanel.cs.key.7"), false, TMPro.TextAlignmentOptions.Center);
        }
    }

    /// <summary>
    /// The info panel is shown only when loadPath holds a thumbnail. The logo is loaded only when a
    /// thumbnail is present too.
    /// </summary>
    public void SetInfoPanelValues(string loadPath){
        String screenshotPath = Path.Combine(loadPath, "thumbnail.png");
        String logoPath = Path.Combine(loadPath, "rendered_logo.png");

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
        // Destroys every existing row so the list is rebuilt from disk on each opening.
        foreach (Transform child in this.content) {
            Destroy(child.gameObject);
        }
    }

}
