/*
 * Saves an airport to disk, reads it back into a fresh world, and checks two edge cases: a save
 * whose temporary folder cannot be created, and a loan's remaining term after a serialization
 * round trip. Each test gets its own temporary folder, made the working directory, with game
 * settings cleared. The constructor builds a world holding the controllers whose data goes into
 * the save. A save is started with InvokeSaveGameData and then engine frames run until the static
 * isSaving flag drops. Dispose clears that flag and the settings, restores the working directory
 * and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using Serializers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SaveGameTests : IDisposable
{
    readonly string oldDirectory = Directory.GetCurrentDirectory();
    /// <summary>
    /// The GUID in "N" format makes the folder name unique per test instance, so runs do not share
    /// a save directory.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "SaveGameTests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Not readonly because the round-trip test disposes this world after saving and swaps in a
    /// fresh one; Dispose then disposes whichever world is current.
    /// </summary>
    BuildWorld world;

    public SaveGameTests()
    {
        Directory.CreateDirectory(folder);
        // Off Windows and macOS the game keeps its saves under the working directory.
        Directory.SetCurrentDirectory(folder);
        // The static settings are cleared here and again in Dispose, so one test's settings do not
        // carry into the next.
        GameSettingManager.GameSettings = null;
        world = NewWorld();
    }

    public void Dispose()
    {
        world.Dispose();
        // isSaving is static, so a save left unfinished by a failed test would otherwise still
        // read as in progress in the next test.
        SaveLoadGameDataController.isSaving = false;
        GameSettingManager.GameSettings = null;
        Directory.SetCurrentDirectory(oldDirectory);
        // The recursive delete also removes the save folders and files the tests wrote under the
        // working directory.
        Directory.Delete(folder, true);
    }

    // The build world plus the controllers whose data goes into GameData.json.
    static BuildWorld NewWorld()
    {
        BuildWorld world = new BuildWorld();
        GameObject root = world.Root;
        root.AddComponent<BusinessController>();
        root.AddComponent<AirTrafficController>();
        root.AddComponent<JobTaskController>().InitializeJobTaskController();
        root.AddComponent<TutorialController>();
        root.AddComponent<ProgressionManager>().InitializeProgression();
        root.AddComponent<AirportRatingManager>().InitializeAirportRating();
        root.AddComponent<ProcurementController>().InitializeProcurementSystem();
        root.AddComponent<EmailController>().InitializeEmailSystem();
        root.AddComponent<AirportDeliveryController>().InitializeShipmentDeliveries();
        root.AddComponent<IncidentController>().InitializeIncidentSystem();
        root.AddComponent<FolderController>();
        EnvironmentController environment = EnvironmentController.Instance;
        // The chained assignment stores the same empty curve instance in all four season fields.
        environment.springLayover = environment.summerLayover = environment.autumLayover = environment.winterLayover = new AnimationCurve();
        environment.allEnvironmentTerrainObjects = new DynamicArray<EnvironmentTerrainObject>(2, true);
        environment.environmentOverlay = new GameObject("EnvironmentOverlay").AddComponent<MeshRenderer>();
        environment.environmentOverlay.material = new Material(Shader.Find("Standard"));
        GameObject sun = new GameObject("Sun");
        LightController light = root.AddComponent<LightController>();
        // Both public and non-public flags are passed, so the lookup finds the sun field however
        // it is declared.
        typeof(LightController).GetField("sun", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(light, sun.AddComponent<Light>());
        // The weather controller with the children its Awake looks up.
        GameObject weather = new GameObject("WeatherController");
        // The wind zone sits two levels down, at WindPlatform/Wind under the weather object; its
        // platform is parented after the wind is attached to it.
        GameObject wind = new GameObject("Wind");
        wind.transform.SetParent(new GameObject("WindPlatform").transform);
        wind.transform.parent.SetParent(weather.transform);
        wind.AddComponent<WindZone>();
        foreach (string name in new[] { "Rain", "Hail", "Sleet", "Snow", "Fog", "Ash" })
        {
            // Each emitter is created with a particle system and its renderer, as a direct child
            // of the weather object.
            GameObject emitter = new GameObject(name, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            emitter.transform.SetParent(weather.transform);
        }
        // Added only after every child exists, so the Awake that runs when the component is added
        // to an active object can find them.
        WeatherController climate = weather.AddComponent<WeatherController>();
        // The station's data is 13 arrays of 24 hourly entries, each at a temperature of 12.
        climate.WeatherStation = new WeatherStation("Station", 0, 0, Enumerable.Range(0, 13).Select(day => Enumerable.Range(0, 24).Select(hour => new WeatherData { temperature = 12f }).ToArray()).ToArray(), 12, 0, 0, 0, 0, 0, 0, 0, 0, 0, 20, 5, 0, 0);
        climate.LaunchGameWorldClimate();
        root.AddComponent<BeltAnimatorManager>();
        root.AddComponent<ConveyorBeltSystemController>();
        root.AddComponent<TrafficController>();
        root.AddComponent<ObjectPoolController>();
        root.AddComponent<ApplicationVersionHandler>();
        root.AddComponent<TaxiwayController>();
        root.AddComponent<PathRequestManagerPerson>();
        root.AddComponent<ColorPresets>();
        GameObject panel = new GameObject("MainInteractionPanel");
        MainInteractionPanelUI main = panel.AddComponent<MainInteractionPanelUI>();
        GameObject saving = new GameObject("SaveTextDisplay");
        saving.transform.SetParent(panel.transform);
        // saveTextDisplay is private, so the child transform is set by reflection.
        typeof(MainInteractionPanelUI).GetField("saveTextDisplay", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(main, saving.transform);
        // The interaction panel's rating badges, which loading the airport data refreshes.
        InteractionPanelUI interaction = InteractionPanelUI.Instance;
        // Every private field of type RatingContainerUI gets a new object carrying an Image and
        // the container; only the two named panel fields get a bare RectTransform.
        foreach (System.Reflection.FieldInfo field in typeof(InteractionPanelUI).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
        {
            if (field.FieldType == typeof(RatingContainerUI))
                field.SetValue(interaction, new GameObject(field.Name, typeof(Image), typeof(RatingContainerUI)).GetComponent<RatingContainerUI>());
            else if (field.Name == "ratingsPanel" || field.Name == "ratingsDisplay")
                field.SetValue(interaction, new GameObject(field.Name).AddComponent<RectTransform>());
        }
        // A new game's profile: its world time is the time controller's.
        GameDataController.SetPlayerSessionProfileData(new NewPlayerSessionProfileData { playerAirportLocation = new Vector2(55.6f, 13.4f), playerAirportName = "Save Field", playerAirportIATACode = "svf", playerAppearance = new PersonAppearance(), logoSettings = new LogoSettings() });
        SaveLoadGameDataController controller = SaveLoadGameDataController.Instance;
        // Every serialize flag is on, so the save writes every part that the round-trip test reads
        // back.
        controller.serializeSettings = new SaveLoadGameDataController.SerializeSettings { serializeGameData = true, serializeStructures = true, serializeZones = true, serializeItems = true, serializeAircraft = true, serializeVehicles = true, serializePersons = true, serializeAssets = true };
        return world;
    }

    [Fact]
    public void SavedAirportLoadsBackWithTheSameObjectsFundsAndDate()
    {
        // One prefab is instanced twice, at different tiles and at rotations 0 and 90, so the
        // loaded copies can only match if each is restored by its own reference ID.
        AirportDecoration prefab = BuildWorld.Prefab<AirportDecoration>();
        prefab.structureType = Enums.StructureType.AirportDecoration;
        PlaceableObject a = PlacementUtils.InstantiateObject(prefab, new Vector2(10, 10), 0, 0);
        PlaceableObject b = PlacementUtils.InstantiateObject(prefab, new Vector2(14, 12), 90, 0);
        // Funds, date and time are set to distinct values that are checked again after loading.
        world.Economy.economyData.funds = 123456f;
        TimeController.Instance.SetDate(3, 7);
        TimeController.Instance.SetTime(14, 30);
        AirlineModel airline = new AirlineModel(new Airline { name = "Save Air", flightPrefix = "sa", fleet = new[] { "A320" }, fleetCount = new[] { 1 } });
        BusinessController.Instance.AddToBusinessList(airline);
        // The accepted contract is state the load must restore; it is checked later through
        // contract.isAccepted.
        BusinessController.Instance.AcceptContract(airline.referenceID);

        // The reference ID, world position and z rotation of each object are captured before
        // saving and compared by ID with the loaded copies.
        var placed = new[] { a, b }.Select(plo => (id: plo.ReferenceID, position: plo.transform.position, rotation: plo.transform.eulerAngles.z)).ToArray();
        EngineLoop.RunFrame();
        // Errors logged before the save are dropped, so the assertion messages below show only
        // what the save produced.
        world.Errors.Clear();
        SaveLoadGameDataController.Instance.InvokeSaveGameData("MyAirport");
        // Saving spans frames, so up to 1000 frames are run until isSaving turns false, and any
        // logged errors become the failure message.
        Assert.True(EngineLoop.RunUntil(() => !SaveLoadGameDataController.isSaving, 1000), string.Join("\n", world.Errors));
        Assert.False(SaveLoadGameDataController.Instance.exceptionOccurredDuringSaving, string.Join("\n", world.Errors));
        string save = Path.Combine(Utils.GetDefaultSavePath(), "MyAirport");
        // A successful save leaves no "_temp" sibling folder behind.
        Assert.False(Directory.Exists(save + "_temp"));

        // A fresh world, read back the way the loader reads the save's parts.
        world.Dispose();
        // A new world replaces the first one, so anything found after loading comes from the files
        // and not from leftover objects.
        world = NewWorld();
        AirportDecoration freshPrefab = BuildWorld.Prefab<AirportDecoration>();
        freshPrefab.structureType = Enums.StructureType.AirportDecoration;
        // The fresh building controller's decoration prefab slot is filled, so structures of this
        // type have a prefab to be rebuilt from.
        BuildingController.Instance.aircraftStructuresPrefabs.airportDecoration = freshPrefab.gameObject;
        GameDataSerializer.DeserializeGameData(false, save, false);
        StructureSerializer.DeserializeStructures(false, save);

        Assert.Equal(123456f, EconomyController.Instance.economyData.funds);
        WorldTime date = TimeController.Instance.GetCurrentWorldTime();
        // A single tuple comparison checks year 3, day 7 and 14:30, matching the SetDate and
        // SetTime calls before saving.
        Assert.Equal((3, 7, 14, 30), (date.Year, date.Day, date.Time.Hour, date.Time.Minute));
        Assert.True(BusinessController.Instance.GetBusinessModelByReferenceID<AirlineModel>(airline.referenceID).contract.isAccepted);
        AirportDecoration[] loaded = BuildingController.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.AirportDecoration).Cast<AirportDecoration>().ToArray();
        // Exactly two decorations, so loading neither dropped nor duplicated one.
        Assert.Equal(2, loaded.Length);
        foreach (var original in placed)
        {
            AirportDecoration copy = BuildingController.Instance.GetObjectByReferenceID<AirportDecoration>(original.id);
            Assert.Equal((original.position, original.rotation), (copy.transform.position, copy.transform.eulerAngles.z));
        }
        // Only logged errors containing "Serializ" fail the test, which matches both "Serializer"
        // and "Serialization"; other errors are tolerated.
        Assert.DoesNotContain(world.Errors, error => error.Contains("Serializ"));
    }

    [Fact]
    public void ASaveWhoseTemporaryFolderCannotBeMadeKeepsTheLastGoodSave()
    {
        string save = Path.Combine(Utils.GetDefaultSavePath(), "MyAirport");
        // An existing save with a GameData.json is written first, so the test can show that the
        // failed save leaves it in place.
        Directory.CreateDirectory(save);
        File.WriteAllText(Path.Combine(save, "GameData.json"), "{}");
        // A file stands where the temporary folder goes, so no pass can create it.
        File.WriteAllText(save + "_temp", "");
        // The error dialog and the settings panel it offers the issue report from.
        GameObject dialog = new GameObject("DialogPanel");
        // The dialog object stays inactive while its child hierarchy is built, so components that
        // wake when it is activated at the end find every child.
        dialog.SetActive(false);
        dialog.AddComponent<DataPlaceholderColors>();
        dialog.AddComponent<PlayerInputController>();
        UiWorld.Child<Image>(dialog.transform, "DialogDisplay");
        UiWorld.Child<TMPro.TextMeshProUGUI>(dialog.transform, "DialogDisplay/MessageText");
        foreach (string button in new[] { "OKButton", "YesButton", "NoButton" })
        {
            UiWorld.Button(dialog.transform, "DialogDisplay/Buttons/" + button);
            UiWorld.Child<TMPro.TextMeshProUGUI>(dialog.transform, "DialogDisplay/Buttons/" + button + "/Label");
        }
        // The close button gets a SimpleButton in addition to the Button the helper creates.
        UiWorld.Button(dialog.transform, "DialogDisplay/CloseButton").gameObject.AddComponent<SimpleButton>();
        DialogPanel panel = dialog.AddComponent<DialogPanel>();
        dialog.SetActive(true);
        new GameObject("GameSettingsPanel").AddComponent<GameSettingsPanelUI>();

        EngineLoop.RunFrame();
        SaveLoadGameDataController.Instance.InvokeSaveGameData("MyAirport");
        Assert.True(EngineLoop.RunUntil(() => !SaveLoadGameDataController.isSaving, 1000), string.Join("\n", world.Errors));

        // The failed save sets the exception flag, keeps the old GameData.json and shows the error
        // dialog.
        Assert.True(SaveLoadGameDataController.Instance.exceptionOccurredDuringSaving);
        Assert.True(File.Exists(Path.Combine(save, "GameData.json")));
        Assert.True(panel.isDisplayed);
    }

    [Fact]
    public void ALoanLoadedBackRunsUntilItsPrincipalIsRepaid()
    {
        TimeController.Instance.ForceSetWorldTime(1, 1, 10, 12, 0, 0);
        DateTime now = TimeController.Instance.GetCurrentContinuousTime();
        // A 240-hour loan of 240000 at 10 % interest, signed 100 hours ago and paid for 100 hours.
        BankModel bank = new BankModel(new Business { name = "Save Bank" }) { amount = 240000f, interestPercentage = 0.1f, loanDays = TimeSpan.FromHours(240) };
        bank.contract.signDate = new WorldTime(now.AddHours(-100), 1, 1);
        // The payback amount equals 100 hourly payments, matching the 100 hours since the contract
        // was signed.
        bank.paybackAmount = 100 * bank.HourlyCost;

        // SetForSerialization followed by SetFromSerialization runs the loan through its
        // serialized fields without writing a file.
        bank.SetForSerialization();
        bank.SetFromSerialization();

        // 140 hourly payments of principal are left, and so are 140 hours of the term.
        Assert.Equal(-140, (int)Math.Round(bank.LoanDaysLeft.TotalHours));
    }
}
