/*
 * Rotates this object by the rotation Euler angles each frame.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    public Vector3 rotation;

    void Update()
    {
        transform.Rotate(rotation);
    }
}
