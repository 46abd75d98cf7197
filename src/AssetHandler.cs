/*
 * Tracks which assets a carrier owns and which it physically carries, and keeps the carried ones
 * posed against the carrier every frame. Each of four carry slots (right hand, left hand, front,
 * back) keeps a reference ID, a resolved controller, a boolean flag and an entry in carriedAssets,
 * and pickup, put-down and clear operations must update all four together. After deserialization
 * only the IDs are set, so StartCarryAllSerializedAssets resolves them through the
 * AirportController singleton, restores the slots and then carries owned assets not yet checked
 * in. CarryAsset then repositions carried items from the carrier's pose, and the remaining methods
 * query slots or pass visibility, floor and transition state to every carried asset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System;

[Serializable]
public class AssetHandler
{
    #region Public Members

    /// <summary>
    /// Reference IDs of owned assets, kept in step with ownedAssetsList by AddOwnedAsset and
    /// RemoveOwnedAsset; AddAllOwnedAssets resolves these IDs into controllers.
    /// </summary>
    public List<string> ownedAssetsReferenceList;
    public List<AssetController> ownedAssetsList;

    /// <summary>
    /// Per-slot reference IDs; an empty string means the slot is empty.
    /// IsCarryingAssetByReferenceID and PutDownAsset find the slot by matching against these IDs,
    /// not against the controllers.
    /// </summary>
    public string carriedAssetRightHandReferenceID = "";
    public string carriedAssetLeftHandReferenceID = "";
    public string carriedAssetBackReferenceID = "";
    public string carriedAssetFrontReferenceID = "";

    /// <summary>
    /// Controllers resolved for each slot; they stay null until StartCarryAllSerializedAssets or
    /// StartCarryAsset fills them.
    /// </summary>
    public AssetController carriedAssetRightHand;
    public AssetController carriedAssetLeftHand;
    public AssetController carriedAssetBack;
    public AssetController carriedAssetFront;

    /// <summary>
    /// One entry per slot in the order 0 right hand, 1 left hand, 2 front, 3 back, matching the
    /// indices passed to CarrySingleAsset and cleared in PutDownAsset, so every loop over this
    /// array visits slots in that order.
    /// </summary>
    public AssetController[] carriedAssets = new AssetController[4];

    /// <summary>
    /// Slot flags; CarryAsset, ActivateDeactivateCarriedAssets and CarriedAssetsCount read these
    /// rather than carriedAssets, so a flag must be cleared whenever its controller is cleared.
    /// </summary>
    public bool isCarryingAssetRightHand;
    public bool isCarryingAssetLeftHand;
    public bool isCarryingAssetBack;
    public bool isCarryingAssetFront;

    /// <summary>
    /// While false, CarryAsset leaves carried items where they are; within this class only
    /// StartCarryAsset writes it, setting it back to true.
    /// </summary>
    public bool shouldUpdatePosition = true;
    #endregion
    #region Private Members
    /// <summary>
    /// Fixed quaternion combined with the carrier's rotation to get the orientation given to items
    /// that are offset from the carrier.
    /// </summary>
    private Quaternion newRotation = new Quaternion(0, 0, 0, 0.5f);
    /// <summary>
    /// Scratch values shared by CarryAsset, the position helpers and SetAssetInFront; each call
    /// writes them before reading them, so no value is meant to carry over between calls.
    /// </summary>
    Quaternion rotation;
    Vector3 newRot;
    #endregion
    #region Lists
    /// <summary>
    /// Reused by every GetPossibleCarryingPositions call so no new list is allocated per query.
    /// </summary>
    readonly List<Enums.AssetCarryType> tempAssetCarryingTypeList = new List<Enums.AssetCarryType>();
    #endregion
    #region Properties

    /// <summary>
    /// Number of raised slot flags, from 0 to 4; it counts flags, not non-null entries of
    /// carriedAssets.
    /// </summary>
    public int CarriedAssetsCount
    {
        get
        {
            int count = 0;
            if (isCarryingAssetBack)
                count++;
            if (isCarryingAssetFront)
                count++;
            if (isCarryingAssetLeftHand)
                count++;
            if (isCarryingAssetRightHand)
                count++;
            return count;
        }
    }
    #endregion
    #region Constructors
    /// <summary>
    /// Starts with empty owned lists and all slots empty.
    /// </summary>
    public AssetHandler() 
    {
        ownedAssetsReferenceList = new List<string>();
        ownedAssetsList = new List<AssetController>();
    }

    /// <summary>
    /// Used when restoring saved state: it stores the given list itself and the four slot IDs, but
    /// leaves controllers, flags and carriedAssets empty until StartCarryAllSerializedAssets
    /// resolves them.
    /// </summary>
    public AssetHandler(List<string> ownedAssetsReferenceList, string carriedAssetRightHandReferenceID, string carriedAssetLeftHandReferenceID, string carriedAssetBackReferenceID, string carriedAssetFrontReferenceID)
    {
        this.ownedAssetsReferenceList = ownedAssetsReferenceList;
        this.carriedAssetRightHandReferenceID = carriedAssetRightHandReferenceID;
        this.carriedAssetLeftHandReferenceID = carriedAssetLeftHandReferenceID;
        this.carriedAssetBackReferenceID = carriedAssetBackReferenceID;
        this.carriedAssetFrontReferenceID = carriedAssetFrontReferenceID;
        ownedAssetsList = new List<AssetController>();
    }
    #endregion

    #region Methods
    #region Owned Assets
    /// <summary>
    /// Resolves each saved owned ID through the AirportController singleton; IDs with no live asset
    /// are skipped and stay in the reference list.
    /// </summary>
    public void AddAllOwnedAssets()
    {
        for(int i = 0; i < ownedAssetsReferenceList.Count; ++i)
        {
            var assetFound = Singleton<AirportController>.Instance.GetAssetByReferenceID(ownedAssetsReferenceList[i]);

            if (assetFound != null)
                AddOwnedAsset(assetFound);
        }
    }

    /// <summary>
    /// Adds to each list only if not already present, so calling it again for the same asset leaves
    /// both lists unchanged.
    /// </summary>
    public void AddOwnedAsset(AssetController asset)
    {
        if (ownedAssetsReferenceList.Contains(asset.ReferenceID) == false)
            ownedAssetsReferenceList.Add(asset.ReferenceID);

        if (ownedAssetsList.Contains(asset) == false)
            ownedAssetsList.Add(asset);
    }
    #endregion
    #region Carried Assets
    /// <summary>
    /// Places each carried item from the carrier's position and rotation. It returns early when
    /// updates are paused or every slot flag is false, and picks a pose method per slot depending
    /// on whether instanced rendering is on.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void CarryAsset(Vector3 personPosition, Quaternion personRotation)
    {
        if (shouldUpdatePosition == false)
            return;

        if (!isCarryingAssetRightHand && !isCarryingAssetLeftHand && !isCarryingAssetBack && !isCarryingAssetFront)
            return;

        // With instanced rendering, hand items other than ToolController and the back item simply
        // copy the carrier's pose and get a targetOffset, leaving the offset to the renderer;
        // tools and the front item get an explicit rotation and position instead.
        if(AssetRenderManager.renderUsingInstancingStatic == true)
        {
            // A non-tool item takes the carrier's pose with the right-hand carry offset; a
            // ToolController falls to the else branch, which computes its rotation and position
            // here.
            if (isCarryingAssetRightHand)
            {
                // if right hand if rendered with renderer then new render method will not work it will be applied to renderer's object to move it
                if (AssetRenderManager.renderUsingInstancingStatic == true && (carriedAssetRightHand is ToolController) == false) 
                {
                    // Dont need other calculation while carrying
                    carriedAssetRightHand.moveData.Position = personPosition;
                    carriedAssetRightHand.moveData.rotation = personRotation;
                    carriedAssetRightHand.targetOffset = Utils.vectorCarryRight;
                }
                else
                {
                    // The combined rotation goes to the tool, and its position is pushed 0.3 units
                    // against the rotated up vector, opposite to the left hand, which adds along
                    // it.
                    Utils.MultiplyQuaterions(ref rotation, ref personRotation, ref newRotation);
                    carriedAssetRightHand.moveData.rotation.eulerAngles = rotation.eulerAngles;
                    CalculateAssetPosSubtract(carriedAssetRightHand.moveData, personPosition, personRotation, Utils.vectorUp, 0.3f);
                }
            }

            // Mirrors the right-hand case with the left-hand offset vector, and for tools adds
            // rather than subtracts the rotated up vector.
            if (isCarryingAssetLeftHand)
            {
                // if left hand if rendered with renderer then new render method will not work it will be applied to renderer's object to move it
                if (AssetRenderManager.renderUsingInstancingStatic == true && (carriedAssetLeftHand is ToolController) == false)
                {
                    // Dont need other calculation while carrying
                    carriedAssetLeftHand.moveData.Position = personPosition;
                    carriedAssetLeftHand.moveData.rotation = personRotation;
                    carriedAssetLeftHand.targetOffset = Utils.vectorCarryLeft;
                }
                else
                {
                    Utils.MultiplyQuaterions(ref rotation, ref personRotation, ref newRotation);
                    carriedAssetLeftHand.moveData.rotation.eulerAngles = rotation.eulerAngles;
                    CalculateAssetPosAdd(carriedAssetLeftHand.moveData, personPosition, personRotation, Utils.vectorUp, 0.3f);
                }
            }

            // Back items share the carrier's exact pose with no offset in the instanced path.
            if (isCarryingAssetBack)
            {
                carriedAssetBack.moveData.Position = personPosition;
                carriedAssetBack.moveData.rotation = personRotation;
                carriedAssetBack.targetOffset = Vector3.zero;
            }

            // The front item is always placed explicitly, 0.3 units against the rotated left
            // vector, regardless of its type.
            if (isCarryingAssetFront)
            {
                Utils.MultiplyQuaterions(ref rotation, ref personRotation, ref newRotation);
                carriedAssetFront.moveData.rotation.eulerAngles = rotation.eulerAngles;
                CalculateAssetPosSubtract(carriedAssetFront.moveData, personPosition, personRotation, Utils.vectorLeft, 0.3f);
            }
        }
        else
        {
            // Without instancing the combined rotation is computed once and reused for every slot,
            // since it depends only on the carrier's rotation.
            Utils.MultiplyQuaterions(ref rotation, ref personRotation, ref newRotation);

            if (isCarryingAssetRightHand)
            {
                carriedAssetRightHand.moveData.rotation.eulerAngles = rotation.eulerAngles;
                CalculateAssetPosSubtract(carriedAssetRightHand.moveData, personPosition, personRotation, Utils.vectorUp, 0.3f);
            }

            if (isCarryingAssetLeftHand)
            {
                carriedAssetLeftHand.moveData.rotation.eulerAngles = rotation.eulerAngles;
                CalculateAssetPosAdd(carriedAssetLeftHand.moveData, personPosition, personRotation, Utils.vectorUp, 0.3f);
            }

            if (isCarryingAssetBack)
            {
                carriedAssetBack.moveData.rotation.eulerAngles = rotation.eulerAngles;
                // The back item sits only 0.05 units along the rotated left vector, much closer
                // than the 0.3 used by the other slots.
                CalculateAssetPosAdd(carriedAssetBack.moveData, personPosition, personRotation, Utils.vectorLeft, 0.05f);
            }

            if (isCarryingAssetFront)
            {
                carriedAssetFront.moveData.rotation.eulerAngles = rotation.eulerAngles;
                CalculateAssetPosSubtract(carriedAssetFront.moveData, personPosition, personRotation, Utils.vectorLeft, 0.3f);
            }
        }
    }

    /// <summary>
    /// Offsets the item by distance along the rotated vector in x and y. For example, if the
    /// carrier is at (10, 5) and the rotated vector comes out as (0, 1, 0) with distance 0.3, the
    /// item lands at (10, 5.3).
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    void CalculateAssetPosAdd(MoveData md, Vector3 position, Quaternion rotation, Vector3 vector, float distance)
    {
        Utils.MultiplyQuaterionWithVector(ref newRot, ref rotation, ref vector);
        md.position.x = position.x + newRot.x * distance;
        md.position.y = position.y + newRot.y * distance;
        // Depth comes from the item's own ZValue, not from the carrier, so only x and y follow the
        // carrier.
        md.position.z = md.ZValue;
    }

    /// <summary>
    /// Same as CalculateAssetPosAdd but on the opposite side: with the carrier at (10, 5), a
    /// rotated vector of (0, 1, 0) and distance 0.3, the item lands at (10, 4.7).
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    void CalculateAssetPosSubtract(MoveData md, Vector3 position, Quaternion rotation, Vector3 vector, float distance)
    {
        Utils.MultiplyQuaterionWithVector(ref newRot, ref rotation, ref vector);
        md.position.x = position.x - newRot.x * distance;
        md.position.y = position.y - newRot.y * distance;
        md.position.z = md.ZValue;
    }
    #endregion

    #region Start Carry Functions
    /// <summary>
    /// Restores carried state after loading: each non-empty slot ID is resolved, the controller is
    /// stored in its slot field before StartCarryAsset runs, and the item is shown or hidden per
    /// shouldRender. Slots whose ID resolves to nothing keep their ID but no controller.
    /// </summary>
    public void StartCarryAllSerializedAssets(string parentReferenceID, MoveData parentMoveData, bool shouldRender)
    {
        if (string.IsNullOrEmpty(carriedAssetRightHandReferenceID) == false)
        {
            carriedAssetRightHand = Singleton<AirportController>.Instance.GetAssetByReferenceID(carriedAssetRightHandReferenceID);
            if (carriedAssetRightHand != null)
            {
                StartCarryAsset(carriedAssetRightHand, parentReferenceID, carriedAssetRightHand.Floor);
                carriedAssetRightHand.HideShowAsset(shouldRender);
            }
        }

        if (string.IsNullOrEmpty(carriedAssetLeftHandReferenceID) == false)
        {
            carriedAssetLeftHand = Singleton<AirportController>.Instance.GetAssetByReferenceID(carriedAssetLeftHandReferenceID);
            if (carriedAssetLeftHand != null)
            {
                StartCarryAsset(carriedAssetLeftHand, parentReferenceID, carriedAssetLeftHand.Floor);
                carriedAssetLeftHand.HideShowAsset(shouldRender);
            }
        }

        if (string.IsNullOrEmpty(carriedAssetFrontReferenceID) == false)
        {
            carriedAssetFront = Singleton<AirportController>.Instance.GetAssetByReferenceID(carriedAssetFrontReferenceID);
            if (carriedAssetFront != null)
            {
                StartCarryAsset(carriedAssetFront, parentReferenceID, carriedAssetFront.Floor);
                carriedAssetFront.HideShowAsset(shouldRender);
            }
        }

        if (string.IsNullOrEmpty(carriedAssetBackReferenceID) == false)
        {
            carriedAssetBack = Singleton<AirportController>.Instance.GetAssetByReferenceID(carriedAssetBackReferenceID);
            if (carriedAssetBack != null)
            {
                StartCarryAsset(carriedAssetBack, parentReferenceID, carriedAssetBack.Floor);
                carriedAssetBack.HideShowAsset(shouldRender);
            }
        }

        // Order matters: duplicates are cleared after slots are restored, owned controllers are
        // resolved next, and only then can non-checked-in owned assets be carried.
        CorrectDuplicateCarriedAssets();
        AddAllOwnedAssets();
        StartCarryAllNonCheckedInAssets(parentReferenceID, parentMoveData);
    }

    /// <summary>
    /// Every owned asset that has not been checked in is carried by its own carry type; ones
    /// already in a slot are recognized by ID and only re-marked as picked up.
    /// </summary>
    public void StartCarryAllNonCheckedInAssets(string parentReferenceID, MoveData parentMoveData)
    {
        // Iterates over a copy because StartCarryAsset can call RemoveOwnedAsset, which changes
        // ownedAssetsList during the loop.
        var ownedAssets = ownedAssetsList.ToArray();
        for (int i = 0; i < ownedAssets.Length; i++)
        {
            var tempAsset = ownedAssets[i];
            if (tempAsset != null && tempAsset.GetModel<TransportableAssetModel>().hasBeenCheckedIn == false)
                StartCarryAsset(tempAsset, parentReferenceID, tempAsset.Floor);
        }
    }

    /// <summary>
    /// Uses the asset's model carry type to choose the slot; a null asset returns false.
    /// </summary>
    public bool StartCarryAsset(AssetController asset, string parentReferenceID, int floor)
    {
        if (asset == null)
            return false;

        return StartCarryAsset(asset, parentReferenceID, asset.AssetModel.carryType, floor);
    }

    /// <summary>
    /// Returns true when the asset ends up carried. A null asset or one with an empty ID returns
    /// false with no change.
    /// </summary>
    public bool StartCarryAsset(AssetController asset, string parentReferenceID, Enums.AssetCarryType carryType, int floor)
    {
        if (asset == null || asset.ReferenceID.Equals(""))
            return false;

        // If the ID already sits in a slot, that slot's flag and array entry are restored from its
        // controller field and the slot choice is skipped; this is how
        // StartCarryAllSerializedAssets re-enters slots whose controllers it has just set.
        if (IsCarryingAssetByReferenceID(asset.ReferenceID, true) == false)
        {
            bool canCarry = false;
            switch (carryType)
            {
                case Enums.AssetCarryType.RightHand:
                    if (isCarryingAssetRightHand == false)
                         canCarry = CarrySingleAsset(asset, ref carriedAssetRightHand, ref carriedAssetRightHandReferenceID, ref isCarryingAssetRightHand, 0, floor);
                    break;
                case Enums.AssetCarryType.LeftHand:
                    if (isCarryingAssetLeftHand == false)
                         canCarry = CarrySingleAsset(asset, ref carriedAssetLeftHand, ref carriedAssetLeftHandReferenceID, ref isCarryingAssetLeftHand, 1, floor);
                    break;
                // A 50% roll tries the right hand first if it is free; otherwise the left, then
                // the right. With the right hand full, even a winning roll falls to the left
                // branch, and with both hands full canCarry stays false.
                case Enums.AssetCarryType.AnyHand:
                    if (Utils.ChanceOccured(0.5f) && isCarryingAssetRightHand == false) // if chane occurred try to fill right hand first if not fill left hand
                         canCarry = CarrySingleAsset(asset, ref carriedAssetRightHand, ref carriedAssetRightHandReferenceID, ref isCarryingAssetRightHand, 0, floor);
                    else if (isCarryingAssetLeftHand == false)
                         canCarry = CarrySingleAsset(asset, ref carriedAssetLeftHand, ref carriedAssetLeftHandReferenceID, ref isCarryingAssetLeftHand, 1, floor);
                    else if (isCarryingAssetRightHand == false)
                         canCarry = CarrySingleAsset(asset, ref carriedAssetRightHand, ref carriedAssetRightHandReferenceID, ref isCarryingAssetRightHand, 0, floor);
                    break;
                case Enums.AssetCarryType.Front:
                    if (isCarryingAssetFront == false)
                         canCarry = CarrySingleAsset(asset, ref carriedAssetFront, ref carriedAssetFrontReferenceID, ref isCarryingAssetFront, 2, floor);
                    break;
                case Enums.AssetCarryType.Back:
                    if (isCarryingAssetBack == false)
                         canCarry = CarrySingleAsset(asset, ref carriedAssetBack, ref carriedAssetBackReferenceID, ref isCarryingAssetBack, 3, floor);
                    break;
                // An unlisted carry type leaves canCarry false, so the asset goes down the failure
                // path below.
                default:
                    break;
            }

            // When no slot could take the asset, it is dropped from the owned lists and asked to
            // remove itself, and the caller gets false.
            if (canCarry == false)
            {
                RemoveOwnedAsset(asset);
                asset.RemoveSelf(false);
                return false;
            }
        }

        // Reached both for fresh pickups and for already-carried IDs: the asset is marked as
        // picked up by the parent, position updates resume, and its selection highlight and moving
        // connection line are removed.
        asset.SetAssetAsPickedUp(parentReferenceID);
        shouldUpdatePosition = true;

        Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighter(asset.Reference);

        Singleton<ConnectionLineController>.Instance.DestroyMovingConnectionLineByAnchoredTransform(asset);

        return true;
    }

    /// <summary>
    /// Fills all four pieces of slot state through the refs and the array index, stops the asset's
    /// own movement and moves it to the carrier's floor; it has no failing case and returns true.
    /// </summary>
    private bool CarrySingleAsset(AssetController asset, ref AssetController assetToSet, ref string referenceToSet, ref bool boolToSet, int index, int floor)
    {
        referenceToSet = asset.ReferenceID;
        assetToSet = asset;
        assetToSet.DeActivateMovement();

        boolToSet = true;
        carriedAssets[index] = assetToSet;

        asset.Floor = floor;

        return true;
    }
    #endregion

    /// <summary>
    /// For each occupied slot, showing first re-poses the carried items at the activation pose,
    /// then pauses the item while hidden and unpauses it while shown.
    /// </summary>
    public void ShowHideCarriedAssets(bool value, Vector3 activationPosition, Quaternion activationRotation)
    {
        for (int i = 0; i < carriedAssets.Length; i++)
        {
            if (carriedAssets[i] != null)
            {
                if (value == true)
                    CarryAsset(activationPosition, activationRotation);

                carriedAssets[i].AssetModel.isPaused = !value;
                carriedAssets[i].HideShowAsset(value);
            }
        }
    }

    /// <summary>
    /// Turns hand and back items round by subtracting a random 160 to 200 degrees from the z angle
    /// of the combined rotation; the front item keeps its orientation.
    /// </summary>
    public void SetAssetInFront(Quaternion personRotation)
    {
        Utils.MultiplyQuaterions(ref rotation, ref personRotation, ref newRotation);
        var rot = rotation.eulerAngles;
        Vector3 turnbackAngle = new Vector3(rot.x, rot.y, rot.z - Utils.RandomRangeF(160f, 200f));

        if (isCarryingAssetRightHand || isCarryingAssetLeftHand || isCarryingAssetBack)
        {
            if (isCarryingAssetRightHand)
                carriedAssetRightHand.moveData.rotation.eulerAngles = turnbackAngle;

            if (isCarryingAssetLeftHand)
                carriedAssetLeftHand.moveData.rotation.eulerAngles = turnbackAngle;

            if (isCarryingAssetBack)
            {
                carriedAssetBack.moveData.rotation.eulerAngles = turnbackAngle;
                // Also sets the back item's depth reference to -0.05.
                carriedAssetBack.moveData.zValueReference = -0.05f;
            }
        }
    }
    #region Interactions (Takeout)
    /// <summary>
    /// Passes the interaction factor to the front item as a GoodsController; nothing happens when
    /// no front item is carried.
    /// </summary>
    public void Interact(int interactionFactor)
    {
        if(isCarryingAssetFront)
        {
            var goods = carriedAssetFront as GoodsController;
            goods.UseGoods(interactionFactor);
        }
    }

    /// <summary>
    /// True only when a front item is carried and, read as a GoodsController, it is not depleted.
    /// </summary>
    public bool IsAvailable()
    {
        return isCarryingAssetFront && !(carriedAssetFront as GoodsController).IsDepleted();
    }

    /// <summary>
    /// Unspecified matches every carried item. This overload leaves slot clearing to the asset's
    /// own PutDownAsset.
    /// </summary>
    public void PutDownAsset(Enums.DeliveryContentType contentType, Vector3 putDownPosition)
    {
        for (int i = 0; i < carriedAssets.Length; i++)
            if(carriedAssets[i] != null && (carriedAssets[i].AssetModel.contentType == contentType || contentType == Enums.DeliveryContentType.Unspecified))
                PutDownAsset(carriedAssets[i].ReferenceID, putDownPosition);
    }

    /// <summary>
    /// Looks the asset up by ID and lets it put itself down; an unknown ID does nothing.
    /// </summary>
    public void PutDownAsset(string assetReferenceID, Vector3 putDownPosition)
    {
        var assetFound = Singleton<AirportController>.Instance.GetAssetByReferenceID(assetReferenceID);
        if (assetFound != null)
            assetFound.PutDownAsset(putDownPosition);
    }

    /// <summary>
    /// Releases each carried item whose content type matches, or all of them for Unspecified.
    /// Clearing entries of carriedAssets inside the loop is fine because each index is read once
    /// before it is cleared.
    /// </summary>
    public void PutDownAsset(Enums.DeliveryContentType contentType, bool abandonAsset, bool destroyAsset, Vector3 putDownPosition)
    {
        for (int i = 0; i < carriedAssets.Length; i++)
            if (carriedAssets[i] != null && (carriedAssets[i].AssetModel.contentType == contentType || contentType == Enums.DeliveryContentType.Unspecified))
                PutDownAsset(carriedAssets[i], abandonAsset, destroyAsset, putDownPosition);
    }

    /// <summary>
    /// Same as the content-type overload, matching on container type instead.
    /// </summary>
    public void PutDownAsset(Enums.DeliveryContainerType containerType, bool abandonAsset, bool destroyAsset, Vector3 putDownPosition)
    {
        for (int i = 0; i < carriedAssets.Length; i++)
            if (carriedAssets[i] != null && (carriedAssets[i].AssetModel.containerType == containerType || containerType == Enums.DeliveryContainerType.Unspecified))
                PutDownAsset(carriedAssets[i], abandonAsset, destroyAsset, putDownPosition);
    }

    /// <summary>
    /// Resolves the ID and defers to the controller overload, which also handles an ID that
    /// resolves to null.
    /// </summary>
    public void PutDownAsset(string assetReferenceID, bool abandonAsset, bool destroyAsset, Vector3 putDownPosition)
    {
        var assetFound = Singleton<AirportController>.Instance.GetAssetByReferenceID(assetReferenceID);
        PutDownAsset(assetFound, abandonAsset, destroyAsset, putDownPosition);
    }

    /// <summary>
    /// Clears every slot whose ID matches the asset, then optionally drops ownership, releases the
    /// asset at the given position and optionally removes it.
    /// </summary>
    public void PutDownAsset(AssetController asset, bool abandonAsset, bool destroyAsset, Vector3 putDownPosition)
    {
        // A null asset leaves all slots untouched; RemoveOwnedAsset ignores null, so nothing
        // changes.
        if (asset == null)
        {
            RemoveOwnedAsset(asset);
            return;
        }

        // Each slot is checked separately, so an ID held in more than one slot is cleared from all
        // of them.
        if (asset.ReferenceID.Equals(carriedAssetRightHandReferenceID))
        {
            carriedAssetRightHandReferenceID = "";
            carriedAssetRightHand = null;
            isCarryingAssetRightHand = false;
            carriedAssets[0] = null;
        }

        if (asset.ReferenceID.Equals(carriedAssetLeftHandReferenceID))
        {
            carriedAssetLeftHandReferenceID = "";
            carriedAssetLeftHand = null;
            isCarryingAssetLeftHand = false;
            carriedAssets[1] = null;
        }

        if (asset.ReferenceID.Equals(carriedAssetFrontReferenceID))
        {
            carriedAssetFrontReferenceID = "";
            carriedAssetFront = null;
            isCarryingAssetFront = false;
            carriedAssets[2] = null;
        }

        if (asset.ReferenceID.Equals(carriedAssetBackReferenceID))
        {
            carriedAssetBackReferenceID = "";
            carriedAssetBack = null;
            isCarryingAssetBack = false;
            carriedAssets[3] = null;
        }

        // Only abandoning ends ownership; a plain put-down keeps the asset in the owned lists so
        // it can be picked up again.
        if (abandonAsset == true)
            RemoveOwnedAsset(asset);

        // The abandon flag is passed on to the asset as well.
        asset.ReleaseAsset(putDownPosition, abandonAsset);

        // Removal happens after release, so the asset is released at the position before it is
        // removed.
        if (destroyAsset == true)
            asset.RemoveSelf(false);
    }
    #endregion
    /// <summary>
    /// Like ShowHideCarriedAssets but driven by slot flags, re-posing items once before showing
    /// them and not touching the pause state.
    /// </summary>
    public void ActivateDeactivateCarriedAssets(bool value, Vector3 activationPosition, Quaternion activationRotation)
    {
        if (value == true)
            CarryAsset(activationPosition, activationRotation);

        if (isCarryingAssetRightHand)
            carriedAssetRightHand.HideShowAsset(value);

        if (isCarryingAssetLeftHand)
            carriedAssetLeftHand.HideShowAsset(value);

        if (isCarryingAssetFront)
            carriedAssetFront.HideShowAsset(value);

        if (isCarryingAssetBack)
            carriedAssetBack.HideShowAsset(value);
    }

    /// <summary>
    /// Keeps the right hand and clears the left-hand ID, controller and flag when both hands hold
    /// the same ID; carriedAssets[1] is left as it is.
    /// </summary>
    public void CorrectDuplicateCarriedAssets() // if bag is carried from back to to hand it will be duplicated
    {
        if (carriedAssetLeftHandReferenceID.Equals(carriedAssetRightHandReferenceID))
        {
            carriedAssetLeftHand = null;
            carriedAssetLeftHandReferenceID = "";
            isCarryingAssetLeftHand = false;
        }
    }

    /// <summary>
    /// Abandons and removes each carried item at its current position, then resets every slot
    /// field, including IDs or flags that had no array entry.
    /// </summary>
    public void ClearAllCarriedAssets()
    {
        // Each PutDownAsset call clears the entries it matches, so later indices are read before
        // being cleared.
        for (int i = 0; i < carriedAssets.Length; i++)
        {
            if (carriedAssets[i] != null)
                PutDownAsset(carriedAssets[i], true, true, carriedAssets[i].Position);
        }

        // Reset unconditionally, so slots whose ID or flag outlived their array entry end up empty
        // too.
        carriedAssetRightHandReferenceID = "";
        carriedAssetLeftHandReferenceID = "";
        carriedAssetFrontReferenceID = "";
        carriedAssetBackReferenceID = "";

        carriedAssetRightHand = null;
        carriedAssetLeftHand = null;
        carriedAssetFront = null;
        carriedAssetBack = null;

        isCarryingAssetRightHand = false;
        isCarryingAssetLeftHand = false;
        isCarryingAssetFront = false;
        isCarryingAssetBack = false;

        for (int i = 0; i < carriedAssets.Length; ++i)
            carriedAssets[i] = null;
    }

    /// <summary>
    /// Clears each owned asset's parent ID before removing it, then empties both owned lists.
    /// </summary>
    public void DestroyAllOwnedAssets()
    {
        // Works on a copy so any change to ownedAssetsList during the loop does not disturb the
        // enumeration.
        var ownedAssets = ownedAssetsList.ToArray();
        foreach (AssetController asset in ownedAssets)
        {
            if (asset != null)
            {
                asset.SetOwningParentReferenceID("");
                asset.RemoveSelf(false);
            }
        }

        ownedAssetsList.Clear();
        ownedAssetsReferenceList.Clear();
    }

    /// <summary>
    /// Removes owned bags that are not being handled by the owner or anyone else and are not on a
    /// trailer.
    /// </summary>
    public void DestroyUnclaimedBaggage()
    {
        var ownedAssets = ownedAssetsList.ToArray();
        foreach (AssetController asset in ownedAssets)
        {
            if (asset is BagController bag && bag != null && !bag.BagModel.isBeingHandledByOwner && !bag.BagModel.isBeingHandled && !bag.BagModel.isOnTrailer)
            {
                // Only bags that are not in a slot are dropped from the owned lists; every
                // matching bag is still asked to remove itself.
                if (IsCarryingAssetByReferenceID(bag.ReferenceID, false) == false)
                    RemoveOwnedAsset(bag);
                bag.RemoveSelf(false);
            }
        }
    }

    /// <summary>
    /// Removes the asset's ID and controller from both owned lists; null is ignored.
    /// </summary>
    public void RemoveOwnedAsset(AssetController asset)
    {
        if (asset != null)
        {
            ownedAssetsReferenceList.Remove(asset.ReferenceID);
            ownedAssetsList.Remove(asset);
        }
    }

    /// <summary>
    /// Returns true when the ID is in any slot, checking right, left, back and front in that order
    /// and stopping at the first match. With setValue, the matched slot's flag is raised and its
    /// array entry is refilled from the slot's controller field.
    /// </summary>
    public bool IsCarryingAssetByReferenceID(string assetReferenceID, bool setValue)
    {
        // An empty ID returns false before comparison, so it never matches the empty IDs of vacant
        // slots.
        if (assetReferenceID.Equals(""))
            return false;

        if (assetReferenceID.Equals(carriedAssetRightHandReferenceID))
        {
            if (setValue)
            {
                isCarryingAssetRightHand = true;
                carriedAssets[0] = carriedAssetRightHand;
            }
            return true;
        }

        if (assetReferenceID.Equals(carriedAssetLeftHandReferenceID))
        {
            if (setValue)
            {
                isCarryingAssetLeftHand = true;
                carriedAssets[1] = carriedAssetLeftHand;
            }
            return true;
        }

        if (assetReferenceID.Equals(carriedAssetBackReferenceID))
        {
            if (setValue)
            {
                isCarryingAssetBack = true;
                carriedAssets[3] = carriedAssetBack;
            }
            return true;
        }

        if (assetReferenceID.Equals(carriedAssetFrontReferenceID))
        {
            if (setValue)
            {
                isCarryingAssetFront = true;
                carriedAssets[2] = carriedAssetFront;
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// When all four array entries are null, a full clear resets IDs and flags that may still claim
    /// a carried item.
    /// </summary>
    public void VerifyCarriedAssets()
    {
        int nullRefCount = 0;
        for (int i = 0; i < carriedAssets.Length; i++)
            if (carriedAssets[i] == null)
                nullRefCount++;

        if (nullRefCount == carriedAssets.Length)
            ClearAllCarriedAssets();
    }

    /// <summary>
    /// True when the left hand, right hand or back is free; the front slot is not considered.
    /// </summary>
    public bool CanCarryAsset()
    {
        return !isCarryingAssetLeftHand || !isCarryingAssetRightHand || !isCarryingAssetBack;
    }

    /// <summary>
    /// Checks the model of each non-null slot; Unspecified matches any carried item.
    /// </summary>
    public bool IsCarryingAsset(Enums.DeliveryContentType contentType)
    {
        for (int i = 0; i < carriedAssets.Length; i++)
        {
            if (carriedAssets[i] != null) 
            {
                if (carriedAssets[i].GetModel<AssetModel>().contentType == contentType || contentType == Enums.DeliveryContentType.Unspecified)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The type pattern skips null entries; Unspecified again matches any carried item.
    /// </summary>
    public bool IsCarryingAsset(Enums.DeliveryContainerType containerType)
    {
        for (int i = 0; i < carriedAssets.Length; i++)
        {
            if (carriedAssets[i] is AssetController carriedAsset)
            {
                if (carriedAsset.AssetModel.containerType == containerType || containerType == Enums.DeliveryContainerType.Unspecified)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only items that are carry-on baggage whose bag model type is ShoppingBag count.
    /// </summary>
    public bool IsCarryingShoppingBag()
    {
        for (int i = 0; i < carriedAssets.Length; i++)
        {
            if (carriedAssets[i] != null && carriedAssets[i].AssetModel.containerType == Enums.DeliveryContainerType.CarryOnBaggage && carriedAssets[i].GetModel<BagModel>().bagModelType == Enums.BagModelType.ShoppingBag)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Only TransportableAssetController items with hasBeenCheckedIn set count.
    /// </summary>
    public bool IsCarryingCheckedInAsset()
    {
        for (int i = 0; i < carriedAssets.Length; i++)
        {
            if (carriedAssets[i] is TransportableAssetController && carriedAssets[i].GetModel<TransportableAssetModel>().hasBeenCheckedIn == true)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the shared list, which the next call clears and refills, so callers must copy it if
    /// they keep it.
    /// </summary>
    public List<Enums.AssetCarryType> GetPossibleCarryingPositions()
    {
        tempAssetCarryingTypeList.Clear();
        // With both hands free, AnyHand, RightHand and LeftHand are all offered; otherwise only
        // the free hand. For example, right hand full and back and front free gives LeftHand,
        // Back, Front.
        if (!isCarryingAssetRightHand && !isCarryingAssetLeftHand)
        {
            tempAssetCarryingTypeList.Add(Enums.AssetCarryType.AnyHand);
            tempAssetCarryingTypeList.Add(Enums.AssetCarryType.RightHand);
            tempAssetCarryingTypeList.Add(Enums.AssetCarryType.LeftHand);
        }
        else
        {
            if (!isCarryingAssetRightHand)
                tempAssetCarryingTypeList.Add(Enums.AssetCarryType.RightHand);
            if (!isCarryingAssetLeftHand)
                tempAssetCarryingTypeList.Add(Enums.AssetCarryType.LeftHand);
        }
        if (!isCarryingAssetBack)
            tempAssetCarryingTypeList.Add(Enums.AssetCarryType.Back);
        if (!isCarryingAssetFront)
            tempAssetCarryingTypeList.Add(Enums.AssetCarryType.Front);
        return tempAssetCarryingTypeList;
    }

    /// <summary>
    /// Returns the first occupied slot, in array order, whose container type matches or any
    /// occupied slot for Unspecified.
    /// </summary>
    public T GetCarriedAssetByContainer<T>(Enums.DeliveryContainerType containerType = Enums.DeliveryContainerType.Unspecified) where T : AssetController
    {
        for (int i = 0; i < carriedAssets.Length; i++)
        {
            if(carriedAssets[i] != null)
            {
                // The first match is returned cast with as, so an item that is not a T yields null
                // and later slots are not searched.
                if (containerType == Enums.DeliveryContainerType.Unspecified || carriedAssets[i].AssetModel.containerType == containerType)
                    return carriedAssets[i] as T;
            }
        }
        return null;
    }

    /// <summary>
    /// Builds a new list of IDs of owned assets for which IsCarriedByOwner is false; null entries
    /// are skipped.
    /// </summary>
    public List<string> GetOwnedNonCarriedAssetReferenceIDs()
    {
        List<string> nonCarriedAssetReferenceIDList = new List<string>();
        for (int i = 0; i < ownedAssetsList.Count; i++)
        {
            AssetController asset = ownedAssetsList[i];
            if (asset != null && asset.IsCarriedByOwner() == false)
                nonCarriedAssetReferenceIDList.Add(asset.ReferenceID);
        }
        return nonCarriedAssetReferenceIDList;
    }

    /// <summary>
    /// Asks each carried item to update its visibility for the given floor.
    /// </summary>
    public void ShowHide(int floor)
    {
        for (int i = 0; i < carriedAssets.Length; ++i)
            if (carriedAssets[i] != null)
                carriedAssets[i].ShowHide(floor);
    }

    /// <summary>
    /// Sets each carried item's inside flag, then refreshes its visibility against the current
    /// floor so the new flag takes effect at once.
    /// </summary>
    public void SetAssetRenderStatus(bool isInside)
    {
        for (int i = 0; i < carriedAssets.Length; ++i)
        {
            if (carriedAssets[i] != null)
            {
                carriedAssets[i].AssetModel.isInside = isInside;
                carriedAssets[i].ShowHide(FloorManager.currentFloor);
            }
        }
    }

    /// <summary>
    /// Moves every carried item to the given floor.
    /// </summary>
    public void SetAssetFloor(int floor)
    {
        for (int i = 0; i < carriedAssets.Length; ++i)
            if (carriedAssets[i] != null)
                carriedAssets[i].Floor = floor;
    }

    /// <summary>
    /// Marks every carried item as transitioning or not.
    /// </summary>
    public void SetTransitionStatus(bool status)
    {
        for (int i = 0; i < carriedAssets.Length; ++i)
            if (carriedAssets[i] != null)
                carriedAssets[i].isTransitioning = status;
    }

    /// <summary>
    /// Sets the floor every carried item is transitioning to.
    /// </summary>
    public void SetTransitionFloor(int floor)
    {
        for (int i = 0; i < carriedAssets.Length; ++i)
            if (carriedAssets[i] != null)
                carriedAssets[i].transitioningFloor = floor;
    }

    /// <summary>
    /// Shows or hides every carried item without re-posing or pausing it.
    /// </summary>
    public void ToggleAssets(bool value)
    {
        for (int i = 0; i < carriedAssets.Length; ++i)
            if (carriedAssets[i] != null)
                carriedAssets[i].HideShowAsset(value);
    }
    #endregion
}
