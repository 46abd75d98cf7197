/*
 * Holds a grid cell's integer X and Y coordinates with a 2D position.
 */
using UnityEngine;

public class ReferenceGrid : MonoBehaviour
{
    public int gridX;
    public int gridY;
    public Vector2 pos = Vector3.zero;
}
