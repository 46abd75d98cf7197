/*
 * Animates a single belt piece through BeltAnimatorManager. It builds an AnimationPackage around
 * its own SpriteRenderer and waits in Awake for the parent PlaceableObject to be placed. Only then
 * does it register the package and subscribe to activation, removal and show/hide. Setters let
 * building code change the package's direction, speed and colour or the transform's rotation and
 * scale, while ToggleBelt keeps the belt still on floors where the parent is not shown.
 */
using UnityEngine;

/// <summary>
/// Controller used for belt animations. Performs animation of a singular belt piece.
/// </summary>
public class BeltAnimator : MonoBehaviour, IObserverOnPlaced, IObserverOnActivate,
      IObserverOnDeactivate, IObserverOnRemove, IObserverOnShowHide
{
    public bool isArrowSprite;
    public PlaceableObject parentObject;
    private AnimationPackage animationPackage;

    void Awake()
    {
        InitializeAnimationPackage();

        if (parentObject == null)
        {
            Debug.LogError("Parent object must be assinged for Belt Animator!");
        }
        
        parentObject.SubscribeToPlaced(this);
    }

    public void Initialize()
    {
        // If we're trying to call init and this value is still null, initialize the package
        if (animationPackage == null)
        {
            InitializeAnimationPackage();
        }

        // The manager picks the arrow or belt list from isArrowSprite as it stood when the package
        // was built, so changing the public field afterwards does not move it.
        BeltAnimatorManager.Instance.AddToAnimations(animationPackage);
         
        parentObject.SubscribeToActivate(this);
        parentObject.SubscribeToDeactivate(this);
        parentObject.SubscribeToRemove(this);
        parentObject.SubscribeToShowHide(this);
    }

    private void InitializeAnimationPackage()
    {
        animationPackage = new AnimationPackage()
        {
            spriteRenderer = GetComponent<SpriteRenderer>(),
            direction = Enums.BuilderPieceType.Straight,
            isVisible = true,
            speed = 1,
            isArrowSprite = isArrowSprite,
            position = transform.position,
            isActivated = true
        };
    }
    
    public void SetAnimationDirection(Enums.BuilderPieceType direction)
    {
        animationPackage.direction = direction;
    }

    /// <summary>
    /// Only the transform turns; the manager chooses frames from the package's direction alone, so
    /// rotation and direction are set separately.
    /// </summary>
    public void SetRotation(float rotation)
    {
        transform.eulerAngles = new Vector3(0,0, rotation);
    }

    public void SetLocalScale(Vector2 scale)
    {
        transform.localScale = scale;
    }

    public void SetSpeed(int speed)
    {
        animationPackage.speed = speed;
    }

    public void SetColor(Color newColor)
    {
        animationPackage.spriteRenderer.color = newColor;
    }

    /// <summary>
    /// A request to activate becomes false when the parent should not show on
    /// FloorManager.currentFloor, so a belt on another floor stays still; deactivation always goes
    /// through.
    /// </summary>
    public void ToggleBelt(bool value)
    {
        if (value)
        {
            value = parentObject.ShouldShowOnFloor(FloorManager.currentFloor);
        }
        
        animationPackage.isActivated = value;
    }

    /// <summary>
    /// Leaves isActivated alone; the manager's culling pass skips disabled renderers, so isVisible
    /// keeps its last value while the sprite is hidden.
    /// </summary>
    public void ShowHideSprite(bool value)
    {
        animationPackage.spriteRenderer.enabled = value;
    }

    public void NotifyOnActivate()
    {
        ToggleBelt(true);
    }

    public void NotifyOnDeactivate()
    {
        ToggleBelt(false);
    }

    public void NotifyOnRemove()
    {
        BeltAnimatorManager.Instance.RemoveFromAnimations(animationPackage);
    }

    public void NotifyOnPlaced()
    {
        Initialize();
    }

    public void NotifyOnShowHide(bool value, bool forceValue = false)
    {
        ToggleBelt(value);
    }
}
