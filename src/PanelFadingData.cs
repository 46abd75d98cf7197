using System;
using UnityEngine;

/// <summary>
/// A canvas alpha a panel can fade to, and the curve of the fade.
/// </summary>
[Serializable]
public class PanelFadingData
{
    public float canvasAlphaValue;
    public AnimationCurve movementAnimationCurve;
}
