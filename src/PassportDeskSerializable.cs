/*
 * Saves a passport desk's passthrough direction alongside the desk data its base serializable
 * stores.
 */
using UnityEngine;

[System.Serializable]
public class PassportDeskSerializable : DeskItemSerializeable
{
    public Enums.TravelDirection passthroughDirection;

    public void SetObjectForSerializer(PassportDeskController pd)
    {
        passthroughDirection = pd.passthroughDirection;

        base.SetObjectForSerializer(pd);
    }
}
