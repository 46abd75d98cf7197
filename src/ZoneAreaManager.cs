/*
 * Groups secure-zone person nodes into connected areas by supplying the generic AreaManager's
 * static callbacks, then answers item-location queries over those areas. The callbacks are set
 * only when InitializeZoneAreaManager runs. Each node's area number is read from and written to
 * its own zoneAreaNbr field. GetItemsInSameArea keeps the placed items of one type whose floor
 * position falls in the request's zone area, and can also require a matching international or
 * generic area.
 */
using UnityEngine;
using static Enums;
using Nodes;
using System.Collections.Generic;

public class ZoneAreaManager : AreaManager<ZoneArea>
{
    public static void InitializeZoneAreaManager()
    {
        // These assignments replace whatever delegates the base class held, and transition areas
        // are switched on.
        nodesCompatible = NodesCompatible;
        getAreaNbr = GetAreaNbr;
        setAreaNbr = SetAreaNbr;
        isCorrectType = IsCorrectType;
        allowTransitionAreas = true;
    }

    private static bool NodesCompatible(PersonNode currentNode, PersonNode neighbourNode)
    {
        // Both nodes must be secure-zone tiles, so an area never spreads across a non-secure tile.
        return IsCorrectType(currentNode) && IsCorrectType(neighbourNode); // If it's a secure zone then only secure zone tiles are authorized.
    }

    private static bool IsCorrectType(PersonNode node)
    {
        return node.GenericZoneType == GenericZoneType.SecureZone;
    }

    private static int GetAreaNbr(PersonNode currentNode)
    {
        return currentNode.zoneAreaNbr;
    }

    private static void SetAreaNbr(PersonNode currentNode, int areaNbr)
    {
        currentNode.zoneAreaNbr = areaNbr;
    }

    public static List<T> GetItemsInSameArea<T>(ItemType itemType, Vector3 requestPosition, bool includeInternationalZone = false, bool includeGenericArea = false) where T : PlaceableItem
    {
        int areaNumber = GetAreaNumber(requestPosition);
        // -1 fills the slot when an extra check is off, and the condition below short-circuits
        // before it is ever compared.
        int internationalAreaNbr = includeInternationalZone ? AreaManager<InternationalArea>.GetAreaNumber(requestPosition) : -1;
        int genericAreaNbr = includeGenericArea ? AreaManager<GenericArea>.GetAreaNumber(requestPosition) : -1;
        int floor = (int)requestPosition.z;

        DynamicSimpleArray<PlaceableItem> itemsOfSpecificType = Singleton<BuildingController>.Instance.
            GetDynamicArrayOfSpecificItemType(itemType);

        PlaceableItem item;
        List<T> itemsInSameArea = new();
        
        bool isReceptionDesk = itemType == ItemType.InformationDesk;

        for (int i = 0; i < itemsOfSpecificType.Length; i++)
        {
            item = itemsOfSpecificType.array[i];

            // Information desks that belong to a room are skipped, so only standalone desks are
            // kept.
            if(isReceptionDesk && item.ParentRoom != null) // PickUp Desk are also classified as reception desk
                continue;

            Vector3 roomPos = item.FloorPosition;
            int roomFloor = item.Floor;

            // The generic-area match only applies on the request's floor. For a request at z =
            // 2.7, the floor is 2, and an item on floor 3 passes without a generic comparison.
            if (GetAreaNumber(roomPos) == areaNumber && 
                (!includeInternationalZone || AreaManager<InternationalArea>.GetAreaNumber(roomPos) == internationalAreaNbr) &&
                (!includeGenericArea || (roomFloor != floor || AreaManager<GenericArea>.GetAreaNumber(roomPos) == genericAreaNbr)))
            {
                itemsInSameArea.Add(item as T);
            }
        }

        return itemsInSameArea;
    }

    public static bool DoesItemExistInArea(ItemType itemType, Vector3 position, bool includeInternationalZone = false)
    {
        // Generic areas are not checked here.
        return GetItemsInSameArea<PlaceableItem>(itemType, position, includeInternationalZone).Count > 0;
    }

    public static bool IsSecureButNotStaff()
    {
        for(int i = 0; i < areasList.Count; i++)
        {
            ZoneArea zone = areasList[i];
            for (int j = 0; j < zone.nodes.Length; j++)
            {
                // Each area node's world position is mapped back to its grid node, and the first
                // secure tile with no specific zone type returns true.
                PersonNode node = GridManager.GetPersonNodeFromPosition(zone.nodes.array[j].worldPosition);
                if (node.SpecificZoneType == SpecificZoneType.None && node.GenericZoneType == GenericZoneType.SecureZone)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
