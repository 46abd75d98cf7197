/*
 * Moves and queries the main camera. It sets the start position from the world size, glides to
 * objects, turns mouse positions into world points on a z plane, saves and restores position and
 * rotation, and captures screenshots through a second camera. Input-driven movement, following and
 * the movement bounds belong to the GenericMoveCamera on the same object, which this class reads
 * and drives. A screensaver coroutine picks a random passenger and keeps that passenger's flight.
 * Every three seconds, once the current target counts as boring, it switches to an aircraft,
 * service vehicle or passenger on that same flight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using UnityEngine;

public class CameraController : Singleton<CameraController>
{
    public bool canMoveCamera = true;

    /// <summary>
    /// Roll in degrees around z. SetCameraData and RotateCamera keep it equal to the transform's z
    /// angle, and GetCameraUpDirection reads it.
    /// </summary>
    public int cameraRotation;
    public AnimationCurve cameraSpeed;

    /// <summary>
    /// Fetched in Awake, so any method that uses it must run after Awake.
    /// </summary>
    GenericMoveCamera genericMoveCamera;

    [HideInInspector]
    public Camera mainCamera;
    
    /// <summary>
    /// Enabled only during a capture. CaptureIssueScreenshot reads an 800x500 rectangle from its
    /// target texture, so that texture needs to be at least that large.
    /// </summary>
    public Camera screenShotCamera;
    const int THUMBNAIL_WIDTH = 800;
    const int THUMBNAIL_HEIGHT = 500;

    #region ScreenSaver
    /// <summary>
    /// Updated by SetTargetToFollow only while screensaver mode is on. IsCurrentTargetBoring judges
    /// this object.
    /// </summary>
    ICameraFollowable screenSaverObject;
    bool screenSaverMode;
    /// <summary>
    /// Results of the last searches. Each is set back to null when its search finds nothing.
    /// </summary>
    ICameraFollowable interestingAircraft, interestingPassenger, interestingVehicle;
    /// <summary>
    /// Set from the first random passenger. All later searches only accept targets on this same
    /// flight.
    /// </summary>
    FlightModel currentFlight;
    /// <summary>
    /// Unscaled time in milliseconds when the screensaver target was last set. It drives the
    /// 20-second timeout in IsCurrentTargetBoring.
    /// </summary>
    float millis;
    #endregion

    void Awake()
    {
        base.Awake();
        
        mainCamera = GetComponent<Camera>();
        genericMoveCamera = GetComponent<GenericMoveCamera>();
        mainCamera.renderingPath = RenderingPath.DeferredShading;
    }
    
    public void InitializeCamera()
    {
        // Large worlds start at half the grid width, other worlds at a quarter. Both start at
        // 1/4.5 of the height and at z -250, which lies inside the default z range of -350 to -6.
        if (AirportController.Instance.AirportData.worldSizeType == Enums.WorldSize.Large)
        {
           transform.position = new Vector3(GridManager.defaultGridLarge.x / 2f, GridManager.defaultGridLarge.y / 4.5f,-250f);
        }
        else
        {
           transform.position = new Vector3(GridManager.defaultGrid.x / 4f, GridManager.defaultGrid.y / 4.5f,-250f);
        }
    }

    /// <summary>
    /// Steps toward the target at speed units per second of unscaled time, so it still moves when
    /// the time scale is 0. At speed 200 and 60 fps each step is about 3.3 units.
    /// </summary>
    IEnumerator SmoothMove(Vector3 objectPosition, int speed)
    {
        // Stops once Utils.IsPositionWithinArea reports the camera within 2 of the target, or as
        // soon as the player starts panning or zooming, so player input always wins.
        while (!Utils.IsPositionWithinArea(transform.position, 2, objectPosition))
        {
            transform.position =
                Vector3.MoveTowards(transform.position, objectPosition, speed * Time.unscaledDeltaTime);
            if (genericMoveCamera.inputs.IsMovingCamera) break;
            yield return null;
        }
    }

    public void CenterCameraOnObject(Vector3 objectPosition, float zoomLevel = 0)
    {
        // Vector3.zero is treated as "no position", and such calls only print a warning.
        if (objectPosition != Vector3.zero)
        {
            // The z of the incoming position holds a floor number. The floor is switched and the
            // UI text refreshed before the camera moves.
            if (objectPosition.z != FloorManager.currentFloor)
            {
                FloorManager.SetFloor((int) objectPosition.z);
                InteractionPanelUI.Instance.UpdateFloorText();
            }

            // A zoomLevel of 0 keeps the current height. Otherwise z becomes -zoomLevel, so a
            // zoomLevel of 40 ends at z -40.
            StartCoroutine(SmoothMove(Utils.SetZ(objectPosition, zoomLevel == 0 ? transform.position.z : -zoomLevel),
                200));
        }
        else
        {
            print("WARNING: Can't locate an object that is positioned on Vector3.zero!");
        }
    }

    public Vector3 GetMousePostionSnapped(float snapSize, Vector2 snapOffset)
    {
        Vector3 exact = GetWorldPosFromMousePos();
        
        // Each axis is snapped with snapSize before the offset is added, so the offset shifts the
        // whole snap grid. The result always lies on z 0.
        float x = Utils.RoundToNearestGivenNumber(exact.x,snapSize) + snapOffset.x;
        float y = Utils.RoundToNearestGivenNumber(exact.y,snapSize) + snapOffset.y;
        
        return new Vector3(x,y,0);
    }

    public Vector3 GetCameraUpDirection()
    {
        // Only 0, 90 and 180 are matched. Any other value, including 270 or an unwrapped -90,
        // gives Vector3.right.
        if      (cameraRotation == 0)   return  Vector3.up;
        else if (cameraRotation == 180) return  Vector3.down;
        else if (cameraRotation == 90)  return  Vector3.left;
        else                            return  Vector3.right;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Vector3 GetWorldPosFromMousePos(float z = 0)
    {
        var ray = mainCamera.ScreenPointToRay(Input.mousePosition);
        // The plane faces along z at the given depth, so the hit is where the mouse ray crosses
        // that layer. Plane.Raycast sets enter to 0 when the ray is parallel, which returns the
        // ray origin.
        var plane = new Plane(Vector3.forward, new Vector3(0, 0, z));
        plane.Raycast(ray, out var enter );
        return ray.GetPoint(enter);
    }

    public CameraData GetCameraData()
    {
        return new()
        {
            position = transform.position,
            rotation = cameraRotation
        };
    }

    public void SetCameraData(CameraData cd)
    {
        // Both the field and the transform angle are set, so GetCameraUpDirection agrees with what
        // is rendered.
        transform.position = cd.position;
        cameraRotation = cd.rotation;
        transform.eulerAngles = new Vector3(0,0,cd.rotation);
    }

    #region Camera Positioning

    public void SetTargetToFollow(bool status, ICameraFollowable target)
    {
        // Passing false for smoothFollow makes the camera snap to the target on the first frame.
        genericMoveCamera.SetTargetToFollow(status, target, false);

        //  SCREENSVER Specific
        if (screenSaverMode)
        {
            // Restarts the boredom timer each time a target is set while the screensaver runs.
            millis = Time.unscaledTime * 1000f;
            screenSaverObject = target;
        }
    }

    public bool IsPositionWithinCameraView(Vector3 position)
    {
        // Compares against the movement limits of GenericMoveCamera, that is the world bounds, not
        // the visible frustum. FollowTarget stops following when a target leaves them.
        return position.x >= genericMoveCamera.XRangeMin && position.x <= genericMoveCamera.XRangeMax &&
               position.y >= genericMoveCamera.YRangeMin && position.y <= genericMoveCamera.YRangeMax;
    }
    public void BlockCameraPositioning(bool status) => genericMoveCamera.blockCameraPositioning = status;

    public void ToggleScreensaver() => StartStopScreensaver(!screenSaverMode);
    public void StartStopScreensaver(bool status)
    {
        #region Screensaver

        // Turning the mode off only clears the flag. The running loop ends at its next check, up
        // to about five seconds later.
        screenSaverMode = status;

        if (screenSaverMode) StartCoroutine(ScreenSaverLoop());

        #endregion
    }

    public void ChangeScreensaverTarget(ICameraFollowable oldTarget, ICameraFollowable newTarget)
    {
        if (!screenSaverMode) return;

        // Only swaps when the replaced object is the one being followed, so updates for other
        // objects are ignored.
        if (oldTarget == screenSaverObject)
        {
            screenSaverObject = newTarget;

            SetTargetToFollow(true, screenSaverObject);
        }
    }

    public void ChangeScreensaverTarget(ICameraFollowable oldTarget, string newTarget)
    {
        // Handles an asset being followed that turns into a person. The person is looked up by
        // reference ID and followed instead.
        if (oldTarget != screenSaverObject || oldTarget is not AssetController) return;
        
        screenSaverObject = AirportController.Instance.GetPersonByReferenceID<PersonController>(newTarget);
        SetTargetToFollow(true, screenSaverObject);
    }
    
    public void SetRandomFollowable()
    {
        // Only passengers are accepted. If the random pick is another kind of person nothing
        // changes, and the loop retries after its three-second wait.
        if (Utils.RandomItemInCollection(AirportController.Instance.GetAllPersons()) is PassengerController p)
        {
            currentFlight = p.passengerModel.CurrentFlight;
            print(currentFlight.departureFlightNbr);
            SetTargetToFollow(true, p);
        }
    }

    #endregion

    #region ScreenSaver

    private IEnumerator ScreenSaverLoop()
    {
        while (screenSaverMode)
        {
            // With no flight chosen yet, each cycle tries a random passenger until one supplies a
            // flight.
            if (currentFlight == null)
            {
                SetRandomFollowable();
            }
            else
            {
                // The three searches are spread over two one-second waits. The choice afterwards
                // prefers an aircraft, then a vehicle, then a passenger. When all are null the
                // current target stays.
                if (IsCurrentTargetBoring())
                {
                    FindInterestingAircraft();
                    yield return new WaitForSeconds(1f);

                    FindInterestingPassenger();
                    yield return new WaitForSeconds(1f);

                    FindInterestingServiceVehicle();

                    if (interestingAircraft != null)
                    {
                        SetTargetToFollow(true, interestingAircraft);
                    }
                    else if (interestingVehicle != null)
                    {
                        SetTargetToFollow(true, interestingVehicle);
                    }
                    else if (interestingPassenger != null)
                    {
                        SetTargetToFollow(true, interestingPassenger);
                    }
                }
            }

            // Each cycle waits three seconds, so a boring target is replaced after at least five
            // seconds counting the search waits.
            yield return new WaitForSeconds(3);
        }

        yield return null;
    }

    void FindInterestingAircraft()
    {
        AircraftController[] allObjects = AirTrafficController.Instance.GetAircraftList();
        Utils.ShuffleList(allObjects);
        bool foundInterestingAircraft = false;

        for (int i = 0; i < allObjects.Length; i++)
        {
            AircraftController aircraftArrayController = allObjects[i];

            // The aircraft must both be in an interesting action and carry the current flight.
            // Because the array was shuffled first, the first match is a random one among those
            // that qualify.
            if (IsTargetInteresting(aircraftArrayController) &&
                currentFlight == aircraftArrayController.FlightModel)
            {
                interestingAircraft = aircraftArrayController;
                currentFlight = aircraftArrayController.FlightModel;
                foundInterestingAircraft = true;
                break;
            }
        }

        if (!foundInterestingAircraft)
        {
            interestingAircraft = null;
        }
    }

    void FindInterestingPassenger()
    {
        var allPersons = AirportController.Instance.GetAllPersons();
        Utils.ShuffleList(allPersons);
        bool foundInterestingTarget = false;

        for (int i = 0; i < allPersons.Length; i++)
        {
            PersonController personArrayController = allPersons[i];

            // The pattern match filters out people who are not passengers before the activity and
            // flight checks.
            if (personArrayController is PassengerController px && IsTargetInteresting(px) &&
                px.passengerModel.CurrentFlight == currentFlight)
            {
                interestingPassenger = personArrayController;

                foundInterestingTarget = true;
                break;
            }
        }

        if (!foundInterestingTarget)
        {
            interestingPassenger = null;
        }
    }

    void FindInterestingServiceVehicle()
    {
        var allVehicles = TrafficController.Instance.GetAllVehicles();
        Utils.ShuffleList(allVehicles);
        bool foundInterestingTarget = false;

        for (int i = 0; i < allVehicles.Length; i++)
        {
            VehicleController iVC = allVehicles[i];

            // Only service vehicles on the current flight and in an interesting activity qualify.
            if (iVC is ServiceVehicleController svc && IsTargetInteresting(svc) &&
                svc.CurrentFlight == currentFlight)
            {
                interestingVehicle = svc;

                foundInterestingTarget = true;
                break;
            }
        }

        if (!foundInterestingTarget)
        {
            interestingVehicle = null;
        }
    }

    bool IsTargetInteresting(ICameraFollowable target)
    {
        // Any type other than aircraft, service vehicle or passenger also counts as not
        // interesting.
        if (target == null) return false;

        if (target is AircraftController airController)
        {
            // Aircraft are interesting while moving on the ground: taxiing to a stand, pushing
            // back, or starting up.
            return airController.am.AircraftAction == Enums.AircraftAction.TaxiingToStand
                   || airController.am.AircraftAction == Enums.AircraftAction.PushBack
                   || airController.am.AircraftAction == Enums.AircraftAction.PushBackFromHangar
                   || airController.am.AircraftAction == Enums.AircraftAction.StartUp
                   || airController.am.AircraftAction == Enums.AircraftAction.StartUpHangar;
        }

        if (target is ServiceVehicleController vehicleController)
        {
            return vehicleController.ServiceVehicleModel.currentActivity ==
                   Enums.ServiceVehicleActivity.InteractingWithGoodsDepot
                   || vehicleController.ServiceVehicleModel.currentActivity ==
                   Enums.ServiceVehicleActivity.DeboardOnboardPersons
                   || vehicleController.ServiceVehicleModel.currentActivity ==
                   Enums.ServiceVehicleActivity.PerformingJobTask
                   || vehicleController.ServiceVehicleModel.currentActivity ==
                   Enums.ServiceVehicleActivity.GoingToAirport;
        }

        if (target is PassengerController passengerController)
        {
            return passengerController.PassengerModel.currentActivity ==
                   Enums.PassengerActivity.DeboardingTransport
                   || passengerController.PassengerModel.currentActivity ==
                   Enums.PassengerActivity.CheckingIn
                   || passengerController.PassengerModel.currentActivity ==
                   Enums.PassengerActivity.PassingSecurity
                   || passengerController.PassengerModel.currentActivity ==
                   Enums.PassengerActivity.DeboardingAircraft;
        }

        return false;
    }

    bool IsCurrentTargetBoring()
    {
        // A null target is always boring, so the loop searches right away.
        if (screenSaverObject == null) return true;

        float now = Time.unscaledTime * 1000f;
        // After 20000 ms on one target it is boring regardless of state. A target set at 5000 ms
        // is boring from 25001 ms.
        if (now - millis > 20000f)
        {
            print(now);
            return true;
        }


        // Aircraft are only boring while idle.
        if (screenSaverObject is AircraftController airController)
        {
            return airController.am.AircraftAction == Enums.AircraftAction.Idle;
        }

        if (screenSaverObject is ServiceVehicleController vehicleController)
        {
            // DeboardOnboardPersons appears both here and in IsTargetInteresting, so a vehicle
            // picked in that activity is judged boring at the next check.
            return vehicleController.ServiceVehicleModel.currentActivity ==
                       Enums.ServiceVehicleActivity.DeboardOnboardPersons
                   || vehicleController.ServiceVehicleModel.currentActivity ==
                       Enums.ServiceVehicleActivity.Roaming
                   || vehicleController.ServiceVehicleModel.currentActivity ==
                   Enums.ServiceVehicleActivity.LeavingAirport;
        }

        if (screenSaverObject is PassengerController passengerController)
        {
            return passengerController.PassengerModel.currentActivity == Enums.PassengerActivity.Resting;
        }
        
        // Unrecognised follow targets are never boring, so only the 20-second timeout replaces
        // them.
        return false;
    }

    #endregion

    public void InvokeCaptureIssueScreenshot(string path, Action onScreenshotCapturedCallback = null)
    {
        StartCoroutine(CaptureIssueScreenshot(path, onScreenshotCapturedCallback));
    }

    public IEnumerator CaptureIssueScreenshot(string path, Action onScreenshotCapturedCallback)
    {
        // The camera must render a frame before its texture holds the view, hence the wait to the
        // end of the frame.
        screenShotCamera.enabled = true;
        yield return new WaitForEndOfFrame();
        // ReadPixels reads from the active RenderTexture, so the screenshot camera's texture is
        // made active first.
        RenderTexture.active = screenShotCamera.targetTexture;
        Texture2D image = new Texture2D(THUMBNAIL_WIDTH, THUMBNAIL_HEIGHT);
        // Copies from the active RenderTexture into an 800x500 image, and the source rect uses the
        // same size.
        image.ReadPixels(new Rect(0, 0, THUMBNAIL_WIDTH, THUMBNAIL_HEIGHT), 0, 0);
        image.Apply();
        // The image is encoded as JPEG at quality 100 and written to path, replacing any file
        // already there.
        var bytes = image.EncodeToJPG(100);
        System.IO.File.WriteAllBytes(path, bytes);
        screenShotCamera.enabled = false;
        // The callback runs only after a further end of frame, once the screenshot camera has been
        // turned off.
        yield return new WaitForEndOfFrame();
        onScreenshotCapturedCallback?.Invoke();
    }

}

/// <summary>
/// Serializable snapshot that GetCameraData produces and SetCameraData applies. rotation is the z
/// angle in degrees.
/// </summary>
[Serializable]
public class CameraData
{
    public Vector3 position;
    public int rotation;
}
