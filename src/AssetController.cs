/*
 * Runs one world asset, keeping its AssetModel (floor, render flags, ownership, saved transform)
 * in step with a MoveData that holds the live position, rotation and motion. Subclasses create
 * their model and then call Initialize. Launch then subscribes the asset to movement and to
 * FloorManager, ResetAsset undoes those subscriptions, and RemoveSelf also deregisters the asset
 * before destroying it. Visibility flows through ShowHide, which checks blockRender and isPaused
 * before ShouldShowOnFloor. Pickup, put-down and release move the asset between a holding parent
 * and an owning parent by reference ID.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class AssetController : MonoBehaviour, IGameWorldClickHandler, IComparable<AssetController>, ITransform, ICameraFollowable, IMultipleFloorObject
{
    [Header("--- Asset Controller ---")]
    public AssetModel AssetModel;
    public Vector2[] assetHitBoxes;

    public MoveData moveData;
    public Vector3 targetOffset;

    public bool isTransitioning;
    public int transitioningFloor;

    /// <summary>
    /// Slot returned by FloorManager.Subscribe. SwapIndex keeps it current, and ResetAsset hands it
    /// back when unsubscribing.
    /// </summary>
    public IndexWrapper floorManagerIndex;

    public IndexWrapper airportControllerIndex;
    bool isLaunched;

    public Reference Reference
    {
        get { return AssetModel.Reference; }
    }

    public string ReferenceID
    {
        get { return AssetModel.ReferenceID; }
    }

    public byte[] ReferenceBytes
    {
        get { return AssetModel.ReferenceBytes; }
    }

    public Vector3 Position
    {
        get { return moveData.position; }
        set { moveData.Position = value; }
    }

    public Vector3 FloorPosition
    {
        get { return new Vector3(Position.x, Position.y, Floor); }
        set
        {
            Position = value;
            // The cast truncates, so a z of 2.7 stores floor 2. The Floor setter acts only when
            // this differs from the current floor.
            Floor = (int)value.z;
        }
    }

    public Quaternion Rotation
    {
        get { return moveData.rotation; }
        set { moveData.rotation = value; }
    }

    public int Floor
    {
        get { return AssetModel.floor; }
        set
        {
            // Unchanged values are skipped. A real change re-evaluates visibility for the floor
            // being viewed and moves the MoveData z to match.
            if (AssetModel.floor != value)
            {
                AssetModel.floor = value;
                ShowHide(FloorManager.currentFloor);
                moveData.SetZ(Floor);
            }
        }
    }

    public virtual void Initialize()
    {
        assetHitBoxes = new Vector2[1]
        {
            new Vector2 (0.75f, 0.75f)
        };

            // Subclasses assign AssetModel before calling this, so only the hit box and a new
            // MoveData are set here.
            moveData = new MoveData();
    }

    public virtual void Launch()
    {
        isLaunched = true;

        Utils.AttemptEnableDisableGameObject(gameObject, true);

        moveData.SubscribeToMovement();

        floorManagerIndex = FloorManager.Subscribe(this, true);

        moveData.SetZ(Floor);

        PassengerController passengerController = Singleton<AirportController>.Instance.GetPersonByReferenceID<PassengerController>(AssetModel.owningParentReferenceID);

        // If the owning passenger is paused, the asset starts hidden and its stored model position
        // is set to (-5000, -5000). If no passenger is found, nothing changes.
        if (passengerController != null && passengerController.PersonModel.isPaused)
        {
            AssetModel.shouldRender = false;
            AssetModel.position = new Vector3(-5000, -5000);
        }
    }

    public void ResetAsset()
    {
        // The isLaunched guard makes a repeated reset, or a reset before Launch, do nothing
        // instead of unsubscribing twice.
        if (isLaunched)
        {
            moveData.UnSubscribeFromMovement();

            FloorManager.UnSubscribe(floorManagerIndex);

            Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighter(Reference);

            isLaunched = false;
        }
    }

    #region MODEL
    public T GetModel<T>() where T : AssetModel
    {
        return AssetModel as T;
    }
    #endregion

    public bool DoesGameObjectExist()
    {
        return this != null;
    }

    #region CLICKABLE OBJECT IMPLEMENTATION
    public GameWorldClickData GetGameWorldClickData()
    {
        return new GameWorldClickData(moveData.position, assetHitBoxes, Vector2.zero, 0f, false);
    }

    public bool CanClickOn(Enums.MouseClick mouseClick)
    {
        // Clicks are accepted only when the asset would show on the floor currently viewed,
        // whatever the mouse button.
        return ShouldShowOnFloor(FloorManager.currentFloor);
    }
    #endregion

    #region INDEX MANAGEMENT
    public void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        // The array ID decides which stored slot moved. An ID that matches neither slot leaves
        // both unchanged.
        if (floorManagerIndex.ArrayID == arrayHashCode)
        {
            floorManagerIndex.Index = newIndex;
        }
        else if (airportControllerIndex.ArrayID == arrayHashCode)
        {
            airportControllerIndex.Index = newIndex;
        }
    }
    #endregion

    #region MOVE
    protected IEnumerator GoToPositionDirect(Vector3 targetPosition)
    {
        moveData.SetTarget(targetPosition, true);

        ActivateMovement(true);

        // The loop never changes distanceToTarget itself. It ends only when movement through
        // moveData brings the asset within acceptedTargetDistance, and then it snaps the asset
        // exactly onto the target and stops movement.
        while (true)
        {
            if (moveData.distanceToTarget <= AssetModel.acceptedTargetDistance)
            {
                moveData.Position = targetPosition;
                DeActivateMovement();
                yield break;
            }

            yield return null;
        }
    }

    public void ActivateMovement(bool useTargetRotation)
    {
        moveData.shouldMove = true;
        moveData.useTargetRotation = useTargetRotation;
    }

    public void DeActivateMovement()
    {
        moveData.shouldMove = false;
    }
    #endregion

    #region CLAIM MANAGEMENT
    public bool IsCarryingPossible(List<Enums.AssetCarryType> requestedCarryingTypes)
    {
        // An AnyHand asset fits a request for either hand alone, so a request of [LeftHand]
        // returns true. A Back asset against [LeftHand] falls through to the exact check and
        // returns false.
        if (AssetModel.carryType == Enums.AssetCarryType.AnyHand && !requestedCarryingTypes.Contains(Enums.AssetCarryType.AnyHand))
        {
            if (requestedCarryingTypes.Contains(Enums.AssetCarryType.RightHand) || requestedCarryingTypes.Contains(Enums.AssetCarryType.LeftHand))
            {
                return true;
            }
        }

        return requestedCarryingTypes.Contains(AssetModel.carryType);
    }

    public void ClaimAsset(string personReferenceID)
    {
        AssetModel.isClaimed = true;

        SetOwningParentReferenceID(personReferenceID);
    }

    public void BlockUnblockAssetRendering(bool value)
    {
        AssetModel.blockRender = value;

        ShowHide(FloorManager.currentFloor);
    }

    public void HideShowAsset(bool value)
    {
        // blockRender overrides everything. Hiding only clears shouldRender, while showing also
        // lifts isPaused and recomputes visibility.
        if (AssetModel.blockRender)
        {
            AssetModel.shouldRender = false;

            return;
        }
        else if (!value)
        {
            AssetModel.shouldRender = value;

            return;
        }

        AssetModel.isPaused = false;

        ShowHide(FloorManager.currentFloor);
    }

    public virtual void SetAssetAsPickedUp(string holdingParentReferenceID)
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);

        HideShowAsset(true);

        // Halts any GoToPositionDirect or delivery coroutine, so a held asset is not also steered
        // toward a target.
        StopAllCoroutines();

        AssetModel.isBeingHandled = true;

        DeActivateMovement();

        // holdingParentReferenceID must not be null, because Equals is called on it.
        AssetModel.isBeingHandledByOwner = (holdingParentReferenceID.Equals(AssetModel.owningParentReferenceID));

        SetHoldingParentReferenceID(holdingParentReferenceID);
    }

    public void PutDownAsset(Vector3 putDownPosition)
    {
        AssetModel.isBeingHandled = false;

        AssetModel.isBeingHandledByOwner = false;

        DeActivateMovement();

        SetHoldingParentReferenceID("");

        Position = putDownPosition;
    }

    public void ReleaseAsset(Vector3 putDownPosition, bool abandonAsset)
    {
        // This is computed before PutDownAsset clears the holding ID, since owner and holder can
        // no longer be compared afterwards. Only an abandoned asset held by its owner loses its
        // owner.
        bool heldByOwner = abandonAsset && AssetModel.owningParentReferenceID.Equals(AssetModel.holdingParentReferenceID);

        if (AssetModel.isBeingHandled)
        {
            PutDownAsset(putDownPosition);
        }

        if (abandonAsset)
        {
            AssetModel.isClaimed = false;

            if (heldByOwner)
            {
                SetOwningParentReferenceID("");
            }

            SetHoldingParentReferenceID("");
        }
    }

    public void SetOwningParentReferenceID(string referenceID)
    {
        AssetModel.owningParentReferenceID = referenceID;
    }

    public void SetHoldingParentReferenceID(string referenceID)
    {
        AssetModel.holdingParentReferenceID = referenceID;
    }

    public bool IsCarriedByOwner()
    {
        // An empty holding ID never equals a non-empty owner ID, so an owned asset that nobody
        // holds returns false.
        return AssetModel.holdingParentReferenceID.Equals(AssetModel.owningParentReferenceID);
    }
    #endregion

    #region REMOVAL
    public virtual void RemoveSelf(bool performRatingEvaluation = false)
    {
        // The check relies on Unity's overloaded equality, which skips coroutine shutdown on a
        // destroyed component. Deregistration and ResetAsset still run before the object is
        // destroyed.
        if (this != null) StopAllCoroutines();

        Singleton<AirportController>.Instance.RemoveFromAssetList(this);

        Singleton<SelectionController>.Instance.RemoveClickableObjectFromList(this);

        Singleton<NotificationController>.Instance.RemoveAllInvestigatableObjectNotifications(ReferenceBytes);

        ResetAsset();

        GameObject.Destroy(gameObject);
    }
    #endregion

    #region SERIALIZATION
    public void RestoreAssetFromSerializer(AssetModel am)
    {
        AssetModel = am;

        AssetModel.spawnedFromSerializer = true;

        // The reference field is not serialized, so it is rebuilt from the saved ID before the
        // asset registers with AirportController.
        AssetModel.Reference = new Reference(am.referenceID);

        Singleton<AirportController>.Instance.AddAssetToList(this);

        // Copies the saved values into MoveData, which SetPositionAndRotation reads back into the
        // model before saving.
        RestorePositionAndRotation(am.position, am.rotation);
    }

    public void SetPositionAndRotation()
    {
        AssetModel.position = Position;
        AssetModel.rotation = Rotation;
    }

    protected void RestorePositionAndRotation(Vector3 position, Quaternion rotation)
    {
        Position = position;
        Rotation = rotation;
    }
    #endregion

    public void SetColor(Color color)
    {
        AssetModel.assetColor = color;
    }

    public int CompareTo(AssetController other)
    {
        // Returns 0 for matching reference IDs and 1 otherwise, so it separates same from
        // different rather than ranking assets.
        if (other.ReferenceID.Equals(ReferenceID))
        {
            return 0;
        }

        return 1;
    }

    #region THINK
    public void Think(string logMessage)
    {
    }
    #endregion

    #region MULTIPLE FLOOR
    public void ShowHide(int floor)
    {
        if (AssetModel.blockRender || AssetModel.isPaused)
        {
            AssetModel.shouldRender = false;

            return;
        }
        
        AssetModel.shouldRender = ShouldShowOnFloor(floor);
    }

    public bool ShouldShowOnFloor(int floor)
    {
        // An outdoor asset on a non-negative floor shows on every non-negative floor: on floor 0
        // it shows while floor 2 is viewed but not while floor -1 is viewed. A transitioning asset
        // shows on its own floor and on transitioningFloor. Any other asset shows only on its own
        // floor.
        if (!AssetModel.isInside && Floor >= 0)
        {
            return (floor >= 0);
        }
        else if (isTransitioning)
        {
            return (floor == Floor || floor == transitioningFloor);
        }
        else
        {
            return (floor == Floor);
        }
    }
    #endregion
}
