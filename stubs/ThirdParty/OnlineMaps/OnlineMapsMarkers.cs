// Stand-in for the Online Maps package (global namespace): map markers and the manager that holds
// them. Markers are plain records of what is set on them.
using System.Collections.Generic;
using UnityEngine;

public class OnlineMapsMarker
{
    /// <summary>Longitude (x) and latitude (y), in degrees.</summary>
    public Vector2 position;
    public float scale = 1f;
    public Texture2D texture;
    public string label;
}

public static class OnlineMapsMarkerManager
{
    private static readonly List<OnlineMapsMarker> items = new List<OnlineMapsMarker>();

    public static OnlineMapsMarker CreateItem(double longitude, double latitude, string label)
    {
        return CreateItem(longitude, latitude, null, label);
    }

    public static OnlineMapsMarker CreateItem(double longitude, double latitude, Texture2D texture, string label)
    {
        OnlineMapsMarker marker = new OnlineMapsMarker
        {
            position = new Vector2((float)longitude, (float)latitude),
            texture = texture,
            label = label
        };
        items.Add(marker);
        return marker;
    }

    /// <summary>Takes the marker off the map (dispose changes nothing here: markers hold no resources).</summary>
    public static void RemoveItem(OnlineMapsMarker marker, bool dispose)
    {
        items.Remove(marker);
    }

    public static void RemoveAllItems()
    {
        items.Clear();
    }
}
