/*
 * Saves and restores the player-placed items held by BuildingController as one JSON file,
 * ItemData.json, in a save folder. Saving walks the item array and sorts each movable item into a
 * per-type list of serializable records on an ItemWrapper. It then converts the wrapper with
 * JsonUtility, parses the text back as a check and writes it. Loading reads the same file into an
 * ItemWrapper and goes through it list by list: it instantiates a prefab for each record, hands
 * the record to the new component and marks it placed. Both entry points store the save folder in
 * static fields that the private workers read, so those fields must be set before a worker runs.
 */
using System.IO;
using UnityEngine;

namespace Serializers
{
    /// <summary>
    /// Holds no instance state; the two static fields below are shared by saving and loading and
    /// are overwritten by every start call.
    /// </summary>
    public static class ItemSerializer
    {
        /// <summary>
        /// When true, the save and load workers log how many records the wrapper held.
        /// </summary>
        private static bool debugPrints;
        /// <summary>
        /// Folder that ItemData.json is written to and read from; the start methods set it before
        /// calling a worker.
        /// </summary>
        private static string savePath;
        /// <summary>
        /// Returns true only when every item became a record and the file was written. On false,
        /// latestException holds a stack trace or the write error, or keeps the empty value set at
        /// the start when the JSON check fails.
        /// </summary>
        public static bool TryStartItemSeralizer(bool _debugPrints, string _savePath, out string latestException)
        {
            savePath = _savePath;
            debugPrints = true;
            // Hands over the live allItemsArray, so the items are captured as they are at the
            // moment of this call.
            return SerializeItems(Singleton<BuildingController>.Instance.allItemsArray, out latestException);
        }
        /// <summary>
        /// Returns nothing, so a caller can't tell from here whether loading succeeded; if an
        /// exception escapes, the items created before it stay in the scene.
        /// </summary>
        public static void StartItemDeserializer(bool _debugPrints, string _savePath)
        {
            savePath = _savePath;
            debugPrints = true;
            DeserializeItems();
        }
        /// <summary>
        /// Builds one wrapper in memory and writes nothing until every item has been converted. An
        /// exception in any item's SetObjectForSerializer therefore aborts the whole save before
        /// the write step is reached.
        /// </summary>
        private static bool SerializeItems(DynamicSimpleArray<PlaceableItem> itemList, out string latestException)
        {
            ItemWrapper itemWrapperToSerialize = new ItemWrapper();
            latestException = "";
            // Reads slots 0 to Length-1 of the backing array; slots at or beyond Length are not
            // visited.
            for (int i = 0; i < itemList.Length; i++)
            {
                PlaceableItem item = itemList.array[i];

                // A null slot is logged and skipped; it does not fail the save.
                if (item == null)
                {
                    Debug.LogError("[Saving] ERROR: An item was trying to get serialized as null!");
                }
                else
                {
                    //only handle non fixed items
                    if (item.isFixedObject == false && item.itemType != Enums.ItemType.QueuePoint)
                    {
                        //serialize check in desk wrapper
                        if (item is CheckInDeskController)
                        {
                            // Each item lands in the first branch whose type test it passes, so an
                            // object matching several tests is stored once, in the earliest list.
                            // Reordering these branches changes which list it goes to and, on
                            // load, which component restores it. Fixed objects and queue points
                            // never reach this chain.
                            try
                            {
                                // Every branch follows the same steps: create a record, copy the
                                // live object's state into it, append it to the matching wrapper
                                // list. Its catch returns false on the first failure.
                                CheckInDeskSerializable checkinDeskData = new CheckInDeskSerializable();
                                checkinDeskData.SetObjectForSerializer(item as CheckInDeskController);
                                itemWrapperToSerialize.checkInDesks.Add(checkinDeskData);
                            }
                            catch (System.Exception e)
                            {
                                // The caller receives the stack trace, not the exception message,
                                // in latestException.
                                Debug.LogError("[Saving] ERROR: CheckInDesk couldn't be serialized! Stack: " + e.StackTrace);
                                latestException = e.StackTrace;
                                return false;
                            }

                        }
                        //serialize boarding desk wrapper
                        else if (item is BoardingDeskController)
                        {
                            try
                            {
                                BoardingDeskSeralizable boardingDeskData = new BoardingDeskSeralizable();
                                boardingDeskData.SetObjectForSerializer(item as BoardingDeskController);
                                itemWrapperToSerialize.boardingDesks.Add(boardingDeskData);
                            }
                            catch (System.Exception e)
                            {
                                Debug.LogError("[Saving] ERROR: BoardingDesk couldn't be serialized! Stack: " + e.StackTrace);
                                latestException = e.StackTrace;
                                return false;
                            }

                        }
                        //serialize security station wrapper
                        else if (item is SecurityStationController)
                        {
                            try
                            {
                                SecurityStationSerializable securityStationData = new SecurityStationSerializable();
                                securityStationData.SetObjectForSerializer(item as SecurityStationController);
                                itemWrapperToSerialize.securityStations.Add(securityStationData);
                            }
                            catch (System.Exception e)
                            {
                                Debug.LogError("[Saving] ERROR: SecurityStation couldn't be serialized! Stack: " + e.StackTrace);
                                latestException = e.StackTrace;
                                return false;
                            }

                        }
                        //serialize passport desk wrapper
                        else if (item is PassportDeskController)
                        {
                            try
                            {
                                PassportDeskSerializable passportDeskData = new PassportDeskSerializable();
                                passportDeskData.SetObjectForSerializer(item as PassportDeskController);
                                itemWrapperToSerialize.passportDesks.Add(passportDeskData);
                            }
                            catch (System.Exception e)
                            {
                                Debug.LogError("[Saving] ERROR: PassportDesk couldn't be serialized! Stack: " + e.StackTrace);
                                latestException = e.StackTrace;
                                return false;
                            }

                        }
                        //serialize conveyor belts
                        else if (item is ConveyorBeltModel)
                        {
                            try
                            {
                                ConveyorBeltModelSerializable convBeltData = new ConveyorBeltModelSerializable();
                                convBeltData.SetObjectForSerializer(item as ConveyorBeltModel);
                                itemWrapperToSerialize.conveyorBelts.Add(convBeltData);
                            }
                            catch (System.Exception e)
                            {
                                Debug.LogError("[Saving] ERROR: ConveyorBelt couldn't be serialized! Stack: " + e.StackTrace);
                                latestException = e.StackTrace;
                                return false;
                            }
                        }
                        //serialize conveyor belt scanners
                        else if (item is ConveyorBeltScannerController && !(item is ConveyorBeltScanningStationController))
                        {
                            // The extra type test keeps scanning stations out of this branch, so
                            // they fall through to the next branch and its own list.
                            try
                            {
                                ConveyorBeltScannerControllerSerializable scannerData = new ConveyorBeltScannerControllerSerializable();
                                scannerData.SetObjectForSerializer(item as ConveyorBeltScannerController);
                                itemWrapperToSerialize.conveyorBeltScanners.Add(scannerData);
                            }
                            catch (System.Exception e)
                            {
                                Debug.LogError("[Saving] ERROR: ConveyorBeltScanner couldn't be serialized! Stack: " + e.StackTrace);
                                latestException = e.StackTrace;
                                return false;
                            }
                        }
                        //serialize scanning station
                        else if (item is ConveyorBeltScanningStationController)
                        {
                            try
                            {
                                ConveyorBeltScanningStationSerializable securityStationData = new ConveyorBeltScanningStationSerializable();
                                securityStationData.SetObjectForSerializer(item as ConveyorBeltScanningStationController);
                                itemWrapperToSerialize.conveyorBeltScanningStations.Add(securityStationData);
                            }
                            catch (System.Exception e)
                            {
                                Debug.LogError("[Saving] ERROR: ScanningStation couldn't be serialized! Stack: " + e.StackTrace);
                                latestException = e.StackTrace;
                                return false;
                            }
                        }
                        //serialize cargobay
                        else if (item is CargoBayController)
                        {
                            try
                            {
                                CargoBaySerializeable cargoData = new CargoBaySerializeable();
                                cargoData.SetObjectForSerializer(item as CargoBayController);
                                itemWrapperToSerialize.cargoBays.Add(cargoData);
                            }
                            catch (System.Exception e)
                            {
                                Debug.LogError("[Saving] ERROR: CargoBay couldn't be serialized! Stack: " + e.StackTrace);
                                latestException = e.StackTrace;
                                return false;
                            }
                        }
                        //serialize elevator
                        else if (item is Elevator)
                        {
                            try
                            {
                                ElevatorSerializable elevatorData = new ElevatorSerializable();
                                elevatorData.SetObjectForSerializer(item as Elevator);
                                itemWrapperToSerialize.elevators.Add(elevatorData);
                            }
                            catch (System.Exception e)
                            {
                                Debug.LogError("[Saving] ERROR: Elevator couldn't be serialized! Stack: " + e.StackTrace);
                                latestException = e.StackTrace;
                                return false;
                            }

                        }
                        //serialize placeableLogotypes
                        else if (item is PlaceableLogotype)
                        {
                            try
                            {
                                PlaceableLogotypeSerializable logotypeData = new PlaceableLogotypeSerializable();
                                logotypeData.SetObjectForSerializer(item as PlaceableLogotype);
                                itemWrapperToSerialize.logotypes.Add(logotypeData);
                            }
                            catch (System.Exception e)
                            {
                                Debug.LogError("[Saving] ERROR: Logotype couldn't be serialized! Stack: " + e.StackTrace);
                                latestException = e.StackTrace;
                                return false;
                            }
                        }
                        //serialize deskControllers
                        else if (item is DeskController)
                        {
                            try
                            {
                                // DeskController instances that passed none of the earlier tests
                                // are stored in otherDesks.
                                DeskItemSerializeable deskData = new DeskItemSerializeable();
                                deskData.SetObjectForSerializer(item as DeskController);
                                itemWrapperToSerialize.otherDesks.Add(deskData);
                            }
                            catch (System.Exception e)
                            {
                                Debug.LogError("[Saving] ERROR: DeskController couldn't be serialized! Stack: " + e.StackTrace);
                                latestException = e.StackTrace;
                                return false;
                            }
                        }
                        //serialize other interactionItems
                        else if (item is InteractionItemModel)
                        {
                            try
                            {
                                InteractionItemSerializable interactionData = new InteractionItemSerializable();
                                interactionData.SetObjectForSerializer(item as InteractionItemModel);
                                itemWrapperToSerialize.interactionItems.Add(interactionData);
                            }
                            catch (System.Exception e)
                            {
                                Debug.LogError("[Saving] ERROR: InteractionItem couldn't be serialized! Stack: " + e.StackTrace);
                                latestException = e.StackTrace;
                                return false;
                            }
                        }
                        //serialize other placeableItems
                        else
                        {
                            try
                            {
                                // Catch-all: any movable item that passed none of the type tests
                                // above is stored as a plain PlaceableItem record in items.
                                PlaceableItemSerializable itemData = new PlaceableItemSerializable();
                                itemData.SetObjectForSerializer(item);
                                itemWrapperToSerialize.items.Add(itemData);
                            }
                            catch (System.Exception e)
                            {
                                Debug.LogError("[Saving] ERROR: PlaceableItem couldn't be serialized! Stack: " + e.StackTrace);
                                latestException = e.StackTrace;
                                return false;
                            }
                        }
                    }
                }
            }

            // After conversion the text is parsed back into an ItemWrapper; a null result counts
            // as failure, so text that can't be read back is never written.
            string itemDataToJson;
            try
            {
                // A throw during conversion is reported the same way as a per-item failure.
                itemDataToJson = JsonUtility.ToJson(itemWrapperToSerialize);
            }
            catch (System.Exception e)
            {
                Debug.LogError("[Saving] ERROR: ItemWrapper object couldn't be serialized! Stack: " + e.StackTrace);
                latestException = e.StackTrace;
                return false;
            }

            //validate item data
            if (Utils.CreateFromJSON<ItemWrapper>(itemDataToJson) == null)
            {
                Debug.LogError("ERROR: .json ItemData not validated!");
                return false;
            }

            //store item data
            if (Utils.TryWriteFile(itemDataToJson, Path.Combine(savePath, "ItemData.json"), out latestException) == false)
            {
                // TryWriteFile fills latestException itself, so this branch only adds the log
                // line.
                Debug.LogError("[Saving] ERROR: Error when writing save file to: " + savePath + "/ItemData.json");
                return false;
            }

            // The count is printed only after the file has been written, so it appears only for a
            // save that succeeded.
            if (debugPrints)
            {
                Debug.Log(itemWrapperToSerialize.TotalObjectsCount + " items were serialized!");
            }

            return true;
        }

