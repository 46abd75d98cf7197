/*
 * Models an elevator that spans up to five consecutive floors, tracked in one slot array where
 * each slot is empty, a stop, or a shaft the car passes through. Building or removing a floor
 * first changes that array, then updates grid occupancy and walkability on the floor's border
 * positions, wall connector builders, and person-node links. Stops are linked two ways:
 * FloorTransitionData records between every pair of stops, registered globally, and direct
 * teleport links from each stop to the nearest stop above (point A) and below (point B). The node
 * links are rebuilt by UpdateTransitionNodes, which also refreshes area data for the floor it is
 * given. A serializable companion stores the slot array so that loading can replay each floor's
 * build.
 */
using UnityEngine;
using System.Collections.Generic;
using Nodes;
using static Enums;
using TMPro;
using static Utils;

public class Elevator : PlaceableItem, IFloorTransition, IPlaceableObjectBuilderUpdate
{
    /// <summary>
    /// Slot states: Elevator floors get transition data and node links, Shaft floors only occupy
    /// the grid and draw a shaft wall, and None marks a floor the elevator does not reach.
    /// </summary>
    public enum ElevatorType
    {
        None,
        Elevator,
        Shaft
    }

    private SpriteRenderer elevatorShaftSprite;
    private SpriteRenderer elevatorCarSprite;
    private SpriteRenderer leftWall;
    private SpriteRenderer rightWall;
    private SpriteRenderer shaftWall;

    private Transform elevatorCar;

    /// <summary>
    /// Two corner transforms; every position set in this class spans the rectangle between index 0
    /// and index 1 at a given floor.
    /// </summary>
    public Transform[] buildingBorder;

    /// <summary>
    /// Records created by AddTransitionData; they are registered with GenericAreaManager and must
    /// be removed from it before being dropped from this list.
    /// </summary>
    private List<FloorTransitionData> transitionData;

    private Transform transitionPointA, transitionPointB;
    [HideInInspector]
    public ElevatorType[] elevatorTypes;

    public bool debugElevator;

    public FloorTransitionData TransitionData { get; set; }

    /// <summary>
    /// Resolves child renderers by fixed hierarchy paths, so renaming a child breaks this lookup;
    /// the shaft wall starts hidden and only ToggleSprite enables it on shaft floors.
    /// </summary>
    protected new void Awake()
    {
        base.Awake();
        elevatorTypes = new ElevatorType[5];
        elevatorCar = transform.Find("Sprite/ElevatorCar");
        transitionData = new List<FloorTransitionData>();
        transitionPointA = transform.Find("TransitionPointA");
        transitionPointB = transform.Find("TransitionPointB");
        elevatorShaftSprite = spriteTransform.Find("ElevatorShaft").GetComponent<SpriteRenderer>();
        leftWall = spriteTransform.Find("ElevatorShaft/LeftWall").GetComponent<SpriteRenderer>();
        rightWall = spriteTransform.Find("ElevatorShaft/RightWall").GetComponent<SpriteRenderer>();
        shaftWall = spriteTransform.Find("ShaftWall").GetComponent<SpriteRenderer>();
        shaftWall.enabled = false;
        elevatorCarSprite = elevatorCar.GetComponent<SpriteRenderer>();
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        // A fresh placement claims the item's floor and the floor above as stops, which is the
        // two-stop minimum that RemoveOnFloor protects; loaded items restore their slots in
        // SetObjectFromSerializer instead.
        if (!spawnFromSerializable)
        {
            TryBuildOnFloor(Floor, ElevatorType.Elevator, true);
            TryBuildOnFloor(Floor+1, ElevatorType.Elevator, true);
            ToggleWallConnectors(true, 0, 1);
            TileBuilderManager.Instance.shouldUpdateWalls = true;
        }
        base.ChangeToPlaced(setFolder);
    }

    public override void ChangeToBuilt(bool activateOnBuild)
    {
        base.ChangeToBuilt(activateOnBuild);
        for (int i = 0; i < elevatorTypes.Length; i++)
        {
            int index = i;
            // The item's own Floor is skipped here; walkability is refreshed only for the other
            // occupied floors.
            if (elevatorTypes[i] != ElevatorType.None && GetFloorByIndex(index) != Floor)
            {
                GridManager.UpdateWalkableStatusOnPositions(GetAllBorderPositionsAtFloor(GetFloorByIndex(index)));
            }
        }
    }

