/*
 * Sets the speed of the required Animator once in Start, either to fixedSpeed or to a random value
 * between minSpeed and maxSpeed, unless ignoreSetOnStart is on, and lets other code override it
 * later through SetSpeed.
 */
using UnityEngine;

/// <summary>
/// A semi-class setup class to utilize animations to be setup for basic instructions.
/// </summary>
[RequireComponent(typeof(Animator))]
public class AnimationClipSpeedController : MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the inspector, because Start and SetSpeed use it directly.
    /// </summary>
    public Animator animator = default;
    public float maxSpeed = default;
    public float minSpeed = default;
    public float fixedSpeed = default;
    public bool randomizeSpeed = default;
    public bool ignoreSetOnStart = default;

    private void Start()
    {
        if (!ignoreSetOnStart)
        {
            if (randomizeSpeed)
            {
                animator.speed = Utils.RandomRangeF(minSpeed, maxSpeed);
            }
            else
            {
                animator.speed = fixedSpeed;
            }
        }
    }

    public void SetSpeed(float speed)
    {
        animator.speed = speed;
    }
}
