/*
 * Sorts placed objects into growable per-type buckets, with separate dictionaries for structures,
 * items and rooms keyed by their type enums. AddObject creates a bucket with starting size 16 the
 * first time a type appears and writes the slot index returned by Add into the object's
 * arrayManagerIndex; RemoveObject later uses that index to clear the slot. Lookups for types never
 * added return shared empty buckets rather than null, and aircraft and helicopter stands can be
 * fetched as one combined array.
 */
using System.Collections.Generic;

[System.Serializable]
public class BuildingArrayManager
{
    /// <summary>
    /// Buckets are created on first add and never removed, so a type keeps its bucket after its
    /// last object is removed.
    /// </summary>
    public Dictionary<Enums.StructureType, DynamicSimpleArray<PlaceableStructure>> structureTypes;
    public Dictionary<Enums.ItemType, DynamicSimpleArray<PlaceableItem>> itemTypes;
    public Dictionary<Enums.RoomType, DynamicSimpleArray<PlaceableRoom>> roomTypes;

    private const int startSize = 16;

    /// <summary>
    /// Returned for unknown types; one instance per kind serves every such lookup, so adding to it
    /// would affect all of them.
    /// </summary>
    private readonly DynamicSimpleArray <PlaceableItem> emptyItemArray = new DynamicSimpleArray<PlaceableItem>(0);
    private readonly DynamicSimpleArray<PlaceableStructure> emptyStructureArray = new DynamicSimpleArray<PlaceableStructure>(0);
    private readonly DynamicSimpleArray<PlaceableRoom> emptyRoomeArray = new DynamicSimpleArray<PlaceableRoom>(0);

    public BuildingArrayManager()
    {
        structureTypes = new Dictionary<Enums.StructureType, DynamicSimpleArray<PlaceableStructure>>();
        itemTypes = new Dictionary<Enums.ItemType, DynamicSimpleArray<PlaceableItem>>();
        roomTypes = new Dictionary<Enums.RoomType, DynamicSimpleArray<PlaceableRoom>>();
    }

    /// <summary>
    /// Only structures, items and rooms are stored; any other PlaceableObject is ignored.
    /// </summary>
    public void AddObject(PlaceableObject plo)
    {
        if (plo is PlaceableStructure plpu)
        {
            if (structureTypes.TryGetValue(plpu.structureType, out DynamicSimpleArray<PlaceableStructure> structureArray))
            {
                //Set arrayManagerIndex to equal the array index
                plpu.arrayManagerIndex = structureArray.Add(plpu);
            }
            else
            {
                // First object of this type: the bucket is made, filled and then registered.
                DynamicSimpleArray<PlaceableStructure> newStructureArray = new DynamicSimpleArray<PlaceableStructure>(startSize);

                //Set arrayManagerIndex to equal the array index
                plpu.arrayManagerIndex = newStructureArray.Add(plpu);
                structureTypes.Add(plpu.structureType, newStructureArray);
            }
        }
        else if (plo is PlaceableItem plit)
        {
            if (itemTypes.TryGetValue(plit.itemType, out DynamicSimpleArray<PlaceableItem> itemArray))
            {
                //Set arrayManagerIndex to equal the array index
                plit.arrayManagerIndex = itemArray.Add(plit);
            }
            else
            {
                DynamicSimpleArray<PlaceableItem> newItemArray = new DynamicSimpleArray<PlaceableItem>(startSize);

                //Set arrayManagerIndex to equal the array index
                plit.arrayManagerIndex = newItemArray.Add(plit);
                itemTypes.Add(plit.itemType, newItemArray);
            }
        }
        else if (plo is PlaceableRoom plr)
        {
            if (roomTypes.TryGetValue(plr.roomType, out DynamicSimpleArray<PlaceableRoom> matArray))
            {
                //Set arrayManagerIndex to equal the array index
                plr.arrayManagerIndex = matArray.Add(plr);
            }
            else
            {
                DynamicSimpleArray<PlaceableRoom> newMatArray = new DynamicSimpleArray<PlaceableRoom>(startSize);

                //Set arrayManagerIndex to equal the array index
                plr.arrayManagerIndex = newMatArray.Add(plr);
                roomTypes.Add(plr.roomType, newMatArray);
            }
        }
    }

