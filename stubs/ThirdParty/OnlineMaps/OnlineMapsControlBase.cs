// Stand-in for the Online Maps package (global namespace): the map's input control. It converts
// the mouse position to coordinates (Web Mercator, 256-pixel tiles, the map centred on the screen)
// and holds the handler to call when the map is clicked (the host calls OnMapClick).
using System;
using UnityEngine;

public class OnlineMapsControlBase : MonoBehaviour
{
    /// <summary>The active control (the last one to wake).</summary>
    public static OnlineMapsControlBase instance;

    /// <summary>Called when the map is clicked.</summary>
    public Action OnMapClick;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>The coordinates under the mouse. Returns false when there is no map on this object.</summary>
    public bool GetCoords(out double longitude, out double latitude)
    {
        longitude = 0;
        latitude = 0;
        OnlineMaps map = GetComponent<OnlineMaps>();
        if (map == null)
        {
            return false;
        }
        double worldSize = 256.0 * Math.Pow(2.0, map.zoom);
        double centreX = (map.position.x + 180.0) / 360.0 * worldSize;
        double sinLat = Math.Sin(map.position.y * Math.PI / 180.0);
        double centreY = (0.5 - Math.Log((1 + sinLat) / (1 - sinLat)) / (4 * Math.PI)) * worldSize;
        Vector3 mouse = Input.mousePosition;
        double x = centreX + (mouse.x - Screen.width / 2.0);
        double y = centreY - (mouse.y - Screen.height / 2.0);
        longitude = x / worldSize * 360.0 - 180.0;
        double n = Math.PI - 2.0 * Math.PI * y / worldSize;
        latitude = 180.0 / Math.PI * Math.Atan(Math.Sinh(n));
        return true;
    }
}
