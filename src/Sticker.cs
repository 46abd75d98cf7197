using System;
using UnityEngine;

/// <summary>
/// An image that logotypes can show, named after its file.
/// </summary>
[Serializable]
public class Sticker
{
    public string name;
    public Sprite sprite;
}
