/*
 * Transform extension helpers for moving and turning in the XY plane, scaled by Time.deltaTime so
 * motion is frame-rate independent. The rotation helpers compute a heading with atan2 and slerp
 * toward a rotation about the Z axis, or about a given axis, by a fraction of speed times
 * deltaTime. Quaternion.Slerp clamps that fraction to 1, so high speeds snap to the heading and do
 * not overshoot.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public static class MovementManager
{
    /// <summary>
    /// 180 divided by pi, which converts atan2's radians to the degrees AngleAxis expects.
    /// </summary>
    private const float RAD2DEG = 57.29578f;
    private static Vector3 FORWARD = Vector3.forward;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Move(this Transform currentTransform, Vector3 currentWaypoint, float speed)
    {
        // MoveTowards never passes the waypoint. With speed 3 and deltaTime 0.02 the step is 0.06
        // units.
        currentTransform.position = Vector3.MoveTowards(currentTransform.position, currentWaypoint, speed * Time.deltaTime);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void MoveDirection(this Transform currentTransform, Vector3 direction, float speed)
    {
        // Moves in world space, and direction is not normalized, so its length scales the speed.
        currentTransform.position +=  direction * Time.deltaTime * speed;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void TranslateDirection(this Transform currentTransform, Vector2 direction, float speed)
    {
        // Transform.Translate defaults to local space, and the Vector2 is widened with z = 0.
        currentTransform.Translate(direction * Time.deltaTime * speed);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void RotateTowards(this Transform currentTransform, Vector3 rotationTarget, float speed, bool backwards = false)
    {
        // backwards negates the vector so the object faces away from the target.
        Vector3 _vectorToTarget = rotationTarget - currentTransform.position;
        if (backwards)
        {
            _vectorToTarget = -_vectorToTarget;
        }
        // A target straight above, with vector (0,1), gives atan2(1,0) = 90 degrees.
        float _angle = Mathf.Atan2(_vectorToTarget.y, _vectorToTarget.x) * RAD2DEG;
        currentTransform.rotation = Quaternion.Slerp(currentTransform.rotation, Quaternion.AngleAxis(_angle, FORWARD), speed * Time.deltaTime);
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void RotateTowards(this Transform currentTransform, Vector3 rotationTarget, Vector3 direction, float speed, bool backwards = false)
    {
        Vector3 _vectorToTarget = rotationTarget - currentTransform.position;
        if (backwards)
        {
            _vectorToTarget = -_vectorToTarget;
        }
        float _angle = Mathf.Atan2(_vectorToTarget.y, _vectorToTarget.x) * RAD2DEG;
        currentTransform.rotation = Quaternion.Slerp(currentTransform.rotation, Quaternion.AngleAxis(_angle, direction), speed * Time.deltaTime);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Quaternion RotateTowards(Vector3 vectorToTarget, Quaternion currentRotation, float speedDelta)
    {
        float _angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * RAD2DEG;
        return Quaternion.Slerp(currentRotation, Quaternion.AngleAxis(_angle, FORWARD), speedDelta);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void CustomRotate(this Transform currentTransform, Vector3 rotation, float speed)
    {
        // Slerps toward fixed Euler angles and does not aim at a point.
        currentTransform.rotation = Quaternion.Slerp(currentTransform.rotation, Quaternion.Euler(rotation), Time.deltaTime * speed);
    }
}
