/*
 * Fetches the sibling InterpolatedTransform once and calls its LateFixedUpdate on every physics
 * step.
 */
using UnityEngine;

public class InterpolatedTransformUpdater : MonoBehaviour
{
    InterpolatedTransform interpolatedTransform;
    void Awake()
    {
        interpolatedTransform = GetComponent<InterpolatedTransform>();
    }

    void FixedUpdate()
    {
        interpolatedTransform.LateFixedUpdate();
    }
}
