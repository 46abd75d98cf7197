/*
 * Pooled sprite holder: Initialize must run first to cache the SpriteRenderer and hide it, then
 * Launch shows the sprite and Reset hides it again for reuse.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class ConstructionOverlayContainer : MonoBehaviour, IPoolableObject {
    private SpriteRenderer spriteRenderer;
    public Enums.ObjectPoolType ObjectPoolType => Enums.ObjectPoolType.Unspecified;

    public void Initialize() {
        spriteRenderer = GetComponent<SpriteRenderer>();
        Reset();
    }

    public void Launch() {
        spriteRenderer.enabled = true;
    }

    public void Reset() {
        spriteRenderer.enabled = false;
    }
}
