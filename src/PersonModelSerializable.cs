using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Full information about a person
/// </summary>
[Serializable]
public class PersonModelSerializable
{
	public Vector3 position;
	public Quaternion rotation;
	public int floor;

	public string referenceID;
	public Enums.PersonType personType;
	public Enums.PersonWealthClass wealthClass;
	public Enums.Gender gender;
	public string firstName;
	public string lastName;
	public string originCity;
	public string originCountry;

	/// <summary>
	/// DateTime is stored as a string through Utils so that the same helper can parse it back on
	/// load.
	/// </summary>
	public string birthDateString;
	public int age; // The age of the person!
	public double weight;
	public double height;

	/// <summary>
	/// Needs are stored as four floats; funReductionMultiplier and snacksDesire are not saved and
	/// are rebuilt from personType on load.
	/// </summary>
	public float energy;
	public float hunger;
	public float bladder;
	public float fun;

	public float surroundings;
	public bool isOccupied;
	public bool isCarryingTrash;

	public PersonPermissions permissions;

	public bool hasDeboarded;
	public bool isAtAirport;
	public bool isAllowedToPassSecurity;
	public bool hasPassedSecurity;
	public bool isBoardingTransport;
	public bool isOnTransferringVehicle;
	public bool shouldLeaveAirport;
	public bool isLeaving;
	public bool isVisitor;
	public bool isPaused;
	public bool isTransitioning;
	public WorldTime timeArrivedAtAirport;  // The time the person arrived at the airport at!
	public string timeStartedWaitingForActivityString;	// The time the persons current interaction activity started!
	public string currentTransitStructureReferenceID;   // The transit structure reference this person is using right now, this can be an elevator, walkalator, escalator etc.
	public string currentInteractionItemReferenceID;	// The interaction item reference this person is using right now!
	public string persistentDeskReferenceID; // The reference id for the check-in desk or ticket booth (if used)!
	public int currentInteractionPointIndex;	// The interaction point the person currently uses!
	public Enums.InteractionItemGroup currentInteractionItemGroupDependency; // Defines the interaction item group this person needs to find!
	public string currentRoomReferenceID;				// The room this person is currently in, only applies for persons at gates!
	public string currentSecureZoneExitReferenceID;	// The secure zone exit this person is using right now!
	public Enums.GenericZoneType currentGenericZoneType;		// The todo list type this person is currently using!
	public Enums.SpecificZoneType currentSpecificZoneType;	// The todo list subtype this person is currently using!
	public Enums.RoomType currentRoomType;					// The room type this person is doing something in!
	public string passedSecurityCheckpointReferenceID;  // The security checkpoint reference id!
	public int assignedVehicleParkingSpaceIndex;       // The lot index this person has to use to access a transportation menu!
	public Enums.StructureType structureTypeToIgnore;           // Defines the transit structure type this person should ignore!
	public int currentQueuePointIndex;	// The current queue point index this person is using! 
	public bool isQueueing;	// If the person is standing in some sort of queue.
	public bool isMovingThroughStaticQueue;
	public int nbrOfNodesWalked;

	public List<string> ownedAssetsReferenceList;
	public string carriedAssetRightHandReferenceID;
	public string carriedAssetLeftHandReferenceID;
	public string carriedAssetFrontReferenceID;
	public string carriedAssetBackReferenceID;
	public bool shouldProcessObjectThroughSecurity;

	public PersonAppearance personApperance;

	/// <summary>
	/// Copies model state into this object. Reference types such as permissions, the owned assets
	/// list and appearance are shared, not deep copied, so later changes to the model also change
	/// this object until it is written out.
	/// </summary>
	public void SetPersonModelForSerializer(PersonModel pm)
	{
		this.position = pm.Position;
		this.rotation = pm.Rotation;
		this.floor = pm.floor;

		this.referenceID = pm.ReferenceID;
		this.personType = pm.personType;
		this.wealthClass = pm.wealthClass;
		this.gender = pm.gender;
		this.firstName = pm.firstName;
		this.lastName = pm.lastName;
		this.originCity = pm.originCity;
		this.originCountry = pm.originCountry;

		this.birthDateString = Utils.GetStringFromDateTime(pm.birthDate);
		this.age = pm.age;
		this.weight = pm.weight;
		this.height = pm.height;

		this.energy = pm.needs.energy;
		this.hunger = pm.needs.hunger;
		this.bladder = pm.needs.bladder;
		this.fun = pm.needs.fun;

		this.surroundings = pm.Surroundings;
		this.isOccupied = pm.isOccupied;
		this.isCarryingTrash = pm.isCarryingTrash;

		this.permissions = pm.permissions;

		this.hasDeboarded = pm.hasDeboarded;
		this.isAtAirport = pm.isAtAirport;
		this.isAllowedToPassSecurity = pm.isAllowedToPassSecurity;
		this.hasPassedSecurity = pm.hasPassedSecurity;
		this.isBoardingTransport = pm.isBoardingTransport;
		this.isOnTransferringVehicle = pm.isOnTransferringVehicle;
		this.shouldLeaveAirport = pm.shouldLeaveAirport;
		this.isLeaving = pm.isLeaving;
		this.isVisitor = pm.isVisitor;
		this.isPaused = pm.isPaused;
		this.timeArrivedAtAirport = pm.timeArrivedAtAirport;
		this.timeStartedWaitingForActivityString = Utils.GetStringFromDateTime(pm.timeStartedWaitingForActivity);

		this.currentTransitStructureReferenceID = pm.currentTransitStructureReferenceID;
		this.currentInteractionItemReferenceID = pm.currentInteractionItemReferenceID;
		this.persistentDeskReferenceID = pm.persistentDeskReferenceID;
		this.currentInteractionItemGroupDependency = pm.currentInteractionItemGroupDependency;
		this.currentInteractionPointIndex = pm.currentInteractionPointIndex;
		this.currentRoomReferenceID = pm.currentRoomReferenceID;
		this.currentSecureZoneExitReferenceID = pm.currentSecureZoneExitReferenceID;
		this.currentGenericZoneType = pm.currentGenericZoneType;
		this.currentSpecificZoneType = pm.currentSpecificZoneType;
		this.currentRoomType = pm.currentRoomType;
		this.passedSecurityCheckpointReferenceID = pm.passedSecurityCheckpointReferenceID;
		this.assignedVehicleParkingSpaceIndex = pm.assignedVehicleParkingSpaceIndex;
		this.structureTypeToIgnore = pm.structureTypeToIgnore;
		this.currentQueuePointIndex = pm.currentQueuePointIndex;
		this.isQueueing = pm.isQueueing;
		this.isMovingThroughStaticQueue = pm.isMovingThroughStaticQueue;
		this.nbrOfNodesWalked = pm.nbrOfNodesWalked;

		// assetHandler must not be null; it is set up in InitializePerson.
		this.ownedAssetsReferenceList = pm.assetHandler.ownedAssetsReferenceList;
		this.carriedAssetRightHandReferenceID = pm.assetHandler.carriedAssetRightHandReferenceID;
		this.carriedAssetLeftHandReferenceID = pm.assetHandler.carriedAssetLeftHandReferenceID;
		this.carriedAssetFrontReferenceID = pm.assetHandler.carriedAssetFrontReferenceID;
		this.carriedAssetBackReferenceID = pm.assetHandler.carriedAssetBackReferenceID;
		this.shouldProcessObjectThroughSecurity = pm.shouldProcessObjectThroughSecurity;
		this.personApperance = pm.personApperance;
		this.isTransitioning = pm.isTransitioning;
	}
}
