/*
 * Models a room the player builds on the grid. It checks a rectangular placement against existing
 * rooms and zone tiles. When placed, it claims the items inside and takes its generic and specific
 * zone from its border tiles. It then switches between activated and operated states, which drive
 * graphics, audio, shop shelf filling and job-task creation. Activation is gated by
 * RoomRequirementsMet, and ToggleOperation may call ToggleActivation first. Desks and bordering
 * bathrooms are held only as reference IDs, which UpdateAttachedDesks and UpdateChildRooms
 * rebuild; the person-facing queries read those lists and the permission fields set by
 * SetDefaultRoomPermissions or loaded from a serialized record.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using System.Collections.Generic;
using System;
using Nodes;

/// <summary>
/// As an IJobTaskObject, the room reports fixed stationed-employee counts of -1 and keeps its
/// job-task state in HasCreatedJobTasks and TimeToRegenerateJobTasks.
/// </summary>
public class PlaceableRoom : PlaceableObject, IComparable<PlaceableRoom>, IJobTaskObject, IComparable<IJobTaskObject>, IMultiSelectable, IGameWorldClickHandler, IAreaObject, ISizeable
{
	[Space]
	[Header("--- STATE VALUES (ROOM)(set in-game) ---")]

	public Enums.RoomType roomType;

	/// <summary>
	/// Reference IDs of the counters found inside the room; UpdateAttachedDesks rebuilds them and
	/// AttachedDesks resolves them to objects.
	/// </summary>
	public List<string> attachedDesksReferenceIDs;
	/// <summary>
	/// Reference IDs of bordering Bathroom rooms, filled by UpdateChildRooms and searched by
	/// GetChildRoom.
	/// </summary>
	public List<string> attachedChildRoomReferenceIDs;

	/// <summary>
	/// Passed negated to PopulateAllRoomShelves as its effect flag, so the construction effect
	/// plays only while this is false; ResetRoom clears it.
	/// </summary>
	public bool hasPopulatedShelves;
	public bool connectedToBaggageBay;

	/// <summary>
	/// Recomputed by UpdateRoomZoneTypes from the border tiles; IsLegalPosition sets it to
	/// GlobalZone while a placement is being validated.
	/// </summary>
	public Enums.GenericZoneType genericZoneType;
	public Enums.SpecificZoneType specificZoneType;
	/// <summary>
	/// Position of the border tile with the highest zone area number, or FloorPosition when no
	/// border tile's number is above zero; set by UpdateRoomZoneTypes.
	/// </summary>
	public Vector3 genericRoomPosition;

	/// <summary>
	/// The three admission fields below are checked by GetChildRoom; Awake starts them at Any and
	/// SetDefaultRoomPermissions narrows them per room type.
	/// </summary>
	public Enums.PersonType allowedPerson;
	public Enums.Gender allowedGender;
	public Enums.PersonWealthClass allowedWealthClass;
	/// <summary>
	/// Edited through AddRemoveEmployeeToAllowanceList; a StaffRoom gets every EmployeeType value.
	/// </summary>
	public HashSet<Enums.EmployeeType> allowedEmployeeTypes;

	/// <summary>
	/// Opposite corners of the room; SetDefaultRoomProperties orders them so the start corner has
	/// the smaller x and the larger y.
	/// </summary>
	public Vector2 roomStartPos;
	public Vector2 roomEndPos;
	/// <summary>
	/// Width and height in tiles; used for SizeAsText, the corner probes in ZoneAreaNumber, the try
	/// count in GetRandomWalkableRoomPosition and the transform scale on load.
	/// </summary>
	public Vector2 roomSize;
	public bool allowAllBusinessesOfType;

	/// <summary>
	/// Buffer reused by AttemptGetRelevantRoomItemByOwningParentReferenceID; every caller gets this
	/// same list instance, cleared on each call.
	/// </summary>
	private readonly List<PlaceableItem> listOfItemsToReturn = new List<PlaceableItem>();

	private AudioSource audioSource;
	private SpriteRenderer roomSpriteRenderer;
	private SpriteRenderer overlayLightImage;
	private TextMeshPro roomText;

	/// <summary>
	/// First InternationalZone border node seen by UpdateRoomZoneTypes; while set,
	/// InternationalAreaNumber reads its area number instead of the base value.
	/// </summary>
	private PersonNode persistentInternationalAreaNode;

	protected override void Awake ()
	{
		base.Awake ();
		// The folder depends on roomType, so this reads whatever room type the object carries at
		// Awake time.
		objectFolder = FolderController.Instance.GetFolder (roomType);

		// Needs child objects named Audio and OverlayLight; Transform.Find returns null when a
		// child is missing, and GetComponent on that null would throw.
		audioSource = transform.Find ("Audio").GetComponent<AudioSource> ();
        audioSource.volume = 0.25f;
		overlayLightImage = transform.Find ("OverlayLight").GetComponent<SpriteRenderer>();
		roomSpriteRenderer = spriteTransform.GetComponent<SpriteRenderer> ();
		roomText = transform.GetComponentInChildren<TextMeshPro> ();

		// These collections are created here, so SetPlaceableRoomFromSerializer later replaces the
		// desk list but adds into this same allowedEmployeeTypes set.
		attachedDesksReferenceIDs = new List<string> ();
		attachedChildRoomReferenceIDs = new List<string> ();

		allowedPerson = Enums.PersonType.Any;
		allowedGender = Enums.Gender.Any;
		allowedWealthClass = Enums.PersonWealthClass.Any;
		allowedEmployeeTypes = new HashSet<Enums.EmployeeType> ();

		objectType = Enums.ObjectType.Room;
		genericZoneType = Enums.GenericZoneType.OpenZone;
		specificZoneType = Enums.SpecificZoneType.None;

		//Create new Material instance so changes on it doesn't effect the shared material (dim)
		Material m = new Material (roomSpriteRenderer.material);
		roomSpriteRenderer.material = m;
	}

	public Vector3 GenericRoomPosition{
		get {
			return genericRoomPosition;
		}
	}
		
	/// <summary>
	/// Samples the zone area number at the centre of each corner tile and at the room centre, and
	/// returns the largest value, or 0 if none is higher. Example: a 4x2 room centred at (10,5)
	/// probes x = 8.5 and 11.5 and y = 4.5 and 5.5, plus (10,5).
	/// </summary>
	public override int ZoneAreaNumber {
		get {
			int finalNumberToReturn = 0;

			Vector3 centerPos = FloorPosition;

			//Try RightUp
			float x = roomSize.x / 2;
			float y = roomSize.y / 2;

			int checkArea = AreaManager<ZoneArea>.GetAreaNumber (new Vector3 (centerPos.x + x - 0.5f, centerPos.y + y - 0.5f, centerPos.z));

			if (checkArea > finalNumberToReturn) {
				finalNumberToReturn = checkArea;
			}

			//Try LeftUp
			checkArea = AreaManager<ZoneArea>.GetAreaNumber (new Vector3 (centerPos.x - x + 0.5f, centerPos.y + y - 0.5f, centerPos.z));

			if (checkArea > finalNumberToReturn) {
				finalNumberToReturn = checkArea;
			}

			//Try RightDown
			checkArea = AreaManager<ZoneArea>.GetAreaNumber (new Vector3 (centerPos.x + x - 0.5f, centerPos.y - y + 0.5f, centerPos.z));

			if (checkArea > finalNumberToReturn) {
				finalNumberToReturn = checkArea;
			}

			//Try LeftDown
			checkArea = AreaManager<ZoneArea>.GetAreaNumber (new Vector3 (centerPos.x - x + 0.5f, centerPos.y - y + 0.5f, centerPos.z));

			if (checkArea > finalNumberToReturn) {
				finalNumberToReturn = checkArea;
			}

			checkArea = AreaManager<ZoneArea>.GetAreaNumber (FloorPosition);

			if (checkArea > finalNumberToReturn) {
				finalNumberToReturn = checkArea;
			}

			return finalNumberToReturn;
		}
	}

    /// <summary>
    /// A room counts as an active job-task object only while it has a non-empty business reference
    /// ID.
    /// </summary>
    public bool JobTaskObjectActive
    {
        get
        {
            return !string.IsNullOrEmpty(businessReferenceID);
        }
    }

    /// <summary>
    /// Rooms do not count stationed employees: the getter always returns -1 and the setter ignores
    /// any value.
    /// </summary>
    public int NbrOfStationedEmployees
    {
        get
        {
            return -1;
        }
        set { }
    }

    public int MaxNbrOfStationedEmployeesPossible
    {
        get
        {
            return -1;
        }
    }

    public bool HasCreatedJobTasks { get; set; }
    public DateTime TimeToRegenerateJobTasks { get; set; }

    public override int InternationalAreaNumber
    {
        get
        {
            if (persistentInternationalAreaNode == null)
            {
                return base.InternationalAreaNumber;
            }
            else
            {
                return persistentInternationalAreaNode.internationalZoneAreaNbr;
            }
        }
    }

	/// <summary>
	/// Only shop, food and lounge rooms regenerate job tasks continuously.
	/// </summary>
	public bool GenerateJobTasksContinuously{
		get{
			return (roomType == Enums.RoomType.ShopRoom || roomType == Enums.RoomType.FoodRoom || roomType == Enums.RoomType.AirlineLounge);
		}
	}

	public Enums.SpecificZoneType SpecificZoneType{
		get {
			return specificZoneType;
		}
		set {
			specificZoneType = value;
		}
	}

	/// <summary>
	/// Area is width times height; imperial mode multiplies it by Utils.squareMeterConversion. A
	/// 4x5 room shows 20 in metric; "N0" prints thousands separators and no decimals.
	/// </summary>
	public string SizeAsText{
		get {
			if (GameSettingManager.UnitSystem == Enums.UnitSystem.Imperial) {
				return (roomSize.x * roomSize.y * Utils.squareMeterConversion).ToString ("N0") + LocalizationManager.GetLocalizedValue (Utils.squareFeetTextKey);
			} else {
				return (roomSize.x * roomSize.y).ToString ("N0") + LocalizationManager.GetLocalizedValue (Utils.squareMeterTextKey);
			}
		}
	}

	/// <summary>
	/// Resolves the stored IDs to live desks on every read, so the result reflects the current ID
	/// list.
	/// </summary>
	public List<DeskController> AttachedDesks {
		get {
			return Singleton<BuildingController>.Instance.GetObjectListByReferenceIDs<DeskController> (attachedDesksReferenceIDs);
		}
	}

	/// <summary>
	/// Looked up by businessReferenceID on every access; the setter stores only the model's
	/// referenceID, so it needs a non-null value.
	/// </summary>
	public BusinessModel CurrentBusiness {
		get {
			return SingletonNonDestroy<BusinessController>.Instance.GetBusinessModelByReferenceID<BusinessModel>(businessReferenceID);
		}
		set {
			businessReferenceID = value.referenceID;
		}
	}

	/// <summary>
	/// Ignores the passed template and calls the base with null, then names the object after its
	/// room type and turns on the placement overlays.
	/// </summary>
	public override void PrePlacement (TemplateObject templateObject = null)
	{
		base.PrePlacement (null);
		SetColorAccordingToType (roomType);

		name = roomType.ToString ();

		overlay.TogglePlacementOverlay (true);
		Singleton<UIController>.Instance.SetupOverlays (true, true, true, true, false);
	}

	public override bool IsLegalPosition (Vector3[] positionArray, ref string helperText)
	{
		bool returnValue = true;

        bool hasSecureZoneTiles = false;
        bool hasStaffZoneTiles = false;
        bool hasInternationalZoneTiles = false;

        int nbrOfSecureTiles = 0;
        int nbrOfSpecificZones = 0;
        int validRoomTiles = 0;
			
		string roomName;

		if (roomType == Enums.RoomType.BaggageClaimArea) {
			roomName = LocalizationManager.GetLocalizedValue ("PlaceableRoom.cs.key.7");
		} else {
			roomName = LocalizationManager.GetLocalizedValue ("PlaceableRoom.cs.key.8");
		}

		// Forced to GlobalZone during validation; after placement, UpdateRoomZoneTypes sets the
		// real value from the border tiles.
		genericZoneType = Enums.GenericZoneType.GlobalZone;

		// Minimum size is 7 tiles. Template placement checks the stored roomSize area, while
		// dragging checks how many positions were selected: a 2x3 drag (6 tiles) is rejected and a
		// 2x4 drag (8 tiles) passes.
		if (Singleton<TemplateController>.Instance.IsPlacingTemplate ()) {
			if (roomSize.x * roomSize.y < 7f) {
				helperText = LocalizationManager.GetLocalizedValueVariables ("PlaceableRoom.cs.key.9", new string[]{ roomName });
				return false;
			}
		}
		else {
			if (positionArray.Length < 7) {
				helperText = LocalizationManager.GetLocalizedValueVariables ("PlaceableRoom.cs.key.9", new string[]{ roomName });
				return false;
			}
		}

        GridReference[] selectedGridReferences = SingletonNonDestroy<GridController>.Instance.GetGridReferencesArrayFromPositions(positionArray);

		// Counts secure tiles and tiles in staff or international specific zones. For a null grid
		// reference the null-conditional comparison is false, so that tile adds nothing.
		for (int i = 0; i < selectedGridReferences.Length; i++){
			if (selectedGridReferences [i]?.personNode.GenericZoneType == Enums.GenericZoneType.SecureZone) {
				hasSecureZoneTiles = true;
                nbrOfSecureTiles++;
			}

			if (selectedGridReferences [i]?.personNode.SpecificZoneType == Enums.SpecificZoneType.StaffZone) {
				hasStaffZoneTiles = true;
                nbrOfSpecificZones++;
            } else {
                if (selectedGridReferences[i]?.personNode.SpecificZoneType == Enums.SpecificZoneType.InternationalZone) {
                    hasInternationalZoneTiles = true;
                    nbrOfSpecificZones++;
                }
            }
		}

		List<PlaceableObject> addedObjects = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject> (positionArray);

		// Any overlapping room blocks placement, except a Bathroom placed over an AirlineLounge.
		for (int i = 0; i < addedObjects.Count; i++) {
			if(addedObjects[i] != null){
				PlaceableRoom tempRoom = addedObjects [i] as PlaceableRoom;

				if (tempRoom != null) {
					if (roomType != Enums.RoomType.Bathroom || tempRoom.roomType != Enums.RoomType.AirlineLounge) {
						helperText = LocalizationManager.GetLocalizedValueVariables ("PlaceableRoom.cs.key.10", new string[]{ roomName });
						return false;
					}
				}
			}
		}

		// validRoomTiles stays 0 unless IsLegalTiles reports valid tiles, and the check below
		// requires every selected position to be valid.
		if (returnValue) {
			IsLegalTiles (positionArray, out validRoomTiles, false);
		}

		// The order of these checks decides which helper text the player sees: zone restrictions
		// first, then tile validity, then partial secure coverage.
		if (roomType == Enums.RoomType.BaggageClaimArea && (hasInternationalZoneTiles || hasStaffZoneTiles)) {
			helperText = LocalizationManager.GetLocalizedValueVariables ("PlaceableRoom.cs.key.11", new string[]{ roomName });
			return false;
		}

        // A lounge needs at least one secure tile; the secure-coverage check below then requires
        // all of its tiles to be secure.
        if (roomType == Enums.RoomType.AirlineLounge && !hasSecureZoneTiles) {
			helperText = LocalizationManager.GetLocalizedValue ("PlaceableRoom.cs.key.0");
			return false;
		}			

		if (validRoomTiles < positionArray.Length) {
			helperText = LocalizationManager.GetLocalizedValueVariables ("PlaceableRoom.cs.key.13", new string[]{ roomName });
			return false;
		}

        // A room may not straddle the secure boundary: either none of its tiles are secure or all
        // of them are.
        if (hasSecureZoneTiles && nbrOfSecureTiles < positionArray.Length) {
            helperText = LocalizationManager.GetLocalizedValueVariables("PlaceableRoom.cs.key.14", new string[] { roomName });
            return false;
		}

		// On success the helper text is cleared before the base world-position check, which can
		// still reject the placement and fill the text.
		if (returnValue) {
			helperText = "";
			return base.IsLegalWorldPosition (positionArray, ref helperText);
		} else{
			helperText = LocalizationManager.GetLocalizedValueVariables ("PlaceableRoom.cs.key.16", new string[]{ roomName });
			return false;
		}			
	}
			
	public override void ChangeToPlaced (bool setFolder)
	{
		// objectGridSize must match roomSize before the base placement uses it.
		objectGridSize = roomSize;

		// Only fresh placements claim the items inside the rectangle and re-merge staff zones;
		// rooms spawned from a save also skip the deactivation and default permissions below.
		if (!spawnFromSerializable) {
			Singleton<BuildingController>.Instance.UpdateAllItemsWithinRoom (roomStartPos, roomEndPos, true, Floor, roomType);
			TileMerger.MergeSpecificZones (Enums.SpecificZoneType.StaffZone);
		}

		base.ChangeToPlaced (setFolder);

		// Newly built bathrooms and baggage claim areas start deactivated.
		if (roomType == Enums.RoomType.Bathroom || roomType == Enums.RoomType.BaggageClaimArea) {
			if (!spawnFromSerializable) {
				ToggleActivation (false);
			}
		}

		if (!spawnFromSerializable) {
			SetDefaultRoomPermissions ();

            // A new bathroom makes each bordering airline lounge rescan its child rooms, so the
            // lounge registers the bathroom.
            if (roomType == Enums.RoomType.Bathroom) {
                List<PlaceableObject> borderingObjects = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(GetAllBorderPositions());
                borderingObjects.Distinct();

                for (int i = 0; i < borderingObjects.Count; i++) {
                    PlaceableRoom room = borderingObjects[i] as PlaceableRoom;

                    if (room != null && room.roomType == Enums.RoomType.AirlineLounge) {
                        room.UpdateChildRooms();
                    }
				}
			}
		}

		// Runs for both new and loaded rooms, after the base placement, so zone types and desk and
		// child-room links are current.
		UpdateRoomZoneTypes ();
		UpdateAllChildObjects ();
	}
			
    public override void ShowHide (int floor)
	{
		// The base show/hide runs only while rooms are toggled on in the UI; the overlay light and
		// sprite below are set from the floor check either way.
		if (Singleton<UIController>.Instance.toggledRooms) {
            base.ShowHide (floor);
        }

		bool canShow = ShouldShowOnFloor (floor);

		if (overlayLightImage != null) {
			// The overlay light shows only on the room's floor and only while the room is not
			// operated.
			overlayLightImage.enabled = canShow && !isOperated;
		}

		if (roomSpriteRenderer != null) {
			roomSpriteRenderer.enabled = canShow;
		} 		       
	}

	public override bool ShouldShowOnFloor (int floor)
	{
		// Rooms appear only on their own floor.
		return Floor == floor;
	}

	public void DeleteRoom ()
	{
		// Untyped rooms flag their specific area for reset before demolition.
		if (roomType == Enums.RoomType.None) {
			shouldResetSpecificArea = true;
		}

		Singleton<DemolitionController>.Instance.DemolishSinglePlaceableObject (this);
		// Passing false releases the items inside the rectangle that placement claimed with true.
		Singleton<BuildingController>.Instance.UpdateAllItemsWithinRoom (roomStartPos, roomEndPos, false, Floor, roomType);
		SelectionHighlightController.Instance.HideSelectionHighlight ();
	}

	public int CompareTo (PlaceableRoom other)
	{
		// Ordering is left to the base comparison.
		return base.CompareTo (other);
	}

	public void SetRoomFromTemplate ()
	{
		// Untyped template rooms first mark every border tile as StaffZone.
		if (roomType == Enums.RoomType.None) {
			Vector3[] borderPositions = GetAllBorderPositions ();

			for (int i = 0; i < borderPositions.Length; i++) {
				SingletonNonDestroy<GridController>.Instance.SetSpecificZoneTypeAtPosition (borderPositions [i], Enums.SpecificZoneType.StaffZone);
			}
		}

        // SetDefaultRoomProperties tries ToggleActivation(true), which succeeds only when
        // requirements are met; the closing ToggleActivation(false) leaves template rooms inactive
        // either way.
        SetDefaultRoomProperties (roomStartPos, roomEndPos, roomType);
        // Must run before ChangeToPlaced, which copies roomSize into objectGridSize.
        SetDimensionsFromTemplate();

        ChangeToPlaced (true);
		UpdateRoomZoneTypes ();

        ToggleActivation(false);
	}

	public void UpdateRoomZoneTypes ()
	{
		// Classifies the room by a vote over its border tiles. Example: 6 secure and 4 open tiles
		// give SecureZone, while 5 and 5 leave the enum's zero value.
		GridReference[] selectedRoomBorderReferences = SingletonNonDestroy<GridController>.Instance.GetGridReferencesArrayFromPositions (GetAllBorderPositions());

		int secureZoneCount = 0;
		int openZoneCount = 0;

		int staffZoneCount = 0;
		int internationalZoneCount = 0;
		int noneZoneCount = 0;

        int maxAreaNumber = 0;

		Vector3 newRoomPosition = FloorPosition;

        // Cleared first, so a room with no international border tile falls back to the base
        // InternationalAreaNumber.
        persistentInternationalAreaNode = null;

		for (int i = 0; i < selectedRoomBorderReferences.Length; i++) {
			if (selectedRoomBorderReferences [i] != null) {
				if (selectedRoomBorderReferences [i].personNode.GenericZoneType == Enums.GenericZoneType.SecureZone) {
					secureZoneCount++;
				} else {
					openZoneCount++;
				}

				if (selectedRoomBorderReferences [i].personNode.SpecificZoneType == Enums.SpecificZoneType.StaffZone) {
					staffZoneCount++;
				} else if (selectedRoomBorderReferences [i].personNode.SpecificZoneType == Enums.SpecificZoneType.InternationalZone) {
					internationalZoneCount++;
                    if (persistentInternationalAreaNode == null) {
                        persistentInternationalAreaNode = selectedRoomBorderReferences[i].personNode;
                    }
                } else {
					noneZoneCount++;
				}

                if (selectedRoomBorderReferences[i].personNode.zoneAreaNbr > maxAreaNumber) {
                    maxAreaNumber = selectedRoomBorderReferences[i].personNode.zoneAreaNbr;
                    newRoomPosition = selectedRoomBorderReferences[i].personNode.worldPosition;
                }
			}
		}

		// Starts at the enum's zero value and becomes SecureZone only when secure tiles are a
		// strict majority.
		Enums.GenericZoneType newGenericZoneType = 0;

		if(secureZoneCount > openZoneCount){
			newGenericZoneType = Enums.GenericZoneType.SecureZone;
		}

		//Did the GenericZoneType change?
		if (genericZoneType != newGenericZoneType) {
			SetRoomAsReachable ();
		}

		genericZoneType = newGenericZoneType;

		// None wins only with a strict lead over both other counts, and InternationalZone
		// likewise; ties and staff majorities become StaffZone. Example: 3 none, 3 international
		// and 1 staff give StaffZone.
		if (noneZoneCount > staffZoneCount && noneZoneCount > internationalZoneCount) {
			specificZoneType = Enums.SpecificZoneType.None;
		} else if (internationalZoneCount > noneZoneCount && internationalZoneCount > staffZoneCount) {
			specificZoneType = Enums.SpecificZoneType.InternationalZone;
		} else {
			specificZoneType = Enums.SpecificZoneType.StaffZone;
		}

		genericRoomPosition = newRoomPosition;
	}

	public virtual bool RoomRequirementsMet(){
        // Planned rooms never meet requirements.
        if (isPlanned) {
            return false;
        }

		// Bathrooms need a toilet and a sink, food and shop rooms need a business, and lounges
		// need a business, at least one item of the default item type and a buffet table; every
		// other type passes.
		switch (roomType) {
		case Enums.RoomType.Bathroom:
			return ItemsManager.GetListOfRoomItems<PlaceableItem> (this, false, Enums.ItemType.Toilet).Count > 0 && ItemsManager.GetListOfRoomItems<PlaceableItem> (this, false, Enums.ItemType.Sink).Count > 0;
		case Enums.RoomType.FoodRoom:
		case Enums.RoomType.ShopRoom:
			return CurrentBusiness != null;
		case Enums.RoomType.AirlineLounge:
			return CurrentBusiness != null && ItemsManager.GetListOfRoomItems<PlaceableItem> (this, false, default(Enums.ItemType)).Count > 0 && ItemsManager.GetListOfRoomItems<PlaceableItem> (this, false, Enums.ItemType.BuffetTable).Count > 0;
		default:
			return true;
		}
	}

    public void CreateJobTasks(bool forceCreation)
    {
        // Job tasks are regenerated only when the call is forced and a business is assigned.
        if (CurrentBusiness != null & forceCreation) {
            VerifyJobTaskRegeneration(true);
        }
    }

    public void VerifyJobTaskRegeneration(bool allowJobTaskCreation)
    {
        // Before business hours, the next regeneration is scheduled one franchise-staffing shift
        // from now. If that time falls in the closed window, it moves to 30 minutes before opening
        // today and nothing spawns. Example: with close hour 2 and open hour 8, a shift ending at
        // 4:00 moves regeneration to 7:30.
        if (AirportController.isPreBusinessWorkingHours) {
            TimeToRegenerateJobTasks = Singleton<TimeController>.Instance.GetCurrentContinuousTime().Add(Singleton<JobTaskController>.Instance.GetEmployeeJobTaskShiftLength(Enums.EmployeeJobTaskType.FranchiseStaffing));

            if (TimeToRegenerateJobTasks.Hour >= SingletonNonDestroy<BusinessController>.Instance.CurrentBusinessCloseHour && 
                TimeToRegenerateJobTasks.Hour < SingletonNonDestroy<BusinessController>.Instance.CurrentBusinessOpenHour){
                TimeToRegenerateJobTasks = Singleton<TimeController>.Instance.GetTodaysContinuousTimeAtHourMinute(SingletonNonDestroy<BusinessController>.Instance.CurrentBusinessOpenHour - 1, 30);
                return;
            }

            // What spawns depends on the business kind: franchises get staff and airlines get
            // lounge job tasks.
            if (allowJobTaskCreation) {
                if (CurrentBusiness is FranchiseModel)
                {
                    SingletonNonDestroy<BusinessController>.Instance.SpawnFranchiseStaff(this);
                }
                else if (CurrentBusiness is AirlineModel) {
                    SingletonNonDestroy<BusinessController>.Instance.CreateAirlineLoungeJobTasks(this);
                }
            }                       
        } else {
            // Outside pre-business hours the call only schedules 30 minutes before today's opening
            // hour.
            TimeToRegenerateJobTasks = Singleton<TimeController>.Instance.GetTodaysContinuousTimeAtHourMinute(SingletonNonDestroy<BusinessController>.Instance.CurrentBusinessOpenHour - 1, 30);
        }
    }

	public void VerifyJobTaskCreation(){
		if (CurrentBusiness != null) {
			// Runs when tasks were never created, or during open hours.
			if (!HasCreatedJobTasks || SingletonNonDestroy<BusinessController>.Instance.IsBusinessOpenHours) {
                // Walks the desks. The first desk without a task of the matching type triggers one
                // spawn call for the whole room and stops the loop; each desk that already has its
                // task sets HasCreatedJobTasks.
                for (int i = 0; i < attachedDesksReferenceIDs.Count; i++) {
                    if (!Singleton<JobTaskController>.Instance.DoesJobTasksByJobTaskObjectAndJobTaskTypeExist(attachedDesksReferenceIDs[i], CurrentBusiness is FranchiseModel ? Enums.EmployeeJobTaskType.FranchiseStaffing : Enums.EmployeeJobTaskType.AirlineLoungeInformationDesk)) {
                        if(CurrentBusiness is FranchiseModel) {
                            SingletonNonDestroy<BusinessController>.Instance.SpawnFranchiseStaff(this);
                            return;
                        } else if(CurrentBusiness is AirlineModel){
                            SingletonNonDestroy<BusinessController>.Instance.CreateAirlineLoungeJobTasks(this);
                            return;
                        } else {
                            break;
                        }
                    } else {
                        HasCreatedJobTasks = true;
                    }
				}
			}
		}
	}		
		
	public override void ToggleActivation (bool status, bool invokedFromBuild = false, bool allowDialog = false)
	{
		// Activation is refused silently when requirements are unmet; deactivation always goes
		// ahead.
		if (status) {
			if (!RoomRequirementsMet ()) {
				return;
			}
		}

		base.ToggleActivation (status, invokedFromBuild, allowDialog);

		// Rooms without a business tie their operation state to activation, and zone types are
		// refreshed after every accepted toggle.
		if (CurrentBusiness == null) {
			ToggleOperation (status);
		}

		UpdateRoomZoneTypes ();
	}

	/// <summary>
	/// Like ToggleActivation, but also rescans desks and child rooms and toggles every attached
	/// desk. It then forces job-task creation on activation, or completes each desk's tasks on
	/// deactivation.
	/// </summary>
	public void ToggleDeskDependentActivation(bool status){
		if (status) {
			if (!RoomRequirementsMet ()) {
				return;
			}
		}

		base.ToggleActivation (status, false);

		UpdateAttachedDesks ();
		UpdateChildRooms ();

		for (int i = 0; i < attachedDesksReferenceIDs.Count; i++) {
			Singleton<BuildingController> .Instance.GetObjectByReferenceID<DeskController>(attachedDesksReferenceIDs[i]).ToggleActivation (status);
		}

		if (status) {
			CreateJobTasks (true);
		} else {
			for (int i = 0; i < attachedDesksReferenceIDs.Count; i++) {
				Singleton<JobTaskController> .Instance.CompleteJobTaskByJobTaskObject(attachedDesksReferenceIDs[i]);
			}
		}
	}
		
	public override void ToggleOperation (bool status)
	{
        // Switching on an inactive room activates it first; for a room without a business,
        // ToggleActivation calls back into ToggleOperation.
        if (status && !isActivated) {
            ToggleActivation(true);
        }

		base.ToggleOperation (status);

		// A room that is not operated reschedules job tasks without spawning anything.
		if (!isOperated) {
			VerifyJobTaskRegeneration (false);
		}

		ToggleSpecificRoomTypeGraphics (status, true);
	}		

	public void ToggleSpecificRoomTypeGraphics(bool status, bool invokeAudio = false){
		// While operating, the overlay light is hidden and audio plays at pitch 1.5, and franchise
		// rooms fill their shelves; when stopped, the light shows only on the current floor and
		// pitch returns to 1.
		if (status) {
			if (CurrentBusiness is FranchiseModel) {
				PopulateAllRoomShelves (!hasPopulatedShelves);
			}

			overlayLightImage.enabled = false;
			audioSource.pitch = 1.5f;
		} else {
			overlayLightImage.enabled = Floor == FloorManager.currentFloor;
			audioSource.pitch = 1f;
		}

		if (invokeAudio) {
			audioSource.Play ();
		}

		// Lounge buffet tables switch between the empty sprite and a random full sprite.
		if (roomType == Enums.RoomType.AirlineLounge) {
			List<PlaceableItem> buffetTables = ItemsManager.GetListOfRoomItems<PlaceableItem> (Enums.ItemType.BuffetTable, false, this);

			for (int i = 0; i < buffetTables.Count; i++) {
				buffetTables [i].baseSpriteRenderer.sprite = !status ? SingletonNonDestroy<DataPlaceholderItems>.Instance.buffetEmptySprite : Utils.RandomItemInCollection<Sprite> (SingletonNonDestroy<DataPlaceholderItems>.Instance.buffetFullSprites);
			}
		}

		SetUIComponents ();
	}

	public override void ToggleSprite (bool status)
	{
        // Planned rooms keep their planning sprite, so sprite toggling is ignored for them.
        if (IsPlanned) {
            return;
        }

		base.ToggleSprite (status);            
	}

	public void AddObjectToArea(){
		// Only untyped rooms register with the terminal area at their floor position;
		// RemoveObjectFromArea mirrors this.
		if (roomType == Enums.RoomType.None) {
			TerminalArea terminalArea = AreaManager<TerminalArea>.GetArea (FloorPosition);

			if (terminalArea != null) {
				terminalArea.AddAreaObject (this);
			}
		}
	}

	public void RemoveObjectFromArea(){
		if (roomType == Enums.RoomType.None) {
			TerminalArea orgin = AreaManager<TerminalArea>.GetArea (FloorPosition);

			if (orgin != null) {
				orgin.RemoveAreaObject (this);
			}
		}
	}
		
	public void UpdateAttachedDesks(){
		// Clears and rebuilds the desk IDs from the counter types this room type uses, pointing
		// each desk back at this room; other room types end with an empty list.
		attachedDesksReferenceIDs.Clear ();

		List<DeskController> desks = new List<DeskController> ();

		if (roomType == Enums.RoomType.AirlineLounge) {
			desks = ItemsManager.GetListOfRoomItems<DeskController> (Enums.ItemType.InformationDesk, false, this);
		} else if (roomType == Enums.RoomType.FoodRoom) {
			desks = ItemsManager.GetListOfRoomItems<DeskController> (Enums.ItemType.CafeCounter, false, this);
			desks.AddRange (ItemsManager.GetListOfRoomItems<DeskController> (Enums.ItemType.CookingStation, false, this));
		} else if (roomType == Enums.RoomType.ShopRoom) {
			desks = ItemsManager.GetListOfRoomItems<DeskController> (Enums.ItemType.ShopCounter, false, this);
		}

		for (int i = 0; i < desks.Count; i++) {
			if (desks [i] != null) {
				attachedDesksReferenceIDs.Add (desks [i].ReferenceID);
				desks [i].parentRoomReferenceID = ReferenceID;
			}
		}
	}

	public void UpdateChildRooms (){
		// Collects bordering Bathroom rooms other than this one, marks each as PriorityZone and
		// records it once; the Contains check stops a bathroom hit by several border tiles from
		// being added twice.
		attachedChildRoomReferenceIDs.Clear ();

		List<PlaceableObject> borderingObjects = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject> (GetAllBorderPositions ());
        borderingObjects.Distinct();

		for (int i = 0; i < borderingObjects.Count; i++) {
			PlaceableRoom room = borderingObjects [i] as PlaceableRoom;

			if (room != null) {
				if (room != this) {
					if (room.roomType == Enums.RoomType.Bathroom) {
                        if (!attachedChildRoomReferenceIDs.Contains(room.ReferenceID)) {
                            room.specificZoneType = Enums.SpecificZoneType.PriorityZone;
                            attachedChildRoomReferenceIDs.Add(borderingObjects[i].ReferenceID);
                        }
					}
				}
			}
		}
	}

	public void UpdateAllChildObjects(){
		UpdateAttachedDesks ();
		UpdateChildRooms ();
	}			

	public void AddRemoveEmployeeToAllowanceList (Enums.EmployeeType employeeType, bool status)
	{
		// Because the set is a HashSet, adding a type twice or removing an absent type changes
		// nothing.
		if (status) {
			allowedEmployeeTypes.Add (employeeType);
		} else {
			allowedEmployeeTypes.Remove (employeeType);
		}
	}

	public override bool IsAvailable ()
	{
        // Available only when not planned, activated, operated and reachable.
        return !IsPlanned && isActivated && isOperated && IsRoomReachable ();
	}

	/// <summary>
	/// Reachability counters: ten unreachable reports mark the room unreachable, and 100 later
	/// reachability queries reset it to reachable.
	/// </summary>
	private int reachabilityCounter = 0;
	private int roomNotReachableCounter = 0;

	public bool isReachable = true;

	public bool IsRoomReachable(){
		// Each query while unreachable counts up; the 100th calls SetRoomAsReachable, which clears
		// both counters and the flag.
		if (!isReachable) {
			reachabilityCounter++;

			if(reachabilityCounter >= 100){
				SetRoomAsReachable ();
			}
		}

		return isReachable;
	}

	public void SetRoomAsUnreachable(){
		// Reports add up across calls and are cleared only by SetRoomAsReachable; the tenth report
		// flips the flag.
		roomNotReachableCounter++;

		if (isReachable && roomNotReachableCounter >= 10) {
			isReachable = false;
		}
	}

	public void SetRoomAsReachable(){
		reachabilityCounter = 0;
		roomNotReachableCounter = 0;
		isReachable = true;
	}

	public void PopulateAllRoomShelves(bool enableEffect){
		// Only franchises fill shelves, and only when their products and business class allow at
		// least one product.
		FranchiseModel franchiseModel = CurrentBusiness as FranchiseModel;

		if (franchiseModel == null) {
			return;
		}

		List<ShelfModel> shelfList = ItemsManager.GetListOfRoomItems<ShelfModel> (this, false, Enums.ItemType.Shelf);
		List<Product> validProducts = ProductListManager.GetListOfPossibleProducts (franchiseModel.products, franchiseModel.businessClass);

		if (validProducts.Count < 1) {
			return;
		}

		for (int i = 0; i < shelfList.Count; i++) {
            // Each shelf gets one random product, and the construction effect plays with a 50%
            // chance when effects are enabled.
            PopulateSingleRoomShelf(shelfList[i], Utils.RandomItemInCollection(validProducts), enableEffect && Utils.ChanceOccured(0.5f));
		}
	}

	public void PopulateSingleRoomShelf(ShelfModel shelf, Product product, bool enableEffect){
		// Missing shelf, interaction points, product or product sprite leaves the shelf unchanged.
		if (shelf == null || shelf.interactionPoints == null || product == null) {
			return;
		}

		SpriteColorables productSprite = ProductListManager.GetSpritesColorablesFromProduct (product);

		if (productSprite.sprite == null) {
			return;
		}

		// Rotation and color are drawn once. Rotatable products redraw rotation at each point on a
		// 33% roll, and color is redrawn at each point on a 33% roll or when rotation is locked to
		// even angles.
		bool canRotate = product.isRotatable && Utils.ChanceOccured (0.33f);
		bool sameColor = Utils.ChanceOccured (0.33f) || product.lockRotationToEvenAngles;

		Vector3 generalRotation = GetProductRotation (product);
		Color generalColor = GetProductColor (product, productSprite);

		for (int i = 0; i < shelf.interactionPoints.Length; i++) {
			if (canRotate) {
				generalRotation = GetProductRotation (product);
			}

			if (sameColor) {
				generalColor = GetProductColor (product, productSprite);
			}

			InteractionOccupancyData point = shelf.interactionPoints [i];

			SetProductSprite (point, generalRotation, generalColor, productSprite);
		}

		if (enableEffect) {
			Singleton<ConstructionController>.Instance.TriggerConstructionEffect (shelf.Position, Floor, true, Enums.ConstructionOperation.Construct);
        }
    }

	private Vector3 GetProductRotation(Product product){
		// Returns zero rotation unless the product is rotatable and a 50% roll passes; locked
		// products use quarter angles.
		bool canRotate = product.isRotatable && Utils.ChanceOccured (0.5f);
		Vector3 rotation = new Vector3();

		if (canRotate) {
			if (product.lockRotationToEvenAngles) {
				rotation = new Vector3 (0, 0, (float)Utils.GetRandomQuarterAngleValue ());
			} else {
				rotation = new Vector3 (0, 0, (float)Utils.GetRandomRotationI ());
			}
		}

		return rotation;
	}

	private Color GetProductColor(Product product, SpriteColorables productSprite){
		// Products limited to several fixed colors always take one of the sprite's colors.
		if (!product.canHaveAnyColor && product.availableColors.Length > 1) {
			return Utils.RandomItemInCollection (productSprite.avialableColors);
		}

		// Otherwise, a product with any color or several colors gets a random color 60% of the
		// time, and white the rest of the time.
		bool haveRandomColors = (product.canHaveAnyColor || product.availableColors.Length > 1) && Utils.ChanceOccured (0.6f);
		Color color = Color.white;

		if(haveRandomColors){
			if (product.canHaveAnyColor) {
				color = Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholder>.Instance.bagColors);
			}else{
				color = Utils.RandomItemInCollection (productSprite.avialableColors);
			}
		}

		return color;
	}

	private void SetProductSprite(InteractionOccupancyData interactionPoint, Vector3 rotation, Color color, SpriteColorables productSprite){
		SpriteRenderer spriteRenderer = interactionPoint.transform.GetComponent<SpriteRenderer> ();

		spriteRenderer.sprite = productSprite.sprite;
		spriteRenderer.transform.eulerAngles = rotation;
		spriteRenderer.color = color;

		// Upper floors use their own item sorting layer; the order is fixed at 100.
		if (Floor > 0) {
			spriteRenderer.sortingLayerName = Utils.GetItemsLayer (Floor);
		}

		spriteRenderer.sortingOrder = 100;
	}

    public void ResetRoom() {
		// Marks shelves unpopulated, fires the employees assigned to the business, deactivates the
		// room, and clears its business link, name and desk list.
		hasPopulatedShelves = false;

		if (CurrentBusiness != null) {
			FranchiseModel franchise = CurrentBusiness as FranchiseModel;

			if (franchise.assignedEmployeeReferenceIDs == null) {
				franchise.assignedEmployeeReferenceIDs = new List<string> ();
			}

			for (int i = 0; i < franchise.assignedEmployeeReferenceIDs.Count; i++) {
				EmployeeController e = Singleton<AirportController>.Instance.GetPersonByReferenceID<EmployeeController> (franchise.assignedEmployeeReferenceIDs [i]);

				if (e != null) {
					e.FireEmployee ();
				}
			}
		}

        ToggleActivation(false);

		ObjectName = LocalizationManager.GetLocalizedValue ("PlaceableRoom.cs.key.18");
		businessReferenceID = "";
		attachedDesksReferenceIDs.Clear ();
	}

	public override void HighlightInteractors ()
	{
		// Highlights the people whose current room is this room; UnhighlightInteractors removes
		// the same set.
		Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighters (Singleton<AirportController>.Instance.GetPersonSelectionHighlighterDatas<PersonController> (Singleton<AirportController>.Instance.GetPersonReferenceIDsByCurrentRoom (ReferenceID)), Enums.InteractableObjectType.Person, this);
	}

	public override void UnhighlightInteractors ()
	{
		Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighters (Singleton<AirportController>.Instance.GetPersonReferenceIDsByCurrentRoom (ReferenceID));
	}

    public bool ActivateDeactivateJobTaskObject(IJobTaskAgent agent, bool status){
		// Always reports success.
		return true;
	}

	public bool HasJobTaskAgentTypeAssigned(Enums.JobTaskType agentJobTaskType, Enums.EmployeeType employeeType, Enums.VehicleType vehicleType){
		// Always reports that no agent type is assigned.
		return false;
	}

	public int CompareTo (IJobTaskObject other)
	{
		// Gives 0 for the same ReferenceID and 1 for anything else, so it only tests for a match
		// and sets no order.
		if (other.ReferenceID.Equals (ReferenceID)) {
			return 0;
		} else {
			return 1;
		}
	}

	public override void InvokePlayPowerOnOffAudio (bool status)
	{
		
	}

	public void InvokeJobtaskAudio(){
		
	}

	public override void SetPlanningAppearance (bool status)
	{
		// Leaving planning restores the room sprite and hides it.
		if (status) {
			roomSpriteRenderer.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.planningOverlaySprite;
		} else {
			roomSpriteRenderer.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.roomSprite;
			ToggleSprite (false);
		}
	}

	public void RebrandRoom(){

		// Rooms open to all businesses of a type, and rooms without a business, keep their logos.
		if (allowAllBusinessesOfType || CurrentBusiness == null) {
			return;
		}

		// Logos of every size are renamed to the business and redrawn.
		List<PlaceableLogotype> logos = ItemsManager.GetListOfRoomItems<PlaceableLogotype> (Enums.ItemType.SmallLogotype, false, this);
		logos.AddRange (ItemsManager.GetListOfRoomItems<PlaceableLogotype> (Enums.ItemType.MediumLogotype, false, this));
		logos.AddRange (ItemsManager.GetListOfRoomItems<PlaceableLogotype> (Enums.ItemType.LargeLogotype, false, this));

		for (int i = 0; i < logos.Count; i++) {
			logos [i].objectName = CurrentBusiness.businessName;
			logos [i].staticObjectNameKey = CurrentBusiness.businessName;

			logos [i].SetLogoFromObjectName ();
		}
	}

	public void SetDefaultRoomProperties(Vector2 startPos, Vector2 endPos, Enums.RoomType roomType){
        // Names the room by its readable type plus the current count of rooms of that type, and
        // marks it built with full construction energy.
        ObjectName = Utils.ConvertEnumStringToReadableString(roomType.ToString()) + " " + Singleton<BuildingController>.Instance.GetArrayOfSpecificRoomType(roomType).Length;
		isBuilt = true;

        constructionEnergyAdded = constructionEnergyRequired;
		
		roomStartPos = startPos;
		roomEndPos = endPos;

		allowedEmployeeTypes.Clear ();

        // Normalises the corners. Example: start (3,2) and end (1,6) become start (1,6) and end
        // (3,2).
        if (endPos.x < startPos.x) {
            roomStartPos.x = endPos.x;
            roomEndPos.x = startPos.x;
        } else {
            roomStartPos.x = startPos.x;
            roomEndPos.x = endPos.x;
        }

        if (endPos.y > startPos.y) {
            roomStartPos.y = endPos.y;
            roomEndPos.y = startPos.y;
        } else {
            roomStartPos.y = startPos.y;
            roomEndPos.y = endPos.y;
        }

		SetUIComponents ();
		// Activation only happens when RoomRequirementsMet allows it.
		ToggleActivation (true);
	}
		
	public void SetDimensionsFromTemplate(){
		// A template turned 90 or 270 degrees swaps width and height in both objectGridSize and
		// roomSize, and rescales.
		if (Utils.Approximately (Transform.eulerAngles.z, 90f, 0.1f) || Utils.Approximately (Transform.eulerAngles.z, 270f, 0.1f)) {
			Vector2 sizeHolder = new Vector2 (objectGridSize.x, objectGridSize.y);
			objectGridSize.x = sizeHolder.y;
			objectGridSize.y = sizeHolder.x;

			roomSize.x = sizeHolder.y;
			roomSize.y = sizeHolder.x;

			Transform.localScale = objectGridSize;
		}						

		snapOffset = Vector2.zero;

		// Even dimensions get a half-tile snap offset; a 4x3 room gets (0.5, 0).
		if (objectGridSize.x % 2 == 0) {
			snapOffset.x = 0.5f;
		}

		if (objectGridSize.y % 2 == 0) {
			snapOffset.y = 0.5f;
		}

		// Rotation is cleared before reading the border positions, which then give the start
		// corner (last x, first y) and the end corner (first x, last y).
		transform.eulerAngles = new Vector3 (0, 0, 0);
        Vector3[] selectedTilePositions = GetAllBorderPositions();
        roomStartPos = new Vector2(selectedTilePositions[selectedTilePositions.Length - 1].x, selectedTilePositions[0].y);
        roomEndPos = new Vector2(selectedTilePositions[0].x, selectedTilePositions[selectedTilePositions.Length - 1].y);
    }

	private void SetDefaultRoomPermissions(){
		// StaffRoom admits employees of every type and lounges admit only high-wealth passengers;
		// the public types listed admit anyone, and other types keep their current permissions.
		switch (roomType) {
			case Enums.RoomType.StaffRoom:
				allowedGender = Enums.Gender.Any;
				allowedPerson = Enums.PersonType.Employee;
				allowedWealthClass = Enums.PersonWealthClass.Any;
				allowedEmployeeTypes.Clear ();

				List<Enums.EmployeeType> allEmployeeTypes = Enum.GetValues (typeof(Enums.EmployeeType)).Cast<Enums.EmployeeType> ().ToList ();

				for (int i = 0; i < allEmployeeTypes.Count; i++) {
					allowedEmployeeTypes.Add (allEmployeeTypes [i]);
				}

				break;
			case Enums.RoomType.AirlineLounge:
				allowedGender = Enums.Gender.Any;
				allowedPerson = Enums.PersonType.Passenger;
				allowedWealthClass = Enums.PersonWealthClass.High;
				break;
			case Enums.RoomType.Bathroom:
			case Enums.RoomType.FoodRoom:
			case Enums.RoomType.ShopRoom:
			case Enums.RoomType.BaggageClaimArea:
				allowedGender = Enums.Gender.Any;
				allowedPerson = Enums.PersonType.Any;
				allowedWealthClass = Enums.PersonWealthClass.Any;
				break;
		}
	}

	public Vector3 GetRandomWalkableRoomPosition (PersonPermissions permissions)
	{
		// Tries as many random tiles as the room's area, within the rounded corner bounds, and
		// returns the first walkable tile with no movement penalty that the permissions allow;
		// otherwise it falls back to FloorPosition. Example: a 3x4 room gets 12 tries.
		int tryAmount = Utils.RoundToIntLikeANormalPerson (roomSize.x * roomSize.y);

		int lowX = Utils.RoundToIntLikeANormalPerson (roomStartPos.x < roomEndPos.x ? roomStartPos.x : roomEndPos.x);
		int highX = Utils.RoundToIntLikeANormalPerson (roomEndPos.x > roomStartPos.x ? roomEndPos.x : roomStartPos.x);
		int lowY = Utils.RoundToIntLikeANormalPerson (roomStartPos.y < roomEndPos.y ? roomStartPos.y : roomEndPos.y);
		int highY = Utils.RoundToIntLikeANormalPerson (roomEndPos.y > roomStartPos.y ? roomEndPos.y : roomStartPos.y);

		for (int i = 0; i < tryAmount; i++) {
			PersonNode node = GridManager.GetPersonNodeFromPosition (new Vector3(Utils.RandomRangeI (lowX, highX), Utils.RandomRangeI (lowY, highY), Floor));

			if (node != null) {
                if (node.isWalkable && node.MovementPenalty == 0 && permissions.HasAccess (node.GenericZoneType, node.SpecificZoneType)) {
                    return node.worldPosition;
                }
			}
		}

		return FloorPosition;
	}

	public bool TryGetRandomRoomItems(Enums.ItemType itemType, Enums.PersonType personType, string personReferenceID, bool shouldBeActivated, bool fetchOccupiablePoint, bool shouldOccupy, out InteractionItemAndPointPackage interactionItemAndPointPackage){
		interactionItemAndPointPackage = null;
		
		// Keeps items whose zones match the room's. It skips occupied items when an occupiable
		// point is wanted, and items still inaccessible after refreshing their access points.
		List<InteractionItemModel> specificItemList = ItemsManager.GetListOfRoomItems<InteractionItemModel> (itemType, shouldBeActivated, this);

		listToReturn.Clear ();

		for (int i = 0; i < specificItemList.Count; i++) {
			InteractionItemModel item = specificItemList [i];

			if (item.currentGenericZoneType == genericZoneType && item.currentSpecificZoneType == specificZoneType) {
                if (fetchOccupiablePoint && item.IsOccupied(personType)) {
					continue;
				} else {
                    if (!item.isAccessible) {
						item.UpdateAccessPoints ();

                        if (!item.isAccessible) {						
							continue;
						}
					}

					listToReturn.Add (new InteractionItemAndPointPackage(item, null));
				}
			}
		}

		if (listToReturn.Count > 0) {
			// A random remaining item is returned with a point from
			// GetRandomAvailableInteractionPoint, which may also occupy it.
			interactionItemAndPointPackage = Utils.RandomItemInCollection(listToReturn);
            interactionItemAndPointPackage.interactionPoint = interactionItemAndPointPackage.interactionItem.GetRandomAvailableInteractionPoint (personType, fetchOccupiablePoint, shouldOccupy, personReferenceID);
			return true;
		}
			
		return false;
	}

    public InteractionItemModel GetLeastOccupiedRoomItem (Enums.ItemType itemType, Enums.PersonType personType, bool shouldBeActivated) {
        List<InteractionItemModel> itemsToCheck = ItemsManager.GetListOfRoomItems<InteractionItemModel>(this, true, itemType);
        InteractionItemModel itemToSelect = null;
        int leastQueuers = 1000;

        int count = 0;
        int amount = itemsToCheck.Count;
        // Starts at a random index and wraps around, visiting each item once, so ties go to
        // whichever is reached first from that random start.
        int startIndex = Utils.RandomIndexInCollection(itemsToCheck);

        while (count < amount) {
            count++;
            startIndex++;

            if (startIndex >= amount) {
                startIndex = 0;
            }

            InteractionItemModel item = itemsToCheck[startIndex];

            if (shouldBeActivated && !item.isActivated) {
                continue;
            }

            DeskController counter = item as DeskController;

            // Desks win by having fewer queuers, starting from a bound of 1000; other items are
            // treated as conveyor belts, and the last unoccupied one seen is chosen.
            if (counter != null) {
                if (counter.GetCurrentQueuerCount() < leastQueuers) {
                    itemToSelect = counter;
                    leastQueuers = counter.GetCurrentQueuerCount();
                }
            } else {
                ConveyorBeltModel belt = item as ConveyorBeltModel;

                if (!belt.IsOccupied(personType)) {
                    itemToSelect = belt;
                }
            }
        }

        return itemToSelect;
    }

    public List<PlaceableItem> AttemptGetRelevantRoomItemByOwningParentReferenceID (PersonModel requestingPerson) {
       // Returns the shared buffer, filled with unoccupied overground belts; the requesting person
       // is used only for its type.
       listOfItemsToReturn.Clear();

        List<ConveyorBeltModel> beltList = ItemsManager.GetListOfRoomItems<ConveyorBeltModel>(this, true, Enums.ItemType.ConveyorBelt);
        for(int i = 0; i < beltList.Count; i++) {
            ConveyorBeltModel belt = beltList[i];

            if ((object)belt != null && belt.ConveyorBeltNode.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.OvergroundBelt && !belt.IsOccupied(requestingPerson.personType)) {
                listOfItemsToReturn.Add(belt);
            }
        }

        return listOfItemsToReturn;       
    }

	public bool CheckIfItemExistInRoom(Enums.ItemType itemType, bool shouldBeBuilt = true, bool shouldBeActivated = true){		
		List<PlaceableItem> specificItemList = ItemsManager.GetListOfRoomItems<PlaceableItem> (this, shouldBeActivated, itemType);

		for (int i = 0; i < specificItemList.Count; i++) {
			// True at the first built item, or at any item when shouldBeBuilt is false.
			if (shouldBeBuilt && specificItemList [i].isBuilt || !shouldBeBuilt) {
				return true;
			}
		}

		return false;
	}

	public bool DoesAvailableItemInRoomExist(Enums.ItemType itemType){
		List<InteractionItemModel> specificItemList = ItemsManager.GetListOfRoomItems<InteractionItemModel> (this, true, itemType);

		for (int i = 0; i < specificItemList.Count; i++) {
			// True if any activated item of the type is unoccupied for any person type.
			if (!specificItemList [i].IsOccupied (Enums.PersonType.Any)) {
				return true;
			}
		}

		return false;
	}
		
	public PlaceableRoom GetChildRoom(Enums.RoomType roomType, Vector3 refPosition, PersonModel requestingPerson){
		PlaceableRoom templateToReturn = null;

		List<PlaceableRoom> allChildRooms = Singleton<BuildingController>.Instance.GetObjectListByReferenceIDs<PlaceableRoom> (attachedChildRoomReferenceIDs);

		int count = 0;
		int amount = allChildRooms.Count;
		// Scans child rooms from a random start, keeping those that are active, operated,
		// reachable and allowed for the person's type, wealth and gender.
		int startIndex = Utils.RandomRangeI (0f, allChildRooms.Count - 1);

		float shortestDist = float.MaxValue;

		while (count < amount) {
			count++;
			startIndex++;

			if (startIndex >= amount) {
				startIndex = 0;
			}

			PlaceableRoom potentialRoom = allChildRooms [startIndex];

            if (potentialRoom.isActivated && potentialRoom.isOperated && potentialRoom.IsRoomReachable()) {
                if (potentialRoom.allowedPerson == Enums.PersonType.Any || potentialRoom.allowedPerson == requestingPerson.personType) {
                    if (potentialRoom.allowedWealthClass == Enums.PersonWealthClass.Any || potentialRoom.allowedWealthClass == requestingPerson.wealthClass) {
                        if (potentialRoom.allowedGender == Enums.Gender.Any || potentialRoom.allowedGender == requestingPerson.gender) {
                            float dist = Utils.GetDistance2D(Utils.GetCenterPoint(potentialRoom.roomStartPos, potentialRoom.roomEndPos), refPosition);

                            // A match within 25 units of refPosition is returned at once;
                            // otherwise the closest match wins. Example: distances 30 then 12
                            // return the second room immediately.
                            if (dist < shortestDist) {
                                if (dist < 25f) {
                                    return potentialRoom;
                                } else {
                                    shortestDist = dist;
                                    templateToReturn = potentialRoom;
                                }
                            }
                        }
                    }
                }
            }
		}

		return templateToReturn;
	}			

	public bool BusinessesMatch(BusinessModel business){
		if (CurrentBusiness == null) {
			return false;
		}

		// With allowAllBusinessesOfType any assigned business matches; otherwise only the same
		// model does.
		return allowAllBusinessesOfType || CurrentBusiness == business;
	}

    private void SetUIComponents(){
        SetColorAccordingToType(roomType);
        SetRoomText();
    }
		
	public void SetColorAccordingToType(Enums.RoomType roomType){
        roomSpriteRenderer.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetRoomColorByTypeAndOpacity (roomType, 1f);
        // The text copies the sprite color at full opacity.
        roomText.color = roomSpriteRenderer.color;
    }

    public void SetRoomText() {
        // Franchise and untyped rooms show their own name; bathrooms, baggage claim areas and
        // other types show localized labels.
        if (CurrentBusiness is FranchiseModel) {
            roomText.text = ObjectName;
        } else if (roomType == Enums.RoomType.None) {
            roomText.text = ObjectName;
        } else if (roomType == Enums.RoomType.Bathroom) {
            roomText.text = LocalizationManager.GetLocalizedValue("PlaceableRoom.cs.key.22");
        } else if (roomType == Enums.RoomType.BaggageClaimArea) {
            roomText.text = LocalizationManager.GetLocalizedValue("PlaceableRoom.cs.key.23");
        } else {
            roomText.text = LocalizationManager.GetLocalizedValue("PlaceableRoom.cs.key.25");
        }
    }

    public bool IsMultiCompatible(IMultiSelectable other){
		// Multi-selection only groups rooms of the same type.
		PlaceableRoom otherRoom = other as PlaceableRoom;

		if (otherRoom != null) {
			return otherRoom.roomType == roomType;
		}

		return false;
	}	

	public void HighlightSelected (bool status)
	{
		ToggleSprite (status);
	}		

	public void SetPlaceableRoomFromSerializer(PlaceableRoomSerializable plrs){
		// Base and job-task data are restored first, then the room fields.
		SetObjectFromSerializer (plrs);
        SetJobTaskDataFromSerializer(plrs);

        roomType = plrs.roomType;

		businessReferenceID = plrs.businessReferenceID;
		allowAllBusinessesOfType = plrs.allowAllBusinessesOfType;

		attachedDesksReferenceIDs = plrs.attachedCountersReferenceIDs;

        allowedPerson = plrs.allowedPerson;
        allowedGender = plrs.allowedGender;
        allowedWealthClass = plrs.allowedWealthClass;
		
		// Types are added into the set created in Awake.
		for (int i = 0; i < plrs.allowedEmployeeTypes.Count; i++) {
			allowedEmployeeTypes.Add (plrs.allowedEmployeeTypes [i]);
		}

		roomStartPos = plrs.roomStartPos;
		roomEndPos = plrs.roomEndPos;
		roomSize = plrs.roomSize;

		transform.localScale = plrs.roomSize;

		// Operated rooms redraw their type graphics without playing audio.
		if (isOperated) {
			ToggleSpecificRoomTypeGraphics (true, false);
		}			

		SetUIComponents ();
	}

    public void SetJobTaskDataFromSerializer(IJobTaskItemSerializer plrs) {
        HasCreatedJobTasks = plrs.HasCreatedJobTasks;
        TimeToRegenerateJobTasks = Utils.GetDateTimeFromString(plrs.TimeToRegenerateJobTasksString);

        NbrOfStationedEmployees = plrs.NbrOfStationedEmployees;

        // A missing regeneration time falls back first to the completion time of an active job
        // task, and then to now.
        if(TimeToRegenerateJobTasks == default(DateTime) && JobTaskObjectActive) {
            TimeToRegenerateJobTasks = Singleton<JobTaskController>.Instance.AttemptGetJobTaskCompletionTimeByObjectReferenceID(ReferenceID);
        }

        if (TimeToRegenerateJobTasks == default(DateTime)) {
            TimeToRegenerateJobTasks = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        }

        if (NbrOfStationedEmployees <= 0) {
            NbrOfStationedEmployees = 1;
        }
    }

    /// <summary>
    /// Buffer reused by TryGetRandomRoomItems and cleared on each call.
    /// </summary>
    private readonly List<InteractionItemAndPointPackage> listToReturn = new List<InteractionItemAndPointPackage>();

    /// <summary>
    /// An empty string means no business; JobTaskObjectActive and CurrentBusiness read it.
    /// </summary>
    public string businessReferenceID = "";
}
