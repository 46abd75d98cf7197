/*
 * Drives a trailer in a chain of trailers pulled by a vehicle or by another trailer, keeping its
 * state in a serializable TrailerModel. Each trailer holds at most one child, found by reference
 * ID through TrafficController, and most chain operations recurse from child to child: movement,
 * parking, attaching, counting, cargo loading and unloading, logos and materials. Initialize must
 * run before Launch, because Launch and the visual methods use the sprites, shadows and anchor
 * transforms that Initialize finds. Launch registers the trailer with FloorManager, which later
 * calls SwapIndex and ShowHide; RemoveSelf unsubscribes it and destroys the chain behind it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TrailerController : MonoBehaviour, IGameWorldClickHandler, ITransform, IPosition, IFloorPosition, IRotation,
    IComparable<TrailerController>, IMultipleFloorObject, IFloor, IMultipleFloorToggler, IIndexable, IShowOnFloor, ITrailerParent
{
    public TrailerModel TrailerModel;
    /// <summary>
    /// Set by RestoreTrailerFromSerialization so that Initialize keeps the restored model's ID,
    /// cargo list and links.
    /// </summary>
    public bool spawnedFromSerializer = false;

    /// <summary>
    /// Runs from 1 to the number of storage positions; see GetNextLoadingIndex.
    /// </summary>
    private int loadingCycleCounter;
    /// <summary>
    /// Drives ShouldShowOnFloor: an inside trailer shows only on its own floor.
    /// UpdateSpriteMaterials stops recursing at a child whose value already matches.
    /// </summary>
    public bool isInside;

    protected GameObject spriteTransform;
    private SpriteRenderer chassieSprite;
    private SpriteRenderer[] allSprites;
    private ShadowHandler[] shadows;

    public SpriteRenderer companyLogoSprite;

    private Transform rearTrailerAttachmentPosition;
    public Transform centerPosition;
    public Transform frontTrailerPosition;
    public Transform trailerResetPoint;
    private Transform interactionLoadingPosition;
    private Transform interactionUnloadingPosition;

    private Transform[] cargoStoragePositions;

    /// <summary>
    /// Resolved lazily from TrailerModel.attachedChildTrailerReferenceID by
    /// SetCurrentAttachedTrailer. Methods that skip that call, such as ParkSelf and UnparkSelf, see
    /// only a child that has already been resolved.
    /// </summary>
    private TrailerController currentAttachedTrailer;
    /// <summary>
    /// Gates the movement chain in NotifyMovement. AttachTrailer and ReattachTrailer set it, and
    /// RemoveAttachedTrailer clears it.
    /// </summary>
    private bool hasTrailerAttached;

    /// <summary>
    /// A separate link object between this trailer and its child. AttachLink creates it only when
    /// the child attaches by link.
    /// </summary>
    private GameObject currentTrailerLink;
    private Transform trailerLinkAttachmentTransform;
    /// <summary>
    /// Distance the trailer keeps behind its target before NotifyMovement moves it. Launch sets it
    /// per trailer type.
    /// </summary>
    public float trailerAttachmentDistance;

    private bool TrailerAttachesByLink
    {
        get { return currentTrailerLink != null; }
    }

    public string ReferenceID
    {
        get { return TrailerModel.referenceID; }
    }

    public Vector3 Position
    {
        get { return cachedTransform.position; }
        set { cachedTransform.position = value; }
    }

    public Vector3 FloorPosition
    {
        // The z component carries the floor number rather than depth.
        get { return new Vector3(Position.x, Position.y, Floor); }
        set
        {
            // Writes the whole vector, floor included in z, to the transform. The next line then
            // truncates z to set the floor, so 1.9 gives floor 1.
            Position = value;
            Floor = (int) value.z;
        }
    }

    public Quaternion Rotation
    {
        get { return Transform.rotation; }
    }

    public Enums.ObjectPoolType ObjectPoolType
    {
        get
        {
            // Only baggage carts and fuel tanks have a dedicated pool. Every other trailer type
            // maps to Unspecified.
            if (TrailerModel.trailerType == Enums.TrailerType.BaggageCart)
            {
                return Enums.ObjectPoolType.BaggageCart;
            }

            if (TrailerModel.trailerType == Enums.TrailerType.FuelTank)
            {
                return Enums.ObjectPoolType.FuelTankTrailer;
            }

            return Enums.ObjectPoolType.Unspecified;
        }
    }

    private Transform cachedTransform;

    public Transform Transform
    {
        get
        {
            if (cachedTransform == null)
            {
                cachedTransform = transform;
            }

            return cachedTransform;
        }
    }

    public Transform GetTransform
    {
        get { return Transform; }
    }

    public int Floor
    {
        get { return TrailerModel.floor; }
        set
        {
            // Returning early on an unchanged floor avoids a visibility refresh on every movement
            // tick, since NotifyMovement copies the floor down the chain each time.
            if (value == TrailerModel.floor)
            {
                return;
            }

            TrailerModel.floor = value;
            ShowHide(FloorManager.currentFloor);
        }
    }

    public ITrailerParent TrailerParent
    {
        get { return TrailerModel.TrailerParent; }
    }

    public IndexWrapper floorManagerIndex;

    #region Interface Requirements

    /// <summary>
    /// FloorManager calls this when it moves the entry. The index changes only if the array ID
    /// matches the one stored at subscription.
    /// </summary>
    public void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        if (floorManagerIndex.ArrayID == arrayHashCode)
        {
            floorManagerIndex.Index = newIndex;
        }
    }

    #endregion

    #region Variable Setup

    /// <summary>
    /// Creates a fresh model when none was assigned. The model generates new IDs only when the
    /// trailer was not restored from serialization.
    /// </summary>
    public virtual void Initialize()
    {
        if (TrailerModel == null)
        {
            TrailerModel = new TrailerModel();
        }

        TrailerModel.Initialize(spawnedFromSerializer);

        spriteTransform = Transform.Find("Sprite").gameObject;
        chassieSprite = spriteTransform.transform.Find("Chassie").GetComponent<SpriteRenderer>();
        shadows = Transform.GetComponentsInChildren<ShadowHandler>();
        allSprites = GetComponentsInChildren<SpriteRenderer>(true);

        rearTrailerAttachmentPosition = transform.Find("RearTrailerAttachmentPosition");
        // The CargoStoragePositions child doubles as the center position, and each of its children
        // becomes one cargo slot in child order.
        centerPosition = transform.Find("CargoStoragePositions");
        frontTrailerPosition = transform.Find("FrontTrailerPosition");
        trailerResetPoint = transform.Find("TrailerResetPosition");
        interactionLoadingPosition = transform.Find("InteractionLoadingPosition");
        interactionUnloadingPosition = transform.Find("InteractionUnloadingPosition");

        cargoStoragePositions = new Transform[centerPosition.childCount];
        for (int i = 0; i < cargoStoragePositions.Length; i++)
        {
            cargoStoragePositions[i] = centerPosition.GetChild(i);
        }
    }

    /// <summary>
    /// An empty reference ID means the model was never initialized, so the trailer stays inactive
    /// and unsubscribed.
    /// </summary>
    public virtual void Launch()
    {
        if (ReferenceID.Equals(""))
        {
            return;
        }

        gameObject.SetActive(true);

        // Keep the returned index, because SwapIndex and RemoveSelf identify this trailer by it.
        floorManagerIndex = FloorManager.Subscribe(this, true);
        ShowHide(FloorManager.currentFloor);

        SetSprite(TrailerModel.trailerSpriteIndex);

        EnableDisableTrailerShadows(true);

        // Other trailer types keep whatever attachment distance the component already holds.
        if (TrailerModel.trailerType == Enums.TrailerType.BaggageCart ||
            TrailerModel.trailerType == Enums.TrailerType.ULDCart)
        {
            trailerAttachmentDistance = 2.35f;
        }
        else if (TrailerModel.trailerType == Enums.TrailerType.FuelTank)
        {
            trailerAttachmentDistance = 3.5f;
        }

        // A trailer restored as parked is parked again without aligning its followers.
        if (TrailerModel.isParked)
        {
            ParkSelf(false);
        }
    }

    /// <summary>
    /// Removes the child chain first, depth first, so the trailer at the tail is torn down before
    /// the ones ahead of it. The link object is destroyed together with the child.
    /// </summary>
    public void RemoveSelf()
    {
        if (TrailerModel.hasAttachedChildTrailer)
        {
            SetCurrentAttachedTrailer();
            if (currentAttachedTrailer != null)
            {
                currentAttachedTrailer.RemoveSelf();
                Destroy(currentTrailerLink?.gameObject);
            }
        }

        FloorManager.UnSubscribe(floorManagerIndex);
        TrafficController.Instance.RemoveTrailerFromList(this);

        Destroy(gameObject);
    }

    #endregion

    #region Importing/Exporting

    /// <summary>
    /// Must run before Initialize so that spawnedFromSerializer is already true when the model
    /// initializes.
    /// </summary>
    public void RestoreTrailerFromSerialization(TrailerModel trailerModel)
    {
        TrailerModel = trailerModel;
        spawnedFromSerializer = true;

        Transform.position = TrailerModel.position;
        Transform.rotation = TrailerModel.rotation;
    }

    public void SetTrailerForSerialization()
    {
        TrailerModel.position = Transform.position;
        TrailerModel.rotation = Transform.rotation;
    }

    #endregion

    public bool DoesGameObjectExist()
    {
        // Relies on Unity's overloaded equality, which reports a destroyed component as equal to
        // null.
        return this != null;
    }

    public GameWorldClickData GetGameWorldClickData()
    {
        return new GameWorldClickData(Transform.position, TrailerModel.trailerHitboxes, Vector2.zero, 0f, false);
    }

    public bool CanClickOn(Enums.MouseClick mouseClick)
    {
        // The trailer is clickable only on floors where ShouldShowOnFloor would display it.
        return ShouldShowOnFloor(FloorManager.currentFloor);
    }

    #region Movement related

    /// <summary>
    /// Called each frame by whatever pulls this trailer. The trailer closes in only when it is
    /// farther than trailerAttachmentDistance from the target, but it always turns toward it, at
    /// five times the speed. It then pulls its link and its child the same way, so one call moves
    /// the whole chain.
    /// </summary>
    public void NotifyMovement(Transform targetTransform, float currentSpeed)
    {
        if (Vector2.Distance(targetTransform.position, transform.position) > trailerAttachmentDistance)
        {
            MovementManager.Move(Transform, targetTransform.position, currentSpeed);
        }

        MovementManager.RotateTowards(Transform, targetTransform.position, currentSpeed * 5f, false);

        if (hasTrailerAttached)
        {
            if (TrailerAttachesByLink)
            {
                // The link snaps to within 0.05 units of the rear attachment point and otherwise
                // stays put.
                if (Utils.GetDistance2D(rearTrailerAttachmentPosition.position, currentTrailerLink.transform.position) > 0.05f)
                {
                    MovementManager.Move(currentTrailerLink.transform,
                    rearTrailerAttachmentPosition.position, currentSpeed);
                }
                    
                MovementManager.RotateTowards(currentTrailerLink.transform, rearTrailerAttachmentPosition.position,
                    currentSpeed * 5f, false);
            }

            // A linked child follows the link's AttachmentPoint; an unlinked child follows this
            // trailer's rear attachment point.
            currentAttachedTrailer.NotifyMovement(TrailerAttachesByLink ? trailerLinkAttachmentTransform.transform : rearTrailerAttachmentPosition,
                currentSpeed);

            currentAttachedTrailer.Floor = Floor;
        }
    }

    /// <summary>
    /// Flattens z to 0 and parks each follower already resolved in currentAttachedTrailer. When
    /// alignTrailers is true, each level snaps its child into place before that child parks.
    /// </summary>
    public void ParkSelf(bool alignTrailers)
    {
        TrailerModel.isParked = true;

        transform.position = Utils.SetZ(transform.position, 0f);

        if (currentAttachedTrailer != null)
        {
            if (alignTrailers)
            {
                AlignTrailers();
            }

            currentAttachedTrailer.ParkSelf(alignTrailers);
        }
    }

    /// <summary>
    /// Places the child at trailerResetPoint with this trailer's heading, and the link at the rear
    /// attachment point. It recurses down the chain only when alignChildTrailers is true.
    /// </summary>
    public void AlignTrailers(bool alignChildTrailers = false)
    {
        SetCurrentAttachedTrailer();

        if (currentAttachedTrailer != null)
        {
            currentAttachedTrailer.transform.eulerAngles = transform.eulerAngles;
            currentAttachedTrailer.Position = trailerResetPoint.position;

            if (currentTrailerLink != null)
            {
                currentTrailerLink.transform.eulerAngles = rearTrailerAttachmentPosition.eulerAngles;
                currentTrailerLink.transform.position = rearTrailerAttachmentPosition.position;
            }

            if (alignChildTrailers)
            {
                currentAttachedTrailer.AlignTrailers(true);
            }
        }
    }

    public void UnparkSelf()
    {
        TrailerModel.isParked = false;

        if (currentAttachedTrailer != null)
        {
            currentAttachedTrailer.UnparkSelf();
        }
    }

    #endregion


    /// <summary>
    /// Keeps this trailer's current sprite index for the followers.
    /// </summary>
    public void AttachTrailer(Enums.TrailerType trailerType, int nbrOfTrailersToAttach, Color trailerColor)
    {
        AttachTrailer(trailerType, nbrOfTrailersToAttach, trailerColor, TrailerModel.trailerSpriteIndex);
    }

    /// <summary>
    /// Builds or reshapes a chain of nbrOfTrailersToAttach followers behind this trailer, one per
    /// recursion level. Example with a count of 3 and no child: this trailer spawns A and passes 2,
    /// A spawns B and passes 1, and B spawns C and passes 0. C then removes anything behind it,
    /// leaving exactly three followers. A count of 0 only updates this trailer's own ULD sprite.
    /// </summary>
    public void AttachTrailer(Enums.TrailerType trailerType, int nbrOfTrailersToAttach, Color trailerColor, int trailerSpriteIndex)
    {
        transform.position = Utils.SetZ(transform.position, 0f);

        if (nbrOfTrailersToAttach > 0)
        {
            SetCurrentAttachedTrailer();
            hasTrailerAttached = true;
            nbrOfTrailersToAttach--;

            SetColor(trailerColor);

            // An existing child of the right type is kept and the request passes on to it. The
            // three-argument overload keeps the child's own sprite index, apart from a ULD being
            // added.
            if (currentAttachedTrailer != null && currentAttachedTrailer.TrailerModel.trailerType == trailerType)
            {
                if (trailerType == Enums.TrailerType.ULDCart)
                {
                    if (trailerSpriteIndex == 1 && currentAttachedTrailer.TrailerModel.hasULDAttached == false)
                    {
                        currentAttachedTrailer.TrailerModel.hasULDAttached = true;
                        currentAttachedTrailer.SetSprite(trailerSpriteIndex);
                    }
                }

                currentAttachedTrailer.AttachTrailer(trailerType, nbrOfTrailersToAttach, trailerColor);
                return;
            }

            if (currentAttachedTrailer == null)
            {
                currentAttachedTrailer = TrafficController.Instance.SpawnTrailer(trailerType);
            }
            else
            {
                // An existing child of another type is converted in place instead of being
                // replaced.
                currentAttachedTrailer.TrailerModel.trailerType = trailerType;
            }

            TrailerModel.attachedChildTrailerReferenceID = currentAttachedTrailer.ReferenceID;
            TrailerModel.hasAttachedChildTrailer = true;
            if (trailerType == Enums.TrailerType.BaggageCart || trailerType == Enums.TrailerType.ULDCart)
            {
                currentAttachedTrailer.TrailerModel.attachesByLink = true;

                if (trailerType == Enums.TrailerType.ULDCart && trailerSpriteIndex == 1)
                {
                    currentAttachedTrailer.TrailerModel.hasULDAttached = true;
                }
                else
                {
                    currentAttachedTrailer.TrailerModel.hasULDAttached = false;
                }
            }
            currentAttachedTrailer.TrailerModel.connectionType = Enums.TrailerConnectionType.Trailer;
            currentAttachedTrailer.TrailerModel.parentObjectReferenceID = ReferenceID;
            currentAttachedTrailer.SetSprite(trailerSpriteIndex);
            currentAttachedTrailer.Position = trailerResetPoint.position;
            currentAttachedTrailer.transform.eulerAngles = trailerResetPoint.eulerAngles;

            currentAttachedTrailer.Floor = Floor;
            currentAttachedTrailer.isInside = true;

            // With no trailers left to attach, the new tail drops any followers it already had, so
            // the chain ends at the requested length.
            if (nbrOfTrailersToAttach > 0)
            {
                currentAttachedTrailer.AttachTrailer(trailerType, nbrOfTrailersToAttach, trailerColor, trailerSpriteIndex);
            }
            else if (currentAttachedTrailer != null)
            {
                currentAttachedTrailer.RemoveAttachedTrailer();
            }

            // Runs after the child's attachesByLink flag is set, because AttachLink checks that
            // flag.
            AttachLink();
        }
        else
        {
            if (trailerType == Enums.TrailerType.ULDCart)
            {
                if (trailerSpriteIndex == 1 && TrailerModel.hasULDAttached == false)
                {
                    TrailerModel.hasULDAttached = true;
                    SetSprite(trailerSpriteIndex);
                }
            }
        }
    }

    /// <summary>
    /// Called on a child to rebuild its link from its stored parent. With no resolvable parent, the
    /// whole chain from this trailer is removed.
    /// </summary>
    public void ReattachTrailer()
    {
        if (string.IsNullOrEmpty(ReferenceID))
        {
            return;
        }

        if (TrailerParent != null)
        {
            TrailerParent.ReattachTrailer(this);
        }
        else
        {
            RemoveAttachedTrailer();
            RemoveSelf();
        }
    }

    #region Composite Methods (Trailers attached to Trailers)

    /// <summary>
    /// Passes the occupation request up the chain until it reaches the root parent.
    /// </summary>
    public void IncreaseNodeOccupation(Enums.TrailerType trailerType)
    {
        if (TrailerParent != null)
        {
            TrailerParent.IncreaseNodeOccupation(trailerType);
        }
    }

    /// <summary>
    /// Destroys the child chain depth first and clears the child reference in the model, so
    /// SetCurrentAttachedTrailer will not resolve it again.
    /// </summary>
    public void RemoveAttachedTrailer()
    {
        if (TrailerModel.hasAttachedChildTrailer)
        {
            SetCurrentAttachedTrailer();

            if (currentAttachedTrailer != null)
            {
                currentAttachedTrailer.RemoveAttachedTrailer();

                TrafficController.Instance.RemoveTrailerFromList(currentAttachedTrailer);
                Destroy(currentAttachedTrailer.gameObject);

                TrailerModel.attachedChildTrailerReferenceID = "";
                TrailerModel.hasAttachedChildTrailer = false;
                currentAttachedTrailer = null;

                Destroy(currentTrailerLink?.gameObject);
                currentTrailerLink = null;
            }
        }

        // Cleared even when there was no child, which stops NotifyMovement from driving a
        // follower.
        hasTrailerAttached = false;
    }

    /// <summary>
    /// Parent-side re-link: it adopts the given trailer as child without changing the model's child
    /// reference ID.
    /// </summary>
    public void ReattachTrailer(TrailerController trailer)
    {
        hasTrailerAttached = true;

        currentAttachedTrailer = trailer;
        IncreaseNodeOccupation(trailer.TrailerModel.trailerType);

        AttachLink();
    }

    /// <summary>
    /// Counts this trailer and every follower, added to inputValue. Called with 0 on a trailer
    /// pulling two others, it returns 3.
    /// </summary>
    public int GetNbrOfAttachedTrailers(int inputValue)
    {
        inputValue++;

        if (TrailerModel.hasAttachedChildTrailer)
        {
            SetCurrentAttachedTrailer();

            if (currentAttachedTrailer != null)
            {
                return currentAttachedTrailer.GetNbrOfAttachedTrailers(inputValue);
            }
            
            return inputValue;
        }

        return inputValue;
    }

    /// <summary>
    /// Appends this trailer and then each follower in chain order, and returns the same list
    /// instance.
    /// </summary>
    public List<TrailerController> GetAttachedTrailers(List<TrailerController> attachedTrailers)
    {
        SetCurrentAttachedTrailer();

        attachedTrailers.Add(this);

        if (currentAttachedTrailer != null)
        {
            return currentAttachedTrailer.GetAttachedTrailers(attachedTrailers);
        }

        return attachedTrailers;
    }


    /// <summary>
    /// Adds each trailer's cargo count to inputValue from this trailer to the tail. With 3, 0 and 5
    /// assets along the chain and 0 passed in, it returns 8.
    /// </summary>
    public int GetNbrOfHauledAssets(int inputValue)
    {
        inputValue += TrailerModel.CargoCount;

        if (TrailerModel.hasAttachedChildTrailer)
        {
            SetCurrentAttachedTrailer();

            if (currentAttachedTrailer != null)
            {
                return currentAttachedTrailer.GetNbrOfHauledAssets(inputValue);
            }
            
            return inputValue;
        }

        return inputValue;
    }

    /// <summary>
    /// Only the parent holds the link, and only one is created. It starts at this trailer's
    /// position and NotifyMovement then pulls it into place.
    /// </summary>
    private void AttachLink()
    {
        if (currentAttachedTrailer.TrailerModel.attachesByLink && currentTrailerLink == null)
        {
            currentTrailerLink = Instantiate(SingletonNonDestroy<DataPlaceholderVehicles>.Instance.trailerLink);
            trailerLinkAttachmentTransform =  currentTrailerLink.transform.Find("AttachmentPoint");
            currentTrailerLink.transform.position = transform.position;
        }
    }
    #endregion

    #region Cargo related

    /// <summary>
    /// True as soon as any trailer from here to the tail holds cargo.
    /// </summary>
    public bool IsHaulingCargo()
    {
        if (TrailerModel.CargoCount > 0)
        {
            return true;
        }

        if (TrailerModel.hasAttachedChildTrailer)
        {
            SetCurrentAttachedTrailer();

            if (currentAttachedTrailer != null)
            {
                return currentAttachedTrailer.IsHaulingCargo();
            }
        }

        return false;
    }

    /// <summary>
    /// Only walks the chain. No trailer in it does any checking of its own.
    /// </summary>
    public void ChainValidateHauledCargo()
    {
        if (TrailerModel.hasAttachedChildTrailer)
        {
            SetCurrentAttachedTrailer();

            if (currentAttachedTrailer != null)
            {
                currentAttachedTrailer.ChainValidateHauledCargo();
            }
        }
    }

    public bool LoadingPossible()
    {
        return TrailerModel.CargoCount < TrailerModel.MaxNbrOfObjects;
    }

    /// <summary>
    /// Fills this trailer up to MaxNbrOfObjects, then hands the cargo to the child. A trailer
    /// without a child loads the cargo itself even past the limit. It returns false only when the
    /// model claims a child that cannot be resolved.
    /// </summary>
    public bool AttemptLoadCargo(TransportableAssetController cargo)
    {
        // Hiding happens before the capacity check, so cargo offered to a ULD trailer is hidden
        // even when a follower ends up taking it.
        if (TrailerModel.hasULDAttached)
        {
            cargo.BlockUnblockAssetRendering(true);
        }

        if (LoadingPossible())
        {
            LoadCargo(cargo);
            return true;
        }

        if (TrailerModel.hasAttachedChildTrailer)
        {
            SetCurrentAttachedTrailer();

            if (currentAttachedTrailer != null)
            {
                return currentAttachedTrailer.AttemptLoadCargo(cargo);
            }
        }
        else
        {
            LoadCargo(cargo);
            return true;
        }

        return false;
    }

    public bool UnloadingPossible()
    {
        return TrailerModel.CargoCount > 0;
    }

    /// <summary>
    /// Unloads from the front of the chain first, taking the last asset loaded onto each trailer.
    /// It returns null when every trailer is empty.
    /// </summary>
    public TransportableAssetController AttemptUnloadAsset()
    {
        if (UnloadingPossible())
        {
            return UnloadAsset();
        }

        if (TrailerModel.hasAttachedChildTrailer)
        {
            SetCurrentAttachedTrailer();

            if (currentAttachedTrailer != null)
            {
                return currentAttachedTrailer.AttemptUnloadAsset();
            }
        }

        return null;
    }

    private void LoadCargo(AssetController asset)
    {
        // Picks the next storage slot in round-robin order, so the slot depends on load order and
        // not on how many assets are already aboard.
        asset.GetModel<TransportableAssetModel>().transportPositionIndex = GetNextLoadingIndex();

        asset.SetHoldingParentReferenceID(ReferenceID);
        asset.AssetModel.isOnTrailer = true;

        (asset as TransportableAssetController)?.StartTransportAsset();

        // AddCargo ignores duplicates, so loading the same asset twice counts it once.
        TrailerModel.AddCargo(asset.ReferenceID);

        // A departing bag with no security tier scanned (maxTierScanned below 0) reports a rating
        // of 0.
        if (asset is BagController bagAtt && bagAtt.BagModel.travelDirection == Enums.TravelDirection.Departure)
        {
            if (bagAtt.BagModel.maxTierScanned < 0)
            {
                AirportRatingManager.Instance.ReportGenericRating(Enums.RatingType.CargoScannedSecurityTierIRating, 0);
            }
        }
    }

    private TransportableAssetController UnloadAsset()
    {
        // The reference leaves the list before the lookup, so an ID that no longer resolves to a
        // transportable asset is dropped and null is returned.
        string tempString = TrailerModel.RemoveLast();

        if (!string.IsNullOrEmpty(tempString))
        {
            if (AirportController.Instance.GetAssetByReferenceID(tempString) is TransportableAssetController
                assetController)
            {
                assetController.BlockUnblockAssetRendering(false);
                assetController.AssetModel.isBeingHandled = true;
                assetController.AssetModel.isOnTrailer = false;
                assetController.AssetModel.isOnAircraft = false;

                return assetController;
            }
        }

        return null;
    }

    /// <summary>
    /// Cycles through the slot indices 0 to N-1. With 4 storage positions, successive calls return
    /// 0, 1, 2, 3, 0 and so on.
    /// </summary>
    private int GetNextLoadingIndex()
    {
        loadingCycleCounter++;

        if (loadingCycleCounter > cargoStoragePositions.Length)
        {
            loadingCycleCounter = 1;
        }

        return loadingCycleCounter - 1;
    }

    public Transform GetTransportPositionByIndex(int index)
    {
        // Clamping keeps any out-of-range index on the first or last slot. With 4 slots, 7 maps to
        // slot 3.
        index = Utils.Clamp(index, 0, cargoStoragePositions.Length - 1);

        return cargoStoragePositions[index];
    }

    /// <summary>
    /// Returns the interaction point of the first trailer in the chain that can do the transfer.
    /// The override makes loading use the unloading point. When none can, it returns the transform
    /// of the last trailer reached.
    /// </summary>
    public Transform GetPresumptiveTransferPosition(Enums.TransitDirection transitDirection, bool overrideForStandTrailerPositioning)
    {
        if (transitDirection == Enums.TransitDirection.Loading && LoadingPossible())
        {
            return overrideForStandTrailerPositioning
                ? interactionUnloadingPosition
                : interactionLoadingPosition;
        }

        if (transitDirection == Enums.TransitDirection.Unloading && UnloadingPossible())
        {
            return interactionUnloadingPosition;
        }

        if (TrailerModel.hasAttachedChildTrailer)
        {
            SetCurrentAttachedTrailer();

            if (currentAttachedTrailer != null)
            {
                return currentAttachedTrailer.GetPresumptiveTransferPosition(transitDirection, overrideForStandTrailerPositioning);
            }

            return transform;
        }

        return Transform;
    }

    /// <summary>
    /// Removes the asset objects of loaded cargo, except assets in the conveyor belt system, which
    /// stay in the world. It then empties every reference list along the chain.
    /// </summary>
    public void ClearTrailer()
    {
        for (int i = 0; i < TrailerModel.currentlyLoadedObjectReferenceIDs.Count; i++)
        {
            if (AirportController.Instance.GetAssetByReferenceID(TrailerModel.currentlyLoadedObjectReferenceIDs[i]) is
                TransportableAssetController tempAsset)
            {
                if (!tempAsset.TransportableAssetModel.isInConveyorBeltSystem)
                {
                    tempAsset.RemoveSelf(false);
                }
            }
        }

        TrailerModel.ClearCargo();

        if (TrailerModel.hasAttachedChildTrailer)
        {
            SetCurrentAttachedTrailer();

            if (currentAttachedTrailer != null)
            {
                currentAttachedTrailer.ClearTrailer();
            }
        }
    }

    public void SetULDAttachmentStatus(bool status)
    {
        TrailerModel.hasULDAttached = status;
        // Sprite index 1 shows the cart with a ULD and 0 shows it without.
        SetSprite(status ? 1 : 0);
    }

    #endregion

    #region Trailer Parent Methods

    /// <summary>
    /// Resolves the child only when none is cached. A child that cannot be found clears the model's
    /// child link. So does a child that already names this trailer as its own child, which prevents
    /// endless recursion in the chain methods.
    /// </summary>
    private void SetCurrentAttachedTrailer()
    {
        if (currentAttachedTrailer == null)
        {
            currentAttachedTrailer = TrafficController.Instance.GetTrailerByReferenceID<TrailerController>(TrailerModel.attachedChildTrailerReferenceID);

            if (currentAttachedTrailer == null)
            {
                TrailerModel.attachedChildTrailerReferenceID = "";
                TrailerModel.hasAttachedChildTrailer = false;
                return;
            }

            if (currentAttachedTrailer.TrailerModel.hasAttachedChildTrailer &&
                currentAttachedTrailer.currentAttachedTrailer != null &&
                currentAttachedTrailer.currentAttachedTrailer == this)
            {
                TrailerModel.attachedChildTrailerReferenceID = "";
                TrailerModel.hasAttachedChildTrailer = false;
                currentAttachedTrailer = null;
            }
        }
    }

    #endregion

    #region Cosmetics

    public void SetCompanyLogo(Sprite companyLogoSprite)
    {
        if(this.companyLogoSprite != null)
        {
            this.companyLogoSprite.sprite = companyLogoSprite;
        }

        SetCurrentAttachedTrailer();

        currentAttachedTrailer?.SetCompanyLogo(companyLogoSprite);
    }

    public void ResetCompanyLogo()
    {
        if (companyLogoSprite != null)
        {
            companyLogoSprite.sprite = null;
        }

        SetCurrentAttachedTrailer();

        currentAttachedTrailer?.ResetCompanyLogo();
    }

    /// <summary>
    /// Base trailers ignore color. Subclasses may override this.
    /// </summary>
    public virtual void SetColor(Color color) {}

    public void SetSprite(int spriteIndex = 0)
    {
        // The index is stored even before Initialize has found the chassis, so a later call or a
        // save keeps it.
        TrailerModel.trailerSpriteIndex = spriteIndex;

        if (chassieSprite != null)
        {
            chassieSprite.sprite = SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetBaggageCartSprite(TrailerModel.trailerType,
                TrailerModel.trailerSpriteIndex);

            for (int i = 0; i < shadows.Length; i++)
            {
                // Shadows copy the chassis sprite so their outline matches the new look.
                shadows[i]?.SetShadowSprite(chassieSprite.sprite);
            }
        }
    }

    /// <summary>
    /// Marks each loaded asset inside or outside. Refreshing their floor visibility is optional, so
    /// ForceSpriteMaterials can skip it.
    /// </summary>
    private void SetAllAssetInsideStatus(bool isInside, bool toggleFloorUpdate)
    {
        for (int i = 0; i < TrailerModel.currentlyLoadedObjectReferenceIDs.Count; i++)
        {
            AssetController tempAsset =
                AirportController.Instance.GetAssetByReferenceID(TrailerModel.currentlyLoadedObjectReferenceIDs[i]);

            if (tempAsset != null)
            {
                tempAsset.AssetModel.isInside = isInside;

                if (toggleFloorUpdate)
                {
                    tempAsset.ShowHide(FloorManager.currentFloor);
                }
            }
        }
    }

    protected virtual void SetMaterial(Material material)
    {
        for (int i = 0; i < allSprites.Length; i++)
        {
            // Sprites tagged KeepMaterial keep their own material through inside and outside
            // changes.
            if (allSprites[i].gameObject.CompareTag("KeepMaterial"))
            {
                continue;
            }

            allSprites[i].material = material;
        }
    }

    protected void EnableDisableTrailerShadows(bool status)
    {
        for (int i = 0; i < shadows.Length; i++)
        {
            ShadowHandler currentShadow = shadows[i];
            Utils.AttemptEnableDisableGameObject(currentShadow.gameObject, status);

            if (status)
            {
                // Enabled shadows are reset to a fixed offset of 0.15 before they are activated.
                currentShadow.SetShadowDistance(.15f);
                currentShadow.ActivateShadow(false, true);
            }
        }
    }

    /// <summary>
    /// Applies the material and the inside state to this trailer and its cargo, then refreshes
    /// visibility. Recursion stops at the first child already in the requested state, and the link
    /// material changes only when the recursion continues.
    /// </summary>
    public void UpdateSpriteMaterials(Material materialToSet, bool isInside)
    {
        this.isInside = isInside;
        SetMaterial(materialToSet);

        SetAllAssetInsideStatus(isInside, true);
        ShowHide(FloorManager.currentFloor);

        SetCurrentAttachedTrailer();
        if (currentAttachedTrailer != null && currentAttachedTrailer.isInside != isInside)
        {
            currentAttachedTrailer.UpdateSpriteMaterials(materialToSet, isInside);

            if (TrailerAttachesByLink)
            {
                currentTrailerLink.GetComponent<SpriteRenderer>().material = materialToSet;
            }
        }
    }

    /// <summary>
    /// Applies the change to every trailer down the chain even when isInside is unchanged, and
    /// doesn't refresh floor visibility of the trailers or their cargo.
    /// </summary>
    public void ForceSpriteMaterials(Material materialToSet, bool isInside)
    {
        this.isInside = isInside;
        SetMaterial(materialToSet);

        SetAllAssetInsideStatus(isInside, false);

        if (TrailerModel.hasAttachedChildTrailer)
        {
            SetCurrentAttachedTrailer();

            if (currentAttachedTrailer != null)
            {
                currentAttachedTrailer.ForceSpriteMaterials(materialToSet, isInside);

                if (TrailerAttachesByLink)
                {
                    currentTrailerLink.GetComponent<SpriteRenderer>().material = materialToSet;
                }
            }
        }
    }

    #endregion

    public int CompareTo(TrailerController other)
    {
        // Compares reference IDs for equality only: equal IDs give 0 and any other pair gives 1.
        return !other.ReferenceID.Equals(ReferenceID) ? 1 : 0;
    }

    public void ShowHide(int floor)
    {
        Utils.AttemptEnableDisableGameObject(spriteTransform, ShouldShowOnFloor(floor));
        // The link is shown or hidden together with the trailer that owns it.
        Utils.AttemptEnableDisableGameObject(currentTrailerLink?.gameObject, ShouldShowOnFloor(floor));
    }

    /// <summary>
    /// An inside trailer shows only on its own floor. An outside trailer shows on every floor from
    /// 0 up when it is itself on floor 0 or above. Viewing a negative floor shows only trailers on
    /// that exact floor. For example, an outside trailer on floor 0 shows when floor 2 is viewed
    /// but not when floor -1 is viewed.
    /// </summary>
    public bool ShouldShowOnFloor(int floor)
    {
        if (isInside)
        {
            return Floor == floor;
        }

        if (floor < 0)
        {
            return Floor == floor;
        }

        return floor >= 0 && Floor >= 0;
    }
}
