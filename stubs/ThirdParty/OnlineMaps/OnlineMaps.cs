// Stand-in for the Online Maps package (global namespace): the map component. It holds the
// centre and zoom it is set to and draws nothing.
using UnityEngine;

public class OnlineMaps : MonoBehaviour
{
    /// <summary>Longitude (x) and latitude (y) of the map's centre, in degrees.</summary>
    public Vector2 position;

    public float zoom = 1f;

    public void SetPositionAndZoom(double longitude, double latitude, float zoom)
    {
        position = new Vector2((float)longitude, (float)latitude);
        this.zoom = zoom;
    }

    /// <summary>Nothing is drawn here.</summary>
    public void Redraw()
    {
    }
}
