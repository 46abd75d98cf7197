using System.Collections.Generic;
using static Enums;

/// <summary>
/// This class stores information about objects from the building controller.
/// It first runs the game by holding a reference to building controller, requesting the objects and then storing it in a list.
/// It then serves as a dynamic getter, allowing the game to request items at runtime.
/// </summary>
public static class ObjectDescriptionController
{
    static readonly List<PlaceableObject> listOfObjects;

    static ObjectDescriptionController()
    {
        listOfObjects = new List<PlaceableObject>();
        GenerateZoneAndRoomDescriptions();
    }

    /// <summary>
    /// This function allows a request for a structure of any type by name. Returns the prefab unless there is nothing with such name. Does not apply to specific types since these are managed by a different controller by abstraction.
    /// </summary>
    /// <param name="structureType"></param>
    /// <returns></returns>
    public static PlaceableObject GetObjectDescription(StructureType structureType)
    {
        // Returns null when no prefab exists for the type.
        return Singleton<BuildingController>.Instance.GetStructureGameObject(structureType)?.GetComponent<PlaceableObject>();
    }
    
    /// <summary>
    /// This function allows a request for a structure of any type by name. Returns the prefab unless there is nothing with such name. Does not apply to specific types since these are managed by a different controller by abstraction.
    /// </summary>
    /// <param name="roadType"></param>
    /// <returns></returns>
    public static PlaceableObject GetObjectDescription(RoadType roadType)
    {
        return Singleton<BuildingController>.Instance.GetStructureGameObject(StructureType.Road, roadType)?.GetComponent<PlaceableObject>();
    }

    /// <summary>
    /// This function returns a reference to the requested item description.
    /// </summary>
    /// <param name="itemType"></param>
    /// <returns></returns>
    public static PlaceableObject GetObjectDescription(ItemType itemType)
    {
        return Singleton<BuildingController>.Instance.GetItemGameObject(itemType)?.GetComponent<PlaceableObject>();
    }

    /// <summary>
    /// This function returns a reference to requested zones, be it specific or generic.
    /// </summary>
    /// <param name="zoneType"></param>
    /// <param name="genericZoneType"></param>
    /// <param name="specificZoneType"></param>
    /// <returns></returns>
    public static PlaceableObject GetObjectDescription(ZoneType zoneType, GenericZoneType genericZoneType, SpecificZoneType specificZoneType)
    {
        for (int i = 0; i < listOfObjects.Count; i++)
        {
            PlaceableObject _description = listOfObjects[i];
            if (_description is PlaceableZone)
            {
                // Writes the requested subtype onto the shared cached prefab component and returns
                // it, so every caller gets the same mutated object.
                if (_description is GenericZone && zoneType == ZoneType.GenericZoneType)
                {
                    (_description as GenericZone).genericZoneType = genericZoneType;
                    return _description as GenericZone;
                }
                else if (_description is SpecificZone && zoneType == ZoneType.SpecificZoneType)
                {
                    (_description as SpecificZone).specificZoneType = specificZoneType;
                    return _description as SpecificZone;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the cached room description: the baggage claim room for baggage claim areas, the
    /// generic room for every other room type.
    /// </summary>
    /// <param name="roomType"></param>
    /// <returns></returns>
    public static PlaceableObject GetObjectDescription(RoomType roomType)
    {
        for (int i = 0; i < listOfObjects.Count; i++)
        {
            PlaceableObject _description = listOfObjects[i];
            if (_description is PlaceableRoom && (_description is BaggageClaimRoom) == (roomType == RoomType.BaggageClaimArea))
            {
                return _description;
            }
        }

        return null;
    }

    /// <summary>
    /// Generates the listOfObjects, caching a local reference to each building controller prefab for dynamic runtime inspection.
    /// </summary>
    private static void GenerateZoneAndRoomDescriptions()
    {
        // The order of this list decides which entry the lookups above find first.
        listOfObjects.Add(Singleton<BuildingController>.Instance.genericZone.GetComponent<GenericZone>());
        listOfObjects.Add(Singleton<BuildingController>.Instance.specificZone.GetComponent<SpecificZone>());
        listOfObjects.Add(Singleton<BuildingController>.Instance.room.GetComponent<PlaceableRoom>());
        listOfObjects.Add(Singleton<BuildingController>.Instance.baggageClaimRoom.GetComponent<BaggageClaimRoom>());
    }
}
