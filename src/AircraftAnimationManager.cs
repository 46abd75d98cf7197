/*
 * Wraps an aircraft's flap, door and propeller Animators behind calls that each set one bool
 * parameter, skipping any Animator left unassigned.
 */
using UnityEngine;

public class AircraftAnimationManager : MonoBehaviour
{
    public Animator flapsAnimator;
    public Animator doorAnimator;
    public Animator propAnimator;
    private SpriteRenderer[] spriteRenderers = new SpriteRenderer[0];

    private void Awake()
    {
        // Only sprites under the flaps Animator are collected; without one the array stays empty,
        // so ToggleAnimationSprites then only sets the prop.
        if (flapsAnimator != null) spriteRenderers = flapsAnimator.transform.GetComponentsInChildren<SpriteRenderer>();
    }

    public void ExtendFlaps()
    {
        if (flapsAnimator != null) flapsAnimator.SetBool("flaps", true);
    }
    public void RetractFlaps()
    {
        if (flapsAnimator != null) flapsAnimator.SetBool("flaps", false);
    }
    public void OpenDoors()
    {
        if (doorAnimator != null) doorAnimator.SetBool("doors", true);
    }
    public void CloseDoors()
    {
        if (doorAnimator != null) doorAnimator.SetBool("doors", false);
    }
    public void SetProp(bool spin)
    {
        if (propAnimator != null) propAnimator.SetBool("prop", spin);
    }

    public void ToggleAnimationSprites(bool value)
    {
        SetProp(value);

        for (int i = 0; i < spriteRenderers.Length; i++)
            spriteRenderers[i].enabled = value;
    }
}
