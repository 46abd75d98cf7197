/*
 * Saved form of a specific zone: the base placeable data plus the zone type copied from the zone.
 */
using System;
using UnityEngine;

[Serializable]
public class SpecificZoneSerializable : PlaceableObjectBaseSerializable
{
	public void SetObjectForSerializer(SpecificZone plz)
	{
		this.SetObjectForBaseSerializer(plz);
		this.specificZoneType = plz.specificZoneType;
	}

	public Enums.SpecificZoneType specificZoneType;
}
