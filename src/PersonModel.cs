using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Nodes;

/// <summary>
/// Model class for the persons in the game. Contains any type of data, public and a few enums, and different business logic.
/// </summary>
[Serializable]
public class PersonModel : ITerminalAreaNumber
{		
	#region Data

	public MoveData moveData;  // Containing the data for the persons Rigidbody equvialent!
	public int floor;    // The floor the person currently is at!
	[Header("Data")] 
	public Reference reference; // The person id!
	[Space]
	public Enums.PersonType personType;
	public Enums.PersonWealthClass wealthClass;
	public Enums.Gender gender;
	[HideInInspector] public string firstName;
	[HideInInspector] public string lastName;
	[HideInInspector] public string originCity = "";
	[HideInInspector] public string originCountry = "";
	[HideInInspector] public DateTime birthDate;
	[HideInInspector] public int age; // The age of the person!
	[HideInInspector] public double weight;	// The weight in kilograms!
	[HideInInspector] public double height;	// The height in centimeter!
	#endregion
	#region Personality
	[Space]
	[Header("Personality")]
	public Needs needs;
	[Range(0, 100)]
	[SerializeField] private float surroundings;	// How nice the surroundings smell, clamped between 1 and 100!
	[Space]
	public bool feelsFine;
	public bool isOccupied;
	public bool isCarryingTrash;
	#endregion
	#region Locations
	[Space]
	[Header("Locations")]
	public PersonPermissions permissions;    // The permissions the person has to enter which area!
	public bool shouldRender = true;
	[Space]
	public bool hasDeboarded;  // If the person has deboarded the airplane that got it here!
	public bool isAtAirport;
	public bool isAllowedToPassSecurity;
	public bool hasPassedSecurity;
	public bool isBoardingTransport;
	public bool isOnTransferringVehicle;
	public bool shouldLeaveAirport;
	public bool isLeaving;  // If the person has completed all of its tasks and is leaving the airport!
	public bool isTransitioning;
	public bool isVisitor;
	[Space]
	public bool spawnedFromSerializer;	// If the person was spawned from a previous loaded game, used at initialization to know what data to overwrite.
	public bool isPaused;
	
	
	#region Activities

	public WorldTime timeArrivedAtAirport;  // The time the person arrived at the airport at!
	public int maxActivityWaitingTimeMinutes;	// The max time the person can wait without interaction before trying another activity!
	public DateTime timeStartedWaitingForActivity;	// The time the persons current interaction activity started!
	[Space] [Header("Interaction")] 
	public string currentTransitStructureReferenceID = "";	// The transit structure reference this person is using right now, this can be an elevator, walkalator, escalator etc.
	public string currentInteractionItemReferenceID = "";	// The interaction item reference this person is using right now!
	public string persistentDeskReferenceID = ""; // The reference id for the check-in desk or ticket booth (if used)!
	public int currentInteractionPointIndex = -1;  // The interaction point the person currently uses!
	public Enums.InteractionItemGroup currentInteractionItemGroupDependency; // Defines the interaction item group this person needs to find!
	public string currentRoomReferenceID = "";				// The room this person is currently in, only applies for persons at gates!
	public string currentSecureZoneExitReferenceID = "";	// The secure zone exit this person is using right now!
	public Enums.GenericZoneType currentGenericZoneType;		// The todo list type this person is currently using!
	public Enums.SpecificZoneType currentSpecificZoneType;	// The todo list subtype this person is currently using!
	public Enums.RoomType currentRoomType;					// The room type this person is doing something in!
	public string passedSecurityCheckpointReferenceID = "";  // The security checkpoint reference id!
	public int assignedVehicleParkingSpaceIndex = -1;			// The lot index this person has to use to access a transportation menu!
	public Enums.StructureType structureTypeToIgnore;           // Defines the transit structure type this person should ignore!
	#endregion
	#region Pathfinding

