/*
 * Holds the placed items of a save as one serializable object, with a list for each kind of item,
 * and reads that object back from JSON with Unity's JsonUtility. TotalObjectsCount adds the
 * lengths of all the lists, so two check-in desks and three elevators with every other list empty
 * give five.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Save file content of the placed items (ItemData.json), one list per item kind.
/// </summary>
[Serializable]
public class ItemWrapper
{
    /// <summary>
    /// Each list starts out empty, so a wrapper built in code has no null list for
    /// TotalObjectsCount to fail on.
    /// </summary>
    public List<CheckInDeskSerializable> checkInDesks = new List<CheckInDeskSerializable>();
    public List<BoardingDeskSeralizable> boardingDesks = new List<BoardingDeskSeralizable>();
    public List<SecurityStationSerializable> securityStations = new List<SecurityStationSerializable>();
    public List<PassportDeskSerializable> passportDesks = new List<PassportDeskSerializable>();
    public List<ConveyorBeltModelSerializable> conveyorBelts = new List<ConveyorBeltModelSerializable>();
    public List<ConveyorBeltScannerControllerSerializable> conveyorBeltScanners = new List<ConveyorBeltScannerControllerSerializable>();
    public List<ConveyorBeltScanningStationSerializable> conveyorBeltScanningStations = new List<ConveyorBeltScanningStationSerializable>();
    public List<CargoBaySerializeable> cargoBays = new List<CargoBaySerializeable>();
    public List<ElevatorSerializable> elevators = new List<ElevatorSerializable>();
    public List<PlaceableLogotypeSerializable> logotypes = new List<PlaceableLogotypeSerializable>();
    public List<DeskItemSerializeable> otherDesks = new List<DeskItemSerializeable>();
    public List<InteractionItemSerializable> interactionItems = new List<InteractionItemSerializable>();
    public List<PlaceableItemSerializable> items = new List<PlaceableItemSerializable>();

    public int TotalObjectsCount
    {
        get
        {
            // Every one of the thirteen lists is added here, so a list added to the class must be
            // added to this sum as well, or its objects go uncounted.
            return checkInDesks.Count + boardingDesks.Count + securityStations.Count + passportDesks.Count + conveyorBelts.Count
                + conveyorBeltScanners.Count + conveyorBeltScanningStations.Count + cargoBays.Count + elevators.Count + logotypes.Count
                + otherDesks.Count + interactionItems.Count + items.Count;
        }
    }

    public static ItemWrapper CreateFromJSON(string jsonString)
    {
        // JsonUtility matches the JSON keys to the field names, so renaming a list field makes
        // older saves lose that list's entries when they are read.
        return JsonUtility.FromJson<ItemWrapper>(jsonString);
    }
}
