/*
 * Drives the load-game menu: it builds a list of save entries under a scroll view, remembers which
 * save folder the player picked, and loads that folder when the load button is clicked. Awake
 * resolves child objects by fixed hierarchy paths and wires the button. ShowHidePanel rebuilds the
 * list when the panel goes from hidden to shown, and LoadSelectedGame hands selectedSaveFolder to
 * SaveLoadGameDataController. While IsDisplayed is true, Update switches player keyboard input off
 * every frame; in this class only HidePanel turns it back on.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class LoadPanelUI : Singleton<LoadPanelUI>, IPanel
{
    private Button loadButton;

    private Transform loadPanelContent;

    private Transform loadTransform;

    private Transform infoPanel;

    private TextMeshProUGUI loadedSaveText;

    /// <summary>
    /// Folder of the save the player picked from the list; the empty string means nothing is
    /// picked, and it is cleared each time the list is rebuilt or the panel is hidden.
    /// </summary>
    private string selectedSaveFolder = "";

    public GameObject loadContainer;

    public bool IsDisplayed { get; set; }

    private void Awake()
    {
        // be sure to register this singleton instance..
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

    Transform IPanel.transform
    {
        get
        {
            return base.transform;
        }
    }

    /// <summary>
    /// Every lookup assumes the exact child names under LoadGamePanel; a missing child leaves a
    /// null that throws on the next call made on it.
    /// </summary>
    public void InitializePanel()
    {
        // Setup references
        loadTransform = transform.Find("LoadGamePanel");

        // Load Panel
        loadPanelContent = loadTransform.Find("Scroll View/Viewport/Content");
        loadedSaveText = loadTransform.Find("LoadedSaveName").GetComponent<TextMeshProUGUI>();
        infoPanel = loadTransform.Find("InfoPanel");
        loadButton = loadTransform.Find("LoadButton").GetComponent<Button>();
        // The listener is added on each call, so running this method more than once would make one
        // click load twice.
        loadButton.onClick.AddListener(delegate { LoadSelectedGame(); });
    }

    public void ShowHidePanel(bool value)
    {
        // LoadLoadPanel runs only on the hidden-to-shown transition, so repeated show calls do not
        // rebuild the list; a hide only flips the flag and does not restore keyboard input.
        if (value == true && IsDisplayed == false)
        {
            IsDisplayed = true;
            LoadLoadPanel();
        }
        else if (value == false && IsDisplayed == true)
        {
            IsDisplayed = false;
        }
        // When the parent carries a PanelAnimationHandler the active state is not changed here;
        // otherwise the object is switched to match IsDisplayed. The panel must have a parent, or
        // reading transform.parent throws.
        PanelAnimationHandler panelAnimationHandler = transform.parent.GetComponent<PanelAnimationHandler>();
        if (panelAnimationHandler == null)
        {
            Utils.AttemptEnableDisableGameObject(base.gameObject, IsDisplayed);
        }
    }

    public void LoadLoadPanel()
    {
        // Always Reset the last session selected save folder.
        SetSelectedSavePath("");

        SetCurrentSaveText();
        Utils.AttemptEnableDisableGameObject(loadTransform.gameObject, true);
        ResetContainers();

        // SetSelectedSavePath goes in as a delegate, so whatever string GenerateLoads passes to it
        // becomes selectedSaveFolder, the value LoadSelectedGame later reads.
        LoadHandler.GenerateLoads(
            loadPanelContent,
            loadContainer,
            SaveLoadGameDataController.Instance.GetUserSavedDataSearchPath(),
            SetSelectedSavePath,
            false
            );
    }

    public void HidePanel()
    {
        // Always Reset the last session selected save folder.
        SetSelectedSavePath("");

        // Adding player input back
        PlayerInputController.allowPlayerKeyboardInput = true;

        Utils.AttemptEnableDisableGameObject(loadTransform.gameObject, false);
    }

    private void SetSelectedSavePath(string selectedSave)
    {
        selectedSaveFolder = selectedSave;
    }

    private void SetCurrentSaveText()
    {
        string currentSaveName = SaveLoadGameDataController.Instance.saveName;

        // Null and empty save names both fall back to a localized placeholder wrapped in square
        // brackets.
        if (string.IsNullOrEmpty(currentSaveName))
        {
            loadedSaveText.text = "[" + LocalizationManager.GetLocalizedValue("LoadPanelUI.cs.key.0") + "]";
        }
        else
        {
            loadedSaveText.text = currentSaveName;
        }
    }

    public void SetInfoPanelValues(string loadPath)
    {
        string fileThumbnail = Path.Combine(loadPath, "thumbnail.png");
        string fileLogo = Path.Combine(loadPath, "rendered_logo.png");

        bool hasThumbnail = File.Exists(fileThumbnail);

        // The info panel is shown only when thumbnail.png exists in the folder, and the logo is
        // looked up only in that case.
        if (hasThumbnail)
        {
            Image thumbnail = infoPanel.Find("SaveImage").GetComponent<Image>();
            thumbnail.sprite = Utils.LoadImage(fileThumbnail, 100);
            thumbnail.preserveAspect = true;

            if (File.Exists(fileLogo))
            {
                Image logo = infoPanel.Find("SaveImage/Logo").GetComponent<Image>();

                logo.sprite = Utils.LoadImage(fileLogo, 100);
            }
        }

        Utils.AttemptEnableDisableGameObject(infoPanel.gameObject, hasThumbnail);
    }

    public void LoadSelectedGame()
    {
        // The panel is hidden before the check, so an empty selection still closes it and then
        // shows a localized message instead of loading.
        ShowHidePanel(false);

        // Load data from existent game if it pressed the load button on the ui and if the is a valid selected game.
        if (!selectedSaveFolder.Equals(""))
        {
            SaveLoadGameDataController.Instance.LoadGameData(selectedSaveFolder);

            UIController.Instance.HideAllPanels();
        }
        else
        {
            DialogPanel.Instance.ShowMessagePanel(
                LocalizationManager.GetLocalizedValue("LoadPanelUI.cs.key.9"),
                false,
                TextAlignmentOptions.Center);
        }
    }

    public void UpdatePanel()
    {

    }

    private void ResetContainers()
    {
        for (int i = 0, l = loadPanelContent.childCount; i < l; i++)
        {
            // Destroy takes effect at the end of the frame, so the child count taken before the
            // loop stays valid and every old entry is removed.
            Destroy(loadPanelContent.GetChild(i).gameObject);
        }
    }
}
