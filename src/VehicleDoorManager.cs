using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives door animations and hands out the transforms where people stand to board, falling back to
/// the vehicle's own transform when a list is empty.
/// </summary>
public class VehicleDoorManager : MonoBehaviour
{
    Animator animator;

    /// <summary>
    /// Doors accessible by passengers when parked outside in number order for which to assign people to.
    /// </summary>
    [Tooltip("Doors accessible by passengers when parked outside in number order for which to assign people to.")]
    public List<Transform> frontDoorPoints;

    /// <summary>
    /// Doors accessible by passengers when parked outside in number order for which to assign people to.
    /// </summary>
    [Tooltip("Doors accessible by passengers when parked outside in number order for which to assign people to.")]
    public List<Transform> rearDoorPoints;

    /// <summary>
    /// Back door access points for passenger cars.
    /// </summary>
    [Tooltip("Back door access points for passenger cars.")]
    public List<Transform> cargoDoorPoints;
    /// <summary>
    /// Front points then rear points, in that order; cargo points are not included.
    /// </summary>
    Transform[] allAccessPoints;

    /// <summary>
    /// When opening the doors.
    /// </summary>
    [Tooltip("When opening the doors.")]
    public AnimationClip openDoors;

    /// <summary>
    /// When closing the doors.
    /// </summary>
    [Tooltip("When closing the doors.")]
    public AnimationClip closeDoors;

    /// <summary>
    /// Try this first, if it fails resort to using the regular open door clip.    
    /// </summary>
    [Tooltip("Try this first, if it fails resort to using the regular open door clip.")]
    public AnimationClip openDoorsAlt;

    /// <summary>
    /// Try this first, if it fails resort to using the regular close door clip.
    /// </summary>
    [Tooltip("Try this first, if it fails resort to using the regular close door clip.")]
    public AnimationClip closeDoorsAlt;

    /// <summary>
    /// These transforms will be enabled when resetting the initial ped door state.
    /// This is to accomodate doors displayed when closed will the ped opening animation is displayed instead.
    /// </summary>
    [Tooltip("These transforms will be enabled when resetting the initial ped door state. This is to accomodate doors displayed when closed will the ped opening animation is displayed instead.")]
    public List<Transform> transformsToHide;
    /// <summary>
    /// Every child sprite, collected once in Awake, so sprites added later are not toggled.
    /// </summary>
    SpriteRenderer[] allDoorSprites;

    /// <summary>
    /// Sprites to flip along the X axis when reversing. This is a workaround for playback speeds relying on a Time.timeScale applied to performAction.
    /// </summary>
    [Tooltip("Sprites to flip along the X axis when reversing. This is a workaround for playback speeds relying on a Time.timeScale applied to performAction.")]
    public SpriteRenderer[] doorsToFlipX;

    /// <summary>
    /// Sprites to flip along the Y axis when reversing.
    /// </summary>
    [Tooltip("Sprites to flip along the Y axis when reversing.")]
    public SpriteRenderer[] doorsToFlipY;

    public void Awake()
    {
        animator = GetComponent<Animator>();

        // Sized to front plus rear only; both lists must be assigned before Awake or Count throws.
        allAccessPoints = new Transform[frontDoorPoints.Count + rearDoorPoints.Count];
        int num = 0;
        for (int i = 0; i < frontDoorPoints.Count; i++)
        {
            allAccessPoints[num] = frontDoorPoints[i];
            num++;
        }
        for (int i = 0; i < rearDoorPoints.Count; i++)
        {
            allAccessPoints[num] = rearDoorPoints[i];
            num++;
        }
        // Includes inactive-state sprites only if their objects are active now, as
        // GetComponentsInChildren skips inactive children by default.
        allDoorSprites = transform.GetComponentsInChildren<SpriteRenderer>();
    }

    #region Animation

    /// <summary>
    /// Opens the doors fully with visual effects applied.
    /// </summary>
    public void OpenDoors(bool useAlternativeAnimation)
    {
        // Hidden transforms are shown before the open clip plays so the opening frames are not
        // covered; closing leaves them as they are.
        ToggleTransformsToHide(true);
        if (animator != null)
        {
            animator.enabled = true;
            // The alternative clip wins only when both requested and assigned; if neither clip is
            // set the animator is enabled but nothing new is played.
            if (useAlternativeAnimation && openDoorsAlt != null) { animator.Play(openDoorsAlt.name); }
            else if (openDoors != null) { animator.Play(openDoors.name); }
        }
    }

    /// <summary>
    /// Opens the doors fully with visual effects applied.
    /// </summary>
    public void OpenDoors(int layer, float normalizedTime, bool useAlternativeAnimation)
    {
        ToggleTransformsToHide(true);
        if (animator != null)
        {
            animator.enabled = true;
            // Layer -1 lets the animator pick the first state of that name; normalizedTime 0
            // starts the clip, 1 jumps to its last frame.
            if (useAlternativeAnimation && openDoorsAlt != null) { animator.Play(openDoorsAlt.name, layer, normalizedTime); }
            else if (openDoors != null) { animator.Play(openDoors.name, layer, normalizedTime); }
        }
    }

    /// <summary>
    /// Closes the doors fully with visual effects applied.
    /// </summary>
    public void CloseDoors(bool useAlternativeAnimation)
    {
        if (animator != null)
        {
            // The animator is re-enabled here, which undoes the disable at the top of
            // FlipAllDoors.
            animator.enabled = true;
            if (useAlternativeAnimation && closeDoorsAlt != null) { animator.Play(closeDoorsAlt.name); }
            else if (closeDoors != null) { animator.Play(closeDoors.name); }
        }
    }

