/// <summary>
/// Serializable data for one asset: identity, owner and holder reference IDs, delivery contents,
/// saved transform and floor, render and handling flags, and visual choices. Fields marked
/// NonSerialized, including the cached Reference, start at their defaults after loading, so
/// Initialize rebuilds the Reference either as a new one or from the saved referenceID.
/// </summary>
[System.Serializable]
public class AssetModel
{
    [System.NonSerialized] public Reference reference;

    [UnityEngine.Header("--- Asset Model ---")]
    public string referenceID = "";
    public string owningParentReferenceID = "";
    public string holdingParentReferenceID = "";
    public string destinationObjectReferenceID = "";

    public Enums.DeliveryContainerType containerType;
    public Enums.DeliveryContentType contentType;
    public int threatLevel;

    public UnityEngine.Vector3 position;
    public UnityEngine.Quaternion rotation;
    public int floor;

    [System.NonSerialized] public bool spawnedFromSerializer;

    [System.NonSerialized] public bool shouldRender;
    public bool blockRender;
    public Enums.TravelDirection travelDirection;
    public bool isPaused;

    public bool isClaimed;
    public bool isBeingHandled;
    public bool isBeingHandledByOwner;

    public bool isOverground;

    public bool isInside;

    public Enums.AssetCarryType carryType;
    public bool isOnTrailer;
    public bool isOnAircraft;

    public int meshIndex;
    public int textureType;

    [System.NonSerialized] public float acceptedTargetDistance;

    public UnityEngine.Vector3 target;

    public int assetIndex;

    public UnityEngine.Vector4 assetColor;

    public bool IsCarried
    {
        // Put-down and release write an empty holder ID, which reads as not carried.
        get { return !System.String.IsNullOrEmpty(holdingParentReferenceID); }
    }

    public Reference Reference
    {
        get
        {
            // The Reference is built lazily from referenceID, and the resulting ID is written back
            // so the two stay in step. The setter keeps them in step too.
            if (reference == null)
            {
                reference = new Reference(referenceID);
                referenceID = reference.referenceID;
            }

            return reference;

        }
        set
        {
            reference = value;
            referenceID = value.referenceID;
        }
    }

    public string ReferenceID
    {
        // Reads the cached field directly, so it needs Reference to have been assigned or read
        // first, as Initialize does.
        get { return reference.referenceID; }
    }

    public byte[] ReferenceBytes
    {
        get { return reference.referenceBytes; }
    }

    public virtual void Initialize()
    {
        // A new asset gets a new Reference and starts overground. A restored asset rebuilds its
        // Reference from the saved ID.
        if (!spawnedFromSerializer)
        {
            isOverground = true;

            Reference = new Reference();
        }
        else
        {
            Reference = new Reference(referenceID);
        }
    }
}
