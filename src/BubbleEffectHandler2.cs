/*
 * Pulses a UI element's scale back and forth around its current scale. The scale follows curve
 * over timer seconds of unscaled time and either loops or stops after one period. OnEnable starts
 * the pulse when enableOnActivation is set. OnDisable and DisableBubbleEffect stop it and restore
 * the scale captured in Awake.
 */
using System.Collections;
using UnityEngine;

public class BubbleEffectHandler2 : MonoBehaviour {
	public bool enableOnActivation;
	public bool isEnabled;
	Vector3 minimumSize;
	Vector3 maximumSize;
	Vector3 originalScale;
	public AnimationCurve curve;
	Vector3 startingSize;
	public float timer;


	void Awake () {
		originalScale = transform.GetComponent<RectTransform>().localScale;
	}
	
	public void OnEnable () {
		if (enableOnActivation && !isEnabled) {
			EnableBubbleEffect (0.5f, timer);
		}
	}

	/// <summary>
	/// The bounds are taken from the current scale. For example, a 0.5 difference at scale 1 gives
	/// a range from 0.5 to 1.5, with Z fixed at 1. The pulse starts only while UI is shown and the
	/// object is active.
	/// </summary>
	public void EnableBubbleEffect(float sizeDifferencePercentage, float timeInterval, bool once = false) {
		SetSizeDifferencePercentage (sizeDifferencePercentage);
		timer = timeInterval;

		if (UIController.showUI && transform.gameObject.activeInHierarchy) {
			if(this == null || transform == null) {
				return;
			}
			gameObject.SetActive (true);
			StartCoroutine (SimulateEffect (once));
			isEnabled = true;
		}
	}

	void SetSizeDifferencePercentage (float sizeDifferencePercentage) {
		startingSize = transform.GetComponent<RectTransform>().localScale;
		minimumSize = new Vector3 (startingSize.x - (startingSize.x * sizeDifferencePercentage), startingSize.y - (startingSize.y * sizeDifferencePercentage),1f);
		maximumSize = new Vector3 (startingSize.x + (startingSize.x * sizeDifferencePercentage), startingSize.y + (startingSize.y * sizeDifferencePercentage),1f);
	}

	IEnumerator SimulateEffect (bool once = false) {
		float currentTimer = 0f;
		while (true) {
			if(this == null || transform == null || !gameObject.activeInHierarchy) {
				yield break;
			}
			
			// In once mode, the effect stops after one full period and restores the original
			// scale.
			if (currentTimer >= timer) {
				currentTimer = 0f;
				if (once) {
					DisableBubbleEffect ();
					break;
				}
			}
			
			transform.GetComponent<RectTransform>().localScale = Vector3.Lerp (minimumSize, maximumSize, curve.Evaluate (currentTimer / timer));
			// Unscaled time keeps the pulse running while game time is paused or slowed.
			currentTimer += Time.unscaledDeltaTime;
			yield return null;
		}
	}

	public void OnDisable () {
		DisableBubbleEffect ();
	}

	public void DisableBubbleEffect () {
		StopAllCoroutines ();
		transform.GetComponent<RectTransform>().localScale = originalScale;
		isEnabled = false;
	}
}
