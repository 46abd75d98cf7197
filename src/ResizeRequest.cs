using System;
using UnityEngine;

/// <summary>
/// A heat map to shrink: originalSize holds width, height and the number of agent layers of
/// originalArray, resolution the side of the square result.
/// </summary>
public struct ResizeRequest
{
    public byte[] originalArray;
    public Vector3 originalSize;
    public int resolution;
    public Action<ResizeResult> callback;
}
