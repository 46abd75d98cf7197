/*
 * Holds the serializable state of one trailer: identity, pose, type, floor, sprite, parent and
 * child links, and the ordered list of reference IDs of loaded cargo. The cargo list works as a
 * stack without duplicates: AddCargo appends new IDs and RemoveLast pops the newest. TrailerParent
 * turns the stored parent ID into a live vehicle or trailer, depending on the connection type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TrailerModel
{
    public string referenceID = "";
    public Vector3 position;
    public Quaternion rotation;
    public Enums.TrailerType trailerType;

    /// <summary>
    /// Load order matters: RemoveLast always takes the newest entry.
    /// </summary>
    public List<string> currentlyLoadedObjectReferenceIDs;

    public bool hasULDAttached;

    public bool attachesByLink;

    public Enums.TrailerConnectionType connectionType;
    public string parentObjectReferenceID;

    public bool hasAttachedChildTrailer;
    public string attachedChildTrailerReferenceID;

    public bool isParked;

    public int floor;

    public int trailerSpriteIndex;

    public Vector2[] trailerHitboxes;

    #region Cargo Getters

    public int CargoCount
    {
        get { return currentlyLoadedObjectReferenceIDs.Count; }
    }

    public int MaxNbrOfObjects
    {
        // Fixed capacity used by LoadingPossible.
        get { return 40; }
    }

    #endregion

    /// <summary>
    /// The connection type chooses the lookup. An unknown type, or an ID that no controller holds,
    /// gives null.
    /// </summary>
    public ITrailerParent TrailerParent
    {
        get
        {
            if (connectionType == Enums.TrailerConnectionType.Vehicle)
            {
                return TrafficController.Instance.GetVehicleByReferenceID<ServiceVehicleController>(
                    parentObjectReferenceID);
            }

            if (connectionType == Enums.TrailerConnectionType.Trailer)
            {
                return TrafficController.Instance.GetTrailerByReferenceID<TrailerController>(parentObjectReferenceID);
            }

            return null;
        }
    }

    /// <summary>
    /// A restored model keeps its stored ID, cargo and links. A new one gets a fresh GUID, an empty
    /// cargo list, a vehicle connection with no parent, and no child.
    /// </summary>
    public void Initialize(bool spawnedFromSerializer)
    {
        if (!spawnedFromSerializer)
        {
            referenceID = Guid.NewGuid().ToString();

            currentlyLoadedObjectReferenceIDs = new List<string>();

            connectionType = Enums.TrailerConnectionType.Vehicle;
            parentObjectReferenceID = "";

            attachedChildTrailerReferenceID = "";
            hasAttachedChildTrailer = false;
        }
    }

    #region Cargo

    public void AddCargo(string reference)
    {
        // Skipping duplicates keeps CargoCount equal to the number of distinct assets aboard.
        if (!currentlyLoadedObjectReferenceIDs.Contains(reference))
        {
            currentlyLoadedObjectReferenceIDs.Add(reference);
        }
    }

    private void RemoveCargo(string reference)
    {
        currentlyLoadedObjectReferenceIDs.Remove(reference);
    }

    public string RemoveLast()
    {
        int count = CargoCount;

        if (count == 0)
        {
            return null;
        }

        // Removing by value deletes the first match. Because AddCargo admits no duplicates, that
        // match is this last entry.
        var referenceToPopOff = currentlyLoadedObjectReferenceIDs[count - 1];
        RemoveCargo(referenceToPopOff);
        
        return referenceToPopOff;
    }

    public void ClearCargo()
    {
        currentlyLoadedObjectReferenceIDs.Clear();
    }

    #endregion
}
