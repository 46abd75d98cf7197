/*
 * Holds the saved zones as three lists (merged tiles, generic zones and specific zones), read from
 * JSON by Unity's JsonUtility in CreateFromJSON. JsonUtility matches the JSON keys to these field
 * names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Save file content of the zones (ZoneData.json).
/// </summary>
[Serializable]
public class ZoneArrayWrapper
{
    public List<MergedTileSerializeable> zones = new List<MergedTileSerializeable>();
    public List<GenericZoneSerializable> genericZones = new List<GenericZoneSerializable>();
    public List<SpecificZoneSerializable> specificZones = new List<SpecificZoneSerializable>();

    public static ZoneArrayWrapper CreateFromJSON(string jsonString)
    {
        return JsonUtility.FromJson<ZoneArrayWrapper>(jsonString);
    }
}
