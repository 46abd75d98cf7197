/*
 * Slows each subscribed landing aircraft from flyingSpeed to taxiSpeed in proportion to how far it
 * has rolled from its touchdown point. It moves the aircraft along its right axis and feeds the
 * reverser volume through a callback. Entries live in static arrays shared by every instance. An
 * aircraft that reaches taxi speed gets its callback and is removed after the loop.
 */
using System;
using UnityEngine;

public class AircraftBreakingSystem : MonoBehaviour
{
    public struct AircraftBreakingData : IComparable<AircraftBreakingData>
    {
        public string referenceID;
        public Transform transform;
        public Vector2 touchDownPosition;
        public float taxiSpeed;
        public float flyingSpeed;
        public VelocitySpeed velocitySpeed;
        public float runwayUseDistance;
        public Enums.TravelDirection travelDirection;
        public Action breakingCompleteCallback;
        public Action<float> setReverserVolume;

        public int CompareTo(AircraftBreakingData other)
        {
            if (other.referenceID.Equals(referenceID))
            {
                return 0;
            }

            return 1;
        }
    }

    private static DynamicArray<AircraftBreakingData> movementData = new DynamicArray<AircraftBreakingData>(2, true);
    private static DynamicArray<AircraftBreakingData> listToDestroy = new DynamicArray<AircraftBreakingData>(2, true);

    public int count;

    private void Update()
    {
        int count = movementData.Length;
        this.count = count;
        if (count == 0)
        {
            return;
        }

        float dt = Time.deltaTime;

        for (int i = 0; i < count; i++)
        {
            AircraftBreakingData md = movementData.array[i];

            Transform tr = md.transform;
            if (tr == null)
                continue;

            float distanceDelta = Utils.GetDistance(md.touchDownPosition, tr.position) / md.runwayUseDistance;
            // Mathf.Lerp clamps the fraction to 0..1. Example: flyingSpeed 60, taxiSpeed 10,
            // runwayUseDistance 1000 and 500 units rolled give 35.
            md.velocitySpeed.CurrentVelocitySpeed = Mathf.Lerp(md.flyingSpeed, md.taxiSpeed, distanceDelta);
            // At 35 against a taxi speed of 10, the lerp input is about 0.29, giving a reverser
            // volume near 0.57; it falls to 0 as the speed nears taxi speed.
            md.setReverserVolume(Mathf.Lerp(0.8f, 0f, md.taxiSpeed / md.velocitySpeed.CurrentVelocitySpeed));

            // Reached once the rolled distance covers runwayUseDistance; continue still lets the
            // remaining aircraft move this frame.
            if (md.velocitySpeed.CurrentVelocitySpeed <= md.taxiSpeed)
            {
                md.breakingCompleteCallback();
                listToDestroy.Add(md);
                continue;
            }
            MovementManager.MoveDirection(tr, tr.right, md.velocitySpeed.CurrentVelocitySpeed);
        }

        int removeCount = listToDestroy.Length;
        if (removeCount > 0)
        {
            for (int i = 0; i < removeCount; i++)
            {
                UnSubscribeFromSystem(listToDestroy.array[i]);
            }

            listToDestroy.Clear();
        }
    }

    public static void SubscribeToSystem(AircraftBreakingData md)
    {
        movementData.Add(md);
    }
    public static void UnSubscribeFromSystem(AircraftBreakingData md)
    {
        movementData.Remove(md);
    }

    public static void ClearSystem()
    {
        movementData.Clear();
    }
}