    public override bool CanBeRelocated(out string reason)
    {
        // Relocation is always refused, with an empty reason.
        reason = "";
        return false;
    }

    public override void Remove()
    {
        base.Remove();
        // Global records are dropped before the slot array is cleared, while transitionData still
        // lists them.
        for (int i = 0; i < transitionData.Count; i++)
        {
            GenericAreaManager.RemoveTransitionItem(transitionData[i]);
        }
        ResetTransitionNodes();
        // With every slot cleared to None, the loop below visits all five floors whether or not
        // they were occupied, and UpdateTransitionNodes finds no stops to link but still refreshes
        // areas on each floor.
        System.Array.Clear(elevatorTypes, 0, elevatorTypes.Length);
        for (int i = 0; i < elevatorTypes.Length; i++)
        {
            int index = i;
            Vector3[] positions = GetAllBorderPositionsAtFloor(GetFloorByIndex(index));          
            SingletonNonDestroy<GridController>.Instance.RemoveReferenceFromMainGrid(positions, ReferenceBytes);
            GridManager.UpdateWalkableStatusOnPositions(positions);
            UpdateTransitionNodes(GetFloorByIndex(index));
            ToggleWallConnectors(false, GetFloorByIndex(index));
            TileBuilderManager.Instance.shouldUpdateWalls = true;
        }
        for (int i = 0; i < transitionData.Count; i++)
        {
            transitionData[i].Remove();
            AreaManager<ZoneArea>.ValidateAreaFrom(transitionData[i].LowerNode);
        }
    }

    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        // The floor above the placement is the elevator's second stop, so its footprint must also
        // be free.
        Vector3[] allCeilingPositions = Utils.GetAllPositionsBetweenPositions(buildingBorder[0].position, buildingBorder[1].position, Floor + 1);
        
        // Transition-object rules are checked on the upper floor first; helperText then holds that
        // reason and base checks are skipped.
        if(!TransitionObjectIsLegal.IsLegalPosition(positionArray, ref helperText, buildingBorder, Floor + 1, ObjectName))
        {
            return false;
        }

