/*
 * Times ten million reads of position, local position, rotation and local Euler angles through
 * MonoBehaviour.transform, then the same reads through a property over a cached Transform, and
 * writes both times to a UI Text.
 */
using System.Diagnostics;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ScriptExecutionTest : MonoBehaviour
{
    public UnityEngine.UI.Text text;

    public struct Vector3New : System.IComparable<Vector3New>
    {
        public Vector3 vector;

        public Vector3New(int x, int y, int z)
        {
            vector = new Vector3(x, y, z);
        }

        /// <summary>
        /// Returns 0 when Unity's approximate Vector3 equality holds and 1 for any other pair, so
        /// it reports equality rather than an order.
        /// </summary>
        public int CompareTo(Vector3New other)
        {
            if (vector == other.vector)
            {
                return 0;
            }
            return 1;
        }
    }

    private Transform cachedTransform;

    public Transform Transform
    {
        get { return cachedTransform; }
    }

    void Awake()
    {
        int nbrOfTries = 10000000;

        // Cached before the timing loops so the second loop reads only the field.
        cachedTransform = transform;

        StringBuilder sb = new StringBuilder();

        sb.AppendLine("Number of tries: " + nbrOfTries);

        Stopwatch sw = Stopwatch.StartNew();

        for (int i = 0; i < nbrOfTries; i++)
        {
            var x = transform.position;
            var y = (Vector2)transform.localPosition;
            var z = transform.rotation;
            var a = transform.localEulerAngles;
        }

        sb.AppendLine("Normal: " + sw.ElapsedMilliseconds + "ms");
        sw.Restart();

        for (int i = 0; i < nbrOfTries; i++)
        {
            var x = Transform.position;
            var y = (Vector2)Transform.localPosition;
            var z = Transform.rotation;
            var a = Transform.localEulerAngles;
        }

        sb.AppendLine("Cached: " + sw.ElapsedMilliseconds + "ms");

        text.text = sb.ToString();
    }
}
