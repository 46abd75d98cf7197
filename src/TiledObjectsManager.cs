/*
 * Central registry of placed tiles (ITileable) and of virtual buildable tiles (IBuildable), both
 * keyed by Vector4 position. Tiles are also kept in a DynamicSimpleArray for whole-set passes.
 * Adding a tile that is not planned charges its running cost to EconomyController. Removal goes
 * through TryRemove, which either deletes the tile at once or, while ConstructionController
 * simulates construction, queues a Deconstruct job and leaves the tile registered; Remove then
 * queues merge and area resets. Floors are handled on a 4x4 grid: GetCenterPosition maps a point
 * to its cell centre and GetFullGridPositions expands a centre into 16 unit cells, which lookup
 * and removal fall back on when nothing sits at the exact position.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;
using System;
using System.Linq;

public class TiledObjectsManager : Singleton<TiledObjectsManager>
{
    //store tileables according to their position
    private readonly Dictionary<Vector4, ITileable> tileablesByPosition = new Dictionary<Vector4, ITileable>();

    //stores tileables to handle their update and removal, since the concern their object
    public readonly DynamicSimpleArray<ITileable> tileables = new DynamicSimpleArray<ITileable>(32);

    //used to store a virtual IBuildable with a certain quality status
    private readonly Dictionary<Vector4, IBuildable> buildablesByPosition = new Dictionary<Vector4, IBuildable>();

    public static bool floorChanged;

    public static int terminalCount;
    public static int sidewalkCount;
    public static int taxiwayCount;
    public static int fenceCount;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void AddTileable(ITileable tileable)
    {
        if (!ContainsTileable(tileable.Position))
        {
            tileablesByPosition.Add(tileable.Position, tileable);
            tileable.IndexWrapper = tileables.Add(tileable);

            if (!tileable.IsPlanned)
            {
                EconomyController.Instance.AddOperationsCost(GetTileOperationCost(tileable.TileType, tileable.Quality));
            }
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void AddBuildableTile(IBuildable buildable)
    {
        if (!ContainsBuildable(buildable.Position))
        {
            buildablesByPosition.Add(buildable.Position, buildable);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool TryGetTileable(Vector4 position, out ITileable tileable)
    {
        return tileablesByPosition.TryGetValue(position, out tileable);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool TryGetCenterTile(Vector3 position, out ITileable tileable)
    {
        return TryGetTileable(GetCenterPosition(position), out tileable);
    }

    /// <summary>
    /// Each Vector3 converts with w = 0, so only tiles stored at w 0 are found. Matches of other
    /// tile types are skipped.
    /// </summary>
    public List<ITileable> GetTileablesFromPosition(Vector3[] position, Enums.TileType tileType)
    {
        List<ITileable> foundTileableToRemove = new List<ITileable>();
        for (int i = 0; i < position.Length; i++)
        {
            if (TryGetTileable(position[i], out ITileable buildingTile))
            {
                if (buildingTile.TileType == tileType)
                {
                    foundTileableToRemove.Add(buildingTile);
                }
            }
        }

        return foundTileableToRemove;
    }

    /// <summary>
    /// Linear scan over every registered tile.
    /// </summary>
    public List<ITileable> GetAllTiles(Enums.TileType tileType)
    {
        List<ITileable> foundtiles = new List<ITileable>();
        for (int i = 0; i < tileables.Length; i++)
        {
            if (tileables.array[i].TileType == tileType)
            {
                foundtiles.Add(tileables.array[i]);
            }
        }

        return foundtiles;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool TryGetBuildableTile(Vector4 position, out IBuildable buildableTile)
    {
        return buildablesByPosition.TryGetValue(position, out buildableTile);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool TryGetCenterBuildalbeTile(Vector3 position, out IBuildable buildableTile)
    {
        return TryGetBuildableTile(GetCenterPosition(position), out buildableTile);
    }

    /// <summary>
    /// A buildable matched exactly contributes its tile. Otherwise its position, with w dropped, is
    /// treated as a 4x4 centre and each of the 16 cells is looked up at w 0. This lets a floor
    /// buildable reach every unit tile it covers.
    /// </summary>
    public List<ITileable> GetTileablesFromBuildables(List<IBuildable> buildables)
    {
        List<ITileable> tileableFound = new List<ITileable>();
        for (int i = 0; i < buildables.Count; i++)
        {
            if (TryGetTileable(buildables[i].Position, out ITileable foundTileable))
            {
                tileableFound.AddIfNotContains(foundTileable);
            }
            else
            {
                Vector3[] centerPos = GetFullGridPositions(buildables[i].Position, 4);

                for (int j = 0; j < centerPos.Length; j++)
                {
                    if (TryGetTileable(centerPos[j], out ITileable foundTile))
                    {
                        tileableFound.AddIfNotContains(foundTile);
                    }
                }
            }
        }
        return tileableFound;
    }

    /// <summary>
    /// Copies the dictionary values into an array before counting, so the predicate runs over a
    /// snapshot.
    /// </summary>
    public int GetBuildablesCountWhere(Func<IBuildable, bool> condition)
    {
        IBuildable[] array = buildablesByPosition.Values.ToArray();
        int buildablesCount = 0;

        for (int i = 0; i < array.Length; i++)
        {
            if (condition(array[i]))
            {
                buildablesCount++;
            }
        }

        return buildablesCount;
    }

    /// <summary>
    /// Build prices per tile type; zone types and any type not listed cost 0.
    /// </summary>
    public float GetTileCost(Enums.TileType tileType)
    {

        switch (tileType)
        {
            case Enums.TileType.Floor:
                return 62.5f;
            case Enums.TileType.SecureZone:
            case Enums.TileType.InternationalZone:
            case Enums.TileType.StaffZone:
            case Enums.TileType.TerminalZone:
                return 0f;
            case Enums.TileType.Wall:
            case Enums.TileType.Sidewalk:
            case Enums.TileType.Tarmac:
            case Enums.TileType.Fence:
                return 10f;
            case Enums.TileType.Taxiway:
                return 200f;
            case Enums.TileType.FlowerBed:
                return 5f;
        }

        return 0f;
    }

    /// <summary>
    /// Quality 1 divides the base cost by 1.5, quality 2 by 1.75, and any other quality by 1. For
    /// example, a Floor at quality 2 costs 0.125 / 1.75 ≈ 0.071 and a Taxiway at quality 1 costs 1
    /// / 1.5 ≈ 0.667. Only Floor and Taxiway return non-zero.
    /// </summary>
    public float GetTileOperationCost(Enums.TileType tileType, byte quality)
    {
        float priceFactor = 1;
        if (quality == 1)
        {
            priceFactor = 1.5f;
        }
        else if (quality == 2)
        {
            priceFactor = 1.75f;
        }

        switch (tileType)
        {
            case Enums.TileType.Floor:
                return 0.125f / priceFactor;
            case Enums.TileType.Wall:
            case Enums.TileType.SecureZone:
            case Enums.TileType.InternationalZone:
            case Enums.TileType.StaffZone:
            case Enums.TileType.Tarmac:
            case Enums.TileType.FlowerBed:
            case Enums.TileType.TerminalZone:
            case Enums.TileType.Fence:
                return 0f;
            case Enums.TileType.Taxiway:
                return 1f / priceFactor;
        }

        return 0f;
    }

    /// <summary>
    /// Removes only when the tile at pos has the given type; otherwise nothing happens.
    /// </summary>
    public void RemoveTileable(Vector4 pos, Enums.TileType tileType, bool removeInstant = false)
    {
        if (TryGetTileable(pos, out ITileable tileable) && tileable.TileType == tileType)
        {
            TryRemove(tileable, removeInstant);
        }
    }

    public void RemoveTileable(Vector4 pos, bool removeInstant = false)
    {
        if (TryGetTileable(pos, out ITileable tileable))
        {
            TryRemove(tileable, removeInstant);
            // Runs right after TryRemove, even when TryRemove only queued a deconstruction and the
            // wall is still registered.
            if (ConstructionController.Instance.simulateConstruction && tileable.TileType == Enums.TileType.Wall)
            {
                // Force update for the LEGO behavior
                AreaManager<GenericArea>.ResetArea(new Vector3[] { tileable.Position });
                AreaManager<GenericArea>.UpdateZoneArea(new Vector3[] { tileable.Position });
            }
        }
        else
        {
            // No tile at pos: pos is taken as a 4x4 centre and all 16 cells are removed instantly,
            // whatever removeInstant says.
            Vector3[] fullTilePos = GetFullGridPositions(pos, 4);

            for (int i = 0; i < fullTilePos.Length; i++)
            {
                if (TryGetTileable(fullTilePos[i], out tileable))
                {
                    TryRemove(tileable, true);
                }
            }
        }
    }

    /// <summary>
    /// Planned tiles are always removed at once. A built tile is queued for deconstruction only
    /// when removeInstant is false, simulation is on and the tile is constructable; otherwise any
    /// construction entry at its position is cleared and the tile is removed now.
    /// </summary>
    private void TryRemove(ITileable tileable, bool removeInstant = false)
    {
        if (!tileable.IsPlanned)
        {
            if (!removeInstant && ConstructionController.Instance.simulateConstruction && tileable.IsConstructable)
            {
                // if its planned already, remove it right away else remove it at the end of the simulation
                ConstructionController.Instance.AddTileForConstruction(Enums.ConstructionOperation.Deconstruct, tileable.Position, tileable.SnapSize, true);
            }
            else
            {
                ConstructionController.Instance.RemoveTileFromConstruction(tileable.Position);
                Remove(tileable);
            }
        }
        else
        {
            Remove(tileable);
        }
    }

    /// <summary>
    /// A tile missing from the map skips unregistering but still gets Remove, merge scheduling and
    /// a GenericArea reset.
    /// </summary>
    private void Remove(ITileable tileable)
    {
        if (tileablesByPosition.ContainsKey(tileable.Position))
        {
            tileablesByPosition.Remove(tileable.Position);
            tileables.Remove(tileable.IndexWrapper);
        }

        tileable.Remove();

        TileMerger.SetSchedueledMergeStatus(tileable.TileType, true);
        AreaManager<GenericArea>.QueueResetArea(tileable.Position);
        // Floors also queue resets of InternationalArea and ZoneArea.
        if (tileable.TileType == Enums.TileType.Floor)
        {
            AreaManager<InternationalArea>.QueueResetArea(tileable.Position);
            AreaManager<ZoneArea>.QueueResetArea(tileable.Position);
        }
    }

    public void ExecuteAction<T>(T item, Action<T> action)
    {
        action(item);
    }

    public void ExecuteActionOnTile(Vector4 pos, Action<ITileable> action)
    {
        if (TryGetTileable(pos, out ITileable tile))
        {
            ExecuteAction(tile, action);
        }
    }

    /// <summary>
    /// Skipped tiles add nothing to the lists built here. Planned tiles are removed only together
    /// with a Planned buildable. Built floors under simulation are queued as one Deconstruct job
    /// per 4x4 cell. Everything else goes through TryRemove.
    /// </summary>
    public void RemoveTileables(List<ITileable> listToRemove, bool forceUpdateTileMerge = false)
    {
        List<Vector3> posNeedingAreaReset = new List<Vector3>();
        List<Enums.TileType> tileTypeRemoved = new List<Enums.TileType>();
        HashSet<Vector4> allSimulatePositions = new HashSet<Vector4>();
        // Passed by reference to IsLegalWorldPosition; its content is not read here.
        string errorString = "";
        for (int i = 0; i < listToRemove.Count; i++)
        {
            ITileable tileable = listToRemove[i];

            // Null entries and positions rejected by IsLegalWorldPosition are skipped. The last
            // argument is true only for fences.
            if (tileable != null && GridController.Instance.IsLegalWorldPosition(new Vector3[] { tileable.Position }, ref errorString, tileable.TileType == Enums.TileType.Fence))
            {
                if (tileable.AffectsArea)
                {
                    posNeedingAreaReset.Add(tileable.Position);
                }

                tileTypeRemoved.AddIfNotContains(tileable.TileType);
                if (tileable.IsPlanned)
                {
                    // A planned non-floor tile with no Planned buildable at its exact position is
                    // left in place.
                    if (TryGetBuildableTile(tileable.Position, out IBuildable builable) && builable.BuildStatus == Enums.ConstructionType.Planned)
                    {
                        RemoveBuildableTile(builable);
                        TryRemove(tileable);
                    }

                    if (tileable.TileType == Enums.TileType.Floor)
                    {
                        // A planned floor whose 4x4 centre holds a Planned buildable has that
                        // buildable removed along with all 16 tiles of the cell.
                        if (TryGetCenterBuildalbeTile(tileable.Position, out IBuildable build) && build.BuildStatus == Enums.ConstructionType.Planned)
                        {
                            RemoveBuildableTile(build);

                            if (tileable.TileType == Enums.TileType.Floor)
                            {
                                Vector3[] fullTilePos = GetFullGridPositions(GetCenterPosition(tileable.Position), 4);

                                for (int j = 0; j < fullTilePos.Length; j++)
                                {
                                    ExecuteActionOnTile(fullTilePos[j], tile => TryRemove(tile));
                                }
                            }
                            else
                            {
                                TryRemove(tileable);
                            }
                        }
                    }
                }
                else if (ConstructionController.Instance.simulateConstruction)
                {
                    if (tileable.TileType == Enums.TileType.Floor)
                    {
                        // The cell centre plus the tile's WLayer dedupes jobs: cells (3, 3) and
                        // (6, 6) both map to centre (4.5, 4.5), so only one 4x4 Deconstruct job of
                        // size 4 is queued.
                        Vector4 centerPos = GetCenterPosition(tileable.Position).SetW(tileable.WLayer);
                        if (!allSimulatePositions.Contains(centerPos))
                        {
                            ConstructionController.Instance.AddTileForConstruction(Enums.ConstructionOperation.Deconstruct, centerPos, 4f, true);
                            allSimulatePositions.Add(centerPos);
                        }
                    }
                    else
                    {
                        TryRemove(tileable);
                    }
                }
                else
                {
                    TryRemove(tileable);
                }
            }
        }

        if (!ConstructionController.Instance.simulateConstruction)
        {
            // DIRTY FIX TO REFRESH WALL GRAPH
            if (tileTypeRemoved.Contains(Enums.TileType.Wall))
            {
                AreaManager<GenericArea>.ResetArea(posNeedingAreaReset.ToArray());
                AreaManager<GenericArea>.UpdateZoneArea(posNeedingAreaReset.ToArray());
            }
        }

        // Skipped when the list is empty. For each removed type, builders are updated instantly
        // and the tiles merged straight away.
        if (forceUpdateTileMerge && listToRemove.Count > 0)
        {
            for (int i = 0; i < tileTypeRemoved.Count; i++)
            {
                TileBuilderManager.Instance.ScheduleBuilderUpdate(tileTypeRemoved[i], true);
                TileMerger.MergeTileablesByType(tileTypeRemoved[i]);
            }
        }
    }

    public void UpdateAllTileables()
    {
        for (int i = 0; i < tileables.Length; i++)
        {
            tileables.array[i].UpdateTile();
        }
    }

    /// <summary>
    /// Walks from the end and instantly removes each wall with no Floor tile at its position with
    /// SetW(0f) applied.
    /// </summary>
    public void ValidateWalls()
    {
        for (int i = tileables.Length - 1; i >= 0; i--)
        {
            if (tileables.array[i].TileType == Enums.TileType.Wall)
            {
                if (!ContainsTileable(tileables.array[i].Position.SetW(0f), Enums.TileType.Floor))
                {
                    TryRemove(tileables.array[i], true);
                }
            }
        }
    }

    /// <summary>
    /// Uses 4-unit cells whose centres sit at 0.5 + 4k; z is kept. For example, x = 5 gives ceil(7
    /// / 4) = 2, so (2 − 1) × 4 + 0.5 = 4.5. Both x = 2 and x = −3 give 0.5, because results below
    /// 1 are clamped.
    /// </summary>
    public static Vector3 GetCenterPosition(Vector3 pos)
    {
        int snapSize = 4 / 2;

        int tileX = Mathf.Max(Mathf.CeilToInt((pos.x + snapSize) / 4f), 1);
        int tileY = Mathf.Max(Mathf.CeilToInt((pos.y + snapSize) / 4f), 1);
        return new Vector3(((tileX - 1) * 4) + 0.5f, ((tileY - 1) * 4) + 0.5f, pos.z);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool ContainsTileable(Vector4 pos)
    {
        return tileablesByPosition.ContainsKey(pos);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool ContainsBuildable(Vector4 pos)
    {
        return buildablesByPosition.ContainsKey(pos);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool ContainsTileable(Vector4 pos, Enums.TileType tileType)
    {
        return TryGetTileable(pos, out ITileable tileable) && tileable.TileType == tileType;
    }

    /// <summary>
    /// Removes the entry keyed by the buildable's Position and also takes it out of
    /// TileRenderManager.
    /// </summary>
    public void RemoveBuildableTile(IBuildable buildableTile)
    {
        buildablesByPosition.Remove(buildableTile.Position);
        TileRenderManager.Instance.RemoveBuildableTile(buildableTile);
    }

    public void RemoveBuildableTile(Vector4 buildableTilePosition)
    {
        if (TryGetBuildableTile(buildableTilePosition, out IBuildable buildableTile))
        {
            RemoveBuildableTile(buildableTile);
        }
    }

    #region Utils

    /// <summary>
    /// Steps one unit from centre − 1.5 on x and y, x-major, with z from centrePos. A centre of
    /// (4.5, 4.5) with snapSize 4 yields x and y from 3 to 6, giving 16 positions.
    /// </summary>
    public static Vector3[] GetFullGridPositions(Vector3 centerPos, int snapSize)
    {
        Vector3[] tilingPosition = new Vector3[snapSize * snapSize];
        Vector3 cornerPos = centerPos - (Vector3.one * 1.5f);

        int counter = 0;
        for (int i = 0; i < snapSize; i++)
        {
            for (int j = 0; j < snapSize; j++)
            {
                tilingPosition[counter] = new Vector3(cornerPos.x + i, cornerPos.y + j, centerPos.z);
                counter++;
            }
        }

        return tilingPosition;
    }

    #endregion
}
