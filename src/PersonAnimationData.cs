/*
 * Tracks which frame-range animation a person is playing and moves its frame index one step per
 * call. Named animations are looked up through the animation data singleton. That singleton is
 * cached when an instance is built, so it must exist first. StepThroughAnimation moves forward or
 * backward through the current range. When a play-once range finishes, it switches to that range's
 * transition animation; otherwise it loops. The remembered animation type drives the sitting check
 * and the changes between computer work states.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[Serializable]
public class PersonAnimationData
{
    public AnimationFrameData currentAnimation;
    /// <summary>
    /// Set only by the named-animation overload of SetAnimation.
    /// </summary>
    private Enums.PersonAminations currentAnimationType;
    public int currentAnimatonFrame;

    public float lastFrameTime;
    public float nextTick;
    DataPlaceholderAnimations dph;

    public PersonAnimationData(Enums.PersonAminations startAnimation)
    {
        dph = SingletonNonDestroy<DataPlaceholderAnimations>.Instance;
        SetAnimation(startAnimation);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void StepThroughAnimation()
    {
        // Handed reverse animations (when we want to play an animation backwards)
        if (currentAnimation.reverse)
        {
            currentAnimatonFrame--;

            // Reverse example: with start 10 and end 5, steps show 9, 8, 7 and 6. Reaching 5
            // transitions or jumps back to 10, so the end frame is never left showing.
            if (currentAnimatonFrame <= currentAnimation.endFrame)
            {
                if (currentAnimation.playOnce) SetAnimation(currentAnimation.transitionAnimation);
                else currentAnimatonFrame = currentAnimation.startFrame;
            }
        }
        // Playing the animation forward
        else
        {
            currentAnimatonFrame++;

            // Forward example: with start 0 and end 4, steps show 1, 2 and 3. Reaching 4
            // transitions or returns to 0, so the end frame itself is never kept.
            if (currentAnimatonFrame >= currentAnimation.endFrame)
            {
                if (currentAnimation.playOnce) SetAnimation(currentAnimation.transitionAnimation);
                else currentAnimatonFrame = currentAnimation.startFrame;
            }
        }
    }

    /// <summary>
    /// Does not change currentAnimationType. After a transition set this way, IsSittingDown and the
    /// computer work state update still see the last named animation.
    /// </summary>
    public void SetAnimation(AnimationFrameData animationFrameData)
    {
        currentAnimation = animationFrameData;
        currentAnimatonFrame = currentAnimation.startFrame;
    }

    public void SetAnimation(Enums.PersonAminations animation)
    {
        currentAnimation = dph.GetPersonAnimation(animation);
        currentAnimatonFrame = currentAnimation.startFrame;
        currentAnimationType = animation;
    }

    public bool IsSittingDown()
    {
        return currentAnimationType == Enums.PersonAminations.SitDownToWork
            || currentAnimationType == Enums.PersonAminations.SitDownIdle
            || currentAnimationType == Enums.PersonAminations.WorkComputer;
    }

    public void Walk(bool carryRight, bool carryLeft, bool carryFront)
    {
        // Carrying in front, or in both hands, takes priority over a single hand. Every
        // combination of the three flags reaches exactly one branch.
        if (!carryLeft && !carryRight && !carryFront)
            SetAnimation(Enums.PersonAminations.Walk);
        else if ((carryLeft && carryRight) || carryFront)
            SetAnimation(Enums.PersonAminations.WalkHoldBoth);
        else if (carryRight)
            SetAnimation(Enums.PersonAminations.WalkHoldRight);
        else if (carryLeft)
            SetAnimation(Enums.PersonAminations.WalkHoldLeft);
    }

    public void Idle()
    {
        SetAnimation(Enums.PersonAminations.Idle);
    }

    public void SitDown()
    {
        SetAnimation(Enums.PersonAminations.SitDown);
    }

    public void SitDownIdle()
    {
        SetAnimation(Enums.PersonAminations.SitDownIdle);
    }

    public void StandUp()
    {
        SetAnimation(Enums.PersonAminations.StandUp);
    }

    public void Work()
    {
        SetAnimation(Enums.PersonAminations.Something);
    }

    public void SitAndWorkAtComputer()
    {
        SetAnimation(Enums.PersonAminations.SitDownToWork);
    }

    public void WorkAtComputer()
    {
        SetAnimation(Enums.PersonAminations.WorkComputer);
    }

    //this method updates an active working at computer state to either working at computer or sitting idle at computer
    public void UpdateWorkingAtComputerAnimationState(bool activeWorkState)
    {
        // From SitDownToWork the state always moves to WorkComputer. After that it depends on
        // activeWorkState: a false value moves WorkComputer to SitDownIdle, a true value moves back to WorkComputer.
        if (currentAnimationType == Enums.PersonAminations.SitDownToWork)
            WorkAtComputer();
        else if (currentAnimationType == Enums.PersonAminations.WorkComputer && !activeWorkState)
            SitDownIdle();
        else if (currentAnimationType != Enums.PersonAminations.WorkComputer && activeWorkState)
            WorkAtComputer();
    }
}
