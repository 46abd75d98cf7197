/*
 * Keeps registries of wall, roof, fence and pond builder pieces. Each piece is held in a list for
 * update passes and in a dictionary keyed by position for lookups and duplicate checks. Callers
 * create and remove pieces through the Create/Remove methods and request refreshes either at once
 * or by raising one of the shouldUpdate flags. A coroutine started in Start waits for the save
 * load to finish and then polls those flags every frame. For each raised flag it waits one
 * real-time second, runs that kind's update pass and, for walls, fences and ponds, marks the tile
 * type for merging. Ponds reuse WallBuilder but live in their own collections.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class TileBuilderManager : Singleton<TileBuilderManager>
{
    /// <summary>
    /// This list and wallBuildersByPosition are kept in step: creation adds to both and removal
    /// takes from both. The list drives ordered update passes and the dictionary gives
    /// constant-time position checks.
    /// </summary>
    private readonly List<WallBuilder> wallBuilders = new List<WallBuilder>();

    private readonly Dictionary<Vector3, WallBuilder> wallBuildersByPosition = new Dictionary<Vector3, WallBuilder>();

    private readonly List<RoofBuilder> roofBuilders = new List<RoofBuilder>();

    private readonly Dictionary<Vector3, RoofBuilder> roofBuildersByPosition = new Dictionary<Vector3, RoofBuilder>();

    [HideInInspector]
    public bool shouldUpdateWalls = false;

    [HideInInspector]
    public bool shouldUpdateRoofs = false;

    private readonly List<FenceBuilder> fenceBuilders = new List<FenceBuilder>();

    [HideInInspector]
    public bool shouldUpdateFences = false;

    private readonly Dictionary<Vector3, FenceBuilder> fenceBuildersByPosition = new Dictionary<Vector3, FenceBuilder>();

    private readonly List<WallBuilder> pondBuilders = new List<WallBuilder>();

    [HideInInspector]
    public bool shouldUpdatePonds = false;

    private readonly Dictionary<Vector3, WallBuilder> pondBuildersByPosition = new Dictionary<Vector3, WallBuilder>();

    /// <summary>
    /// Static, so it is reached through the type rather than the instance; it exists once this
    /// manager's Awake has run.
    /// </summary>
    public static MaterialPropertyBlock roofPropertyBlock;

    private void Awake()
    {
        base.Awake();
        roofPropertyBlock = new MaterialPropertyBlock();
    }

    private void Start()
    {
        StartCoroutine(UpdateBuilders());
    }

    /// <summary>
    /// Nothing is updated until SaveLoadGameDataController.loadComplete is true. After that the
    /// four flags are checked in a fixed order: walls, roofs, fences, ponds. Each raised flag costs
    /// a one-second WaitForSecondsRealtime, which ignores Time.timeScale and so also elapses while
    /// the game is paused. Because a flag is cleared only after its pass, any number of requests
    /// made before then collapse into one update.
    /// </summary>
    private IEnumerator UpdateBuilders()
    {

        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }

        while (true)
        {
            if (shouldUpdateWalls)
            {
                yield return new WaitForSecondsRealtime(1.0f);
                UpdateAllWalls();
                TileMerger.SetSchedueledMergeStatus(Enums.TileType.Wall, true);
                shouldUpdateWalls = false;
            }

            if (shouldUpdateRoofs)
            {
                yield return new WaitForSecondsRealtime(1.0f);
                // Roofs get no SetSchedueledMergeStatus call, unlike the other three kinds.
                UpdateAllRoofs();
                shouldUpdateRoofs = false;
            }

            if (shouldUpdateFences)
            {
                yield return new WaitForSecondsRealtime(1.0f);
                UpdateAllFences();
                TileMerger.SetSchedueledMergeStatus(Enums.TileType.Fence, true);
                shouldUpdateFences = false;
            }

            if (shouldUpdatePonds)
            {
                yield return new WaitForSecondsRealtime(1.0f);
                UpdateAllPonds();
                TileMerger.SetSchedueledMergeStatus(Enums.TileType.Pond, true);
                shouldUpdatePonds = false;
            }

            // Yields once per iteration, so with no flag raised the loop costs four checks a
            // frame.
            yield return null;
        }
    }

    /// <summary>
    /// Runs all four passes immediately, without the delay and without marking any tile type for
    /// merging.
    /// </summary>
    public void UpdateAll()
    {
        UpdateAllRoofs();
        UpdateAllWalls();
        UpdateAllFences();
        UpdateAllPonds();
    }

    /// <summary>
    /// With instantUpdate the pass runs now and skips the merge scheduling that the coroutine does;
    /// otherwise only the flag is raised. Tile types other than Fence, Wall and Pond, roofs
    /// included, fall through and do nothing.
    /// </summary>
    public void ScheduleBuilderUpdate(Enums.TileType tileType, bool instantUpdate = false)
    {
        switch (tileType)
        {
            case Enums.TileType.Fence:
                if (instantUpdate)
                {
                    UpdateAllFences();
                }
                else
                {
                    shouldUpdateFences = true;
                }
                break;
            case Enums.TileType.Wall:
                if (instantUpdate)
                {
                    UpdateAllWalls();
                }
                else
                {
                    shouldUpdateWalls = true;
                }
                break;
            case Enums.TileType.Pond:
                if (instantUpdate)
                {
                    UpdateAllPonds();
                }
                else
                {
                    shouldUpdatePonds = true;
                }
                break;
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool ContainsRoof(Vector3 position)
    {
        return roofBuildersByPosition.ContainsKey(position);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void CreateRoofBuilder(Vector3 position, float zPosition, int floor)
    {
        if (!ContainsRoof(position))
        {
            RoofBuilder roofPiece = Instantiate(SingletonNonDestroy<DataPlaceholderStructures>.Instance.roofPrefab, BuildingController.Instance.transform).GetComponent<RoofBuilder>();
            roofPiece.Initialize(position.SetZ(zPosition), floor);
            roofBuilders.Add(roofPiece);
            roofBuildersByPosition.Add(position, roofPiece);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void RemoveRoofBuilder(Vector3 position)
    {
        if (roofBuildersByPosition.TryGetValue(position, out RoofBuilder roofBuilder))
        {
            roofBuilders.Remove(roofBuilder);
            roofBuildersByPosition.Remove(position);
            roofBuilder.Remove();
            Destroy(roofBuilder.gameObject);
            shouldUpdateRoofs = true;
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void UpdateAllRoofs()
    {
        for (int i = 0; i < roofBuilders.Count; i++)
        {
            roofBuilders[i].UpdatePiece();
        }

        FloorManager.UpdateSubscribedObjects();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool ContainsWall(Vector3 position)
    {
        return wallBuildersByPosition.ContainsKey(position);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void RemoveWallBuilder(WallBuilder wallBuilder)
    {
        wallBuilders.Remove(wallBuilder);
        wallBuildersByPosition.Remove(wallBuilder.Position);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public WallBuilder CreateWallBuilder(Vector3 position, float offset)
    {
        WallBuilder wallPiece = new WallBuilder(position, offset, ContainsWall);
        if (!ContainsWall(position))
        {
            wallBuilders.Add(wallPiece);
            wallBuildersByPosition.Add(position, wallPiece);
        }

        return wallPiece;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void UpdateAllWalls()
    {
        for (int i = 0; i < wallBuilders.Count; i++)
        {
            wallBuilders[i].UpdatePiece();
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool ContainsFence(Vector3 position)
    {
        return fenceBuildersByPosition.ContainsKey(position);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public FenceBuilder CreateFenceBuilder(Vector4 position)
    {
        FenceBuilder fencePiece = new FenceBuilder(position);
        if (!ContainsFence(position))
        {
            fenceBuilders.Add(fencePiece);
            fenceBuildersByPosition.Add(position, fencePiece);
        }

        return fencePiece;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void RemoveFenceBuilder(FenceBuilder fenceBuilder)
    {
        fenceBuilders.Remove(fenceBuilder);
        fenceBuildersByPosition.Remove(fenceBuilder.Position);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void UpdateAllFences()
    {
        for (int i = 0; i < fenceBuilders.Count; i++)
        {
            fenceBuilders[i].UpdatePiece();
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool ContainsPond(Vector3 position)
    {
        return pondBuildersByPosition.ContainsKey(position);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public WallBuilder CreatePondBuilder(Vector3 position, float offset)
    {
        WallBuilder wallPiece = new WallBuilder(position, offset, ContainsPond);
        if (!ContainsPond(position))
        {
            pondBuilders.Add(wallPiece);
            pondBuildersByPosition.Add(position, wallPiece);
        }

        return wallPiece;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void RemovePondBuilder(WallBuilder pondBuilder)
    {
        pondBuilders.Remove(pondBuilder);
        pondBuildersByPosition.Remove(pondBuilder.Position);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void UpdateAllPonds()
    {
        for (int i = 0; i < pondBuilders.Count; i++)
        {
            pondBuilders[i].UpdatePiece();
        }
    }
}
