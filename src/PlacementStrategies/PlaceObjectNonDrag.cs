/*
 * Runs a one-object placement as a coroutine. Each frame it moves the held object to the snapped
 * cursor, applies template size when a TemplateObject is given, recomputes the border cells and
 * recolors the preview by legality and cost. A right click cancels. A left click with Control held
 * demolishes whatever lies on those border cells. A plain left click on a legal spot places a
 * copy, as tiles for ITileSource objects and as a new object otherwise, then charges for it and
 * applies template data. The loop ends on a right click, on a lost object, on the stop flag or on
 * a missing boundary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Utils;

namespace PlacementStrategies
{
    public class PlaceObjectNonDrag : IPlaceableObjectStrategy
    {
        /// <summary>
        /// Border cells of the held object as of the latest frame. It is public and static, so it
        /// outlives the coroutine and keeps whatever the last run wrote. It starts as an empty
        /// array.
        /// </summary>
        public static Vector3[] borderPositions = new Vector3[0];

        /// <summary>
        /// Must run as a Unity coroutine, because each yield return null waits one frame. When
        /// templateObject is set, its size, offset, color and parent references are applied to the
        /// placed copy.
        /// </summary>
        public IEnumerator PlaceObject(GameObject currentObject, PlaceableObject placeableObject, TemplateObject templateObject = null)
        {
            // A null object ends the coroutine before the first frame, so nothing is reset or
            // charged.
            if (currentObject == null)
            {
                yield break;
            }

            // SetPlacementColors rewrites this through ref each frame. Only a plain left click
            // checks it.
            bool isLegalPosition = true;
            // Relocation is read once at start, so for this run both the free pricing and the
            // demolition after placement follow the state at launch.
            bool relocationActive = Singleton<BuildingController>.Instance.RelocationActive;

            while (true)
            {
                // Yielding before any work skips the current frame. A mouse-down from the frame
                // the coroutine started is therefore not read as a placement click.
                yield return null;
                PlacementUtils.CheckPlayerInput(placeableObject);

                // Planning mode is re-read every frame, so it can be toggled while holding the
                // object. A planned placement skips payment below.
                placeableObject.IsPlanned = Singleton<BuildingController>.Instance.PlanningMode;

                if (currentObject == null || Singleton<BuildingController>.Instance.stopPlacement)
                {
                    // The stop flag is cleared as it is consumed, so it ends only this one
                    // placement.
                    Singleton<BuildingController>.Instance.stopPlacement = false;
                    yield break;
                }

                if (templateObject == null)
                {
                    // No template means the object sits exactly on the snapped cursor.
                    currentObject.transform.position = Singleton<CameraController>.Instance.GetMousePostionSnapped(placeableObject.snapSize, placeableObject.snapOffset);
                }
                else
                {
                    if (placeableObject is PlaceableRoom placeableRoom)
                    {
                        // Template rooms get both their visual scale (z fixed at 1) and the grid
                        // size used for border cells from the template size. This is reapplied
                        // every frame.
                        currentObject.transform.localScale = new Vector3(templateObject.roomProperties.size.x, templateObject.roomProperties.size.y, 1);
                        placeableRoom.roomSize = templateObject.roomProperties.size;
                        placeableObject.objectGridSize = templateObject.roomProperties.size;
                    }
                    else if (placeableObject is PlaceableLogotype placeableLogotype)
                    {
                        // A logotype also takes the template size as its grid size and scale, then
                        // refreshes its appearance for that size.
                        placeableLogotype.objectGridSize = templateObject.roomProperties.size;
                        currentObject.transform.localScale = new Vector3(templateObject.roomProperties.size.x, templateObject.roomProperties.size.y, 1);
                        placeableLogotype.SetObjectAppearance();
                    }

                    // The template's x and y are added to the snap offset, so a template piece
                    // keeps its place relative to the cursor. For example, snapOffset (0.5, 0.5)
                    // with x=2, y=-1 gives an offset of (2.5, -0.5).
                    currentObject.transform.position = Singleton<CameraController>.Instance.GetMousePostionSnapped(placeableObject.snapSize, placeableObject.snapOffset + new Vector2(templateObject.x, templateObject.y));
                }

                // Without a boundary no legality check can run, so the object is reset and
                // placement ends.
                if (placeableObject.boundary == null)
                {
                    PlacementUtils.ResetObject(placeableObject);
                    Debug.Log("Add Boundary Handler to object!");
                    yield break;
                }

                // The floor follows the current floor each frame. SetZOnFloor runs after it, so
                // the height matches the floor just set.
                placeableObject.Floor = FloorManager.currentFloor;

                placeableObject.SetZOnFloor();

                // The click handling below reuses this same array, both for Control-demolition and
                // as the builder endpoints.
                borderPositions = placeableObject.GetAllBorderPositions();

                // During relocation the preview is priced at 0. isLegalPosition comes back through
                // ref.
                PlacementUtils.SetPlacementColors(placeableObject, relocationActive ? 0 : placeableObject.ObjectCost, ref isLegalPosition, borderPositions);

                if (Input.GetMouseButtonDown(1))
                {
                    // A right click cancels: the dragger is disabled and the object reset. An
                    // active relocation is ended with false.
                    PlacementUtils.DisableDragger();

                    PlacementUtils.ResetObject(placeableObject);

                    if (relocationActive)
                    {
                        Singleton<BuildingController>.Instance.ResetRelocation(false);
                    }

                    yield break;
                }

                if (Input.GetMouseButtonDown(0))
                {
                    // A click on another game object resets the held object. The loop is not
                    // exited here.
                    if (Utils.IsMouseOverGameObject(true))
                    {
                        PlacementUtils.ResetObject(placeableObject);
                    }

                    else if (Utils.IsMouseOverUIInteractable())
                    {
                        // Clicks on interactable UI are ignored, so panels can be used while
                        // holding the object.
                        continue;
                    }

                    else
                    {
                        var holdingControl = Singleton<PlayerInputController>.Instance.IsHoldingDownControl();
                        // A plain click on an illegal spot places nothing. VerifyTemplatePlacement
                        // is still called, without an object.
                        if (!holdingControl && !isLegalPosition)
                        {
                            Singleton<BuildingController>.Instance.VerifyTemplatePlacement();
                            continue;
                        }

                        if (holdingControl)
                        {
                            // Control-click erases instead of placing. Legality is forced to true,
                            // every removable object on each border cell is gathered into one
                            // list, and the whole list is demolished together.
                            isLegalPosition = true;
                            var objectsToDestroy = new List<PlaceableObject>();

                            foreach (var position in borderPositions)
                            {
                                PlacementUtils.GetRemovableObjects(placeableObject, position, objectsToDestroy);
                            }

                            Singleton<DemolitionController>.Instance.DemolishListOfObjects(objectsToDestroy);
                        }
                        else
                        {
                            if (templateObject != null && placeableObject.IsColorable)
                            {
                                // The template color is stored as four floats read as RGBA.
                                var color = new Color(templateObject.color[0], templateObject.color[1], templateObject.color[2], templateObject.color[3]);
                                placeableObject.ColorObject(color);
                            }

                            PlaceableObject currentPlaceableObject;
                            if (placeableObject is ITileSource)
                            {
                                // Tile sources are not instantiated as an object; the held object
                                // stands in as the reference for later steps. Payment needs
                                // InstantiateTiles to return true, relocation to be off and the
                                // object not planned.
                                currentPlaceableObject = (PlaceableObject)placeableObject;

                                if (PlacementUtils.InstantiateTiles(placeableObject, currentObject.transform.position, currentObject.transform.eulerAngles.z, placeableObject.Floor) && !relocationActive && !placeableObject.IsPlanned)
                                {
                                    Singleton<EconomyController>.Instance.PayForConstruction(placeableObject.ObjectCost, currentObject.transform.position);
                                }
                            }
                            else
                            {
                                // Other objects get a real instance at the preview's position,
                                // rotation and floor.
                                currentPlaceableObject = PlacementUtils.InstantiateObject(placeableObject, currentObject.transform.position, currentObject.transform.eulerAngles.z, placeableObject.Floor);

                                // Planned objects are neither charged nor flagged. A relocated
                                // copy is not charged, but its shouldNotConstruct is cleared.
                                if (!placeableObject.IsPlanned)
                                {
                                    if (!relocationActive)
                                    {
                                        Singleton<EconomyController>.Instance.PayForConstruction(placeableObject.ObjectCost, currentPlaceableObject);
                                    }
                                    else
                                    {
                                        currentPlaceableObject.shouldNotConstruct = false;
                                    }
                                }
                            }

                            PlacementUtils.StandardPlacementActions(placeableObject);

                            (currentPlaceableObject as ConveyorBeltModel)?.SetRotation((int)currentPlaceableObject.transform.eulerAngles.z);

                            // Having this placed after instantiating conveyors ensures a proper preview for it
                            yield return null;

                            // Without a template, builders get the first and last border cells as
                            // the span, so borderPositions must hold at least one entry here.
                            if (templateObject == null)
                            {
                                (currentPlaceableObject as IPlaceableObjectBuilderUpdate)?.UpdateBuilders(borderPositions[0], borderPositions[borderPositions.Length - 1]);
                            }
                            else
                            {
                                if (currentPlaceableObject is ConveyorBeltModel conveyorBelt)
                                {
                                    // Template conveyors restore their settings from the template
                                    // object.
                                    conveyorBelt.SetConveyorBeltFromTemplateObject(templateObject);
                                }
                                else if (currentPlaceableObject is DeskController deskController && !templateObject.parentReferenceID.Equals(""))
                                {
                                    // A desk whose template has a non-empty parent reference gets
                                    // a queue reference to that ID and is added to the template
                                    // controller's desk list.
                                    deskController.queueReference = new Reference(templateObject.parentReferenceID);
                                    Singleton<TemplateController>.Instance.AddDeskToTempDeskWithStaticQueuesList(deskController);
                                }
                                else if (currentPlaceableObject is QueuePointModel queuePointModel)
                                {
                                    // Queue points reattach to their parent desk queue using the
                                    // template's parent ID, index and secondary rotation.
                                    queuePointModel.ReattachSelfToParentDeskQueue(templateObject.parentReferenceID, templateObject.uniqueIndex, templateObject.secondaryRotation);
                                }
                                else if (currentPlaceableObject is PlaceableRoom placeableRoom)
                                {
                                    placeableRoom.SetRoomFromTemplate();
                                }

                                if (currentPlaceableObject is ITileSource tileSource)
                                {
                                    // Only template placements merge the new tiles with their
                                    // neighbours here.
                                    TileMerger.MergeSurroundingTiles(currentPlaceableObject.GetAllBorderPositions(), tileSource);
                                }
                            }

                            if (currentPlaceableObject.affectsAreas)
                            {
                                // Objects that affect areas refresh the generic areas over their
                                // own border cells.
                                AreaManager<GenericArea>.UpdateZoneArea(currentPlaceableObject.GetAllBorderPositions());
                            }

                            // Verification runs after every successful plain placement, this time
                            // with the placed object.
                            Singleton<BuildingController>.Instance.VerifyTemplatePlacement(currentPlaceableObject);
                        }

                        // On relocation the old object is demolished only after its copy is
                        // placed, then relocation ends with true, which stops placement on the
                        // next frame. A Control-click places no copy and keeps the relocation.
                        if (relocationActive && !holdingControl)
                        {
                            // With no relocated object stored, nothing is demolished, but the
                            // relocation still ends with true.
                            if (Singleton<BuildingController>.Instance.relocatedObject != null)
                            {
                                Singleton<DemolitionController>.Instance.DemolishObject(Singleton<BuildingController>.Instance.relocatedObject);
                            }
                            Singleton<BuildingController>.Instance.ResetRelocation(true);
                        }
                    }
                }
            }
        }
    }
}
