/*
 * Each frame, copies the target's rotation and places this object distance units behind the target
 * along the target's local up axis. It does nothing while no target is set.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    public Transform transformToFollow;
    public float distance;

    private void Update()
    {
        if (transformToFollow == null)
        {
            return;
        }

        Vector3 _position = transformToFollow.position;
        Quaternion _rotation = transformToFollow.rotation;
        transform.rotation = _rotation;
        // For a target at (0,0) facing up with distance 2, this object sits at (0,-2).
        transform.position = _position - _rotation * Vector3.up * distance;

    }
}
