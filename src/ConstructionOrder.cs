/*
 * Holds one serializable construction job: which object to build or change, where, which
 * operation, and which contractor has claimed it. Whether the job targets an existing placed
 * object is worked out from the object reference and cached the first time it is read.
 */
using System;
using UnityEngine;

[Serializable]
public class ConstructionOrder {
    public string constructionOrderReferenceID = "";
    public string constructionObjectReferenceID = "";
    public string claimingContractorReferenceID = "";
    public Enums.ConstructionOperation operationType;
    public Vector4 constructionObjectLocation;
    public Vector4 constructionLocation;
    public float objectSnapSize;
    public bool isClaimed;
    public bool isCompleted;
    /// <summary>
    /// Runtime-only counter; when it is above zero, removing the order from the queue also
    /// withdraws the object-not-reachable notification for its object.
    /// </summary>
    [NonSerialized] public int displacedCounter;
    [NonSerialized] private bool physicalityVerified;
    [NonSerialized] private bool isPhysical;
    public bool IsPhysical {
        get {
            // Computed once and then cached, so a later change to constructionObjectReferenceID
            // does not change the answer; because both flags are non-serialized, the check runs
            // again after loading.
            if (!physicalityVerified) {
                isPhysical = !string.IsNullOrEmpty(constructionObjectReferenceID);
                physicalityVerified = true;
            }
            return isPhysical;
        }
    }

    public IInvestigatable InvestigateableObject {
        get {
            if (!IsPhysical) return null;
            return Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(constructionObjectReferenceID);
        }
    }

    public ConstructionOrder(string constructionObjectReferenceID, Vector4 constructionObjectLocation, Vector4 constructionLocation, Enums.ConstructionOperation operationType,
        float objectSnapSize = 0) {
        this.operationType = operationType;
        // Each new order gets a fresh GUID, which ConstructionSimulationData uses as the key of
        // its lookup dictionary.
        constructionOrderReferenceID = Guid.NewGuid().ToString();
        this.constructionObjectReferenceID = constructionObjectReferenceID;
        this.constructionObjectLocation = constructionObjectLocation;
        this.constructionLocation = constructionLocation;
        this.objectSnapSize = objectSnapSize;
        isClaimed = false;
        claimingContractorReferenceID = "";
    }

    public bool IsClaimed(bool allowHardVerificationCheck, string contractorReferenceID = "") {
        if (!isClaimed) return false;

        // With the hard check, the order counts as claimed only by someone else: if contractor A
        // claimed it, asking with A returns false and asking with B returns true.
        if (allowHardVerificationCheck) {
            return !claimingContractorReferenceID.Equals(contractorReferenceID);
        }
        return isClaimed;
    }
}
