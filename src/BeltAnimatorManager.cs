/*
 * Animates every registered belt and arrow sprite from two coroutines started in Start.
 * PeformBeltAnimation steps one shared frame counter and waits between steps for a time that
 * depends on the current time state. At each step it writes the matching frame from straight or
 * curved, or their arrow versions, to every package that is both activated and visible.
 * UpdateCullingStatus sets isVisible from where each package's position falls in the main camera's
 * viewport. Packages arrive and leave through AddToAnimations and RemoveFromAnimations, and
 * SetAnimationSpeedByTimeState changes the pacing from outside.
 */
using System.Collections;
using UnityEngine;

public class BeltAnimatorManager : Singleton<BeltAnimatorManager>
{
    private readonly WaitForSeconds quarterSecondWait = new WaitForSeconds(0.25f);
    /// <summary>
    /// Normal and Triple wait this long before each of the two passes in a step; Double waits
    /// fastSpeed instead.
    /// </summary>
    private readonly WaitForSeconds normalSpeed = new WaitForSeconds(0.020f);
    private readonly WaitForSeconds fastSpeed = new WaitForSeconds(0.035f);
    /// <summary>
    /// Viewport bounds for culling: x is the lower and y the upper limit on both axes, so (0, 1)
    /// keeps only packages strictly inside the screen.
    /// </summary>
    public Vector2 distance = new Vector2(0, 1);
    /// <summary>
    /// The counter runs 3, 2, 1 and is reset to 3 when the decrement reaches 0, so each sprite
    /// array needs at least four entries and index 0 is not drawn.
    /// </summary>
    private const int keyFrames = 4;
    public bool isArrowSprite;

    /// <summary>
    /// Belt and arrow packages are kept apart so the arrow pass can be skipped whole while conveyor
    /// belts are toggled off.
    /// </summary>
    public DynamicArray<AnimationPackage> beltAnimations;
    public DynamicArray<AnimationPackage> arrowAnimations;

    public Sprite[] straight;
    public Sprite[] curved;
    public Sprite[] arrowStraight;
    public Sprite[] arrowCurved;
    private Camera mainCamera;
    public const float cameraCullHeight = 80f;

    Enums.TimeState currentTimeState;

    void Awake()
    {
        base.Awake();
        beltAnimations = new DynamicArray<AnimationPackage>(16, true);
        arrowAnimations = new DynamicArray<AnimationPackage>(16, true);
    }

    void Start()
    {
        mainCamera = CameraController.Instance.mainCamera;
        currentTimeState = TimeController.Instance.GetCurrentTimeState();

        StartCoroutine(PeformBeltAnimation());
        StartCoroutine(UpdateCullingStatus());
    }

    public void SetAnimationSpeedByTimeState(Enums.TimeState inputTimeState)
    {
        currentTimeState = inputTimeState;
    }