        // Both the placement positions and the ceiling footprint must pass; helperText holds the
        // message of whichever check fails first.
        return base.IsLegalPosition(positionArray, ref helperText) && base.IsLegalPosition(allCeilingPositions, ref helperText);
    }

    public bool IsLegalAddFloor(ref string helperText, int floor, bool isShaft)
    {
        Vector3[] positionArray;
        if (isShaft)
        { 
            positionArray = Utils.GetAllPositionsBetweenPositions(buildingBorder[0].position, buildingBorder[1].position, Floor);
        }
        else
        {
            //Check for empty positions inside shaft frame && for empty shaft roof
            positionArray = Utils.GetAllPositionsBetweenPositions(buildingBorder[0].position, buildingBorder[1].position, Floor);
            if (!TransitionObjectIsLegal.IsLegalPosition(positionArray, ref helperText, buildingBorder, floor, ObjectName))
            { 
                return false; 
            }
        }

        //Then check all positions for the given floor;
        positionArray = Utils.GetAllPositionsBetweenPositions(buildingBorder[0].position, buildingBorder[1].position, floor);
        // Whatever the slot type, the footprint on the target floor itself must pass the base
        // placement rules.
        return base.IsLegalPosition(positionArray, ref helperText);
    }

    /// <summary>
    /// Wall builders per floor, two per floor for the right and left walls; keying by floor makes
    /// repeated toggles on the same floor harmless.
    /// </summary>
    Dictionary<int, WallBuilder[]> wallBuilders = new Dictionary<int, WallBuilder[]>();

    public void ToggleWallConnectors(bool value, params int[] floors)
    {
        for (int i = 0; i < floors.Length; i++)
        {
            int ii = floors[i];
            if (value)
            {
                // A floor that already has builders is left unchanged, so calling this twice does
                // not create duplicates.
                if (!wallBuilders.ContainsKey(ii))
                {
                    wallBuilders.Add(ii, new WallBuilder[]
                    {
                        TileBuilderManager.Instance.CreateWallBuilder(Utils.SetZ( Utils.RoundVectorToInt(rightWall.transform.position), ii), 1),
                        TileBuilderManager.Instance.CreateWallBuilder(Utils.SetZ(Utils.RoundVectorToInt(leftWall.transform.position), ii), 1)
                    });
                }
            }
            else
            {
                WallBuilder[] builders;
                if (wallBuilders.TryGetValue(ii, out builders))
                {
                    for (int j = 0; j < builders.Length; j++)
                    {
                        TileBuilderManager.Instance.RemoveWallBuilder(builders[j]);
                    }
                    // The key is removed so a later enable on this floor creates fresh builders.
                    wallBuilders.Remove(ii);
                }
            }
        }
    }

    public override bool CanBuildOnFloor(int floor)
    {
        // Only the upper bound is checked here; the lower bound is enforced by GetTypeByFloor and
        // ElevatorExistsOnFloor.
        return floor <= FloorManager.MAX_FLOOR;
    }

    /// <summary>
    /// Example: floor -1 maps to slot 1 and floor 2 to slot 4; GetFloorByIndex reverses this.
    /// </summary>
    public int GetIndexByFloor(int floor)
    {
        return floor + 2;
    }

    public int GetFloorByIndex(int index)
    {
        return index - 2;
    }

    public bool TryBuildOnFloor(int floor, ElevatorType type, bool updateGrid = true, bool fromSerializable = false)
    {
        int index = GetIndexByFloor(floor);
        // The extremes are read before the new slot is written, so they describe the elevator as
        // it was before this call.
        int lowestFloor = GetLowestFloor();
        int highestFloor = GetHighestFloor();
        // The slot is written before validation so that counts and extremes below include it;
        // every failure path resets it to None.
        elevatorTypes[index] = type;
        if (updateGrid)
        {
            string text = "";
            // Loaded data skips the legality check's veto, so a saved layout is rebuilt even if it
            // would no longer pass.
            if(!IsLegalAddFloor(ref text, floor, type == ElevatorType.Shaft) && !fromSerializable)
            {
                DialogPanel.Instance.ShowMessagePanel(text, false, TextAlignmentOptions.Center);
                elevatorTypes[index] = ElevatorType.None;
                return false;
            }
            if (type == ElevatorType.Elevator)
            {
                if (!fromSerializable)
                {
                    // The count already includes the new stop, so gap filling runs only when it is
                    // added to an existing run of at least two floors.
                    if (GetNbrOfFloors() > 2)
                    {
                        if (floor < lowestFloor)
                        {
                            // Example: stops at 0 and 1, adding -2: lowestFloor is 0, the loop
                            // visits 0 (already a stop) and -1 (None), and -1 is built as a Shaft
                            // by a recursive call so the span stays continuous.
                            for (int i = lowestFloor; i > floor; i--)
                            {
                                if (GetTypeByFloor(i) == ElevatorType.None)
                                {
                                    if (floor != i && !TryBuildOnFloor(i, ElevatorType.Shaft))
                                    {
                                        elevatorTypes[index] = ElevatorType.None;
                                        return false;
                                    }
                                }
                            }
                        }
                        else if (floor > highestFloor)
                        {
                            for (int i = highestFloor; i < floor; i++)
                            {
                                if (GetTypeByFloor(i) == ElevatorType.None)
                                {
                                    if (floor != i && !TryBuildOnFloor(i, ElevatorType.Shaft))
                                    {
                                        elevatorTypes[index] = ElevatorType.None;
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
                // Pairs the new stop with every other stop; each pair of stops gets one record,
                // created when the later of the two is added.
                AddTransitionData(floor);
            }
            Vector3[] positions = GetAllBorderPositionsAtFloor(floor);
           
            // The border positions are marked as occupied by this item's ReferenceBytes before
            // walkability is recalculated from them.
            GridManager.AddObjectToMainGrid(positions, boundary.penalty, ReferenceBytes);
            GridManager.UpdateWalkableStatusOnPositions(positions);

            ToggleWallConnectors(true, floor);
           
            TileBuilderManager.Instance.shouldUpdateWalls = true;
        }
        else if(type == ElevatorType.Shaft)
        {
            RemoveTransitionData(floor);
        }
        else if (type == ElevatorType.Elevator)
        {
            AddTransitionData(floor);
        }

        // A shaft without a grid update skips this, because RemoveTransitionData above already
        // called UpdateTransitionNodes for this floor.
        if(type != ElevatorType.Shaft || updateGrid)
        {
            UpdateTransitionNodes(floor);
        }

        // Visibility follows the floor currently shown, not the floor just built.
        ToggleSprite(ElevatorExistsOnFloor(FloorManager.currentFloor));
    
        return true;
    }

    public void RemoveOnFloor(int floor, bool updateGrid = true)
    {
        // An elevator with exactly two stops refuses to lose one and shows a localized message
        // instead.
        if(GetNbrByType(ElevatorType.Elevator) == 2)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("Elevator.cs.key.2"), false, TextAlignmentOptions.Center);
            return;
        }

        // Removing an end stop also removes the shafts next to it, up to the nearest non-shaft
        // floor. Example: -1 stop, 0 shaft, 1 stop, 2 stop; removing -1 removes floor 0
        // recursively, then stops at floor 1.
        if (floor == GetLowestFloor())
        {
            for (int i = floor + 1; i < GetHighestFloor(); i++)
            {
                if(GetTypeByFloor(i) != ElevatorType.Shaft)
                {
                    break;
                }
                RemoveOnFloor(i);
            }
        }
        else if (floor == GetHighestFloor())
        {
            for (int i = floor - 1; i > GetLowestFloor(); i--)
            {
                if (GetTypeByFloor(i) != ElevatorType.Shaft)
                {
                    break;
                }
                RemoveOnFloor(i);
            }
        }

        if (GetTypeByFloor(floor) == ElevatorType.Elevator)
        {
            RemoveTransitionData(floor);
        }
        // Links on every occupied floor are cleared here and rebuilt by UpdateTransitionNodes at
        // the end, after the slot is emptied.
        ResetTransitionNodes();
        elevatorTypes[GetIndexByFloor(floor)] = ElevatorType.None;
        ToggleWallConnectors(false, floor);
        TileBuilderManager.Instance.shouldUpdateWalls = true;
        Vector3[] positions = GetAllBorderPositionsAtFloor(floor);
        SingletonNonDestroy<GridController>.Instance.RemoveReferenceFromMainGrid(positions, ReferenceBytes);
        GridManager.UpdateWalkableStatusOnPositions(positions);
        // If the floor being removed is the item's anchor floor, the anchor moves to the new
        // lowest occupied floor.
        if (floor == Floor)
        {
            Floor = GetLowestFloor();
        }
        UpdateTransitionNodes(floor);
        ToggleSprite(ShouldShowOnFloor(FloorManager.currentFloor));
    }

    public void AddTransitionData(int floor)
    {
        for (int i = 0; i < elevatorTypes.Length; i++)
        {
            int index = i;
            // Only other stops are paired; shafts never get transition records.
            if (GetIndexByFloor(floor) != index && elevatorTypes[index] == ElevatorType.Elevator)
            {
                int toFloor = GetFloorByIndex(index);
                // Each record has an Up pair at point A and a Down pair at point B, and each pair
                // goes from the other stop's node to this floor's node.
                var ftd = new FloorTransitionData(this, new TransitionPair[]{
                new TransitionPair(
                    EscalatorDirection.Up,
                    GridManager.GetPersonNodeFromPosition(Utils.SetZ(transitionPointA.position, toFloor)),
                    GridManager.GetPersonNodeFromPosition(Utils.SetZ(transitionPointA.position, floor)),
                    TransitionType.Teleport,
                    TransitionItemType.Elevator
                    ),
                new TransitionPair(
                    EscalatorDirection.Down,
                    GridManager.GetPersonNodeFromPosition(Utils.SetZ(transitionPointB.position, toFloor)),
                    GridManager.GetPersonNodeFromPosition(Utils.SetZ(transitionPointB.position, floor)),
                    TransitionType.Teleport,
                    TransitionItemType.Elevator
                    )
                });
                transitionData.Add(ftd);
                GenericAreaManager.AddTransitionItem(ftd);
            }
        }
    }

    public void RemoveTransitionData(int floor)
    {
        // The list is walked backwards so RemoveAt does not shift entries that have not been
        // visited yet.
        for (int i = transitionData.Count - 1; i >= 0; i--)
        {
            var transition = transitionData[i];
            // A record is removed when any of its four nodes lies on the floor, so every pairing
            // with that stop goes.
            if (transition.transitionPair[0].transitionNodeLower.Floor == floor || 
                transition.transitionPair[0].transitionNodeUpper.Floor == floor ||
                transition.transitionPair[1].transitionNodeLower.Floor == floor ||
                transition.transitionPair[1].transitionNodeUpper.Floor == floor)
            {
                GenericAreaManager.SpecialRemoveTransitionItem(transition);
                transitionData.RemoveAt(i);
            }
        }
        // The floor's own A and B nodes are cleared directly, because the relinking below only
        // sets links on stops.
        GridManager.GetPersonNodeFromPosition(Utils.SetZ(transitionPointA.position, floor)).ResetTransitionNode();
        GridManager.GetPersonNodeFromPosition(Utils.SetZ(transitionPointB.position, floor)).ResetTransitionNode();
        UpdateTransitionNodes(floor);
    }

    private void ResetTransitionNodes()
    {
        for (int i = 0; i < elevatorTypes.Length; i++)
        {
            // Shaft floors are cleared too, since any occupied slot may hold a link from an
            // earlier layout.
            if(elevatorTypes[i] != ElevatorType.None)
            {
                GridManager.GetPersonNodeFromPosition(Utils.SetZ(transitionPointA.position, GetFloorByIndex(i))).ResetTransitionNode();
                GridManager.GetPersonNodeFromPosition(Utils.SetZ(transitionPointB.position, GetFloorByIndex(i))).ResetTransitionNode();
            }
        }
    }

    private void UpdateTransitionNodes(int updateFloor)
    {
        // First pass: each stop is linked at point A to the nearest stop above it, skipping
        // shafts. Example: stops at slots 1 and 3 with a shaft at 2 give a link from floor -1 to
        // floor 1.
        for (int i = 0; i < elevatorTypes.Length-1; i++)
        {
            if (elevatorTypes[i] == ElevatorType.Elevator)
            {
                int nextIndex = i + 1;
                // The scan stops at the array end, so a top stop with nothing above it is not
                // linked in this pass.
                while(elevatorTypes[nextIndex] != ElevatorType.Elevator)
                {
                    nextIndex++;
                    if (nextIndex >= elevatorTypes.Length)
                    {
                        break;
                    }
                }
                if(nextIndex < elevatorTypes.Length)
                {
                    if (elevatorTypes[nextIndex] == ElevatorType.Elevator)
                    {
                        // The updateFloor argument is kept, so the zone refresh below runs on the
                        // floor passed in.
                        SetElevatorFloorTransitionNodes(i, nextIndex, transitionPointA);
                    }
                }
            }
        }
        // The loop stops at i > 0, since a stop at index 0 (floor -2) has no stop below it.
        for (int i = elevatorTypes.Length-1; i > 0; i--)
        {
            // Second pass mirrors the first downward at point B; in the example above, floor 1
            // links back to floor -1.
            if (elevatorTypes[i] == ElevatorType.Elevator)
            {
                int nextIndex = i - 1;
                while (elevatorTypes[nextIndex] != ElevatorType.Elevator)
                {
                    nextIndex--;
                    if (nextIndex < 0)
                    {
                        break;
                    }
                }
                if (nextIndex >= 0)
                {
                    if (elevatorTypes[nextIndex] == ElevatorType.Elevator)
                    {
                        SetElevatorFloorTransitionNodes(i, nextIndex, transitionPointB);
                    }
                }
            }
        }
        // Area data is refreshed only on updateFloor, and updatePositions[0] needs a non-empty
        // border footprint there.
        Vector3[] updatePositions = GetAllBorderPositionsAtFloor(updateFloor);

        // Zone areas are rebuilt and validated from the first border position, then generic, zone
        // and international areas are reset and updated again before terminal objects refresh.
        AreaManager<ZoneArea>.ResetArea(updatePositions, false);
        AreaManager<ZoneArea>.CreateArea(updatePositions[0]);
        AreaManager<ZoneArea>.UpdateZoneArea(updatePositions);
        AreaManager<ZoneArea>.ValidateAreaFrom(updatePositions[0]);
        AreaManager<GenericArea>.ResetArea(updatePositions, false);
        AreaManager<ZoneArea>.ResetArea(updatePositions, false);
        AreaManager<InternationalArea>.ResetArea(updatePositions, false);
        AreaManager<GenericArea>.UpdateZoneArea(updatePositions);
        AreaManager<ZoneArea>.UpdateZoneArea(updatePositions);
        AreaManager<InternationalArea>.UpdateZoneArea(updatePositions);
        TerminalManager.UpdateAllTerminalObjects();
    }

    private int SetElevatorFloorTransitionNodes(int startIndex, int targetIndex, Transform point)
    {
        int startFloor = GetFloorByIndex(startIndex);
        int targetFloor = GetFloorByIndex(targetIndex);
        PersonNode nodeA = GridManager.GetPersonNodeFromPosition(Utils.SetZ(point.position, startFloor));
        PersonNode nodeB = GridManager.GetPersonNodeFromPosition(Utils.SetZ(point.position, targetFloor));
        // The link is set only from nodeA toward nodeB; the opposite direction comes from the
        // other pass using the other point.
        nodeA.SetTransitionNode(nodeB, TransitionType.Teleport, TransitionItemType.Elevator);
        // Either node's transitionData may be null here, so each is marked active only when
        // present.
        if(nodeA.transitionData != null)
        {
            nodeA.transitionData.isActivated = true;
        }
        if(nodeB.transitionData != null)
        {
            nodeB.transitionData.isActivated = true;
        }
        return startFloor;
    }

    /// <summary>
    /// Counts stops and shafts together; TryBuildOnFloor uses this to decide whether gaps need
    /// filling.
    /// </summary>
    public int GetNbrOfFloors()
    {
        int nbr = 0;
        for (int i = 0; i < elevatorTypes.Length; i++)
        {
            if(elevatorTypes[i] != ElevatorType.None)
            {
                nbr++;
            }
        }
        return nbr;
    }

    /// <summary>
    /// Counts slots of one type only; RemoveOnFloor uses it to protect the two-stop minimum.
    /// </summary>
    public int GetNbrByType(ElevatorType type)
    {
        int nbr = 0;
        for (int i = 0; i < elevatorTypes.Length; i++)
        {
            if (elevatorTypes[i] == type)
            {
                nbr++;
            }
        }
        return nbr;
    }

    private ElevatorType GetTypeByFloor(int floor)
    {
        // Floors outside the manager's range read as None instead of indexing past the array.
        if (floor > FloorManager.MAX_FLOOR || floor < FloorManager.MIN_FLOOR)
        {
            return ElevatorType.None;
        }
        return elevatorTypes[GetIndexByFloor(floor)];
    }

    public int GetHighestFloor()
    {
        // Scans downward from the top slot to slot 1; with no occupied slot found it returns
        // MIN_FLOOR.
        for (int i = elevatorTypes.Length - 1; i > 0; i--)
        {
            if (elevatorTypes[i] != ElevatorType.None)
            {
                return GetFloorByIndex(i);
            }
        }
        return FloorManager.MIN_FLOOR;
    }

    public int GetLowestFloor()
    {
        for (int i = 0; i < elevatorTypes.Length; i++)
        {
            if (elevatorTypes[i] != ElevatorType.None)
            {
                return GetFloorByIndex(i);
            }
        }
        // With no occupied slot the lowest reads as MAX_FLOOR, so on an empty elevator the lowest
        // is above the highest.
        return FloorManager.MAX_FLOOR;
    }

    public bool ElevatorExistsOnFloor(int floor)
    {
        // The bounds are checked first, so an out-of-range floor returns false before the array is
        // indexed.
        return floor <= FloorManager.MAX_FLOOR && floor >= FloorManager.MIN_FLOOR && elevatorTypes[GetIndexByFloor(floor)] != ElevatorType.None;
    }

    public override bool ShouldShowOnFloor(int floor)
    {
        return ElevatorExistsOnFloor(floor);
    }

    public override void ToggleSprite(bool value)
    {
        int floor = FloorManager.currentFloor;
        // Floors above 0 draw on that floor's items layer and lower floors on the walls layer; the
        // z offsets below follow the same split.
        string layerName = floor > 0 ? Utils.GetItemsLayer(floor) : Utils.wallsLayer;
        // On a shaft floor only the shaft wall shows; on a stop the car and side walls show; on an
        // unoccupied floor the enabled flags keep their last state and base.ToggleSprite decides
        // visibility.
        if (GetTypeByFloor(floor) == ElevatorType.Shaft)
        {
            elevatorCarSprite.enabled = false;
            shaftWall.enabled = true;
            leftWall.enabled = false;
            rightWall.enabled = false;
        }
        else if (GetTypeByFloor(floor) == ElevatorType.Elevator)
        {
            elevatorCarSprite.enabled = true;
            shaftWall.enabled = false;
            leftWall.enabled = true;
            rightWall.enabled = true;
        }
        elevatorCarSprite.sortingLayerName = layerName;
        elevatorShaftSprite.sortingLayerName = layerName;
        leftWall.sortingLayerName = layerName;
        rightWall.sortingLayerName = layerName;
        shaftWall.sortingLayerName = layerName;
        spriteTransform.position = Utils.SetZ(spriteTransform.position, floor > 0 ? -0.1f : 0.0f);
        elevatorCar.localPosition = Utils.SetZ(elevatorCar.localPosition, floor > 0 ? -0.073f : -0.063f);
        base.ToggleSprite(value);
    }

    /// <summary>
    /// Debug dump of global and local records; only pair 0, the Up pair, is printed for each
    /// record.
    /// </summary>
    public void PrintExistingTransitions()
    {
        print("<color=magenta>[ELEVATOR]:</color>");
        print("World transitions:");
        for (int i = 0; i < GenericAreaManager.allTransitionItems.Count; i++)
        {
            var transitionNodeLower = GenericAreaManager.allTransitionItems[i].transitionPair[0].transitionNodeLower;
            var transitionNodeUpper = GenericAreaManager.allTransitionItems[i].transitionPair[0].transitionNodeUpper;
            print("Lower: " + transitionNodeLower.Floor + 
                " (Pos: " + transitionNodeLower.Position + "isActive: " + transitionNodeLower.transitionData.isActivated.ToString() + "), Upper: " + 
                transitionNodeUpper.Floor + 
                " (Pos: " + transitionNodeUpper.Position + "is active: " + transitionNodeUpper.transitionData.isActivated.ToString() + ")");
        }
        print("'" + ObjectName + "' transistions:");
        for (int i = 0; i < transitionData.Count; i++)
        {
            var transitionNodeLower = transitionData[i].transitionPair[0].transitionNodeLower;
            var transitionNodeUpper = transitionData[i].transitionPair[0].transitionNodeUpper;
            print("Lower: " + transitionNodeLower.Floor + 
                " (Pos: " + transitionNodeLower.Position + "Is active: " + transitionNodeLower.transitionData.isActivated.ToString() + "), Upper: " + 
                transitionNodeUpper.Floor +
                " (Pos: " + transitionNodeUpper.Position + "Is active: " + transitionNodeUpper.transitionData.isActivated.ToString() + ")");
        }
    }

    public void UpdateBuilders(Vector2 startPos, Vector2 endPos)
    {
        // Any builder update flags walls for rebuild and schedules a wall tile merge.
        TileBuilderManager.Instance.shouldUpdateWalls = true;
        TileMerger.SetSchedueledMergeStatus(TileType.Wall, true);
    }

    public void SetObjectFromSerializer(ElevatorSerializable es)
    {
        base.SetObjectFromSerializer(es);
        // Slots are restored one by one, each just before its floor is rebuilt with
        // fromSerializable set, which skips the legality veto and gap filling but still registers
        // the grid, walls and links.
        for (int i = 0; i < es.elevatorTypes.Length; i++)
        {
            int index = GetFloorByIndex(i);
            elevatorTypes[i] = es.elevatorTypes[i];
            if (elevatorTypes[i] != ElevatorType.None)
            {
                // A restored stop is paired by AddTransitionData only with stops already in the
                // array, so pairs are built as the later slot of each pair is restored.
                TryBuildOnFloor(index, elevatorTypes[i], true, true);
            }
        }   
    }
}

[System.Serializable]
public class ElevatorSerializable : PlaceableItemSerializable
{
    public Elevator.ElevatorType[] elevatorTypes;

    public void SetObjectForSerializer(Elevator elevator)
    {
        // C# array assignment stores a reference to the elevator's own slot array, so later slot
        // changes on the elevator are visible here until serialization reads it.
        elevatorTypes = elevator.elevatorTypes;
        base.SetObjectForSerializer(elevator);
    }
}
