/*
 * Places objects over a rectangle dragged with the mouse, as a coroutine in two phases. A hover
 * loop follows the snapped cursor, and an inner anchored loop begins after a left click on empty
 * ground. While anchored, every frame recomputes the covered cells and a price scaled by the
 * rectangle's size, and recolors the preview through the dragger. A release, or a second click
 * with AlternativeDrag, commits the drag. With Control held, tiles, zones or objects in the area
 * are removed. Otherwise one stretched object is created for ISizeable types, or tiles are laid
 * cell by cell; the placement is then charged and areas, zones and tile merges are refreshed. The
 * static isAnchored and vectorArray are visible to other code. listToDestroy outlives the commit
 * so a room-deletion dialog can act on it later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Enums;
using static Utils;

namespace PlacementStrategies
{
    public class PlaceObjectSquareDrag : IPlaceableObjectStrategy
    {
        /// <summary>
        /// Cell positions covered by the current drag rectangle, rebuilt every frame in both loops.
        /// </summary>
        public static Vector3[] vectorArray = new Vector3[0];
        /// <summary>
        /// True from the anchoring click until a commit or cancel. It is static, so other code
        /// reads the same drag state.
        /// </summary>
        public static bool isAnchored;
        /// <summary>
        /// Kept as a field, not a local, because DeleteRoomCallback reads it after the dialog
        /// answers. It is cleared at the start of each Control-drag.
        /// </summary>
        private readonly List<PlaceableObject> listToDestroy = new List<PlaceableObject>();
        /// <summary>
        /// Anchor corner, set by the anchoring click.
        /// </summary>
        private Vector2 startPos;
        /// <summary>
        /// Moving corner, following the cursor while anchored.
        /// </summary>
        private Vector2 endPos;

        public IEnumerator PlaceObject(GameObject currentObject, PlaceableObject placeableObject, TemplateObject t = null)
        {
            DraggerManager draggerManager = null;

            // Snap settings and grid size are captured once. The anchored loop uses these cached
            // values, while the hover loop reads objectGridSize live.
            float snapSize = placeableObject.snapSize;
            Vector2 snapOffset = placeableObject.snapOffset;
            Vector2 objectSize = placeableObject.objectGridSize;

            Vector2 mousePosition = Singleton<CameraController>.Instance.GetMousePostionSnapped(snapSize, snapOffset);
            Vector2 steps = Vector2.zero;
            bool isLegalPosition = false;

            // Any dragger left over from earlier placement is disabled before hovering starts.
            PlacementUtils.DisableDragger();

            // This method never sets isPlaced itself, so apart from the loop condition, the
            // coroutine ends only through yield break.
            while (!placeableObject.isPlaced)
            {
                yield return null;

                PlacementUtils.CheckPlayerInput(placeableObject, isAnchored);

                if (currentObject == null)
                {
                    yield break;
                }

                placeableObject.IsPlanned = Singleton<BuildingController>.Instance.PlanningMode;

                placeableObject.Floor = FloorManager.currentFloor;

                placeableObject.SetZOnFloor();

                mousePosition = Singleton<CameraController>.Instance.GetMousePostionSnapped(snapSize, snapOffset);

                // Before anchoring, both corners collapse onto the cursor. The rectangle is then
                // one object footprint and steps is zero.
                if (!isAnchored)
                {
                    endPos = mousePosition;
                    startPos = mousePosition;
                }

                // steps is the signed start-minus-end offset in world units. For example, start
                // (4, 2) and end (1, 2) give (3, 0).
                steps = new Vector2(startPos.x - endPos.x, startPos.y - endPos.y);
                currentObject.transform.position = mousePosition.SetZ(currentObject.transform.position.z);

                // On upper floors, terminals take z from TERMINAL_FLOOR_SHIFT times the floor
                // index instead of keeping their current z.
                if (placeableObject is PlaceableTerminal && FloorManager.currentFloor > 0)
                {
                    currentObject.transform.position = currentObject.transform.position.SetZ(FloorManager.TERMINAL_FLOOR_SHIFT * FloorManager.currentFloor);
                }

                // The altered corners are then moved by half the grid size in opposite directions
                // before GetAllPositionsBetween lists the covered cells.
                Vector2 alteredStartPos = Utils.GetAlteredPositionForDrag(startPos, endPos, true);
                Vector2 alteredEndPos = Utils.GetAlteredPositionForDrag(startPos, endPos, false);

                vectorArray = Utils.GetAllPositionsBetween(new Vector2(alteredStartPos.x + placeableObject.objectGridSize.x / 2, alteredStartPos.y + placeableObject.objectGridSize.y / 2),
                                                            new Vector2(alteredEndPos.x - placeableObject.objectGridSize.x / 2, alteredEndPos.y - placeableObject.objectGridSize.y / 2),
                                                            placeableObject.Floor);

                // While hovering, rooms are recolored only with the left button held. Every other
                // type is recolored every frame.
                if (!(placeableObject is PlaceableRoom) || Input.GetMouseButton(0))
                {
                    PlacementUtils.SetPlacementColors(placeableObject, placeableObject.ObjectCost, ref isLegalPosition, mousePosition, vectorArray, draggerManager, steps);
                }

                if (Input.GetMouseButtonDown(0) && !isAnchored)
                {
                    // Clicks on interactable UI neither anchor nor cancel.
                    if (Utils.IsMouseOverUIInteractable())
                    {
                        continue;
                    }

                    if (!Utils.IsMouseOverGameObject(true))
                    {
                        // A left click on empty ground anchors at the cursor and fetches a
                        // dragger. Terminals pass true to GetDragger.
                        startPos = mousePosition;
                        isAnchored = true;
                        draggerManager = PlacementUtils.GetDragger(placeableObject is PlaceableTerminal);
                    }
                    else
                    {
                        // A left click on an existing game object cancels the whole placement.
                        PlacementUtils.ResetObject(placeableObject);

                        isAnchored = false;
                        yield break;
                    }
                }
                if (Input.GetMouseButtonDown(1))
                {
                    // A right click while hovering cancels the placement and clears the anchor
                    // flag.
                    PlacementUtils.DisableDragger();

                    PlacementUtils.ResetObject(placeableObject);

                    isAnchored = false;
                    yield break;
                }

                // The anchored loop runs until a commit or a right click drops isAnchored. Control
                // then falls back to the hover loop, unless a yield break ends the coroutine
                // first.
                while (isAnchored)
                {
                    yield return null;

                    // The object can be destroyed mid-drag. The anchor and dragger are then
                    // dropped and the coroutine ends.
                    if (placeableObject == null || currentObject == null)
                    {
                        isAnchored = false;
                        PlacementUtils.DisableDragger();
                        yield break;
                    }

                    placeableObject.Floor = FloorManager.currentFloor;
                    var floor = placeableObject.Floor;

                    PlacementUtils.CheckPlayerInput(placeableObject, isAnchored);

                    mousePosition = Singleton<CameraController>.Instance.GetMousePostionSnapped(snapSize, snapOffset);
                    // While anchored, only endPos follows the cursor; startPos stays at the
                    // anchor.
                    endPos = mousePosition;

                    steps = new Vector2(startPos.x - endPos.x, startPos.y - endPos.y);
                    currentObject.transform.position = mousePosition.SetZ(currentObject.transform.position.z);

                    alteredStartPos = Utils.GetAlteredPositionForDrag(startPos, endPos, true);
                    alteredEndPos = Utils.GetAlteredPositionForDrag(startPos, endPos, false);

                    vectorArray = GetAllPositionsBetween(new Vector2(alteredStartPos.x + objectSize.x / 2, alteredStartPos.y + objectSize.y / 2),
                                                            new Vector2(alteredEndPos.x - objectSize.x / 2, alteredEndPos.y - objectSize.y / 2), floor);

                    // Cost scales with the object count along each axis, abs(steps) / size + 1.
                    // For example, cost 10, size (1, 1) and steps (3, -2) give 10 * 4 * 3 = 120.
                    var price = placeableObject.ObjectCost * (Math.Abs(steps.x) / objectSize.x + 1) * (Math.Abs(steps.y) / objectSize.y + 1);
                    PlacementUtils.SetPlacementColors(placeableObject, price, ref isLegalPosition, mousePosition, vectorArray, draggerManager, steps);

                    // A right click here drops only the drag. continue re-checks isAnchored, now
                    // false, so hovering resumes with the object still held.
                    if (Input.GetMouseButtonDown(1))
                    {
                        isAnchored = false;
                        PlacementUtils.DisableDragger();
                        continue;
                    }

                    // && binds tighter than ||, so each setting pairs with its own event: a second
                    // press with AlternativeDrag, otherwise the button's release.
                    if (GameSettingManager.AlternativeDrag && Input.GetMouseButtonDown(0) || !GameSettingManager.AlternativeDrag && Input.GetMouseButtonUp(0))
                    {
                        // Committing over an existing game object cancels the drag and the whole
                        // placement.
                        if (Utils.IsMouseOverGameObject(true))
                        {
                            isAnchored = false;

                            PlacementUtils.ResetObject(placeableObject);
                            PlacementUtils.DisableDragger();
                            yield break;
                        }
                        else if (draggerManager == null)
                        {
                            // If GetDragger returned no dragger, the placement is reset and the
                            // coroutine ends.
                            PlacementUtils.ResetObject(placeableObject);
                            yield break;
                        }

                        if (Utils.IsMouseOverUIInteractable())
                        {
                            // A commit over interactable UI is ignored, and the drag stays
                            // anchored.
                            continue;
                        }

                        var holdingControl = Singleton<PlayerInputController>.Instance.IsHoldingDownControl();
                        // A plain commit on an illegal spot places nothing. With AlternativeDrag
                        // the anchor stays, so a later click at a legal end can commit. Otherwise
                        // the drag is dropped and hovering resumes.
                        if (!holdingControl && !isLegalPosition)
                        {
                            if (GameSettingManager.AlternativeDrag)
                            {
                                continue;
                            }
                            else
                            {
                                isAnchored = false;
                                PlacementUtils.DisableDragger();
                                continue;
                            }
                        }

                        // Grid-aligned corners for the area and zone updates, offset by half a
                        // snap step rather than half the object size.
                        Vector2 startPosGrid = new Vector2(alteredStartPos.x + snapSize / 2, alteredStartPos.y + snapSize / 2);
                        Vector2 endPosGrid = new Vector2(alteredEndPos.x - snapSize / 2, alteredEndPos.y - snapSize / 2);

                        // steps is recomputed from the altered corners, and the loops below count
                        // down from alteredStartPos. Their bounds include both ends: steps.x = 3
                        // with snapSize 1 runs x = 0..3, four cells. A negative count runs no
                        // iterations.
                        steps = new Vector2(alteredStartPos.x - alteredEndPos.x, alteredStartPos.y - alteredEndPos.y);
                        endPos = mousePosition;

                        // Control-drag erases instead of placing. Floors are excluded, so a
                        // Control-drag with a floor still places.
                        if (holdingControl && !(placeableObject is PlaceableFloor))
                        {
                            isLegalPosition = true;
                            listToDestroy.Clear();

                            var boundaryRemovePos = new List<Vector3>();
                            var conveyorTilesToRemove = new List<ITileable>();

                            for (int x = 0; x <= steps.x / snapSize; x++)
                            {
                                for (int y = 0; y <= steps.y / snapSize; y++)
                                {
                                    // Each cell steps down from alteredStartPos by one object size
                                    // per index on each axis.
                                    var position = new Vector3(alteredStartPos.x - x * objectSize.x, alteredStartPos.y - y * objectSize.y, floor);

                                    if (placeableObject is ITileSource tileSourceObject)
                                    {
                                        if (placeableObject is PlaceableTerminal)
                                        {
                                            // Terminals look up tiles at their border cells
                                            // instead of at the cell itself.
                                            var positions = tileSourceObject.GetBorderPositions(position);

                                            foreach (var item in positions)
                                            {
                                                // The Vector4 cast gives w = 0. Tiles found with w
                                                // set to 1 are queued whatever their type; tiles at
                                                // the plain position are queued only when their type
                                                // matches.
                                                var pos = (Vector4)item;
                                                if (Singleton<TiledObjectsManager>.Instance.TryGetTileable(pos.SetW(1), out var tileable))
                                                {
                                                    conveyorTilesToRemove.Add(tileable);

                                                }
                                                if (Singleton<TiledObjectsManager>.Instance.TryGetTileable(pos, out tileable))
                                                {
                                                    if (tileable.TileType == tileSourceObject.TileType)
                                                    {
                                                        conveyorTilesToRemove.Add(tileable);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Other tile sources first drop a buildable tile that
                                            // is still only Planned, then remove this source's
                                            // tile type at the cell.
                                            if (Singleton<TiledObjectsManager>.Instance.TryGetBuildableTile(position, out var buildable) && buildable.BuildStatus == Enums.ConstructionType.Planned)
                                            {
                                                Singleton<TiledObjectsManager>.Instance.RemoveBuildableTile(buildable);
                                            }

                                            Singleton<TiledObjectsManager>.Instance.RemoveTileable(position, tileSourceObject.TileType);

                                            if (placeableObject.affectsAreas)
                                            {
                                                boundaryRemovePos.Add(position);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Non-tile objects are gathered into listToDestroy cell by
                                        // cell, for demolition after the loops.
                                        PlacementUtils.GetRemovableObjects(placeableObject, new Vector2(alteredStartPos.x - x * objectSize.x, alteredStartPos.y - y * objectSize.y), listToDestroy);
                                    }
                                }
                            }

                            if (conveyorTilesToRemove.Count > 0)
                            {
                                // The queued terminal-border tiles are removed in one call after
                                // the loops.
                                Singleton<TiledObjectsManager>.Instance.RemoveTileables(conveyorTilesToRemove);
                            }

                            if (placeableObject is PlaceableRoom && listToDestroy.Count > 0)
                            {
                                // Rooms ask for confirmation, so demolition is deferred to
                                // DeleteRoomCallback. The question text is localized with the room
                                // type made readable.
                                Singleton<DialogPanel>.Instance.ShowQuestionPanel(new Action<bool>(DeleteRoomCallback), LocalizationManager.GetLocalizedValueVariables("PlaceObjectSquareDrag.cs.key.0", (placeableObject as PlaceableRoom).roomType.ToString().ConvertEnumStringToReadableString()), true, false, false);
                            }
                            else if (placeableObject is PlaceableZone placeableZone)
                            {
                                // Erasing a zone resets grid zones over the rectangle. A generic
                                // zone then resets all three area kinds, rebuilds the generic
                                // areas and revalidates the others. An international specific zone
                                // resets only international areas. Both of those cases refresh
                                // terminals.
                                Vector3[] vectors = Utils.GetAllPositionsBetween(startPosGrid, endPosGrid, floor);

                                SingletonNonDestroy<GridController>.Instance.ResetZones(vectors, placeableZone);

                                if (placeableObject is GenericZone)
                                {
                                    AreaManager<GenericArea>.ResetArea(vectors);
                                    AreaManager<ZoneArea>.ResetArea(vectors);
                                    AreaManager<InternationalArea>.ResetArea(vectors);

                                    AreaManager<GenericArea>.UpdateZoneArea(vectors);
                                    AreaManager<InternationalArea>.ValidateAreas();
                                    AreaManager<ZoneArea>.ValidateAreas();

                                    TerminalManager.UpdateAllTerminalObjects();
                                }
                                else
                                {
                                    if (placeableZone is SpecificZone specificZone)
                                    {
                                        if (specificZone.specificZoneType == SpecificZoneType.InternationalZone)
                                        {
                                            AreaManager<InternationalArea>.ResetArea(vectors);
                                            AreaManager<InternationalArea>.ValidateAreas();
                                            TerminalManager.UpdateAllTerminalObjects();
                                        }
                                    }
                                }
                                // Zone labels, item zone types and tile merges are refreshed after
                                // any zone erase.
                                SingletonNonDestroy<GridController>.Instance.ToggleAreaTexts(Singleton<UIController>.Instance.toggledZones, Area.AreaType.Zone);
                                SingletonNonDestroy<GridController>.Instance.UpdateItemZoneTypesBetweenPos(Utils.GetAllPositionsBetween(startPosGrid, endPosGrid, floor));

                                TileMerger.MergeByPlaceableObject(placeableObject);
                            }
                            else
                            {
                                // Any other object type demolishes the gathered objects right
                                // away.
                                Singleton<DemolitionController>.Instance.DemolishListOfObjects(listToDestroy);
                            }
                        }
                        else
                        {
                            // Only tiles actually instantiated add to trueCost. The ISizeable
                            // branch leaves it at 0.
                            float trueCost = 0;

                            if (placeableObject is ISizeable)
                            {
                                // A sizeable type becomes one clone of the preview, centered
                                // between the raw corners and scaled to the cell count. With start
                                // (4, 2), end (1, 2) and snap 1, the center is (2.5, 2) and the
                                // scale is (4, 1, 1).
                                PlaceableObject newPlaceabelObject = GameObject.Instantiate(currentObject).GetComponent<PlaceableObject>();
                                newPlaceabelObject.Floor = placeableObject.Floor;
                                steps = new Vector2(startPos.x - endPos.x, startPos.y - endPos.y);
                                newPlaceabelObject.Position = new Vector3(endPos.x + steps.x / 2, endPos.y + steps.y / 2, 0);


                                var scaleX = Math.Abs(steps.x) / snapSize + 1;
                                var scaleY = Math.Abs(steps.y) / snapSize + 1;

                                newPlaceabelObject.gameObject.transform.localScale = new Vector3(scaleX, scaleY, 1);

                                if (newPlaceabelObject is PlaceableRoom placeableRoom)
                                {
                                    // The room type is copied from the held object before it
                                    // decides whether staff zones are marked.
                                    placeableRoom.roomType = (placeableObject as PlaceableRoom).roomType;
                                    if (placeableRoom.roomType == RoomType.StaffRoom)
                                    {
                                        // Staff rooms mark every covered cell as a staff zone;
                                        // this loop steps in whole units while the positions step
                                        // by snapSize.
                                        for (int x = 0; x <= Mathf.Abs(steps.x); x++)
                                        {
                                            for (int y = 0; y <= Mathf.Abs(steps.y); y++)
                                            {
                                                SingletonNonDestroy<GridController>.Instance.SetSpecificZoneTypeAtPosition(new Vector3(alteredStartPos.x - x * snapSize, alteredStartPos.y - y * snapSize, placeableRoom.Floor), SpecificZoneType.StaffZone);
                                            }
                                        }
                                    }
                                    // roomSize takes the same cell counts as the scale, with z set
                                    // to 1.
                                    placeableRoom.roomSize = new Vector3(scaleX, scaleY, 1);
                                    placeableRoom.SetDefaultRoomProperties(startPos, endPos, placeableRoom.roomType);
                                }

                                // The clone is marked as placed. The held preview object is not.
                                newPlaceabelObject.ChangeToPlaced(true);
                            }
                            else
                            {
                                // Floor changes are blocked while tiles are laid, because the loop
                                // may span several frames. They are re-enabled after both
                                // branches.
                                FloorManager.allowFloorChange = false;
                                var counter = 0;
                                // tilesBeforeWait is the limit passed to CheckCounter. Whenever it
                                // reports true, the loop yields one frame, spreading a large drag
                                // over several frames.
                                var tilesBeforeWait = 100;
                                for (int x = 0; x <= steps.x / snapSize; x++)
                                {
                                    for (int y = 0; y <= steps.y / snapSize; y++)
                                    {
                                        // Every cell is placed with rotation 0 on the floor
                                        // captured this frame. It is charged only when
                                        // InstantiateTiles returns true.
                                        if (PlacementUtils.InstantiateTiles(placeableObject, new Vector2(alteredStartPos.x - x * objectSize.x, alteredStartPos.y - y * objectSize.y), 0, floor))
                                        {
                                            trueCost += placeableObject.ObjectCost;
                                        }

                                        if (Utils.CheckCounter(ref counter, tilesBeforeWait))
                                        {
                                            yield return null;
                                        }
                                    }
                                }
                            }

                            if (placeableObject is PlaceableTerminal)
                            {
                                // Terminal drags then build walls on the floor.
                                PlacementUtils.BuildWalls(floor);
                            }

                            FloorManager.allowFloorChange = true;

                            if (!placeableObject.IsPlanned)
                            {
                                // Payment uses the summed trueCost, not the preview price, and is
                                // skipped for planned placements.
                                Singleton<EconomyController>.Instance.PayForConstruction(trueCost, currentObject.transform.position);
                            }

                            // Having this placed after instantiating conveyors ensures a proper preview for it
                            yield return null;

                            // Standard actions run one frame after placement. Builders then get
                            // alteredStartPos and endPosGrid as the span.
                            PlacementUtils.StandardPlacementActions(placeableObject);

                            (placeableObject as IPlaceableObjectBuilderUpdate)?.UpdateBuilders(alteredStartPos, endPosGrid);

                            if (placeableObject is GenericZone)
                            {
                                // A generic zone resets the generic areas over the rectangle with
                                // false, rebuilds generic and zone areas, and refreshes terminals.
                                var vectors = Utils.GetAllPositionsBetween(startPosGrid, endPosGrid, floor);
                                AreaManager<GenericArea>.ResetArea(vectors, false);
                                AreaManager<GenericArea>.UpdateZoneArea(vectors);
                                AreaManager<ZoneArea>.UpdateZoneArea(vectors);

                                TerminalManager.UpdateAllTerminalObjects();
                            }
                            else if (placeableObject is SpecificZone specificZone)
                            {
                                // A specific zone resets and rebuilds zone and generic areas, then
                                // international areas, and refreshes terminals. Only international
                                // zones also refresh the zone labels.
                                var vectors = Utils.GetAllPositionsBetween(startPosGrid, endPosGrid, floor);
                                AreaManager<ZoneArea>.ResetArea(vectors, false);
                                AreaManager<GenericArea>.ResetArea(vectors, false);

                                AreaManager<GenericArea>.UpdateZoneArea(vectors);
                                AreaManager<ZoneArea>.UpdateZoneArea(vectors);

                                if (specificZone.specificZoneType == SpecificZoneType.InternationalZone)
                                {
                                    SingletonNonDestroy<GridController>.Instance.ToggleAreaTexts(Singleton<UIController>.Instance.toggledZones, Area.AreaType.Zone);
                                }

                                AreaManager<InternationalArea>.ResetArea(vectors, false);
                                AreaManager<InternationalArea>.UpdateZoneArea(vectors);
                                TerminalManager.UpdateAllTerminalObjects();
                            }

                            // Boundaries with a zone-affecting layer refresh item zone types and
                            // rooms over the rectangle.
                            if (placeableObject.boundary.hasZoneAffectingLayer)
                            {
                                var positions = Utils.GetAllPositionsBetween(startPosGrid, endPosGrid, floor);
                                SingletonNonDestroy<GridController>.Instance.UpdateItemZoneTypesBetweenPos(positions);
                                SingletonNonDestroy<GridController>.Instance.UpdateRoomsBetweenPos(positions);
                            }

                            if (placeableObject.affectsAreas)
                            {
                                // Objects that affect areas rebuild the generic areas over the
                                // same cells.
                                AreaManager<GenericArea>.UpdateZoneArea(Utils.GetAllPositionsBetween(startPosGrid, endPosGrid, floor));
                            }

                            if (placeableObject is ITileSource tileSource)
                            {
                                // Tile sources merge with surrounding tiles, then re-apply the
                                // current floor. Other types merge by object instead.
                                TileMerger.MergeSurroundingTiles(Utils.GetAllPositionsBetween(startPosGrid, endPosGrid, floor), tileSource);
                                FloorManager.SetFloor(FloorManager.currentFloor);
                            }
                            else
                            {
                                TileMerger.MergeByPlaceableObject(placeableObject);
                            }
                        }

                        // After any commit, the dragger is disabled and the anchor dropped. The
                        // hover loop then resumes and a new drag can begin.
                        PlacementUtils.DisableDragger();
                        isAnchored = false;
                    }
                }
            }
        }

        /// <summary>
        /// Receives the answer to the room-deletion question. Both panels are hidden either way,
        /// and listToDestroy is demolished only on true, as it stands when the answer arrives.
        /// </summary>
        private void DeleteRoomCallback(bool callback)
        {
            Singleton<DialogPanel>.Instance.HidePanel();
            ObjectPanelUI.Instance.HidePanel();

            if (callback)
            {
                Singleton<DemolitionController>.Instance.DemolishListOfObjects(listToDestroy);
            }
        }

    }
}
