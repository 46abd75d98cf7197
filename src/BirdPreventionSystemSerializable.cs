using UnityEngine;

[System.Serializable]
public class BirdPreventionSystemSerializable : PlaceableStructureSerializable
{
    //The radius
    public float radius;

    /// <summary>
    /// Set the values from an individual bird strike prevention object to this serializable.
    /// </summary>
    /// <param name="bsps"></param>
    public void SetObjectForSerializer(BirdStrikePreventionController bsps)
    {
        // Reads the clamped Radius, so the saved value lies between 32 and 128.
        radius = bsps.Radius;

        base.SetObjectForSerializer(bsps);
    }
}
