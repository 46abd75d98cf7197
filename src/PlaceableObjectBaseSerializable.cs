/*
 * Abstract save-data base that copies a PlaceableObject's reference ID, world position, rotation
 * and floor; a null reference or transform leaves the matching fields unchanged.
 */
using UnityEngine;

[System.Serializable]
public abstract class PlaceableObjectBaseSerializable
{
	public string referenceID;
	public Vector3 position;
	public Quaternion rotation;
	public int floor;

	public void SetObjectForBaseSerializer(PlaceableObject plo)
	{
        if (plo.reference != null)
        {
            referenceID = plo.reference.referenceID;
        }
        if (plo.transform != null)
        {
            position = plo.transform.position;
            rotation = plo.transform.rotation;
        }
        floor = plo.Floor;
    }
}
