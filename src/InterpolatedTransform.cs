using UnityEngine;

/// <summary>
/// Smooths movement done in FixedUpdate over the frames drawn in between. The two most recent
/// fixed-step states are kept; each frame draws a blend of them, and before the next fixed step
/// the newest state is put back so the movement code works on its own values. The
/// InterpolatedTransformUpdater on the same object records the state after each fixed step.
/// </summary>
[RequireComponent(typeof(InterpolatedTransformUpdater))]
public class InterpolatedTransform : MonoBehaviour
{
    private struct TransformData
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;

        public TransformData(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            this.position = position;
            this.rotation = rotation;
            this.scale = scale;
        }
    }

    private readonly TransformData[] lastTransforms = new TransformData[2];
    private int newTransformIndex;
    private float lastFixedStepTime;

    void OnEnable()
    {
        ForgetPreviousTransforms();
    }

    /// <summary>
    /// Fills both states with the current one, so a teleport is not smoothed over.
    /// </summary>
    public void ForgetPreviousTransforms()
    {
        TransformData current = new TransformData(transform.localPosition, transform.localRotation, transform.localScale);
        lastTransforms[0] = current;
        lastTransforms[1] = current;
        newTransformIndex = 0;
        lastFixedStepTime = Time.time;
    }

    void FixedUpdate()
    {
        // Undo the blend of the last frame before the fixed step moves the object on.
        TransformData newestTransform = lastTransforms[newTransformIndex];
        transform.localPosition = newestTransform.position;
        transform.localRotation = newestTransform.rotation;
        transform.localScale = newestTransform.scale;
    }

    /// <summary>
    /// Called by InterpolatedTransformUpdater after the fixed step has moved the object.
    /// </summary>
    public void LateFixedUpdate()
    {
        newTransformIndex = OldTransformIndex();
        // Read during the fixed step, Time.time is the time of that step.
        lastFixedStepTime = Time.time;
        lastTransforms[newTransformIndex] = new TransformData(transform.localPosition, transform.localRotation, transform.localScale);
    }

    void Update()
    {
        TransformData newestTransform = lastTransforms[newTransformIndex];
        TransformData olderTransform = lastTransforms[OldTransformIndex()];

        // The share of the fixed step that has passed since it ran; 0 gives the older state.
        float interpolationFactor = Time.fixedDeltaTime > 0f ? Mathf.Clamp01((Time.time - lastFixedStepTime) / Time.fixedDeltaTime) : 1f;

        transform.localPosition = Vector3.Lerp(olderTransform.position, newestTransform.position, interpolationFactor);
        transform.localRotation = Quaternion.Slerp(olderTransform.rotation, newestTransform.rotation, interpolationFactor);
        transform.localScale = Vector3.Lerp(olderTransform.scale, newestTransform.scale, interpolationFactor);
    }

    private int OldTransformIndex()
    {
        return newTransformIndex == 0 ? 1 : 0;
    }
}
