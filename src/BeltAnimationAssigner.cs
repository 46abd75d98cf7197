/*
 * Gives belt animation to objects whose sprites are listed by hand. Awake wraps each listed
 * renderer in its own AnimationPackage and subscribes to the assigned PlaceableObject. Placement
 * and removal then add or drop those packages in the shared BeltAnimatorManager. Operate,
 * inoperate and show/hide callbacks only flip each package's isActivated flag, which the manager
 * reads before swapping sprites.
 */
using UnityEngine;

/// <summary>
/// Provides belt animation assignment to objects that don't have a manual CC script.
/// </summary>
public class BeltAnimationAssigner : MonoBehaviour, IObserverOnPlaced, IObserverOnRemove,
      IObserverOnOperate, IObserverOnInoperate, IObserverOnShowHide
{
    [Header("Animation Renderers")] public bool ignoreAnimationOnOperate;
    [Header("Animation Renderers")] public SpriteRenderer[] spriteRenderers;
    /// <summary>
    /// Read in step with spriteRenderers by index, so it needs at least as many entries; entry i
    /// sends renderer i to the manager's arrow list or belt list.
    /// </summary>
    public bool[] isArrowSprite;
    private AnimationPackage[] animationPackages;

    [Header("Manual PLO Assign")] public PlaceableObject plo;

    private void Awake()
    {
        animationPackages = new AnimationPackage[spriteRenderers.Length];
        for (var i = 0; i < spriteRenderers.Length; i++)
        {
            // Each package starts activated and visible as a straight piece at speed 1, with
            // position fixed to where this object stands during Awake; the manager's culling reads
            // that stored position.
            animationPackages[i] = new AnimationPackage()
            {
                  spriteRenderer = spriteRenderers[i],
                  direction = Enums.BuilderPieceType.Straight,
                  isVisible = true,
                  speed = 1,
                  isArrowSprite = isArrowSprite[i],
                  position = transform.position,
                  isActivated = true
            };
        }

        if (plo == null)
        {
            Debug.LogError("No PLO assinged in BeltAnimationAssigner!");
        }

        plo.SubscribeToPlaced(this);
        plo.SubscribeToRemove(this);
        plo.SubscribeToInoperate(this);
        plo.SubscribeToShowHide(this);

        // When set, operating the object never turns animation back on here; inoperate still turns
        // it off.
        if (!ignoreAnimationOnOperate)
        {
            plo.SubscribeToOperate(this);
        }
    }

    public void NotifyOnPlaced()
    {
        for (var i = 0; i < animationPackages.Length; i++)
        {
            BeltAnimatorManager.Instance.AddToAnimations(animationPackages[i]);
        }
    }

    public void NotifyOnRemove()
    {
        for (var i = 0; i < animationPackages.Length; i++)
        {
            BeltAnimatorManager.Instance.RemoveFromAnimations(animationPackages[i]);
        }
    }

    public void NotifyOnOperate()
    {
        for (var i = 0; i < animationPackages.Length; i++)
        {
            animationPackages[i].isActivated = true;
        }
    }

    public void NotifyOnInoperate()
    {
        for (var i = 0; i < animationPackages.Length; i++)
        {
            animationPackages[i].isActivated = false;
        }
    }

    public void ToggleBelt(bool value, bool enableDisableSprite = false)
    {
        for (var i = 0; i < animationPackages.Length; i++)
        {
            animationPackages[i].isActivated = value;

            if (enableDisableSprite)
            {
                // With enableDisableSprite, value is also passed to
                // Utils.AttemptEnableDisableGameObject for the renderer's game object.
                Utils.AttemptEnableDisableGameObject(animationPackages[i].spriteRenderer.gameObject, value);   
            }
        }
    }

    /// <summary>
    /// forceValue is not read; showing or hiding just sets isActivated on every package, like
    /// ToggleBelt without the game object switch.
    /// </summary>
    public void NotifyOnShowHide(bool value, bool forceValue = false)
    {
        for (var i = 0; i < animationPackages.Length; i++)
        {
            animationPackages[i].isActivated = value;
        }
    }
}
