/*
 * Moves a shared set of people toward random waypoints on the XY plane each frame, turning each to
 * face its direction of travel. Entries enter and leave through the static Subscribe, UnSubscribe
 * and Clear methods, and Update writes each new position and rotation both back into the array and
 * onto the entry's Transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MestTest : MonoBehaviour
{
    /// <summary>
    /// Static, so every MestTest instance steps these same entries in its own Update.
    /// </summary>
    private static DynamicArray<PersonMovementData> movementData = new DynamicArray<PersonMovementData>(2, true);

    public static float size = 20f;

    private Vector3 FORWARD = Vector3.forward;

    const float RAD2DEG = 57.29578f;

    public struct PersonMovementData : IComparable<PersonMovementData>
    {
        public string referenceID;
        public Transform transform;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 currentWaypoint;
        public float speed;

        /// <summary>
        /// Returns 0 when reference IDs match and 1 otherwise, so it tells equal from unequal but
        /// gives no ordering.
        /// </summary>
        public int CompareTo(PersonMovementData other)
        {
            if (other.referenceID.Equals(referenceID))
            {
                return 0;
            }
            return 1;
        }
    }

    public int count;

    PersonMovementData pmd;

    void Update()
    {
        int n = movementData.Length;
        count = n;


        float dTime = Time.deltaTime;

        // In Place
        for (int i = 0; i < n; i++)
        {
            // The struct is copied out, changed, and written back at the end of the pass; without
            // the write-back the changes would be lost.
            pmd = movementData.array[i];

            Transform t = pmd.transform;
            float s = pmd.speed * dTime;

            // Within 10 units of its waypoint, an entry gets a new waypoint from
            // Utils.RandomRangeI over -size to size, with z at 0.
            if (Utils.GetDistance(pmd.position, pmd.currentWaypoint) < 10)
            {
                pmd.currentWaypoint = new Vector3(Utils.RandomRangeI(-size, size), Utils.RandomRangeI(-size, size), 0);
            }

            Vector3 dir = pmd.currentWaypoint - pmd.position;
            // Distance uses x and y only; dividing dir by it gives a unit step, so speed 5 at a
            // 0.02 s frame moves 0.1 units.
            float distance = (float)Math.Sqrt(dir.x * dir.x + dir.y * dir.y);

            // Update position
            pmd.position = pmd.position + dir / distance * s;

            // Update rotation
            float angle = (float)Math.Atan2(dir.y, dir.x) * RAD2DEG + 90;
            // The heading is the atan2 angle in degrees plus 90, about the z axis; the slerp
            // fraction is the same per-frame step s, so faster entries turn faster.
            pmd.rotation = Quaternion.Slerp(pmd.rotation, Quaternion.AngleAxis(angle, FORWARD), s);

            // Apply new position and rotation
            t.SetPositionAndRotation(pmd.position, pmd.rotation);


            movementData.array[i] = pmd;
            
        }
    }

    public static void SubscribeToSystem(PersonMovementData md)
    {
        movementData.Add(md);
    }

    public static void UnSubscribeFromSystem(PersonMovementData md)
    {
        movementData.Remove(md);
    }

    public static void ClearSystem()
    {
        movementData.Clear();
    }

}
