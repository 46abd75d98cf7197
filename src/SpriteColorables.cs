using System;
using UnityEngine;

/// <summary>
/// A product sprite and the colours it may be tinted with.
/// </summary>
[Serializable]
public struct SpriteColorables
{
    public Sprite sprite;
    public Color32[] avialableColors;
}
