/*
 * Holds a vehicle path as either transforms or 2D points; each constructor fills one of them and
 * leaves the other null, with the reverse index defaulting to -1.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VehicleNonNodePath
{
    public List<Transform> path = null;
    public List<Vector2> vectorPath = null;
    public int toggleReverseIndex;

    public VehicleNonNodePath(List<Transform> path, int toggleReverseIndex = -1)
    {
        this.path = path;
        this.toggleReverseIndex = toggleReverseIndex;
    }

    public VehicleNonNodePath(Transform[] path, int toggleReverseIndex = -1)
    {
        // ToList copies the array, so later changes to the array leave this path unchanged.
        this.path = path.ToList();
        this.toggleReverseIndex = toggleReverseIndex;
    }

    public VehicleNonNodePath(List<Vector2> vectorPath, int toggleReverseIndex = -1)
    {
        this.vectorPath = vectorPath;
        this.toggleReverseIndex = toggleReverseIndex;
    }
}
