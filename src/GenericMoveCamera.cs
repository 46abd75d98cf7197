/*
 * Moves the camera every frame from the flags that GenericMoveCameraInputs collects. Zoom and
 * panning go through dampened Movement velocities, while rotation steps directly. Speeds scale
 * with height through animation curves. After movement the position is clamped to the world bounds
 * and a z range. The frustum corners are recorded each frame for IsViewedByCamera. While a follow
 * target is set, a coroutine drives x and y instead, and Update skips panning and clamping.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using UnityEngine;

public class GenericMoveCamera : MonoBehaviour
{
    /// <summary>
    /// Wrapper around an action and velocity for modifying the velocity over time.
    /// </summary>
    private class Movement
    {
        /// <summary>
        /// Receives the velocity to apply on each Update that moves the camera.
        /// </summary>
        private readonly Action<float> _Action;
        /// <summary>
        /// Read on every velocity change, so edits to the rate fields take effect with the next
        /// input.
        /// </summary>
        private readonly Func<float> _DampenRate;

        private float _Velocity;
        private float _Dampen;

        public Movement(Action<float> aAction, Func<float> aDampenRate)
        {
            _Action = aAction;
            _DampenRate = aDampenRate;
            _Velocity = 0;
            _Dampen = 0;
        }

        /// <summary>Change the velocity by aAmount</summary>
        public void ChangeVelocity(float aAmount)
        {
            _Velocity += aAmount;
            _Dampen = _DampenRate();
        }

        /// <summary>Set the velocity to aAmount</summary>
        public void SetVelocity(float aAmount)
        {
            _Velocity = aAmount;
            _Dampen = _DampenRate();
        }

        /// <summary>
        /// Does nothing until a velocity change has set _Dampen. The velocity is scaled before it
        /// is applied, so the first step already uses the damped value. With rate 0.95, a velocity
        /// of 1 drops below the 0.001 dead zone after about 135 updates and then snaps to 0.
        /// </summary>
        public void Update(bool aDampen = true)
        {
            if (_Dampen > 0)
            {
                if (_Velocity >= -0.001 && _Velocity <= 0.001)
                {
                    _Dampen = 0;
                    _Velocity = 0;
                }
                else
                {
                    if (aDampen)
                        _Velocity *= _Dampen;
                    _Action(_Velocity);
                }
            }
        }
    }

    [Header("Input")] public GenericMoveCameraInputs inputs;

    [Header("Movement")]
    public AnimationCurve MovementSpeed;
    public float MovementSpeedMultiplier = 500f;
    public float MovementSpeedMagnification = 1f;

    [Space] public AnimationCurve WheelMouse;
    public float WheelMouseMultiplier = 10000f;
    public float WheelMouseMagnification = 5f;
    public float ShiftKeyMagnification = 2;
    public bool useDampeningOnMiddleMouse = false;

    [Header("Dampening")]
    public float ForwardDampenRate = 0.99f;

    public float PanningDampenRate = 0.95f;
    public float RotateDampenRate = 0.99f;

    [Header("Look at")]
    public float MinimumZoom = 20f;

    public float MaximumZoom = 80f;

    /// <summary>
    /// The upper bounds come from the airport's world size, while the lower bounds are inspector
    /// fields.
    /// </summary>
    public float XRangeMax => Singleton<AirportController>.Instance.AirportData.worldSize.x;
    [Header("Movement limits - X")] public float XRangeMin;

    public float YRangeMax => Singleton<AirportController>.Instance.AirportData.worldSize.y;

    [Header("Movement limits - Y")]
    public float YRangeMin;

    /// <summary>
    /// The camera sits at negative z looking toward the z 0 plane. -350 is the farthest zoom and -6
    /// the closest.
    /// </summary>
    [Header("Movement limits - Z")] public float ZRangeMin = -350f;
    public float ZRangeMax = -6f;

    public bool fpsSlowDown;
    public float fps;

    private Movement zoom;

    private Movement panX;
    private Movement rotateX;

    private Movement panY;
    private Movement rotateY;

    private Camera mainCamera; // current camera

    /// <summary>
    /// Static corners of the visible area on the z 0 plane, written each Update and read by
    /// IsViewedByCamera.
    /// </summary>
    public static Vector3 frustumTopRight;
    public static Vector3 frustumBottomLeft;
    
    #region Targeting
    private bool shouldFollowTarget;
    private ICameraFollowable targetToFollow;
    private bool atTarget;

    /// <summary>
    /// Fraction of the remaining distance covered per frame while easing toward a target.
    /// </summary>
    private float smoothSpeed = 0.025f;
    /// <summary>
    /// Once the camera is closer than this, it stops easing and locks onto the target.
    /// </summary>
    private float atTargetThreshold = 0.25f;
    
    public bool blockCameraPositioning;

    #endregion

    public void Awake()
    {
        inputs = new GenericMoveCameraInputs();
        mainCamera = GetComponent<Camera>();

        shouldFollowTarget = false;
    }

    public void Start()
    {
        zoom = new Movement(
            aAmount => { gameObject.transform.Translate(Vector3.forward * aAmount); },
            () => { return ForwardDampenRate; });
        panX = new Movement(
            aAmount => { gameObject.transform.Translate(Vector3.left * aAmount); },
            () => { return PanningDampenRate; });
        panY = new Movement(
            aAmount => { gameObject.transform.Translate(Vector3.up * aAmount); },
            () => { return PanningDampenRate; });
        rotateX = new Movement(
            aAmount => { gameObject.transform.Rotate(Vector3.up * aAmount); },
            () => { return RotateDampenRate; });
        rotateY = new Movement(aAmount => { gameObject.transform.Rotate(Vector3.left * aAmount); },
            () => { return RotateDampenRate; });
    }

    public void Update()
    {
        // Fills the input flags first, because everything below reads them in the same frame.
        inputs.QueryInputSystem(blockCameraPositioning);

        // SET THE CAMERA BOUNDARIES
        var zLevel = transform.position.z;
        // Viewport corners are swapped per angle, so frustumTopRight stays the world maximum and
        // frustumBottomLeft the minimum. Angles other than these four exact integers leave the
        // previous values.
        int camAngle = (int)transform.eulerAngles.z;
        if (camAngle == 0)
        {
            // The z argument is the distance from the camera, and -zLevel is the distance to the z
            // 0 plane.
            frustumTopRight = mainCamera.ViewportToWorldPoint(new Vector3(1, 1, -zLevel));
            frustumBottomLeft = mainCamera.ViewportToWorldPoint(new Vector3(0, 0, -zLevel));
        }
        else if (camAngle == 270)
        {
            frustumTopRight = mainCamera.ViewportToWorldPoint(new Vector3(0, 1, -zLevel));
            frustumBottomLeft = mainCamera.ViewportToWorldPoint(new Vector3(1, 0, -zLevel));
        }
        else if (camAngle == 180)
        {
            frustumTopRight = mainCamera.ViewportToWorldPoint(new Vector3(0, 0, -zLevel));
            frustumBottomLeft = mainCamera.ViewportToWorldPoint(new Vector3(1, 1, -zLevel));
        }
        else if (camAngle == 90)
        {
            frustumTopRight = mainCamera.ViewportToWorldPoint(new Vector3(1, 0, -zLevel));
            frustumBottomLeft = mainCamera.ViewportToWorldPoint(new Vector3(0, 1, -zLevel));
        }

        // t is z / ZRangeMin, clamped by Lerp to 0..1. For example, with curve values 0.1 and 1, a
        // multiplier of 500 and z -175, t is 0.5 and the result is 0.55 * 500 = 275, so panning is
        // faster when zoomed out.
        MovementSpeedMagnification = Mathf.Lerp(MovementSpeed.Evaluate(0), MovementSpeed.Evaluate(1),
                                          transform.position.z / ZRangeMin) * MovementSpeedMultiplier;
        WheelMouseMagnification =
            Mathf.Lerp(WheelMouse.Evaluate(0), WheelMouse.Evaluate(1), transform.position.z / ZRangeMin) *
            WheelMouseMultiplier;

        float shiftController = inputs.isSlowModifier ? ShiftKeyMagnification : 1;

        float generalCameraSpeed = GameSettingManager.PanSpeed;
        float zoomSpeed = GameSettingManager.ZoomSpeed;

        // Lerp moves the magnification toward 5% by FPS / fps. With fps 120 and 90 FPS, t is 0.75
        // and the speed becomes 28.75%. At or above fps it is clamped to 5%.
        if (fpsSlowDown && GameController.FPS > 60f)
            MovementSpeedMagnification = Mathf.Lerp(MovementSpeedMagnification,
                MovementSpeedMagnification * 0.05f, GameController.FPS / fps);

        // Zoom velocity is added every frame the input holds, so holding a key accelerates until
        // the dampening balances it.
        if (inputs.isZoomingIn)
            zoom.ChangeVelocity(0.01f * shiftController * WheelMouseMagnification * zoomSpeed);
        else if (inputs.isZoomingOut)
            zoom.ChangeVelocity(-0.01f * shiftController * WheelMouseMagnification * zoomSpeed);

        zoom.Update();

        if (inputs.rotateLeft)
        {
            // The 90-degree steps come from single key presses. The 1-degree steps turn every
            // frame their flags are set.
            RotateCamera(-90);
        }
        if (inputs.rotateRight)
        {
            RotateCamera(90);
        }
        if (inputs.rotateLeftPan)
        {
            RotateCamera(-1);
        }
        if (inputs.rotateRightPan)
        {
            RotateCamera(1);
        }

        rotateX.Update();
        rotateY.Update();

        // CAMERA FOLLOWS TARGET

        if (shouldFollowTarget) return;

        // Pan velocities move along the camera's local axes, so the direction keys stay
        // screen-relative after rotation.
        if (inputs.isPanLeft)
            panX.ChangeVelocity(0.01f * shiftController * MovementSpeedMagnification * generalCameraSpeed);
        else if (inputs.isPanRight)
            panX.ChangeVelocity(-0.01f * shiftController * MovementSpeedMagnification * generalCameraSpeed);

        panX.Update();

        if (inputs.isPanUp)
            panY.ChangeVelocity(0.01f * shiftController * MovementSpeedMagnification * generalCameraSpeed);
        else if (inputs.isPanDown)
            panY.ChangeVelocity(-0.01f * shiftController * MovementSpeedMagnification * generalCameraSpeed);

        panY.Update();
        if (inputs.isMiddleMousePanning && GameSettingManager.MiddleMousePanning)
        {
            // Without dampening, dt and speed are 1, so the full world-space drag distance is
            // applied each frame and the grabbed point stays under the cursor. With it, the
            // default fixedDeltaTime of 0.02 moves 0.18 × PanSpeed of the distance per frame.
            var dt = useDampeningOnMiddleMouse ? Time.fixedDeltaTime : 1f;
            var deltaPos = Singleton<CameraController>.Instance.GetWorldPosFromMousePos() - inputs.middleMouseStart;
            generalCameraSpeed = useDampeningOnMiddleMouse ? generalCameraSpeed * 9f : 1f;
            var newPos = new Vector3( deltaPos.x * generalCameraSpeed * dt,
                                  deltaPos.y * generalCameraSpeed * dt, 0);
            // Moving opposite to the mouse delta drags the world with the cursor.
            transform.Translate(-newPos, Space.World);
        }

        Vector3 pos = gameObject.transform.position;
        // The clamp runs after all movement in the frame, so no input can carry the camera past
        // the world bounds or the z range.
        transform.position = new Vector3(Mathf.Clamp(pos.x, XRangeMin, XRangeMax),
                                         Mathf.Clamp(pos.y, YRangeMin, YRangeMax),
                                         Mathf.Clamp(pos.z, ZRangeMin, ZRangeMax));
    }

    public void RotateCamera(float angle)
    {
        //  Circumvents the issue when rotation with pivot and camera position changes
        Vector3 pos = transform.position;
        // rot is not wrapped into 0..359, so rotating left from 0 stores -90 in cameraRotation.
        int rot = Mathf.RoundToInt(transform.eulerAngles.z + (int)angle);
        CameraController.Instance.cameraRotation = rot;
        transform.eulerAngles = new Vector3(0, 0, rot);
        transform.position = pos;
        // Refreshes the right-click panel after each rotation.
        UIController.Instance.UpdateRightClickOptionPanel();
    }
    
    #region Follow Target

    public void SetTargetToFollow(bool status, ICameraFollowable target, bool smoothFollow)
    {
        StopCoroutine(FollowTarget());

        // With smoothFollow false the camera jumps straight onto the target; with true it eases in
        // first.
        atTarget = !smoothFollow;
        shouldFollowTarget = status;
        targetToFollow = target;

        if (status) StartCoroutine(FollowTarget());
    }

    /// <summary>
    /// Started as a Unity coroutine. Yielding a plain float just waits one frame.
    /// </summary>
    IEnumerator<float> FollowTarget()
    {
        while (shouldFollowTarget)
        {
            Vector3 position = targetToFollow.Position;

            // Following ends when the target leaves the world bounds, or when a movement key is
            // pressed while positioning is not blocked.
            if (!CameraController.Instance.IsPositionWithinCameraView(position) ||
                !blockCameraPositioning && PlayerInputController.Instance.IsMovementKeyPressed()) break;

            if (!atTarget)
            {
                Vector2 pos1 = position;
                // Covers 2.5% of the gap per frame. From 100 units away, 97.5 remain after one
                // frame, and the 0.25 threshold is reached after about 237 frames.
                var temp = Vector2.Lerp(new Vector2(transform.position.x, transform.position.y),
                               new Vector2(pos1.x, pos1.y), smoothSpeed);

                gameObject.transform.position =
                    new Vector3(temp.x, temp.y, Mathf.Clamp(gameObject.transform.position.z, ZRangeMin, ZRangeMax));

                if (Vector2.Distance(new Vector2(gameObject.transform.position.x, gameObject.transform.position.y),
                        new Vector2(position.x, position.y)) < atTargetThreshold) atTarget = true;
            }
            else
            {
                gameObject.transform.position =
                    new Vector3(position.x, position.y, Mathf.Clamp(gameObject.transform.position.z, ZRangeMin, ZRangeMax));
            }

            // Switches the floor to the target's floor so the followed object stays visible.
            if (targetToFollow.Floor != FloorManager.currentFloor)
            {
                FloorManager.SetFloor(targetToFollow.Floor);
            }

            yield return Mathf.NegativeInfinity;
        }

        // Clearing the state lets Update resume panning and clamping on the next frame.
        shouldFollowTarget = false;
        targetToFollow = null;
    }
    #endregion

    
    public static bool IsViewedByCamera(Vector2 pos)
    {
        // Adds a one-unit margin on each side of the last recorded frustum, so objects just off
        // screen still count as visible.
        return pos.x < frustumTopRight.x + 1f && pos.x > frustumBottomLeft.x - 1f &&
               pos.y < frustumTopRight.y + 1f && pos.y > frustumBottomLeft.y - 1f;
    }
}
