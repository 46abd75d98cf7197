/*
 * Static helpers used during placement. They create placed copies of a reference object and apply
 * per-cell placement rules for one-way road placers, roads, tiles, items and zones. They also
 * build walls around a collected floor area, find objects to remove, colour the overlay and
 * message panel, and handle rotate and cancel input. The helpers share static state:
 * selectedObject; a lazily created DraggerManager; the overlay colour that SetPlacementColors
 * writes and its dragger overload then reads; and placedFloorVectorList, which GetCorner reads and
 * BuildWalls clears.
 */
using System;
using System.Collections.Generic;
using static Enums;
using TMPro;
using UnityEngine;

public class PlacementUtils
{
    /// <summary>
    /// The object the player clicked. Queue point placement and ResetObject read it as the desk
    /// owning the queue.
    /// </summary>
    public static PlaceableObject selectedObject;
    private static DraggerManager draggerManager = null;
    /// <summary>
    /// Created from the drag placeholder prefab under the scene root on first use. Because of
    /// Unity's null check, it is created again if the instance has been destroyed.
    /// </summary>
    private static DraggerManager DraggerManager {
        get
        {
            if (draggerManager == null)
            {
                draggerManager = UnityEngine.Object.Instantiate(SingletonNonDestroy<DataPlaceholder>.Instance.dragPlaceholder, FolderController.Instance.GetSceneRootTransform()).GetComponent<DraggerManager>();
            }
            return draggerManager;
        }
    }
    /// <summary>
    /// Written by the base SetPlacementColors and read right after by its dragger overload, so the
    /// dragger tint always matches the last computed overlay colour.
    /// </summary>
    private static Color objectOverlayColor;
    /// <summary>
    /// Floor cell positions collected for the current floor area. The list reference is fixed but
    /// its contents change: BuildWalls uses it and then clears it.
    /// </summary>
    public static readonly List<Vector3> placedFloorVectorList = new List<Vector3>();

    public static void SetSelectedObject(PlaceableObject clickedObject)
    {
        selectedObject = clickedObject;
    }

    /// <summary>
    /// Copies the reference at the given position with a z rotation, carries over the floor and
    /// planned flag, and stores the reference's variation in VariationsHandler. The copy is then
    /// marked placed as free.
    /// </summary>
    public static PlaceableObject InstantiateObject(PlaceableObject referencePlo, Vector2 position, float rotation, int floor)
    {
        PlaceableObject placedObject = UnityEngine.Object.Instantiate(referencePlo.gameObject, position, Quaternion.Euler(new Vector3(0f, 0f, rotation))).GetComponent<PlaceableObject>();
        placedObject.Floor = floor;
        placedObject.IsPlanned = referencePlo.IsPlanned;
        VariationsHandler.CurrentVariationSizeType = referencePlo.objectSize;
        VariationsHandler.CurrentVariationQualityType = referencePlo.objectQuality;
        VariationsHandler.currentVariationIndex = referencePlo.variationIndex;
        placedObject.ChangeToPlaced(true);
        return placedObject;
    }

