/*
 * Holds a settable 3D position to satisfy IPosition.
 */
using UnityEngine;

public class Overlays : IPosition
{
    public Vector3 Position { get; set; }
}
