/*
 * Pooled floating text showing an amount of money. Initialize must run before SetContainer because
 * it caches the components. SetContainer colors the text green for a positive sum and red for zero
 * or a negative one. Callers advance counter, move and fade the text, and return it to the pool
 * once ShouldReset is true. Reset hides the text and zeroes counter.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FundsTextContainer : MonoBehaviour, IPoolableObject
{
	RectTransform rect;
	Text textElement;
	public float counter;
	public float time;
	public Vector3 startPosition;
	public bool addToPosition;
	
	public Enums.ObjectPoolType ObjectPoolType { get { return Enums.ObjectPoolType.UI; } }

	public void SetContainer (float sum, Transform referenceTransform) {
		textElement.color = sum > 0 ? SingletonNonDestroy<DataPlaceholderColors>.Instance.green : SingletonNonDestroy<DataPlaceholderColors>.Instance.red;
		textElement.text = Utils.GetCurrencyFormat (sum);
		transform.SetParent (referenceTransform);
		rect.position = Vector3.zero;
		rect.sizeDelta = Vector2.zero;
	}

	public void LerpColor (float t) {
		// Opacity falls linearly: with counter equal to half of time, the alpha is 0.5.
		textElement.color = Utils.Opacity (textElement.color, Mathf.Lerp (1f, 0f, t));
	}
	public void LerpColor (bool show) {
		// Passing false sets opacity to full.
		LerpColor (show ? counter / time : 0f);
	}

	public void AddToRectPosition () {
		rect.position += new Vector3 (0f, 1f * counter, 0f);
	}

	public void SetRectPosition (Vector3 cameraUp) {
		try {
			// The screen point follows a world point that rises by half of counter along the
			// camera's up vector. Any exception is ignored and leaves the position unchanged.
			rect.position = CameraController.Instance.mainCamera.WorldToScreenPoint (startPosition + (cameraUp * (counter) / 2f));
		} catch (System.Exception) {}
	}

	public void Initialize () {
		rect = GetComponent<RectTransform>();
		textElement = GetComponent<Text>();
		textElement.enabled = false;
	}

	public void Launch () {
		textElement.enabled = true;
	}

	public void Reset () {
		textElement.enabled = false;
		counter = 0f;
		addToPosition = false;
	}

	/// <summary>
	/// This becomes true only once counter exceeds time.
	/// </summary>
	public bool ShouldReset { get { return counter > time; } }
}
