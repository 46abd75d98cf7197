/*
 * Runs the save and load paths against a temp folder that each instance creates. The tests cover
 * zone tiles written and read back into the tile manager, save folders ranked by the time in their
 * meta.txt, a passenger flag kept through a JSON round trip, and autosave rotation. The
 * constructor resets the engine loop and clears the settings, then makes the temp folder the
 * working directory so default save paths land inside it. Dispose clears the static tile list, the
 * saving flag and the settings, and restores the old directory before it deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using Serializers;
using UnityEngine;
using Xunit;

public class SaveLoadGameTests : IDisposable
{
    /// <summary>
    /// Captured once per instance: the working directory is process-wide, so Dispose must put it
    /// back for other tests.
    /// </summary>
    readonly string oldDirectory = Directory.GetCurrentDirectory();
    /// <summary>
    /// The GUID suffix gives each instance its own folder, so runs never share saves or settings.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "SaveLoadGameTests-" + Guid.NewGuid().ToString("N"));

    public SaveLoadGameTests()
    {
        EngineLoop.Reset();
        Directory.CreateDirectory(folder);
        // Off Windows and macOS the game keeps its settings and saves under the working directory.
        Directory.SetCurrentDirectory(folder);
        // Cleared so that nothing loaded by an earlier test is reused here.
        GameSettingManager.GameSettings = null;
    }

    public void Dispose()
    {
        // mergedTiles is static; without this, pieces from one test would still be listed in the
        // next.
        TileMerger.mergedTiles.Clear();
        SaveLoadGameDataController.isSaving = false;
        GameSettingManager.GameSettings = null;
        EngineLoop.Reset();
        Directory.SetCurrentDirectory(oldDirectory);
        // Recursive, so the saves and settings written inside are removed with the folder.
        Directory.Delete(folder, true);
    }

    [Fact]
    public void ZoneSaveReadsBackIntoTheSameTiles()
    {
        // A 3x2 sidewalk piece over cells x 10..12, y 20..21, centred the way TileMerger places it.
        MergedTile piece = new GameObject("Merged Tile", typeof(MergedTile), typeof(SpriteRenderer)).GetComponent<MergedTile>();
        piece.spriteRenderer = piece.GetComponent<SpriteRenderer>();
        piece.spriteRenderer.size = new Vector2(3, 2);
        // The centre of cells 10..12 is x 11, and the centre of cells 20..21 is y 20.5; with size
        // 3 x 2 the piece covers exactly those six cells.
        piece.transform.position = new Vector3(11, 20.5f, 0);
        piece.TileType = Enums.TileType.Sidewalk;
        // Add returns the piece's index in the static list, and the piece keeps it; the serializer
        // then finds the piece in that list.
        piece.tileMergerIndex = TileMerger.mergedTiles.Add(piece);

        // The error text is the failure message, so a failed write says why.
        Assert.True(ZoneSerializer.TrySerializeZones(false, folder, out string error), error);

        // Emptied before reading back, so every tile counted below can only come from the file.
        TileMerger.mergedTiles.Clear();
        EngineLoop.Reset();
        GameObject world = new GameObject("World");
        world.AddComponent<EconomyController>();
        world.AddComponent<DataPlaceholderMaterials>();
        world.AddComponent<TileRenderManager>();
        TiledObjectsManager tiles = world.AddComponent<TiledObjectsManager>();
        // The tiles read from the file are placed into the TiledObjectsManager on the world
        // object.
        ZoneSerializer.DeserializeZones(false, folder);

        // 3 x 2 = 6: one tileable per covered cell, each of which the loop checks.
        Assert.Equal(6, tiles.tileables.Length);
        for (int x = 10; x <= 12; x++)
            for (int y = 20; y <= 21; y++)
                Assert.True(tiles.ContainsTileable(new Vector4(x, y, 0, 0), Enums.TileType.Sidewalk), x + "," + y);
    }

    [Fact]
    public void SavesAreListedNewestFirst()
    {
        string saves = Utils.GetDefaultSavePath();
        // An empty saves folder gives an empty string rather than a path.
        Assert.Equal("", LoadHandler.GetMostRecentlySavedGame(Directory.CreateDirectory(saves).FullName));

        // "undated" never gets a meta.txt. "oldest" is created last, so creation order cannot be
        // what ranks the folders.
        foreach (string name in new[] { "undated", "older", "newer", "oldest" })
            Directory.CreateDirectory(Path.Combine(saves, name));
        // meta.txt is written the way a save writes it.
        Utils.TryWriteFile(Utils.GetStringFromDateTime(new DateTime(2024, 3, 1, 8, 30, 0)), Path.Combine(saves, "newer", "meta.txt"), out _);
        Utils.TryWriteFile(Utils.GetStringFromDateTime(new DateTime(2024, 1, 2, 22, 0, 0)), Path.Combine(saves, "older", "meta.txt"), out _);
        Utils.TryWriteFile(Utils.GetStringFromDateTime(new DateTime(2023, 12, 31, 23, 59, 0)), Path.Combine(saves, "oldest", "meta.txt"), out _);

        // 2024-03-01 08:30 is later than 2024-01-02 22:00 and 2023-12-31 23:59, so "newer" wins;
        // the undated folder is passed over.
        Assert.Equal(Path.Combine(saves, "newer"), LoadHandler.GetMostRecentlySavedGame(saves));
    }

    [Fact]
    public void PassengerAtBaggageClaimIsStillThereAfterSaveAndLoad()
    {
        PassengerModel saved = new PassengerModel { reference = new Reference(), moveData = new MoveData(), needs = new Needs(1f, 1f, 1f, 1f, true), assetHandler = new AssetHandler(), isAtBaggageClaim = true };
        PassengerModelSerializable data = new PassengerModelSerializable();
        data.SetPassengerModelForSerializer(saved);

        PassengerModel loaded = new PassengerModel { moveData = new MoveData() };
        // The model goes through JsonUtility both ways. The loaded model gets its own MoveData,
        // and the flag must come from the JSON alone.
        loaded.SetPassengerModelFromSerializer(JsonUtility.FromJson<PassengerModelSerializable>(JsonUtility.ToJson(data)));

        Assert.True(loaded.isAtBaggageClaim);
    }

    [Fact]
    public void AutosaveReplacesTheOldestOfFiveAutosaves()
    {
        string saves = Utils.GetDefaultSavePath();
        // Out of date order on purpose; 240101 is the earliest stamp, so that folder is the one
        // expected to go.
        string[] names = { "autosave_240105-0900_1-5-0800", "autosave_240101-0900_1-1-0800", "autosave_240103-0900_1-3-0800", "autosave_240102-0900_1-2-0800", "autosave_240104-0900_1-4-0800" };
        foreach (string name in names)
            Directory.CreateDirectory(Path.Combine(saves, name));

        GameObject world = new GameObject("GameController");
        // The time controller is set up first, so the autosave has a current time to work with.
        world.AddComponent<TimeController>().InitializeTime();
        SaveLoadGameDataController controller = world.AddComponent<SaveLoadGameDataController>();
        controller.AttemptAutoSave();

        // Only folder names are kept, so they can be compared with the names array.
        string[] left = Directory.GetDirectories(saves, "autosave*").Select(Path.GetFileName).ToArray();
        Assert.DoesNotContain("autosave_240101-0900_1-1-0800", left);
        // Four of the five old names remain; the new autosave is not in names, so it does not
        // count here.
        Assert.Equal(4, left.Count(name => names.Contains(name)));
    }
}
