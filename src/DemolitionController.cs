/*
 * Singleton that switches demolition mode on and off, updating panels, grid, cursor and mouse
 * light. It removes placeable objects either at once or, when construction is simulated, by
 * toggling them in the deconstruction queue. The demolitionActive and foundationDemolisher flags
 * are the shared state. IsRemoveableObject reads foundationDemolisher to decide whether built
 * terminals qualify. DemolishObject tears an object down in order: remove it, unsubscribe its
 * timers, clear transition data and overlays, refresh the grid, clear notifications, destroy it,
 * then refresh connections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DemolitionController : Singleton<DemolitionController>
{
    public bool demolitionActive;
    /// <summary>
    /// When set, IsRemoveableObject accepts built PlaceableTerminal objects.
    /// </summary>
    public bool foundationDemolisher;
    public bool containsOccupiedTaxiway;

    public void ToggleDemolition(bool status)
    {
        demolitionActive = status;

        if (demolitionActive) {
            ObjectPlacementController.hasAttemptedBuild = true;
            UIController.Instance.HideAllPanels();
            EnvironmentController.Instance.ToggleGrid(true);
            UIController.Instance.SetBulldozerCursor();
            MouseLightHandler.Instance.EnableLight();
        } else {
            InteractionPanelUI.Instance.ResetAllBuildButtons();
            EnvironmentController.Instance.ToggleGrid(false);
            UIController.Instance.SetNormalCursor();

            // The mouse light is switched off only if PlaceablePanelUI is not open.
            if (PlaceablePanelUI.Instance.isPanelOpen == false) {
                MouseLightHandler.Instance.DisableLight();
            }
        }
    }

    public void ActivateDemolition()
    {
        if (demolitionActive == false) {
            ToggleDemolition(true);
        }
    }

    public void ToggleDemolition()
    {
        ToggleDemolition(!demolitionActive);
    }

    public void ToggleFoundationDemolition(bool status)
    {
        foundationDemolisher = status;
        ToggleDemolition(status);
    }

    public void ToggleAllDemolition(bool status)
    {
        // ToggleDemolition runs twice here, once directly and once inside
        // ToggleFoundationDemolition, so its UI side effects repeat.
        ToggleDemolition(status);
        ToggleFoundationDemolition(status);
    }

    public void DemolishSinglePlaceableObject(PlaceableObject plo)
    {
        if (plo == null) {
            return;
        }

        // Under simulated construction, the object is toggled in the operations queue: a built,
        // idle object is queued, and anything else is dequeued.
        if (ConstructionController.Instance.simulateConstruction == true && plo.shouldNotConstruct == false) {
            AddRemoveToConstructionQueue(plo, false);
        } else {
            DemolishObject(plo);
        }
    }

    public void DemolishListOfObjects(List<PlaceableObject> list, bool allowAllDemolish = false, bool forceDemolish = false)
    {
        List<Vector3> areaBorderPositions = new List<Vector3>();
        // Duplicates are removed first, because AddRemoveToConstructionQueue toggles, and a
        // repeated entry would queue an object and then immediately dequeue it.
        list = list.Distinct().ToList();

        float totalCost = 0;

        if (list.Count > 0) {
            string tempMbos = "";

            for (int i = 0; i < list.Count; i++) {
                PlaceableObject plo = list[i];

                // Objects at illegal world positions are skipped; the message written into
                // tempMbos is discarded.
                if (GridController.Instance.IsLegalWorldPosition(new Vector3[] { plo.Position }, ref tempMbos, false) == false) {
                    continue;
                }

                // allowAllDemolish bypasses only IsRemoveableObject; the CanDemolish and
                // QueuePointModel checks still apply.
                if (allowAllDemolish == false && IsRemoveableObject(plo) == false) {
                    continue;
                }

                // Every listed object must implement IRemovableObject, since a direct cast would
                // throw otherwise.
                if (((IRemovableObject)plo).CanDemolish() == false) {
                    continue;
                }

                if (plo is QueuePointModel) {
                    continue;
                }

                // Planned objects skip the queue and are demolished directly. In the queued
                // branch, border positions are gathered only for unbuilt area-affecting objects.
                if (ConstructionController.Instance.simulateConstruction == true && plo.shouldNotConstruct == false && plo.IsPlanned == false) {
                    totalCost += AddRemoveToConstructionQueue(plo, forceDemolish);

                    if (plo.isBuilt == false && plo.affectsAreas == true) {
                        areaBorderPositions.AddRange(plo.GetAllBorderPositions());
                    }
                } else {
                    if (plo.affectsAreas == true) {
                        areaBorderPositions.AddRange(plo.GetAllBorderPositions());
                    }

                    DemolishObject(plo);
                }
            }

            // Areas are reset once, over all collected border positions, after the loop.
            if (areaBorderPositions.Count > 0) {
                AreaManager<GenericArea>.ResetArea(areaBorderPositions.ToArray(), true);
            }
        }
    }

    public void DemolishObject(PlaceableObject plo)
    {
        if (plo == null || plo.gameObject == null) {
            return;
        }

        plo?.Remove();

        // An object may implement several time-observer interfaces, so each check is independent.
        if (plo is IObserverMinutesTime) {
            TimeController.Instance.Unsubscribe(plo as IObserverMinutesTime);
        }

        if (plo is IObserverHoursTime) {
            TimeController.Instance.Unsubscribe(plo as IObserverHoursTime);
        }

        if (plo is IObserverDaysTime) {
            TimeController.Instance.Unsubscribe(plo as IObserverDaysTime);
        }

        // The transition data is removed first, then zones are revalidated starting from its lower
        // node.
        if (plo is IFloorTransition transitionNode && transitionNode.TransitionData != null) {
            transitionNode.TransitionData.Remove();
            AreaManager<ZoneArea>.ValidateAreaFrom(transitionNode.TransitionData.LowerNode);
        }

        if (plo is PlaceableRoom == false && plo.hasOverlaySprite) {
            // Built structures other than taxiway nodes get earth patches placed. Other objects
            // have existing patches within their area set to self-destroy.
            if (plo is PlaceableStructure && plo.isBuilt == true && (plo is TaxiwayNodeModel) == false) {
                EnvironmentController.Instance.PlaceEarthPatches(plo.Transform.position, plo.GetAdjustedObjectAreaSize(), true, plo.Floor);
            } else {
                EnvironmentController.Instance.EnableSelfDestroyOnEarthPatchesWithinArea(plo.boundary.GetBorderCenter(), plo.GetAdjustedObjectAreaSize());
            }

            plo.overlay.TogglePlacementOverlay(false, false);
            plo.overlay.ToggleConstructionOverlay(false);
            plo.ToggleSprite(false);

            if (plo.isBuilt) {
                ConstructionController.Instance.TriggerConstructionEffect(plo, Enums.ConstructionOperation.Deconstruct);
            }
        }

        // Border positions are computed once and shared by the walkable and zone updates.
        if (plo.boundary.hasWalkableAffectingLayer == true || plo.boundary.hasZoneAffectingLayer == true || plo.affectsAreas == true) {
            Vector3[] allBorderPos = plo.GetAllBorderPositions();

            if (plo.boundary.hasWalkableAffectingLayer == true) {
                GridManager.UpdateWalkableStatusOnPositions(allBorderPos);
            }

            if (plo.boundary.hasZoneAffectingLayer == true) {
                GridManager.UpdateZoneOnPositions(allBorderPos);
            }
        }

        // isBuilt is cleared before destruction, because Unity's Destroy takes effect only at the
        // end of the frame.
        plo.isBuilt = false;
        NotificationController.Instance.RemoveAllAssociatedNotifications(plo.ReferenceBytes);

        if (plo != null && plo.gameObject != null) {
            UnityEngine.Object.Destroy(plo.gameObject);
        }

        ConnectionManager.Instance.TriggerUpdate(Enums.ConnectionTriggerType.All, false);
    }

    /// <summary>
    /// Only TaxiwayNodeModel entries are examined. Returns true at the first matching node whose
    /// occupied count is above zero, and false for an empty list.
    /// </summary>
    public bool ContainsOccupiedObjects(List<PlaceableObject> ploList)
    {
        for (int i = 0; i < ploList.Count; i++) {
            if (ploList[i] is TaxiwayNodeModel) {
                if (TaxiwayController.Instance.GetNodeAtPosition(ploList[i].transform.position) is Nodes.TaxiwayNode taxiwayNode) {
                    if (taxiwayNode.GetOccupiedCount() > 0) {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Check order matters: an unbuilt object returns true before the runway, stand and deicing
    /// checks are reached. So an unbuilt RunwayModel is removable, while a built one is not. A
    /// built terminal is removable only when foundationDemolisher is set.
    /// </summary>
    public bool IsRemoveableObject(PlaceableObject plo)
    {
        if (plo == null) {
            return false;
        }

        if (plo.isFixedObject) {
            return false;
        }

        if (plo is PlaceableRoom) {
            return false;
        }

        if (plo is QueuePointModel) {
            return false;
        }

        if (plo.isBuilt == false) {
            return true;
        } else {
            if (plo is PlaceableTerminal) {
                if (foundationDemolisher) {
                    return true;
                }

                return false;
            }
        }

        if (plo is RunwayModel) {
            return false;
        }

        if (plo is StandModel) {
            return false;
        }

        if (plo is DeicingPadController) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Acts as a toggle. A built object with no construction or deconstruction in progress is
    /// marked and queued for Deconstruct, with a floating message. Otherwise the object is dequeued
    /// and unmarked. ObjectCost is returned in both cases.
    /// </summary>
    public float AddRemoveToConstructionQueue(PlaceableObject plo, bool forceDemolish = false)
    {
        if (plo.isBuilt == true && plo.constructionInProgress == false && plo.deconstructionInProgress == false) {
            plo.isMarkedForDemolish = true;
            ConstructionController.Instance.AddObjectToOperationsQueue(plo, Enums.ConstructionOperation.Deconstruct);
            GameMessagePanelUI.Instance.ShowTextDuration(LocalizationManager.GetLocalizedValue("DemolitionController.cs.key.0"), Color.white, true, plo.transform.position, 0.5f);
        } else {
            ConstructionController.Instance.RemoveObjectFromOperationsQueue(plo);
            plo.isMarkedForDemolish = false;
        }

        return plo.ObjectCost;
    }
}
