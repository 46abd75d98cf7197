/*
 * Exercises the build grid on a 40 by 40 world: placement legality, the cells that a drag
 * rectangle covers, joining and splitting secure-zone areas, and removing walls that have no
 * floor. The constructor initializes the zone area manager and clears its areas. Dispose clears
 * them again and then disposes the world, because AreaManager<ZoneArea> is static and shared
 * between tests. The Paint helper follows the zone tool's order: it sets each cell's type first
 * and then updates the areas once for the whole batch.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class BuildGridTests : IDisposable
{
    private readonly BuildWorld world;

    public BuildGridTests()
    {
        // 40 x 40: the quarter with x >= 20 and y < 20 (Center) is unlocked, the others are not.
        world = new BuildWorld(40);
        ZoneAreaManager.InitializeZoneAreaManager();
        AreaManager<ZoneArea>.ClearAreas();
    }

    public void Dispose()
    {
        AreaManager<ZoneArea>.ClearAreas();
        world.Dispose();
    }

    [Fact]
    public void PlacementIsLegalOnlyOnFreeUnlockedCellsInsideTheGrid()
    {
        // The instance placed at (25, 5) is what makes that cell occupied in the second assertion.
        AirportDecoration prefab = BuildWorld.Prefab<AirportDecoration>();
        PlacementUtils.InstantiateObject(prefab, new Vector2(25, 5), 0, 0);
        string helperText = "";

        // (26, 5) is free and lies in the unlocked quarter.
        Assert.True(prefab.IsLegalPosition(new[] { new Vector3(26, 5, 0) }, ref helperText));
        Assert.False(prefab.IsLegalPosition(new[] { new Vector3(25, 5, 0) }, ref helperText));
        // (5, 5) is rejected because it is in a locked quarter (x < 20).
        Assert.False(prefab.IsLegalPosition(new[] { new Vector3(5, 5, 0) }, ref helperText));
        // x = 40 is rejected because it is one past the last column, which is 39.
        Assert.False(prefab.IsLegalPosition(new[] { new Vector3(40, 5, 0) }, ref helperText));
        // An empty position list is never legal.
        Assert.False(prefab.IsLegalPosition(new Vector3[0], ref helperText));
    }

    [Fact]
    public void DragCoversTheSameCellsFromAnyCorner()
    {
        // Corners 3..5 by 4..6 give 3 × 3 = 9 cells. The last argument becomes each cell's z, as
        // the Contains checks on (3, 4, 1) show.
        Vector3[] fromBottomLeft = Utils.GetAllPositionsBetweenPositionsForPlacement(new Vector2(3, 4), new Vector2(5, 6), 1);
        Vector3[] fromTopLeft = Utils.GetAllPositionsBetweenPositionsForPlacement(new Vector2(3, 6), new Vector2(5, 4), 1);

        Assert.Equal(9, fromBottomLeft.Length);
        Assert.Equal(fromBottomLeft.OrderBy(p => p.x).ThenBy(p => p.y), fromTopLeft.OrderBy(p => p.x).ThenBy(p => p.y));
        Assert.Contains(new Vector3(3, 4, 1), fromBottomLeft);
        Assert.Contains(new Vector3(5, 6, 1), fromBottomLeft);
        // A 2 x 2 object's border spans its cells, not the far edge.
        Assert.Equal(4, Utils.GetAllPositionsBetweenPositions(new Vector2(9, 11), new Vector2(11, 9)).Length);
    }

    [Fact]
    public void SecureZonesJoinIntoOneAreaAndSplitWhenCut()
    {
        // Left is 21..23 by 2..4 (9 cells), middle is the single column x = 24 (3 cells), and
        // right is 25..27 (9 cells).
        Vector3[] left = Utils.GetAllPositionsBetweenPositionsForPlacement(new Vector2(21, 2), new Vector2(23, 4), 0);
        Vector3[] middle = Utils.GetAllPositionsBetweenPositionsForPlacement(new Vector2(24, 2), new Vector2(24, 4), 0);
        Vector3[] right = Utils.GetAllPositionsBetweenPositionsForPlacement(new Vector2(25, 2), new Vector2(27, 4), 0);
        Paint(left);
        Paint(right);
        // With column 24 unpainted, left and right are counted as two separate areas.
        Assert.Equal(2, AreaManager<ZoneArea>.AreaCount);

        Paint(middle);
        // Painting the middle column joins all three blocks into one area.
        Assert.Equal(1, AreaManager<ZoneArea>.AreaCount);
        Assert.True(AreaManager<ZoneArea>.DoAreaNumberMatch(left[0], right[0]));

        // Removing the zone from the middle column, as the zone drag does.
        GridController.Instance.ResetZones(middle);
        AreaManager<ZoneArea>.ResetArea(middle);
        // Validation runs after the reset; at that point the cut is expected to show as two areas
        // again.
        AreaManager<ZoneArea>.ValidateAreas();
        Assert.Equal(2, AreaManager<ZoneArea>.AreaCount);
        Assert.False(AreaManager<ZoneArea>.DoAreaNumberMatch(left[0], right[0]));
        // right[0] and right[8] are opposite corners of the right block, and they still share one
        // area.
        Assert.Same(AreaManager<ZoneArea>.GetArea(right[8]), AreaManager<ZoneArea>.GetArea(right[0]));
        // The left area shrinks back to its own 9 cells.
        Assert.Equal(9, AreaManager<ZoneArea>.GetArea(left[4]).Size);
        Assert.Null(AreaManager<ZoneArea>.GetArea(middle[1]));
    }

    [Fact]
    public void WallsWithoutAFloorBeneathAreAllRemoved()
    {
        // The TileBuilderManager is added to the world root before the generic area manager is
        // initialized.
        world.Root.AddComponent<TileBuilderManager>();
        GenericAreaManager.InitializeGenericManager();
        foreach (float x in new[] { 25f, 26f, 27f })
            TiledObjectsManager.Instance.AddTileable(new WallTile(new Vector4(x, 5, 0, 1), false));
        Assert.Equal(3, TiledObjectsManager.Instance.tileables.Length);

        TiledObjectsManager.Instance.ValidateWalls();
        // Removing walls schedules a wall merge in TileMerger's static flags; later worlds start without it.
        TileMerger.shouldMergeWalls = false;

        Assert.Equal(0, TiledObjectsManager.Instance.tileables.Length);
    }

    private static void Paint(Vector3[] cells)
    {
        foreach (Vector3 cell in cells)
        {
            GridController.Instance.SetGenericZoneTypeAtPosition(cell, Enums.GenericZoneType.SecureZone);
        }
        AreaManager<ZoneArea>.UpdateZoneArea(cells);
    }
}
