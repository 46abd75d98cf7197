/*
 * Turns a set of animators on or off in step with a placeable object's lifecycle. Awake subscribes
 * only for placement. Once the object is placed, the handler also subscribes to activate,
 * deactivate and show/hide, and each of these enables or disables every animator.
 */
using UnityEngine;

/// <summary>
/// Handle Animation on Airportobject
/// </summary>
public class ObjectAnimationHandler : MonoBehaviour, IObserverOnPlaced, IObserverOnActivate, IObserverOnDeactivate, IObserverOnShowHide
{
    /// <summary>
    /// Object to handle
    /// </summary>
    public PlaceableObject parentObject;

    public Animator[] animators;

    public bool toggleGameObject;

    private void Awake()
    {
        if (parentObject == null)
        {
            Debug.LogError("Parent object must be assinged for Object Effect Handler!");
        }
        parentObject.SubscribeToPlaced(this);
        if (animators.Length == 0)
        {
            Debug.LogError("No Animators Specified on " + parentObject);
        }
    }

    public void NotifyOnPlaced()
    {
        // Animations start off after placement and run only if the object is already both built
        // and activated.
        ToggleAnimation(false);
        parentObject.SubscribeToActivate(this);
        parentObject.SubscribeToDeactivate(this);
        parentObject.SubscribeToShowHide(this);

        if (parentObject.isBuilt && parentObject.isActivated)
        {
            ToggleAnimation(true);
        }
    }

    public void NotifyOnActivate()
    {
        ToggleAnimation(true);
    }

    public void NotifyOnDeactivate()
    {
        ToggleAnimation(false);
    }

    private void ToggleAnimation(bool value)
    {
        for (int i = 0;i< animators.Length;i++)
        {
            // With toggleGameObject set, each animator's whole GameObject is enabled or disabled
            // instead of just the Animator component.
            if (toggleGameObject)
            {
                Utils.AttemptEnableDisableGameObject(animators[i].gameObject, value);
            }
            else
            {
                animators[i].enabled = value;
            }
        }
    }

    public void ForceEffects(bool value)
    {
        ToggleAnimation(value);
    }

    public void NotifyOnShowHide(bool value, bool forceValue = false)
    {
        // forceValue is ignored; the animators simply follow the shown state.
        ToggleAnimation(value);
    }
}
