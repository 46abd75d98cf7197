using System;
using System.Collections.Generic;

/// <summary>
/// Save file content of the rooms (RoomData.json); baggage claims are kept apart from the other
/// rooms.
/// </summary>
[Serializable]
public class RoomWrapper
{
    public List<PlaceableRoomSerializable> rooms = new List<PlaceableRoomSerializable>();
    public List<BaggageClaimRoomSerializable> baggageClaims = new List<BaggageClaimRoomSerializable>();

    public int TotalObjectsCount { get => rooms.Count + baggageClaims.Count; }
}