    private IEnumerator PeformBeltAnimation()
    {
        var counter = keyFrames - 1;
        AnimationPackage animation;
        while (true)
        {
            switch (currentTimeState)
            {
                // While paused the loop yields one frame and restarts, so no sprite changes and
                // the counter holds.
                case Enums.TimeState.Pause:
                    yield return null;
                    continue;
                case Enums.TimeState.Normal:
                case Enums.TimeState.Triple:
                    yield return normalSpeed;
                    break;
                case Enums.TimeState.Double:
                    yield return fastSpeed;
                    break;
            }

            // While the camera's z is below -cameraCullHeight the rest of the step is skipped and
            // the counter holds.
            if (mainCamera.transform.position.z < -cameraCullHeight)
            {
                yield return null;
                continue;
            }

            // Arrow frames are written only while conveyor belts are toggled on; belt frames below
            // are written either way.
            if (ConveyorBeltSystemController.Instance.conveyorbeltsToggled)
            {
                for (var i = 0; i < arrowAnimations.Length; i++)
                {
                    animation = arrowAnimations.array[i];
                    if (!animation.isActivated || !animation.isVisible) continue;
                    if (animation.direction == Enums.BuilderPieceType.Straight)
                    {
                        animation.spriteRenderer.sprite = arrowStraight[counter];
                    }
                    else
                    {
                        animation.spriteRenderer.sprite = arrowCurved[counter];
                    }
                }
            }

            // Second wait of the step, so arrows and belts change on alternate waits; a pause here
            // skips the belt pass and the counter decrement.
            switch (currentTimeState)
            {
                case Enums.TimeState.Pause:
                    yield return null;
                    continue;
                case Enums.TimeState.Normal:
                case Enums.TimeState.Triple:
                    yield return normalSpeed;
                    break;
                case Enums.TimeState.Double:
                    yield return fastSpeed;
                    break;
            }

            for (var i = 0; i < beltAnimations.Length; i++)
            {
                animation = beltAnimations.array[i];
                if (!animation.isActivated || !animation.isVisible) continue;
                if (animation.direction == Enums.BuilderPieceType.Straight)
                {
                    animation.spriteRenderer.sprite = straight[counter];
                }
                else
                {
                    animation.spriteRenderer.sprite = curved[counter];
                }
            }

            // Triple speed (have to do this here and catch early here instead of going above)
            if (currentTimeState == Enums.TimeState.Triple)
            {
                yield return null;
            }
            
            if (--counter <= 0)
            {
                counter = keyFrames - 1;
            }
        }
    }

    /// <summary>
    /// Only sets flags. Packages that are inactive or whose renderer is disabled are skipped and
    /// keep their isVisible. With distance (0, 1), a viewport point (0.5, 0.5, 10) is visible,
    /// (1.0, 0.5, 10) is hidden because x reaches the upper bound, and any z at or below 0 lies
    /// behind the camera and is hidden.
    /// </summary>
    private IEnumerator UpdateCullingStatus()
    {
        AnimationPackage animation;
        while (true)
        {
            if (ConveyorBeltSystemController.Instance.conveyorbeltsToggled)
            {
                for (var i = 0; i < arrowAnimations.Length; i++)
                {
                    animation = arrowAnimations.array[i];
                    if (!animation.isActivated || !animation.spriteRenderer.enabled) continue;
                    var viewportPoint = mainCamera.WorldToViewportPoint(animation.position);
                    if (viewportPoint.x <= distance.x || viewportPoint.x >= distance.y ||
                        viewportPoint.y <= distance.x || viewportPoint.y >= distance.y ||
                        viewportPoint.z <= 0)
                    {
                        animation.isVisible = false;
                    }
                    else
                    {
                        animation.isVisible = true;
                    }
                }
            }

            // Arrows and belts are checked on separate frames, then the whole check repeats after
            // a quarter second.
            yield return null;

            for (var i = 0; i < beltAnimations.Length; i++)
            {
                animation = beltAnimations.array[i];
                if (!animation.isActivated || !animation.spriteRenderer.enabled) continue;
                var viewportPoint = mainCamera.WorldToViewportPoint(animation.position);
                if (viewportPoint.x <= distance.x || viewportPoint.x >= distance.y ||
                    viewportPoint.y <= distance.x || viewportPoint.y >= distance.y ||
                    viewportPoint.z <= 0)
                {
                    animation.isVisible = false;
                }
                else
                {
                    animation.isVisible = true;
                }
            }

            yield return quarterSecondWait;
        }
    }

    /// <summary>
    /// isArrowSprite must not change between adding and removing a package, since both methods pick
    /// the list from it.
    /// </summary>
    public void AddToAnimations(AnimationPackage animation)
    {
        if (animation.isArrowSprite)
        {
            arrowAnimations.Add(animation);
        }
        else
        {
            beltAnimations.Add(animation);
        }
    }

    public void RemoveFromAnimations(AnimationPackage animation)
    {
        if (animation.isArrowSprite)
        {
            arrowAnimations.Remove(animation);
        }
        else
        {
            beltAnimations.Remove(animation);
        }
    }
}
