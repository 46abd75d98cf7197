using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class for responsible for the sizing of all the elments, based on the Screen size compared
/// </summary>
[RequireComponent(typeof(CanvasScaler))]
public class UIScaler : MonoBehaviour
{
    // Canvas scaler from this gameobject, here for performance(?) so we don't call GetComponent each time
    private static CanvasScaler canvasScaler;
    // Twodimensional vector Max, is the maximum screen resolution they support
    static Vector2 HD1920x1080 = new Vector2(1920, 1080);

    /// Get the CanvasScaler component and set the scale mode to the correct one
    private void Awake()
    {
        // The mode is forced to ConstantPixelSize so that scaleFactor, set below, is what actually
        // decides the size.
        canvasScaler = GetComponent<CanvasScaler>();
        canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
    }

    /// <summary>
    /// Awake must have run first, because the scaler is static and shared; the last UIScaler to
    /// wake is the one that gets scaled.
    /// </summary>
    public static void SetScaler(float scaleValue)
    {
        //This is our referecence/target with in pixel sizes.
        float isWidthSmaller = Screen.width / HD1920x1080.x;
        float isHeightSmaller = Screen.height / HD1920x1080.y;
        {
            // The smaller ratio of screen to 1920x1080 is used so the layout fits both dimensions.
            // For example, 1280x1080 gives 0.667 times scaleValue.
            canvasScaler.scaleFactor = Mathf.Min(isWidthSmaller, isHeightSmaller) * scaleValue;
        }
    }
}
