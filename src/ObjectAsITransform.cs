/*
 * Exposes this GameObject's transform as an ITransform; floor position is the transform position.
 */
using UnityEngine;

public class ObjectAsITransform : MonoBehaviour, ITransform
{
    public Vector3 Position { get => transform.position; set => transform.position = value; }
    public Vector3 FloorPosition => transform.position;
    public Quaternion Rotation { get => transform.rotation; set => transform.rotation = value; }
}
