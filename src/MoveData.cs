/*
 * Per-mover state that PersonMoveDirectSystem reads each frame and writes back to. The system
 * updates x and y position, rotation and distanceToTarget. SubscribeToMovement registers the mover
 * and keeps the returned slot so it can be removed later and followed through SwapIndex. Height is
 * handled apart from movement: ZValue is derived from zValueReference by SetZ and ModifyZ, and the
 * Position setter never changes z.
 */
using System;
using UnityEngine;

[Serializable]
public class MoveData : IIndexable
{
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale;
    public Vector3 target;
    public Quaternion targetRotation;
    public float speed = 1;
    public float animationSpeed = 1;

    /// <summary>
    /// Write-only setter that changes only x and y. This is why the movement system's writes never
    /// disturb the floor height held in z.
    /// </summary>
    public Vector3 Position
    {
        set
        {
            position.x = value.x;
            position.y = value.y;
        }
    }

    /// <summary>
    /// Base height that ModifyZ adds to. It is excluded from serialization, so it reads 0 after
    /// deserialization until it is set again.
    /// </summary>
    [NonSerialized]
    public float zValueReference;

    public float ZValue
    {
        get => position.z;
        set => position.z = value;
    }

    public float distanceToTarget;

    public bool shouldMove;
    public bool useTargetRotation;

    //cached
    public bool subscribed;
    private IndexWrapper moveManagerIndex;

    public MoveData()
    {
        rotation = Quaternion.identity;
        targetRotation = rotation;
        // Only x and y are set here. z keeps its default of 0.
        Position = Vector3.zero;
    }

    public void SubscribeToMovement()
    {
        moveManagerIndex = PersonMoveDirectSystem.SubscribeToSystem(this);
        subscribed = true;
    }

    /// <summary>
    /// The subscribed flag makes a second call, or a call without a subscription, skip the system
    /// removal.
    /// </summary>
    public void UnSubscribeFromMovement()
    {
        if (subscribed)
        {
            PersonMoveDirectSystem.UnSubscribeFromSystem(moveManagerIndex);
        }
        subscribed = false;
    }

    /// <summary>
    /// With setDistance false, distanceToTarget keeps its old value until the movement system next
    /// writes it.
    /// </summary>
    public void SetTarget(Vector3 target, bool setDistance = true)
    {
        this.target = target;
        if (setDistance)
        {
            SetDistanceToTarget();
        }
    }

    public void SetRotationAndTargetRotation(Vector3 targetRotation)
    {
        // Both rotations get the same Euler angles; target is not touched.
        rotation.eulerAngles = targetRotation;
        this.targetRotation.eulerAngles = targetRotation;
    }

    public void SetDistanceToTarget()
    {
        distanceToTarget = Utils.GetDistance2D(position, target);
    }

    /// <summary>
    /// Position copies only x and y, so z keeps its current value. The target is not changed.
    /// </summary>
    public void SetFromMoveDataForJob(MoveDataForJob moveDataForJob)
    {
        Position = moveDataForJob.position;
        rotation = moveDataForJob.rotation;
        distanceToTarget = moveDataForJob.distance;
    }

    /// <summary>
    /// Any floor above 0 gets the same shift: floor 1 and floor 3 both give zValueReference +
    /// TERMINAL_FLOOR_SHIFT, while floor 0 gives zValueReference.
    /// </summary>
    public void SetZ(int floor)
    {
        ModifyZ(floor > 0 ? FloorManager.TERMINAL_FLOOR_SHIFT : 0);
    }

    public void ModifyZ(float value)
    {
        ZValue = zValueReference + value;
    }

    /// <summary>
    /// By default the animation speed tracks the movement speed. Pass false to change only the
    /// movement speed.
    /// </summary>
    public void SetSpeed(float value, bool shouldSetAnimationSpeed = true)
    {
        speed = value;
        if (shouldSetAnimationSpeed)
        {
            animationSpeed = value;
        }
    }

    /// <summary>
    /// Called when the movement array relocates this entry. The Guid check ignores swaps reported
    /// for other arrays.
    /// </summary>
    public void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        if (moveManagerIndex.ArrayID == arrayHashCode)
        {
            moveManagerIndex.Index = newIndex;
        }
    }
}
