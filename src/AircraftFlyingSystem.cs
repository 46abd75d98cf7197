/*
 * Flies registered aircraft forward along their right axis at constant speed. Height is set as
 * negative z from an AnimationCurve of flight progress, and the shadow is offset by the
 * environment's sun angle. Arrivals measure progress toward startCalcPos. They either stop near it
 * or go around by wrapping back to their spawn pose once outside the bounds. Departures measure
 * progress from the start and stop beyond twice worldDiagonal. Stopped entries are removed after
 * the loop, and any exception in the frame is logged.
 */
using UnityEngine;

public class AircraftFlyingSystem : MonoBehaviour
{
    private static readonly System.Collections.Generic.List<AircraftFlyingData> movementData =
        new System.Collections.Generic.List<AircraftFlyingData>(4);

    private static readonly System.Collections.Generic.List<AircraftFlyingData> listToDestroy =
        new System.Collections.Generic.List<AircraftFlyingData>(4);

    public int count;
    /// <summary>
    /// Shared scale for the bounds: arrivals wrap beyond 1.5 times it on either axis, and
    /// departures stop beyond twice it from the start.
    /// </summary>
    public static int worldDiagonal;

    void Update()
    {
        int tempCount = movementData.Count;
        this.count = tempCount;
        if (tempCount == 0) return;

        Transform t;
        AircraftFlyingData md;
        float deltaTime = Time.deltaTime;
        float cosAngle = EnvironmentController.cosAngle;
        float sinAngle = EnvironmentController.sinAngle;
        // Holds 1.5 times worldDiagonal.
        float doubleWorldDiagonal = worldDiagonal * 1.5f;
        
        try
        {
        for (int i = 0; i < tempCount; i++)
        {
            md = movementData[i];
            t = md.transform;

            if (t == null) continue;
            float distFromStart = System.Math.Abs(Utils.GetDistance2D(md.startCalcPos, t.position));
            // For an arrival with distanceToRunwayStart 1000 and distance 250, the factor is 0.75,
            // and it reaches 1 at startCalcPos. For a departure at distance 1000, the factor is
            // 1000/2500 = 0.4, capped at 1.
            var factor = md.travelDirection == Enums.TravelDirection.Arrival
                ? (md.distanceToRunwayStart - distFromStart) / md.distanceToRunwayStart
                : Utils.ClampMax(distFromStart / 2500, 1);

            t.position = new Vector3(t.position.x, t.position.y, -md.distanceCurve.Evaluate(factor));
            var distanceCurveEval = md.distanceCurve.Evaluate(factor);
            // The shadow is shifted by the height along the sun angle, and its local z cancels the
            // aircraft's z.
            md.shadowTransform.localPosition = new Vector3(distanceCurveEval * sinAngle, distanceCurveEval * cosAngle,
                t.position.z * -1);

            if (md.travelDirection == Enums.TravelDirection.Arrival)
            {
                // Engine power is 0.25 at startCalcPos and rises to 0.75 at 70 units or more; at
                // 35 units it is 0.5.
                md.setEnginePower(Mathf.Lerp(0.25f, 0.75f, Utils.Clamp(distFromStart, 0, 70f) / 70));
                // Within 20 units of the start point, the aircraft stops only if its rolled value
                // exceeds goAroundProbability; otherwise it flies on.
                if (Utils.IsPositionWithinArea(t.position, 20, md.startCalcPos) &&
                    md.currentGoAroundProbability > md.goAroundProbability)
                {
                    md.stopFlyingCallback();
                    listToDestroy.Add(md);
                    continue;
                }

                if (System.Math.Abs(t.position.x) > doubleWorldDiagonal || Mathf.Abs(t.position.y) > doubleWorldDiagonal)
                {
                    // Resets to the spawn pose and rolls a new value in 0 to 1. The entry is
                    // written back because md is a struct copy.
                    t.position = md.spawnPos;
                    t.rotation = md.spawnRot;
                    md.currentGoAroundProbability = Utils.RandomRangeF(0, 1);
                    movementData[i] = md;
                    md.goAroundCallback();
                }
            }
            else
            {
                // Departures are removed once they are more than twice worldDiagonal from their
                // start point.
                if (distFromStart > worldDiagonal * 2)
                {
                    md.stopFlyingCallback();
                    listToDestroy.Add(md);
                    continue;
                }
            }

            MovementManager.MoveDirection(t, t.right, md.flyingSpeed);
        }

        // Safe removal
        if (listToDestroy.Count > 0)
        {
            for (int i = 0; i < listToDestroy.Count; i++)
            {
                UnSubscribeFromSystem(listToDestroy[i]);
            }

            listToDestroy.Clear();
        }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Exception in flying system: " + ex.StackTrace);
        }
    }

    public static void UnSubscribeFromSystem(AircraftFlyingData md)
    {
        movementData.Remove(md);
    }

    public static void ClearSystem()
    {
        movementData.Clear();
    }

    public struct AircraftFlyingData : System.IComparable<AircraftFlyingData>
    {
        public string referenceID;
        public Transform transform;
        public Transform shadowTransform;
        public Vector2 startCalcPos;
        public Vector2 spawnPos;
        public Quaternion spawnRot;
        public Enums.TravelDirection travelDirection;
        public System.Action stopFlyingCallback;
        public System.Action goAroundCallback;
        public System.Action<float> setEnginePower;
        public float distanceToRunwayStart;
        public float flyingSpeed;
        public float goAroundProbability;
        public float currentGoAroundProbability;
        public AnimationCurve distanceCurve;

        /// <summary>
        /// Matches by referenceID only: returns 0 for the same ID and 1 for anything else.
        /// </summary>
        public int CompareTo(AircraftFlyingData other)
        {
            if (other.referenceID.Equals(referenceID)) return 0;
            return 1;
        }
    }
}
