/*
 * Starts placement of placeable objects, zones and rooms. Each public entry point instantiates a
 * copy of a prefab, adjusts its settings (rotation, relocation data, planning flag, template data)
 * and then starts the PlaceObject coroutine. The coroutine loads the object's variation into the
 * static VariationsHandler and shows the grid. After waiting one frame, it runs the strategy
 * chosen by the object's placement type. When the strategy finishes, it hides the message panel,
 * allows floor changes again and triggers a full connection update. The static hasAttemptedBuild
 * flag is set while that strategy phase runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Enums;
using UnityEngine;

public class ObjectPlacementController : MonoBehaviour
{
    public void SetObject(GameObject obj, int rotation, TemplateObject templateObject = null)
    {
        // If the prefab refuses to start placement, the grid is hidden and nothing is
        // instantiated. The timed warning appears only when the airport has no delivery site.
        if (!obj.GetComponent<PlaceableObject>().CanInitiatePlacement())
        {
            Singleton<EnvironmentController>.Instance.ToggleGrid(false);
            GameMessagePanelUI.Instance.HidePanel();
            if(!Singleton<AirportController>.Instance.hasDeliverySite)
            {
                GameMessagePanelUI.Instance.ShowTextDuration(LocalizationManager.GetLocalizedValue("ObjectPlacementController.cs.key.1"), Color.white, true, SingletonNonDestroy<DataPlaceholderColors>.Instance.NotLegalOverlayColor, 2f);
            }
            return;
        }
  
        GameObject currentObject = Instantiate(obj);
        PlaceableObject placeableObject = currentObject.GetComponent<PlaceableObject>();
        // The requested rotation is applied first. During relocation it is replaced below by the
        // relocated object's z angle rounded to an int.
        placeableObject.CorrectObjectRotation(rotation);
        if (Singleton<BuildingController>.Instance.RelocationActive && Singleton<BuildingController>.Instance.relocatedObject != null)
        {
            // Relocation copies the old object's colour and forces a single non-drag placement. If
            // the old object was already built, construction is skipped.
            var relocatedObject = Singleton<BuildingController>.Instance.relocatedObject;
            if (placeableObject.IsColorable) placeableObject.ColorObject(relocatedObject.GetFirstColorableSpriteColor());
            placeableObject.placementType = Enums.PlacementType.NonDragable;
            placeableObject.shouldNotConstruct = relocatedObject.isBuilt;
            placeableObject.CorrectObjectRotation(Utils.RoundToIntLikeANormalPerson(relocatedObject.Rotation.eulerAngles.z));
        }
        // In planning mode every object except taxiway nodes and zones is marked as planned.
        if (Singleton<BuildingController>.Instance.PlanningMode && !(placeableObject is TaxiwayNodeModel) && !(placeableObject is PlaceableZone)) placeableObject.IsPlanned = true;

        // Template objects are always placed as one non-drag object. Logotypes take their grid
        // size from the template's room size and then recompute their snap offset and appearance.
        if (templateObject != null)
        {
            if (placeableObject.placementType != PlacementType.NonDragable)
            {
                placeableObject.placementType = Enums.PlacementType.NonDragable;
            }

            if (placeableObject is PlaceableLogotype logotype)
            {
                logotype.objectGridSize = templateObject.roomProperties.size;
                logotype.SetSnapOffset();
                logotype.SetObjectAppearance();
            }
        }
        // Objects barred from upper floors switch the view to floor 0 before placement begins.
        if (placeableObject.cannotBePlacedOnUpperFloors && FloorManager.currentFloor > 0)
        {
            FloorManager.SetFloor(0);
        }
        StartCoroutine(PlaceObject(currentObject, placeableObject, templateObject));
    }

    /// <summary>
    /// Static flag: set after the first yielded frame of PlaceObject and cleared once the strategy
    /// coroutine has finished.
    /// </summary>
    public static bool hasAttemptedBuild = false;

    private IEnumerator PlaceObject(GameObject currentObject, PlaceableObject placeableObject, TemplateObject templateObject = null)
    {
        // Objects without variations write their own size, quality and index into the static
        // VariationsHandler. PlacementUtils later reads these values when it instantiates copies.
        if (!placeableObject.hasVariations)
        {
            VariationsHandler.CurrentVariationSizeType = placeableObject.objectSize;
            VariationsHandler.CurrentVariationQualityType = placeableObject.objectQuality;
            VariationsHandler.currentVariationIndex = placeableObject.variationIndex;
        }
        if (VariationsHandler.setVariationsColor) placeableObject.ColorObject(VariationsHandler.currentVariationColor);
        if (VariationsHandler.setVariationsRotation) placeableObject.transform.rotation = Quaternion.Euler(0, 0, VariationsHandler.currentVariationRotation);
        // PrePlacement and the grid are set up, then one frame passes before the strategy starts.
        placeableObject.PrePlacement(templateObject);
        Singleton<EnvironmentController>.Instance.ToggleGrid(true);
        yield return null;
        hasAttemptedBuild = true;
        if (templateObject != null)
        {
            if (placeableObject is PlaceableItem item)
            {
                // A template item that belongs inside a room no longer has to be placed within a
                // room.
                if (templateObject.inRoom)
                {
                    item.mustBeWithinRoom = false;
                }
            }
        }
        // Waits for the whole strategy coroutine, then one more frame, before the cleanup runs.
        yield return StartCoroutine(GetPlacementStrategy(placeableObject.PlacementType).PlaceObject(currentObject, placeableObject, templateObject));
        yield return null;
        GameMessagePanelUI.Instance.HidePanel();
        FloorManager.allowFloorChange = true;
        hasAttemptedBuild = false;
        Singleton<ConnectionManager>.Instance.TriggerUpdate(Enums.ConnectionTriggerType.All, false);
    }

    /// <summary>
    /// Zone overloads name the instance after its zone enum value and pass no template.
    /// </summary>
    public void SetZone(GameObject zone, GenericZoneType genericZoneType)
    {
        GameObject currentZone = Instantiate(zone);
        GenericZone genericZone = currentZone.GetComponent<GenericZone>();
        genericZone.genericZoneType = genericZoneType;
        currentZone.name = genericZone.genericZoneType.ToString();
        StartCoroutine(PlaceObject(currentZone, genericZone));
    }

    public void SetZone(GameObject zone, SpecificZoneType specificZoneType)
    {
        GameObject currentZone = Instantiate(zone);
        SpecificZone specificZone = currentZone.GetComponent<SpecificZone>();
        specificZone.specificZoneType = specificZoneType;
        currentZone.name = specificZone.specificZoneType.ToString();
        StartCoroutine(PlaceObject(currentZone, specificZone));
    }

    /// <summary>
    /// A template room with an even size on an axis gets a half-cell snap offset on that axis. For
    /// example, size (4, 3) sets snapOffset.x to 0.5 and leaves y at the prefab value. It also
    /// takes the template's rotation.
    /// </summary>
    public void SetRoom(GameObject room, RoomType roomType, bool isPlanned, TemplateObject t = null)
    {
        GameObject currentRoom = Instantiate(room);
        PlaceableRoom placeableRoom = currentRoom.GetComponent<PlaceableRoom>();
        placeableRoom.roomType = roomType;
        placeableRoom.isPlanned = isPlanned;

        if (t != null)
        {
            placeableRoom.placementType = Enums.PlacementType.NonDragable;
            if (t.roomProperties.size.x % 2 == 0) placeableRoom.snapOffset.x = .5f;
            if (t.roomProperties.size.y % 2 == 0) placeableRoom.snapOffset.y = .5f;
            placeableRoom.CorrectObjectRotation(t.rot);
        }
        StartCoroutine(PlaceObject(currentRoom, placeableRoom,t));
    }

    /// <summary>
    /// Returns a new strategy instance on every call. Any type other than NonDragable or
    /// LineDragable falls back to square drag.
    /// </summary>
    private IPlaceableObjectStrategy GetPlacementStrategy(Enums.PlacementType placementType)
    {
        if (placementType == Enums.PlacementType.NonDragable)
        {
            return new PlacementStrategies.PlaceObjectNonDrag();
        }
        if (placementType == Enums.PlacementType.LineDragable)
        {
            return new PlacementStrategies.PlaceObjectLineDrag();
        }
        return new PlacementStrategies.PlaceObjectSquareDrag();

    }
}
