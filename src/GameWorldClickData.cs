/*
 * Groups a click's world position with an array of hitbox vectors, an offset, a rotation and a
 * complex flag into one struct value.
 */
using UnityEngine;

public struct GameWorldClickData
{
    public Vector2 worldPosition;
    public Vector2 offset;
    public Vector2[] hitboxes;
    public float rotation;
    public bool complex;

    public GameWorldClickData(Vector3 worldPosition, Vector2[] hitboxes, Vector2 offset, float rotation = 0, bool complex = false)
    {
        // Unity's implicit Vector3-to-Vector2 conversion drops the z coordinate, so only x and y
        // are stored.
        this.worldPosition = worldPosition;
        this.offset = offset;
        this.hitboxes = hitboxes;
        this.rotation = rotation;
        this.complex = complex;
    }
}
