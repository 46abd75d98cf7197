using System;
using UnityEngine;

/// <summary>
/// A position a panel can move to, taken from a target rect, and the curve of the move.
/// </summary>
[Serializable]
public class PanelMovementData
{
    public RectTransform animationPositionTargetTransform;
    public AnimationCurve movementAnimationCurve;
}
