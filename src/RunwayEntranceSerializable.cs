/*
 * Saved form of a runway entrance: the base placeable data plus the operation type, which
 * RunwayEntrance.SetObjectFromSerializer reads back.
 */
using System;
using UnityEngine;

[Serializable]
public class RunwayEntranceSerializable : PlaceableStructureSerializable
{
	public void SetObjectForSerializer(RunwayEntrance entrance)
	{
		base.SetObjectForSerializer(entrance);
		this.entranceOperationType = entrance.EntranceOperationType;
	}

	public Enums.RunwayOperationTypes entranceOperationType;
}