	[Space]
	[Header("Actions")]
	public Vector3 startPosition;
	public Vector3 finalPosition;
	public int currentQueuePointIndex;	// The current queue point index this person is using!
	[Space]
	public bool canMove;	// If the person is currently able to move, true when having successfully parented to the rigidbody!
	public bool shouldRun;	// If the person should be running to reach next node.
	public bool isQueueing;	// If the person is standing in some sort of queue.
	public bool isMovingThroughStaticQueue;
	public bool pathDisrupted; // If people walking behind this person should avoid colliding with
	public bool isStandingStill; // If the person has been standing still in the last update in its StuckSurpassingSystem.CheckStationaryPositions
	public bool shouldBreakDynamicQueue;
	public int nbrOfNodesWalked;
	[Space]
	public bool ignoreActivityExecution;	// If the persons current activity execution should be ignored, used Lockpoint system when this person is on it.
	#endregion
	#region Carried
	[Space]
	[Header("Carried")]
	public AssetHandler assetHandler; // The carried assets the person has on him/her!
	public bool shouldProcessObjectThroughSecurity;
	#endregion

	public PersonAppearance personApperance;	// This person visual appearance data!
	public PersonAnimationData personAnimationData; // The person animation data!

	#endregion

	#region Business

	/// <summary>
	/// Used for setting the moveData.position used to design the position of the Person. 
	/// </summary>
	public Vector3 Position
	{
		get => moveData.position;
		// Writes through moveData.Position rather than the raw field, unlike the getter, so any
		// logic in that setter runs on every assignment.
		set => moveData.Position = value;
	}

	/// <summary>
	/// Returns the current position of this Person!
	/// </summary>
	public Vector3 FloorPosition => moveData.position.SetZ(floor);

	/// <summary>
	/// Used to set the rotation of the Person. The Person only rotates horizontally.
	/// </summary>
	public Quaternion Rotation
	{
		get => moveData.rotation;
		set => moveData.rotation = value;
	}

	/// <summary>
	/// Returns the unique id for this sPerson!
	/// </summary>
	public string ReferenceID => reference.referenceID;

	/// <summary>
	/// Returns the complete first and last name of the person!
	/// </summary>
	public string FullName => firstName + " " + lastName;

	/// <summary>
	/// Returns the weight in either metric or imperial system!
	/// </summary>
	public string Weight
    {
        get
        {
			if(GameSettingManager.UnitSystem == Enums.UnitSystem.Metric)
            {
				return $"{weight} KG";
            }
            else
            {
				// Kilograms to pounds, one decimal: 70 kg gives "154.3 LBS". The metric branch
				// prints the raw double with no rounding.
				var lbs = weight * 2.204622507095337d;
				return $"{lbs:f1}" + " LBS";
            }
        }
    }

	/// <summary>
	/// Returns the height in either imperial or metric system!
	/// </summary>
	public string Height
    {
        get
        {
			if (GameSettingManager.UnitSystem == Enums.UnitSystem.Metric)
			{
				return $"{height} CM";
			}
			else
			{
				// Centimetres to decimal feet, not feet and inches: 180 cm gives "5.9 FT".
				var feet = height * 0.03280840069055557d;
				return $"{feet:f1}" + " FT";
			}
		}
    }

	/// <summary>
	/// Used to check how a person feels about the current smells, used in PersonAnimationController!
	/// </summary>
	public float Surroundings
    {
        get => surroundings;
        // Clamps to 1..100 while the inspector Range allows 0, so a 0 set through the inspector is
        // raised to 1 once it passes through this setter.
        set => surroundings = Mathf.Clamp(value, 1, 100);
    }

    /// <summary>
    /// Get the security area number for this object!
    /// </summary>
    public int SecurityAreaNumber => AreaManager<ZoneArea>.GetAreaNumber(FloorPosition);

    /// <summary>
    /// Get the international area number for this object!
    /// </summary>
    public int InternationalAreaNumber => AreaManager<InternationalArea>.GetAreaNumber(FloorPosition);

    /// <summary>
    /// Get the terminal number for this object!
    /// </summary>
    public int TerminalNumber => AreaManager<TerminalArea>.GetAreaNumber(FloorPosition);

