/*
 * Drives a flipbook animation in the shader by writing the frame count, speed, start frame, colour
 * and an on/off flag into a MaterialPropertyBlock, which is reapplied to the renderer after every
 * change. Awake sets up the block and subscribes only to the parent's placed event. Placing then
 * subscribes to activate, deactivate, remove and show/hide, and registers with the conveyor belt
 * controller; removal unregisters it. Activation and deactivation start and stop the animation.
 * Show/hide and Toggle requests pass through belt-type and floor rules before they reach ShowHide.
 */
using UnityEngine;

[RequireComponent(requiredComponent: typeof(MeshRenderer))]
public class MeshFlipAnimator : MonoBehaviour, IObserverOnPlaced, IObserverOnActivate, IObserverOnDeactivate, IObserverOnRemove, IObserverOnShowHide, IToggleable
{
    MeshRenderer meshRenderer;
    MaterialPropertyBlock propertyBlock;
    public PlaceableObject parentObject;
    /// <summary>
    /// Written to _TotalFrames once in Awake; changing the field later has no effect unless
    /// SetTotalFrames is called.
    /// </summary>
    public int totalFrames = 5;
    public int speed = 1;
    public bool setDefaultColor;
    public bool setTiltTrayColor;
    public bool shouldToggleGameObject;
    public bool isBaggageBelt;
    public bool isHighSpeedBaggageBelt;

    void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        propertyBlock = new MaterialPropertyBlock();
        SetTotalFrames(totalFrames);
        // High-speed belts get twice the speed. With speed 1 the shader receives _AnimationSpeed
        // 200 instead of 100.
        SetAnimationSpeed(isHighSpeedBaggageBelt ? speed * 2 : speed);
        if (setDefaultColor)
        {
            SetColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
        }
        // Checked after the default colour, so when both flags are set the orange tint is the one
        // left in the block.
        if (setTiltTrayColor)
        {
            SetColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.orange);
        }
        if (parentObject == null)
        {
            Debug.LogError(message: "Parent object must be assinged for MeshFlipAnimator!");
        }
        // Only the placed event is subscribed here; the other subscriptions wait until
        // NotifyOnPlaced calls Initialize.
        parentObject.SubscribeToPlaced(observer: this);
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshRenderer.receiveShadows = false;
    }

    public void Initialize()
    {
        parentObject.SubscribeToActivate(observer: this);
        parentObject.SubscribeToDeactivate(observer: this);
        parentObject.SubscribeToRemove(observer: this);
        parentObject.SubscribeToShowHide(observer: this);
    }

    public void ShowHide(bool value)
    {
        if (shouldToggleGameObject)
        {
            // The GameObject toggle is optional, but the renderer's enabled flag is always set to
            // the requested value.
            Utils.AttemptEnableDisableGameObject(gameObject, value);
        }
        meshRenderer.enabled = value;
    }

    public void ToggleAnimation(bool value)
    {
        propertyBlock.SetInt("_AnimationToggle", value ? 1 : 0);
        SaveChangesInMaterial();
    }

    public void SetStartFrame(int startFrame)
    {
        propertyBlock.SetInt("_StartFrameNumber", startFrame);
        SaveChangesInMaterial();
    }

    public void SetTotalFrames(int totalFrames)
    {
        propertyBlock.SetInt("_TotalFrames", totalFrames);
        SaveChangesInMaterial();
    }

    void SetAnimationSpeed(float speed)
    {
        propertyBlock.SetFloat(name: "_AnimationSpeed", value: 100f * speed);
        SaveChangesInMaterial();
    }

    public void SetColor(Color color)
    {
        propertyBlock.SetColor(name: "_Color", value: color);
        SaveChangesInMaterial();
    }

    /// <summary>
    /// Every setter goes through here, so the renderer always gets the whole block, including
    /// values written by earlier setters.
    /// </summary>
    void SaveChangesInMaterial()
    {
        meshRenderer.SetPropertyBlock(properties: propertyBlock);
    }

    public void SetLocalScale(Vector2 scale)
    {
        transform.localScale = scale;
    }

    public void SetRotation(int rotation)
    {
        // Only the world Z Euler angle is replaced; X and Y keep their current values.
        transform.eulerAngles = Utils.SetZ(v: transform.eulerAngles, z: rotation);
    }

    public void NotifyOnPlaced()
    {
        Initialize();
        Singleton<ConveyorBeltSystemController>.Instance.AddToBeltArrowToggleList(obj: this);
    }

    public void NotifyOnActivate()
    {
        ToggleAnimation(value: true);
    }

    public void NotifyOnDeactivate()
    {
        ToggleAnimation(value: false);
    }

    public void NotifyOnRemove()
    {
        Singleton<ConveyorBeltSystemController>.Instance.RemoveBeltArrowToggleList(obj: this);
    }

    public void NotifyOnShowHide(bool value, bool forceValue = false)
    {
        // Baggage belts ignore the conveyor toggle. A belt flagged only as high-speed resolves to
        // value && false and stays hidden, while a plain baggage belt follows value.
        if (isHighSpeedBaggageBelt || isBaggageBelt)
        {
            ShowHide(value: value && isBaggageBelt);
        }
        else
        {
            // Other belts can be shown only while the controller's conveyor belt toggle is on; a
            // hide request passes through unchanged.
            if (value)
            {
                value = Singleton<ConveyorBeltSystemController>.Instance.conveyorbeltsToggled;
            }
            ShowHide(value: value);
        }
    }

    public void Toggle(bool value)
    {
        // Baggage belts are not affected by the global conveyor toggle at all.
        if (isBaggageBelt || isHighSpeedBaggageBelt)
        {
            return;
        }
        if (value)
        {
            // A show request is narrowed to whether the parent object belongs on the floor being
            // viewed.
            value = parentObject.ShouldShowOnFloor(floor: FloorManager.currentFloor);
        }
        ShowHide(value: value);
    }
}
