/*
 * Mutes and unmutes a placed object's audio sources to follow its state. It subscribes to
 * placement in Awake; once placed, it also listens for activation, deactivation and floor
 * visibility. Muting leaves the sources playing silently rather than stopping them.
 */
using UnityEngine;

public class ObjectAudioHandler : MonoBehaviour, IObserverOnPlaced, IObserverOnActivate, IObserverOnDeactivate, IObserverOnShowHide
{
    public PlaceableObject parentObject;
    public AudioSource[] audioSources;

    private void Awake()
    {
        if (parentObject == null)
        {
            Debug.LogError("Parent object must be assinged for Object Audio Handler!");
        }

        parentObject.SubscribeToPlaced(this);

        // Sources stay muted until placement decides otherwise.
        ToggleAudio(false);
    }

    #region Observers

    public void NotifyOnPlaced()
    {
        // Mutes first, then unmutes only if the object is built, activated and shown on the
        // current floor.
        ToggleAudio(false);

        parentObject.SubscribeToActivate(this);
        parentObject.SubscribeToDeactivate(this);

        parentObject.SubscribeToShowHide(this);

        if (parentObject.isBuilt && parentObject.isActivated && parentObject.ShouldShowOnFloor(FloorManager.currentFloor))
        {
            ToggleAudio(true);
        }
    }

    public void NotifyOnActivate()
    {
        ToggleAudio(true);
    }

    public void NotifyOnDeactivate()
    {
        ToggleAudio(false);
    }

    public void NotifyOnShowHide(bool value, bool forceValue = false)
    {
        // forceValue is not used; being shown unmutes only if the object is also built and
        // activated.
        ToggleAudio(value && parentObject.isBuilt && parentObject.isActivated);
    }

    #endregion

    #region Logic

    void ToggleAudio(bool value)
    {
        for(int i = 0; i < audioSources.Length; i += 1)
        {
            audioSources[i].mute = !value;
        }
    }

    #endregion

    #region Debug

    /// <summary>
    /// Sets mute directly, without the built, activated and floor checks.
    /// </summary>
    public void ForceEffects(bool value)
    {
        ToggleAudio(value);
    }

    #endregion
}
