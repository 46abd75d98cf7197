using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// This monobehaviour is used to change the size of the transform, it inherits from the Pointer event handler interface to animate changing the size when hovering and not hovering on it. 
/// </summary>
public class UIComponentSizeAnimation : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public float change;                // The change in percentage that the sizer will change

    public float timeToBig;             // Time to change to the bigger size, will be lerped
    public float timeToSmall;           // Time to change to the smaller size, will be lerped

    public AnimationCurve curve;        // Animation Curve for the change in size
    public Transform sizeTarget;        // The gameobject that will be animated, it will usually be the gameobject that the script is attached

    private Vector3 originalScale;      // The current transform scale of the designated rect transform
    private Vector3 minimumSize;        // The smaller size
    private Vector3 maximumSize;        // The larger size

    /// <summary>
    /// The rest scale is captured on the first hover or invoked change and never again, so later
    /// scale changes made elsewhere are not picked up.
    /// </summary>
    private bool actualFirstSizeSet;         // If the first size has set to the current size, for now it updates to the currentsize every time the transform is pointer entered. This marks it doesn't

    private Coroutine activeRoutine;    // Routine that is currently active

    // Invoke from the unity IEventHandler when the pointer enters this gameobject
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!actualFirstSizeSet)
        {
            originalScale = sizeTarget.localScale; ;
            actualFirstSizeSet = true;
        }

        // Stops any running animation and snaps back to the rest scale, so every grow animation
        // starts from the same point.
        SetSmall();
        activeRoutine = StartCoroutine(ChangeSize(timeToBig, true));
    }

    // Invoke from the unity IEventHandler when the pointer exits this gameobject
    public void OnPointerExit(PointerEventData eventData)
    {
        // The snap here adds change as an absolute amount, while the grow animation scales by a
        // percentage, so the two only agree when the rest scale is 1.
        SetBig();
        activeRoutine = StartCoroutine(ChangeSize(timeToSmall, false));
    }

    public void InvokeMakeBig(float timeToBig)
    {
        // This does not stop an animation already running, so two routines can fight over the
        // scale.
        if (!actualFirstSizeSet)
        {
            originalScale = sizeTarget.localScale;
            actualFirstSizeSet = true;
        }
        activeRoutine = StartCoroutine(ChangeSize(timeToBig, true));
    }

    public void InvokeMakeSmall()
    {
        if (!actualFirstSizeSet)
        {
            originalScale = sizeTarget.localScale;
            actualFirstSizeSet = true;
        }
        activeRoutine = StartCoroutine(ChangeSize(timeToSmall, false));
    }

    /// <summary>
    /// Sets the new bigger and smaller size in relation to the current one.
    /// </summary>
    /// <param name="sizeDifferencePercentage"></param>
    /// <param name="makeBig"></param>
    private void SetSizeDifferencePercentage(float sizeDifferencePercentage, bool makeBig)
    {
        // Sets the minimum to the current scale if we're not making it big
        if (makeBig)
        {
            minimumSize = originalScale;
        }
        else
        {
            // When shrinking, the animation starts from wherever the scale is now and ends at the
            // rest scale originalScale.
            minimumSize = sizeTarget.localScale;
        }

        // The bigger size is always regular based on the percentage
        maximumSize = new Vector3(originalScale.x + originalScale.x * sizeDifferencePercentage, originalScale.y + originalScale.y * sizeDifferencePercentage, 1);
    }

    /// <summary>
    /// A coroutine that lerps between the two sizes
    /// </summary>
    /// <param name="timeToBig"></param>
    /// <param name="makeBig"></param>
    /// <returns></returns>
    private IEnumerator ChangeSize(float timeToBig, bool makeBig)
    {
        // Set the change in size based on the makeBig bool, we either make it bigger or smaller
        SetSizeDifferencePercentage(makeBig ? change : -change, makeBig);

        float currentTimer = 0;  // Current timer in this lerp
        while (true)
        {
            // The animation stops if the object is destroyed or deactivated, which also stops the
            // coroutine from touching a dead transform.
            if (this == null || this.transform == null || !this.gameObject.activeInHierarchy)
            {
                yield break;
            }
            // If the time is 0 or less, the loop ends straight away and no scale is applied.
            if (currentTimer >= timeToBig) break;

            sizeTarget.transform.GetComponent<RectTransform>().localScale = Vector3.Lerp(
                minimumSize,
                makeBig ? maximumSize : originalScale,
                curve.Evaluate(currentTimer / timeToBig)
            );

            // Unscaled time is used so the animation still runs while the game is paused or
            // slowed.
            currentTimer += Time.unscaledDeltaTime;  // Add to the current timer
            yield return null; // Wait till the next frame
        }
    }

    /// <summary>
    /// Sets the current size to the bigger size maximumsize
    /// </summary>
    private void SetBig()
    {
        if (activeRoutine != null)
        {
            StopCoroutine(activeRoutine);
        }
        sizeTarget.transform.GetComponent<RectTransform>().localScale = new Vector3(originalScale.x + (change), originalScale.y + (change), 1);
    }

    /// <summary>
    /// Sets the current size to the smaller size minimumsize
    /// </summary>
    private void SetSmall()
    {
        if (activeRoutine != null)
        {
            StopCoroutine(activeRoutine);
        }
        sizeTarget.transform.GetComponent<RectTransform>().localScale = originalScale;
    }
}