    /// <summary>
    /// Closes the doors fully with visual effects applied.
    /// </summary>
    public void CloseDoors(int layer, float normalizedTime, bool useAlternativeAnimation)
    {
        if (animator != null)
        {
            animator.enabled = true;
            if (useAlternativeAnimation && closeDoorsAlt != null) { animator.Play(closeDoorsAlt.name, layer, normalizedTime); }
            else if (closeDoors != null) { animator.Play(closeDoors.name, layer, normalizedTime); }
        }
    }

    #endregion

    #region Utility

    /// <summary>
    /// Toggles all transforms for crew spawning enabled/disabled. This is to accomodate for doors being displayed closed when the closed anim is at 0% completion.
    /// </summary>
    /// <param name="status"></param>
    public void ToggleTransformsToHide(bool status)
    {
        for (int i = 0; i < transformsToHide.Count; i++)
        {
            // Every entry must be non-null, since its gameObject is read before the call.
            Utils.AttemptEnableDisableGameObject(transformsToHide[i].gameObject, status);
        }
    }

    /// <summary>
    /// Used to make doors invisible upon vehicle reset when the door exist normally on that side of the vehicle instead.
    /// </summary>
    /// <param name="status"></param>
    public void ToggleAllDoors(bool status)
    {
        for (int i = 0; i < allDoorSprites.Length; i++)
        {
            // Only the renderer is toggled, so the door objects and their animators keep running.
            allDoorSprites[i].enabled = status;
        }
    }

    /// <summary>
    /// Used for flipping the door sprites when reversing. This ensures that the animations can be played in reverse instead of being clipped short.
    /// </summary>
    /// <param name="value"></param>
    public void FlipAllDoors(bool value)
    {
        // Ensue the doors don't play any sprite animation, we do this via code.
        if (animator != null) { animator.enabled = false; }

        // Ensure always setting the opposite opening direction when reversing.
        if (value)
        {
            // Close all doors.
            CloseDoors(-1, 1, true);
        }
        else
        {
            // Close all doors.
            CloseDoors(-1, 1, false);
        }

        // Flip Y.
        for (int i = 0; i < doorsToFlipY.Length; i++)
        {
            // Only positions on the wrong side of zero are mirrored: true wants y at or above
            // zero, false at or below. Calling twice with the same value changes nothing more.
            doorsToFlipY[i].flipY = value;
            float yVal = doorsToFlipY[i].transform.localPosition.y;
            if ((value && yVal < 0) || (!value && yVal > 0))
            {
                // For example y of -0.3 with value true becomes 0.3; y of 0 is never moved.
                doorsToFlipY[i].transform.localPosition = doorsToFlipY[i].transform.localPosition.SetY(yVal *= -1);
            }
        }
        // Flip X.
        for (int i = 0; i < doorsToFlipX.Length; i++)
        {
            doorsToFlipX[i].flipX = value;
            // The same rule as the loop above, on X.
            float xVal = doorsToFlipX[i].transform.localPosition.x;
            if ((value && xVal < 0) || (!value && xVal > 0))
            {
                doorsToFlipX[i].transform.localPosition = doorsToFlipX[i].transform.localPosition.SetX(xVal *= -1);
            }
        }
    }

    /// <summary>
    /// Gets a random front door position.
    /// </summary>
    /// <returns></returns>
    public Transform GetRandomFrontDoorPos()
    {
        // For when we don't want to spawn outside a vehicle.
        if (frontDoorPoints.Count <= 0) { return transform; }

        // Returning the vehicle transform on an empty list keeps callers from handling null.
        return frontDoorPoints.RandomItemInCollection();
    }

    /// <summary>
    /// Gets a random rear door position.
    /// </summary>
    /// <returns></returns>
    public Transform GetRandomRearDoorPos()
    {
        // For when we don't want to spawn outside a vehicle.
        if (rearDoorPoints.Count <= 0) { return transform; }

        return rearDoorPoints.RandomItemInCollection();
    }

    /// <summary>
    /// Used for export vehicles which don't always have specific doors to load trailers from.
    /// </summary>
    /// <returns></returns>
    public Transform GetRandomVehicleDoorPoint()
    {
        // Roughly even odds between front and rear; either side falls back to the vehicle
        // transform if its list is empty.
        if (Utils.RandomRangeF(0, 1) <= 0.5f) { return GetRandomFrontDoorPos(); }
        return GetRandomRearDoorPos();
    }


    /// <summary>
    /// Gets a random cargo door position. 
    /// </summary>
    /// <returns></returns>
    public Transform GetRandomCargoDoorPos()
    {
        // For when we don't want to spawn outside a vehicle.
        if (cargoDoorPoints.Count <= 0) { return transform; }
        return cargoDoorPoints.RandomItemInCollection();
    }

    /// <summary>
    /// Gets a transform for where passengers should board.
    /// </summary>
    /// <param name="boardingDoor"></param>
    /// <returns></returns>
    public Transform GetBoardingPoint(Enums.VehicleDoorType boardingDoor)
    {
        switch (boardingDoor)
        {
            case Enums.VehicleDoorType.DriverDoor:
                // Needs at least one front point, and the passenger case below needs two, or
                // indexing throws.
                return frontDoorPoints[0];
            case Enums.VehicleDoorType.PassengerDoorFront:
                return frontDoorPoints[1];
            case Enums.VehicleDoorType.FrontDoors:
                return GetRandomFrontDoorPos();
            case Enums.VehicleDoorType.RearDoors:
                return GetRandomRearDoorPos();
            case Enums.VehicleDoorType.RandomAccessDoor:
                // No empty check here; with no front or rear points this draws from a zero-length
                // array.
                return allAccessPoints.RandomItemInCollection();
            default:
                // Unlisted door types board at the vehicle's own position.
                return transform;
        }
    }
    #endregion
}
