/*
 * Moves every subscribed MoveData toward its target in the XY plane each frame, turning it toward
 * its target rotation or to face the target. Subscribers live in the static dataList. Three paths
 * exist: a main-thread loop when useJobSystemForMovement is false, a single MoveAndRotateJob when
 * useOneJob is set, and otherwise a chain of DistanceJob, RotateTowardsJob and MoveForwardJob. The
 * job paths copy MoveData into native arrays in Update. Results are copied back at once when
 * runInstantly is set, or in LateUpdate after completing the handles, so scheduled jobs run
 * between the two. Nothing moves while the time controller's speed is 0.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Jobs;

public class PersonMoveDirectSystem : MonoBehaviour
{
    /// <summary>
    /// Also read by Awake and DisposeAllArrays, so allocation and disposal follow its value at
    /// those moments.
    /// </summary>
    public bool useJobSystemForMovement = true;

    /// <summary>
    /// Parallel arrays for the multi-job path, indexed like dataList: entry i of each array belongs
    /// to dataList.array[i].
    /// </summary>
    NativeArray<Vector3> positions;
    NativeArray<Vector3> targets;
    NativeArray<Quaternion> rotations;
    NativeArray<Quaternion> targetRotations;
    NativeArray<float> speeds;
    NativeArray<float> distances;
    NativeArray<TBool> shouldMoves;
    NativeArray<TBool> useTargetRotation;

    /// <summary>
    /// Buffer for the single-job path. It is rebuilt at exactly currentInstances entries each
    /// frame.
    /// </summary>
    NativeArray<MoveDataInput> input;

  
    private readonly float RAD2DEG = 57.29578f;
    private readonly Vector3 FORWARD = Vector3.forward;
    /// <summary>
    /// Within this distance of the target, the rotation is left unchanged and only the position
    /// moves.
    /// </summary>
    private readonly float distance = 0.1f;
    /// <summary>
    /// Multiplies the rotation slerp fraction: with speed 1 and deltaTime 0.02 the fraction is 1 *
    /// 2 * 0.02 = 0.04.
    /// </summary>
    private readonly float rotationSpeed = 2f;

    /// <summary>
    /// Batch size passed to Schedule for each parallel-for job.
    /// </summary>
    public int innerBatchLoop = 64;

    public bool useOneJob;
    /// <summary>
    /// When set, each job runs synchronously on the main thread via Run and results are copied back
    /// in Update. LateUpdate then does nothing.
    /// </summary>
    public bool runInstantly;

    /// <summary>
    /// Captured in Update and reused by LateUpdate's copy-back loop, so both loops cover the same
    /// range.
    /// </summary>
    public int currentInstances;

    JobHandle allInOneJobHandle;

    JobHandle jobHandleRotateTowards;
    JobHandle jobHandleMoveForwards;

    bool initialMoveCalled;



    void Awake()
    {
        // Initial capacity for the multi-job path; Update reallocates these arrays when they are
        // missing or too small for the current subscribers.
        int maxCount = 10000;
        if (useJobSystemForMovement)
        {
            AllocateJobArrays(maxCount);
            input = new NativeArray<MoveDataInput>(maxCount, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
        }
    }

    void Update()
    {
        // While time is paused, no positions are computed or scheduled this frame.
        if (Singleton<TimeController>.Instance.currentSpeed == 0) return;

        currentInstances = dataList.Length;
        if(currentInstances == 0)
        {
            return;
        }

        float deltaT = Time.deltaTime;

        // Main-thread path. MoveData is a class, so each change below lands directly on the
        // subscriber.
        if(!useJobSystemForMovement)
        {
            for (int i = 0; i < currentInstances; i++)
            {
                try
                {
                    var movernum = dataList.array[i];
                    if (!movernum.shouldMove) continue;

                    // Only the length of this difference is used, so its sign does not matter.
                    float px = movernum.position.x - movernum.target.x;
                    float py = movernum.position.y - movernum.target.y;

                    float d = (float)System.Math.Sqrt(px * px + py * py);

                    if (d > distance)
                    {
                        if (movernum.useTargetRotation)
                        {
                            movernum.rotation = Quaternion.Slerp(movernum.rotation, movernum.targetRotation,
                               movernum.speed * rotationSpeed * deltaT);
                        }
                        else
                        {
                            // Faces the target about Z. A target straight to the left gives
                            // atan2(0,-1) = 180 degrees.
                            movernum.rotation =
                                Quaternion.Slerp(movernum.rotation, Quaternion.AngleAxis((float)System.Math.Atan2(
                                        movernum.target.y - movernum.position.y,
                                        movernum.target.x - movernum.position.x) * RAD2DEG, FORWARD)
                                    , movernum.speed * rotationSpeed * deltaT);
                        }
                    }

                    // For example, speed 2 and deltaTime 0.05 allow a step of 0.1 units.
                    float distThisFrame = movernum.speed * deltaT;

                    // Snaps to the target when the step would reach it. The epsilon check also
                    // stops the divisions below from dividing by zero.
                    if (d <= distThisFrame || d < float.Epsilon)
                    {
                        // Position copies only x and y, so the mover keeps its floor height.
                        movernum.Position = movernum.target;
                    }
                    else
                    {
                        // Unit direction times step: from (0,0) to (3,4), d is 5, and a step of 1
                        // lands at (0.6,0.8).
                        movernum.position.x += (movernum.target.x - movernum.position.x) / d * distThisFrame;
                        movernum.position.y += (movernum.target.y - movernum.position.y) / d * distThisFrame;
                    }

                    // d is measured before this frame's step, so distanceToTarget trails the new
                    // position by one step.
                    movernum.distanceToTarget = d;
                }
                catch (System.Exception e)
                {
                    // Each mover is wrapped on its own, so one failure is logged and the rest
                    // still move this frame.
                    Debug.LogError("[Person move direct system] ERROR: Exception in person movement system! Stack: " +
                                   e.StackTrace);
                }
            }

            return;
        }

        if (useOneJob)
        {
            // Frees the previous frame's buffer. In scheduled mode it stayed alive for
            // LateUpdate's copy-back.
            if (input.IsCreated) input.Dispose();
            input = new NativeArray<MoveDataInput>(currentInstances, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            for (int i = 0; i < currentInstances; i++)
            {
                var data = dataList.array[i];
                // The initializer leaves distance at 0. The job fills it for movers that should
                // move.
                input[i] = new MoveDataInput
                {
                    position = data.position,
                    target = data.target,
                    rotation = data.rotation,
                    targetRotation = data.targetRotation,
                    speed = data.speed,
                    shouldMove = data.shouldMove,
                    useTargetRotation = data.useTargetRotation
                };
            }

            var moveAndRotateJob = new MoveAndRotateJob
            {
                data = input,
                deltaTime = deltaT,
                FORWARD = FORWARD,
                RAD2DEG = RAD2DEG
            };

            if (runInstantly)
            {
                // Runs every index on the main thread before returning, so results can be copied
                // back right away.
                moveAndRotateJob.Run(currentInstances);

                for (int i = 0; i < currentInstances; i++)
                {
                    var data = dataList.array[i];
                    data.Position = input[i].position;
                    data.rotation = input[i].rotation;
                    data.distanceToTarget = input[i].distance;
                }
            }
            else
            {
                // The job runs in the background. LateUpdate completes this handle before reading
                // input.
                allInOneJobHandle = moveAndRotateJob.Schedule(currentInstances, innerBatchLoop);
            }

            initialMoveCalled = true;

            // Disposed now only in instant mode. In scheduled mode LateUpdate still needs the
            // buffer, and the next Update frees it.
            if (runInstantly)
            {
                input.Dispose();
            }
            return;
        }
        
        // Arrays only grow, and they are reallocated at exactly the current count. Unused tail
        // entries are never read because every job runs over currentInstances.
        if (!positions.IsCreated || positions.Length < currentInstances)
        {
            AllocateJobArrays(currentInstances);
        }
        for (int i = 0; i < currentInstances; i++)
        {
            MoveData data = dataList.array[i];
            positions[i] = data.position;
            targets[i] = data.target;
            rotations[i] = data.rotation;
            targetRotations[i] = data.targetRotation;
            speeds[i] = data.speed;
            shouldMoves[i] = data.shouldMove;
            useTargetRotation[i] = data.useTargetRotation;
        }

        // Fills distances with the XY distance from each position to its target. The rotation and
        // move jobs read these values.
        DistanceJob sqrtOperationJob = new DistanceJob()
        {
            positionA = positions,
            positionB = targets,
            output = distances
        };

        JobHandle distanceJobHandle = new JobHandle();

        // In scheduled mode each job depends on the previous handle. RotateTowardsJob reads the
        // distances and positions that the neighbouring jobs write, so the chain keeps them from
        // touching the same arrays at once.
        if (runInstantly)
        {
                sqrtOperationJob.Run(currentInstances);
        }
        else
        {
                distanceJobHandle = sqrtOperationJob.Schedule(currentInstances, innerBatchLoop);
        }
            
        
        RotateTowardsJob rotateTowardsJob = new RotateTowardsJob
        {
            position = positions,
            rotation = rotations,
            speed = speeds,
            target = targets,
            targetRotation = targetRotations,
            useTargetRotation = useTargetRotation,
            distance = distances,
            deltaTime = deltaT
        };

        JobHandle rotateTowardsJobHandle = new JobHandle();

        if (runInstantly)
        {
            rotateTowardsJob.Run(currentInstances);
        }
        else
        {
            rotateTowardsJobHandle = rotateTowardsJob.Schedule(currentInstances, innerBatchLoop, distanceJobHandle);
        }

        MoveForwardJob moveForwardJob = new MoveForwardJob
        {
            position = positions,
            shouldMove = shouldMoves,
            speed = speeds,
            target = targets,
            distance = distances,
            deltaTime = deltaT
        };

        if (runInstantly)
        {
            moveForwardJob.Run(currentInstances);
        }
        else
        {
            // The last handle is kept in a field so LateUpdate can complete the whole chain.
            jobHandleMoveForwards = moveForwardJob.Schedule(currentInstances, innerBatchLoop, rotateTowardsJobHandle);
        }

        // Instant mode copies results back here, since every job has already finished.
        if (runInstantly)
        {
            for (int i = 0; i < currentInstances; i++)
            {
                var data = dataList.array[i];
                data.Position = positions[i];
                data.rotation = rotations[i];
                data.distanceToTarget = distances[i];
            }
        }
    }

    /// <summary>
    /// Runs after the frame's other Update calls, giving scheduled jobs that long to work before
    /// the main thread waits.
    /// </summary>
    private void LateUpdate()
    {
        if (!useJobSystemForMovement) return;
        if (useOneJob)
        {
            if (!runInstantly)
            {
                // Blocks until the job finishes, then writes x, y, rotation and distance back to
                // each subscriber.
                allInOneJobHandle.Complete();
                for (int i = 0; i < currentInstances; i++)
                {
                    var data = dataList.array[i];
                    data.Position = input[i].position;
                    data.rotation = input[i].rotation;
                    data.distanceToTarget = input[i].distance;
                }
            }
            return;
        }
        if(!runInstantly)
        {
            // Completing the last handle also completes the distance and rotation jobs it depends
            // on.
            jobHandleMoveForwards.Complete();
            for (int i = 0; i < currentInstances; i++)
            {
                var data = dataList.array[i];
                data.Position = positions[i];
                data.rotation = rotations[i];
                data.distanceToTarget = distances[i];
            }
        }
    }


    private void OnDisable()
    {
        // Awake does not run again on re-enable. The IsCreated checks in Update rebuild the arrays
        // for both job paths.
        DisposeAllArrays();
    }

    private void AllocateJobArrays(int count)
    {
        // Disposes everything first, including input, so reallocating never leaks the old native
        // memory.
        DisposeAllArrays();
        positions = new NativeArray<Vector3>(count, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
        targets = new NativeArray<Vector3>(count, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
        rotations = new NativeArray<Quaternion>(count, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
        targetRotations = new NativeArray<Quaternion>(count, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
        speeds = new NativeArray<float>(count, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
        distances = new NativeArray<float>(count, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
        shouldMoves = new NativeArray<TBool>(count, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
        useTargetRotation = new NativeArray<TBool>(count, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
    }

    /// <summary>
    /// Skipped when the job system is off, because no arrays are allocated on that path.
    /// </summary>
    private void DisposeAllArrays()
    {
        if (useJobSystemForMovement)
        {
            if (input.IsCreated) input.Dispose();
            if (positions.IsCreated) positions.Dispose();
            if (targets.IsCreated) targets.Dispose();
            if (rotations.IsCreated) rotations.Dispose();
            if (targetRotations.IsCreated) targetRotations.Dispose();
            if (speeds.IsCreated) speeds.Dispose();
            if (shouldMoves.IsCreated) shouldMoves.Dispose();
            if (distances.IsCreated) distances.Dispose();
            if (useTargetRotation.IsCreated) useTargetRotation.Dispose();
        }
    }

    /// <summary>
    /// Static, so all instances of the system share the subscribers. It starts with room for 64.
    /// </summary>
    private static readonly DynamicSimpleArray<MoveData> dataList = new DynamicSimpleArray<MoveData>(64);



    public static IndexWrapper SubscribeToSystem(MoveData moveData)
    {
        // MoveData keeps the returned slot to unsubscribe later and to follow swaps reported
        // through SwapIndex.
        return dataList.Add(moveData);
    }

    public static void UnSubscribeFromSystem(IndexWrapper moveDataIndex)
    {
        dataList.Remove(moveDataIndex);
    }


    /// <summary>
    /// One packed record per mover for the single-job path. distance is an output written by the
    /// job.
    /// </summary>
    private struct MoveDataInput
    {
        public float speed;
        public Vector3 target;
        public Vector3 position;
        public Quaternion rotation;
        public Quaternion targetRotation;
        public TBool shouldMove;
        public TBool useTargetRotation;
        public float distance;
    }

    /// <summary>
    /// Each index reads and writes only its own entry, so the parallel-for can split work across
    /// threads.
    /// </summary>
    private struct MoveAndRotateJob : IJobParallelFor
    {
        public NativeArray<MoveDataInput> data;
        [ReadOnly]
        public float deltaTime;
        [ReadOnly]
        public float RAD2DEG;
        [ReadOnly]
        public Vector3 FORWARD;

        public void Execute(int i)
        {
            MoveDataInput moveData = data[i];
            // Entries that should not move are left exactly as they were copied in.
            if (!moveData.shouldMove) return;
            float px = moveData.position.x - moveData.target.x;
            float py = moveData.position.y - moveData.target.y;

            float d = math.sqrt(px * px + py * py);
            float speed = moveData.speed;

            // 0.1 and 2 match the distance and rotationSpeed fields used by the main-thread path.
            if (d > 0.1f)
            {
                if (moveData.useTargetRotation)
                {
                    moveData.rotation = Quaternion.Slerp(moveData.rotation, moveData.targetRotation,
                       speed * 2f * deltaTime);
                }
                else
                {
                    // AxisAngle takes radians, so the atan2 result is passed without the
                    // RAD2DEG step used by AngleAxis in the main-thread path.
                    moveData.rotation =
                        Quaternion.Slerp(moveData.rotation, quaternion.AxisAngle(FORWARD,
                                math.atan2(
                                    moveData.target.y - moveData.position.y,
                                    moveData.target.x - moveData.position.x))
                            , speed * 2f * deltaTime);
                }
            }

            float distThisFrame = speed * deltaTime;
            // Recorded before stepping, matching the main-thread path's distanceToTarget.
            moveData.distance = d;
            if (d <= distThisFrame || d < float.Epsilon)
            {
                moveData.position = moveData.target;
            }
            else
            {
                // Moves only x and y and keeps z as copied.
                moveData.position =
                    new Vector3(moveData.position.x + ((moveData.target.x - moveData.position.x) / d * distThisFrame),
                        moveData.position.y + ((moveData.target.y - moveData.position.y) / d * distThisFrame),
                        moveData.position.z);
            }
            // moveData is a copy, so it must be stored back for the results to reach the array.
            data[i] = moveData;
        }
    }

}

/// <summary>
/// Job-friendly copy of a MoveData, with the bools stored as 0 or 1 ints. SetMoveData fills every
/// field except distance, and MoveData.SetFromMoveDataForJob reads position, rotation and distance
/// back.
/// </summary>
public struct MoveDataForJob
{
    public float speed;
    public Vector3 target;

    /// <summary>
    /// Holds the Unity.Mathematics quaternion type, converted implicitly from MoveData's Quaternion
    /// in SetMoveData.
    /// </summary>
    public quaternion targetRotation;

    public int shouldMove;
    public int useTargetRotation;

    public Quaternion rotation;
    public Vector3 position;

    public float distance;

    public void SetMoveData(MoveData moveData)
    {
        this.speed = moveData.speed;
        this.target = moveData.target;
        this.targetRotation = moveData.targetRotation;
        this.shouldMove = moveData.shouldMove ? 1 : 0;
        this.useTargetRotation =  moveData.useTargetRotation ? 1 : 0;
        this.rotation = moveData.rotation;
        this.position = moveData.position;
    }
}
///A byte bool
public struct TBool
{
    /// <summary>
    /// A plain byte field keeps the struct blittable, which C# bool is not, so it can live in
    /// native arrays and jobs.
    /// </summary>
    readonly byte _value; //1 byte

    public TBool(bool value) {
        _value = (byte)(value ? 1 : 0);
    }

    public static implicit operator TBool(bool value) {
        return new TBool(value);
    }

    /// <summary>
    /// Any nonzero byte reads as true. The constructor only ever stores 0 or 1.
    /// </summary>
    public static implicit operator bool(TBool value) {
        return value._value != 0;
    }
}
