/*
 * Polls Unity's input each frame into public flags that GenericMoveCamera reads. While camera
 * positioning is blocked, the pan, rotate, slow and middle-mouse flags are not updated and keep
 * their last values, but the zoom flags are always evaluated. Keyboard input depends on the
 * player's keyboard permission, while edge scrolling and mouse input do not.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class GenericMoveCameraInputs
{
    /// <summary>
    /// Fraction of the screen that counts as an edge. On a 1920-pixel-wide screen this is about 3.8
    /// pixels.
    /// </summary>
    private const float EDGE_THRESHOLD = 0.002f;
    private const string SCROLL_WHEEL = "Mouse ScrollWheel";

    public bool isSlowModifier;

    public bool isMiddleMousePanning;
    public Vector3 middleMouseStart = new();

    public bool isPanLeft;
    public bool isPanRight;
    public bool isPanUp;
    public bool isPanDown;

    public bool isZoomingIn;
    public bool isZoomingOut;

    public bool rotateRight, rotateLeft;
    public bool rotateRightPan, rotateLeftPan;

    /// <summary>
    /// Middle-mouse dragging and rotation are not included, so SmoothMove is only interrupted by
    /// panning or zooming.
    /// </summary>
    public bool IsMovingCamera => isZoomingIn || isZoomingOut ||
                                  isPanDown || isPanLeft || isPanRight || isPanUp;

    public void QueryInputSystem(bool blockCameraPositioning)
    {
        bool allowPlayerKeyboardInput = PlayerInputController.allowPlayerKeyboardInput;
        
        if (!blockCameraPositioning)
        {
            bool edgeScrolling = GameSettingManager.EdgeScroll && Application.isFocused;
            Vector2 mousePos = Input.mousePosition;

            isSlowModifier = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

            isMiddleMousePanning = Input.GetMouseButton(2);
            if (Input.GetMouseButtonDown(2))
            {
                // The drag anchor is taken only on the frame the middle button goes down, as a
                // world position on the z 0 plane.
                middleMouseStart = CameraController.Instance.GetWorldPosFromMousePos();
            }

            // Each direction is set by its bound key or arrow key when keyboard input is allowed,
            // or by the mouse near that edge when edge scrolling is on and the window has focus.
            isPanLeft = allowPlayerKeyboardInput && (Input.GetKey(GameSettingManager.CameraLeft) || Input.GetKey(KeyCode.LeftArrow)) ||
                        edgeScrolling && mousePos.x < Screen.width * EDGE_THRESHOLD;
            isPanRight = allowPlayerKeyboardInput && (Input.GetKey(GameSettingManager.CameraRight) || Input.GetKey(KeyCode.RightArrow)) ||
                         edgeScrolling && mousePos.x > Screen.width * (1 - EDGE_THRESHOLD);
            isPanUp = allowPlayerKeyboardInput && (Input.GetKey(GameSettingManager.CameraUp) || Input.GetKey(KeyCode.UpArrow)) ||
                      edgeScrolling && mousePos.y > Screen.height * (1 - EDGE_THRESHOLD);
            isPanDown = allowPlayerKeyboardInput && (Input.GetKey(GameSettingManager.CameraDown) || Input.GetKey(KeyCode.DownArrow)) ||
                        edgeScrolling && mousePos.y < Screen.height * EDGE_THRESHOLD;
                        
            // GetKeyDown makes each rotation a single step per key press.
            rotateRight = allowPlayerKeyboardInput && Input.GetKeyDown(GameSettingManager.RotateRight);
            rotateLeft = allowPlayerKeyboardInput && Input.GetKeyDown(GameSettingManager.RotateLeft);
        }

        bool isMouseOverGameObject = Utils.IsMouseOverGameObject();
        
        // Scroll-wheel zoom is ignored when Utils.IsMouseOverGameObject reports true, while the
        // zoom keys still work.
        isZoomingIn = Input.GetAxis(SCROLL_WHEEL) > 0 & !isMouseOverGameObject ||
                      allowPlayerKeyboardInput && Input.GetKey(GameSettingManager.ZoomIn);
        isZoomingOut = Input.GetAxis(SCROLL_WHEEL) < 0 && !isMouseOverGameObject ||
                       allowPlayerKeyboardInput && Input.GetKey(GameSettingManager.ZoomOut);
    }
}