    /// <summary>
    /// Returns true when a cell was filled or an existing road or tile was upgraded. Returns false
    /// when nothing changed, including after one-way edits and zone painting, and for a null
    /// reference.
    /// </summary>
    public static bool InstantiateTiles(PlaceableObject referencePlo, Vector2 position, float rotation, int floor)
    {
        if (referencePlo != null)
        {
            bool isFree = true;
            bool isBlocked = false;
            // z carries the floor number for all grid lookups below.
            Vector3 posVector3 = Utils.SetZ(position, floor);

            // The reference's planned flag follows the current planning mode, so every copy made
            // from it inherits that flag.
            referencePlo.IsPlanned = Singleton<BuildingController>.Instance.PlanningMode;

            // The one-way placer never creates an object. It edits the road already in the cell,
            // passing false when Control is held along with the placer's z angle, and then always
            // returns false.
            if (referencePlo is OneWayRoadPlacer)
            {
                PlaceableRoad road = SingletonNonDestroy<GridController>.Instance.GetStructureByTypeFromPosition<PlaceableRoad>(posVector3, Enums.StructureType.Road);
                if (road != null)
                {
                    road.SetAsOneWay(!Singleton<PlayerInputController>.Instance.IsHoldingDownControl(),(int)referencePlo.transform.eulerAngles.z);
                    Singleton<ConnectionManager>.Instance.TriggerUpdate();
                }
                return false;
            }

            if (referencePlo is PlaceableStructure structureToBuild)
            {
                // An existing structure of the same type marks the cell blocked. The road and tile
                // branches below can still return true by upgrading what is already there.
                if (SingletonNonDestroy<GridController>.Instance.CheckIfStructureTypeExistOnPos(posVector3, structureToBuild.structureType))
                {
                    isBlocked = true;
                }
                
                if (referencePlo is PlaceableRoad placedRoad)
                {
                    PlaceableRoad road = SingletonNonDestroy<GridController>.Instance.GetStructureByTypeFromPosition<PlaceableRoad>(posVector3, Enums.StructureType.Road);

                    // Same road type but different quality: the old operations cost is removed,
                    // the foundation is swapped in place, and the new cost is added.
                    if (road != null && road.roadType == placedRoad.roadType)
                    {
                        isBlocked = true;

                        if (road.objectQuality != placedRoad.objectQuality)
                        {
                            Singleton<EconomyController>.Instance.ReduceOperationsCost(road.OperationsCost);
                            road.SetFoundationType(placedRoad.Foundation);
                            Singleton<EconomyController>.Instance.AddOperationsCost(placedRoad.OperationsCost);
                            return true;
                        }
                    }
                }
                else if (referencePlo is ITileSource tileSource)
                {
                    // Tiles are keyed by a 4D position whose w component is the tile source's
                    // layer.
                    Vector4 tilePosition = Utils.SetW(posVector3, tileSource.WLayer);
                    bool isWall = tileSource.TileType == TileType.Wall && tileSource.SnapSize == SnapSize.Small;

                    // An existing tile that is not a pond or flower bed is handled in place. A
                    // small wall is added to the grid again; equal quality does nothing; any other
                    // quality is upgraded with the operations cost swapped.
                    if (Singleton<TiledObjectsManager>.Instance.TryGetTileable(tilePosition, out ITileable existantTile) && existantTile.TileType != TileType.Pond && existantTile.TileType != TileType.FlowerBed)
                    {
                        if (isWall)
                        {
                            tileSource.AddTileToGrid(tilePosition);
                            return true;
                        }

                        if(existantTile.Quality == tileSource.Quality)
                        {
                            return false;
                        }

                        Singleton<EconomyController>.Instance.ReduceOperationsCost(Singleton<TiledObjectsManager>.Instance.GetTileOperationCost(tileSource.TileType, existantTile.Quality));
                        existantTile.Quality = tileSource.Quality;
                        Singleton<EconomyController>.Instance.AddOperationsCost(Singleton<TiledObjectsManager>.Instance.GetTileOperationCost(tileSource.TileType, existantTile.Quality));
                        return true;
                    }

                    // A new non-wall tile first clears terrain objects at its border positions.
                    if (!isWall)
                    {
                        Singleton<EnvironmentController>.Instance.AttemptRemoveTerrainObjects(tileSource.GetBorderPositions(tilePosition));
                    }
                    tileSource.AddTileToGrid(tilePosition);
                    // Construction is queued only while construction is simulated or planning mode
                    // is on. In planning mode the operation is Planned and the last argument is
                    // false.
                    if(Singleton<ConstructionController>.Instance.simulateConstruction || Singleton<BuildingController>.Instance.PlanningMode)
                    { 
                        if (tileSource.ShouldBuild)
                        {
                            Singleton<ConstructionController>.Instance.AddTileForConstruction(Singleton<BuildingController>.Instance.PlanningMode ? Enums.ConstructionOperation.Planned : Enums.ConstructionOperation.Construct, tilePosition, tileSource.SnapSize, !Singleton<BuildingController>.Instance.PlanningMode);
                        }
                    }
                    return true;
                }
            }
            else if (referencePlo is PlaceableItem itemToBuild)
            {
                if (SingletonNonDestroy<GridController>.Instance.CheckIfItemTypeExistOnPos(posVector3, itemToBuild.itemType))
                {
                    return false;
                }
            }
            else if(referencePlo is GenericZone genericZone)
            {
                // Zone types are painted only on cells with no layer-1 wall and no window. No
                // object is created, so the result is false.
                if (!Singleton<TiledObjectsManager>.Instance.ContainsTileable(Utils.SetW( posVector3,1), TileType.Wall) && !SingletonNonDestroy<GridController>.Instance.CheckIfItemTypeExistOnPos(posVector3, Enums.ItemType.Window))
                {
                    SingletonNonDestroy<GridController>.Instance.SetGenericZoneTypeAtPosition(posVector3, genericZone.genericZoneType);
                }
                return false;
            }
            else if (referencePlo is SpecificZone specificZone)
            {
                if (!Singleton<TiledObjectsManager>.Instance.ContainsTileable(Utils.SetW(posVector3, 1), TileType.Wall) && !SingletonNonDestroy<GridController>.Instance.CheckIfItemTypeExistOnPos(posVector3, Enums.ItemType.Window))
                {
                    SingletonNonDestroy<GridController>.Instance.SetSpecificZoneTypeAtPosition(posVector3, specificZone.specificZoneType);
                }
                return false;
            }

            // Blocked cells and invalid grid positions stop here, before anything is instantiated.
            if (isBlocked)
            {
                return false;
            }
            if (!GridManager.IsValidGridPosition(position))
            {
                return false;
            }

            // The copy starts at identity rotation. Only items get a rotation below; structures
            // keep identity.
            GameObject currentlyCreatedGridObject = UnityEngine.Object.Instantiate(referencePlo.gameObject, position, Quaternion.identity);
            PlaceableObject placedObject = currentlyCreatedGridObject.GetComponent<PlaceableObject>();
            placedObject.Floor = floor;
            placedObject.IsPlanned = referencePlo.IsPlanned;
            (placedObject as IVariation)?.SetVariation(VariationsHandler.CurrentVariationSizeType, VariationsHandler.CurrentVariationQualityType, VariationsHandler.currentVariationIndex);

            if (placedObject is PlaceableItem placeableItem)
            {
                // Queue points are turned by rotation minus 180 (for example 90 gives -90), marked
                // built and appended to the selected desk's static queue. isFree becomes false, so
                // ChangeToPlaced receives false.
                if (placeableItem is QueuePointModel qPlaced)
                {
                    qPlaced.SetRotation((int)rotation - 180);
                    qPlaced.isBuilt = true;

                    selectedObject.GetComponent<DeskController>().GetAttachedQueue().AddQueuePointToStaticQueue(currentlyCreatedGridObject);
                    isFree = false;
                }
                else if (placedObject is ConveyorBeltModel conveyorBeltModel)
                {
                    // Conveyor belts take the reference object's z angle rather than the rotation
                    // argument.
                    conveyorBeltModel.SetPlacementValues((int)referencePlo.transform.eulerAngles.z);
                }
                else
                {
                    placedObject.transform.eulerAngles = new Vector3(0f, 0f, rotation);
                }
                placedObject.objectFolder = FolderController.Instance.GetFolder(placeableItem.itemType);
            }
            else if (placedObject is PlaceableStructure placeableStructure)
            {
                placedObject.objectFolder = FolderController.Instance.GetFolder(placeableStructure.structureType);
            }
            // x and y are rounded to two decimals and z is reset to 0. The floor is kept in the
            // Floor property instead of in z.
            currentlyCreatedGridObject.transform.position = new Vector3((float)Math.Round(currentlyCreatedGridObject.transform.position.x, 2), (float)Math.Round(currentlyCreatedGridObject.transform.position.y, 2), 0);
            placedObject.ChangeToPlaced(isFree);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds walls around the floor area, using the top-right and bottom-left extremes of
    /// placedFloorVectorList.
    /// </summary>
    public static void BuildWalls(int floor)
    {
        BuildWalls(GetCorner(CornerType.TopRight), GetCorner(CornerType.BottomLeft), floor);
    }

    /// <summary>
    /// For each floor cell on an edge of the area, four wall positions are tried along that side.
    /// They sit 1.5 node diameters out from the cell and step by one node diameter. For example,
    /// with nodeDiameter 1 and a right-edge cell at (10, 5), the positions are x 11.5 and y 6.5,
    /// 5.5, 4.5, 3.5. A position is skipped if a tile already exists there or one unit further
    /// outward.
    /// </summary>
    private static void BuildWalls(Vector2 topRight, Vector2 bottomLeft, int floor)
    {
        PlaceableWall terminalWall = Singleton<BuildingController>.Instance.terminalPrefabs.terminalWall.GetComponent<PlaceableWall>();
        int placedWallAmount = 0;
        terminalWall.IsPlanned = Singleton<BuildingController>.Instance.PlanningMode;
        float nodeDiameter = GridController.nodeDiameter;
        for (int i = 0; i < placedFloorVectorList.Count; i++)
        {
            Vector2 roomPos = placedFloorVectorList[i];
            if (roomPos.x == topRight.x)
            {
                for (int j = 0; j < 4; j++)
                {
                     // The w component 1 is the wall layer, the same layer the zone checks use.
                     Vector4 pos = new Vector4(roomPos.x + nodeDiameter * 1.5f, roomPos.y + nodeDiameter * 1.5f - j * nodeDiameter, floor, 1);
                    if (!Singleton<TiledObjectsManager>.Instance.ContainsTileable(pos) && !Singleton<TiledObjectsManager>.Instance.ContainsTileable(Utils.SetX(pos, pos.x + 1)))
                    {
                        InstantiateTiles(terminalWall, pos, 0, floor);
                        placedWallAmount += 1;
                    }
                }
            }

            if (roomPos.y == topRight.y)
            {
                for (int j = 0; j < 4; j++)
                {
                     Vector4 pos = new Vector4(roomPos.x + nodeDiameter * 1.5f - j * nodeDiameter, roomPos.y + nodeDiameter * 1.5f, floor, 1);
                    if (!Singleton<TiledObjectsManager>.Instance.ContainsTileable(pos) && !Singleton<TiledObjectsManager>.Instance.ContainsTileable(Utils.SetY(pos, pos.y + 1)))
                    {
                        InstantiateTiles(terminalWall, pos, 0, floor);
                        placedWallAmount += 1;
                    }
                }
            }

            if (roomPos.x == bottomLeft.x)
            {
                for (int j = 0; j < 4; j++)
                {
                    Vector4 pos = new Vector4(roomPos.x - nodeDiameter * 1.5f, roomPos.y + nodeDiameter * 1.5f - j * nodeDiameter, floor,1);
                    if (!Singleton<TiledObjectsManager>.Instance.ContainsTileable(pos) && !Singleton<TiledObjectsManager>.Instance.ContainsTileable(Utils.SetX(pos, pos.x - 1)))
                    {
                        InstantiateTiles(terminalWall, pos, 0, floor);
                        placedWallAmount += 1;
                    }
                }
            }

            if (roomPos.y == bottomLeft.y)
            {
                for (int j = 0; j < 4; j++)
                {
                    Vector4 pos = new Vector4(roomPos.x + nodeDiameter * 1.5f - j * nodeDiameter, roomPos.y - nodeDiameter * 1.5f, floor, 1);
                    if (!Singleton<TiledObjectsManager>.Instance.ContainsTileable(pos) && !Singleton<TiledObjectsManager>.Instance.ContainsTileable(Utils.SetY(pos, pos.y - 1)))
                    {
                        InstantiateTiles(terminalWall, pos, 0, floor);
                        placedWallAmount += 1;
                    }
                }
            }
        }
        // Every position that passed the checks counts toward the cost, ObjectCost × count. The
        // cost is charged at the mouse position unless planning mode is on.
        if (!Singleton<BuildingController>.Instance.PlanningMode) Singleton<EconomyController>.Instance.PayForConstruction(terminalWall.ObjectCost * placedWallAmount, Input.mousePosition);
        Singleton<TileBuilderManager>.Instance.UpdateAllWalls();

        // After all walls are placed, wall visuals are refreshed and merged.
        TileMerger.MergeByPlaceableObject(terminalWall);

        // Clearing the list lets the next floor area start empty. On an empty list GetCorner
        // returns Vector3.zero.
        placedFloorVectorList.Clear();
    }

    public static void DisableDragger()
    {
        DraggerManager.ResetDragger();
    }

    /// <summary>
    /// Sets up the shared dragger and returns what its SetDragger call returns.
    /// </summary>
    public static DraggerManager GetDragger(bool forceFloorMultiplier = false)
    {
        return DraggerManager.SetDragger(forceFloorMultiplier);
    }

    /// <summary>
    /// Adds candidates for removal to listToDestroy; fixed objects are never added. The position's
    /// z is replaced with the reference's floor. Items and structures are matched by their own
    /// type. Rooms add only the first room found in the cell.
    /// </summary>
    public static void GetRemovableObjects(PlaceableObject refPlo, Vector3 position, List<PlaceableObject> listToDestroy)
    {
        position = new Vector3(position.x, position.y, refPlo.Floor);

        if (refPlo is PlaceableItem)
        {
            PlaceableItem item = SingletonNonDestroy<GridController>.Instance.GetItemByTypeFromPosition<PlaceableItem>(position, (refPlo as PlaceableItem).itemType);
            if (item != null && !item.isFixedObject)
            {
                listToDestroy.Add(item);
                return;
            }
        }
        else if (refPlo is PlaceableStructure)
        {
            if(refPlo is PlaceableTerminal)
            {
                // Terminals also collect non-fixed items from a 4x4 block of cells, offsets -2 to
                // 1 on each axis shifted by the snap offset, before their own structure is
                // checked.
                for (int i = -2; i < 2; i++)
                {
                    for (int j = -2; j < 2; j++)
                    {
                        Vector3 pos = new Vector3(position.x + i + refPlo.snapOffset.x, position.y + j + refPlo.snapOffset.y, position.z);

                        List<PlaceableItem> listOfObjects = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVector<PlaceableItem>(pos);
                        for (int k = 0; k < listOfObjects.Count; k++)
                        {
                            if (listOfObjects[k] != null && !listOfObjects[k].isFixedObject)
                            {
                                listToDestroy.Add(listOfObjects[k]);
                            }
                        }
                    }
                }
            }

            PlaceableStructure structure = SingletonNonDestroy<GridController>.Instance.GetStructureByTypeFromPosition<PlaceableStructure>(position, (refPlo as PlaceableStructure).structureType);
            if (structure != null && !structure.isFixedObject)
            {
                listToDestroy.Add(structure);
                return;
            }
        }
        else if (refPlo is PlaceableRoom)
        {
            List<PlaceableRoom> listOfObjects = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVector<PlaceableRoom>(position);
            if (listOfObjects.Count > 0)
            {
                listToDestroy.Add(listOfObjects[0]);
                return;
            }
        }
    }

    /// <summary>
    /// Linear scan. A candidate replaces the current best only if it is at least as far on both
    /// axes. For example, TopRight over (0,0), (2,1), (1,3) gives (2,1), because (1,3) is not as
    /// far right. Because of this, the result can depend on list order for irregular shapes.
    /// </summary>
    private static Vector3 GetCorner(CornerType cornerToFind)
    {
        if (placedFloorVectorList.Count > 0)
        {
            switch (cornerToFind)
            {
                case CornerType.TopRight:
                    Vector3 shortestCorner = placedFloorVectorList[0];
                    for (int i = 0; i < placedFloorVectorList.Count; i++)
                    {
                        Vector3 currentPos = placedFloorVectorList[i];
                        if (currentPos.x >= shortestCorner.x && currentPos.y >= shortestCorner.y)
                        {
                            shortestCorner = currentPos;
                        }
                    }
                    return shortestCorner;

                case CornerType.TopLeft:
                    Vector3 shortestCorner1 = placedFloorVectorList[0];

                    for (int i = 0; i < placedFloorVectorList.Count; i++)
                    {
                        Vector3 currentPos = placedFloorVectorList[i];
                        if (currentPos.x <= shortestCorner1.x && currentPos.y >= shortestCorner1.y)
                        {
                            shortestCorner1 = currentPos;
                        }
                    }
                    return shortestCorner1;

                case CornerType.BottomRight:
                    Vector3 shortestCorner2 = placedFloorVectorList[0];

                    for (int i = 0; i < placedFloorVectorList.Count; i++)
                    {
                        Vector3 currentPos = placedFloorVectorList[i];

                        if (currentPos.x >= shortestCorner2.x && currentPos.y <= shortestCorner2.y)
                        {
                            shortestCorner2 = currentPos;
                        }
                    }
                    return shortestCorner2;

                case CornerType.BottomLeft:
                    Vector3 shortestCorner3 = placedFloorVectorList[0];

                    for (int i = 0; i < placedFloorVectorList.Count; i++)
                    {
                        Vector3 currentPos = placedFloorVectorList[i];

                        if (currentPos.x <= shortestCorner3.x && currentPos.y <= shortestCorner3.y)
                        {
                            shortestCorner3 = currentPos;
                        }
                    }
                    return shortestCorner3;
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Holding Control shows demolition text and colour, hides the sprite and leaves
    /// isLegalPosition unchanged. Otherwise the position is legal only if IsLegalPosition passes
    /// and the cost is affordable.
    /// </summary>
    public static void SetPlacementColors(PlaceableObject plo, float cost, ref bool isLegalPosition, Vector3[] vectorArray)
    {
        string textToShow = "";
        Color textColor = Color.white;
        Color panelColor;

        bool createFromCancel = Singleton<PlayerInputController>.Instance.IsHoldingDownControl();
        if (createFromCancel)
        {
            textToShow = LocalizationManager.GetLocalizedValue("PlacementController.cs.key.1");
            textColor = Color.yellow;
            objectOverlayColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.DemolitionOverlayColor;
            panelColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.defaultPanelColor;
        }
        else
        {
            // IsLegalPosition may fill textToShow with a reason. The illegal branch keeps that
            // reason unless the cost is unaffordable, in which case the affordability message
            // replaces it.
            if (plo.IsLegalPosition(vectorArray, ref textToShow) && Singleton<EconomyController>.Instance.CanAffordObject(cost))
            {
                textColor = Color.white;
                isLegalPosition = true;
                // Rooms and zones show no cost text; other objects show the localized label
                // followed by the currency-formatted cost.
                textToShow = plo is PlaceableRoom || plo is PlaceableZone ? "" : LocalizationManager.GetLocalizedValue("PlacementController.cs.key.3") + " " + Utils.GetCurrencyFormat(cost, "C0");
                objectOverlayColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.IsLegalOverlayColor;
                panelColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.defaultPanelColor;
            }
            else
            {
                textToShow = Singleton<EconomyController>.Instance.CanAffordObject(cost) ? textToShow : LocalizationManager.GetLocalizedValue("PlacementController.cs.key.5");
                textColor = Color.white;
                objectOverlayColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.NotLegalOverlayColor;
                panelColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.NotLegalOverlayColor;
                isLegalPosition = false;
            }
        }

        if (plo.hasOverlaySprite)
        {
            plo.overlay.SetPlacementOverlayColor(objectOverlayColor, true, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.spriteDefault);
            plo.overlay.TogglePlacementOverlay(true, false);
        }
        

        plo.ToggleSprite(createFromCancel ?false:true);

        // The cursor message is not shown while a relocation is active.
        if (!Singleton<BuildingController>.Instance.RelocationActive) GameMessagePanelUI.Instance.ShowTextAtPos(textToShow, textColor, true, Input.mousePosition, panelColor);
    }

    /// <summary>
    /// Runs the base colouring first, so the dragger is tinted with the overlay colour just
    /// computed. The dragger is moved only when updateDragger is true.
    /// </summary>
    public static void SetPlacementColors(PlaceableObject plo, float cost, ref bool isLegalPosition, Vector2 mousePosition, Vector3[] vectorArray, DraggerManager draggerManager, Vector2 steps, bool updateDragger = true)
    {
        SetPlacementColors(plo, cost, ref isLegalPosition, vectorArray);

        if (draggerManager != null)
        {
            draggerManager.SetDraggerSpriteColor(objectOverlayColor);
            if (updateDragger) draggerManager.UpdateDragger(mousePosition, steps, plo.snapOffset, plo.snapSize,true,plo.hideArea);
        }
    }

    /// <summary>
    /// Reads rotate and cancel input, only while keyboard input is allowed.
    /// </summary>
    public static void CheckPlayerInput(PlaceableObject plo, bool isAnchored = false)
    {
        if (PlayerInputController.allowPlayerKeyboardInput)
        {
            // Zones and floors never rotate. The rotate key, or the middle mouse button when it is
            // not used for panning, turns the object by 90 degrees.
            if (!(plo is PlaceableZone) && !(plo is PlaceableFloor))
            {
                if (Input.GetKeyDown(Singleton<PlayerInputController>.Instance.rotate) || (Input.GetMouseButtonDown(2) && !GameSettingManager.MiddleMousePanning))
                {
                    if (Singleton<TemplateController>.Instance.IsPlacingTemplate())
                    {
                        // While a template is being placed, only non-belt objects or escalator and
                        // tilt-tray belts rotate, and queue points never do. Otherwise queue
                        // points and rooms never rotate.
                        if((!(plo is ConveyorBeltModel belt) || belt.NodeType == Enums.ConveyorBeltNodeType.Escalator || belt.NodeType == Enums.ConveyorBeltNodeType.TiltTray) && !(plo is QueuePointModel)) plo.RotateObject(90);
                    }
                    else if(!(plo is QueuePointModel) && !(plo is PlaceableRoom)) plo.RotateObject(90);
                }
            }
  

            // Escape, active demolition or a placement stop cancels. An anchored drag only drops
            // its anchor and diagonal draggers and keeps the object; otherwise the object is
            // destroyed and the placeable panel is closed. Relocation is reset and the dragger is
            // disabled in every case.
            if (Input.GetKeyDown(KeyCode.Escape) || Singleton<DemolitionController>.Instance.demolitionActive || Singleton<BuildingController>.Instance.stopPlacement)
            {
                if (isAnchored)
                {
                    PlacementStrategies.PlaceObjectLineDrag.isAnchored = false;
                    PlacementStrategies.PlaceObjectLineDrag.DeleteDiagonalDraggers();
                    PlacementStrategies.PlaceObjectSquareDrag.isAnchored = false;
                }
                else
                {
                    ResetObject(plo);
                    Singleton<UIController>.Instance.AttemptClosePlaceablePanel();
                }
                if (Singleton<BuildingController>.Instance.RelocationActive)
                {
                    Singleton<BuildingController>.Instance.ResetRelocation(false);
                }

                DisableDragger();
            }
        }
    }

    /// <summary>
    /// Hides the grid, destroys the object if it is not null, clears the overlays and hides the
    /// message panel.
    /// </summary>
    public static void ResetObject(PlaceableObject plo)
    {
        Singleton<EnvironmentController>.Instance.ToggleGrid(false);
        if (plo != null) UnityEngine.Object.Destroy(plo.gameObject);

        // Unity destroys objects at the end of the frame, so plo can still be type-checked here.
        // Cancelling a queue point regenerates the removed point on the selected desk's queue.
        if (plo is QueuePointModel)
        {
            if (selectedObject is DeskController desk)
            {
                QueueController queue = desk.GetAttachedQueue();
                if (queue != null)
                {
                    queue.RegenerateRemovedQueuePoint();
                }
            }
        }

        Singleton<UIController>.Instance.SetupOverlays(false,false, false, false, false);
        GameMessagePanelUI.Instance.HidePanel();
    }

    /// <summary>
    /// When construction is simulated, the zone clip plays for zones and rooms and the place clip
    /// for everything else; otherwise the object plays its own built audio.
    /// </summary>
    public static void StandardPlacementActions(PlaceableObject plo)
    {
        if (Singleton<ConstructionController>.Instance.simulateConstruction)
        {
            Singleton<AudioController>.Instance.PlayAudio(plo.objectType == ObjectType.Zone || plo.objectType == ObjectType.Room ? Enums.AudioClip.ZoneArea: Enums.AudioClip.PlaceObject);
        }
        else
        {
            plo.InvokePlayBuiltAudio(true);
        }
    }

}
