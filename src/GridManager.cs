/*
 * Keeps the walkable grid as one GridReferenceLayer per floor. Each layer is a flat array of
 * cells, and a cell is created only when a position is first looked up with creation allowed.
 * Positions are rounded to whole x, y and floor z, then checked against the world size and
 * FloorManager. The matching layer is fetched or added on the fly, so even a plain lookup on a new
 * valid floor adds an empty layer. CreateCustomSizeGrid has to run first, since it sets the size
 * that later layers are built with and drops old layers. The other methods fetch cells, their
 * PersonNode or placed objects, or sweep every layer to refresh walkability, zones, areas and
 * occupancy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Random = UnityEngine.Random;
using PersonNode = Nodes.PersonNode;
using GenericZoneType = Enums.GenericZoneType;
using SpecificZoneType = Enums.SpecificZoneType;
using CornerType = Enums.CornerType;

public static class GridManager
{
    public static Vector3 startPosition;
    public static Vector3 targetPosition;
    public static Vector3 currentWorldSize;

    public static readonly Vector3 defaultGrid = new Vector3(700f, 700f, 5f);
    public static readonly Vector3 defaultGridLarge = new Vector3(1050f, 700f, 5f);
    
    /// <summary>
    /// Set by CreateCustomSizeGrid. Every layer is allocated with the values current when it is
    /// first added, and all position checks compare against them.
    /// </summary>
    public static int worldSizeX = 0;
    public static int worldSizeY = 0;
    public static int worldSizeZ;
    
    /// <summary>
    /// Maps floor number to layer. mainGridLayersEnumerable holds the same layers in creation order
    /// for index loops, and TryAddNewGridLayer and Clear keep the two collections in step.
    /// </summary>
    public static Dictionary<int, GridReferenceLayer> mainGridLayers = new Dictionary<int, GridReferenceLayer>();
    public static DynamicNoRemoveArray<GridReferenceLayer> mainGridLayersEnumerable = new DynamicNoRemoveArray<GridReferenceLayer>(2);

    /// <summary>
    /// Uses integer division, so a 701-wide world centers at 350, not 350.5.
    /// </summary>
    public static Vector2 WorldCenter => new Vector2(worldSizeX / 2, worldSizeY / 2);
    
    /// <summary>
    /// Truncated: a 700 by 700 world gives sqrt(980000), about 989.95, returned as 989.
    /// </summary>
    public static int WorldDiagonal => (int) Math.Sqrt(Math.Pow(worldSizeX, 2) + Math.Pow(worldSizeY, 2));

    public static bool isFirstLoad = true;

    #region TagLayerIds

    public const string untaggedString = "Untagged";
    public const string unWalkableString = "UnWalkable";
    public const string walkableString = "Walkable";
    public const string staffZoneString = "StaffZone";
    public const string internationalZoneString = "InternationalZone";
    public const string secureZoneString = "SecureZone";
    public const string priorityZoneString = "PriorityZone";
    public const string openZoneString = "OpenZone";
    public const string restrictedZoneString = "RestrictedZone";

    #endregion
    
    /// <summary>
    /// Looked up on every access; Unity's NameToLayer returns -1 when no layer has that name.
    /// </summary>
    public static int UnWalkableLayer => LayerMask.NameToLayer(unWalkableString);
    public static int WalkableLayer => LayerMask.NameToLayer(walkableString);

    /// <summary>
    /// Set by CreateCustomSizeGrid; Clear does not reset it.
    /// </summary>
    public static bool GridIsCreated { get; private set; }

    /// <summary>
    /// The sizes must be stored before TryAddNewGridLayer, because the new floor-0 layer is
    /// allocated with them. Clear first removes any layers built for the old size. The z of
    /// worldSize is not read.
    /// </summary>
    public static void CreateCustomSizeGrid(Vector3 worldSize)
    {
        worldSizeX = (int) worldSize.x;
        worldSizeY = (int) worldSize.y;
        
        Clear();

        TryAddNewGridLayer(0);
        
        GridIsCreated = true;
    }

    /// <summary>
    /// Each position creates its cell if missing; positions outside the grid or on an invalid floor
    /// are skipped without notice.
    /// </summary>
    public static void UpdateWalkableStatusOnPositions(Vector3[] positions)
    {
        for (int i = 0; i < positions.Length; i++)
        {
            if (TryGetGridReferenceFromPosition(positions[i], out GridReference gridReference, true))
            {
                gridReference.UpdateWalkableStatus();
            }
        }
    }

    /// <summary>
    /// Same lookup and skipping as UpdateWalkableStatusOnPositions, but refreshes the zone instead.
    /// </summary>
    public static void UpdateZoneOnPositions(Vector3[] positions)
    {
        for (int i = 0; i < positions.Length; i++)
        {
            if (TryGetGridReferenceFromPosition(positions[i], out GridReference gridReference, true))
            {
                gridReference.UpdateZone();
            }
        }
    }

    /// <summary>
    /// Refreshes every existing cell's walkable status on all floors first. Tileables, areas and
    /// terminal objects are updated afterwards, so those passes run after the cells are refreshed.
    /// </summary>
    public static void UpdateFullGrid()
    {
        for (int i = 0; i < mainGridLayersEnumerable.Length; i++)
        {
            if (mainGridLayersEnumerable.array[i] != null)
            {
                mainGridLayersEnumerable.array[i].UpdateAllGridReferences();
            }
        }

        Singleton<TiledObjectsManager>.Instance.UpdateAllTileables();
        UpdateAllAreas();
        TerminalManager.UpdateAllTerminalObjects();
    }

    public static void UpdateAllAreas()
    {
        for (int i = 0; i < mainGridLayersEnumerable.Length; i++)
        {
            if (mainGridLayersEnumerable.array[i] != null)
            {
                mainGridLayersEnumerable.array[i].UpdateAllAreas();
            }
        }
    }

    /// <summary>
    /// Sets only MovementPenalty, not MovementPenaltyBi as SetPenalty does. It then refreshes
    /// walkability and zone of that one cell, creating the cell if needed.
    /// </summary>
    public static void UpdateGridAndSetPenaltyAtPosition(Vector3 position, int penalty)
    {
        if (TryGetGridReferenceFromPosition(position, out GridReference gridReference, true))
        {
            gridReference.personNode.MovementPenalty = penalty;
            gridReference.UpdateWalkableStatus();
            gridReference.UpdateZone();
        }
    }
    
    #region Grid Getters

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static bool IsValidGridPosition(int x, int y, int z)
    {
        // Strict bounds: column 0 and row 0 count as outside, so (0, 5) fails here while
        // IsValidGridPositionAlt accepts it.
        return x > 0 && x < worldSizeX && y > 0 && y < worldSizeY && FloorManager.IsValidFloor(z);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static bool IsValidGridPositionAlt(int x, int y, int z) => x >= 0 && x < worldSizeX && y >= 0 && y < worldSizeY && FloorManager.IsValidFloor(z);

    /// <summary>
    /// The casts truncate, while TryGetGridReferenceFromPosition rounds: x 0.6 fails here as 0, yet
    /// it rounds to cell 1 there.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsValidGridPosition(Vector3 position) => IsValidGridPosition((int) position.x, (int) position.y, (int) position.z);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsValidGridPositionAlt(Vector3 position) => IsValidGridPositionAlt((int) position.x, (int) position.y, (int) position.z);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool TryGetGridReferenceFromPosition(Vector3 position, out GridReference gridReference, bool createIfnull = false)
    {
        // Math.Round rounds halves to even by default, so 10.5 goes to cell 10 while 11.5 goes to
        // cell 12.
        int x = (int) Math.Round(position.x);
        int y = (int) Math.Round(position.y);
        int z = (int) Math.Round(position.z);
        if (IsValidGridPosition(x, y, z))
        {
            // Fetches or adds the layer for floor z even when createIfnull is false, so a read on
            // a new valid floor still leaves an empty layer behind.
            GridReferenceLayer layer = TryAddNewGridLayer(z);
            if (layer.TryGetGridReference(x, y, out gridReference))
            {
                return true;
            }

            // A missing cell is built only when createIfnull is set; otherwise the method falls
            // through and reports false.
            if (createIfnull)
            {
                gridReference = layer.CreateGrid(x, y, z);
                return true;
            }
        }
        gridReference = null;
        
        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static PersonNode GetPersonNodeFromPosition(Vector3 position)
    {
        if (TryGetGridReferenceFromPosition(position, out GridReference gridReference, true))
        {
            return gridReference.personNode;
        }
        
        return null;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool TryGetPersonNodeFromPosition(Vector3 position, out PersonNode node, bool createIfNull = true)
    {
        if (TryGetGridReferenceFromPosition(position, out GridReference gridReference, createIfNull))
        {
            node = gridReference.personNode;
            return true;
        }
        
        node = null;
        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static List<PersonNode> GetPersonNodesFromPositions(Vector3[] worldPositions)
    {
        // Invalid positions are skipped, so the list can be shorter than the input and its indices
        // need not line up with worldPositions.
        List<PersonNode> personNodes = new List<PersonNode>(worldPositions.Length);
        for (int i = 0; i < worldPositions.Length; i++)
        {
            if (TryGetGridReferenceFromPosition(worldPositions[i], out GridReference gridReference, true))
            {
                personNodes.Add(gridReference.personNode);
            }
        }
        
        return personNodes;
    }
    

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T GetStructureByTypeFromPosition<T>(Vector3 position) where T : PlaceableStructure
    {
        List<T> listOfT = GetListOfAllObjectsFromVector<T>(position);
        for (int i = 0; i < listOfT.Count; i++)
        {
            if (listOfT[i] is T t)
            {
                return t;
            }
        }

        return default;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool TryGetStructureByTypeFromPosition<T>(Vector3 position, out T result) where T : PlaceableStructure
    {
        List<T> listOfT = GetListOfAllObjectsFromVector<T>(position);
        for (int i = 0; i < listOfT.Count; i++)
        {
            if (listOfT[i] is T t)
            {
                result = t;
                return true;
            }
        }

        result = default;
        return false;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T GetItemByTypeFromPosition<T>(Vector3 position) where T : PlaceableItem
    {
        List<T> listOfT = GetListOfAllObjectsFromVector<T>(position);
        for (int i = 0; i < listOfT.Count; i++)
        {
            if (listOfT[i] is T t)
            {
                return t;
            }
        }

        return default;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static List<T> GetListOfAllObjectsFromVector<T>(Vector3 position) where T : PlaceableObject
    {
        if (TryGetGridReferenceFromPosition(position, out var gridRef))
        {
            return GetListOfAllObjectsFromGridReference<T>(gridRef);
        }
        
        return new List<T>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static List<T> GetListOfAllObjectsFromGridReference<T>(GridReference gridRef, bool instantiateIfNull = true) where T : PlaceableObject
    {
        // A null cell gives an empty list. When instantiateIfNull is false and information is
        // null, the method returns early without calling InstantiateList. Otherwise
        // InstantiateList runs before the loop reads information.
        List<T> listToReturn = new List<T>();
        if (gridRef != null)
        {
            if (gridRef.information == null && !instantiateIfNull)
            {
                return listToReturn;
            }
            gridRef.InstantiateList();
            for (int i = 0; i < gridRef.information.Length; i++)
            {
                var info = gridRef.information.array[i];
                // Entries whose CategoryObj is not a T, including null ones, are skipped.
                if (info.CategoryObj is T t)
                {
                    listToReturn.Add(t);
                }
            }
        }

        return listToReturn;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DynamicNoRemoveArray<T> GetArrayOfAllObjectsFromGridReference<T>(GridReference gridRef, bool instantiateIfNull = true) where T : PlaceableObject
    {
        // Same filter as the list version, collected into a DynamicNoRemoveArray that starts at
        // capacity 0.
        DynamicNoRemoveArray<T> array = new DynamicNoRemoveArray<T>(0);;
        if (gridRef != null)
        {
            if (gridRef.information == null && !instantiateIfNull)
            {
                return array;
            }
            
            gridRef.InstantiateList();
            for (int i = 0; i < gridRef.information.Length; i++)
            {
                var info = gridRef.information.array[i];
                if (info.CategoryObj is T t)
                {
                    array.Add(t);
                }
            }
        }

        return array;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static List<ITileable> GetPersonNodesByGenericZoneType(GenericZoneType genericZoneType)
    {
        List<ITileable> personNodes = new List<ITileable>();
        for (int i = 0; i < mainGridLayersEnumerable.Length; i++)
        {
            if (mainGridLayersEnumerable.array[i] != null)
            {
                personNodes.AddRange(mainGridLayersEnumerable.array[i].GetNodesByGenericZoneType(genericZoneType));
            }
        }

        return personNodes;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static List<ITileable> GetPersonNodesBySpecificZoneType(SpecificZoneType specificZoneType)
    {
        List<ITileable> personNodes = new List<ITileable>();
        for (int i = 0; i < mainGridLayersEnumerable.Length; i++)
        {
            if (mainGridLayersEnumerable.array[i] != null)
            {
                personNodes.AddRange(mainGridLayersEnumerable.array[i].GetNodesWithSpecificZoneType(specificZoneType));
            }
        }

        return personNodes;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static List<ITileable> GetPersonNodesWithTerminal()
    {
        List<ITileable> personNodes = new List<ITileable>();
        for (int i = 0; i < mainGridLayersEnumerable.Length; i++)
        {
            if (mainGridLayersEnumerable.array[i] != null)
            {
                personNodes.AddRange(mainGridLayersEnumerable.array[i].GetNodesWithTerminal());
            }
        }

        return personNodes;
    }

    #endregion
    
    
    #region Getters from PersonNode

    /// <summary>
    /// The startPosition parameter hides the static startPosition field throughout this method. The
    /// result falls back to the parameter when the sample is off-grid, unwalkable or outside the
    /// given permissions.
    /// </summary>
    public static Vector3 GetRandomWalkablePosition(Vector3 startPosition, PersonPermissions permissions, float distance)
    {
        // The random sample stays on the floor given by startPosition.z. The sampled cell is
        // created if it does not exist yet.
        PersonNode node = GetPersonNodeFromPosition(new Vector3(startPosition.x + Utils.RandomRangeF(-distance, distance), startPosition.y + Utils.RandomRangeF(-distance, distance), startPosition.z));
        
        Vector3 position = startPosition;

        if (node != null && node.isWalkable)
        {
            if (permissions.HasAccess(node.GenericZoneType, node.SpecificZoneType))
            {
                position = node.worldPosition;
            }
        }
        
        // Both the sample and the fallback are clamped to [2, size - 2]. In a 700-wide world a
        // node at x 699 becomes 698; z is left untouched.
        return new Vector3
        (
            Utils.Clamp(position.x, 2, worldSizeX - 2),
            Utils.Clamp(position.y, 2, worldSizeY - 2),
            position.z
        );
    }
    
    public static GenericZoneType GetGenericZoneTypeFromPosition(Vector3 position)
    {
        // The cell is created if missing, so GlobalZone comes back only for an off-grid or
        // invalid-floor position.
        if (!TryGetPersonNodeFromPosition(position, out PersonNode node))
        {
            return GenericZoneType.GlobalZone;
        }
        
        return node.GenericZoneType;
    }
    
    public static SpecificZoneType GetSpecificZoneTypeFromPosition(Vector3 position)
    {
        // As above, None is returned only when the position is off-grid or on an invalid floor.
        if (!TryGetPersonNodeFromPosition(position, out PersonNode node))
        {
            return SpecificZoneType.None;
        }
        
        return node.SpecificZoneType;
    }
    
    /// <summary>
    /// Splits the world into regions by x and y and returns the first region test that matches, so
    /// test order decides shared borders. Anything unmatched, such as a negative or off-world
    /// position, is Back.
    /// </summary>
    public static CornerType GetUnlockableZone(Vector3 position)
    {
        // Both values use integer division before becoming floats: a 700-high world gives sizeY
        // 350, and a 1050-wide world gives sizeX 350 here.
        float sizeY = worldSizeY / 2;
        float sizeX = worldSizeX / 3;
        
        // Normal worlds use a 2 by 2 split, with sizeX recomputed as half the width. Any other
        // size type takes the three-column branch below.
        if (Singleton<AirportController>.Instance.AirportData.worldSizeType == Enums.WorldSize.Normal)
        {
            sizeX = worldSizeX / 2;
            // With 700 by 700, sizeX and sizeY are 350: (100, 100) is Left, (100, 500) TopLeft,
            // (500, 500) Front and (500, 100) Center. A y of 349.5 passes both Left's and
            // TopLeft's y test, and Left wins by coming first.
            if (position.x >= 0 && position.x < worldSizeX - sizeX && position.y >= 0 && position.y < worldSizeY - sizeY)
            {
                return CornerType.Left;
            }

            if (position.x >= 0 && position.x < worldSizeX - sizeX && position.y > sizeY - 1 && position.y < worldSizeY)
            {
                return CornerType.TopLeft;
            }

            if (position.x > sizeX - 1 && position.x < worldSizeX && position.y > sizeY - 1 && position.y < worldSizeY)
            {
                return CornerType.Front;
            }

            if (position.x > sizeX - 1 && position.x < worldSizeX && position.y >= 0 && position.y < worldSizeY - sizeY)
            {
                return CornerType.Center;
            }
        }
        else
        {
            // With 1050 by 700, sizeX and sizeY are 350, giving columns [0, 350), [350, 700) and
            // 700 upward. So (500, 100) is Center, (900, 100) Right and (900, 500) TopRight.
            if (position.x >= sizeX && position.x < worldSizeX - sizeX && position.y >= 0 && position.y < worldSizeY - sizeY)
            {
                return CornerType.Center;
            }
            
            // Left covers y below 351, while TopLeft starts only above 350, so y 350.5 in the
            // first column is Left.
            if (position.x >= 0 && position.x < worldSizeX - sizeX*2 && position.y >= 0 && position.y < worldSizeY - sizeY + 1)
            {
                return CornerType.Left;
            }

            if (position.x >= 0 && position.x < worldSizeX - sizeX*2 && position.y > sizeY && position.y < worldSizeY)
            {
                return CornerType.TopLeft;
            }

            if (position.x >= sizeX && position.x < worldSizeX - sizeX && position.y > sizeY - 1 && position.y < worldSizeY)
            {
                return CornerType.Front;
            }

            if (position.x > sizeX*2 - 1 && position.x < worldSizeX && position.y > sizeY - 1 && position.y < worldSizeY)
            {
                return CornerType.TopRight;
            }

            if (position.x > sizeX*2 - 1 && position.x < worldSizeX && position.y >= 0 && position.y < worldSizeY - sizeY)
            {
                return CornerType.Right;
            }
        }
        
        return CornerType.Back;
    }

    #endregion
    
    
    #region Setters

    /// <summary>
    /// Writes both penalty fields but, unlike UpdateGridAndSetPenaltyAtPosition, does not refresh
    /// walkable status or zone. The cell is created if missing.
    /// </summary>
    public static void SetPenalty(Vector3 position, int penalty)
    {
        if (TryGetPersonNodeFromPosition(position, out PersonNode node))
        {
            node.MovementPenalty = penalty;
            node.MovementPenaltyBi = penalty;
        }
    }

    #endregion
    
    
    #region Management of scene inits

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static GridReferenceLayer TryAddNewGridLayer(int floor)
    {
        if (!mainGridLayers.TryGetValue(floor, out GridReferenceLayer layer))
        {
            layer = new GridReferenceLayer(worldSizeX, worldSizeY);
            mainGridLayers.Add(floor, layer);
            mainGridLayersEnumerable.Add(layer);
        }
        
        return layer;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void AddObjectToMainGrid(Vector3[] borders, int penalty, byte[] objectReferenceID)
    {
        for (int i = 0; i < borders.Length; i++)
        {
            if (IsValidGridPosition(borders[i]))
            {
                AddToMainGrid(borders[i], objectReferenceID, penalty);
            }
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void AddToMainGrid(Vector3 position, byte[] information, int penalty)
    {
        // Both checks must pass: the first truncates and the second rounds. In a 700-wide world, x
        // 699.6 passes the first as 699 but rounds to 700 and is not added.
        if (IsValidGridPosition(position) && TryGetGridReferenceFromPosition(position, out GridReference gridReference, true))
        {
            gridReference.AddToInformation(information, penalty);
        }
    }

    /// <summary>
    /// Calls ResetGridReference on each existing cell; the layers and cells themselves stay
    /// allocated.
    /// </summary>
    public static void ResetGrid()
    {
        for (int i = 0; i < mainGridLayersEnumerable.Length; i++)
        {
            if (mainGridLayersEnumerable.array[i] != null)
            {
                mainGridLayersEnumerable.array[i].ResetGrid();
            }
        }
    }

    /// <summary>
    /// Drops all layers, so the next lookup on any floor adds a fresh layer at the current size.
    /// GridIsCreated keeps its value.
    /// </summary>
    public static void Clear()
    {
        mainGridLayers.Clear();
        mainGridLayersEnumerable.Clear();
    }
    
    /// <summary>
    /// Marks the node of every existing cell on every floor as unoccupied.
    /// </summary>
    public static void UnoccupyAllPersonNodes()
    {
        for (int i = 0; i < mainGridLayersEnumerable.Length; i++)
        {
            if (mainGridLayersEnumerable.array[i] != null)
            {
                mainGridLayersEnumerable.array[i].SetAsUnoccupied();
            }
        }
    }

    #endregion
}

/// <summary>
/// One floor of the grid: a flat sizeX by sizeY array of cells, each slot null until CreateGrid
/// fills it. Slots are indexed by Utils.To1D from x, y and the row width; a 700 by 700 layer has
/// 490000 slots.
/// </summary>
public class GridReferenceLayer
{
    public readonly GridReference[] mainGrid;
    /// <summary>
    /// Only the row width is kept; the height matters only for the allocation.
    /// </summary>
    int sizeX;
    
    public GridReferenceLayer(int sizeX, int sizeY)
    {
        this.sizeX = sizeX;
        mainGrid = new GridReference[sizeX * sizeY];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public GridReference CreateGrid(int x, int y, int z)
    {
        // Replaces any cell already in that slot. The cell's position keeps the floor z, which the
        // layer itself does not store.
        GridReference gr = new GridReference(new Vector3(x, y, z));
        mainGrid[Utils.To1D(x, y, sizeX)] = gr;
        return gr;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool TryGetGridReference(int x, int y, out GridReference gridReference)
    {
        // No bounds check here; callers such as TryGetGridReferenceFromPosition validate x and y
        // before calling.
        gridReference = mainGrid[Utils.To1D(x, y, sizeX)];
        return gridReference != null;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void ResetGrid()
    {
        // Only existing cells are reset; empty slots stay null.
        for (int i = 0; i < mainGrid.Length; i++)
        {
            if (mainGrid[i] != null)
            {
                mainGrid[i].ResetGridReference();
            }
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SetAsUnoccupied()
    {
        for (int i = 0; i < mainGrid.Length; i++)
        {
            if (mainGrid[i] != null)
            {
                mainGrid[i].personNode.SetAsUnoccupied();
            }
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Unoccupy(byte[] referenceID, byte[] queueObjectReferenceID)
    {
        // Scans the whole array and passes both IDs on to every existing cell's node.
        for (int i = 0; i < mainGrid.Length; i++)
        {
            if (mainGrid[i] != null)
            {
                mainGrid[i].personNode.Unoccupy(referenceID, queueObjectReferenceID);
            }
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool HasGenericZoneType(GenericZoneType genericZoneType)
    {
        // Stops at the first cell found in that zone.
        for (int i = 0; i < mainGrid.Length; i++)
        {
            if (mainGrid[i]!= null && mainGrid[i].personNode.GenericZoneType == genericZoneType)
            {
                return true;
            }
        }

        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public List<ITileable> GetNodesByGenericZoneType(GenericZoneType genericZoneType)
    {
        List<ITileable> personNodes = new List<ITileable>();
        
        for (int i = 0; i < mainGrid.Length; i++)
        {
            if (mainGrid[i] != null && mainGrid[i].personNode.GenericZoneType == genericZoneType)
            {
                // Adds the node's GenericZoneNode rather than the PersonNode.
                personNodes.Add(mainGrid[i].personNode.GenericZoneNode);
            }
        }

        return personNodes;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public List<ITileable> GetNodesWithSpecificZoneType(SpecificZoneType specificZoneType)
    {
        List<ITileable> personNodes = new List<ITileable>();
        for (int i = 0; i < mainGrid.Length; i++)
        {
            if (mainGrid[i] != null && mainGrid[i].personNode.SpecificZoneType == specificZoneType)
            {
                personNodes.Add(mainGrid[i].personNode.SpecificZoneNode);
            }
        }

        return personNodes;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public List<ITileable> GetNodesWithTerminal()
    {
        List<ITileable> personNodes = new List<ITileable>();
        for (int i = 0; i < mainGrid.Length; i++)
        {
            if (mainGrid[i] != null && mainGrid[i].personNode.terminalNbr != 0)
            {
                personNodes.Add(mainGrid[i].personNode.TerminalNode);
            }
        }

        return personNodes;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void UpdateAllAreas()
    {
        for (int i = 0; i < mainGrid.Length; i++)
        {
            if (mainGrid[i] != null)
            {
                PersonNode node = mainGrid[i].personNode;
                // Each cell's node goes to the generic, zone and international area managers, in
                // that order.
                AreaManager<GenericArea>.UpdateAreaFromPersonNode(node);
                AreaManager<ZoneArea>.UpdateAreaFromPersonNode(node);
                AreaManager<InternationalArea>.UpdateAreaFromPersonNode(node);
            }
        }
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void UpdateAllGridReferences()
    {
        // Refreshes only walkable status; zones are left as they are.
        for (int i = 0; i < mainGrid.Length; i++)
        {
            if (mainGrid[i] != null)
            {
                mainGrid[i].UpdateWalkableStatus();
            }
        }
    }
}
