/*
 * Saves an item's type and parent room reference on top of the base object data;
 * PlaceableItem.SetObjectFromSerializer restores both.
 */
using System;
using UnityEngine;

[Serializable]
public class PlaceableItemSerializable : PlaceableObjectSerializable
{
	public Enums.ItemType itemType;

	public string parentRoomReferenceID;

	public void SetObjectForSerializer(PlaceableItem pli)
	{
		base.SetObjectForSerializer(pli);
		itemType = pli.itemType;
		parentRoomReferenceID = pli.parentRoomReferenceID;
	}
}