	/// <summary>
	/// Initialize the person!
	/// </summary>
	protected void InitializePerson()
    {
		moveData = new MoveData
        {
			scale = new Vector3(1, 1, 0.01f),
			zValueReference = -0.05f
		};

		this.assetHandler = new AssetHandler();
		this.personAnimationData = new PersonAnimationData(Enums.PersonAminations.Idle);
		// The model is created in Idle but its playing animation is then replaced with
		// WalkHoldBoth.
		this.personAnimationData.SetAnimation(DataPlaceholderAnimations.Instance.GetPersonAnimation(Enums.PersonAminations.WalkHoldBoth));

		if (spawnedFromSerializer == false)
        {
			GeneratePersonData();
        }
    }

	/// <summary>
	/// Generate custom data to initialize the person at application start
	/// </summary>
	public void GeneratePersonData()
    {
		this.reference = new Reference();
		gender = Utils.ChanceOccured(0.5f) ? Enums.Gender.Male : Enums.Gender.Female; // Generate for male or female
		personApperance = new PersonAppearance
		{
			genderType = gender
		};

		PersonName nameGenerated = GameDataController.GetRandomPersonByGender(gender);
		firstName = nameGenerated.firstName;
		lastName = nameGenerated.lastName;

		// A name whose country code has no city falls back to "N/A" for both city and country.
		City cityGenerated = TravelController.GetRandomCityByCountryCode(nameGenerated.countryCode);
		originCity = cityGenerated != null ? cityGenerated.cityName : "N/A";
		originCountry = cityGenerated != null ? cityGenerated.country.countryName : "N/A";

		// Age generation based on person type
		DateTime minDate = new DateTime(1940, 1, 1); // Setting minimum year for all person types
		// personType must be set before this call, or an employee gets the wider passenger birth
		// range.
		if (this.personType == Enums.PersonType.Employee)
		{
			minDate = new DateTime(1950, 1, 1);	 // Setting minimum year for person type specified    
		}
		DateTime maxDate = new DateTime(2001, 1, 1);
		// Birth dates span about 61 years for others and 51 for employees, ending at 2001-01-01.
		var range = (maxDate - minDate).Days;
		birthDate = minDate.AddDays(Utils.RandomRangeI(0, range));
		// Age is fixed to the year 2020 and ignores the birthday: born 1980-11-30 gives 40.
		// Possible ages are therefore 19 to 80.
		age = 2020 - birthDate.Year;

		// Brackets below 15 cannot be reached with the dates above but still cover a full range of
		// ages.
		if (age >= 0 && age < 5)
		{
			weight = Utils.RandomRangeI(1, 8);
			height = Utils.RandomRangeI(40, 70);
		}
		else if (age >= 5 && age < 10)
        {
			weight = Utils.RandomRangeI(8, 20);
			height = Utils.RandomRangeI(70, 130);
		}
		else if (age >= 10 && age < 15)
        {
			weight = Utils.RandomRangeI(40, 60);
			height = Utils.RandomRangeI(120, 175);
		}
		else if (age >= 15 && age < 25)
        {
			weight = Utils.RandomRangeI(50, 80);
			height = Utils.RandomRangeI(150, 210);
		}
		else if (age >= 25 && age < 45)
        {
			weight = Utils.RandomRangeI(50, 90);
			height = Utils.RandomRangeI(150, 210);
		}
		else if (age >= 45 && age < 75)
        {
			weight = Utils.RandomRangeI(50, 100);
			height = Utils.RandomRangeI(150, 210);
		}
		else if(age >= 75)
        {
			weight = Utils.RandomRangeI(50, 75);
			height = Utils.RandomRangeI(150, 180);
        }

		// Applied after the bracket, so a female infant could go below zero; with current dates
		// the minimum adult result is 40 kg and 130 cm.
		if(gender == Enums.Gender.Female)
        {
			weight -= Utils.RandomRangeI(0, 10);
			height -= Utils.RandomRangeI(0, 20);
        }
        else
        {
			weight += Utils.RandomRangeI(0, 20);
			height += Utils.RandomRangeI(0, 10);
		}

		// Departing passengers get needs seeded nearer to full; everyone else is generated with
		// employee values of 1.
		if (this is PassengerModel pm)
		{
			this.needs = new Needs(true, pm.travelDirection == Enums.TravelDirection.Departure);
		}
		else
		{
			this.needs = new Needs(false, false);
		}

		// Set permissions and speed move speed
		this.permissions = new PersonPermissions();
		// The second argument's meaning lives in MoveData; speed is drawn once per person here.
		this.moveData.SetSpeed(Utils.RandomRangeF(2.75f, 3.40f), true);

		this.canMove = true;
		this.currentRoomType = Enums.RoomType.None;
    }

