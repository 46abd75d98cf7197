/*
 * Snappable buildable object with a byte build status and a four-component position.
 */
using UnityEngine;

public interface IBuildable : ISnapable
{
    byte BuildStatus { get; set; }
    Vector4 Position { get; set; }
}
