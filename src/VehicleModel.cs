using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saved state of a vehicle; the runtime Reference is rebuilt from referenceID on load.
/// </summary>
[Serializable]
public class VehicleModel
{
	[NonSerialized]
	public Reference reference;

	public string referenceID = "";
	public Enums.VehicleType vehicleType;
	public Enums.VehicleSubType vehicleSubType;
	public string licensePlateNbr = "";
	public string vehicleName = "";
	public string vehicleModelName = "";
	public float topSpeed;
	public int variationIndex;
	public bool hasAssignedColor;
	public Color vehicleColor;
	public bool HasAttachedTrailer => !string.IsNullOrEmpty(attachedTrailerReferenceID);

	/// <summary>
	/// Whether or not a Vehicle Model has a color varitaion available, and the operator does not have a predefined varitaion.
	/// </summary>
	public virtual bool RandomizeColor { get => false; }

	public string owningOperatorReferenceID = "";
	public int operatorIndex;
	public bool isOwnedByAirport;

	public bool shouldSerialize;
	public bool spawnFromSerializer;

	public string originTransitStructureReferenceID = "";
	public string entranceTunnelReferenceID = "";
	public string currentShipmentReferenceID = "";
	public string currentCheckPointReferenceID = "";
	public string entryCheckPointReferenceID = "";
	public string attachedTrailerReferenceID = "";

	public bool isAtAirport;
	public bool isOccupied;
	public bool isOperated;
	public bool isParked;
	public string assignedParkingObjectReferenceID = "";
	public string currentParkingObjectReferenceID = "";
	/// <summary>
	/// -1 means no space is assigned.
	/// </summary>
	public int parkingSpaceIndex = -1;
	public bool isDismissed;
	public bool isLoading;
	public bool loadingComplete;
	public bool isUnloading;
	public bool unloadingComplete;
	public bool goodsTransferInProgress;
	public bool doorsOpen;
	public bool isReversing;

	public Vector3 position;
	public Quaternion rotation;
	public int floor;
	public int nodesToOccupy;
	public Enums.Direction direction;
	public Enums.RoadType roadType;

	// Record activity fails, but needs to record it later on when it unlocks. Used for unloading items only, as we can't record an activity time longer than it takes the vehicle to drive back to it's spawn point, as it's no longer spawned.
	// Needs wayoints to be recorded, but these cease to exist when bus is no longer spawned.
	public WorldTime failedActivityRecordingTime;

	public float maxQuantityLoadedGoods;
	public float currentQuantityLoadedGoods;

	public List<Enums.DeliveryContainerType> allowedDeliveryContainers;

	public List<string> onboardPersonReferenceIDs;

	/// <summary>
	/// Call this once when vehicle is instantiated.
	/// </summary>
	public virtual void Initialize()
    {
		// Fresh vehicles get a new ID, plate and passenger list; loaded ones keep saved values and
		// only rebuild the Reference.
		if (!spawnFromSerializer)
        {
			reference = new Reference();
			referenceID = reference.referenceID;
			GenerateLicensePlateNbr();
			isOperated = true;
			onboardPersonReferenceIDs = new List<string>();
			// Operator index drawn at random for new vehicles; the range bounds depend on
			// RandomRangeI.
			operatorIndex = Utils.RandomRangeI(0, 7);
		}
        else
        {
			reference = new Reference(referenceID);
		}
    }

	/// <summary>
	/// Generates a random license plate number of three letters followed by three digits.
	/// </summary>
	private void GenerateLicensePlateNbr()
    {
		// Cleared first so a repeat call replaces the plate instead of extending it.
		licensePlateNbr = "";
		for (int i = 0; i < 3; i++)
		{
			licensePlateNbr += Utils.alphabet.RandomItemInCollection();
		}
		for (int i = 0; i < 3; i++)
		{
			// Whether 9 can appear depends on RandomRangeI's upper bound.
			licensePlateNbr += Utils.RandomRangeI(0, 9).ToString();
		}
	}

	/// <summary>
	/// Override this function on a per vehicle model basis when attributes such as capacities such as MaxLoadedAmount and VariationIndex depend on randomized values at initialization.
	/// </summary>
    public virtual void SetVehicleVariationIndexValues()
    {
        
    }
}
