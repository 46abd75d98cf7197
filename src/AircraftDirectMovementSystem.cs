/*
 * Moves registered aircraft in a straight line toward a 2D target point. The static shared list is
 * filled and emptied through the static subscribe, unsubscribe and clear methods. On each Update,
 * every entry is moved and turned toward its target. An entry that comes within 0.1 units of its
 * target has its completion callback run. It is then queued and removed after the loop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AircraftDirectMovementSystem : MonoBehaviour
{
    /// <summary>
    /// Static, so all instances of the component read and change the same entries; entries are
    /// structs and are read by value.
    /// </summary>
    private static readonly DynamicArray<AircraftMovementData> movementData = new(2, true);
    private static readonly DynamicArray<AircraftMovementData> listToDestroy = new(2, true);
    public int count;

    private void Update()
    {
        // The length is read once, so the loop covers only the entries present at the start of the
        // frame.
        var count = movementData.Length;
        this.count = count;
        if (count == 0) return;

        Transform t;
        AircraftMovementData md;
        int i;
        for (i = 0; i < count; i++)
        {
            md = movementData.array[i];
            t = md.transform;

            // Unity reports a destroyed Transform as null, so such entries are skipped but stay
            // subscribed.
            if (t == null) continue;

            if (Utils.IsPositionWithinArea(t.position, 0.1f, md.targetPosition))
            {
                md.pathCompleteCallback();
                // Removal is deferred to after the loop so entries don't shift under the running
                // index.
                listToDestroy.Add(md);
            }
            else
            {
                // Forward movement uses a third of the stored taxi speed.
                MovementManager.Move(t, md.targetPosition, md.taxiSpeed / 3);
                MovementManager.RotateTowards(t, md.targetPosition, md.turnSpeed, md.backwards);
            }
        }

        // Safe removal
        int destroyCount = listToDestroy.Length;
        if (destroyCount > 0)
        {
            for (i = 0; i < destroyCount; i++)
            {
                UnSubscribeFromSystem(listToDestroy.array[i]);
            }
            listToDestroy.Clear();
        }
    }

    public static void SubscribeToSystem(AircraftMovementData md)
    {
        movementData.Add(md);
    }

    public static void UnSubscribeFromSystem(AircraftMovementData md)
    {
        movementData.Remove(md);
    }

    public static void ClearSystem()
    {
        movementData.Clear();
    }

    public struct AircraftMovementData : IComparable<AircraftMovementData>
    {
        public string referenceID;
        public Transform transform;
        public Vector2 targetPosition;
        public bool backwards;
        public float taxiSpeed;
        public float turnSpeed;
        public Action pathCompleteCallback;

        /// <summary>
        /// Matches by referenceID only: returns 0 for the same ID and 1 for anything else, so it
        /// gives equality but no ordering.
        /// </summary>
        public int CompareTo(AircraftMovementData other)
        {
            if (other.referenceID.Equals(referenceID)) return 0;
            return 1;
        }
    }
}
