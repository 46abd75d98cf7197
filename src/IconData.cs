using System;
using UnityEngine;

/// <summary>
/// Look of a slider handle for one slider value.
/// </summary>
[Serializable]
public class IconData
{
    public Sprite sprite;
    public Color color;
    public Color backgroundColor;
}
