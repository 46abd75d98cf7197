/*
 * Moves a carried asset through its handling steps as a state machine keyed by
 * TransportableAssetModel.assetAction. Callers set the action and call SetNextActivity, which
 * starts the matching coroutine. The coroutines move the asset through moveData across the X-ray
 * scanner, the conveyor belt network, baggage bay parking, trailers and belt loaders, then either
 * chain to the next action or call RemoveSelf. The destination is a cargo bay for departures and a
 * claim area for arrivals; it is looked up first from the stored reference ID and then through the
 * flight, and cached in currentCargoBay, currentBaggageClaimArea and finalWaypoint. Restoring from
 * a save maps the first saved action back onto one of these entry points.
 */
using Nodes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract base for carried assets; RemoveSelf casts to the BagController subtype to detach a bag
/// from its owner.
/// </summary>
public abstract class TransportableAssetController : AssetController, IMultipleHighlightInvoker, IInvestigatable, ITransform
{
    public TransportableAssetModel TransportableAssetModel
    {
        get
        {
            // Fetched from the base controller on every access rather than cached here.
            return GetModel<TransportableAssetModel>();
        }
    }

    public Vector2 ObjectAreaSize
    {
        get
        {
            // Fixed 1 x 1 footprint, which the investigation and highlight interfaces read.
            return new Vector2(1f, 1f);
        }
    }

    public Vector3 WorldNotificationContainerDimensions
    {
        get
        {
            return new Vector3(0.5f, 0.1f, 1f);
        }
    }

    public List<WorldNotificationHandler> WorldNotifications { get; set; }

    public virtual string ObjectName
    {
        get
        {
            // Falls back to the Unity object name unless a subclass overrides it.
            return base.name;
        }
    }

    public Transform Transform
    {
        get
        {
            return base.transform;
        }
    }

    public override void Launch()
    {
        base.Launch();
        // Resumes whatever action the model already holds, so a restored or preset assetAction
        // starts running on launch.
        SetNextActivity();
    }

