/*
 * Holds a Vector3 position plus a flag saying whether a path is used.
 */
using UnityEngine;

public struct AgentPositioningData
{
    public bool usePath;

    public Vector3 position;
}
