/*
 * Animates a UI panel between a list of movement targets and canvas-group alpha targets, opening
 * and closing it through EnableDisableAnimation. Awake records the panel's starting anchors,
 * pivot, position and size. The close path and CheckIfRectIsOutOfBounds restore those values. Each
 * open without a forced index advances movementTargetIndex and fadeTargetIndex together, wrapping
 * at the end of their lists. Opening and closing start MoveRectTransformToPosition and
 * FadeCanvasGroup coroutines, which step once per frame or per fixed update depending on
 * yieldWithNull, and both receive the same completion callback. Children can be hidden behind a
 * generated loading image while a move runs, and a separate coroutine can bob the panel as a
 * highlight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class PanelAnimationHandler : MonoBehaviour
{
    /// <summary>
    /// Number of steps a move or fade takes; a move asked to take 0 steps also falls back to this
    /// value.
    /// </summary>
    public int defaultTransitionTime = 10;
    /// <summary>
    /// Alpha given to the canvas group in Awake, and the value the panel fades back to when it
    /// closes.
    /// </summary>
    public float defaultCanvasAlphaValue = 1f;

    public bool shouldCenterRectOnAnimation;
    public bool disableAllChildrenOnAnimation;
    public bool yieldWithNull;
    public bool disableAnimation;
    public bool ignoreSizeAnimationState;
    public bool doNotDeactivateOnHide;

    /// <summary>
    /// Distance in anchored units that the highlight bobs up and down, and the step count used for
    /// each half of that bob.
    /// </summary>
    private const float defaultPanelOscillationRange = 50f;
    private const int defaultPanelOscillationSpeed = 500;

    private bool shouldHighlight;
    /// <summary>
    /// Indices of the current open target in the movement and fade lists; -1 means the panel has
    /// not been opened yet, and each unforced open increments them before use.
    /// </summary>
    private int movementTargetIndex = -1;
    private int fadeTargetIndex = -1;

    private Image image;
    private RectTransform rectTransform;
    private RectTransform canvasRectTransform;
    private Canvas transformCanvas;
    private CanvasGroup canvasGroup;
 
    /// <summary>
    /// Layout captured in Awake; it serves as the closed state and as the reset when a start
    /// position is NaN.
    /// </summary>
    private Vector3 animationStartPosition;
    private Vector3 animationStartSize;
    private Vector2 animationStartAnchorMax, animationStartAnchorMin, animationStartPivot;

    public List<PanelMovementData> animationMovementDataPoints;
    public List<PanelFadingData> animationFadeDataPoints;
    
    /// <summary>
    /// Curve for the closing move, taken in Awake from the first movement point, or from the first
    /// fade point when there are no movement points.
    /// </summary>
    private AnimationCurve defaultAnimationMovementCurve;

    private readonly WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();
    private ImageSpriteResourceLoader spriteLoader;

    /// <summary>
    /// Step count used by the short EnableDisableAnimation overload; it starts at
    /// defaultTransitionTime and may be lowered by SetYieldState.
    /// </summary>
    private int actualTransitionTime;
    /// <summary>
    /// Position recorded when target 0 is opened, and put back on the panel at the start of
    /// closing.
    /// </summary>
    private Vector2 previousAnchoredPosition;

    public bool IsMoving { get; set; }

    private GameObject panelLoadingImage;

    private GameObject tempGameObject;
    /// <summary>
    /// Each child's activeSelf, recorded on the first DisableAllTransformChildren call, reused by
    /// later calls, and restored when a move finishes.
    /// </summary>
    private bool[] savedTransformActivationStates;
    private void Awake()
    {
        image = transform.GetComponent<Image>();
        rectTransform = transform.GetComponentInChildren<RectTransform>();
        // Expects a CanvasScaler on this object or a parent; that object's RectTransform height is
        // used to centre targets vertically.
        canvasRectTransform = transform.GetComponentInParent<CanvasScaler>().transform.GetComponent<RectTransform>();
        spriteLoader = GetComponent<ImageSpriteResourceLoader>();
        animationStartPosition = rectTransform.anchoredPosition;
        animationStartSize = rectTransform.sizeDelta;
        animationStartAnchorMax = rectTransform.anchorMax;
        animationStartAnchorMin = rectTransform.anchorMin;
        animationStartPivot = rectTransform.pivot;

        if (animationMovementDataPoints.Count > 0)
        {
            defaultAnimationMovementCurve = animationMovementDataPoints[0].movementAnimationCurve;
        }
        else if (animationFadeDataPoints.Count > 0)
        {
            defaultAnimationMovementCurve = animationFadeDataPoints[0].movementAnimationCurve;
        }

        transformCanvas = transform.GetComponent<Canvas>();
        canvasGroup = transform.GetComponentInChildren<CanvasGroup>();

        if (canvasGroup != null)
        {
            SetCanvasGroupTransparency(defaultCanvasAlphaValue);
        }

        actualTransitionTime = defaultTransitionTime;
    }

    /// <summary>
    /// Uses actualTransitionTime, which is first recomputed from the frame rate when steps yield
    /// per frame.
    /// </summary>
    public void EnableDisableAnimation(bool status, System.Action<bool> animationCompletionCallback = null, bool emitAudio = false)
    {
        if (yieldWithNull) SetYieldState();
        EnableDisableAnimation(status, actualTransitionTime, -1, animationCompletionCallback, emitAudio);
    }

    public void EnableDisableAnimation(bool status, int transitionTime, int forcedTargetIndex = -1, System.Action<bool> animationCompletionCallback = null, bool emitAudio = false)
    {
        // Stops every running move, fade, highlight and sprite coroutine so that a new open or
        // close does not run alongside an older one.
        StopAllCoroutines();

		if (status)
		{
			if (emitAudio) Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.OpenMenu);
			if (disableAllChildrenOnAnimation) DisableAllTransformChildren();
            // Coroutines cannot start on an inactive object, so the panel is activated first; the
            // activeInHierarchy checks below still skip them when a parent is inactive.
            if (!gameObject.activeInHierarchy) gameObject.SetActive(true);
            if (transformCanvas != null) transformCanvas.enabled = true;

            if (forcedTargetIndex == -1)
            {
                // Example with two movement points: the index goes -1, 0, 1, then wraps to 0 on
                // the third open. With an empty list it lands on 0, and the Count - 1 check below
                // skips that part.
                ++movementTargetIndex;
                ++fadeTargetIndex;

                if (movementTargetIndex >= animationMovementDataPoints.Count) movementTargetIndex = 0;
                if (fadeTargetIndex >= animationFadeDataPoints.Count) fadeTargetIndex = 0;

                // This changes the target's anchoredPosition, not the panel's, so the vertical
                // centring becomes part of where the panel animates to.
                if (shouldCenterRectOnAnimation) CenterRectTransformToScreenHeight(animationMovementDataPoints[movementTargetIndex].animationPositionTargetTransform);
            }
            else
            {
                // A forced index is used as it is for both lists; the bounds checks below skip any
                // list it does not fit.
                movementTargetIndex = forcedTargetIndex;
                fadeTargetIndex = forcedTargetIndex;
            }

			if (movementTargetIndex <= animationMovementDataPoints.Count - 1)
			{
				// Only the first target records where the panel was, so closing always returns to
				// that position.
				if (movementTargetIndex == 0) previousAnchoredPosition = Utils.SwitchToRectTransform(animationMovementDataPoints[movementTargetIndex].animationPositionTargetTransform, rectTransform);

                // The panel's position is set through Utils.SwitchToRectTransform before its
                // anchors and pivot are copied from the target. The move then runs from there to
                // the target's anchoredPosition and sizeDelta.
                rectTransform.anchoredPosition = Utils.SwitchToRectTransform(rectTransform, animationMovementDataPoints[movementTargetIndex].animationPositionTargetTransform);
                rectTransform.anchorMax = animationMovementDataPoints[movementTargetIndex].animationPositionTargetTransform.anchorMax;
                rectTransform.anchorMin = animationMovementDataPoints[movementTargetIndex].animationPositionTargetTransform.anchorMin;
                rectTransform.pivot = animationMovementDataPoints[movementTargetIndex].animationPositionTargetTransform.pivot;
                
                // With disableAnimation set the panel snaps to the target, and only a fade
                // coroutine, when there is a fade target, invokes the callback.
                if (disableAnimation)
                {
                    rectTransform.anchoredPosition = animationMovementDataPoints[movementTargetIndex].animationPositionTargetTransform.anchoredPosition;
                    rectTransform.sizeDelta = animationMovementDataPoints[movementTargetIndex].animationPositionTargetTransform.sizeDelta;
				}
				else
				{
					if (gameObject.activeInHierarchy) StartCoroutine(MoveRectTransformToPosition(status, animationMovementDataPoints[movementTargetIndex].animationPositionTargetTransform.anchoredPosition,
						animationMovementDataPoints[movementTargetIndex].animationPositionTargetTransform.sizeDelta, animationMovementDataPoints[movementTargetIndex].movementAnimationCurve, transitionTime, false, animationCompletionCallback));
				}
            }

            if (fadeTargetIndex <= animationFadeDataPoints.Count - 1)
            {
                // When both a move and a fade run, each coroutine invokes the callback, so it
                // fires twice.
                if (gameObject.activeInHierarchy) StartCoroutine(FadeCanvasGroup(status, animationFadeDataPoints[fadeTargetIndex].canvasAlphaValue, transitionTime, animationCompletionCallback));
            }

            if (image != null && spriteLoader != null)
            {
                Sprite[] sprites = spriteLoader.GetSprites();
                // Plays the loader's sprites one per frame, unless the image already shows the
                // last one.
                if (image.sprite != sprites[sprites.Length - 1]) StartCoroutine(AnimateSprites(sprites));
            }
        }
		else
		{
			if (emitAudio) Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.CloseMenu);
			if (disableAllChildrenOnAnimation) DisableAllTransformChildren();

            // This is also true while the index is still -1, so closing a panel that was never
            // opened still runs the restore and the move.
            if (movementTargetIndex <= animationMovementDataPoints.Count - 1)
            {
                // We have to restore our original anchor settings before closing since we manually adjust it on opening.
                rectTransform.anchorMax = animationStartAnchorMax;
                rectTransform.anchorMin = animationStartAnchorMin;
                rectTransform.pivot = animationStartPivot;
                rectTransform.anchoredPosition = previousAnchoredPosition;

                if (disableAnimation)
                {
				    rectTransform.anchoredPosition = animationStartPosition;
				    rectTransform.sizeDelta = animationStartSize;
                }
                else
                {
					// The closing move is started with disableOnCompletion set, so it turns off
					// the Canvas or deactivates the object once it arrives.
					if (gameObject.activeInHierarchy) StartCoroutine(MoveRectTransformToPosition(status, animationStartPosition, animationStartSize, defaultAnimationMovementCurve, transitionTime, true, animationCompletionCallback));
				}
            }

			if (fadeTargetIndex <= animationFadeDataPoints.Count - 1)
			{
				if (gameObject.activeInHierarchy) StartCoroutine(FadeCanvasGroup(status, defaultCanvasAlphaValue, transitionTime, animationCompletionCallback));
			}
		}
    }

    public void ToggleAnimation()
    {
        // Treats the panel as open only when its position exactly equals the current target's
        // anchoredPosition; any other position, or an index of -1, opens it.
        if (movementTargetIndex >= 0 && rectTransform.anchoredPosition == animationMovementDataPoints[movementTargetIndex].animationPositionTargetTransform.anchoredPosition)
        {
            EnableDisableAnimation(false, defaultTransitionTime, -1, null);
        }
        else
        {
			EnableDisableAnimation(true, defaultTransitionTime, -1, null);
		}
    }

    public void ForceSetAnimationIndexState(int targetIndex)
    {
        // Rejects -1 and any index past the end of the movement list, printing a warning; the fade
        // list is not checked.
        if (targetIndex == -1 || targetIndex >= animationMovementDataPoints.Count) 
        {
            print("WARNING: A ForceSetAnimationIndexState call was ignored due to array out of bounds.");
            return;
        }

        // Snaps the layout straight to the target with no coroutine, audio or callback, and leaves
        // alpha unchanged.
        rectTransform.anchorMax = animationMovementDataPoints[targetIndex].animationPositionTargetTransform.anchorMax;
        rectTransform.anchorMin = animationMovementDataPoints[targetIndex].animationPositionTargetTransform.anchorMin;
        rectTransform.pivot = animationMovementDataPoints[targetIndex].animationPositionTargetTransform.pivot;
        rectTransform.anchoredPosition = animationMovementDataPoints[targetIndex].animationPositionTargetTransform.anchoredPosition;
        rectTransform.sizeDelta = animationMovementDataPoints[targetIndex].animationPositionTargetTransform.sizeDelta;
        
        movementTargetIndex = targetIndex;
        fadeTargetIndex = targetIndex; // They should be the same.
    }

    public void SetCanvasGroupTransparency(float transparencyPercentage)
    {
        // Expects a CanvasGroup to have been found in Awake.
        canvasGroup.alpha = transparencyPercentage;
    }

    #region Panel Movement Animation.
    private void CenterRectTransformToScreenHeight(RectTransform panel)
    {
        // Example: on a canvas 1080 units high the target's y becomes -540, and its x is kept.
        panel.anchoredPosition = new Vector2(panel.anchoredPosition.x, (-canvasRectTransform.rect.height / 2));
    }
    #endregion
    #region Background Fade Animation.
    public IEnumerator FadeCanvasGroup(bool status, float alphaTargetValue, int transitionTime, System.Action<bool> animationCompletionCallback)
    {
        float startValue = canvasGroup.alpha;
		float counter = 0f;
		float interpolationValue = 0f;
		// Each step adds 1 to counter, so the fade takes transitionTime steps, and Mathf.Lerp
		// clamps the fraction. From 0 to 1 over 10 steps gives 0.1, 0.2 and so on up to exactly
		// 1.0, which ends the loop. A transitionTime of 0 gives an infinite fraction that clamps
		// to 1, so the fade finishes in one step.
		float lerpTime = (float)transitionTime;

        // If alpha already equals the target, the loop is skipped and the callback runs at once.
        while (!Mathf.Approximately(canvasGroup.alpha, alphaTargetValue))
        {
            counter++;
            interpolationValue = counter / lerpTime;
            canvasGroup.alpha = Mathf.Lerp(startValue, alphaTargetValue, interpolationValue);

            yield return yieldWithNull ? null : waitForFixedUpdate;
        }

        animationCompletionCallback?.Invoke(status);
    }
    #endregion

    private IEnumerator MoveRectTransformToPosition(bool status, Vector2 targetPosition, Vector2 targetSize, AnimationCurve animationCurve, int transitionTime, bool disableOnCompletion, System.Action<bool> animationCompletionCallback)
    {
        // IsMoving is cleared only when the loop below finishes, not when StopAllCoroutines cuts
        // this coroutine short.
        IsMoving = true;

        Vector2 startPosition = rectTransform.anchoredPosition;
        Vector2 startSize = rectTransform.sizeDelta;

        // Replacing 0 with the default keeps counter / transitionTime finite.
        if (transitionTime == 0) transitionTime = defaultTransitionTime;
		
		float counter = 0f;
		float interpolationValue = 0f;

        // Resets the layout to the Awake values if the captured start position is NaN.
        CheckIfRectIsOutOfBounds(startPosition);

        // Each step evaluates the curve at counter / transitionTime and lerps from the captured
        // start values. Vector2.Lerp clamps, so a curve value of 1 or more puts the panel exactly
        // on its target and ends the loop.
        while (!Utils.Vector2Equals(rectTransform.anchoredPosition, targetPosition) || (!ignoreSizeAnimationState && !Utils.Vector2Equals(rectTransform.sizeDelta, targetSize)))
        {
            counter++;

            interpolationValue = counter / (float)transitionTime;
            // A non-finite fraction is replaced by 100 before it is passed to the curve.
            if (float.IsInfinity(interpolationValue) || float.IsNaN(interpolationValue)) interpolationValue = 100f;

            if (rectTransform.anchoredPosition != targetPosition) rectTransform.anchoredPosition = 
                                                                                            Vector2.Lerp(startPosition, targetPosition, animationCurve.Evaluate(interpolationValue));
            if (!ignoreSizeAnimationState && rectTransform.sizeDelta != targetSize) rectTransform.sizeDelta = 
                                                                                            Vector2.Lerp(startSize, targetSize, animationCurve.Evaluate(interpolationValue));

            yield return yieldWithNull ? null : waitForFixedUpdate;
        }

        IsMoving = false;

        // On close the Canvas is disabled when there is one; otherwise the object is deactivated
        // unless doNotDeactivateOnHide is set.
        if (disableOnCompletion)
        {
            if (transformCanvas != null) transformCanvas.enabled = false;
            else if (doNotDeactivateOnHide == false) Utils.AttemptEnableDisableGameObject(gameObject, false);
        }

        // Restores the children's saved states and removes the loading image once the move has
        // ended.
        if (disableAllChildrenOnAnimation) EnableAllTransformChildren();
        CheckIfRectIsOutOfBounds(startPosition);
        animationCompletionCallback?.Invoke(status);
    }

    /// <summary>
    /// Turning highlighting off only clears the flag, so the bob finishes its current up-and-down
    /// cycle before it stops.
    /// </summary>
    public void EnableDisablePanelHighlighting(bool status)
    {
        if (status)
        {
            StartCoroutine(HighlightPanel());
        }
        else
        {
            shouldHighlight = false;
        }
    }

    private IEnumerator HighlightPanel()
    {
        shouldHighlight = true;

        while (shouldHighlight)
        {
            // Each half moves 50 units from the current position over 500 steps and waits until it
            // finishes. The flag is checked only after the down half, and both halves use the
            // curve of movement point 0.
            yield return StartCoroutine(MoveRectTransformToPosition(true, new Vector2(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y + defaultPanelOscillationRange),
                rectTransform.sizeDelta, animationMovementDataPoints[0].movementAnimationCurve, defaultPanelOscillationSpeed, false, null));

            yield return StartCoroutine(MoveRectTransformToPosition(true, new Vector2(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y - defaultPanelOscillationRange),
                rectTransform.sizeDelta, animationMovementDataPoints[0].movementAnimationCurve, defaultPanelOscillationSpeed, false, null));
        }
    }

    private IEnumerator AnimateSprites(Sprite[] spritesToAnimate)
    {
        // Shows one sprite per frame and stops on the last one.
        for (int i = 0; i < spritesToAnimate.Length; ++i)
        {
            image.sprite = spritesToAnimate[i];
            yield return (null);
        }
    }

    private void SetYieldState()
    {
        // Scales actualTransitionTime by the frame rate compared with three times
        // defaultTransitionTime. Only a ratio below 1 changes it; otherwise the earlier value is
        // kept.
        float fpsRatio = GameController.FPS / (defaultTransitionTime * 3);

        if (fpsRatio < 1f)
        {
            actualTransitionTime = (defaultTransitionTime * fpsRatio).RoundToIntLikeANormalPerson();
        }
    }

    private void DisableAllTransformChildren()
    {
        int actualChildren = transform.childCount;

        // States are recorded only on the first call, so later restores bring back the pattern the
        // children had at that time.
        if (savedTransformActivationStates == null)
        {
            savedTransformActivationStates = new bool[actualChildren];

			for (int i = 0; i < actualChildren; ++i)
			{
                tempGameObject = transform.GetChild(i).gameObject;
                savedTransformActivationStates[i] = tempGameObject.activeSelf;
                Utils.AttemptEnableDisableGameObject(tempGameObject, false);
			}
		}
        else
        {
			for (int i = 0; i < actualChildren; ++i)
			{
                Utils.AttemptEnableDisableGameObject(transform.GetChild(i).gameObject, false);
			}
		}

        // The loading image is created after the loop, so on the first call it is not part of the
        // saved states.
        EnableDisablePanelLoadingImage(true);
    }

    private void EnableAllTransformChildren()
    {
        // DestroyImmediate removes the loading image at once, so childCount and the child indices
        // line up with the saved array again.
        EnableDisablePanelLoadingImage(false);
        int actualChildren = transform.childCount;

        for (int i = 0; i < actualChildren; ++i)
        {
            // Children added after the states were saved have no entry and are left as they are.
            if (i >= savedTransformActivationStates.Length) break;

            Utils.AttemptEnableDisableGameObject(transform.GetChild(i).gameObject, savedTransformActivationStates[i]);
        }
    }

    private void EnableDisablePanelLoadingImage(bool status)
    {
        if (status)
        {
            // Created only once; further calls while it exists do nothing.
            if (panelLoadingImage == null)
            {
                panelLoadingImage = new GameObject("LoadingImage");
                panelLoadingImage.transform.SetParent(transform);
                RectTransform loadingImageTransform = panelLoadingImage.AddComponent<RectTransform>();
                Image loadingImage = panelLoadingImage.AddComponent<Image>();
                loadingImage.sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.UICogs;
                loadingImage.color = Utils.Opacity(Color.black, 0.5f);
                // The image is a square whose side is a sixth of the panel's width: a panel 600
                // wide gets a 100 by 100 image at anchored position (0, 0).
                float size = transform.GetComponent<RectTransform>().sizeDelta.x / 6;
                loadingImageTransform.sizeDelta = new Vector2(size, size);
                loadingImageTransform.anchoredPosition = new Vector2(0f, 0f);
            }
        }
        else
        {
            DestroyImmediate(panelLoadingImage);
        }
    }
    private void CheckIfRectIsOutOfBounds(Vector2 startPosition)
    {
        // Only NaN coordinates trigger the reset; any other value, however far off screen, is left
        // alone.
        if (float.IsNaN(startPosition.x) || float.IsNaN(startPosition.y))
        {
			rectTransform.anchoredPosition = animationStartPosition;
			rectTransform.sizeDelta = animationStartSize;
            rectTransform.anchorMax = animationStartAnchorMax;
            rectTransform.anchorMin = animationStartAnchorMin;
            rectTransform.pivot = animationStartPivot;
		}
    }

    public void AttemptInvokeLoadSprites()
    {
        // Does nothing when no ImageSpriteResourceLoader was found in Awake.
        spriteLoader?.LoadSprites();
    }
}
