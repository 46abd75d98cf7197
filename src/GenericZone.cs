/*
 * Defines a placeable zone tagged with a generic zone type, along with its save form, which copies
 * the base object data and that type.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class GenericZone : PlaceableZone
{
	public Enums.GenericZoneType genericZoneType;
}

[System.Serializable]
public class GenericZoneSerializable : PlaceableObjectBaseSerializable
{
	public Enums.GenericZoneType genericZoneType;

	public void SetObjectForSerializer(GenericZone plz)
	{
		SetObjectForBaseSerializer(plz);

		// The zone type is the only data added on top of the base serialized fields.
		this.genericZoneType = plz.genericZoneType;
	}
}
