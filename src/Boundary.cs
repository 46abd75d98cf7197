/*
 * Pairs a start and an end marker transform with the object that owns them and a BoundaryType, so
 * BoundaryHandler can read the area they span.
 */
using UnityEngine;

using System;

public class Boundary : IComparable<Boundary>
{
    public BoundaryHandler.BoundaryType boundaryType;
    public int Layer { get { return gameObject.layer; } }
    public Transform startPos;
    public Transform endPos;
    public GameObject gameObject;

    public Boundary(BoundaryHandler.BoundaryType boundaryType, Transform startPos, Transform endPos, GameObject gameObject)
    {
        this.boundaryType = boundaryType;
        this.startPos = startPos;
        this.endPos = endPos;
        this.gameObject = gameObject;
    }

    /// <summary>
    /// Returns 0 only when both wrap the same GameObject instance and 1 otherwise, so it tests
    /// identity rather than giving an order.
    /// </summary>
    public int CompareTo(Boundary other)
    {
        if (gameObject.GetInstanceID().Equals(other.gameObject.GetInstanceID()))
            return 0;
        return 1;
    }
    public Vector2[] GetAdjustedObjectArea()
    {
        return new Vector2[] {
                Utils.GetAlteredPositionForDrag(startPos.position, endPos.position, true),
                Utils.GetAlteredPositionForDrag(startPos.position, endPos.position, false)
            };
    }
}
