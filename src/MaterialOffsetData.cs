using System;
using UnityEngine;

/// <summary>
/// Where a vehicle's part sits on the combined vehicle texture: offset moves the sampled area,
/// boundary (x min, x max, y min, y max) clips it. The default value leaves both at zero.
/// </summary>
[Serializable]
public struct MaterialOffsetData
{
    public Vector2 offset;
    public Vector4 boundary;
}
