// Stand-in for the Bézier path creator package (namespace PathCreation): an open path of cubic
// Bézier segments. The points are anchor, control, control, anchor, control, control, anchor, ...
// (3n + 1 points for n segments), kept in world space. Moving (Position) shifts every point and
// the pivot; turning (Rotation) rotates every point about the pivot.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PathCreation
{
    [Serializable]
    public class BezierPath
    {
        /// <summary>Curve points computed per segment by GetPoints (the start anchor excluded).</summary>
        private const int StepsPerSegment = 10;

        [SerializeField] private List<Vector3> points = new List<Vector3>();
        [SerializeField] private Vector3 position = Vector3.zero;
        [SerializeField] private Quaternion rotation = Quaternion.identity;
        [SerializeField] private Vector3 pivot = Vector3.zero;

        public BezierPath()
        {
        }

        public Vector3 Position
        {
            get { return position; }
            set
            {
                Vector3 delta = value - position;
                for (int i = 0; i < points.Count; i++)
                {
                    points[i] += delta;
                }
                pivot += delta;
                position = value;
            }
        }

        public Quaternion Rotation
        {
            get { return rotation; }
            set
            {
                Quaternion change = value * Quaternion.Inverse(rotation);
                for (int i = 0; i < points.Count; i++)
                {
                    points[i] = pivot + change * (points[i] - pivot);
                }
                rotation = value;
            }
        }

        /// <summary>The point the path turns about.</summary>
        public Vector3 Pivot
        {
            get { return pivot; }
            set { pivot = value; }
        }

        /// <summary>The bounds of the curve itself.</summary>
        public Bounds PathBounds
        {
            get
            {
                List<Vector3> curve = EvaluateCurve();
                if (curve.Count == 0)
                {
                    return new Bounds(pivot, Vector3.zero);
                }
                Vector3 min = curve[0];
                Vector3 max = curve[0];
                for (int i = 1; i < curve.Count; i++)
                {
                    min = Vector3.Min(min, curve[i]);
                    max = Vector3.Max(max, curve[i]);
                }
                return new Bounds((min + max) / 2f, max - min);
            }
        }

        /// <summary>Anchor or control point i.</summary>
        public Vector3 GetPoint(int i)
        {
            return points[i];
        }

        /// <summary>The curve, sampled evenly in t along each segment, from the first anchor to the last.</summary>
        public List<Vector2> GetPoints()
        {
            List<Vector3> curve = EvaluateCurve();
            List<Vector2> result = new List<Vector2>(curve.Count);
            for (int i = 0; i < curve.Count; i++)
            {
                result.Add(curve[i]);
            }
            return result;
        }

        private List<Vector3> EvaluateCurve()
        {
            List<Vector3> curve = new List<Vector3>();
            if (points.Count == 0)
            {
                return curve;
            }
            curve.Add(points[0]);
            for (int s = 0; s + 3 < points.Count; s += 3)
            {
                for (int step = 1; step <= StepsPerSegment; step++)
                {
                    curve.Add(CubicBezier(points[s], points[s + 1], points[s + 2], points[s + 3], step / (float)StepsPerSegment));
                }
            }
            return curve;
        }

        private static Vector3 CubicBezier(Vector3 a0, Vector3 c0, Vector3 c1, Vector3 a1, float t)
        {
            float u = 1f - t;
            return u * u * u * a0 + 3f * u * u * t * c0 + 3f * u * t * t * c1 + t * t * t * a1;
        }
    }
}
