/*
 * Pulses a UI object's scale between a shrunken and an enlarged copy of its scale, shaped by an
 * animation curve. EnableBubbleEffect activates the object, sets the cycle length and size range,
 * then starts SimulateEffect. OnEnable captures the scale that DisableBubbleEffect and OnDisable
 * restore after stopping the coroutine.
 */
using System.Collections;
using UnityEngine;

public class BubbleEffectHandler : MonoBehaviour
{
  public bool enableOnActivation;
  private Vector3 minimumSize;
  private Vector3 maximumSize;
  private Vector3 originalScale;
  public AnimationCurve curve;
  private Vector3 startingSize;
  public float timer;

  public void OnEnable()
  {
    this.originalScale = this.transform.localScale;
    if (!this.enableOnActivation)
      return;
    // With enableOnActivation set, each enable starts a 15% pulse with a 3-second cycle.
    this.EnableBubbleEffect(0.15f, 3);
  }

  public void EnableBubbleEffect(float sizeDifferencePercentage, int timeInterval)
  {
    if (this == null || this.transform == null)
      return;
    this.gameObject.SetActive(true);
    this.timer = (float) timeInterval;
    this.SetSizeDifferencePercentage(sizeDifferencePercentage);
    // With the UI hidden, the object is still activated and sized but does not animate.
    if (!UIController.showUI)
      return;
    this.StartCoroutine(this.SimulateEffect());
  }

  public void OnDisable() => this.DisableBubbleEffect();

  public void DisableBubbleEffect()
  {
    this.StopAllCoroutines();
    this.transform.localScale = this.originalScale;
  }

  private void SetSizeDifferencePercentage(float sizeDifferencePercentage)
  {
    this.startingSize = this.transform.localScale;
    // Example: a scale of (2, 2, 1) with 0.15 gives a minimum of (1.7, 1.7, 1) and a maximum of
    // (2.3, 2.3, 1); z is always fixed at 1.
    this.minimumSize = new Vector3(this.startingSize.x - this.startingSize.x * sizeDifferencePercentage, this.startingSize.y - this.startingSize.y * sizeDifferencePercentage, 1f);
    this.maximumSize = new Vector3(this.startingSize.x + this.startingSize.x * sizeDifferencePercentage, this.startingSize.y + this.startingSize.y * sizeDifferencePercentage, 1f);
  }

  public void ResetSize() => this.transform.localScale = Vector3.one;

  private IEnumerator SimulateEffect()
  {
    float currentTimer = 0.0f;
    while (this != null && this.transform != null && this.gameObject.activeInHierarchy)
    {
      // currentTimer wraps to zero each cycle, so the curve is sampled from 0 to 1 again until the
      // object goes inactive.
      if ((double) currentTimer >= (double) this.timer)
        currentTimer = 0.0f;
      this.transform.localScale = Vector3.Lerp(this.minimumSize, this.maximumSize, this.curve.Evaluate(currentTimer / this.timer));
      currentTimer += Time.deltaTime;
      yield return (object) null;
    }
  }
}
