/*
 * Saves and restores PlaceableRoom objects as RoomData.json in a save folder. Saving reads
 * BuildingController's room array and sorts baggage claim rooms and all other rooms into two lists
 * on a RoomWrapper. It checks the JSON by parsing it back and writes it. Loading accepts two
 * layouts of the file, a single array of PlaceableRoomSerializable records or the two-list
 * RoomWrapper layout, and instantiates the room or baggage claim prefab for each record. The
 * folder and debug flag are passed in on each call rather than kept in static fields.
 */
using UnityEngine;

namespace Serializers
{
    public class RoomSerializer
    {
        /// <summary>
        /// Returns false at the first room that fails to convert, leaving the file unwritten, with
        /// that stack trace in latestException.
        /// </summary>
        public static bool TrySerializeRooms(bool debugPrints, string savePath, out string latestException)
        {
            debugPrints = true;
            latestException = "";

            DynamicArray<PlaceableRoom> allRooms;
            RoomWrapper placeableRoomWrapper;

            // Reading the room array and creating the wrapper are guarded together, so a failure
            // there is also reported through latestException.
            try
            {
                allRooms = Singleton<BuildingController>.Instance.allRoomsArray;
                placeableRoomWrapper = new RoomWrapper();
            }
            catch (System.Exception e)
            {
                Debug.LogError("[Saving] ERROR: Room lists couldn't be initialized! Stack: " + e.StackTrace);
                latestException = e.StackTrace;
                return false;
            }

            //save all placeableRooms to wrapper
            for (int i = 0; i < allRooms.Length; i++)
            {
                PlaceableRoom currentRoom = allRooms.array[i];

                // Null slots are skipped without a log.
                if (currentRoom == null) continue;

                //check for baggageClaimRoom
                if (currentRoom is BaggageClaimRoom)
                {
                    //serialize baggageClaimRoom
                    try
                    {
                        // Baggage claim rooms get their own record type and list; every other room
                        // goes into rooms.
                        BaggageClaimRoomSerializable baggageClaimRoomData = new BaggageClaimRoomSerializable();
                        baggageClaimRoomData.SetBaggageClaimRoomForSerializer(currentRoom as BaggageClaimRoom);
                        placeableRoomWrapper.baggageClaims.Add(baggageClaimRoomData);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError("[Saving] ERROR: Couldn't set BaggageClaim for serialization! Stack: " + e.StackTrace);
                        latestException = e.StackTrace;
                        return false;
                    }
                }
                else
                {
                    //serialize placeableroom
                    try
                    {
                        PlaceableRoomSerializable roomData = new PlaceableRoomSerializable();
                        roomData.SetPlaceableRoomForSerializer(currentRoom);
                        placeableRoomWrapper.rooms.Add(roomData);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError("[Saving] ERROR: Couldn't set room for serialization! Stack: " + e.StackTrace);
                        latestException = e.StackTrace;
                        return false;
                    }
                }
            }

            // The text is parsed back as a RoomWrapper before writing; a null result returns false
            // and nothing is written.
            string placeableRoomDataToJson;
            try
            {
                placeableRoomDataToJson = JsonUtility.ToJson(placeableRoomWrapper);
            }
            catch (System.Exception e)
            {
                // A conversion failure here is shown to the player in a dialog panel instead of
                // being written to the log.
                DialogPanel.Instance.ShowMessagePanel("[Saving] ERROR: RoomWrapper object couldn't be serialized! Stack: " + e.StackTrace, false, TMPro.TextAlignmentOptions.Center);
                latestException = e.StackTrace;
                return false;
            }

            //validate room data
            if (Utils.CreateFromJSON<RoomWrapper>(placeableRoomDataToJson) == null)
            {
                Debug.LogError("[Saving] ERROR: .json RoomData not validated!");
                return false;
            }

            //store room data
            if (Utils.TryWriteFile(placeableRoomDataToJson, System.IO.Path.Combine(savePath, "RoomData.json"), out latestException) == false)
            {
                Debug.LogError("[Saving] ERROR: Error when writing save file to: " + savePath + "/RoomData.json");
                return false;
            }
            else
            {
                if (debugPrints)
                {
                    Debug.Log("[Saving]: " + placeableRoomWrapper.TotalObjectsCount + " rooms were serialized!");
                }

                return true;
            }
        }

        /// <summary>
        /// First parses the file as a Wrapper array of PlaceableRoomSerializable. If that yields no
        /// array, it re-reads the file and parses it in the RoomWrapper layout, which matches what
        /// TrySerializeRooms writes. All rooms are parented under the folder returned for the
        /// Bathroom room type.
        /// </summary>
        public static void DeserializeRooms(bool debugPrints, string savePath)
        {
            debugPrints = true;
            var roomWrapper = Utils.CreateFromJSON<Wrapper<PlaceableRoomSerializable>>(Utils.ReadFile(savePath + "/RoomData.json"));

            Transform itemsFolder = FolderController.Instance.GetFolder(Enums.RoomType.Bathroom);

            //check if the save stores rooms as an array
            if (roomWrapper != null && roomWrapper.array != null)
            {
                for (int i = 0; i < roomWrapper.Length; i++)
                {
                    PlaceableRoomSerializable current = roomWrapper[i];

                    // In the array layout, baggage claim rooms are recognised only by roomType.
                    // They are built from the shared room record, and connectedCargoBayReferenceID
                    // is then copied over separately.
                    if (current.roomType == Enums.RoomType.BaggageClaimArea)
                    {
                        BaggageClaimRoom bRoom = GameObject.Instantiate(Singleton<BuildingController>.Instance.baggageClaimRoom, itemsFolder).GetComponent<BaggageClaimRoom>();
                        bRoom.SetPlaceableRoomFromSerializer(current);
                        bRoom.connectedCargoBayReferenceID = current.connectedCargoBayReferenceID;
                        bRoom.ChangeToPlaced(false);
                    }
                    else
                    {
                        PlaceableRoom room = GameObject.Instantiate(Singleton<BuildingController>.Instance.room, itemsFolder).GetComponent<PlaceableRoom>();
                        room.SetPlaceableRoomFromSerializer(current);
                        room.ChangeToPlaced(false);
                    }
                }

                if (debugPrints) Debug.Log(roomWrapper.Length + " Rooms were deseraliazed");
            }
            else
            {
                // The file is read a second time here; plain rooms are created before baggage
                // claims.
                RoomWrapper roomListWrapper = Utils.CreateFromJSON<RoomWrapper>(Utils.ReadFile(savePath + "/RoomData.json"));

                //create all standard rooms
                for (int i = 0; i < roomListWrapper.rooms.Count; i++)
                {
                    PlaceableRoom room = GameObject.Instantiate(Singleton<BuildingController>.Instance.room, itemsFolder).GetComponent<PlaceableRoom>();
                    room.SetPlaceableRoomFromSerializer(roomListWrapper.rooms[i]);
                    room.ChangeToPlaced(false);
                }

                //create all baggageClaims
                for (int i = 0; i < roomListWrapper.baggageClaims.Count; i++)
                {
                    BaggageClaimRoom room = GameObject.Instantiate(Singleton<BuildingController>.Instance.baggageClaimRoom, itemsFolder).GetComponent<BaggageClaimRoom>();
                    room.SetBaggageClaimRoomFromSerializer(roomListWrapper.baggageClaims[i]);
                    room.ChangeToPlaced(false);
                }

                if (debugPrints) Debug.Log(roomListWrapper.TotalObjectsCount + " Rooms were deseraliazed");
            }
        }
    }

}
