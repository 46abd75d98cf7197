/*
 * Keeps a Bezier path in step with this object's transform: UpdatePath copies the transform's
 * rotation and position into the path, and UpdateTransform moves the transform onto the path's
 * pivot.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using PathCreation;

public class BezierPathHandler : MonoBehaviour
{
    public Enums.TravelDirection pathType;
    public Enums.PathDirection pathDirection;
    
    public PathCreator PathCreator { get; private set; }
    public BezierPath Path => PathCreator.bezierPath;

    /// <summary>
    /// Must run before UpdatePath or UpdateTransform, since both dereference PathCreator.
    /// </summary>
    public void Awake() => PathCreator = GetComponent<PathCreator>();

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void UpdatePath()
    {
        PathCreator pathCreator = PathCreator;
        BezierPath bezierPath = pathCreator.bezierPath;

        bezierPath.Rotation = Quaternion.Euler(pathCreator.transform.eulerAngles);

        // The pivot is reset to the bounds centre first, so the offset below is measured from the
        // path's current middle.
        bezierPath.Pivot = bezierPath.PathBounds.center;

        Vector3 changeVec = pathCreator.transform.position - bezierPath.Pivot;

        bezierPath.Position += changeVec;
    }

    public void UpdateTransform()
    {
        BezierPath bezierPath = PathCreator.bezierPath;

        transform.position = bezierPath.Pivot;
    }
}
