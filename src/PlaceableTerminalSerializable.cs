/*
 * Holds the saved fields for a terminal: floor indexes with their colours, and whether the roof
 * detail has been set, shown, and with which index and rotation.
 */
using UnityEngine;

[System.Serializable]
public class PlaceableTerminalSerializable : PlaceableStructureSerializable
{
	public int[] floorIndexes;
	public Color[] floorIndexesColor;

	// roof detail
	public bool hasSetRoofDetailStatus;
	public bool renderRoofDetail;
	public int roofDetailIndex;
	public float roofDetailRotation;
}
