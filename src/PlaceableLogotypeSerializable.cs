/*
 * Saved form of a logo that adds its grid size to the base item data and exposes its rotation for
 * restoring scale on load.
 */
using UnityEngine;

[System.Serializable]
public class PlaceableLogotypeSerializable : PlaceableItemSerializable
{
    public Quaternion Rotation { get { return rotation; } }                 // Exposing rotation
    public Vector2 objectGridSize;         // Grid size

    public void SetObjectForSerializer(PlaceableLogotype pll)
    {
        base.SetObjectForSerializer(pll);

        this.objectGridSize = pll.objectGridSize;
    }
}
