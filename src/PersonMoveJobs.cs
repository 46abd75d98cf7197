/*
 * The three parallel jobs chained by PersonMoveDirectSystem's multi-job path. DistanceJob computes
 * each mover's XY distance to its target. RotateTowardsJob uses that distance to turn the mover,
 * and MoveForwardJob steps its position. Every job touches only index i of its arrays.
 */
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;

public struct MoveForwardJob : IJobParallelFor
{
    [ReadOnly] public NativeArray<float> speed;
    [ReadOnly] public NativeArray<Vector3> target;
    [ReadOnly] public NativeArray<float> distance;
    [ReadOnly] public float deltaTime;
    [ReadOnly] public NativeArray<TBool> shouldMove;

    public NativeArray<Vector3> position;

    public void Execute(int i)
    {
        if(!shouldMove[i])
            return;
        
        float _curSpeed = speed[i];
        float _curTargetDistance = distance[i];
        // Snaps to the target when this frame's step reaches it. The epsilon check also guards the
        // division below.
        if (_curTargetDistance <= _curSpeed * deltaTime || _curTargetDistance < float.Epsilon)
        {
            position[i] = target[i];
        }
        else
        {
            // For distance 5, speed 1 and deltaTime 0.5, the position moves a tenth of the way
            // along the difference, 0.5 units.
            position[i] = position[i] + (target[i] - position[i]) / distance[i] * speed[i] * deltaTime;
        }
    }
}

public struct RotateTowardsJob : IJobParallelFor
{
    [ReadOnly] public NativeArray<float> speed;
    [ReadOnly] public NativeArray<Vector3> target;
    [ReadOnly] public NativeArray<Vector3> position;
    [ReadOnly] public NativeArray<Quaternion> targetRotation;
    [ReadOnly] public NativeArray<TBool> useTargetRotation;
    public NativeArray<float> distance;

    public NativeArray<Quaternion> rotation;
    [ReadOnly] public float deltaTime;

    public void Execute(int i)
    {
        // Beyond 0.1 units, the mover turns toward its fixed target rotation if one is requested
        // and otherwise turns to face the target. Closer than that, the rotation is left
        // unchanged.
        if (distance[i] > .1f && useTargetRotation[i])
        {
            rotation[i] = Quaternion.Slerp(rotation[i], targetRotation[i], speed[i] * 2f * deltaTime);
        }
        else if (distance[i] > .1f)
        {
            Vector3 _vectorToTarget = target[i] - position[i];
            rotation[i] = Quaternion.Slerp(rotation[i],
                Quaternion.AngleAxis(Mathf.Atan2(_vectorToTarget.y, _vectorToTarget.x) * Mathf.Rad2Deg, Vector3.forward),
                speed[i] * 2f * deltaTime);
        }
    }
}

public struct DistanceJob : IJobParallelFor
{
    [ReadOnly] public NativeArray<Vector3> positionA;
    [ReadOnly] public NativeArray<Vector3> positionB;
    [WriteOnly] public NativeArray<float> output;

    public void Execute(int i)
    {
        float _a = positionA[i].x - positionB[i].x;
        float _b = positionA[i].y - positionB[i].y;
        // Only x and y are measured, so movers on different floors but at the same XY point count
        // as distance 0.
        output[i] = math.sqrt((_a * _a) + (_b * _b));
    }
}
