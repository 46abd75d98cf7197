/*
 * Checks that the local mods folder feeds the game's data loads, and that only activated mods
 * count: airlines, products, templates, custom liveries and airport logos. Each test writes mod
 * folders as JSON and PNG files and then runs the main menu's launch order through Launch: first
 * the built-in defaults, then ModManager.InitializeMods, which queues the mod data, then the
 * queued-load coroutines, which run for a few engine frames. The game settings, the queued flag
 * and the loaded-mod list are static and shared by all tests, so they are reset both before and
 * after each test. Otherwise one test's activations would leak into the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ModTests : IDisposable
{
    /// <summary>
    /// Disposed in Dispose, before the static mod state is reset.
    /// </summary>
    private readonly DataRoot data = new DataRoot("mod");

    public ModTests()
    {
        // Drops the cached settings object, so each test reads activation state afresh and no mod
        // stays activated from an earlier test.
        GameSettingManager.GameSettings = null;
        // Starts out false, so the assertion in Launch proves that InitializeMods sets it during
        // this test.
        ModManager.ModsQueued = false;
        ModManager.ResetLoadedMods();
    }

    public void Dispose()
    {
        data.Dispose();
        GameSettingManager.GameSettings = null;
        ModManager.ModsQueued = false;
        ModManager.ResetLoadedMods();
    }

    /// <summary>A mod folder in the local mods folder; activated when asked.</summary>
    private static string Mod(string folder, string id, bool activated)
    {
        // Each mod is a folder directly under the local mods path, and its ModData.json carries
        // its name and id.
        string path = Path.Combine(ModManager.GetModPath(), folder);
        // When id is null, the JSON holds only a name; the listing test relies on this to check
        // that an id is made up and written back.
        DataRoot.Write(Path.Combine(path, "ModData.json"), id == null ? "{\"name\":\"" + folder + "\"}" : "{\"id\":\"" + id + "\",\"name\":\"" + folder + "\"}");
        // Only an activated mod has its id passed to ActivateMod; unactivated mods are still
        // written so tests can prove they are skipped.
        if (activated) ModManager.ActivateMod(id);
        return path;
    }

    private static void Png(string path, Color color)
    {
        // A 2×2 texture with all four pixels set to one colour, so any pixel read back in the
        // livery test is that colour.
        Texture2D texture = new Texture2D(2, 2);
        texture.SetPixels(Enumerable.Repeat(color, 4).ToArray());
        // File.WriteAllBytes does not create missing folders, so the Liveries folder is made
        // first.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, texture.EncodeToPNG());
    }

    private static (BusinessController, TemplateController) Launch()
    {
        BusinessController businesses = new GameObject("Business").AddComponent<BusinessController>();
        TemplateController templates = new GameObject("Templates").AddComponent<TemplateController>();
        // As the main menu launches an airport: defaults, then the mods, then the queued loads.
        businesses.PreInitializeBusinesses((text, value) => { }, text => { });
        templates.PreInitializeTemplates();
        ModManager.InitializeMods();
        // Launch only continues once mod data has been queued; without this the coroutines below
        // would have nothing to load.
        Assert.True(ModManager.ModsQueued);
        businesses.StartCoroutine(businesses.LoadQueuedObjects());
        templates.StartCoroutine(templates.LoadQueuedObjects());
        // Three frames give the queued-load coroutines time to run before the callers read
        // airlines, products or templates.
        EngineLoop.RunFrames(3);
        return (businesses, templates);
    }

    [Fact]
    public void AnActivatedLocalModHasItsAirlineProductsAndTemplateLoaded()
    {
        string mod = Mod("Mod Air Pack", "mod-air", true);
        DataRoot.Write(Path.Combine(mod, "Companies/Airlines/Mod Air/air.json"), "{\"name\":\"Mod Air\",\"description\":\"Flies\",\"logoPath\":\"logo.png\",\"fleet\":[\"A1\"]}");
        DataRoot.Write(Path.Combine(mod, "Products/snacks.json"), "{\"array\":[{\"productType\":\"ModTestSnack\",\"quality\":1,\"pricePerUnit\":2.3,\"imagePath\":\"snack.png\",\"isCustom\":true}]}");
        DataRoot.Write(Path.Combine(mod, "Templates/Mod Gate/Mod Gate.json"), "{\"name\":\"Mod Gate\",\"description\":\"A gate\",\"tags\":[],\"templateObjects\":[]}");
        string off = Mod("Off Pack", "off", false);
        DataRoot.Write(Path.Combine(off, "Companies/Airlines/Off Air/air.json"), "{\"name\":\"Off Air\",\"description\":\"Flies\",\"fleet\":[\"A1\"]}");

        (BusinessController businesses, TemplateController templates) = Launch();

        // The logo path is resolved against the airline's own folder: "logo.png" becomes the mod
        // path plus "/Companies/Airlines/Mod Air/logo.png".
        Assert.Equal(mod + "/Companies/Airlines/Mod Air/logo.png", businesses.GetAirline("Mod Air").logoPath);
        // Off Pack is written but never activated, so its airline must not be loaded.
        Assert.Null(businesses.GetAirline("Off Air"));
        // The mod product is looked up under the small business class.
        Product snack = ProductListManager.GetProduct("ModTestSnack", Enums.BusinessClass.Small);
        Assert.Equal(2.3f, snack.pricePerUnit);
        // A product image path is joined to the mod's Products folder, not to the JSON file's
        // name.
        Assert.Equal(Path.Combine(mod, "Products", "snack.png"), snack.imagePath);
        Assert.True(templates.TryGetTemplateFromDictionary("Mod Gate", out Template template));
        Assert.Equal("A gate", template.description);
    }

    [Fact]
    public void AfterQuittingToTheMenuTheNextGameLoadsTheModsAgain()
    {
        DataRoot.Write(Path.Combine(Mod("Again Pack", "again", true), "Companies/Airlines/Again Air/air.json"), "{\"name\":\"Again Air\",\"description\":\"Flies\",\"fleet\":[\"A1\"]}");
        Launch();
        // The quit to the menu, with the panels it goes through.
        GameObject world = new GameObject("World");
        world.AddComponent<PlayerInputController>();
        world.AddComponent<SaveLoadGameDataController>().saveName = "";
        world.AddComponent<DataPlaceholderColors>();
        world.AddComponent(typeof(DataPlaceholderUI).Assembly.GetType("AchievementManager"));
        world.AddComponent<LiveryController>();
        DialogPanel.Instance = new GameObject("Dialog").AddComponent<DialogPanel>();
        // Its Awake stops at the missing save list; the closed panel is still registered.
        new GameObject("SavePanel").AddComponent<SavePanelUI>();
        // The panel is kept inactive while its fields are wired, so Unity runs its Awake only
        // after SetActive(true), when loadingDesc and loadingSlider are already set.
        GameObject scenePanel = new GameObject("SceneMessagePanel");
        scenePanel.SetActive(false);
        scenePanel.AddComponent<CanvasGroup>();
        UiWorld.Child<TMPro.TextMeshProUGUI>(scenePanel.transform, "LoadingText");
        SceneMessagePanelUI message = scenePanel.AddComponent<SceneMessagePanelUI>();
        message.loadingDesc = UiWorld.Child<TMPro.TextMeshProUGUI>(scenePanel.transform, "LoadingDesc");
        message.loadingSlider = UiWorld.Child<Slider>(scenePanel.transform, "LoadingSlider");
        scenePanel.SetActive(true);
        GameObject ui = new GameObject("UI");
        UiWorld.Child<RectTransform>(ui.transform, "Panels");
        ui.AddComponent<UIController>();
        GameController game = world.AddComponent<GameController>();

        game.QuitGameToMenu();
        // 120 frames let the quit to the menu finish before the second launch.
        EngineLoop.RunFrames(120);
        (BusinessController businesses, _) = Launch();

        // The second launch must find the mod airline again, which shows that the mods are loaded
        // again after the quit.
        Assert.NotNull(businesses.GetAirline("Again Air"));
    }

    [Fact]
    public void ACustomAirlineLiveryPngIsPaintedOnACopyOfTheBaseLivery()
    {
        LiveryController liveries = new GameObject("Liveries").AddComponent<LiveryController>();
        GameObject white = new GameObject("White");
        white.AddComponent<SpriteRenderer>();
        // The built-in A320 livery named "White" has a SpriteRenderer with no sprite; the mod's
        // PNG is painted onto a copy of it.
        liveries.aircraftLiveries = new[] { new LiveryController.AircraftLiveries { aircraftType = "A320", liveries = new[] { white } } };
        string mod = Mod("Paint Pack", "paint", true);
        string airline = Path.Combine(mod, "Companies/Airlines/Paint Air");
        DataRoot.Write(Path.Combine(airline, "air.json"), "{\"name\":\"Paint Air\",\"description\":\"Flies\",\"fleet\":[\"A320\"],\"isCustom\":true}");
        Png(Path.Combine(airline, "Liveries/A320.png"), Color.red);
        // B999 has no base livery, so its PNG gives no livery, as checked below.
        Png(Path.Combine(airline, "Liveries/B999.png"), Color.blue);

        Launch();

        // Aircraft type and airline name are matched case-insensitively: "a320" and "paint air"
        // find the mod livery.
        Assert.True(liveries.TryGetLivery("a320", "paint air", out GameObject livery));
        Assert.NotSame(white, livery);
        Assert.Equal(Color.red, livery.GetComponent<SpriteRenderer>().sprite.texture.GetPixel(0, 0));
        // The base livery's sprite stays null, which proves that only the copy was painted.
        Assert.Null(white.GetComponent<SpriteRenderer>().sprite);
        Assert.False(liveries.TryGetLivery("B999", "Paint Air", out _));
        Assert.True(liveries.TryGetLivery("A320", "white", out GameObject builtIn));
        Assert.Same(white, builtIn);

        // Returning to the main menu drops the mod liveries.
        liveries.ResetForMainMenu();
        Assert.False(liveries.TryGetLivery("A320", "Paint Air", out _));
    }

    [Fact]
    public void LocalModsAreListedAndTheirToggleSwitchesThemOffAndOn()
    {
        // Written with no id and not activated; the folder name doubles as the mod's display name.
        string old = Mod("Old Pack", null, false);
        // A folder with no ModData.json is not a mod, so exactly one mod is listed.
        Directory.CreateDirectory(Path.Combine(ModManager.GetModPath(), "Not A Mod"));

        ModData listed = Assert.Single(ModManager.GetAllNativeMods());
        Assert.Equal(old, listed.path);
        Assert.False(string.IsNullOrEmpty(listed.id));
        // The id given to a mod without one is written back, so it stays the same.
        Assert.True(ModManager.GetModData(old, out ModData again));
        Assert.Equal(listed.id, again.id);

        ModManager.ActivateMod(listed.id);
        NativeModContainer row = new GameObject("Row").AddComponent<NativeModContainer>();
        row.modNameText = row.gameObject.AddComponent<Text>();
        row.modUploadButton = new GameObject("Upload").AddComponent<Button>();
        row.activatedToggle = new GameObject("Toggle").AddComponent<Toggle>();
        row.crossmarkImage = new GameObject("Cross").AddComponent<Image>();
        // The row's toggle starts off, so setting it up ticks the activated mod once more.
        row.activatedToggle.isOn = false;
        row.SetModContainer(listed);
        Assert.Equal("Old Pack", row.modNameText.text);
        Assert.True(row.activatedToggle.isOn);

        // Switching the toggle off deactivates the mod at once and shows the crossmark.
        row.activatedToggle.isOn = false;
        Assert.False(ModManager.IsModActivated(listed.id));
        Assert.True(row.crossmarkImage.enabled);
        // With the cached settings dropped, the mod is still reported as inactive, so the
        // deactivation does not live only in the cached object.
        GameSettingManager.GameSettings = null;
        Assert.False(ModManager.IsModActivated(listed.id));
        row.activatedToggle.isOn = true;
        Assert.True(ModManager.IsModActivated(listed.id));
    }

    [Fact]
    public void DefaultAndActivatedModAirportLogosAreListedOnce()
    {
        // A built-in logo under the game data folder; the logo manager's initialization lists only
        // these defaults.
        DataRoot.Write(Path.Combine(Application.dataPath, "DataFiles/AirportLogos/Default/Plain/plain.json"), "{\"logoName\":\"Plain\",\"logoPath\":\"plain.png\"}");
        string mod = Mod("Logo Pack", "logos", true);
        DataRoot.Write(Path.Combine(mod, "AirportLogos/Star/star.json"), "{\"logoName\":\"Star\",\"logoPath\":\"star.png\",\"shouldShowIATA\":true}");
        // Inactive, so Moon must never appear among the logos.
        DataRoot.Write(Path.Combine(Mod("Off Logos", "off-logos", false), "AirportLogos/Moon/moon.json"), "{\"logoName\":\"Moon\",\"logoPath\":\"moon.png\"}");

        AirportLogoManager.InitializeAirportLogoManager();
        Assert.Equal(new[] { "Plain" }, AirportLogoManager.airportLogos.Select(logo => logo.logoName));
        AirportLogoManager.GetLogoMods();
        // A second call must not add Star twice.
        AirportLogoManager.GetLogoMods();

        Assert.Equal(new[] { "Plain", "Star" }, AirportLogoManager.airportLogos.Select(logo => logo.logoName));
        // The logo path is joined to the logo's folder inside the mod.
        Assert.Equal(Path.Combine(mod, "AirportLogos/Star", "star.png"), AirportLogoManager.airportLogos[1].logoPath);
        Assert.True(AirportLogoManager.airportLogos[1].shouldShowIATA);
    }
}
