/*
 * Exposes a read-only floor position as a Vector3.
 */
using UnityEngine;

public interface IFloorPosition
{
    Vector3 FloorPosition { get; }
}
