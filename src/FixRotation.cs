/*
 * Each frame while enabled, sets this object's rotation to a pure Z rotation that copies the
 * camera controller's Z angle, so the object stays upright on screen as the camera rolls. X and Y
 * rotation are always reset to zero.
 */
using UnityEngine;

[RequireComponent(typeof(Transform))]
public class FixRotation : MonoBehaviour
{
    private bool shouldRotate;

    private Transform cameraTransform;
    private Transform cachedTransform;

    private void Start()
    {
        cachedTransform = transform;
        cameraTransform = Singleton<CameraController>.Instance?.transform;

        if (cameraTransform == null)
        {
            // With no camera controller instance, the object follows its own Z angle, so only its
            // X and Y rotation get zeroed.
            cameraTransform = transform;
        }
    }

    private void Update()
    {
        if (shouldRotate && gameObject.activeInHierarchy)
        {
            cachedTransform.rotation = Quaternion.Euler(0, 0, cameraTransform.eulerAngles.z);
        }
    }

    private void OnEnable() => shouldRotate = true;
    private void OnDisable() => shouldRotate = false;
}
