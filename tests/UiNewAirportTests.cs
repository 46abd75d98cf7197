/*
 * Drives the main menu's new-airport panel the way a player fills it in, over a menu scene built
 * from code. The constructor links the shipped data into a fresh data folder and hooks scene
 * loading, so that loading "MainMenuWorld" builds the menu and every load is recorded.
 * MainMenuScene builds the holder objects and the menu tree while they are inactive, then
 * activates them so their Awake sees everything in place; AirportCreationPanel adds the panel's
 * fields, texts, avatar parts, map and buttons. The test goes through the CEO step, a map click, a
 * rejected code-only step and the named launch, then reads the new-game profile. Dispose puts back
 * the static state it touched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The main menu's new-airport panel as the player fills it in: the CEO's name, a site clicked on the
// map, the airport's name and code; the launch loads the game world with the new-game profile.
public class UiNewAirportTests : IDisposable
{
    /// <summary>
    /// This data folder belongs to this test class and is removed in Dispose.
    /// </summary>
    private readonly DataRoot data = new DataRoot("new-airport");
    /// <summary>
    /// Scene names are kept in the order the loader receives them, so the test can show that no
    /// game scene loaded before the airport had a name.
    /// </summary>
    private readonly List<string> loadedScenes = new List<string>();

    public UiNewAirportTests()
    {
        // The shipped data beside the game, and no settings yet: a first start (the menu waits on the language picker).
        Directory.CreateDirectory(data.Root);
        // The shipped Data folder is linked in rather than copied, so the game reads its real data
        // under the test's root.
        Directory.CreateSymbolicLink(Path.Combine(data.Root, "Data"), Path.Combine(AppContext.BaseDirectory, "Data"));
        // Every scene load passes through this hook. Only the main menu scene builds objects; any
        // other scene, such as the game world, is only recorded.
        EngineLoop.SceneLoader = scene =>
        {
            loadedScenes.Add(scene);
            if (scene == "MainMenuWorld")
                MainMenuScene();
        };
    }

    public void Dispose()
    {
        // These statics outlive the test, so each is reset: the scene hook, the settings, the
        // settings-failure flag and the mod queue.
        EngineLoop.SceneLoader = null;
        GameSettingManager.GameSettings = null;
        GameSettingManager.gameSettingsFailed = false;
        ModManager.ModsQueued = false;
        data.Dispose();
    }

    /// <summary>A panel that the scene animates: its handler has no movement or fade targets.</summary>
    private static T Animated<T>(Transform parent, string path) where T : Component
    {
        // The handler is added before T on the same object, and its empty movement and fade lists
        // give it nothing to animate.
        PanelAnimationHandler handler = UiWorld.Child<PanelAnimationHandler>(parent, path);
        handler.animationMovementDataPoints = new List<PanelMovementData>();
        handler.animationFadeDataPoints = new List<PanelFadingData>();
        return UiWorld.Child<T>(parent, path);
    }

    // What the main menu's scripts look up (scene-mainmenu.md), built inactive and then woken as the scene loads.
    private static void MainMenuScene()
    {
        // The holders stay inactive until every array and field is set, so the components added
        // here wake only when the object is activated, with their data in place.
        GameObject holders = new GameObject("Holders");
        holders.SetActive(false);
        DataPlaceholder art = holders.AddComponent<DataPlaceholder>();
        // The arrays are sized but their entries are left null.
        art.normalCursors = new Texture2D[4];
        art.weatherIconSprites = new Sprite[24];
        PeopleWorld.FillArrays(holders.AddComponent<DataPlaceholderPerson>());
        foreach (Type type in new[] { typeof(DataPlaceholderColors), typeof(AudioController), typeof(BusinessController), typeof(TemplateController),
            typeof(ApplicationVersionHandler), typeof(DataPlaceholderUI).Assembly.GetType("AchievementManager") })
            holders.AddComponent(type);
        CustomCameraScreenshot screenshot = holders.AddComponent<CustomCameraScreenshot>();
        (screenshot.logo, screenshot.canvas, screenshot.cam) = (new GameObject("Logo"), holders.transform, holders.AddComponent<Camera>());
        holders.SetActive(true);
        // The load handler gets its own object; after the launch the test reads it back through
        // MainMenuWorldLoadHandler.Instance.
        new GameObject("PlayerSessionProfileDataObject").AddComponent<MainMenuWorldLoadHandler>();

        GameObject root = new GameObject("MainMenuWorldController");
        // The menu root stays inactive until everything beneath it and the controller's fields are
        // set, so the controller and panels wake over a finished tree.
        root.SetActive(false);
        root.AddComponent<RectTransform>();
        root.AddComponent<CanvasScaler>();
        Transform menu = root.transform;
        Animated<MainMenuUI>(menu, "MainMenuPanel");
        UpdatePanelUI updates = Animated<UpdatePanelUI>(menu, "UpdateMenuPanel");
        (updates.updateTexts, updates.updateBanners) = (new string[13], new Sprite[13]);
        foreach (string button in new[] { "UpdateButtonA", "UpdateButtonB", "UpdateButtonC", "UpdateButtonD", "CloseButton" })
            UiWorld.Button(menu, "UpdateMenuPanel/Display/DisplayGraphics/" + button);
        UiWorld.Child<Image>(menu, "UpdateMenuPanel/Display/DisplayGraphics/UpdateImage/UpdateTextOverlayImage");
        UiWorld.Child<TextMeshProUGUI>(menu, "UpdateMenuPanel/Display/DisplayGraphics/UpdateImage/UpdateText");
        UiWorld.Child<Image>(menu, "UpdateMenuPanel/Display/DisplayGraphics/UpdateImage");
        UiWorld.Child<Image>(menu, "Background");
        foreach (string animated in new[] { "Loading", "VelnotraLabsLogo", "AirportCEOLogo" })
            Animated<Image>(menu, "Background/" + animated);
        UiWorld.Child<Slider>(menu, "Background/Loading/NewLoadingSlider");
        UiWorld.Child<TextMeshProUGUI>(menu, "Background/Loading/NewLoadingDescText");
        UiWorld.Child<Text>(menu, "Background/ConsoleText");
        foreach (string icon in new[] { "Website", "Forum", "Merch", "Localizor", "Discord", "Reddit", "Twitter", "Facebook", "YouTube" })
            Animated<Button>(menu, "Icons/" + icon + "Button");
        AirportCreationPanel(Animated<AirportCreationMenuUI>(menu, "AirportCreationMenuPanel").transform);
        // The controller is added only after its children exist, and its two fields are filled
        // while the root is still inactive.
        MainMenuWorldController controller = root.AddComponent<MainMenuWorldController>();
        controller.openUnityAnalyticsButton = UiWorld.Button(menu, "AnalyticsButton");
        controller.languageSelectionPanel = UiWorld.Child<RectTransform>(menu, "LanguageSelectionPanel");
        UiWorld.Child<RectTransform>(menu, "LanguageSelectionPanel/SelectionDisplay/Buttons");
        root.SetActive(true);
    }

    private static void AirportCreationPanel(Transform panel)
    {
        // The creation panel starts hidden; the test opens it with ShowHidePanel.
        panel.gameObject.SetActive(false);
        foreach (string field in new[] { "CreateCEOPanel/CEOFirstName", "CreateCEOPanel/CEOLastName", "CreateAirportPanel/AirportName", "CreateAirportPanel/AirportIATA" })
            UiWorld.Control<TMP_InputField>(panel, field + "/InputField");
        foreach (string text in new[] { "CreateCEOPanel/ErrorMsgFirstName", "CreateCEOPanel/ErrorMsgLastName", "CreateAirportPanel/AirportName/ErrorMsgAirportName",
            "CreateAirportPanel/AirportIATA/ErrorMsgIATA", "CreateAirportPanel/DifficultySetting/DifficultySettingText",
            "CreateAirportPanel/DifficultySetting/DifficultyDescriptionText", "ContinueButton/Text" })
            UiWorld.Child<TextMeshProUGUI>(panel, text);
        foreach (string part in new[] { "Hair", "Face", "RightEye", "LeftEye", "Nose", "Mouth", "Clothes", "Neck" })
            UiWorld.Child<Image>(panel, "CreateCEOPanel/CEOAvatarBuilder/AvatarPhoto/" + part);
        UiWorld.Child<CEOAvatarBuilderUI>(panel, "CreateCEOPanel/CEOAvatarBuilder");

        Transform map = UiWorld.Child<RectTransform>(panel, "SetAirportLocationPanel/Map");
        map.gameObject.AddComponent<OnlineMaps>();
        map.gameObject.AddComponent<OnlineMapsControlBase>();
        UiWorld.Child<TextMeshProUGUI>(map, "LoadingText");
        MapController mapController = map.gameObject.AddComponent<MapController>();
        // Each public MapController field typed TextMeshProUGUI or Image gets a child of the map
        // named after the field, carrying that field's component, and the field is pointed at it.
        foreach (System.Reflection.FieldInfo info in typeof(MapController).GetFields())
            if (info.FieldType == typeof(TextMeshProUGUI) || info.FieldType == typeof(Image))
                info.SetValue(mapController, UiWorld.Child<RectTransform>(map, info.Name).gameObject.AddComponent(info.FieldType));

        foreach (string button in new[] { "ContinueButton", "BackButton", "CreateAirportPanel/AirportLogo/CycleAirportLogoRightButton",
            "CreateAirportPanel/AirportLogo/CycleAirportLogoLeftButton", "CreateAirportPanel/DifficultySetting/SandboxButton" })
            UiWorld.Button(panel, button);
        UiWorld.Child<Image>(panel, "CreateAirportPanel/AirportLogo/LogoImage");
        // The logo's code text carries a LetterSpacing component next to it.
        UiWorld.Child<Text>(panel, "CreateAirportPanel/AirportLogo/LogoImage/LogoIATACode").gameObject.AddComponent<LetterSpacing>();
        UiWorld.Child<Slider>(panel, "CreateAirportPanel/DifficultySetting/Slider");
        UiWorld.Control<Toggle>(panel, "CreateAirportPanel/DifficultySetting/MapSizeToggle");
        foreach (string option in new[] { "UnlimitedFunds", "SimulateEconomy", "SimulateConstruction", "ProjectsUnlocked", "AllAreasUnlocked",
            "UnlimitedFlights", "EmergenciesDisabled", "AnimalsDisabled" })
            UiWorld.Child<SwitchManager>(panel, "SandboxSettingsPanel/" + option + "/Switch");
    }

    /// <summary>
    /// This sets the text directly, without the focus and leave steps that UiWorld.Type performs on
    /// a legacy input field.
    /// </summary>
    private static void Type(Transform panel, string field, string text)
    {
        panel.Find(field + "/InputField").GetComponent<TMP_InputField>().text = text;
    }

    [Fact]
    public void ANewAirportIsNamedPlacedOnTheMapAndLaunchedWithItsProfile()
    {
        // Loading the scene calls the hook, which builds the menu; two frames let it start up.
        SceneManager.LoadScene("MainMenuWorld");
        EngineLoop.RunFrames(2);
        AirportCreationMenuUI creation = AirportCreationMenuUI.Instance;
        Transform panel = creation.transform;
        Button next = panel.Find("ContinueButton").GetComponent<Button>();

        // The main menu's new-game row opens the panel on the CEO step.
        creation.ShowHidePanel(true);
        EngineLoop.RunFrame();
        Type(panel, "CreateCEOPanel/CEOFirstName", "Ada");
        Type(panel, "CreateCEOPanel/CEOLastName", "Lind");
        UiWorld.Click(next);

        // A click on land (the screen shows land under the cursor) 64 pixels right of and above the map's centre.
        EngineLoop.ScreenColor = Color.green;
        EngineLoop.SetMousePosition(new Vector3(Screen.width / 2 + 64, Screen.height / 2 + 64, 0));
        // The click handler is called directly and reads the mouse position set just before.
        OnlineMapsControlBase.instance.OnMapClick();
        EngineLoop.RunFrame();
        UiWorld.Click(next);

        // Only the code is typed and the airport name is left empty, so continuing must show the
        // name error and load nothing beyond the main menu.
        Type(panel, "CreateAirportPanel/AirportIATA", "nfd");
        UiWorld.Click(next);
        EngineLoop.RunFrames(60);
        // The name error must show the panel's text key 62.
        Assert.Equal("AirportCreationMenuUI.cs.key.62", panel.Find("CreateAirportPanel/AirportName/ErrorMsgAirportName").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(new[] { "MainMenuWorld" }, loadedScenes);

        Type(panel, "CreateAirportPanel/AirportName", "Northfield");
        UiWorld.Click(next);
        // The engine is run for up to 3000 frames, and the test fails if "GameWorld" is never
        // loaded in that time.
        Assert.True(EngineLoop.RunUntil(() => loadedScenes.Contains("GameWorld"), 3000));

        MainMenuWorldLoadHandler handler = MainMenuWorldLoadHandler.Instance;
        // The handler keeps the profile built from the panel's fields; its load setting must mark
        // a new game.
        NewPlayerSessionProfileData profile = handler.GetNewGamePlayerProfileData();
        Assert.True(handler != null && handler.gameLoadSetting == Enums.GameLoadSetting.NewGame);
        Assert.Equal(("Ada", "Lind", "Northfield", "nfd"), (profile.playerFirstName, profile.playerLastName, profile.playerAirportName, profile.playerAirportIATACode));
        // Stored as latitude, longitude: 64 pixels of the 512-pixel world at zoom 1 are 45 degrees of longitude.
        Assert.Equal((41.0, 45.0), (Math.Round(profile.playerAirportLocation.x), Math.Round(profile.playerAirportLocation.y)));
    }
}
