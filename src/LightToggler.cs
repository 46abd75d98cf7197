using UnityEngine;

[RequireComponent(typeof(Light))]
public class LightToggler : MonoBehaviour, IToggleable
{
    Light currentLight;

    bool initialized = false;

    // Custom awake function for using MonoBehavior awake before Awake
    void Awake()
    {
        currentLight = GetComponent<Light>();
        initialized = true;
    }

    /// <summary>
    /// Toggle can be called before Unity runs Awake, so the component is fetched on demand.
    /// </summary>
    public void Toggle(bool value)
    {
        if (!initialized) Awake();

        currentLight.enabled = value;
    }
}
