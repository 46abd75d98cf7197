/*
 * Serializable state of a carried asset: routing reference IDs, progress flags, the current action
 * and trailer slot. The controller reads and writes it while the asset moves, and saves persist
 * it. Initialize sets defaults only for freshly spawned models, so loaded values survive.
 * ResetTransportableAssetModel puts routing back to its starting state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TransportableAssetModel : AssetModel
{
    /// <summary>
    /// acceptedTargetDistance is set to 0.05 even for loaded models, so a saved value never carries
    /// over. The base Initialize runs last.
    /// </summary>
    public override void Initialize()
    {
        if (!spawnedFromSerializer)
        {
            currentTargetObjectType = Enums.TransportableAssetTargetObjectType.Unspecified;
            destinationObjectReferenceID = "";
            checkInDeskReferenceID = "";
            cargoBayReferenceID = "";
            cargoClaimAreaReferenceID = "";
            currentActionDescriptionList = new List<Enums.TransportableAssetAction>();
        }
        acceptedTargetDistance = 0.05f;
        base.Initialize();
    }

    /// <summary>
    /// Needs currentActionDescriptionList to be non-null. The target type becomes BaggageBay rather
    /// than Unspecified. falsePositive and transportPositionIndex are left unchanged.
    /// </summary>
    protected void ResetTransportableAssetModel()
    {
        hasBeenCheckedIn = false;
        isInConveyorBeltSystem = false;
        hasEnteredConveyorBeltSystem = false;
        maxTierScanned = -1;
        hasBeenRevokedFromFlight = false;
        isInCargoBay = false;
        hasArrivedToCargoClaimArea = false;
        hasReachedDeadEnd = false;
        currentTargetObjectType = Enums.TransportableAssetTargetObjectType.BaggageBay;
        checkInDeskReferenceID = "";
        securityStationReferenceID = "";
        cargoBayReferenceID = "";
        cargoClaimAreaReferenceID = "";
        currentActionDescriptionList.Clear();
        pathValidated = false;
        pathFound = false;
        hasBeenDiverted = false;
        isMoving = false;
        currentVector2Path = null;
        targetIndex = 0;
    }

    public bool hasBeenCheckedIn;

    public bool isInConveyorBeltSystem;

    public bool hasEnteredConveyorBeltSystem;

    public bool falsePositive;

    /// <summary>
    /// -1 means not yet scanned; the controller stops scanning once this reaches 2.
    /// </summary>
    public int maxTierScanned = -1;

    public string checkInDeskReferenceID = "";

    public string securityStationReferenceID = "";

    public bool hasBeenRevokedFromFlight;

    public string cargoBayReferenceID = "";

    public bool isInCargoBay;

    public string cargoClaimAreaReferenceID = "";

    public bool hasArrivedToCargoClaimArea;

    public bool hasReachedDeadEnd;

    public Enums.TransportableAssetTargetObjectType currentTargetObjectType;

    /// <summary>
    /// On restore, only the first entry chooses the entry point.
    /// </summary>
    public List<Enums.TransportableAssetAction> currentActionDescriptionList;

    /// <summary>
    /// Read by SetNextActivity to choose which coroutine runs.
    /// </summary>
    public Enums.TransportableAssetAction assetAction;

    public bool pathValidated;

    public bool pathFound;

    public bool hasBeenDiverted;

    public bool isMoving;

    public Vector2[] currentVector2Path;

    /// <summary>
    /// Index of the slot on the holding trailer whose transform the asset follows.
    /// </summary>
    public int transportPositionIndex;

    public int targetIndex;
}
