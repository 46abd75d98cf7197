/*
 * Runs an interactive line-drag placement as a coroutine. The preview object follows the snapped
 * mouse until a left click fixes a start point. After that, each frame locks the drag to its
 * dominant axis, or to a true diagonal for taxiway nodes, fills the shared vectorArray with the
 * covered positions and colours the preview. Committing builds one tile per step along the line
 * and charges the summed cost. With Ctrl held, it instead demolishes along the line or removes the
 * last queue point. The static isAnchored, vectorArray and diagonalDraggers expose drag state
 * outside the coroutine, and DeleteDiagonalDraggers must run whenever a diagonal preview ends so
 * its temporary marker objects are destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PlacementStrategies
{
    /// <summary>
    /// Placement strategy for objects laid in a straight run. startPos, lockedStartPos and endPos
    /// are grid-snapped world positions that persist between frames of the coroutine and across its
    /// runs on the same instance.
    /// </summary>
    public class PlaceObjectLineDrag : IPlaceableObjectStrategy
    {
        /// <summary>
        /// Anchor of the current line, taken from the snapped mouse, or from lockedStartPos for
        /// queue points.
        /// </summary>
        private Vector2 startPos;
        /// <summary>
        /// Fixed start for queue points. The default value (0,0) is used throughout as the marker
        /// for "no start fetched yet".
        /// </summary>
        private Vector2 lockedStartPos;
        /// <summary>
        /// Snapped mouse position, or the end clamped onto the locked axis or the diagonal once
        /// anchored.
        /// </summary>
        private Vector2 endPos;
        /// <summary>
        /// True while a start point is fixed. It drives the inner loop, and other code can read it
        /// because it is static.
        /// </summary>
        public static bool isAnchored;

        /// <summary>
        /// Positions covered by the current preview, replaced every frame and reused on commit for
        /// diagonal builds, tile merging and builder updates. It starts empty.
        /// </summary>
        public static Vector3[] vectorArray = new Vector3[0];

        /// <summary>
        /// Temporary preview markers for diagonal runs. It stays null until a taxiway drag first
        /// creates the list.
        /// </summary>
        private static List<DraggerManager> diagonalDraggers;

        /// <summary>
        /// Coroutine driven by the caller's enumerator, one iteration per frame. It ends by yield
        /// break on cancel, on a null object, or when isPlaced becomes true.
        /// </summary>
        public IEnumerator PlaceObject(GameObject currentObject, PlaceableObject placeableObject, TemplateObject t = null)
        {
            // Null until a start is anchored. The commit path exits early if it is still null.
            DraggerManager draggerManager = null;
            float snapSize = placeableObject.snapSize;
            Vector2 gridSize = placeableObject.objectGridSize;
            Vector2 snapOffset = placeableObject.snapOffset;
            bool isDiagonal = false;
            // Only taxiway nodes may snap to diagonals, and ApplyDiagonalDrag reads this flag.
            bool canDragDiagonally = placeableObject is TaxiwayNodeModel;

            if (canDragDiagonally)
            {
                // Replaces the static list for this run. The list is filled and emptied by the
                // diagonal preview code below.
                diagonalDraggers = new List<DraggerManager>();
            }

            isAnchored = false;
            // Filled through ref by SetPlacementColors, and in the diagonal branch by
            // IsLegalPosition. On commit without Ctrl, a false value ends the drag without
            // building, and true lets the build run.
            bool visualDeadlock = false;

            PlacementUtils.DisableDragger();

            QueueController queue = null;
            bool isQueuePoint = false;
            // Cleared here because the field belongs to the instance and outlives a single run of
            // the coroutine.
            lockedStartPos = default;

            // Queue points take their start from the queue attached to the selected desk, so the
            // selection is cast to DeskController here.
            if (placeableObject is QueuePointModel)
            {
                queue = (PlacementUtils.selectedObject as DeskController).GetAttachedQueue();
                lockedStartPos = queue.GetNextBuildableQueuePointPosition();
                isQueuePoint = true;
            }

            Vector2 alteredStartPos = default;
            Vector2 alteredEndPos = default;

            // Nothing in this method sets isPlaced. After each commit or cancelled line, control
            // returns here, so several lines can be drawn in one session.
            while (!placeableObject.isPlaced)
            {
                yield return null;

                // Called with false here; the anchored loop calls it again with isAnchored.
                PlacementUtils.CheckPlayerInput(placeableObject, false);

                // Unity objects that were destroyed compare equal to null, so this ends the
                // coroutine if the preview was removed elsewhere.
                if (currentObject == null)
                {
                    yield break;
                }
                // Recomputed every frame so a planning-mode toggle applies mid-placement. Taxiway
                // nodes are never marked as planned.
                placeableObject.IsPlanned = Singleton<BuildingController>.Instance.PlanningMode && !(placeableObject is TaxiwayNodeModel);
                placeableObject.Floor = FloorManager.currentFloor;
                placeableObject.SetZOnFloor();
                Vector2 mousePostionSnapped = Singleton<CameraController>.Instance.GetMousePostionSnapped(snapSize, snapOffset);

                // Uses startPos and endPos from the previous frame, since both are updated only
                // below; this value goes to SetPlacementColors for the unanchored preview.
                Vector2 delta = new Vector2(startPos.x - endPos.x, startPos.y - endPos.y);
                if (!isAnchored)
                {
                    // Before anchoring, the preview follows the mouse, keeps its own z, and start
                    // equals end.
                    currentObject.transform.position = mousePostionSnapped.SetZ(currentObject.transform.position.z);
                    endPos = mousePostionSnapped;
                    // Queue points keep their fixed start. Other objects restart the line at the
                    // mouse each frame.
                    if (isQueuePoint && lockedStartPos != default)
                    {
                        startPos = lockedStartPos;
                    }
                    else if (isQueuePoint && lockedStartPos == default)
                    {
                        // No start has been fetched yet, so it is fetched again as a rounded
                        // value; startPos is left as it was for this frame.
                        lockedStartPos = queue.GetNextBuildableQueuePointPosition().RoundVectorToInt();
                    }
                    else
                    {
                        startPos = mousePostionSnapped;
                    }
                }

                // Both ends come from startPos relative to endPos and differ only by the flag
                // passed.
                alteredStartPos = startPos.GetAlteredPositionForDrag(endPos, true);
                alteredEndPos = startPos.GetAlteredPositionForDrag(endPos, false);

                // A 1×1 footprint uses the placement variant. Larger footprints shift the start by
                // +half and the end by −half of the grid size before listing positions.
                if (gridSize == Vector2.one)
                {
                    vectorArray = Utils.GetAllPositionsBetweenForPlacement(alteredStartPos, alteredEndPos, placeableObject.Floor);
                }
                else
                {
                    vectorArray = Utils.GetAllPositionsBetween(alteredStartPos + gridSize / 2f, alteredEndPos - gridSize / 2f, placeableObject.Floor);
                }
                PlacementUtils.SetPlacementColors(placeableObject, placeableObject.ObjectCost, ref visualDeadlock, mousePostionSnapped, vectorArray, draggerManager, delta);

                // A queue point with a fixed start anchors on the first frame without a click.
                // After each commit it anchors again at the next queue position.
                if (Input.GetMouseButtonDown(0) || (isQueuePoint && lockedStartPos != default))
                {
                    // A click on a UI control is ignored; continue also skips the right-click
                    // check and the anchored loop for this frame.
                    if (Utils.IsMouseOverUIInteractable())
                    {
                        continue;
                    }

                    // Clicking on an existing game object cancels the whole placement, except for
                    // queue points with a fixed start.
                    if (Utils.IsMouseOverGameObject() == false || (isQueuePoint && lockedStartPos != default))
                    {
                        isAnchored = true;
                        if (isQueuePoint && lockedStartPos != default)
                        {
                            startPos = lockedStartPos;
                        }
                        else if (isQueuePoint && lockedStartPos == default)
                        {
                            lockedStartPos = queue.GetNextBuildableQueuePointPosition().RoundVectorToInt();
                        }
                        else
                        {
                            startPos = mousePostionSnapped;
                        }
                        // The main dragger becomes the line preview, updated each frame in the
                        // anchored loop.
                        draggerManager = PlacementUtils.GetDragger();
                        draggerManager.SetDragger(false);
                        placeableObject.ToggleSprite(true);
                    }
                    else
                    {
                        PlacementUtils.ResetObject(placeableObject);
                        isAnchored = false;
                        yield break;
                    }
                }
                // A right-click cancels only if the selection controller does not report it as
                // handled.
                if (Input.GetMouseButtonDown(1) && !Singleton<SelectionController>.Instance.CheckRightMouseButtonClicked())
                {
                    PlacementUtils.DisableDragger();
                    PlacementUtils.ResetObject(placeableObject);
                    isAnchored = false;
                    yield break;
                }

                // Runs once per frame while anchored. It is left by break, which returns to the
                // outer loop, or when a commit clears isAnchored.
                while (isAnchored)
                {
                    yield return null;

                    // If the preview or model was destroyed while dragging, anchoring and all
                    // markers are cleared before exiting.
                    if (placeableObject == null || currentObject == null)
                    {
                        isAnchored = false;
                        PlacementUtils.DisableDragger();
                        DeleteDiagonalDraggers();
                        yield break;
                    }
                    // Diagonal markers live for one frame. They are destroyed here and rebuilt
                    // below if the drag is still diagonal, and the main dragger is enabled again.
                    if (isDiagonal)
                    {
                        DeleteDiagonalDraggers();
                        draggerManager.SetDragger(false);
                        isDiagonal = false;
                    }
                    PlacementUtils.CheckPlayerInput(placeableObject, isAnchored);

                    Vector2 mousePostionSnapped2 = Singleton<CameraController>.Instance.GetMousePostionSnapped(snapSize, snapOffset);
                    endPos = mousePostionSnapped2;

                    currentObject.transform.position = mousePostionSnapped2.SetZ(currentObject.transform.position.z);

                    // delta is start minus mouse, so positive x means the mouse is left of the
                    // start. Example: start (10,5) and mouse (6,7) give delta (4,−2).
                    delta = new Vector2(startPos.x - endPos.x, startPos.y - endPos.y);
                    float cost = 0f;
                    // The out argument writes the endPos field. On false it is set to (0,0), and
                    // both axis branches then overwrite it. Ties between |x| and |y| lock to the
                    // vertical axis.
                    if (ApplyDiagonalDrag(delta, startPos, out endPos))
                    {
                        isDiagonal = true;
                    }
                    else if (Math.Abs(delta.x) > Math.Abs(delta.y))
                    {
                        endPos = new Vector2(mousePostionSnapped2.x, startPos.y);
                        // Counts the tiles in the run including the start. For delta.x 4, a 1-wide
                        // grid and ObjectCost c, cost is c × (4/1 + 1) = 5c.
                        cost = placeableObject.ObjectCost * (Math.Abs(delta.x) / gridSize.x + 1f);
                    }
                    else
                    {
                        endPos = new Vector2(startPos.x, mousePostionSnapped2.y);
                        cost = placeableObject.ObjectCost * (Math.Abs(delta.y) / gridSize.y + 1f);
                    }
                    // Axis-locked preview: positions and colours are recomputed from the clamped
                    // end using the run cost instead of a single object's cost.
                    if (!isDiagonal)
                    {
                        alteredStartPos = startPos.GetAlteredPositionForDrag(endPos, true);
                        alteredEndPos = startPos.GetAlteredPositionForDrag(endPos, false);

                        if (gridSize == Vector2.one)
                        {
                            vectorArray = Utils.GetAllPositionsBetweenForPlacement(alteredStartPos, alteredEndPos, placeableObject.Floor);
                        }
                        else
                        {
                            vectorArray = Utils.GetAllPositionsBetween(alteredStartPos + gridSize / 2f, alteredEndPos - gridSize / 2f, placeableObject.Floor);
                        }
                        PlacementUtils.SetPlacementColors(placeableObject, cost, ref visualDeadlock, mousePostionSnapped2, vectorArray, draggerManager, delta);
                        // The preview object is snapped onto the locked axis, and the bool passed
                        // to UpdateDragger is true for horizontal runs.
                        if (draggerManager != null)
                        {
                            if (Math.Abs(delta.x) > Math.Abs(delta.y))
                            {
                                currentObject.transform.position = new Vector3(mousePostionSnapped2.x, startPos.y, 0f);
                                endPos = new Vector2(mousePostionSnapped2.x, startPos.y);
                                draggerManager.UpdateDragger(mousePostionSnapped2, new Vector2(delta.x, delta.y), gridSize, true, startPos);
                            }
                            else
                            {
                                currentObject.transform.position = new Vector3(startPos.x, mousePostionSnapped2.y, 0f);
                                endPos = new Vector2(startPos.x, mousePostionSnapped2.y);
                                draggerManager.UpdateDragger(mousePostionSnapped2, new Vector2(delta.x, delta.y), gridSize, false, startPos);
                            }
                        }
                    }
                    else
                    {
                        // Diagonal positions are listed from start to the diagonal end computed by
                        // ApplyDiagonalDrag.
                        vectorArray = Utils.GetAllDiagonalPositionsBetween(startPos, endPos, 0);
                        string helperText = "";
                        // In this branch visualDeadlock holds IsLegalPosition's result, and true
                        // selects the legal overlay colour below.
                        visualDeadlock = placeableObject.IsLegalPosition(vectorArray, ref helperText);
                        currentObject.transform.position = new Vector3(endPos.x, endPos.y, 0f);
                        // The main dragger is reset while diagonal and is re-enabled at the start
                        // of the next frame.
                        draggerManager.ResetDragger();
                        // One marker is created per snapSize entries of vectorArray. Each is
                        // tracked in diagonalDraggers so DeleteDiagonalDraggers can destroy it.
                        for (int i = 0; i < vectorArray.Length; i += (int)snapSize)
                        {
                            DraggerManager component = UnityEngine.Object.Instantiate(SingletonNonDestroy<DataPlaceholder>.Instance.dragPlaceholder, FolderController.Instance.GetSceneRootTransform()).GetComponent<DraggerManager>();
                            diagonalDraggers.Add(component);
                            component.SetDragger(false);
                            if (visualDeadlock)
                            {
                                component.SetDraggerSpriteColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.IsLegalOverlayColor);
                            }
                            else
                            {
                                component.SetDraggerSpriteColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.NotLegalOverlayColor);
                            }
                            float x = vectorArray[i].x;
                            float y = vectorArray[i].y;
                            component.UpdateDragger(new Vector2(x, y), gridSize);
                        }
                    }

                    // A right-click cancels the current line. Queue points end the coroutine;
                    // other objects break to the outer loop and can start a new line.
                    if (Input.GetMouseButtonDown(1) && !Singleton<SelectionController>.Instance.CheckRightMouseButtonClicked())
                    {
                        isAnchored = false;
                        PlacementUtils.DisableDragger();
                        if (isDiagonal)
                        {
                            DeleteDiagonalDraggers();
                            isDiagonal = false;
                        }
                        if (isQueuePoint)
                        {
                            PlacementUtils.ResetObject(placeableObject);
                            yield break;
                        }
                        break;
                    }
                    // With AlternativeDrag a second left press commits (click, move, click);
                    // otherwise releasing the left button commits (press, drag, release).
                    if ((GameSettingManager.AlternativeDrag && Input.GetMouseButtonDown(0)) || (!GameSettingManager.AlternativeDrag && Input.GetMouseButtonUp(0)))
                    {
                        // Committing over an existing game object cancels the whole placement
                        // instead of building.
                        if (Utils.IsMouseOverGameObject())
                        {
                            isAnchored = false;
                            lockedStartPos = default;
                            PlacementUtils.DisableDragger();
                            PlacementUtils.ResetObject(placeableObject);
                            if (isDiagonal)
                            {
                                DeleteDiagonalDraggers();
                                isDiagonal = false;
                            }
                            yield break;
                        }

                        // Over a UI control the commit is skipped for this frame and the line
                        // stays anchored.
                        if (Utils.IsMouseOverUIInteractable())
                        {
                            continue;
                        }

                        // Without a dragger there is no line to commit, so placement is reset and
                        // the coroutine ends.
                        if (draggerManager == null)
                        {
                            PlacementUtils.ResetObject(placeableObject);
                            if (isDiagonal)
                            {
                                DeleteDiagonalDraggers();
                                isDiagonal = false;
                            }
                            yield break;
                        }
                        bool downControl = Singleton<PlayerInputController>.Instance.IsHoldingDownControl();

                        // The line is not legal and Ctrl is not held, so nothing is built or
                        // demolished.
                        if (!downControl && visualDeadlock == false)
                        {
                            // Breaking with isAnchored still true sends control through the outer
                            // loop and back into this loop next frame, so the line stays anchored
                            // for another click.
                            if (GameSettingManager.AlternativeDrag)
                            {
                                break;
                            }

                            // Without AlternativeDrag the button has been released, so the line
                            // ends and the next press starts a new one.
                            isAnchored = false;
                            PlacementUtils.DisableDragger();
                            if (!isDiagonal)
                            {
                                break;
                            }
                            DeleteDiagonalDraggers();
                            isDiagonal = false;
                            break;
                        }
                        // The floor is used as z in the positions passed to demolition and tile
                        // creation.
                        int floor = placeableObject.Floor;
                        // Ctrl switches commit to removal. One-way road placers skip this and
                        // build even with Ctrl held.
                        if (downControl && !(placeableObject is OneWayRoadPlacer))
                        {
                            // For queue points, Ctrl-commit removes the last queue point, frees
                            // the new last one and moves the start back to the next potential
                            // position.
                            if (isQueuePoint)
                            {
                                queue.DestroyLastQueuePoint();
                                queue.GetLastQueuePoint().UnoccupyAllInteractionPoints();
                                lockedStartPos = queue.GetNextPotentialQueuePointPosition();
                                startPos = lockedStartPos;
                            }
                            else
                            {
                                visualDeadlock = true;
                                List<PlaceableObject> objectsToDemolish = new List<PlaceableObject>();
                                List<ITileable> tileablesToRemove = new List<ITileable>();
                                // Demolition covers the axis-locked line. The index runs from 0 to
                                // delta/snapSize inclusive, and each step moves by gridSize.
                                // Example: start x 10, delta.x 4, snapSize 1, grid 1 clears x =
                                // 10, 9, 8, 7, 6.
                                if (isDiagonal == false)
                                {
                                    endPos = mousePostionSnapped2;
                                    if (Math.Abs(delta.x) > Math.Abs(delta.y))
                                    {
                                        if (delta.x > 0f)
                                        {
                                            for (int j = 0; j <= delta.x / snapSize; j++)
                                            {
                                                // The Vector3 converts to a Vector4 with w = 0, and
                                                // SetW replaces w with the tile source's layer for
                                                // the tileable lookup.
                                                Vector4 position = new Vector3(startPos.x - j * gridSize.x, startPos.y, floor);
                                                {
                                                    // A tileable of the same TileType on that layer is
                                                    // queued for tile removal. Anything else at the
                                                    // position is collected for demolition.
                                                    if (placeableObject is ITileSource tileSource
                                                        && Singleton<TiledObjectsManager>.Instance.
                                                        TryGetTileable(position.SetW(tileSource.WLayer), out ITileable tileable)
                                                        && tileable.TileType == tileSource.TileType)
                                                    {
                                                        tileablesToRemove.Add(tileable);
                                                    }
                                                    else
                                                    {
                                                        PlacementUtils.GetRemovableObjects(placeableObject, position, objectsToDemolish);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Negative delta counts j downward, so startPos.x − j
                                            // × gridSize.x moves right of the start.
                                            for (int j = 0; j >= delta.x / snapSize; j--)
                                            {
                                                Vector4 position = new Vector3(startPos.x - j * gridSize.x, startPos.y, floor);
                                                {
                                                    if (placeableObject is ITileSource tileSource
                                                        && Singleton<TiledObjectsManager>.Instance.
                                                        TryGetTileable(position.SetW(tileSource.WLayer), out ITileable tileable)
                                                        && tileable.TileType == tileSource.TileType)
                                                    {
                                                        tileablesToRemove.Add(tileable);
                                                    }
                                                    else
                                                    {
                                                        PlacementUtils.GetRemovableObjects(placeableObject, position, objectsToDemolish);
                                                    }
                                                }
                                            }
                                        }
                                        endPos = new Vector2(mousePostionSnapped2.x, startPos.y);
                                    }
                                    else
                                    {
                                        if (delta.y > 0f)
                                        {
                                            for (int j = 0; j <= delta.y / snapSize; j++)
                                            {
                                                Vector4 position = new Vector3(startPos.x, startPos.y - j * gridSize.y, floor);
                                                {
                                                    if (placeableObject is ITileSource tileSource
                                                        && Singleton<TiledObjectsManager>.Instance.
                                                        TryGetTileable(position.SetW(tileSource.WLayer), out ITileable tileable)
                                                        && tileable.TileType == tileSource.TileType)
                                                    {
                                                        tileablesToRemove.Add(tileable);
                                                    }
                                                    else
                                                    {
                                                        PlacementUtils.GetRemovableObjects(placeableObject, position, objectsToDemolish);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            for (int j = 0; j >= delta.y / snapSize; j--)
                                            {
                                                Vector4 position = new Vector3(startPos.x, startPos.y - j * gridSize.y, floor);
                                                {
                                                    if (placeableObject is ITileSource tileSource
                                                        && Singleton<TiledObjectsManager>.Instance.
                                                        TryGetTileable(position.SetW(tileSource.WLayer), out ITileable tileable)
                                                        && tileable.TileType == tileSource.TileType)
                                                    {
                                                        tileablesToRemove.Add(tileable);
                                                    }
                                                    else
                                                    {
                                                        PlacementUtils.GetRemovableObjects(placeableObject, position, objectsToDemolish);
                                                    }
                                                }
                                            }
                                        }
                                        endPos = new Vector2(startPos.x, mousePostionSnapped2.y);
                                    }
                                }
                                else
                                {
                                    // Diagonal demolition visits every entry of vectorArray,
                                    // unlike the diagonal build loop, which steps by snapSize.
                                    for (int k = 0; k < vectorArray.Length; k++)
                                    {
                                        Vector4 position = vectorArray[k];
                                        {
                                            if (placeableObject is ITileSource tileSource
                                                && Singleton<TiledObjectsManager>.Instance.
                                                TryGetTileable(position.SetW(tileSource.WLayer), out ITileable tileable)
                                                && tileable.TileType == tileSource.TileType)
                                            {
                                                tileablesToRemove.Add(tileable);
                                            }
                                            else
                                            {
                                                PlacementUtils.GetRemovableObjects(placeableObject, position, objectsToDemolish);
                                            }
                                        }
                                    }
                                }
                                // Collected tileables are removed first, then the collected
                                // objects are demolished in one call.
                                Singleton<TiledObjectsManager>.Instance.RemoveTileables(tileablesToRemove);
                                Singleton<DemolitionController>.Instance.DemolishListOfObjects(objectsToDemolish);
                            }
                        }
                        else
                        {
                            float totalCost = 0f;
                            // delta is start minus mouse, so a positive x means the drag goes left
                            // and a positive y means it goes down.
                            bool isMovingLeft = delta.x > 0f;
                            bool isMovingDown = delta.y > 0f;
                            if (isDiagonal == false)
                            {
                                // A zero-length drag builds one tile at the start using the
                                // object's current rotation and pays ObjectCost once. Nothing is
                                // paid if the tile is not created or the object is planned.
                                if (delta == Vector2.zero)
                                {
                                    if (PlacementUtils.InstantiateTiles(placeableObject, new Vector2(startPos.x, startPos.y), placeableObject.transform.eulerAngles.z, floor) && !placeableObject.IsPlanned)
                                    {
                                        Singleton<EconomyController>.Instance.PayForConstructionAtPosition(placeableObject.ObjectCost, mousePostionSnapped2);
                                    }
                                }
                                else if (Math.Abs(delta.x) > Math.Abs(delta.y))
                                {
                                    if (isMovingLeft)
                                    {
                                        // Leftward runs face 180 degrees and rightward runs face
                                        // 0. Example: start x 10 and delta.x 4 place tiles at x =
                                        // 10, 9, 8, 7, 6.
                                        for (int l = 0; l <= delta.x / snapSize; l++)
                                        {
                                            if (PlacementUtils.InstantiateTiles(placeableObject, new Vector2(startPos.x - l * gridSize.x, startPos.y), 180f, floor))
                                            {
                                                // Only tiles that InstantiateTiles reports as
                                                // created add to the charge.
                                                totalCost += placeableObject.ObjectCost;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int l = 0; l >= delta.x / snapSize; l--)
                                        {
                                            if (PlacementUtils.InstantiateTiles(placeableObject, new Vector2(startPos.x - l * gridSize.x, startPos.y), 0f, floor))
                                            {
                                                totalCost += placeableObject.ObjectCost;
                                            }
                                        }
                                    }
                                    endPos = new Vector2(mousePostionSnapped2.x, startPos.y);
                                    currentObject.transform.position = new Vector3(mousePostionSnapped2.x, startPos.y);
                                    if (!placeableObject.IsPlanned)
                                    {
                                        // The summed cost is paid once at the mouse position, and
                                        // planned objects are not charged.
                                        Singleton<EconomyController>.Instance.PayForConstructionAtPosition(totalCost, mousePostionSnapped2);
                                    }
                                }
                                else
                                {
                                    if (isMovingDown)
                                    {
                                        for (int l = 0; l <= delta.y / snapSize; l++)
                                        {
                                            // Downward runs face 270 degrees and upward runs face
                                            // 90.
                                            if (PlacementUtils.InstantiateTiles(placeableObject, new Vector2(startPos.x, startPos.y - l * gridSize.y), 270f, floor))
                                            {
                                                totalCost += placeableObject.ObjectCost;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int l = 0; l >= delta.y / snapSize; l--)
                                        {
                                            if (PlacementUtils.InstantiateTiles(placeableObject, new Vector2(startPos.x, startPos.y - l * gridSize.y), 90f, floor))
                                            {
                                                totalCost += placeableObject.ObjectCost;
                                            }
                                        }
                                    }
                                    endPos = new Vector2(startPos.x, mousePostionSnapped2.y);
                                    currentObject.transform.position = new Vector3(startPos.x, mousePostionSnapped2.y);
                                    if (!placeableObject.IsPlanned)
                                    {
                                        Singleton<EconomyController>.Instance.PayForConstructionAtPosition(totalCost, mousePostionSnapped2);
                                    }
                                }
                            }
                            else
                            {
                                // Diagonal tiles are always placed at rotation 0. The sum in totalCost
                                // is paid once after the loop.
                                for (int m = 0; m < vectorArray.Length; m += (int)snapSize)
                                {
                                    float x2 = vectorArray[m].x;
                                    float y2 = vectorArray[m].y;
                                    if (PlacementUtils.InstantiateTiles(placeableObject, new Vector2(x2, y2), 0f, floor))
                                    {
                                        totalCost += placeableObject.ObjectCost;
                                    }
                                }
                                if (!placeableObject.IsPlanned)
                                {
                                    Singleton<EconomyController>.Instance.PayForConstructionAtPosition(totalCost, mousePostionSnapped2);
                                }
                            }
                        }
                        // One frame passes before the follow-up steps below run.
                        yield return null;

                        PlacementUtils.StandardPlacementActions(placeableObject);
                        Vector2 pos;
                        Vector2 pos2;
                        // Builder update bounds are inset by half a snap step from each end.
                        // Example: altered start (3,4) and snapSize 1 give pos (3.5,4.5).
                        if (!isDiagonal)
                        {
                            pos = new Vector2(alteredStartPos.x + snapSize / 2f, alteredStartPos.y + snapSize / 2f);
                            pos2 = new Vector2(alteredEndPos.x - snapSize / 2f, alteredEndPos.y - snapSize / 2f);
                        }
                        else
                        {
                            pos = new Vector2(startPos.x + snapSize / 2f, startPos.y + snapSize / 2f);
                            pos2 = new Vector2(endPos.x - snapSize / 2f, endPos.y - snapSize / 2f);
                        }
                        // Fences refresh the generic builders for the whole span between pos and
                        // pos2 on this floor.
                        if (placeableObject is PlaceableStructure placeableStructure && placeableStructure.structureType == Enums.StructureType.Fence)
                        {
                            Singleton<BuildingController>.Instance.UpdateBuildersByTypeAndPos<GenericBuilder, PlaceableStructure>(pos, pos2, snapSize, floor, GridManager.GetStructureByTypeFromPosition<PlaceableStructure>);
                        }

                        // Straight runs update builders once over the span. Diagonal runs update
                        // each covered cell separately as a one-cell range.
                        if (placeableObject is IPlaceableObjectBuilderUpdate placeableObjectBuilderUpdate)
                        {
                            if (!isDiagonal)
                            {
                                placeableObjectBuilderUpdate.UpdateBuilders(pos, pos2);
                            }
                            else
                            {
                                for (int n = 0; n < vectorArray.Length; n++)
                                {
                                    placeableObjectBuilderUpdate.UpdateBuilders(vectorArray[n], vectorArray[n]);
                                }
                            }
                        }

                        // The taxiway overlay is refreshed after taxiway nodes are placed.
                        if (placeableObject is TaxiwayNodeModel)
                        {
                            Singleton<UIController>.Instance.ShowHideTaxiwayOverlay();
                        }

                        // Queue point sprites are refreshed after each build or removal on the
                        // queue.
                        if (queue is not null)
                        {
                            queue.UpdateQueuePointSprites();
                        }

                        // Tile sources merge around every position in the run; other objects merge
                        // by the object itself.
                        if (placeableObject is ITileSource tileSource2)
                        {
                            TileMerger.MergeSurroundingTiles(vectorArray, tileSource2);
                        }
                        else
                        {
                            TileMerger.MergeByPlaceableObject(placeableObject);
                        }
                        if (placeableObject.affectsAreas)
                        {
                            AreaManager<GenericArea>.CreateArea(placeableObject.FloorPosition);
                        }
                        // Clearing isAnchored ends this inner loop. Clearing lockedStartPos makes
                        // queue points fetch their next start on the following frame and anchor
                        // there again.
                        lockedStartPos = default;
                        isAnchored = false;
                        PlacementUtils.DisableDragger();
                        placeableObject.ToggleSprite(true);
                        if (isDiagonal)
                        {
                            DeleteDiagonalDraggers();
                            isDiagonal = false;
                        }
                    }
                }

                // Runs after every anchored session, including ones left by break, so no diagonal
                // marker outlives its line.
                DeleteDiagonalDraggers();
                alteredStartPos = default(Vector2);
                alteredEndPos = default(Vector2);
            }

            // Local function that captures canDragDiagonally and snapSize. steps is start minus
            // mouse. On success it returns a diagonal end |d| away on both axes, where d is the
            // larger component; otherwise it returns false with endPos at (0,0).
            bool ApplyDiagonalDrag(Vector2 steps, Vector2 startPos, out Vector2 endPos)
            {
                endPos = new Vector2();
                if (!canDragDiagonally)
                {
                    return false;
                }
                float absX = Math.Abs(steps.x);
                float absY = Math.Abs(steps.y);
                // Both axes must exceed one unit, so short or nearly straight drags stay
                // axis-locked.
                if (absX <= 1f || absY <= 1f)
                {
                    return false;
                }
                // Truncation makes the allowed difference grow with drag length: a longer axis of
                // at most 3 gives 0 (only exact diagonals), 4 to 11 gives 1, and 12 to 19 gives 2.
                // The result is multiplied by snapSize below.
                int toleranceSteps = (int)((Mathf.Max(absX, absY) / 4f + 1f) / 2f);
                // The x axis dominates. The end is placed |x| away on both axes, so the line is a
                // true diagonal. For example, steps (-8, 7) with snapSize 1 gives toleranceSteps = 1 and a
                // difference of 1, so endPos = startPos + (8, -8).
                if (absX >= absY && absX - absY <= snapSize * (float)toleranceSteps && absX - absY >= 0f)
                {
                    if (steps.x < 0f)
                    {
                        endPos = startPos + new Vector2(absX, -(float)Math.Sign(steps.y) * absX);
                    }
                    else
                    {
                        endPos = startPos - new Vector2(absX, (float)Math.Sign(steps.y) * absX);
                    }
                    return true;
                }
                // The y axis dominates. Example: steps (6,7) with snapSize 1 gives tolerance 1 and
                // a difference of 1, so endPos = startPos − (7,7). Steps (−5,7) differ by 2 and
                // return false.
                if (absY >= absX && absY - absX <= snapSize * (float)toleranceSteps && absY - absX >= 0f)
                {
                    if (steps.y < 0f)
                    {
                        endPos = startPos + new Vector2(-(float)Math.Sign(steps.x) * absY, absY);
                    }
                    else
                    {
                        endPos = startPos - new Vector2((float)Math.Sign(steps.x) * absY, absY);
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Static so that code outside the coroutine can also clear diagonal markers.
        /// </summary>
        public static void DeleteDiagonalDraggers()
        {
            // The list exists only after a taxiway drag has started, and the outer loop calls this
            // for every object type.
            if (diagonalDraggers == null)
            {
                return;
            }
            for (int i = 0; i < diagonalDraggers.Count; i++)
            {
                // Each marker is reset, then its GameObject is destroyed. The list is then cleared
                // so the next diagonal frame starts empty.
                diagonalDraggers[i].ResetDragger();
                UnityEngine.Object.Destroy(diagonalDraggers[i].gameObject);
            }
            diagonalDraggers.Clear();
        }
    }
}
