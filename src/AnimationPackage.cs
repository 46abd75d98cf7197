using System;
using UnityEngine;

/* Container to hold animation data, won't store this within the class because we don't want
 animators to have the ability to affect each other's data. */
public class AnimationPackage : IComparable<AnimationPackage>
{
    public SpriteRenderer spriteRenderer;
    public Enums.BuilderPieceType direction;
    public bool isVisible;
    public bool isActivated;
    public bool isArrowSprite;
    public int speed;
    public Vector3 position;

    /// <summary>
    /// Equality is by sprite renderer instance; any other pair compares as 1, so this serves only
    /// as a match test, not an ordering. A destroyed renderer here throws.
    /// </summary>
    public int CompareTo(AnimationPackage other)
    {
        if (other.spriteRenderer.GetInstanceID() == spriteRenderer.GetInstanceID())
        {
            return 0;
        }

        return 1;
    }
}