        /// <summary>
        /// Restores items in a fixed list order: generic items, security stations, check-in desks,
        /// passport desks, boarding desks, other desks, interaction items, scanners, scanning
        /// stations, cargo bays, elevators, logotypes, and conveyor belts last. Each record goes
        /// through the same steps: look up the prefab by item type, size, quality and variation,
        /// instantiate it at the saved position and rotation, fetch the matching component, apply
        /// the record, then call ChangeToPlaced(false).
        /// </summary>
        private static void DeserializeItems()
        {

            // Reads the same file name that the save step writes, inside savePath.
            string json = Utils.ReadFile(savePath + "/ItemData.json");
            ItemWrapper serializedItemWrapper = ItemWrapper.CreateFromJSON(json);

            // Every list except the conveyor belts is parented under the folder FolderController
            // returns for the Plant item type.
            Transform itemsFolder = FolderController.Instance.GetFolder(Enums.ItemType.Plant);

            //instantiate other placeable items
            for (int i = 0; i < serializedItemWrapper.items.Count; i++)
            {
                // Only this list checks the prefab lookup; a record whose type, size, quality and
                // variation match no prefab is skipped without a log.
                GameObject _prefab = Singleton<BuildingController>.Instance.GetItemGameObject(serializedItemWrapper.items[i].itemType, serializedItemWrapper.items[i].objectSize, serializedItemWrapper.items[i].objectQuality, serializedItemWrapper.items[i].variationIndex);
                //check whether the prefab has been found
                if (_prefab != null)
                {
                    GameObject itemGO = GameObject.Instantiate(_prefab, serializedItemWrapper.items[i].position, serializedItemWrapper.items[i].rotation, itemsFolder);
                    PlaceableItem item = itemGO.GetComponent<PlaceableItem>();
                    item.SetObjectFromSerializer(serializedItemWrapper.items[i]);
                    item.ChangeToPlaced(false);
                }
            }

            //instantiate SecurityStations
            for (int i = 0; i < serializedItemWrapper.securityStations.Count; i++)
            {
                // Security stations, boarding desks, scanners, scanning stations, cargo bays,
                // elevators and logotypes pass variation 0 to the prefab lookup rather than a
                // saved variation.
                GameObject itemGO = GameObject.Instantiate(Singleton<BuildingController>.Instance.GetItemGameObject(serializedItemWrapper.securityStations[i].itemType, serializedItemWrapper.securityStations[i].objectSize, serializedItemWrapper.securityStations[i].objectQuality, 0), serializedItemWrapper.securityStations[i].position, serializedItemWrapper.securityStations[i].rotation, itemsFolder);
                SecurityStationController item = itemGO.GetComponent<SecurityStationController>();
                item.SetObjectFromSerializer(serializedItemWrapper.securityStations[i]);
                item.ChangeToPlaced(false);
            }

            //instantiate CheckInDesks
            for (int i = 0; i < serializedItemWrapper.checkInDesks.Count; i++)
            {
                // Caches the record in a local; the other loops index the wrapper list directly
                // for each field.
                CheckInDeskSerializable desk = serializedItemWrapper.checkInDesks[i];
                GameObject itemGO = GameObject.Instantiate(Singleton<BuildingController>.Instance.GetItemGameObject(desk.itemType, desk.objectSize, desk.objectQuality, desk.variationIndex), desk.position, desk.rotation, itemsFolder);
                CheckInDeskController item = itemGO.GetComponent<CheckInDeskController>();
                item.SetObjectFromSerializer(desk);
                item.ChangeToPlaced(false);
            }

            //instantiate PassportDesks
            for (int i = 0; i < serializedItemWrapper.passportDesks.Count; i++)
            {
                GameObject itemGO = GameObject.Instantiate(Singleton<BuildingController>.Instance.GetItemGameObject(serializedItemWrapper.passportDesks[i].itemType, serializedItemWrapper.passportDesks[i].objectSize, serializedItemWrapper.passportDesks[i].objectQuality, serializedItemWrapper.passportDesks[i].variationIndex), serializedItemWrapper.passportDesks[i].position, serializedItemWrapper.passportDesks[i].rotation, itemsFolder);
                PassportDeskController item = itemGO.GetComponent<PassportDeskController>();
                item.SetObjectFromSerializer(serializedItemWrapper.passportDesks[i]);
                item.ChangeToPlaced(false);
            }

            //instantiate BoardingDesks
            for (int i = 0; i < serializedItemWrapper.boardingDesks.Count; i++)
            {
                GameObject itemGO = GameObject.Instantiate(Singleton<BuildingController>.Instance.GetItemGameObject(serializedItemWrapper.boardingDesks[i].itemType, serializedItemWrapper.boardingDesks[i].objectSize, serializedItemWrapper.boardingDesks[i].objectQuality, 0), serializedItemWrapper.boardingDesks[i].position, serializedItemWrapper.boardingDesks[i].rotation, itemsFolder);
                BoardingDeskController item = itemGO.GetComponent<BoardingDeskController>();
                item.SetObjectFromSerializer(serializedItemWrapper.boardingDesks[i]);
                item.ChangeToPlaced(false);
            }

            //instantiate other deskItems
            for (int i = 0; i < serializedItemWrapper.otherDesks.Count; i++)
            {
                GameObject itemGO = GameObject.Instantiate(Singleton<BuildingController>.Instance.GetItemGameObject(serializedItemWrapper.otherDesks[i].itemType, serializedItemWrapper.otherDesks[i].objectSize, serializedItemWrapper.otherDesks[i].objectQuality, serializedItemWrapper.otherDesks[i].variationIndex), serializedItemWrapper.otherDesks[i].position, serializedItemWrapper.otherDesks[i].rotation, itemsFolder);
                DeskController item = itemGO.GetComponent<DeskController>();
                item.SetObjectFromSerializer(serializedItemWrapper.otherDesks[i]);
                item.ChangeToPlaced(false);
            }

            //instantiate InteractionItems
            for (int i = 0; i < serializedItemWrapper.interactionItems.Count; i++)
            {
                GameObject itemGO = GameObject.Instantiate(Singleton<BuildingController>.Instance.GetItemGameObject(serializedItemWrapper.interactionItems[i].itemType, serializedItemWrapper.interactionItems[i].objectSize, serializedItemWrapper.interactionItems[i].objectQuality, serializedItemWrapper.interactionItems[i].variationIndex), serializedItemWrapper.interactionItems[i].position, serializedItemWrapper.interactionItems[i].rotation, itemsFolder);
                InteractionItemModel item = itemGO.GetComponent<InteractionItemModel>();
                item.SetObjectFromSerializer(serializedItemWrapper.interactionItems[i]);
                item.ChangeToPlaced(false);
            }

            //instantiate conveyor belt scanners
            for (int i = 0; i < serializedItemWrapper.conveyorBeltScanners.Count; i++)
            {
                GameObject itemGO = GameObject.Instantiate(Singleton<BuildingController>.Instance.GetItemGameObject(serializedItemWrapper.conveyorBeltScanners[i].itemType, serializedItemWrapper.conveyorBeltScanners[i].objectSize, serializedItemWrapper.conveyorBeltScanners[i].objectQuality, 0), serializedItemWrapper.conveyorBeltScanners[i].position, serializedItemWrapper.conveyorBeltScanners[i].rotation, itemsFolder);
                ConveyorBeltScannerController item = itemGO.GetComponent<ConveyorBeltScannerController>();
                item.SetObjectFromSerializer(serializedItemWrapper.conveyorBeltScanners[i]);
                item.ChangeToPlaced(false);
            }

            //instantiate ScanningStations
            for (int i = 0; i < serializedItemWrapper.conveyorBeltScanningStations.Count; i++)
            {
                GameObject itemGO = GameObject.Instantiate(Singleton<BuildingController>.Instance.GetItemGameObject(serializedItemWrapper.conveyorBeltScanningStations[i].itemType, serializedItemWrapper.conveyorBeltScanningStations[i].objectSize, serializedItemWrapper.conveyorBeltScanningStations[i].objectQuality, 0), serializedItemWrapper.conveyorBeltScanningStations[i].position, serializedItemWrapper.conveyorBeltScanningStations[i].rotation, itemsFolder);
                ConveyorBeltScanningStationController item = itemGO.GetComponent<ConveyorBeltScanningStationController>();
                item.SetObjectFromSerializer(serializedItemWrapper.conveyorBeltScanningStations[i]);
                item.ChangeToPlaced(false);
            }

            //instantiate cargobays
            for (int i = 0; i < serializedItemWrapper.cargoBays.Count; i++)
            {
                GameObject itemGO = GameObject.Instantiate(Singleton<BuildingController>.Instance.GetItemGameObject(serializedItemWrapper.cargoBays[i].itemType, serializedItemWrapper.cargoBays[i].objectSize, serializedItemWrapper.cargoBays[i].objectQuality, 0), serializedItemWrapper.cargoBays[i].position, serializedItemWrapper.cargoBays[i].rotation, itemsFolder);
                CargoBayController item = itemGO.GetComponent<CargoBayController>();
                item.SetObjectFromSerializer(serializedItemWrapper.cargoBays[i]);
                item.ChangeToPlaced(false);
            }

            //instantiate elevators
            for (int i = 0; i < serializedItemWrapper.elevators.Count; i++)
            {
                // Counted per record: an elevator is rebuilt only when at least two of its
                // elevatorTypes entries are ElevatorType.Elevator. Example: three entries, two of
                // them Elevator, give numberOfElevators 2 and the elevator is created; a record
                // with a single Elevator entry gives 1 and is dropped without a log.
                int numberOfElevators = 0;
                for (int k = 0; k < serializedItemWrapper.elevators[i].elevatorTypes.Length; k++)
                {
                    if (serializedItemWrapper.elevators[i].elevatorTypes[k] == Elevator.ElevatorType.Elevator) numberOfElevators++;
                }

                if (numberOfElevators >= 2)
                {
                    GameObject itemGO = GameObject.Instantiate(Singleton<BuildingController>.Instance.GetItemGameObject(serializedItemWrapper.elevators[i].itemType, serializedItemWrapper.elevators[i].objectSize, serializedItemWrapper.elevators[i].objectQuality, 0), serializedItemWrapper.elevators[i].position, serializedItemWrapper.elevators[i].rotation, itemsFolder);
                    Elevator item = itemGO.GetComponent<Elevator>();
                    item.SetObjectFromSerializer(serializedItemWrapper.elevators[i]);
                    item.ChangeToPlaced(false);
                }
            }

            //instantiate placeablelogotypes
            for (int i = 0; i < serializedItemWrapper.logotypes.Count; i++)
            {
                GameObject itemGO = GameObject.Instantiate(Singleton<BuildingController>.Instance.GetItemGameObject(serializedItemWrapper.logotypes[i].itemType, serializedItemWrapper.logotypes[i].objectSize, serializedItemWrapper.logotypes[i].objectQuality, 0), serializedItemWrapper.logotypes[i].position, serializedItemWrapper.logotypes[i].rotation, itemsFolder);
                PlaceableLogotype item = itemGO.GetComponent<PlaceableLogotype>();
                item.SetObjectFromSerializer(serializedItemWrapper.logotypes[i]);
                item.ChangeToPlaced(false);
            }

            //instantiate conveyor belts
            itemsFolder = FolderController.Instance.GetFolder(Enums.ItemType.ConveyorBelt);
            // Conveyor belts are created last, under the ConveyorBelt folder instead of the shared
            // one used above.
            for (int i = 0; i < serializedItemWrapper.conveyorBelts.Count; i++)
            {
                // Before the prefab lookup, the stored node type and variation are rewritten in
                // the wrapper record itself, so SetObjectFromSerializer also receives the
                // rewritten values. A TiltTray with variation 0 becomes variation 2.
                if (serializedItemWrapper.conveyorBelts[i].conveyorBeltNodeType == Enums.ConveyorBeltNodeType.TiltTray && serializedItemWrapper.conveyorBelts[i].variationIndex == 0)
                {

                    serializedItemWrapper.conveyorBelts[i].variationIndex = 2;
                }
                // An Escalator with variation 0 becomes variation 1; because this runs before the
                // next test, the new value 1 does not trigger it.
                if (serializedItemWrapper.conveyorBelts[i].conveyorBeltNodeType == Enums.ConveyorBeltNodeType.Escalator && serializedItemWrapper.conveyorBelts[i].variationIndex == 0)
                {
                    serializedItemWrapper.conveyorBelts[i].variationIndex = 1;
                }
                // An Escalator with variation 3 keeps variation 3 but becomes an OvergroundBelt.
                // Example: (Escalator, 3) loads as (OvergroundBelt, 3), while (Escalator, 0) loads
                // as (Escalator, 1).
                if (serializedItemWrapper.conveyorBelts[i].conveyorBeltNodeType == Enums.ConveyorBeltNodeType.Escalator && serializedItemWrapper.conveyorBelts[i].variationIndex == 3)
                {
                    serializedItemWrapper.conveyorBelts[i].conveyorBeltNodeType = Enums.ConveyorBeltNodeType.OvergroundBelt;

                }

                // The lookup uses the variationIndex as possibly remapped above.
                GameObject itemGO = GameObject.Instantiate(Singleton<BuildingController>.Instance.GetItemGameObject(serializedItemWrapper.conveyorBelts[i].itemType, serializedItemWrapper.conveyorBelts[i].objectSize, serializedItemWrapper.conveyorBelts[i].objectQuality, serializedItemWrapper.conveyorBelts[i].variationIndex), serializedItemWrapper.conveyorBelts[i].position, serializedItemWrapper.conveyorBelts[i].rotation, itemsFolder);
                ConveyorBeltModel item = itemGO.GetComponent<ConveyorBeltModel>();
                item.SetObjectFromSerializer(serializedItemWrapper.conveyorBelts[i]);
                item.ChangeToPlaced(false);
            }



            //check for prints
            if (debugPrints)
            {
                // Logged once all lists have been processed; no per-record outcome is reported
                // here.
                Debug.Log(serializedItemWrapper.TotalObjectsCount + " Items were deseraliazed");
            }
        }
    }

}