    /// <summary>
    /// Uses the index saved by AddObject and the object's current type field; if that type changed
    /// since adding, a different bucket is looked up, or none is found and nothing is removed.
    /// </summary>
    public void RemoveObject(PlaceableObject plo)
    {
        if (plo is PlaceableStructure plpu)
        {
            if (structureTypes.TryGetValue(plpu.structureType, out DynamicSimpleArray<PlaceableStructure> structureArray))
            {
                structureArray.Remove(plpu.arrayManagerIndex);
            }
        }
        else if (plo is PlaceableItem plit)
        {
            if (itemTypes.TryGetValue(plit.itemType, out DynamicSimpleArray<PlaceableItem> itemArray))
            {
                itemArray.Remove(plit.arrayManagerIndex);
            }
        }
        else if (plo is PlaceableRoom plr)
        {
            if (roomTypes.TryGetValue(plr.roomType, out DynamicSimpleArray<PlaceableRoom> matArray))
            {
                matArray.Remove(plr.arrayManagerIndex);
            }
        }
    }

    public DynamicSimpleArray<PlaceableStructure> GetStructureArrayByType(Enums.StructureType structureType) 
    {
        return structureTypes.TryGetValue(structureType, out DynamicSimpleArray<PlaceableStructure> plArr) ? plArr : emptyStructureArray;
    }
    public PlaceableStructure[] GetStructuresCombinaionArrayByType(Enums.StructureType structureType)
    {
        // The | operator binds tighter than && and does not short-circuit, so for AllStandTypes
        // both lookups always run and assign their out values, and the join happens when either
        // bucket exists. Any other type falls through to an empty array.
        if (structureType == Enums.StructureType.AllStandTypes && structureTypes.TryGetValue(Enums.StructureType.AircraftStand, out DynamicSimpleArray<PlaceableStructure> aircraftStandArr) 
            | structureTypes.TryGetValue(Enums.StructureType.HelicopterStand, out DynamicSimpleArray<PlaceableStructure> helicopterStandArr))
        {
            // A missing bucket leaves its out value null and contributes an empty array; e.g.
            // aircraft stands present with no helicopter bucket returns the aircraft array joined
            // with nothing.
            return Utils.JoinArrays(aircraftStandArr != null ? aircraftStandArr.array : new PlaceableStructure[]{ }, helicopterStandArr != null ? helicopterStandArr.array : new PlaceableStructure[] { });
        }

        return new PlaceableStructure[] { };
    }
    public DynamicSimpleArray<PlaceableItem> GetItemArrayByType(Enums.ItemType itemType)         
    {
        return itemTypes.TryGetValue(itemType, out DynamicSimpleArray<PlaceableItem> plArr) ? plArr : emptyItemArray;
    }

    /// <summary>
    /// On failure the out value is the shared empty bucket, never null.
    /// </summary>
    public bool TryGetItemArrayByType(Enums.ItemType itemType, out DynamicSimpleArray<PlaceableItem> array)
    {
        if (itemTypes.TryGetValue(itemType, out DynamicSimpleArray<PlaceableItem> plArr))
        {
            array = plArr;
            return true;
        }

        array = emptyItemArray;
        return false;
    }

    public DynamicSimpleArray<PlaceableRoom> GetRoomArrayByType(Enums.RoomType roomType) { return roomTypes.TryGetValue(roomType, out DynamicSimpleArray<PlaceableRoom> arr) ? arr : emptyRoomeArray; }

    /// <summary>
    /// Unknown types count the Length of the shared empty bucket.
    /// </summary>
    public int GetNbrOfItemsByType(Enums.ItemType itemType) => GetItemArrayByType(itemType).Length;
    public int GetNbrOfStructuresByType(Enums.StructureType structureType) => GetStructureArrayByType(structureType).Length;
}
