/*
 * Exposes a read-only rotation quaternion.
 */
using UnityEngine;

public interface IRotation
{
    Quaternion Rotation { get; }
}
