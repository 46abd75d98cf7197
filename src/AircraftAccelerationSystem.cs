/*
 * Drives the takeoff roll of every subscribed aircraft from one static list shared by all
 * instances. Each frame, it reads the speed off an acceleration curve using how far the aircraft
 * has moved from its takeoff point. It then moves the aircraft along its own right axis at that
 * speed. When the speed reaches flyingSpeed, the aircraft's callback runs and the aircraft is
 * queued. Queued aircraft are unsubscribed after the loop, so the list is not changed while it is
 * being walked.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AircraftAccelerationSystem : MonoBehaviour
{
    public struct AircraftAccelerationData : IComparable<AircraftAccelerationData>
    {
        public string referenceID;
        public Transform transform;
        public Vector2 takeoffPosition;
        public float flyingSpeed;
        public VelocitySpeed velocitySpeed;
        public float runwayUseDistance;
        public Action accelerationCompleteCallback;

        /// <summary>
        /// Equal referenceIDs give 0 and anything else gives 1; List.Remove in
        /// UnSubscribeFromSystem goes by default struct equality, not by this method.
        /// </summary>
        public int CompareTo(AircraftAccelerationData other)
        {
            if (other.referenceID.Equals(referenceID))
            {
                return 0;
            }

            return 1;
        }
    }

    /// <summary>
    /// Static, so every instance of this component reads and writes the same entries.
    /// </summary>
    private static List<AircraftAccelerationData> movementData = new List<AircraftAccelerationData>(2);
    private static List<AircraftAccelerationData> listToDestroy = new List<AircraftAccelerationData>(2);
    private AnimationCurve aircraftAccelerationCurve;

    public int count;

    private void Start()
    {
        aircraftAccelerationCurve = AirTrafficController.Instance.aircraftAccelerationCurve;
    }

    private void Update()
    {
        int count = movementData.Count;
        this.count = count;
        if (count == 0)
        {
            return;
        }

        float dt = Time.deltaTime;

        for (int i = 0; i < count; i++)
        {
            AircraftAccelerationData md = movementData[i];

            Transform tr = md.transform;
            if (tr == null)
                continue;

            // The 0.1 floor keeps the curve input above zero on the first frame. Example:
            // runwayUseDistance 1000 gives a divisor of 900, so 450 units travelled evaluates the
            // curve at 0.5.
            float distance = Utils.ClampMin(Utils.GetDistance(tr.position, md.takeoffPosition), 0.1f);
            // Apply evalutation of the curve based on distance travelled from takeoff position(deviation from start of the runway) vs when its distance reaching runway use distance (determines flyingspeed)
            md.velocitySpeed.CurrentVelocitySpeed = aircraftAccelerationCurve.Evaluate(distance / (md.runwayUseDistance * 0.9f)) * md.flyingSpeed;

            // Completion needs a curve value of at least 1. The break then ends the loop, so
            // aircraft later in the list are not moved this frame.
            if (md.velocitySpeed.CurrentVelocitySpeed >= md.flyingSpeed)
            {
                md.accelerationCompleteCallback();
                listToDestroy.Add(md);
                break;
            }
            MovementManager.MoveDirection(tr, tr.right, md.velocitySpeed.CurrentVelocitySpeed);
            movementData[i] = md;
        }

        int removeCount = listToDestroy.Count;
        if (removeCount > 0)
        {
            for (int i = 0; i < removeCount; i++)
            {
                UnSubscribeFromSystem(listToDestroy[i]);
            }

            listToDestroy.Clear();
        }
    }

    public static void SubscribeToSystem(AircraftAccelerationData md)
    {
        movementData.Add(md);
    }
    public static void UnSubscribeFromSystem(AircraftAccelerationData md)
    {
        movementData.Remove(md);
    }

    public static void ClearSystem()
    {
        movementData.Clear();
    }
}
