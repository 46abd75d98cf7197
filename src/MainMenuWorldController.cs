/*
 * Drives the main menu scene: Start loads settings and initializes shared systems, then either
 * shows a language picker or plays the menu intro and reveals the panels. Which intro runs depends
 * on whether a marker object named IgnoreMainMenuAnimations exists when the menu loads. Launching
 * an airport fades the menu out and records the load state on a persistent object. It then queues
 * businesses, templates and mods, waits for them to load, and loads the GameWorld scene. Visual
 * transitions go through FadeComponentColor and PanelAnimationHandler animations, and an
 * airports-started counter is kept in step with the achievement manager.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Enums;

public class MainMenuWorldController : Singleton<MainMenuWorldController>, ISubjectAchievement
{
    #region Variables

    public Color backgroundOverlayColorReference;
    /// <summary>
    /// Set true once the main menu panel is shown, before the staggered icon animations;
    /// mainMenuFullyLoaded follows after all icons and the update buttons appear. QuitGame clears
    /// both flags.
    /// </summary>
    public bool mainMenuLoaded = false;
    public bool mainMenuFullyLoaded = false;

    public Transform languageSelectionPanel;
    /// <summary>
    /// Filled by VerifyLanguageSeleciton from the children of SelectionDisplay/Buttons; each
    /// button's GameObject name is used as the language file name.
    /// </summary>
    private Button[] languageButtons;

    private MainMenuUI mainMenuPanel;
    private AirportCreationMenuUI airportCreationMenuPanel;
    private UpdatePanelUI updateMenuPanel;

    private Image background;

    private PanelAnimationHandler loadingAnimation;
    private PanelAnimationHandler apoapsisStudiosLogoTransform;
    private PanelAnimationHandler airportCEOLogoTransform;
    private TextMeshProUGUI loadingDescText;
    private Slider loadingSlider;
    private Text consoleText;

    /// <summary>
    /// Holds the icon animation handlers in the order they are added in Awake.
    /// ShowHideGameMenuPanels reveals them in this order and hides them in reverse.
    /// </summary>
    private List<PanelAnimationHandler> socialButtonsAnimationHandlers;
    private Button websiteButton;
    private Button forumButton;
    private Button merchButton;
    private Button localizorButton;
    private Button discordButton;
    private Button redditButton;
    private Button twitterButton;
    private Button facebookButton;
    private Button youTubeButton;

    public Button openUnityAnalyticsButton;
    public NewPlayerSessionProfileData newPlayerSessionProfileData;
    /// <summary>
    /// Looked up by name in Awake and kept alive across scene loads in Start, so the load state set
    /// in LaunchAirportCoroutine is still there after GameWorld loads.
    /// </summary>
    private MainMenuWorldLoadHandler playerSessionProfileDataObject;

    public bool StatsRecieved { get; set; }
    /// <summary>
    /// Local copy of the AirportsStarted stat, written by GetStats through an out parameter and
    /// incremented by AddStartedAirports.
    /// </summary>
    private int airportsStarted;

    public Sprite airportCEOSupersonicDLCLogo;
    public Sprite airportCEOVintageDLCLogo;
    public Sprite airportCEOBeastsOfTheEastDLCLogo;
    public Sprite airportCEOHelicoptersDLCLogo;

    #endregion

    #region Base Methods
    private void Awake()
    {
        // Runs the base singleton setup before any child lookups.
        base.Awake();

        // Transform.Find returns null when a child name does not match, so every lookup here
        // depends on these exact hierarchy names and paths.
        mainMenuPanel = transform.Find("MainMenuPanel").GetComponent<MainMenuUI>();
        airportCreationMenuPanel = transform.Find("AirportCreationMenuPanel").GetComponent<AirportCreationMenuUI>();
        updateMenuPanel = transform.Find("UpdateMenuPanel").GetComponent<UpdatePanelUI>();

        background = transform.Find("Background").GetComponent<Image>();
        loadingAnimation = background.transform.Find("Loading").GetComponent<PanelAnimationHandler>();
        apoapsisStudiosLogoTransform = background.transform.Find("VelnotraLabsLogo").GetComponent<PanelAnimationHandler>();
        airportCEOLogoTransform = background.transform.Find("AirportCEOLogo").GetComponent<PanelAnimationHandler>();
        loadingSlider = background.transform.Find("Loading/NewLoadingSlider").GetComponent<Slider>();
        loadingDescText = background.transform.Find("Loading/NewLoadingDescText").GetComponent<TextMeshProUGUI>();
        consoleText = background.transform.Find("ConsoleText").GetComponent<Text>();

        // The console text and loading animation start hidden; they are only switched on when an
        // airport is launched.
        Utils.AttemptEnableDisableGameObject(consoleText.gameObject, false);
        Utils.AttemptEnableDisableGameObject(loadingAnimation.gameObject, false);

        socialButtonsAnimationHandlers = new List<PanelAnimationHandler>();
        Transform buttonsTransform = transform.Find("Icons");
        websiteButton = buttonsTransform.Find("WebsiteButton").GetComponent<Button>();
        socialButtonsAnimationHandlers.Add(websiteButton.GetComponent<PanelAnimationHandler>());
        forumButton = buttonsTransform.Find("ForumButton").GetComponent<Button>();
        socialButtonsAnimationHandlers.Add(forumButton.GetComponent<PanelAnimationHandler>());
        merchButton = buttonsTransform.Find("MerchButton").GetComponent<Button>();
        socialButtonsAnimationHandlers.Add(merchButton.GetComponent<PanelAnimationHandler>());
        localizorButton = buttonsTransform.Find("LocalizorButton").GetComponent<Button>();
        socialButtonsAnimationHandlers.Add(localizorButton.GetComponent<PanelAnimationHandler>());
        discordButton = buttonsTransform.Find("DiscordButton").GetComponent<Button>();
        socialButtonsAnimationHandlers.Add(discordButton.GetComponent<PanelAnimationHandler>());
        redditButton = buttonsTransform.Find("RedditButton").GetComponent<Button>();
        socialButtonsAnimationHandlers.Add(redditButton.GetComponent<PanelAnimationHandler>());
        twitterButton = buttonsTransform.Find("TwitterButton").GetComponent<Button>();
        socialButtonsAnimationHandlers.Add(twitterButton.GetComponent<PanelAnimationHandler>());
        facebookButton = buttonsTransform.Find("FacebookButton").GetComponent<Button>();
        socialButtonsAnimationHandlers.Add(facebookButton.GetComponent<PanelAnimationHandler>());
        youTubeButton = buttonsTransform.Find("YouTubeButton").GetComponent<Button>();
        socialButtonsAnimationHandlers.Add(youTubeButton.GetComponent<PanelAnimationHandler>());
        // Each listener opens a fixed external page in the system browser through
        // Application.OpenURL.
        websiteButton.onClick.AddListener(() => { Application.OpenURL("https://www.game.example"); });
        forumButton.onClick.AddListener(() => { Application.OpenURL("https://forum.game.example"); });
        merchButton.onClick.AddListener(() => { Application.OpenURL("https://shop.spreadshirt.com/example-game/"); });
        localizorButton.onClick.AddListener(() => { Application.OpenURL("https://www.localizor.com/example-game"); });
        discordButton.onClick.AddListener(() => { Application.OpenURL("https://discord.me/ExampleGame"); });
        redditButton.onClick.AddListener(() => { Application.OpenURL("https://www.reddit.com/r/examplegame"); });
        twitterButton.onClick.AddListener(() => { Application.OpenURL("https://twitter.com/ExampleGame"); });
        facebookButton.onClick.AddListener(() => { Application.OpenURL("https://www.facebook.com/examplegame"); });
        youTubeButton.onClick.AddListener(() => { Application.OpenURL("https://www.youtube.com/c/examplegame"); });
        openUnityAnalyticsButton.onClick.AddListener(OpenUnityAnalytics);

        // A fresh profile is created on every menu load; it is handed to the load handler only
        // when a new game is started.
        newPlayerSessionProfileData = new NewPlayerSessionProfileData();
        playerSessionProfileDataObject = GameObject.Find("PlayerSessionProfileDataObject").GetComponent<MainMenuWorldLoadHandler>();

        Application.targetFrameRate = 60;

        // The branches are tried in order, and each needs both ownership and a true result from
        // Utils.ChanceOccured(0.5f). A later pack's logo is considered only when every earlier
        // branch failed. If none succeeds, the logo keeps the sprite it already has.
        if (DLCManager.OwnsBeastsOfTheEastDLC == true && Utils.ChanceOccured(0.5f) == true)
        {
            airportCEOLogoTransform.GetComponentInChildren<Image>().sprite = airportCEOBeastsOfTheEastDLCLogo;
        }
        else if (DLCManager.OwnsVintageDLC == true && Utils.ChanceOccured(0.5f) == true)
        {
            airportCEOLogoTransform.GetComponentInChildren<Image>().sprite = airportCEOVintageDLCLogo;
        }
        else if (DLCManager.OwnsSupersonicDLC == true && Utils.ChanceOccured(0.5f) == true)
        {
            airportCEOLogoTransform.GetComponentInChildren<Image>().sprite = airportCEOSupersonicDLCLogo;
        }
        else if (DLCManager.OwnsHelicopterDLC == true && Utils.ChanceOccured(0.5f) == true)
        {
            airportCEOLogoTransform.GetComponentInChildren<Image>().sprite = airportCEOHelicoptersDLCLogo;
        }
    }
    private void Start()
    {
        // Settings must load first, because VerifyLanguageSeleciton reads
        // GameSettingManager.gameSettingsFailed to choose between the language picker and the
        // intro.
        GameSettingManager.LoadGameSettings(Utils.GetDefaultAirportCEODataPath());
        TravelController.InitializeTravelSystem();
        WeatherController.InitializeMainMenuWorldClimate();
        GameDataController.InitializeGameDataController();
        AirportLogoManager.InitializeAirportLogoManager();

        Utils.AttemptEnableDisableAllChildrenInTransform(transform);

        DontDestroyOnLoad(playerSessionProfileDataObject.gameObject);

        // Centres the main camera on this controller's x and y and uses the y position as the
        // orthographic size as well.
        Camera.main.transform.position = new Vector3(transform.position.x, transform.position.y);
        Camera.main.orthographicSize = transform.position.y;

        // The coroutines here wait with WaitForSeconds, which uses scaled time, so a time scale of
        // 0 would stall every intro and fade.
        Time.timeScale = 1;

        VerifyLanguageSeleciton();

        // The achievement manager is initialized before GetStats starts polling it for the
        // AirportsStarted stat.
        SingletonNonDestroy<AchievementManager>.Instance.InitializeAchievementManager();
        StartCoroutine(GetStats());
    }
    #endregion

    #region Loading Game Animation Methods

    private void InvokeMainMenuLoadingAnimations()
    {
        // The marker object is destroyed once used, so it only affects this one menu load; without
        // it the full intro plays. Audio is initialized on both paths.
        GameObject ignoreMainMenuAnimations = GameObject.Find("IgnoreMainMenuAnimations");
        if (ignoreMainMenuAnimations == null)
        {
            apoapsisStudiosLogoTransform.AttemptInvokeLoadSprites();
            StartCoroutine(LoadMainMenuFromDesktop());
        }
        else
        {
            Destroy(ignoreMainMenuAnimations);
            StartCoroutine(LoadMainMenuFromGameWorld());
        }

        Singleton<AudioController>.Instance.InitializeAudio(true);
    }

    private void OnApplicationQuit()
    {
        GridManager.Clear();
    }

    /// <summary>
    /// Plays the intro and waits for it to finish, then reveals the panels without re-darkening the
    /// background, which the intro already faded.
    /// </summary>
    private IEnumerator LoadMainMenuFromDesktop()
    {
        yield return StartCoroutine(LaunchGameStartAnimationVisuals());
        yield return StartCoroutine(ShowHideGameMenuPanels(true, true));
    }

    private IEnumerator LoadMainMenuFromGameWorld()
    {
        // Skips the intro, starts the plain aircraft simulation, shows the panels, and then makes
        // the update panel object active.
        MainMenuWorldEnvironmentController.Instance.LaunchAircraftSimulation();
        
        yield return StartCoroutine(ShowHideGameMenuPanels(true, false));
        updateMenuPanel.gameObject.SetActive(true);
    }

    public void LaunchAirport(GameLoadSetting gameLoadSetting, string path, bool isMod = false)
    {
        StartCoroutine(LaunchAirportCoroutine(gameLoadSetting, path, isMod));
    }
    /// <summary>
    /// Polls once a second while a screenshot picture is still flagged as saved. With waitCount
    /// &lt;= 10 the loop can run 11 times, about 11 seconds, and logs a warning on the 10th pass.
    /// After that the order matters: the load state is recorded, the menu fades out, and businesses
    /// and templates are pre-initialized. Mods are then initialized and the coroutine waits for
    /// ModsQueued before loading the queued objects. Only then is GameWorld loaded.
    /// </summary>
    public IEnumerator LaunchAirportCoroutine(GameLoadSetting gameLoadSetting, string path, bool isMod)
    {
        var waitCount = 0;
        while (CustomCameraScreenshot.Instance.hasSavedPicture && waitCount <= 10)
        {
            waitCount++;
            if (waitCount == 10)
            {
                Debug.Log("[LOGO PRINTING]: Long wait time, logo generation hasn't completed!");
            }
            yield return new WaitForSeconds(1);
        }

        MainMenuUI.Instance.HideAllSubPanels();
        WeatherController.FlushMainMenuWorldClimate();

        if (gameLoadSetting == GameLoadSetting.NewGame)
        {
            playerSessionProfileDataObject.SetLoadStateAsNewGame(newPlayerSessionProfileData);

            // Worked case: at 48 the counter becomes 49 and the stat is sent as 49. At 49 it
            // becomes 50, AddStartedAirports unlocks the achievement, and the stat update is
            // skipped because 50 is not below 50.
            AddStartedAirports();
            if (airportsStarted < 50)
            {
                UpdateStat("AirportsStarted", airportsStarted, false);
            }
        }
        else if (gameLoadSetting == GameLoadSetting.ContinueGame)
        {
            // Continuing a game passes the save path and mod flag instead of the new-game profile.
            playerSessionProfileDataObject.SetLoadStateAsContinuedGame(path, isMod);
        }

        yield return StartCoroutine(ShowHideGameMenuPanels(false, false));

        Utils.AttemptEnableDisableGameObject(consoleText.gameObject, true);

        loadingDescText.text = LocalizationManager.GetLocalizedValue("MainMenuWorldController.cs.key.31");
        // Cleared so SetConsoleText appends from empty; because it prefixes a newline, the first
        // message appears on the second line.
        consoleText.text = "";
        // The two private methods are passed as progress callbacks so business loading can drive
        // the slider, description and console.
        SingletonNonDestroy<BusinessController>.Instance.PreInitializeBusinesses(SetLoadingSliderValueAndText, SetConsoleText);
        Singleton<TemplateController>.Instance.PreInitializeTemplates();
        ModManager.InitializeMods();

        while (!ModManager.ModsQueued)
        {
            yield return null;
        }

        Debug.Log("Businesses queued count: " + SingletonNonDestroy<BusinessController>.Instance.QueuedBusinesses);

        yield return StartCoroutine(SingletonNonDestroy<BusinessController>.Instance.LoadQueuedObjects());
        yield return StartCoroutine(Singleton<TemplateController>.Instance.LoadQueuedObjects());

        loadingDescText.text = LocalizationManager.GetLocalizedValue("GameController.cs.key.6");
        // Reset just before the scene change so the slider reads empty while GameWorld loads.
        loadingSlider.value = 0;
        SceneManager.LoadScene("GameWorld");
    }

    /// <summary>
    /// Steps are timed with fixed waits: background on, 1.5 s, start overlay fade, 1.5 s, first
    /// logo fades in, 2.5 s, first logo fades out while the main logo animates in. The coroutine
    /// then polls IsMoving until that animation ends before checking for the update panel.
    /// </summary>
    private IEnumerator LaunchGameStartAnimationVisuals()
    {
        MainMenuWorldEnvironmentController.Instance.LaunchAircraftFormationSimulation();
        background.enabled = true;
        yield return new WaitForSeconds(1.5f);
        StartCoroutine(FadeComponentColor(background.transform, backgroundOverlayColorReference, 100));
        yield return new WaitForSeconds(1.5f);

        apoapsisStudiosLogoTransform.EnableDisableAnimation(true, 350, -1);
        StartCoroutine(FadeComponentColor(apoapsisStudiosLogoTransform.transform, Color.white, 50));
        yield return new WaitForSeconds(2.5f);
        StartCoroutine(FadeComponentColor(apoapsisStudiosLogoTransform.transform, Color.clear, 50));

        airportCEOLogoTransform.EnableDisableAnimation(true, 150, -1);
        StartCoroutine(FadeComponentColor(airportCEOLogoTransform.transform, Color.white, 50));
        while (airportCEOLogoTransform.IsMoving)
        {
            yield return null;
        }

        AttemptShowUpdatePanel();
        AttemptDisplayImportantInformationDialog();
    }

    /// <summary>
    /// status true shows the menu and status false hides it for a scene change.
    /// isLoadingFromDesktop only matters when showing, where the desktop path relies on the state
    /// the intro left behind.
    /// </summary>
    private IEnumerator ShowHideGameMenuPanels(bool status, bool isLoadingFromDesktop)
    {
        if (status == true)
        {
            if (isLoadingFromDesktop == false)
            {
                // From the game world no intro ran, so the background is set to black here so it
                // can fade to clear.
                background.color = Color.black;
                background.enabled = true;
            }

            StartCoroutine(FadeComponentColor(background.transform, Color.clear, 100));

            if (isLoadingFromDesktop == false)
            {
                // Likewise the logo is forced straight to animation state 2 and full white, since
                // the intro never placed it.
                airportCEOLogoTransform.ForceSetAnimationIndexState(2);
                airportCEOLogoTransform.GetComponent<Image>().color = Color.white;
            }
            airportCEOLogoTransform.EnableDisableAnimation(true, 50, 1);

            mainMenuPanel.ShowHidePanel(true);

            if (isLoadingFromDesktop)
            {
                yield return new WaitForSeconds(1);
            }

            mainMenuLoaded = true;

            // Each icon starts 0.25 s after the previous one; with the nine icons added in Awake,
            // that is 2.25 s before mainMenuFullyLoaded is set.
            for (int i = 0; i < socialButtonsAnimationHandlers.Count; i++)
            {
                socialButtonsAnimationHandlers[i].EnableDisableAnimation(true, 25);
                yield return new WaitForSeconds(0.25f);
            }

            updateMenuPanel.DisplayOnlyUpdateButtons(true);

            mainMenuFullyLoaded = true;

        }
        else if (status == false)
        {
            StartCoroutine(MainMenuUI.Instance.SetSceneChangeButtonTexts());

            Singleton<AudioController>.Instance.FadeOutAllMainMenuAudioSources();

            airportCreationMenuPanel.ShowHidePanel(false);
            mainMenuPanel.ShowHidePanel(false, 50);
            // The update panel is hidden with both values of its last flag.
            updateMenuPanel.ShowHidePanel(false, false, false);
            updateMenuPanel.ShowHidePanel(false, false, true);
            // Icons are hidden in reverse order, 0.1 s apart, before the background fade to black,
            // which is awaited. The coroutine then waits for the loading animation to stop moving.
            for (int i = socialButtonsAnimationHandlers.Count - 1; i >= 0; i--)
            {
                socialButtonsAnimationHandlers[i].EnableDisableAnimation(false, 10);
                yield return new WaitForSeconds(0.1f);
            }

            background.enabled = true;
            loadingAnimation.EnableDisableAnimation(true, 25);
            airportCEOLogoTransform.EnableDisableAnimation(true, 25, 2);
            yield return StartCoroutine(FadeComponentColor(background.transform, Color.black, 50));

            while (loadingAnimation.IsMoving)
            {
                yield return null;
            }
        }
    }
    #endregion

    #region Language Selection
    /// <summary>
    /// Called from Start on each load of this scene.
    /// </summary>
    public void VerifyLanguageSeleciton()
    {
        languageButtons = languageSelectionPanel.Find("SelectionDisplay/Buttons").GetComponentsInChildren<Button>();

        for (int i = 0; i < languageButtons.Length; i++)
        {
            // Copies the index into a fresh local so each listener keeps its own button rather
            // than the loop variable's final value.
            var j = i;
            languageButtons[j].onClick.AddListener(() =>
            {
                // A chosen language clears the failed-settings flag, so the saved settings make
                // the reloaded menu skip the picker.
                GameSettingManager.gameSettingsFailed = false;
                SetGameLanguageAndRestart(languageButtons[j].name);
            });
        }

        if (GameSettingManager.gameSettingsFailed == false)
        {
            languageSelectionPanel.gameObject.SetActive(false);
            InvokeMainMenuLoadingAnimations();
        }
        else
        {
            languageSelectionPanel.gameObject.SetActive(true);
        }
    }

    public void SetGameLanguageAndRestart(string fileName)
    {
        void RestartAction()
        {
            GameSettingManager.GameLanguage = fileName;
            GameSettingManager.SaveGameSettings();
            // The panel stays active while its SelectionDisplay child is hidden, and then the menu
            // scene reloads to apply the new language.
            languageSelectionPanel.gameObject.SetActive(true);
            languageSelectionPanel.Find("SelectionDisplay").gameObject.SetActive(false);
            SceneManager.LoadScene("MainMenuWorld");
        }

        RestartAction();
    }
    #endregion
    public void RestartGame()
    {
        GameSettingManager.SaveGameSettings();
        SceneManager.LoadScene("MainMenuWorld");
    }

    public void AttemptDisplayImportantInformationDialog()
    {

    }

    public void AttemptShowUpdatePanel()
    {
        updateMenuPanel.gameObject.SetActive(true);

        // Three cases: a launch after a version change shows the update panel; the first launch
        // only sets HasLaunchedApplication; a repeat launch of the same version does neither. The
        // current version is always stored and settings saved, so the panel appears once per new
        // version.
        if (GameSettingManager.HasLaunchedApplication && Singleton<ApplicationVersionHandler>.Instance.GetApplicationVersionString().Equals(GameSettingManager.MostRecentLaunchedVersionString) == false)
        {
            updateMenuPanel.ShowHidePanel(true, true, false);
        }
        else if (GameSettingManager.HasLaunchedApplication == false)
        {
            GameSettingManager.HasLaunchedApplication = true;
        }

        GameSettingManager.MostRecentLaunchedVersionString = Singleton<ApplicationVersionHandler>.Instance.GetApplicationVersionString();

        GameSettingManager.SaveGameSettings();
    }

    public void QuitGame()
    {
        mainMenuLoaded = false;
        mainMenuFullyLoaded = false;

        // The flags are cleared and the Steam manager destroyed before the exit animation starts.
        Singleton<DontDestroyOnSceneChange>.Instance.DestroySteamManager();
        StartCoroutine(LaunchQuitGame());
    }
    private IEnumerator LaunchQuitGame()
    {
        // Unlike the scene-change path, the icons here are hidden all at once with no delay. Exit
        // waits only for the main logo animation to stop, not for the background fade, which runs
        // in parallel.
        Utils.AttemptEnableDisableGameObject(loadingAnimation.gameObject, false);
        Singleton<AudioController>.Instance.FadeOutAllMainMenuAudioSources();
        airportCreationMenuPanel.ShowHidePanel(false);
        mainMenuPanel.ShowHidePanel(false, 25);
        updateMenuPanel.ShowHidePanel(false, false, true);
        for (int i = socialButtonsAnimationHandlers.Count - 1; i >= 0; i--)
        {
            socialButtonsAnimationHandlers[i].EnableDisableAnimation(false, 25);
        }

        background.enabled = true;

        StartCoroutine(FadeComponentColor(background.transform, Color.black, 25));
        airportCEOLogoTransform.EnableDisableAnimation(true, 25);

        while (airportCEOLogoTransform.IsMoving)
        {
            yield return null;
        }

        Utils.QuitGame();
    }

    public void OpenUnityAnalytics()
    {
        // The fetch is asynchronous; one of the two callbacks below runs when it completes.
        DataPrivacy.FetchPrivacyUrl(OnPrivacyURLReceived, OnPrivacyURLFetchFailure);
    }

    private void OnPrivacyURLReceived(string url)
    {
        Application.OpenURL(url);
    }

    private static void OnPrivacyURLFetchFailure(string errorStack)
    {
        // Inserts the error text into a localized message shown in a centred dialog.
        DialogPanel.Instance.ShowMessagePanel( LocalizationManager.GetLocalizedValueVariables("MainMenuWorldController.cs.key.0", errorStack), false, TextAlignmentOptions.Center );
    }

    /// <summary>
    /// Fades the first of Text, Image or SpriteRenderer found on the transform, checked in that
    /// order; if none is present it ends at once. Each fixed update adds one step, and t = step /
    /// transitionTime, which Color.Lerp clamps to 1. For example, with 50 the colour reaches
    /// endColor on step 50. The loop ends when the interpolated colour equals endColor, or after
    /// step 401 as a hard cap. A start colour already equal to endColor runs no steps.
    /// </summary>
    public IEnumerator FadeComponentColor(Transform componentToFade, Color endColor, int transitionTime)
    {
        Text textComponent = null;
        Image imageComponent = null;
        SpriteRenderer spriteRendererComponent = null;

        Color startColor;

        if (componentToFade.GetComponent<Text>() != null)
        {
            textComponent = componentToFade.GetComponent<Text>();
            startColor = textComponent.color;
        }
        else if (componentToFade.GetComponent<Image>() != null)
        {
            imageComponent = componentToFade.GetComponent<Image>();
            startColor = imageComponent.color;
        }
        else if (componentToFade.GetComponent<SpriteRenderer>() != null)
        {
            spriteRendererComponent = componentToFade.GetComponent<SpriteRenderer>();
            startColor = spriteRendererComponent.color;
        }
        else
        {
            yield break;
        }

        Color compareColor = startColor;
        float counter = 0;
        float lerpTime = 0;

        // One WaitForFixedUpdate instance is reused for every step.
        var waitForFixedUpdate = new WaitForFixedUpdate();

        while (compareColor.Equals(endColor) == false)
        {
            counter++;
            lerpTime = counter / transitionTime;

            if (textComponent != null)
            {
                textComponent.color = Color.Lerp(startColor, endColor, lerpTime);
            }
            else if (imageComponent != null)
            {
                imageComponent.color = Color.Lerp(startColor, endColor, lerpTime);
            }
            else if (spriteRendererComponent != null)
            {
                spriteRendererComponent.color = Color.Lerp(startColor, endColor, lerpTime);
            }

            compareColor = Color.Lerp(startColor, endColor, lerpTime);

            if (counter > 400)
            {
                yield break;
            }

            yield return waitForFixedUpdate;
        }
    }

    /// <summary>
    /// Appends each message on a new line; the null check lets late callbacks do nothing once the
    /// text object is gone.
    /// </summary>
    private void SetConsoleText(string text)
    {
        if (consoleText != null)
        {
            consoleText.text += "\n" + text;
        }
    }

    /// <summary>
    /// Progress callback from business loading; the value is assigned directly to the slider.
    /// </summary>
    private void SetLoadingSliderValueAndText(string text, int value)
    {
        if (loadingDescText != null)
        {
            loadingDescText.text = text;
        }

        if (loadingSlider != null)
        {
            loadingSlider.value = value;
        }
    }

    /// <summary>
    /// Polls the achievement manager once a second until GetStat succeeds, then stops; GetStat
    /// writes airportsStarted through its out parameter.
    /// </summary>
    public IEnumerator GetStats()
    {
        while (StatsRecieved == false)
        {
            if (SingletonNonDestroy<AchievementManager>.Instance.GetStat("AirportsStarted", out airportsStarted, false))
            {
                StatsRecieved = true;
            }
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Forwards the value to the achievement manager; the verified argument is not passed on, and
    /// fixed false values are sent instead.
    /// </summary>
    public void UpdateStat(string id, int value, bool verified)
    {
        SingletonNonDestroy<AchievementManager>.Instance.UpdateStat(id, value, false, false);
    }

    /// <summary>
    /// Unlocks the SerialEnterpreneur achievement once the counter reaches 50 or more, and again on
    /// each later call.
    /// </summary>
    public void AddStartedAirports(int amount = 1)
    {
        airportsStarted += amount;
        if (airportsStarted >= 50)
        {
            SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(AchievementType.SerialEnterpreneur);
        }
    }
}
