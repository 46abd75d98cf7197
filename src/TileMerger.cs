/*
 * Merges neighbouring grid tiles of the same type into larger MergedTile rectangles. Each
 * rectangle is one GameObject cloned from a template built on first use under a shared "Tiles"
 * parent. Most entry points first destroy the existing blocks of the chosen types through
 * ClearTiles, then gather candidates (tileables from TiledObjectsManager, or GridManager person
 * nodes for zones) and pass them to MergeTiles. There, each unparented tile seeds a block that
 * grows edge by edge over free neighbours. Every block lives in the static mergedTiles array with
 * its index stored for removal, and the shouldMerge flags are set through SetSchedueledMergeStatus
 * and cleared by several of the merges.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;

public class TileMerger
{
    /// <summary>
    /// Limit for MaxSizeReached, compared against width times height in cells times offset, not
    /// against the cell count alone.
    /// </summary>
    private const int MAX_SIZE = 15876;

    private static Transform folder;
    private static GameObject prefab;
    /// <summary>
    /// Created on first access and reused; the template and every merged block are parented under
    /// it.
    /// </summary>
    private static Transform Folder
    {
        get
        {
            if(folder == null)
            {
                folder = new GameObject("Tiles").transform;
            }

            return folder;
        }
    }
    /// <summary>
    /// Built once on first access as a live scene object under Folder with MergedTile and
    /// SpriteRenderer and the renderer reference wired in, then used as the template that each
    /// block instantiates.
    /// </summary>
    private static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                GameObject go = new GameObject("Merged Tile", typeof(MergedTile), typeof(SpriteRenderer));
                go.transform.SetParent(Folder);
                go.GetComponent<MergedTile>().spriteRenderer = go.GetComponent<SpriteRenderer>();
                prefab = go;
            }
            return prefab;
        }
    }

    /// <summary>
    /// Every merged block currently alive; each MergedTile keeps the index returned by Add in
    /// tileMergerIndex so RemoveTile can drop it by index.
    /// </summary>
    public static DynamicSimpleArray<MergedTile> mergedTiles = new DynamicSimpleArray<MergedTile>(16);
    /// <summary>
    /// Per-type flags written by SetSchedueledMergeStatus; some merge methods reset the matching
    /// ones to false once those types are rebuilt.
    /// </summary>
    public static bool shouldMergeSecureZone = false;
    public static bool shouldMergeFloor = false;
    public static bool shouldMergeSidewalk = false;
    public static bool shouldMergeTarmac = false;
    public static bool shouldMergeFlowerBed = false;
    public static bool shouldMergeTaxiway = false;
    public static bool shouldMergeWalls = false;
    public static bool shouldMergeFence = false;
    public static bool shouldMergePond = false;
    public static bool shouldMergeInternationalZone = false;
    public static bool shouldMergeStaffZone = false;

    #region Merges
    /// <summary>
    /// Rebuilds everything: tile-based types first, then the secure, staff and international zones,
    /// and the terminal zone last.
    /// </summary>
    public static void AttemptMergeAll()
    {
        MergeAllTileables();
        MergeSecureZone();
        MergeSpecificZones(Enums.SpecificZoneType.StaffZone);
        MergeSpecificZones(Enums.SpecificZoneType.InternationalZone);
        MergeTerminal();
    }
    /// <summary>
    /// The type tests run in order, so an object matching several, such as one that is both
    /// ITileSource and ITileable, takes only the first branch. A specific zone rebuilds staff and
    /// international zones; a generic zone rebuilds secure and international zones.
    /// </summary>
    public static void MergeByPlaceableObject(PlaceableObject plo)
    {
        if (plo is ITileSource tileSource)
        {
            MergeTileables(tileSource.TileType);
        }
        else if (plo is SpecificZone specificZone)
        {
            MergeSpecificZones(Enums.SpecificZoneType.StaffZone);
            MergeSpecificZones(Enums.SpecificZoneType.InternationalZone);
        }
        else if (plo is GenericZone genericZone)
        {
            MergeSecureZone();
            MergeSpecificZones(Enums.SpecificZoneType.InternationalZone);
        }
        else if (plo is ITileable tileable)
        {
            MergeTileablesByType(tileable.TileType);
        }
    }

    public static void MergeAllTileables()
    {
        // Types whose blocks are destroyed here and whose flags are cleared at the end; zone types
        // and the terminal zone are left alone.
        Enums.TileType[] clearTiles = new Enums.TileType[]
        {
            Enums.TileType.Sidewalk,
            Enums.TileType.FlowerBed,
            Enums.TileType.Tarmac,
            Enums.TileType.Taxiway,
            Enums.TileType.Floor,
            Enums.TileType.Wall,
            Enums.TileType.Fence,
            Enums.TileType.Pond
        };

        ClearTiles(clearTiles);
        // The ?. lets this run when no UIController instance exists.
        Singleton<UIController>.Instance?.ShowHideZones();
        FloorManager.UpdateSubscribedObjects();

        // Each non-null tileable that reports ShouldMerge seeds a block directly, without the
        // reset pass that the array overload of MergeTiles runs first.
        DynamicSimpleArray<ITileable> objects = Singleton<TiledObjectsManager>.Instance.tileables;
        for (int i = 0; i < objects.Length; i++)
        {
            ITileable tileable = objects.array[i];
            if (tileable == null) continue;

            if (tileable.ShouldMerge())
            {
                MergeTiles(tileable.Position, tileable, tileable.SnapSize);
            }
        }
        for (int i = 0; i < clearTiles.Length; i++)
        {
            SetSchedueledMergeStatus(clearTiles[i], false);
        }
    }
    /// <summary>
    /// Clears and rebuilds the given types from every registered tileable but, unlike
    /// MergeTileablesByType, does not touch their flags.
    /// </summary>
    public static void MergeTileables(params Enums.TileType[] tileType)
    {
        ClearTiles(tileType);

        MergeTiles(Singleton<TiledObjectsManager>.Instance.tileables.ToArray(), tileType);
    }
    public static void MergeTileablesByType(Enums.TileType tileType)
    {
        ClearTiles(tileType);
        MergeTiles(Singleton<TiledObjectsManager>.Instance.tileables.ToArray(), tileType);
        SetSchedueledMergeStatus(tileType, false);
    }
    public static void MergeTerminal()
    {
        ClearTiles(Enums.TileType.TerminalZone);
        // Built from person nodes rather than from TiledObjectsManager; SetSchedueledMergeStatus
        // has no flag for this type, so nothing is reset afterwards.
        MergeTiles(GridManager.GetPersonNodesWithTerminal().ToArray(), Enums.TileType.TerminalZone);
    }
    public static void MergeSpecificZones(Enums.SpecificZoneType specificZoneType)
    {
        // Any SpecificZoneType other than these two falls through, and nothing is cleared or
        // merged.
        switch(specificZoneType)
        {
            case Enums.SpecificZoneType.StaffZone:
                ClearTiles(Enums.TileType.StaffZone);
                MergeTiles(GridManager.GetPersonNodesBySpecificZoneType(specificZoneType).ToArray(), Enums.TileType.StaffZone);
                break;
            case Enums.SpecificZoneType.InternationalZone:
                ClearTiles(Enums.TileType.InternationalZone);
                MergeTiles(GridManager.GetPersonNodesBySpecificZoneType(specificZoneType).ToArray(), Enums.TileType.InternationalZone);
                break;
        }
    }
    public static void MergeSecureZone()
    {
        ClearTiles(Enums.TileType.SecureZone);
        MergeTiles(GridManager.GetPersonNodesByGenericZoneType(Enums.GenericZoneType.SecureZone).ToArray(), Enums.TileType.SecureZone);
        shouldMergeSecureZone = false;
    }

    #region Merge Schedule
    /// <summary>
    /// TerminalZone and any type without a case are ignored, so calling this for them changes
    /// nothing.
    /// </summary>
    public static void SetSchedueledMergeStatus(Enums.TileType tileType, bool value)
    {
        switch (tileType)
        {
            case Enums.TileType.Floor:
                shouldMergeFloor = value;
                break;
            case Enums.TileType.SecureZone:
                shouldMergeSecureZone = value;
                break;
            case Enums.TileType.Taxiway:
                shouldMergeTaxiway = value;
                break;
            case Enums.TileType.Sidewalk:
                shouldMergeSidewalk = value;
                break;
            case Enums.TileType.Tarmac:
                shouldMergeTarmac = value;
                break;
            case Enums.TileType.FlowerBed:
                shouldMergeFlowerBed = value;
                break;
            case Enums.TileType.Wall:
                shouldMergeWalls = value;
                break;
            case Enums.TileType.Fence:
                shouldMergeFence = value;
                break;
            case Enums.TileType.Pond:
                shouldMergePond = value;
                break;
            case Enums.TileType.StaffZone:
                shouldMergeStaffZone = value;
                break;
            case Enums.TileType.InternationalZone:
                shouldMergeInternationalZone = value;
                break;
            case Enums.TileType.TerminalZone:
            default:
                break;
        }
    }
    #endregion
    #region Set Color
    public static void SetZoneColor()
    {
        // Reads the field rather than the Folder property, so no folder is created when no merge
        // has run yet.
        if (folder == null) return;

        // The true argument includes inactive children, so blocks hidden by ShowHideTileType also
        // receive the new opacity.
        MergedTile[] mergedTiles = folder.GetComponentsInChildren<MergedTile>(true);
        for (int i = 0; i < mergedTiles.Length; i++)
        {
            MergedTile mergedTile = mergedTiles[i];
            if (mergedTile.TileType == Enums.TileType.SecureZone ||
                mergedTile.TileType == Enums.TileType.InternationalZone ||
                mergedTile.TileType == Enums.TileType.StaffZone)
            {
                // Only the three zone types take GameSettingManager.ZoneOpacity; other types keep
                // their colour.
                mergedTile.SetColor(mergedTile.Color.Opacity(GameSettingManager.ZoneOpacity));
            }
        }
    }
    #endregion

    #region Utils
    private static void ClearTiles(params Enums.TileType[] tileTypes)
    {
        // Walks from the end because RemoveTile drops entries from mergedTiles during the loop;
        // the inner break stops at the first matching type so each block is removed once.
        for (int i = mergedTiles.Length - 1; i >= 0; i--)
        {
            MergedTile tile = mergedTiles.array[i];

            for (int a = 0; a < tileTypes.Length; a++)
            {
                if(tileTypes[a] == tile.TileType)
                {
                    RemoveTile(tile);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Only unsubscribes each block from FloorManager and empties mergedTiles; no Destroy call is
    /// made here.
    /// </summary>
    public static void ClearMergedTiles()
    {
        for (int i = 0; i < mergedTiles.Length; i++)
        {
            FloorManager.UnSubscribe(mergedTiles.array[i].floorManagerIndex);
        }
        mergedTiles.Clear();
    }

    /// <summary>
    /// Unsubscribes from FloorManager, removes the entry at the stored tileMergerIndex, then
    /// destroys the GameObject, which Unity carries out at the end of the frame.
    /// </summary>
    private static void RemoveTile(MergedTile tile)
    {
        FloorManager.UnSubscribe(tile.floorManagerIndex);
        mergedTiles.Remove(tile.tileMergerIndex);
        Object.Destroy(tile.gameObject);
    }
    public static void ShowHideTileType(Enums.TileType tileType, bool value)
    {
        for (int i = 0; i < mergedTiles.Length; i++)
        {
            MergedTile mergedTile = mergedTiles.array[i];

            // Asking for any one zone type shows or hides blocks of all three zone types together;
            // every other type affects only blocks of exactly that type.
            switch (tileType)
            {
                case Enums.TileType.SecureZone:
                case Enums.TileType.StaffZone:
                case Enums.TileType.InternationalZone:
                    if (mergedTile.TileType != Enums.TileType.SecureZone && mergedTile.TileType != Enums.TileType.StaffZone && mergedTile.TileType != Enums.TileType.InternationalZone) continue;
                    Utils.AttemptEnableDisableGameObject(mergedTile.gameObject, value);
                    continue;
                default:
                    if (mergedTile.TileType != tileType) continue;
                    Utils.AttemptEnableDisableGameObject(mergedTile.gameObject, value);
                    continue;
            }
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// Rebuilds only the blocks near a placed area instead of the whole type. It finds same-type
    /// tiles in the area and one step around it, collects every member of the blocks they belong
    /// to, destroys those blocks, and merges the collected tiles again.
    /// </summary>
    public static void MergeSurroundingTiles(Vector3[] positions, ITileSource tileSource)
    {
        Vector2 tileSize = Vector2.one;
        Vector3 pos = positions[0];
        // Floor always steps by 1, whatever its SnapSize.
        int snapSize = tileSource.TileType == Enums.TileType.Floor ? 1 : (int)tileSource.SnapSize;

        if (positions.Length > 1)
        {
            // positions[0] is taken as the far corner and the last entry as the near one. With
            // snap 1, (5,5) and (2,2) give a size of (4,4). With snap 4, (9,9) and (2,2) give
            // (2,2) blocks.
            int lastIndex = positions.Length - 1;

            // Get single tiles occupied area 
            tileSize = (positions[0] - positions[lastIndex] + Vector3.one) / snapSize;

            // Get north west corner
            if (snapSize == 4)
            {
                // With snap 4 the start moves 1.5 along x and y, so (2,2) becomes (3.5,3.5), the
                // midpoint of cells 2 to 5.
                pos = positions[lastIndex] + new Vector3(1.5f, 1.5f, 0);
            }
            else
            {
                pos = positions[lastIndex];
            }
        }

        // Merge all nearby blocks
        List<MergedTile> merges = new List<MergedTile>();
        List<ITileable> mergeTiles = new List<ITileable>();

        // x and y run from -1 up to the size inclusive, adding a one-step ring around the area; a
        // 1 by 1 area makes 3 by 3 = 9 lookups. The w component carries the source's WLayer, so
        // only tiles on that layer match.
        for (int x = -1; x < tileSize.x + 1; x++)
        {
            for (int y = -1; y < tileSize.y + 1; y++)
            {
                Vector4 coord = new Vector4(pos.x + x * snapSize, pos.y + y * snapSize, pos.z, tileSource.WLayer);

                if (Singleton<TiledObjectsManager>.Instance.TryGetTileable(coord, out var tile))
                {
                    if (tile.TileType != tileSource.TileType) continue;
                    mergeTiles.Add(tile);

                    if (tile.HasTileParent())
                    {
                        merges.AddIfNotContains(tile.Parent);
                    }
                }
            }
        }

        // Pulls in every member of each touched block, including members outside the ring, so
        // whole blocks are re-merged after they are destroyed.
        DynamicSimpleArray<ITileable> objects = Singleton<TiledObjectsManager>.Instance.tileables;
        for (int i = 0; i < merges.Count; i++)
        {
            MergedTile t = merges[i];
            for (int j = 0; j < objects.Length; j++)
            {
                if (objects.array[j].Parent == t)
                {
                    mergeTiles.AddIfNotContains(objects.array[j]);
                }
            }
        }

        // Unmerge surrounding tiles
        for (int i = 0; i < merges.Count; i++)
        {
            // Blocks are destroyed only after their members are collected, because the collection
            // step finds members through their Parent reference.
            RemoveTile(merges[i]);
        }

        MergeTiles(mergeTiles.ToArray(), tileSource.TileType);
    }

    /// <summary>
    /// All matching tiles are reset in a separate pass before any block is built. Resetting inside
    /// the second loop would release tiles that a block seeded earlier in the same call had already
    /// claimed.
    /// </summary>
    private static void MergeTiles(ITileable[] tiles, params Enums.TileType[] tileType)
    {
        // Loop for resetting games object
        for (int i = 0; i < tiles.Length; i++)
        {
            for (int j = 0; j < tileType.Length; j++)
            {
                if (tiles[i].TileType == tileType[j])
                {
                    tiles[i].ResetTile();
                }
            }
        }

        // Loop for Merging sprites
        for (int i = 0; i < tiles.Length; i++)
        {
            ITileable t = tiles[i];

            if (t == null) continue;

            for (int j = 0; j < tileType.Length; j++)
            {
                // Tiles already claimed by an earlier block are skipped, so each tile seeds or
                // joins just one block per call.
                if (tileType[j] == t.TileType && !t.HasTileParent())
                {
                    MergeTiles(t.Position, t, t.SnapSize);
                    break;
                }
            }
        }

        // Refreshes zone visibility once the new blocks exist.
        Singleton<UIController>.Instance?.ShowHideZones();
    }
    /// <summary>
    /// Grows one rectangle from the seed. growth counts cells up and right and constrain counts
    /// cells down and left, both including the seed, so the block is constrain + growth - 1 cells
    /// on each axis. Each pass tries the top row, right column, bottom row and left column in that
    /// order. A fully matching edge extends its side; a single gap ends that side for good and
    /// releases the tiles the edge had claimed.
    /// </summary>
    private static void MergeTiles(Vector3 startPos, ITileable startObject, float offset)
    {
        if (startObject == null) return;

        //Set the original empty size 1x1 for the full, in which we will have a whole brick size
        Vector2 finalSize;
        Vector2 growth = Vector2.one;
        Vector2 constrain = Vector2.one;
        MergedTile mergedTile = Object.Instantiate(Prefab, Folder).GetComponent<MergedTile>();
        List<ITileable> mergeList = new List<ITileable>();

        // width holds the seed's tile type, and every neighbour lookup filters by it.
        Enums.TileType width = startObject.TileType;
        bool xConstrain = true;
        bool yConstrain = true;
        bool _xConstrain = true;
        bool _yConstrain = true;

        //Grow in every direction until no side can be extended
        while (xConstrain || yConstrain || _xConstrain || _yConstrain)
        {
            finalSize = (constrain + growth) - Vector2.one;
            // The size test runs before each edge rather than after it, so the last accepted row
            // or column can push the product past MAX_SIZE.
            if (MaxSizeReached(finalSize, offset)) break;

            if (xConstrain)
            {
                // One flag per cell of the candidate edge; flags start false, so any empty or
                // rejected position fails the whole edge.
                bool[] xCheck = new bool[(int)finalSize.x];
                mergeList.Clear();
                for (int i = 0; i < finalSize.x; i++)
                {
                    // Top row, one step above the current top, spanning the current width from its
                    // leftmost column. With seed (0,0), offset 1, constrain (1,1) and growth
                    // (1,1), it checks (0,1); success makes growth (1,2).
                    MergeTileAtPositions(new Vector3(startPos.x - (constrain.x - 1) * offset + offset * i, startPos.y + growth.y * offset, startObject.Floor), width, startObject, mergedTile, ref xCheck, i, mergeList);
                }

                for (int i = 0; i < xCheck.Length; i++)
                {
                    if (!xCheck[i])
                    {
                        xConstrain = false;
                        break;
                    }
                }

                if (xConstrain)
                {
                    growth += Vector2.up;
                }
                else
                {
                    // These tiles were already parented by MergeTileAtPositions, so they are reset
                    // to stay free for later blocks.
                    for (int i = 0; i < mergeList.Count; i++)
                    {
                        mergeList[i].ResetTile();
                    }
                }
            }

            finalSize = (constrain + growth) - Vector2.one;
            if (MaxSizeReached(finalSize, offset)) break;

            if (yConstrain)
            {
                bool[] yCheck = new bool[(int)finalSize.y];
                mergeList.Clear();
                for (int i = 0; i < finalSize.y; i++)
                {
                    // Right column. Continuing the example, growth (1,2) puts x at 1 and checks
                    // (1,0) and (1,1); success makes growth (2,2).
                    MergeTileAtPositions(new Vector3(startPos.x + growth.x * offset, startPos.y - (constrain.y - 1) * offset + offset * i, startObject.Floor), width, startObject, mergedTile, ref yCheck, i, mergeList);
                }
                for (int i = 0; i < yCheck.Length; i++)
                {
                    if (!yCheck[i])
                    {
                        yConstrain = false;
                        break;
                    }
                }

                if (yConstrain)
                {
                    growth += Vector2.right;
                }
                else
                {
                    for (int i = 0; i < mergeList.Count; i++)
                    {
                        mergeList[i].ResetTile();
                    }
                }
            }

            finalSize = (constrain + growth) - Vector2.one;
            if (MaxSizeReached(finalSize, offset)) break;

            if (_xConstrain)
            {
                bool[] _xCheck = new bool[(int)finalSize.x];
                mergeList.Clear();
                for (int i = 0; i < finalSize.x; i++)
                {
                    // Bottom row, constrain.y steps below the seed, across the current width.
                    MergeTileAtPositions(new Vector3(startPos.x - (constrain.x - 1) * offset + offset * i, startPos.y - constrain.y * offset, startObject.Floor), width, startObject, mergedTile, ref _xCheck, i, mergeList);
                }

                for (int i = 0; i < _xCheck.Length; i++)
                {
                    if (!_xCheck[i])
                    {
                        _xConstrain = false;
                        break;
                    }
                }

                if (_xConstrain)
                {
                    constrain += Vector2.up;
                }
                else
                {
                    for (int i = 0; i < mergeList.Count; i++)
                    {
                        mergeList[i].ResetTile();
                    }
                }
            }

            finalSize = (constrain + growth) - Vector2.one;
            if (MaxSizeReached(finalSize, offset)) break;
            if (_yConstrain)
            {
                bool[] _yCheck = new bool[(int)finalSize.y];
                mergeList.Clear();
                for (int i = 0; i < finalSize.y; i++)
                {
                    // Left column, constrain.x steps left of the seed, across the current height.
                    MergeTileAtPositions(new Vector3(startPos.x - constrain.x * offset, startPos.y - (constrain.y - 1) * offset + offset * i, startObject.Floor), width, startObject, mergedTile, ref _yCheck, i, mergeList);
                }
                for (int i = 0; i < _yCheck.Length; i++)
                {
                    if (!_yCheck[i])
                    {
                        _yConstrain = false;
                        break;
                    }
                }

                if (_yConstrain)
                {
                    constrain += Vector2.right;
                }
                else
                {
                    for (int i = 0; i < mergeList.Count; i++)
                    {
                        mergeList[i].ResetTile();
                    }
                }
            }
        }

        // Converts cells to world size: 3 by 2 cells with offset 4 give (12, 8).
        finalSize = (constrain + growth - Vector2.one) * offset;

        // The seed is parented only here, since no edge check ever covers its own cell.
        startObject.SetTileParent(mergedTile);

        // Centre of the rectangle. With growth (3,1) and constrain (1,2), the block spans steps 0
        // to 2 on x and -1 to 0 on y from the seed, and the formula gives (1, -0.5) times offset.
        Vector3 newPos = new Vector3(startPos.x + (growth.x - constrain.x) * offset / 2, startPos.y + (growth.y - constrain.y) * offset / 2, startObject.ZPosition);
        mergedTile.transform.position = newPos;
        mergedTile.transform.localScale = Vector3.one;
        // Rotation and the ReverseSize choice come from the seed alone, after the rectangle has
        // been measured.
        mergedTile.transform.eulerAngles = new Vector3(0, 0, startObject.Rotation);

        if (startObject.ReverseSize)
        {
            finalSize = Utils.Reverse(finalSize);
        }

        mergedTile.SetTile(startObject, finalSize);
        // The returned index is what RemoveTile later passes to mergedTiles.Remove.
        mergedTile.tileMergerIndex = mergedTiles.Add(mergedTile);
    }

    #region Merge
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static bool MaxSizeReached(Vector2 finalSize, float offset)
    {
        // Example: offset 4 and a 10 by 10 block give 400, well under the limit.
        return finalSize.x * finalSize.y * offset >= MAX_SIZE;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void MergeTileAtPositions(Vector3 newPos, Enums.TileType objectType, ITileable startObject, MergedTile tile, ref bool[] canMerge, int index, List<ITileable> tileList)
    {
        // Looks for a tileable of the seed's type at the position, with W set to the seed's
        // WLayer. A tile already in a block or with different variations is rejected, and its flag
        // stays false.
        if (Singleton<BuildingController>.Instance.TryGetTileableAtPosition(newPos.SetW(startObject.WLayer), objectType, out var tileable))
        {
            if (tileable.HasTileParent() || !tileable.CompareVariations(startObject)) return;
            // The tile is claimed at once; if the edge as a whole fails, the caller resets it
            // through tileList.
            tileable.SetTileParent(tile);

            canMerge[index] = true;
            tileList.Add(tileable);
        }
    }
    #endregion
}
