/*
 * A toggle that enables or disables the single SpriteRenderer on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteRendererToggler : MonoBehaviour, IToggleable
{
    private SpriteRenderer currentRenderer;

    private bool initialized = false;

    void Awake()
    {
        currentRenderer = GetComponent<SpriteRenderer>();

        initialized = true;
    }

    public void Toggle(bool value)
    {
        // Toggle can be called before Awake has run, so it fetches the renderer itself first.
        if (!initialized)
            Awake();

        currentRenderer.enabled = value;
    }
}