    /// <summary>
    /// Actions without a case here, such as Wait or BeingHandled, start nothing, so the asset stays
    /// idle until an outside call changes assetAction and calls this again. StartCoroutine runs a
    /// coroutine synchronously only up to its first yield, so only exceptions raised before that
    /// point reach the catch below.
    /// </summary>
    protected void SetNextActivity()
    {
        try
        {
            switch (TransportableAssetModel.assetAction)
            {
                case Enums.TransportableAssetAction.None:
                    // None means no step is left, so the asset is removed without a rating
                    // evaluation.
                    RemoveSelf(false);
                    return;
                case Enums.TransportableAssetAction.PassThroughXRay:
                    StartCoroutine(PassThroughXRay());
                    return;
                case Enums.TransportableAssetAction.PassThroughConveyorBeltSystem:
                    StartCoroutine(PassThroughConveyorBeltSystem());
                    return;
                case Enums.TransportableAssetAction.ParkAtBaggageBay:
                    StartCoroutine(ParkAtBaggageBay());
                    return;
                case Enums.TransportableAssetAction.UnParkAtBaggageBay:
                    StartCoroutine(UnParkAtBaggageBay());
                    return;
                case Enums.TransportableAssetAction.BeingTransported:
                    StartCoroutine(TransportAsset());
                    return;
                case Enums.TransportableAssetAction.OnBeltLoaderToAircraft:
                    // EnterBeltLoader sets this same action again and appends RemoveSelf, so the
                    // asset is removed once it reaches AssetModel.target.
                    EnterBeltLoader(AssetModel.target, Quaternion.Euler(0f, -90f, 0f), null);
                    break;
                default:
                    return;
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Exception occured in SetNextAcitivty: " + ex.StackTrace);
            // Any failure while dispatching removes the asset instead of leaving it stuck.
            RemoveSelf(false);
        }
    }

    /// <summary>
    /// Places the asset at startPosition and starts it on the belt toward its resolved destination.
    /// </summary>
    public void EnterConveyorBeltSystem(Vector3 startPosition)
    {
        // Movement is stopped first so the position set below is not overwritten by movement
        // already in progress.
        DeActivateMovement();
        AssetModel.isInside = true;
        AssetModel.isBeingHandled = false;
        // On false, SetFinalWaypoint has already removed the asset, so nothing else may run.
        if (!SetFinalWaypoint())
        {
            return;
        }
        moveData.Position = startPosition;
        targetOffset = Vector3.zero;
        // Only the first angle is random (0 to 359); the second is held at -90 like every other
        // rotation in this class.
        moveData.SetRotationAndTargetRotation(new Vector3(Utils.RandomRangeF(0f, 359f), -90f, 0f));
        TransportableAssetModel.assetAction = Enums.TransportableAssetAction.PassThroughConveyorBeltSystem;
        SetNextActivity();
    }

    /// <summary>
    /// Departures end at the cargo bay's attached BaggageBayDeparture node; arrivals end at the
    /// claim area's target node. Each side tries the stored reference ID, then the flight lookup.
    /// Returns false after removing the asset when neither finds anything, so callers must stop.
    /// </summary>
    private bool SetFinalWaypoint()
    {
        if (AssetModel.travelDirection == Enums.TravelDirection.Departure)
        {
            SetCurrentBaggageBay();
            if (currentCargoBay == null)
            {
                GetBaggageBay();
            }
            if (currentCargoBay == null)
            {
                RemoveSelf(false);
                return false;
            }
            finalWaypoint = currentCargoBay.GetAttachedConveyorBeltNode(Enums.ConveyorBeltNodeType.BaggageBayDeparture);
        }
        else
        {
            SetCurrentBaggageClaimArea();
            if (currentBaggageClaimArea == null)
            {
                GetBaggageClaimArea();
            }
            if (currentBaggageClaimArea == null)
            {
                RemoveSelf(false);
                return false;
            }
            finalWaypoint = currentBaggageClaimArea.baggageClaimAreaConveyorBeltTargetNode;
        }
        return true;
    }

    /// <summary>
    /// Walks the belt node graph one straight run at a time until the asset reaches finalWaypoint,
    /// is destroyed, or reaches a wrong dead end. oldNode carries the node last targeted, so that
    /// node becomes the current node once the asset arrives.
    /// </summary>
    private IEnumerator PassThroughConveyorBeltSystem()
    {
        ConveyorBeltNode node = null;
        ConveyorBeltNode oldNode = null;
        // Reference-ID lookups depend on loaded objects, so nothing starts until loading is done.
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }
        if (TransportableAssetModel.travelDirection == Enums.TravelDirection.Arrival)
        {
            if (currentBaggageClaimArea == null)
            {
                SetCurrentBaggageClaimArea();
            }
            if (currentBaggageClaimArea == null)
            {
                GetBaggageClaimArea();
            }
        }
        else
        {
            if (currentCargoBay == null)
            {
                SetCurrentBaggageBay();
            }
            if (currentCargoBay == null)
            {
                GetBaggageBay();
            }
        }
        ActivateMovement(true);
        // Targeting the current position makes distanceToTarget near zero, so the first frame
        // picks a node at once.
        moveData.SetTarget(Position, false);
        TransportableAssetModel.isInConveyorBeltSystem = true;
        for (; ; )
        {
            // While game time is paused the loop makes no routing decisions.
            if (Mathf.Approximately(Singleton<TimeController>.Instance.currentSpeed, 0f))
            {
                yield return null;
                continue;
            }
            // Routing happens only after the current target is within 0.1 units; otherwise the
            // asset keeps moving.
            if (moveData.distanceToTarget < 0.1f)
            {
                // A zero position is treated as unresolved, and resolution is retried on each
                // arrival.
                if (finalWaypoint == null || finalWaypoint.worldPosition == Vector3.zero)
                {
                    SetFinalWaypoint();
                }
                if (oldNode != null)
                {
                    node = oldNode;
                }
                else
                {
                    // Used only on the first pass: the nearest node on the asset's floor.
                    node = Singleton<ConveyorBeltSystemController>.Instance.GetAbsoluteNearestConveyorBeltWithFloor(Position, Floor, true);
                }
                // The asset waits in place on an inactive node and re-checks each frame.
                if (!node.activated)
                {
                    yield return null;
                    continue;
                }
                // A tilt tray only lets the asset leave through a diversion node chosen from its
                // destination. If GetDiversionNode returns none, the asset stays on the tray and
                // asks again next frame.
                if (node.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.TiltTray)
                {
                    ConveyorBeltNode diversionNode = node.GetDiversionNode(finalWaypoint, currentBaggageClaimArea);
                    if (diversionNode != null)
                    {
                        oldNode = diversionNode;
                        moveData.SetTarget(oldNode.worldPosition, false);
                        Singleton<AirportController>.Instance.RerouteBag(1);
                    }
                    yield return null;
                    continue;
                }
                // When the scanner's InteractWithAsset returns false, the asset goes to the
                // scanner's diverted output node; otherwise it continues forward as on any belt.
                if (node.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.Scanner || node.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.ScanningStation)
                {
                    if (oldNode == null)
                    {
                        oldNode = node;
                    }
                    if (oldNode.parentConveyorBeltScanner != null && !oldNode.parentConveyorBeltScanner.InteractWithAsset(this))
                    {
                        oldNode = oldNode.parentConveyorBeltScanner.outputDivertedConveyorBeltNode.node;
                        moveData.SetTarget(oldNode.worldPosition, false);
                        yield return null;
                        continue;
                    }
                }
                // A node with no front node is the end of a line: a destroyer, the destination, or
                // a dead end.
                if (node.TrueFrontNode == null)
                {
                    moveData.SetTarget(node.worldPosition, false);
                    // A departing asset that is destroyed reduces the flight's
                    // expectedDepartureBaggages by one. RemoveSelf(true) then runs the rating
                    // evaluation, which for eligible bags scores isOnAircraft.
                    if (node.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.CargoDestroyer)
                    {
                        if (node.parentConveyorBeltCargoDestroyer != null)
                        {
                            node.parentConveyorBeltCargoDestroyer.InteractWithAsset(this);
                        }
                        CommercialFlightModel flightByReferenceID = Singleton<AirTrafficController>.Instance.GetFlightByReferenceID<CommercialFlightModel>(AssetModel.destinationObjectReferenceID);
                        if (flightByReferenceID != null && AssetModel.travelDirection == Enums.TravelDirection.Departure)
                        {
                            flightByReferenceID.expectedDepartureBaggages--;
                        }
                        RemoveSelf(true);
                        break;
                    }
                    if (node == finalWaypoint)
                    {
                        // An arrival whose destination is its claim area keeps its current action,
                        // so SetNextActivity restarts this same coroutine a frame later.
                        if (finalWaypoint.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.BaggageBayDeparture)
                        {
                            // Reaching a departure bay switches to parking; SetNextActivity then
                            // starts ParkAtBaggageBay and this coroutine ends.
                            TransportableAssetModel.assetAction = Enums.TransportableAssetAction.ParkAtBaggageBay;
                        }
                        else
                        {
                            yield return null;
                        }
                        SetNextActivity();
                        yield break;
                    }
                    // Any BaggageBayDeparture dead end that is not this asset's finalWaypoint
                    // counts as a wrong destination for either travel direction: a localized
                    // notification is raised and the asset is removed.
                    if ((AssetModel.travelDirection == Enums.TravelDirection.Departure && node.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.BaggageBayDeparture) || (AssetModel.travelDirection == Enums.TravelDirection.Arrival && node.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.BaggageBayDeparture))
                    {
                        Singleton<NotificationController>.Instance.SpawnNotification(Enums.NotificationType.BaggageWrongDestination, FloorPosition, false, ReferenceBytes, LocalizationManager.GetLocalizedValue("TransportableAssetController.cs.key.8"), Enums.NotificationOnClickAction.None, true, this, false);
                        RemoveSelf(false);
                        break;
                    }
                    // Any other dead end is re-checked once a second, so the asset moves on once
                    // the belt continues or becomes active.
                    yield return Utils.oneSecondWait;
                    continue;
                }
                // Skips ahead over following nodes that have the same rotation and type, so one
                // straight run is crossed with a single target. The target is the first node where
                // rotation, type or high-speed flag changes, the first inactive node, or the last
                // node before a missing front node. Example: A, B and C at 0 degrees and D at 90:
                // starting at A, oldNode goes B, C, D and the asset heads straight to D.
                oldNode = node.TrueFrontNode;
                while (Mathf.Approximately(node.rotation, oldNode.rotation) && oldNode.conveyorBeltNodeType == node.conveyorBeltNodeType)
                {
                    // The claim-area proximity test runs once every 16 iterations of this inner
                    // loop. The counter is a field, so the count carries across frames and runs.
                    if (isInBaggageClaimAreaCheckCounter >= 15)
                    {
                        isInBaggageClaimAreaCheckCounter = 0;
                        // Arrival is counted within 50 units in 2D and inside the claim area's
                        // footprint scaled by 1.5.
                        if (AssetModel.travelDirection == Enums.TravelDirection.Arrival && !TransportableAssetModel.hasArrivedToCargoClaimArea && currentBaggageClaimArea != null && Utils.GetDistance2D(moveData.position, currentBaggageClaimArea.transform.position) < 50f && Utils.IsPositionWithinFloorArea(FloorPosition, currentBaggageClaimArea.ObjectAreaSize * 1.5f, currentBaggageClaimArea.FloorPosition))
                        {
                            AlertBaggageClaimAreaArrival();
                        }
                    }
                    else
                    {
                        isInBaggageClaimAreaCheckCounter++;
                    }
                    if (oldNode.isHighSpeed != node.isHighSpeed)
                    {
                        break;
                    }
                    if (!oldNode.activated)
                    {
                        break;
                    }
                    ConveyorBeltNode trueFrontNode = oldNode.TrueFrontNode;
                    if (trueFrontNode == null)
                    {
                        break;
                    }
                    oldNode = trueFrontNode;
                }
                Floor = oldNode.Floor;
                // Floor comes from the end of the run, and the asset renders only while that floor
                // is on display.
                AssetModel.shouldRender = (Floor == FloorManager.currentFloor);
                // Speed and heading come from the starting node of the run, not the target node.
                moveData.SetSpeed(node.OutputSpeed, true);
                moveData.SetTarget(oldNode.worldPosition, false);
                // The heading's first angle is the node rotation plus 90, passed through the angle
                // helper.
                moveData.targetRotation.eulerAngles = new Vector3(Utils.CorrectNegativeAngleValueAlt(node.rotation + 90f), -90f, 0f);
            }
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// The object is enabled before the action starts, so the coroutine can run on it.
    /// </summary>
    public void StartTransportAsset()
    {
        Utils.AttemptEnableDisableGameObject(base.gameObject, true);
        TransportableAssetModel.assetAction = Enums.TransportableAssetAction.BeingTransported;
        SetNextActivity();
    }

    /// <summary>
    /// Pins the asset to its slot on the holding trailer every frame while isOnTrailer is set.
    /// Movement is turned off so moveData does not fight the snapping. Ends at once if the trailer
    /// is not found, and ends early if the slot transform is gone.
    /// </summary>
    private IEnumerator TransportAsset()
    {
        DeActivateMovement();
        TrailerController trailerByReferenceID = Singleton<TrafficController>.Instance.GetTrailerByReferenceID<TrailerController>(AssetModel.holdingParentReferenceID);
        if (trailerByReferenceID == null)
        {
            yield break;
        }
        Transform referenceTransform = trailerByReferenceID.GetTransportPositionByIndex(TransportableAssetModel.transportPositionIndex);
        while (AssetModel.isOnTrailer)
        {
            if (referenceTransform == null)
            {
                break;
            }
            Floor = trailerByReferenceID.Floor;
            Position = referenceTransform.position;
            // The slot's z angle becomes the asset's first rotation angle.
            Rotation = Quaternion.Euler(new Vector3(referenceTransform.rotation.eulerAngles.z, -90f, 0f));
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// RemoveSelf is added after the caller's callback, so both run on completion. With a null
    /// callback the combined delegate is just RemoveSelf. MoveDirect passes true, so RemoveSelf
    /// runs with rating evaluation.
    /// </summary>
    public void EnterBeltLoader(Vector3 targetPosition, Quaternion targetRotation, Action<bool> onPathCompleted)
    {
        TransportableAssetModel.assetAction = Enums.TransportableAssetAction.OnBeltLoaderToAircraft;
        moveData.SetTarget(targetPosition, true);
        onPathCompleted += RemoveSelf;
        StartCoroutine(MoveDirect(targetPosition, targetRotation, onPathCompleted));
    }

    /// <summary>
    /// A zero targetPosition skips all movement and completes at once. Speed is 1.65 * 1.25 =
    /// 2.0625. The move counts as finished within 0.5 units.
    /// </summary>
    private IEnumerator MoveDirect(Vector3 targetPosition, Quaternion targetRotation, Action<bool> onPathComplete)
    {
        if (targetPosition != Vector3.zero)
        {
            moveData.SetTarget(targetPosition, true);
            moveData.SetSpeed(1.65f * 1.25f, true);
            moveData.targetRotation = targetRotation;
            ActivateMovement(true);
            while (moveData.distanceToTarget > 0.5f)
            {
                yield return null;
            }
        }
        DeActivateMovement();
        // The callback must be non-null; EnterBeltLoader ensures this by adding RemoveSelf.
        onPathComplete(true);
        yield break;
    }

    /// <summary>
    /// Walks the 2D points in order at speed 1.65 and moves on when within acceptedTargetDistance
    /// (0.05 from the model's Initialize). Vector2 points become Vector3 with z = 0. Callers yield
    /// on it to wait for the end of the path.
    /// </summary>
    private IEnumerator MoveThroughVectorPath(Vector2[] path)
    {
        int index = 0;
        // An empty path stops movement and ends without moving.
        if (path.Length == 0)
        {
            DeActivateMovement();
            yield break;
        }
        moveData.SetTarget(path[index], true);
        moveData.SetSpeed(1.65f, true);
        ActivateMovement(true);
        for (; ; )
        {
            if (moveData.distanceToTarget <= TransportableAssetModel.acceptedTargetDistance)
            {
                index++;
                if (index >= path.Length)
                {
                    DeActivateMovement();
                    yield break;
                }
                moveData.SetTarget(path[index], true);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Clears every location flag and marks the asset as handled before the base class attaches it
    /// to its holder.
    /// </summary>
    public override void SetAssetAsPickedUp(string holdingParentReferenceID)
    {
        TransportableAssetModel.isInCargoBay = false;
        TransportableAssetModel.isInConveyorBeltSystem = false;
        TransportableAssetModel.isOnTrailer = false;
        TransportableAssetModel.isOverground = true;
        TransportableAssetModel.assetAction = Enums.TransportableAssetAction.BeingHandled;
        base.SetAssetAsPickedUp(holdingParentReferenceID);
    }

    /// <summary>
    /// Carries the asset along the security station's X-ray belt to its end point. While
    /// maxTierScanned is not 2 and the asset is within range of the scanning point, ScanAsset is
    /// called every frame. Afterwards assetAction is left as is, so the next step is up to outside
    /// callers.
    /// </summary>
    public IEnumerator PassThroughXRay()
    {
        SecurityStationController currentSecurityStation = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableItem>(TransportableAssetModel.securityStationReferenceID) as SecurityStationController;
        if (currentSecurityStation == null)
        {
            yield break;
        }
        moveData.SetTarget(currentSecurityStation.XRaySystemAssetEndPoint.position, true);
        moveData.SetSpeed(1.65f, true);
        float randomRotation = Utils.RandomRangeF(0f, 359f);
        moveData.targetRotation.eulerAngles = new Vector3(randomRotation, -90f, 0f);
        // Setting both the current and the target rotation avoids a visible turn at the start.
        moveData.rotation.eulerAngles = new Vector3(randomRotation, -90f, 0f);
        ActivateMovement(true);
        float acceptedTargetDistance = TransportableAssetModel.acceptedTargetDistance;
        for (; ; )
        {
            // If the station object is destroyed mid-scan, the scan is marked complete at tier 2
            // and the asset finishes here.
            if (currentSecurityStation == null)
            {
                TransportableAssetModel.maxTierScanned = 2;
                break;
            }
            if (moveData.distanceToTarget <= acceptedTargetDistance)
            {
                break;
            }
            if (TransportableAssetModel.maxTierScanned != 2 && Utils.IsPositionWithinArea(Position, acceptedTargetDistance, currentSecurityStation.XRaySystemScanningPoint.position))
            {
                currentSecurityStation.ScanAsset(TransportableAssetModel);
            }
            yield return null;
        }
        DeActivateMovement();
        TransportableAssetModel.isInConveyorBeltSystem = false;
        ResetTransportableAssetActivity();
    }

    /// <summary>
    /// Entry point from the bag drop: place the asset and start the X-ray action.
    /// </summary>
    public void ProcessAssetInXRayScanner(Vector3 bagDropPosition, string securityStationReferenceID)
    {
        moveData.Position = bagDropPosition;
        TransportableAssetModel.securityStationReferenceID = securityStationReferenceID;
        TransportableAssetModel.isInConveyorBeltSystem = true;
        TransportableAssetModel.assetAction = Enums.TransportableAssetAction.PassThroughXRay;
        SetNextActivity();
    }

    /// <summary>
    /// Normally uses the departure cargo bay of the flight named by destinationObjectReferenceID.
    /// After hasReachedDeadEnd is set, the nearest baggage bay is used instead. If both fail, the
    /// nearest bay to moveData.position is tried. If all fail, currentCargoBay is left unchanged.
    /// </summary>
    private void GetBaggageBay()
    {
        PlaceableObject placeableObject = null;
        if (!TransportableAssetModel.hasReachedDeadEnd)
        {
            // An empty destination ID skips the flight lookup.
            if (!TransportableAssetModel.destinationObjectReferenceID.Equals("") && Singleton<AirTrafficController>.Instance.GetFlightByReferenceIDAndType<CommercialFlightModel>(TransportableAssetModel.destinationObjectReferenceID) != null)
            {
                placeableObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(Singleton<AirTrafficController>.Instance.GetFlightByReferenceIDAndType<CommercialFlightModel>(TransportableAssetModel.destinationObjectReferenceID).departureCargoBayReferenceID);
            }
        }
        else
        {
            placeableObject = Singleton<BuildingController>.Instance.GetNearestItem(Enums.ItemType.BaggageBay, Position);
        }
        if (placeableObject != null)
        {
            TransportableAssetModel.cargoBayReferenceID = placeableObject.ReferenceID;
            SetCurrentBaggageBay();
            return;
        }
        PlaceableItem nearestItem = Singleton<BuildingController>.Instance.GetNearestItem(Enums.ItemType.BaggageBay, moveData.position);
        if (nearestItem != null)
        {
            TransportableAssetModel.cargoBayReferenceID = nearestItem.ReferenceID;
            SetCurrentBaggageBay();
            return;
        }
    }

    /// <summary>
    /// Null when cargoBayReferenceID is empty or names no current object.
    /// </summary>
    private void SetCurrentBaggageBay()
    {
        currentCargoBay = Singleton<BuildingController>.Instance.GetObjectByReferenceID<CargoBayController>(TransportableAssetModel.cargoBayReferenceID);
    }

    /// <summary>
    /// Outside entry point for releasing a parked asset; its random rotation is applied at once.
    /// </summary>
    public void UnParkAssetFromBaggageBay()
    {
        float randomRotationF = Utils.GetRandomRotationF();
        moveData.rotation.eulerAngles = new Vector3(randomRotationF, -90f, 0f);
        moveData.targetRotation = moveData.rotation;
        AssetModel.isInside = true;
        TransportableAssetModel.assetAction = Enums.TransportableAssetAction.UnParkAtBaggageBay;
        SetNextActivity();
    }

    /// <summary>
    /// hasReachedDeadEnd makes any later bay lookup pick the nearest bay. The asset moves to the
    /// first parking path point and then to the bay's BaggageBayArrival node, or jumps to that node
    /// when no path is available. It then re-enters the belt even when no bay was found.
    /// </summary>
    private IEnumerator UnParkAtBaggageBay()
    {
        TransportableAssetModel.hasReachedDeadEnd = true;
        SetCurrentBaggageBay();
        if (currentCargoBay == null)
        {
            GetBaggageBay();
        }
        if (currentCargoBay != null)
        {
            Vector2[] availableCargoParkingPath = currentCargoBay.GetAvailableCargoParkingPath(TransportableAssetModel.travelDirection, Position);
            if (availableCargoParkingPath.Length != 0)
            {
                // Waits until the two-point walk finishes before entering the belt.
                yield return StartCoroutine(MoveThroughVectorPath(new Vector2[]
                {
                    availableCargoParkingPath[0],
                    currentCargoBay.GetAttachedConveyorBeltNode(Enums.ConveyorBeltNodeType.BaggageBayArrival).worldPosition
                }));
            }
            else
            {
                Position = currentCargoBay.GetAttachedConveyorBeltNode(Enums.ConveyorBeltNodeType.BaggageBayArrival).worldPosition;
            }
        }
        TransportableAssetModel.isInConveyorBeltSystem = true;
        TransportableAssetModel.isInCargoBay = false;
        EnterConveyorBeltSystem(Position);
        yield break;
    }

    /// <summary>
    /// Walks the bay's parking path, registers the asset in the bay's contained list, then sets
    /// Wait, which SetNextActivity does not handle, so the asset rests until it is unparked or
    /// picked up.
    /// </summary>
    private IEnumerator ParkAtBaggageBay()
    {
        AssetModel.isInside = true;
        SetCurrentBaggageBay();
        if (currentCargoBay == null)
        {
            GetBaggageBay();
        }
        if (currentCargoBay != null)
        {
            yield return StartCoroutine(MoveThroughVectorPath(currentCargoBay.GetAvailableCargoParkingPath(TransportableAssetModel.travelDirection, Position)));
            // The bay may be destroyed during the walk, so it is checked again before registering.
            if (currentCargoBay != null)
            {
                currentCargoBay.AddAssetToContainedList(ReferenceID);
            }
        }
        TransportableAssetModel.isInConveyorBeltSystem = false;
        TransportableAssetModel.isInCargoBay = true;
        TransportableAssetModel.assetAction = Enums.TransportableAssetAction.Wait;
        SetNextActivity();
        yield break;
    }

    private void SetCurrentBaggageClaimArea()
    {
        // Null when cargoClaimAreaReferenceID is empty or names no current object.
        currentBaggageClaimArea = Singleton<BuildingController>.Instance.GetObjectByReferenceID<BaggageClaimRoom>(TransportableAssetModel.cargoClaimAreaReferenceID);
    }

    /// <summary>
    /// Claim areas are found only through the flight; there is no nearest-area fallback, so
    /// currentBaggageClaimArea can stay null.
    /// </summary>
    private void GetBaggageClaimArea()
    {
        PlaceableObject placeableObject = null;
        if (!TransportableAssetModel.destinationObjectReferenceID.Equals(""))
        {
            CommercialFlightModel flightByReferenceIDAndType = Singleton<AirTrafficController>.Instance.GetFlightByReferenceIDAndType<CommercialFlightModel>(TransportableAssetModel.destinationObjectReferenceID);
            if (flightByReferenceIDAndType != null)
            {
                placeableObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(flightByReferenceIDAndType.cargoClaimAreaReferenceID);
            }
        }
        if (placeableObject != null)
        {
            TransportableAssetModel.cargoClaimAreaReferenceID = placeableObject.ReferenceID;
            SetCurrentBaggageClaimArea();
        }
    }

    /// <summary>
    /// Runs once per asset; it also marks the flight, so the flight's flag is set by its first
    /// arriving asset.
    /// </summary>
    private void AlertBaggageClaimAreaArrival()
    {
        if (!TransportableAssetModel.hasArrivedToCargoClaimArea)
        {
            TransportableAssetModel.hasArrivedToCargoClaimArea = true;
            CommercialFlightModel flightByReferenceIDAndType = Singleton<AirTrafficController>.Instance.GetFlightByReferenceIDAndType<CommercialFlightModel>(TransportableAssetModel.destinationObjectReferenceID);
            if (flightByReferenceIDAndType != null)
            {
                flightByReferenceIDAndType.cargoHasArrivedToCargoClaimArea = true;
            }
        }
    }

    public void ResetTransportableAssetActivity()
    {
        // Removes the selection highlighter keyed by this asset's reference.
        Singleton<MultipleSelectionHighlightContoller>.Instance.AttemptDeleteSelectionHighlighter(base.Reference);
    }

    /// <summary>
    /// For bags, first detaches the bag from its owning person. Coroutines are stopped before
    /// teardown so no routing continues on a removed asset. The rating runs only when requested and
    /// only for departing checked baggage not revoked from its flight, scoring 1 if isOnAircraft
    /// and 0 otherwise. The base is always called with false, so the rating is reported at most
    /// once here.
    /// </summary>
    public override void RemoveSelf(bool performRatingEvaluation = false)
    {
        BagController bagController = this as BagController;
        if (bagController != null && !bagController.BagModel.owningParentReferenceID.Equals(""))
        {
            Singleton<AirportController>.Instance.GetPersonByReferenceID<PersonController>(bagController.BagModel.owningParentReferenceID)?.AssetHandler.RemoveOwnedAsset(this);
        }
        StopAllCoroutines();
        ResetTransportableAssetActivity();
        Singleton<NotificationController>.Instance.RemoveAllInvestigatableObjectNotifications(ReferenceBytes);
        if (performRatingEvaluation && TransportableAssetModel.travelDirection == Enums.TravelDirection.Departure && TransportableAssetModel.containerType == Enums.DeliveryContainerType.CheckedInBaggage && !TransportableAssetModel.hasBeenRevokedFromFlight)
        {
            Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.AirlineBaggageLoadedRating, (float)(TransportableAssetModel.isOnAircraft ? 1 : 0));
        }
        base.RemoveSelf(false);
    }

    public void MarkForRemoval()
    {
        // The flags are cleared before removal so the model shows the asset as out of every
        // location.
        TransportableAssetModel.hasBeenRevokedFromFlight = true;
        TransportableAssetModel.isInCargoBay = false;
        TransportableAssetModel.isInConveyorBeltSystem = false;
        RemoveSelf(false);
    }

    /// <summary>
    /// Highlights the owning person through its first hitbox, so that person needs at least one
    /// hitbox. Self-deletion is turned off while shown and turned back on by
    /// UnhighlightInteractors.
    /// </summary>
    public void HighlightInteractors()
    {
        PersonController personByReferenceID = Singleton<AirportController>.Instance.GetPersonByReferenceID<PersonController>(TransportableAssetModel.owningParentReferenceID);
        if (personByReferenceID != null)
        {
            SelectionHighlighterData selectionHighlighterData = new SelectionHighlighterData(personByReferenceID, personByReferenceID.PersonModel.reference, personByReferenceID.GetGameWorldClickData().hitboxes[0], 0);
            Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighter(selectionHighlighterData, Enums.InteractableObjectType.Person, this, true);
            Singleton<MultipleSelectionHighlightContoller>.Instance.SetAgentSelfDeletionStatus(false);
        }
    }

    public void UnhighlightInteractors()
    {
        PersonController personByReferenceID = Singleton<AirportController>.Instance.GetPersonByReferenceID<PersonController>(TransportableAssetModel.owningParentReferenceID);
        if (personByReferenceID != null)
        {
            Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighter(personByReferenceID.PersonModel.reference);
        }
        Singleton<MultipleSelectionHighlightContoller>.Instance.SetAgentSelfDeletionStatus(true);
    }

    public virtual bool InvokeInvestigationState()
    {
        // Centers the camera on the asset's position with 5f and always reports success.
        Singleton<CameraController>.Instance.CenterCameraOnObject(Position, 5f);
        return true;
    }

    /// <summary>
    /// Rebuilds runtime state after a load. isInside comes from the holding person, or defaults to
    /// true. A trailer holder restarts transport, loads the asset onto the trailer and hides it
    /// when a ULD is attached. The first saved action then picks the entry point; an empty list or
    /// an action without a case leaves assetAction as loaded.
    /// </summary>
    public void RestoreAssetFromSerializer(TransportableAssetModel transportableAssetModel)
    {
        base.RestoreAssetFromSerializer(transportableAssetModel);
        PersonController personByReferenceID = Singleton<AirportController>.Instance.GetPersonByReferenceID<PersonController>(TransportableAssetModel.holdingParentReferenceID);
        if (personByReferenceID != null)
        {
            TransportableAssetModel.isInside = personByReferenceID.isInside;
        }
        else
        {
            TransportableAssetModel.isInside = true;
        }
        TrailerController trailerByReferenceID = Singleton<TrafficController>.Instance.GetTrailerByReferenceID<TrailerController>(TransportableAssetModel.holdingParentReferenceID);
        if (trailerByReferenceID != null)
        {
            StartTransportAsset();
            trailerByReferenceID.AttemptLoadCargo(this);
            TransportableAssetModel.isInside = trailerByReferenceID.isInside;
            if (trailerByReferenceID.TrailerModel.hasULDAttached)
            {
                BlockUnblockAssetRendering(true);
            }
        }
        HideShowAsset(true);
        if (transportableAssetModel.currentActionDescriptionList.Count > 0)
        {
            // Belt, waiting and claim actions all restart through EnterConveyorBeltSystem at the
            // saved position, which re-resolves the destination. None is restored as BeingHandled.
            switch (transportableAssetModel.currentActionDescriptionList[0])
            {
                case Enums.TransportableAssetAction.None:
                    TransportableAssetModel.assetAction = Enums.TransportableAssetAction.BeingHandled;
                    return;
                case Enums.TransportableAssetAction.PassThroughXRay:
                    TransportableAssetModel.assetAction = Enums.TransportableAssetAction.PassThroughXRay;
                    return;
                case Enums.TransportableAssetAction.EnterConveyorBeltSystem:
                case Enums.TransportableAssetAction.HoldForConveyorBeltSystemEntry:
                case Enums.TransportableAssetAction.PassThroughConveyorBeltSystem:
                case Enums.TransportableAssetAction.PlotPathToWaitObject:
                case Enums.TransportableAssetAction.Wait:
                case Enums.TransportableAssetAction.PlotPathToBaggageBay:
                case Enums.TransportableAssetAction.GetAvailableBaggageBayParkingPath:
                case Enums.TransportableAssetAction.PlotPathToBaggageClaimArea:
                case Enums.TransportableAssetAction.WaitForClaim:
                    EnterConveyorBeltSystem(Position);
                    return;
                case Enums.TransportableAssetAction.ParkAtBaggageBay:
                case Enums.TransportableAssetAction.UnParkAtBaggageBay:
                    ParkAtBaggageBay();
                    return;
                case Enums.TransportableAssetAction.BeingHandled:
                    TransportableAssetModel.assetAction = Enums.TransportableAssetAction.BeingHandled;
                    return;
                case Enums.TransportableAssetAction.BeingTransported:
                    TransportableAssetModel.assetAction = Enums.TransportableAssetAction.BeingTransported;
                    return;
            }
        }
    }

    /// <summary>
    /// The belt node where conveyor travel ends; set by SetFinalWaypoint and compared by reference
    /// in the belt loop.
    /// </summary>
    [Header("--- Transportable Asset Controller ---")]
    public ConveyorBeltNode finalWaypoint;

    /// <summary>
    /// Cached from cargoBayReferenceID; may become null when the bay object is destroyed.
    /// </summary>
    [SerializeField]
    protected CargoBayController currentCargoBay;

    /// <summary>
    /// Cached from cargoClaimAreaReferenceID; used for tilt-tray diversion and the arrival
    /// proximity check.
    /// </summary>
    [SerializeField]
    protected BaggageClaimRoom currentBaggageClaimArea;

    public bool debugModeEnabled;

    /// <summary>
    /// Counts inner belt-loop iterations between claim-area checks; it is reset after reaching 15.
    /// </summary>
    private int isInBaggageClaimAreaCheckCounter;
}
