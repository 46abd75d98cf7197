/*
 * Tests how a filth tile picks its trash sprite from a cleanliness value and hides it when clean.
 * The constructor builds a data holder with nine trash sprites and one filth sprite, then
 * initializes a tile, and every test reads the result back through the tile's SpriteRenderer. The
 * engine loop is reset before and after each test.
 */
using System;
using UnityEngine;
using Xunit;

public class BuildFilthTileTests : IDisposable
{
    private readonly Sprite[] trash = new Sprite[9];
    private readonly FilthTile tile;

    public BuildFilthTileTests()
    {
        // Reset here and again in Dispose, so each test starts and ends with the same engine loop
        // state.
        EngineLoop.Reset();
        DataPlaceholder data = new GameObject("DataPlaceholder").AddComponent<DataPlaceholder>();
        Texture2D texture = new Texture2D(1, 1);
        // Nine separate Sprite objects are made from one texture so that Array.IndexOf in Stage
        // can tell which one the tile shows.
        for (int i = 0; i < trash.Length; i++)
        {
            trash[i] = Sprite.Create(texture, new Rect(0, 0, 1, 1), Vector2.zero);
        }
        data.trash = trash;
        data.filthTiles = new[] { Sprite.Create(texture, new Rect(0, 0, 1, 1), Vector2.zero) };
        GameObject go = new GameObject("FilthTile");
        go.AddComponent<SpriteRenderer>();
        tile = go.AddComponent<FilthTile>();
        tile.Initialize();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    private int Stage()
    {
        // The stage is the sprite's index modulo 3, plus one. For example, index 4 gives 4 % 3 + 1
        // = 2. A sprite not found in the array gives -1 % 3 + 1 = 0.
        return Array.IndexOf(trash, tile.GetComponent<SpriteRenderer>().sprite) % 3 + 1;
    }

    [Theory]
    [InlineData(0.5f, 1)]
    [InlineData(0.3f, 2)]
    [InlineData(0.1f, 3)]
    public void LoadedTrashShowsTheStageOfItsCleanliness(float cleanliness, int stage)
    {
        // The fifth argument is true here, and the tile still shows the trash fully opaque.
        tile.SetFilthTileValues(Enums.FilthTileType.Trash, new Vector3(5, 5, 0), 0, cleanliness, true);

        Assert.Equal(stage, Stage());
        Assert.Equal(1f, tile.GetComponent<SpriteRenderer>().color.a);
    }

    [Fact]
    public void TrashGetsDirtierThenHidesWhenCleaned()
    {
        // At 0.55 the tile starts at stage 1. Lower values after that move it to stages 2 and 3.
        tile.SetFilthTileValues(Enums.FilthTileType.Trash, new Vector3(5, 5, 0), 0, 0.55f, false);
        Assert.Equal(1, Stage());
        tile.UpdateSprite(0.35f);
        Assert.Equal(2, Stage());
        tile.UpdateSprite(0.15f);
        Assert.Equal(3, Stage());

        // A cleanliness of 1 makes the renderer fully transparent rather than switching to another
        // sprite.
        tile.UpdateSprite(1f);
        Assert.Equal(0f, tile.GetComponent<SpriteRenderer>().color.a);
    }
}