	/// <summary>
	/// Generate a brand new appearance for this person!
	/// </summary>
	public virtual void GeneratePersonAppearance()
    {
		// Every index must come from the same gender's collections, since male and female face
		// parts are stored in separate lists.
		if (this.gender == Enums.Gender.Male)
		{
			this.personApperance.photoHairIndex = Utils.RandomIndexInCollection(DataPlaceholderPerson.Instance.hairsMale);
			this.personApperance.photoEyeIndex = Utils.RandomIndexInCollection(DataPlaceholderPerson.Instance.eyesMale);
			this.personApperance.photoMouthIndex = Utils.RandomIndexInCollection(DataPlaceholderPerson.Instance.mouthsMale);
		}
		else
		{
			this.personApperance.photoHairIndex = Utils.RandomIndexInCollection(DataPlaceholderPerson.Instance.hairsFemale);
			this.personApperance.photoEyeIndex = Utils.RandomIndexInCollection(DataPlaceholderPerson.Instance.eyesFemale);
			this.personApperance.photoMouthIndex = Utils.RandomIndexInCollection(DataPlaceholderPerson.Instance.mouthsFemale);
		}

		this.personApperance.personSkinColorVector = Utils.RandomItemInCollection(DataPlaceholderPerson.Instance.personSkinColor);

		// Using the skin color as hair color for this male hair style
		if (this.gender == Enums.Gender.Male && this.personApperance.photoHairIndex == 6)
        {
			this.personApperance.personHairColorVector = this.personApperance.personSkinColorVector;
        }
        else
        {
			this.personApperance.personHairColorVector = Utils.RandomItemInCollection(DataPlaceholderPerson.Instance.personHairColors);
		}
		

		this.personApperance.personShoeColorVector = Utils.RandomItemInCollection(DataPlaceholderPerson.Instance.personShoeColors);
		this.personApperance.photoFaceIndex = Utils.RandomIndexInCollection(DataPlaceholderPerson.Instance.faces);
	}

