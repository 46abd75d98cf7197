using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bezier curve that treats every input point as a control point. The result passes through the
/// first and last points only.
/// </summary>
public class Curver : MonoBehaviour {
    public static Vector2[] MakeSmoothCurve(Vector2[] arrayToCurve, float smoothness) {
        //This function returns an array of data that is smoothed towards a target
        //"smoothness" is the amount that this curve should be smoothed
        //The more corners in a curve, the longer it will take to smooth, so a higher
        //amount may be needed to smooth this type of curve
        int pointsLength = 0;
        var curvedLength = 0;

        if (smoothness < 1.0f)
            smoothness = 1.0f;

        pointsLength = arrayToCurve.Length;
        // For example, 4 points at smoothness 3 give curvedLength 11, so 12 samples from t=0 to
        // t=1. An empty input yields an empty array.
        curvedLength = (pointsLength * Mathf.RoundToInt(smoothness)) - 1;
        var curvedPoints = new List<Vector2>(curvedLength + 1);
        var t = 0.0f;


        // The loop includes curvedLength so the final sample lands exactly on the last point.
        for (var pointInTimeOnCurve = 0; pointInTimeOnCurve < curvedLength + 1; pointInTimeOnCurve++) {
            t = Mathf.InverseLerp(0, curvedLength, pointInTimeOnCurve);

            // Each sample needs a fresh copy because the reduction below overwrites points in
            // place.
            var points = new List<Vector2>(arrayToCurve);

            for (var j = pointsLength - 1; j > 0; j--)
            for (var i = 0; i < j; i++) {
                points[i] = (1 - t) * points[i] + t * points[i + 1];
            }

            curvedPoints.Add(points[0]);
        }

        return curvedPoints.ToArray();
    }
}
