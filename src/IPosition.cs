/*
 * Read-write Vector3 position.
 */
using UnityEngine;

public interface IPosition
{
    Vector3 Position { get; set; }
}