	/// <summary>
	/// Initializes the person with serialized data from a previous save, or, how to read the information from the binary file containing all people!
	/// </summary>
	/// <param name="pms">The serialized data at this point in time!</param>
	public void SetPersonModelFromSerializer(PersonModelSerializable pms)
    {
		// Goes through the Position setter, so moveData must already exist; InitializePerson's new
		// MoveData would wipe this if it ran afterwards.
		this.Position = pms.position;
        this.Rotation = pms.rotation;
        this.floor = pms.floor;

		this.reference = new Reference(pms.referenceID);
		this.personType = pms.personType;
		this.wealthClass = pms.wealthClass;
		this.gender = pms.gender;
		this.firstName = pms.firstName;
		this.lastName = pms.lastName;
		this.originCity = pms.originCity;
		this.originCountry = pms.originCountry;

		this.birthDate = Utils.GetDateTimeFromString(pms.birthDateString);
		this.age = pms.age;
		this.weight = pms.weight;
		this.height = pms.height;

		// Passenger status here comes from personType, while generation uses the PassengerModel
		// type; Needs setters clamp restored values to 0.01..1.
		this.needs = new Needs(pms.energy, pms.hunger, pms.bladder, pms.fun, this.personType == Enums.PersonType.Passenger);
		this.assetHandler = new AssetHandler(pms.ownedAssetsReferenceList, pms.carriedAssetRightHandReferenceID, pms.carriedAssetLeftHandReferenceID, pms.carriedAssetBackReferenceID, pms.carriedAssetFrontReferenceID);
		// Uses the clamping setter, so a saved 0 comes back as 1.
		this.Surroundings = pms.surroundings;
		this.isOccupied = pms.isOccupied;
		this.isCarryingTrash = pms.isCarryingTrash;

		this.permissions = pms.permissions;

		this.hasDeboarded = pms.hasDeboarded;
		this.isAtAirport = pms.isAtAirport;
		this.isAllowedToPassSecurity = pms.isAllowedToPassSecurity;
		this.hasPassedSecurity = pms.hasPassedSecurity;
		this.isBoardingTransport = pms.isBoardingTransport;
		this.isOnTransferringVehicle = pms.isOnTransferringVehicle;
		this.shouldLeaveAirport = pms.shouldLeaveAirport;
		this.isLeaving = pms.isLeaving;
		this.isVisitor = pms.isVisitor;
		this.isPaused = pms.isPaused;
		this.timeArrivedAtAirport = pms.timeArrivedAtAirport;
		this.timeStartedWaitingForActivity = Utils.GetDateTimeFromString(pms.timeStartedWaitingForActivityString);

		this.currentTransitStructureReferenceID = pms.currentTransitStructureReferenceID;
		this.currentInteractionItemReferenceID = pms.currentInteractionItemReferenceID;
		this.persistentDeskReferenceID = pms.persistentDeskReferenceID;
		this.currentInteractionItemGroupDependency = pms.currentInteractionItemGroupDependency;
		this.currentInteractionPointIndex = pms.currentInteractionPointIndex;
		this.currentRoomReferenceID = pms.currentRoomReferenceID;
		this.currentSecureZoneExitReferenceID = pms.currentSecureZoneExitReferenceID;
		this.currentGenericZoneType = pms.currentGenericZoneType;
		this.currentSpecificZoneType = pms.currentSpecificZoneType;
		this.currentRoomType = pms.currentRoomType;
		this.passedSecurityCheckpointReferenceID = pms.passedSecurityCheckpointReferenceID;
		this.assignedVehicleParkingSpaceIndex = pms.assignedVehicleParkingSpaceIndex;
		this.structureTypeToIgnore = pms.structureTypeToIgnore;
		this.currentQueuePointIndex = pms.currentQueuePointIndex;
		this.isQueueing = pms.isQueueing;
		this.isMovingThroughStaticQueue = pms.isMovingThroughStaticQueue;
		this.nbrOfNodesWalked = pms.nbrOfNodesWalked;
		this.shouldProcessObjectThroughSecurity = pms.shouldProcessObjectThroughSecurity;

		// Assigned by reference from the save object, so later changes to either object show in
		// both.
		this.personApperance = pms.personApperance;
		this.isTransitioning = pms.isTransitioning;

		// Older or partial saves may hold null strings; empty strings keep later concatenation and
		// UI code from seeing null.
		if (this.originCity == null)
        {
			this.originCity = "";
        }
		if (this.originCountry == null)
        {
			this.originCountry = "";
        }

		this.spawnedFromSerializer = true;

		// A person saved mid-transition is moved to a lower node of the floor transition under
		// them, or else to a walkalator's start, since transition progress is not saved.
		if (isTransitioning)
        {
			IFloorTransition floorTransition;
			if (SingletonNonDestroy<GridController>.Instance.TryGetItemFromPosition(this.FloorPosition, out floorTransition))
			{
				if (floorTransition.TransitionData != null)
				{
					PersonNode transitionNode = floorTransition.TransitionData.GetRandomLowerTransitionNode();
					if (transitionNode != null)
					{
						this.Position = transitionNode.worldPosition;
						this.floor = transitionNode.Floor;
					}
				}
			}
            else
            {
				Walkalator walkalator;
				// Reached only when no IFloorTransition is found at the position.
				if (SingletonNonDestroy<GridController>.Instance.TryGetItemFromPosition(this.FloorPosition, out walkalator))
				{
					this.Position = walkalator.StartPosition;
				}
			}

			// Cleared even when no structure was found, leaving the person at the saved position.
			isTransitioning = false;
        }
    }

	#endregion
}

/// <summary>
/// Holds either a coroutine or a plain delegate for one action.
/// </summary>
public class ExecuteAction 
{
	public IEnumerator coroutineAction;
	public Action directAction;
}
