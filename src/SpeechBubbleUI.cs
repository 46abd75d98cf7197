/*
 * Pooled speech bubble that shows an activity icon over a followed object. It fades in, holds,
 * fades out and then returns itself to the speech bubble pool. Speak starts the display coroutine.
 * While it runs, Update keeps the bubble on the parent, and OverrideSpeechBubbleGraphics can swap
 * the icon and target color until the hold ends. Launch and Reset raise and lower the shared count
 * of shown bubbles, so each Launch needs a matching Reset.
 */
using System;
using System.Collections;
using UnityEngine;

public class SpeechBubbleUI : MonoBehaviour, IPoolableObject
{
    private SpriteRenderer speechBubble, icon;
    private Animator animator;

    /// <summary>
    /// True from the start of display until the fade-out finishes, and only then does Update follow
    /// the parent.
    /// </summary>
    public bool isActivated;

    private ITransform parentTransform;

    /// <summary>
    /// True during fade-in and hold, and false once the fade-out begins.
    /// </summary>
    private bool canOverride;
    public Color currentColorToFade;

    public Enums.ObjectPoolType ObjectPoolType
    {
        get { return Enums.ObjectPoolType.SpeechBubble; }
    }

    public void Initialize()
    {
        speechBubble = transform.Find("SpeechBubbleSprite").GetComponent<SpriteRenderer>();
        icon = speechBubble.transform.Find("SpeechBubbleIcon").GetComponent<SpriteRenderer>();
        animator = transform.Find("SpeechBubbleSprite").GetComponent<Animator>();
        Utils.AttemptEnableDisableGameObject(gameObject, false);
    }

    public void Launch()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);
        speechBubble.transform.localScale = Vector3.one;
        GameController.nbrOfShownSpeechBubbles++;
    }

    public void Reset()
    {
        GameController.nbrOfShownSpeechBubbles--;
    }

    private void Update()
    {
        if (isActivated)
        {
            if (parentTransform != null)
            {
                var pos = parentTransform.Position;
                transform.position = new Vector3(pos.x, pos.y, -0.1f);
            }
        }
    }

    public void Speak(Enums.PersonActivity activity, bool activityPossible, Action completeCallback, ITransform parentTransform)
    {
        this.parentTransform = parentTransform;

        // Snaps to the parent at once. Update then keeps it there at z of -0.1.
        transform.position = parentTransform.Position;

        icon.sprite = SingletonNonDestroy<DataPlaceholderPerson>.Instance.GetSpeechIcon(activity);

        // An impossible activity shows for 7.5 seconds instead of 5, tinted light red, with the
        // animator running five times faster.
        var showTime = activityPossible ? 5f : 7.5f;
        
        Color color;
        if (activityPossible) color = Color.white;
        else color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;

        animator.speed = activityPossible ? 1f : 5f;

        StartCoroutine(DisplaySpeechBubble(showTime, completeCallback, color));
    }
    
    public void OverrideSpeechBubbleGraphics(Enums.PersonActivity newActivity, bool activityPossible)
    {
        if (canOverride)
        {
            icon.sprite = SingletonNonDestroy<DataPlaceholderPerson>.Instance.GetSpeechIcon(newActivity);
            Color color;
            if (activityPossible) color = Color.white;
            else color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;

            currentColorToFade = color;
            // Changes the shared target color, which a running fade-in loop reads on every frame,
            // and also recolors the bubble at once.
            speechBubble.color = currentColorToFade;
        }
    }

    IEnumerator DisplaySpeechBubble(float seconds, Action completeCallback, Color colorToFade)
    {
        isActivated = true;
        canOverride = true;

        Color startColor = speechBubble.color;
        Color compareColor = startColor;

        float counter = 0f;
        float lerpTime = 10f;

        currentColorToFade = colorToFade;

        // Each frame adds 0.1 to t. At t equal to 1, Lerp returns the target exactly, so the fade
        // ends after 10 frames, or at once if the bubble already has that color.
        while (!compareColor.Equals(currentColorToFade))
        {
            counter += 1f;
            var t = counter / lerpTime;
            speechBubble.color = Color.Lerp(startColor, currentColorToFade, t);
            // The icon fades from the bubble's starting color toward black.
            icon.color = Color.Lerp(startColor, Color.black, t);
            compareColor = Color.Lerp(startColor, currentColorToFade, t);
            yield return null;
        }

        yield return new WaitForSeconds(seconds);
        canOverride = false;

        colorToFade = Color.clear;
        startColor = speechBubble.color;
        compareColor = startColor;
        counter = 0f;
        lerpTime = 10f;

        // Fades the bubble and icon to clear in the same 10 frames.
        while (!compareColor.Equals(colorToFade))
        {
            counter += 1f;
            var t = counter / lerpTime;
            speechBubble.color = Color.Lerp(startColor, colorToFade, t);
            icon.color = Color.Lerp(startColor, colorToFade, t);
            compareColor = Color.Lerp(startColor, colorToFade, t);
            yield return null;
        }

        isActivated = false;
        // The callback runs before the bubble goes back to the pool.
        completeCallback?.Invoke();

        Singleton<ObjectPoolController>.Instance.speechBubblesPool.ReturnPoolObject(this);
    }
    
    public void ToggleSpeechBubble(bool value)
    {
        speechBubble.enabled = value;
        icon.enabled = value;
    }
}
