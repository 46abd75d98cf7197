using UnityEngine;

/// <summary>
/// Handle particle effects on Airportobject
/// </summary>
public class ObjectEffectHandler : MonoBehaviour, IObserverOnPlaced, IObserverOnActivate, IObserverOnDeactivate, IObserverOnShowHide
{
    /// <summary>
    /// Object to handle
    /// </summary>
    public PlaceableObject parentObject;

    public ParticleSystem[] effects;

    private void Awake()
    {
        if (parentObject == null)
        {
            Debug.LogError("Parent object must be assinged for Object Effect Handler!");
        }
        // Other notifications are subscribed only once the object is placed, so activate and
        // show/hide events before placement are not received.
        parentObject.SubscribeToPlaced(this);

        ToggleEffects(false);
    }

    public void NotifyOnPlaced()
    {
        // Effects start off and turn on only when the object is built, activated and shown on the
        // current floor.
        ToggleEffects(false);
        parentObject.SubscribeToActivate(this);
        parentObject.SubscribeToDeactivate(this);
        parentObject.SubscribeToShowHide(this);

        if (parentObject.isBuilt && parentObject.isActivated && parentObject.ShouldShowOnFloor(FloorManager.currentFloor))
        {
            ToggleEffects(true);
        }
    }

    public void NotifyOnActivate()
    {
        ToggleEffects(true);
    }

    public void NotifyOnDeactivate()
    {
        ToggleEffects(false);
    }

    public void NotifyOnShowHide(bool value, bool forceValue = false)
    {
        ToggleEffects(value);
    }

    public void ForceEffects(bool value)
    {
        ToggleEffects(value);
    }

    /// <summary>
    /// Stopped effects also hide their object, so no particles left in the air stay on screen.
    /// </summary>
    private void ToggleEffects(bool value)
    {
        for (int i = 0; i < effects.Length; i++)
        {
            if (value)
            {
                Utils.AttemptEnableDisableGameObject(effects[i].gameObject, true);
                effects[i].Play();
            }
            else
            {
                effects[i].Stop();
                Utils.AttemptEnableDisableGameObject(effects[i].gameObject, false);
            }
        }
    }
}
