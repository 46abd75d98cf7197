using UnityEngine;

/// <summary>
/// A boundary line across a path. It runs through pointOnLine, square to the direction from
/// pointPerpendicularToLine to pointOnLine; the side holding pointPerpendicularToLine is the side
/// a follower approaches from. A line stays crossed once it has been passed.
/// </summary>
public struct Line
{
    private Vector2 pointOnLine;
    private Vector2 normal;
    private bool hasBeenPassed;

    public Line(Vector2 pointOnLine, Vector2 pointPerpendicularToLine)
    {
        this.pointOnLine = pointOnLine;
        this.normal = pointOnLine - pointPerpendicularToLine;
        this.hasBeenPassed = false;
    }

    /// <summary>
    /// True once the point is on the line or beyond it, seen from the approach side. Only x and y
    /// are used.
    /// </summary>
    public bool HasCrossedLine(Vector3 point)
    {
        if (hasBeenPassed)
        {
            return true;
        }

        return Vector2.Dot(new Vector2(point.x, point.y) - pointOnLine, normal) >= 0f;
    }

    public void Passed()
    {
        hasBeenPassed = true;
    }
}
