/*
 * Keeps a registry of every placed object, indexed by string and byte reference IDs and held in
 * flat arrays of all objects, structures, items, rooms and job-task objects, with per-type arrays
 * in a BuildingArrayManager. AddToObjectsList and RemoveFromObjectList keep all of these in step
 * and store each object's slot on the object itself. Lookup and search methods read these arrays
 * to find objects by ID, count them, and pick the nearest or best available item, structure, depot
 * or interaction point. Spawning maps a type plus size, quality and variation to an
 * inspector-assigned prefab and hands it to the ObjectPlacementController on the same GameObject,
 * while templates are counted through VerifyTemplatePlacement until all their objects are placed.
 * Start launches two endless coroutines: one validates generic, then security, then international
 * areas, and the other merges flagged tile types once loading has completed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;
using static Enums;

public class BuildingController : Singleton<BuildingController>
{
    /// <summary>
    /// Maps each registered object's string reference ID to the object. AddToObjectsList and
    /// RemoveFromObjectList keep it in step with the byte-keyed dictionary below. The string-based
    /// lookups read only this dictionary.
    /// </summary>
    private readonly Dictionary<string, PlaceableObject> allPlaceableObjectsDict = new Dictionary<string, PlaceableObject>();
    /// <summary>
    /// Holds the same registry keyed by the object's reference bytes. ByteEqualityComparer is
    /// passed in place of the default array equality, which compares by reference. AddToObjectsList
    /// checks only this dictionary when it looks for duplicates.
    /// </summary>
    private readonly Dictionary<byte[], PlaceableObject> allPlaceableObjectsDictByte = new Dictionary<byte[], PlaceableObject>(new ByteEqualityComparer());

    public HashSet<int> objectManagerIndexes = new HashSet<int>();

    public HashSet<int> structureManagerIndexes = new HashSet<int>();

    /// <summary>
    /// Flat list of every registered object. The slot returned by Add is stored in the object's
    /// objectManagerIndex, so removal goes straight to that slot without a search.
    /// </summary>
    public DynamicSimpleArray<PlaceableObject> allObjectsArray;
    /// <summary>
    /// Holds structures only. Each structure's slot is kept in structureManagerIndex for removal.
    /// </summary>
    public DynamicSimpleArray<PlaceableStructure> allStructuresArray;
    /// <summary>
    /// Holds items only, with each slot kept in itemManagerIndex. The per-item sweeps below (access
    /// points, desk queues, occupation, check-in desks) walk this array instead of allObjectsArray.
    /// </summary>
    public DynamicSimpleArray<PlaceableItem> allItemsArray;
    /// <summary>
    /// Holds rooms. Unlike the other arrays, rooms are removed by reference rather than by a stored
    /// slot. The room sweeps (reopen, state update, sprite toggles) walk this array.
    /// </summary>
    public DynamicArray<PlaceableRoom> allRoomsArray;
    /// <summary>
    /// Holds every registered object that also implements IJobTaskObject, whatever its kind.
    /// </summary>
    public DynamicArray<IJobTaskObject> allJobTaskArray;

    public bool printDebug;

    /// <summary>
    /// Holds the per-type arrays of structures, items and rooms. The type-filtered queries below
    /// read from it, so they need not scan allObjectsArray.
    /// </summary>
    public BuildingArrayManager buildingArrayManager;

    /// <summary>
    /// Relocation state. ResetRelocation clears it together with relocatedObject and the connection
    /// line.
    /// </summary>
    public bool RelocationActive = false;
    public PlaceableObject relocatedObject;

    /// <summary>
    /// TogglePlanningMode flips this flag and swaps the context panel. SpawnRoom passes it to room
    /// placement.
    /// </summary>
    public bool PlanningMode;
    /// <summary>
    /// ToggleBuildPlannedMode turns planning mode off before flipping this flag, so entering or
    /// leaving build-planned mode always ends planning mode.
    /// </summary>
    public bool BuildPlannedMode;

    /// <summary>
    /// Prefab references assigned in the inspector. The GetStructureGameObject and
    /// GetItemGameObject overloads below choose among them.
    /// </summary>
    [Header("Structures")]

    public AircraftStructures aircraftStructuresPrefabs;
    [Space]
    public GameObject taxiwaySmall;
    public GameObject tarmac;
    public GameObject road;
    public GameObject oneWayRoad;
    public GameObject serviceRoad;
    public GameObject busStop;
    public GameObject airsideShuttleBusStop;
    public GameObject carStop;
    public GameObject taxiStop;
    public GameObject serviceCarStop;
    public GameObject subwayEntrance;
    public GameObject contractorTransferSite;
    public GameObject deliverySite;
    public GameObject taxiwayNode;
    public GameObject sidewalk;
    public GameObject smallFuelDepot;
    public GameObject mediumFuelDepot;
    public GameObject attachableFuelTank;
    public GameObject smallWeatherStation;
    public GameObject largeWeatherStation;
    public GameObject basicVehicleDepot;
    public GameObject serviceVehicleParkingLot;
    public GameObject roadCheckPoint;
    public GameObject smallATCTower;
    public GameObject mediumATCTower;
    public GameObject largeATCTower;
    public GameObject mediumRadarTower;
    public GameObject largeRadarTower;
    public GameObject crosswalk;
    public GameObject smallCrosswalk;
    public GameObject cateringDepot;
    public GameObject wasteDepot;
    public GameObject deicingFluidDepot;
    public GameObject personCarParkingLot;
    public GameObject airportPoliceStation;
    public GameObject emergencyResponseStation;
    public GameObject papiLights;
    public GameObject papiLightsSmall;
    public GameObject vegetation;
    public GameObject fence;
    public GameObject streetLight;
    public GameObject floodLightCorner;
    public GameObject floodLightCenter;
    public GameObject floodLightArray;
    public GameObject windsock;
    public GameObject pond;
    [Space]
    public TunnelPrefabs tunnelPrefabs;

    [Space]
    public RunwayEntrancesPrefabs runwayEntrancesPrefabs;

    [Space]
    public TerminalPrefabs terminalPrefabs;


    [Space]
    [Header("Items")]
    public GameObject room;
    public GameObject baggageClaimRoom;
    /// <summary>
    /// SpawnZone passes specificZone for SpecificZoneType requests and genericZone for
    /// GenericZoneType requests.
    /// </summary>
    public GameObject specificZone;
    public GameObject genericZone;
    public GameObject fenceGate;

    [Space]
    public GameObject smallInformationDesk;

    public GameObject mediumInformationDesk;
    public GameObject checkInDesk;
    public GameObject automatedCheckInDesk;
    public GameObject selfCheckInDesk;
    public GameObject smallCheckInDesk;

    public GameObject smallBoardingDesk;
    public GameObject mediumBoardingDesk;
    public GameObject automatedBoardingDesk;
    public GameObject smallSecurityCheckpoint;
    public GameObject mediumSecurityCheckpoint;
    public GameObject largeSecurityCheckpoint;
    public GameObject securityAreaExit;
    public GameObject passportDesk;
    public GameObject automatedPassportCheckpoint;
    public GameObject cafeCounter;
    public GameObject smallCafeCounter;
    public GameObject shopCounter;

    [Space]
    public GameObject chair;
    public GameObject armchair;
    public GameObject cafeSeating;
    public GameObject cafeSeatingCorner;
    public GameObject sofa;
    public GameObject smallTable;
    public GameObject laptopTable;
    public GameObject smallGateSeating;
    public GameObject largeGateSeating;
    public GameObject bench;
    public GameObject officeDesk;
    public GameObject toilet;
    public GameObject urinal;
    public GameObject sink;
    public GameObject handDryer;
    public GameObject smallShelf;
    public GameObject mediumShelf;
    public GameObject largeShelf;
    public GameObject smallFoodCounter;
    public GameObject mediumFoodCounter;
    public GameObject cafeFridge;
    public GameObject counterTop;
    public GameObject stoveAndCounter;
    public GameObject stove;
    public GameObject stainlessSteelCounter;
    public GameObject kitchenSink;
    public GameObject vendingMachineFood;
    public GameObject vendingMachineDrink;
    public GameObject buffetTable;
    public GameObject fridgeFreezer;
    [Space]
    public GameObject smallPlant;

    public GameObject mediumPlant;
    public GameObject largePlant;
    public GameObject holidayTree;
    public GameObject flowerBed;
    public GameObject smallDecoration;
    public GameObject trashcan;
    public GameObject airportScreens;
    public GameObject hedge;
    public GameObject smallLogoDecoration;
    public GameObject logoDecoration;
    public GameObject airportOfTheYearStatue;
    public GameObject statue;
    public GameObject smallLogotype;
    [Space]
    public ConveyorBeltsPrefabs conveyorBeltsPrefabs;
    [Space]
    public GameObject queuePoint;
    public GameObject busShelter;
    public GameObject walkalator;
    public GameObject mediumWalkalator;
    public GameObject largeWalkalator;

    /// <summary>
    /// Fetched from the same GameObject in Awake. Every spawn path ends in its SetObject, SetZone
    /// or SetRoom.
    /// </summary>
    private ObjectPlacementController objectPlacementController;
    /// <summary>
    /// Scratch field shared by the lookup methods. GetObjectByReferenceID and
    /// GetObjectListByReferenceIDs overwrite it on every call, so its value is only meaningful
    /// right after such a call.
    /// </summary>
    private PlaceableObject plo;

    /// <summary>
    /// Scratch result for GetNearestStructure. It is reset to null at the start of each call and
    /// holds the best candidate so far.
    /// </summary>
    private PlaceableStructure pls;

    /// <summary>
    /// Reusable candidate list for the room path of GetInteractionItemByInteractionItemGroup. It is
    /// cleared or replaced before each fill.
    /// </summary>
    private List<PlaceableItem> itemListToReturn;

    /// <summary>
    /// Scratch slots for the item and the interaction point under test in the interaction search.
    /// tempInteractionPoint is reset to null at the start of each search.
    /// </summary>
    private InteractionItemModel tempInteractionItem;
    private InteractionOccupancyData tempInteractionPoint;

    /// <summary>
    /// Counts interaction searches since randomIndexes was last shuffled. When it reaches 10 the
    /// list is reshuffled and the counter drops to 0, so a shuffle happens on every eleventh
    /// search.
    /// </summary>
    private int randomizationCounter;

    /// <summary>
    /// Pool of starting offsets for the interaction-type rotation. The search reads it at a random
    /// position within the current type list's length. The stored values run up to 10 and can
    /// exceed that length, in which case the rotation simply begins at index 0.
    /// </summary>
    private List<int> randomIndexes = new List<int>() {0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

    /// <summary>
    /// Seat types searched for passengers.
    /// </summary>
    private Enums.ItemType[] seatInteractionTypes = new Enums.ItemType[] {
        Enums.ItemType.Chair,
        Enums.ItemType.Armchair,
        Enums.ItemType.ModularSofa,
        Enums.ItemType.Sofa,
        Enums.ItemType.GateSeating,
        Enums.ItemType.Bench
    };

    /// <summary>
    /// Seat types for Admin employees. Unlike the work set below, this set leaves out office desks.
    /// </summary>
    private Enums.ItemType[] employeeSeatInteractionTypes = new Enums.ItemType[] {
        Enums.ItemType.Chair,
        Enums.ItemType.Armchair,
        Enums.ItemType.ModularSofa,
        Enums.ItemType.Sofa
    };

    /// <summary>
    /// Seat types for every non-Admin employee. It adds OfficeDesk to the ordinary seats.
    /// </summary>
    private Enums.ItemType[] employeeWorkSeatInteractionTypes = new Enums.ItemType[] {
        Enums.ItemType.Chair,
        Enums.ItemType.Armchair,
        Enums.ItemType.ModularSofa,
        Enums.ItemType.Sofa,
        Enums.ItemType.OfficeDesk
    };

    /// <summary>
    /// Relief types by gender: female persons get toilets only, and male persons get toilets and
    /// urinals. Any other gender leaves the type list null, and the search then returns null.
    /// </summary>
    private Enums.ItemType[] femaleReliefInteractionTypes = new Enums.ItemType[] {
        Enums.ItemType.Toilet,
    };

    private Enums.ItemType[] anyReliefInteractionTypes = new Enums.ItemType[] {
        Enums.ItemType.Toilet,
        Enums.ItemType.Urinal
    };

    private Enums.ItemType[] washInteractionTypes = new Enums.ItemType[] {
        Enums.ItemType.Sink
    };

    private Enums.ItemType[] informationDisplayInteractionTypes = new Enums.ItemType[] {
        Enums.ItemType.FlightInformationScreen
    };

    private Enums.ItemType[] informationDeskInteractionTypes = new Enums.ItemType[1];

    private Enums.ItemType[] cafeDeskInteractionTypes = new Enums.ItemType[] {
        Enums.ItemType.CafeCounter
    };

    private Enums.ItemType[] shopDeskInteractionTypes = new Enums.ItemType[] {
        Enums.ItemType.ShopCounter
    };

    private Enums.ItemType[] shelfInteractionTypes = new Enums.ItemType[] {
        Enums.ItemType.Shelf
    };

    private Enums.ItemType[] airlineLoungeInteractionTypes = new Enums.ItemType[] {
    Enums.ItemType.BuffetTable
    };

    private Enums.ItemType[] conveoyrBeltInteractionTypes = new Enums.ItemType[] {
        Enums.ItemType.ConveyorBelt
    };

    private Enums.ItemType[] workItemInteractionTypes = new Enums.ItemType[] {
        Enums.ItemType.OfficeDesk
    };

    /// <summary>
    /// FoodItems requests made outside a room use vending machines. Inside a room they use buffet
    /// tables from foodItemInteractionTypes.
    /// </summary>
    private Enums.ItemType[] snackItemInteractionTypes = new Enums.ItemType[] {
        Enums.ItemType.VendingMachine
    };

    private Enums.ItemType[] foodItemInteractionTypes = new Enums.ItemType[] {
        Enums.ItemType.BuffetTable
    };

    private Enums.ItemType[] trashItemInteractionTypes = new Enums.ItemType[] {
        Enums.ItemType.Trashcan
    };


    /// <summary>
    /// Scratch list for GetAvailableCateringDepot. Each tuple is (depot, 2D distance to the
    /// request, expected catering trucks). It is cleared at the start of each call and replaced by
    /// the sorted list when it holds two or more entries.
    /// </summary>
    private List<Tuple<CateringDepotController, float, int>> availableCateringDepots = new List<Tuple<CateringDepotController, float, int>>();

    private void Awake()
    {
        // Runs the singleton base setup first, so the instance is in place before anything here
        // runs.
        base.Awake();

        objectPlacementController = GetComponent<ObjectPlacementController>();

        itemListToReturn = new List<PlaceableItem>();

        // Creates fresh registries on every Awake. Everything registered later through
        // AddToObjectsList lands in these arrays.
        allObjectsArray = new DynamicSimpleArray<PlaceableObject>(1024);
        allStructuresArray = new DynamicSimpleArray<PlaceableStructure>(256);
        allItemsArray = new DynamicSimpleArray<PlaceableItem>(256);
        allRoomsArray = new DynamicArray<PlaceableRoom>(8, true);
        allJobTaskArray = new DynamicArray<IJobTaskObject>(256, true);

        buildingArrayManager = new BuildingArrayManager();

        // ConnectionManager is initialised during Awake, ahead of the Start phase in which this
        // class launches its coroutines.
        Singleton<ConnectionManager>.Instance.Initialize();
    }

    private void Start()
    {
        // Both coroutines loop with while (true) and have no exit, so they run for as long as this
        // component runs them.
        StartCoroutine(UpdateValidatedAreas());

        StartCoroutine(UpdateMergedTiles());
    }

    /// <summary>
    /// Polls the three area managers for pending validation. It uses WaitForSeconds, which follows
    /// scaled game time, so this loop stalls while the time scale is 0.
    /// </summary>
    private IEnumerator UpdateValidatedAreas()
    {
        // Waits two seconds before the first check.
        yield return new WaitForSeconds(2f);

        while (true)
        {
            // When any area type has pending work, the pass waits one second before each stage. A
            // full pass therefore spans about four seconds: 1 s, generic, 1 s, zone, 1 s,
            // international, then the idle 1 s wait. A stage whose count has dropped to 0 is
            // skipped, but the wait before it still happens.
            if (AreaManager<GenericArea>.AreasToValidateCount > 0
                || AreaManager<ZoneArea>.AreasToValidateCount > 0
                || AreaManager<InternationalArea>.AreasToValidateCount > 0
            )
            {
                yield return new WaitForSeconds(1);

                // Update generic zones first
                if (AreaManager<GenericArea>.AreasToValidateCount > 0)
                {
                    AreaManager<GenericArea>.ValidateAreas();
                }

                yield return new WaitForSeconds(1);

                // Then security zones
                if (AreaManager<ZoneArea>.AreasToValidateCount > 0)
                {
                    AreaManager<ZoneArea>.ValidateAreas();

                    // After security zones are validated, the zone labels are refreshed using the
                    // UI's current toggled-zones setting.
                    SingletonNonDestroy<GridController>.Instance.ToggleAreaTexts(Singleton<UIController>.Instance.toggledZones, Area.AreaType.Zone);
                }

                yield return new WaitForSeconds(1);

                // And lastly international zones, as they depend on both of the above being verified as correct first
                if (AreaManager<InternationalArea>.AreasToValidateCount > 0)
                {
                    AreaManager<InternationalArea>.ValidateAreas();
                }
            }

            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Tile merging loop. It uses WaitForSecondsRealtime, so merges keep running while game time is
    /// paused, unlike the area loop above.
    /// </summary>
    private IEnumerator UpdateMergedTiles()
    {
        // Nothing is merged until saved data has fully loaded. The flag is checked once per frame.
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }

        while (true)
        {
            // Each set flag causes a one-second real-time wait and then its merge. The flags are
            // checked in this fixed order within each pass, so a pass with three flags set takes
            // about three seconds. Whether a merge clears its flag is left to TileMerger.
            if (TileMerger.shouldMergeSecureZone)
            {
                yield return new WaitForSecondsRealtime(1);
                TileMerger.MergeSecureZone();
            }

            if (TileMerger.shouldMergeFloor)
            {
                yield return new WaitForSecondsRealtime(1);
                TileMerger.MergeTileablesByType(Enums.TileType.Floor);
            }

            if (TileMerger.shouldMergeSidewalk)
            {
                yield return new WaitForSecondsRealtime(1);
                TileMerger.MergeTileablesByType(Enums.TileType.Sidewalk);
            }

            if (TileMerger.shouldMergeTarmac)
            {
                yield return new WaitForSecondsRealtime(1);
                TileMerger.MergeTileablesByType(Enums.TileType.Tarmac);
            }

            if (TileMerger.shouldMergeTaxiway)
            {
                yield return new WaitForSecondsRealtime(1);
                TileMerger.MergeTileablesByType(Enums.TileType.Taxiway);
            }

            if (TileMerger.shouldMergeFlowerBed)
            {
                yield return new WaitForSecondsRealtime(1);
                TileMerger.MergeTileablesByType(Enums.TileType.FlowerBed);
            }

            if (TileMerger.shouldMergeWalls)
            {
                yield return new WaitForSecondsRealtime(1);
                TileMerger.MergeTileablesByType(Enums.TileType.Wall);
            }

            if (TileMerger.shouldMergeFence)
            {
                yield return new WaitForSecondsRealtime(1);
                TileMerger.MergeTileablesByType(Enums.TileType.Fence);
            }

            if (TileMerger.shouldMergePond)
            {
                yield return new WaitForSecondsRealtime(1);
                TileMerger.MergeTileablesByType(Enums.TileType.Pond);
            }

            if (TileMerger.shouldMergeInternationalZone)
            {
                yield return new WaitForSecondsRealtime(1);
                TileMerger.MergeSpecificZones(Enums.SpecificZoneType.InternationalZone);
            }

            if (TileMerger.shouldMergeStaffZone)
            {
                yield return new WaitForSecondsRealtime(1);
                TileMerger.MergeSpecificZones(Enums.SpecificZoneType.StaffZone);
            }

            // Yields one frame between passes, so an idle loop costs one round of flag checks per
            // frame.
            yield return null;
        }
    }

    #region Gets

    /// <summary>
    /// Checks only the byte-keyed dictionary. The string overload below checks only the string one.
    /// AddToObjectsList fills both together.
    /// </summary>
    public bool CheckIfObjectExists(byte[] referenceID)
    {
        return allPlaceableObjectsDictByte.ContainsKey(referenceID);
    }

    public bool CheckIfObjectExists(string referenceID)
    {
        return allPlaceableObjectsDict.ContainsKey(referenceID);
    }

    /// <summary>
    /// True when the per-type array holds at least one entry, whatever its build or availability
    /// state. The next method adds the IsAvailable test.
    /// </summary>
    public bool CheckIfStructureTypeExistInWorld(StructureType structureType)
    {
        return buildingArrayManager.GetStructureArrayByType(structureType).Length > 0;
    }

    /// <summary>
    /// Returns at the first available structure of the type. An empty array gives false.
    /// </summary>
    public bool CheckIfActiveStructureTypeExistInWorld(StructureType structureType)
    {
        DynamicSimpleArray<PlaceableStructure> searchArray = buildingArrayManager.GetStructureArrayByType(structureType);
        for (int i = 0; i < searchArray.Length; i++)
        {
            if (searchArray.array[i].IsAvailable())
            {
                return true;
            }
        }

        return false;
    }

    public bool CheckIfItemTypeExistInWorld(ItemType itemType)
    {
        return buildingArrayManager.GetItemArrayByType(itemType).Length > 0;
    }

    /// <summary>
    /// A room of the type counts only when its isActivated flag is set.
    /// </summary>
    public bool CheckIfOpenRoomExistsInWorld(RoomType roomType)
    {
        DynamicSimpleArray<PlaceableRoom> roomArrayByType = buildingArrayManager.GetRoomArrayByType(roomType);

        for (int i = 0; i < roomArrayByType.Length; i++)
        {
            if (roomArrayByType.array[i].isActivated)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// checkIfActivated takes precedence: when it is true, the result is just isActivated and
    /// checkIfOperated is ignored. Otherwise the result is isOperated when checkIfOperated is set,
    /// or plain true. Example: an object with isActivated false and isOperated true gives false for
    /// (id, true, true) but true for (id, false, true).
    /// </summary>
    public bool DoesObjectExistByReferenceID(string referenceID, bool checkIfActivated = false, bool checkIfOperated = false)
    {
        // Return the object from the big placed dictonary
        if (TryGetObjectByReferenceID(referenceID, out PlaceableObject _plo))
        {
            if (checkIfActivated)
            {
                return _plo.isActivated;
            }

            return !checkIfOperated || _plo.isOperated;
        }

        return false;
    }

    /// <returns>returns the object with the supplied refenceID and null if no object is found</returns>
    public T GetObjectByReferenceID<T>(string referenceID) where T : PlaceableObject
    {
        // Writes the shared plo field. A null or empty ID returns null without touching the
        // dictionary. A registered ID whose object is not a T also yields null through the
        // as-cast.
        plo = null;

        if (string.IsNullOrEmpty(referenceID))
        {
            return null;
        }

        // Return the object from the big placed dictonary
        allPlaceableObjectsDict.TryGetValue(referenceID, out plo);
        return plo as T;
    }

    /// <summary>
    /// Returns true whenever the ID is registered, even when the object is not a T. In that case
    /// result is null, so callers that need a T must test result as well as the return value.
    /// </summary>
    public bool TryGetObjectByReferenceID<T>(string referenceID, out T result) where T : PlaceableObject
    {
        if (!string.IsNullOrEmpty(referenceID) && allPlaceableObjectsDict.TryGetValue(referenceID, out PlaceableObject _plo))
        {
            result = _plo as T;
            return true;
        }

        result = null;
        return false;
    }

    /// <summary>
    /// Same contract as the string overload, but it looks in the byte-keyed dictionary and does no
    /// empty check on the key.
    /// </summary>
    public bool TryGetObjectByReferenceID<T>(byte[] referenceID, out T result) where T : PlaceableObject
    {
        if (allPlaceableObjectsDictByte.TryGetValue(referenceID, out PlaceableObject _plo))
        {
            result = _plo as T;
            return true;
        }

        result = null;
        return false;
    }

    /// <summary>
    /// Byte-keyed counterpart of GetObjectByReferenceID. It also overwrites the shared plo field.
    /// </summary>
    public T GetObjectByReferenceID<T>(byte[] referenceID) where T : PlaceableObject
    {
        plo = null;

        allPlaceableObjectsDictByte.TryGetValue(referenceID, out plo);
        return plo as T;
    }

    public bool TryGetTileableAtPosition(Vector4 position, TileType tileType, out ITileable tileable)
    {
        // Tile-based types are looked up by position in TiledObjectsManager. Zone types come from
        // fields of the person node at the position, and InternationalZone and StaffZone both
        // return that node's SpecificZoneNode. If no person node is found, or the type matches no
        // case, tileable is null and the result is false.
        switch (tileType)
        {
            case TileType.Floor:
            case TileType.Wall:
            case TileType.Taxiway:
            case TileType.Sidewalk:
            case TileType.Tarmac:
            case TileType.FlowerBed:
            case TileType.Fence:
            case TileType.Pond:
                return Singleton<TiledObjectsManager>.Instance.TryGetTileable(position, out tileable);

            case TileType.SecureZone:
            case TileType.InternationalZone:
            case TileType.StaffZone:
            case TileType.TerminalZone:
                if (GridManager.TryGetPersonNodeFromPosition(position, out Nodes.PersonNode node, true))
                {
                    switch (tileType)
                    {
                        case TileType.SecureZone:
                            tileable = node.GenericZoneNode;
                            return true;

                        case TileType.InternationalZone:
                        case TileType.StaffZone:
                            tileable = node.SpecificZoneNode;
                            return true;

                        case TileType.TerminalZone:
                            tileable = node.TerminalNode;
                            return true;
                    }
                }
                break;
        }

        tileable = null;
        return false;
    }

    public List<T> GetObjectListByReferenceIDs<T>(List<string> referenceIDs) where T : PlaceableObject
    {
        // Missing IDs and objects that are not a T are left out. The result keeps input order and
        // may be shorter than the input. Each lookup goes through GetObjectByReferenceID and
        // overwrites plo.
        List<T> listToReturn = new List<T>();

        for (int i = 0; i < referenceIDs.Count; i++)
        {
            plo = GetObjectByReferenceID<T>(referenceIDs[i]);

            if (plo != null)
            {
                listToReturn.Add(plo as T);
            }
        }

        return listToReturn;
    }

    /// <returns>returns array of Generic typed placeableStructures or null</returns>
    public PlaceableStructure[] GetArrayOfSpecificStructureType(StructureType structureType)
    {
        return buildingArrayManager.GetStructureArrayByType(structureType).ToArray();
    }

    /// <returns>returns array of Generic typed placeableItems or null</returns>
    public PlaceableItem[] GetArrayOfSpecificItemType(ItemType itemType)
    {
        return buildingArrayManager.GetItemArrayByType(itemType).ToArray();
    }

    public PlaceableRoom[] GetArrayOfSpecificRoomType(RoomType roomType)
    {
        return buildingArrayManager.GetRoomArrayByType(roomType).ToArray();
    }

    public DynamicSimpleArray<PlaceableObject> GetDynamicArrayOfAllObjects()
    {
        // Returns the live array itself. Loops in this class read only entries below Length.
        return allObjectsArray;
    }

    /// <returns>returns array of Generic typed placeableItems or null</returns>
    public DynamicSimpleArray<PlaceableItem> GetDynamicArrayOfSpecificItemType(ItemType itemType)
    {
        return buildingArrayManager.GetItemArrayByType(itemType);
    }

    public DynamicSimpleArray<PlaceableStructure> GetDynamicArrayOfSpecificStructureType(StructureType structureType)
    {
        return buildingArrayManager.GetStructureArrayByType(structureType);
    }

    public DynamicSimpleArray<PlaceableRoom> GetDynamicArrayOfSpecificRoomType(RoomType roomType)
    {
        return buildingArrayManager.GetRoomArrayByType(roomType);
    }

    /// <returns>returns int or -1 if no object is found</returns>
    public int GetNbrOfSpecificItemTypesInWorld(ItemType itemType)
    {
        return buildingArrayManager.GetNbrOfItemsByType(itemType);
    }

    /// <returns>returns int or -1 if no object is found</returns>
    public int GetNbrOfSpecificStructureTypesInWorld(StructureType structureType)
    {
        return buildingArrayManager.GetNbrOfStructuresByType(structureType);
    }

    public int4 GetNbrOfSpecificAvailableStructureTypesInWorld(StructureType structureType, bool countMaxCapacity, bool countStaffOnly, bool countAnyCapacity)
    {
        // Counts structures of the type that are IPersonTransportationObject and available. x
        // counts all of them. y counts those that CanLoadObjects, but only when countMaxCapacity
        // is set. z counts staff-only ones when countStaffOnly is set, judged by
        // IsVehicleAvailable(All) if countAnyCapacity is set and by CanLoadObjects otherwise. w
        // counts those with any vehicle available when countAnyCapacity is set. Example: three
        // available stops, two able to load, one of those staff-only, only countStaffOnly set:
        // result (3, 0, 1, 0).
        int4 countValue = 0;

        DynamicSimpleArray<PlaceableStructure> searchArray = buildingArrayManager.GetStructureArrayByType(structureType);

        for (int i = 0; i < searchArray.Length; i++)
        {
            if (searchArray.array[i] is IPersonTransportationObject transportationObject
                && transportationObject.IsAvailable()
            ) {
                countValue.x++;

                if (countMaxCapacity
                    && transportationObject.CanLoadObjects()
                )
                {
                    countValue.y++;
                }

                if (countStaffOnly
                    && transportationObject.StaffOnlyParking
                    && (countAnyCapacity ? transportationObject.IsVehicleAvailable(Enums.VehicleType.All) : transportationObject.CanLoadObjects())
                )
                {
                    countValue.z++;
                }

                if (countAnyCapacity
                    && transportationObject.IsVehicleAvailable(Enums.VehicleType.All)
                )
                {
                    countValue.w++;
                }
            }
        }

        return countValue;
    }

    public int GetNbrOfSpeficiTransitStructureTypeQueuersInWorld(StructureType structureType)
    {
        // Sums queue lengths across transit structures of the type. Entries of any other class are
        // ignored.
        DynamicSimpleArray<PlaceableStructure> searchArray = buildingArrayManager.GetStructureArrayByType(structureType);
        int value = 0;

        for (int i = 0; i < searchArray.Length; i++)
        {
            if (searchArray.array[i] is TransitStructureController transfer)
            {
                value += transfer.currentlyQueueingPersonReferenceIDs.Count;
            }
        }

        return value;
    }

    public int GetNbrOfParkedVehiclesInWorld(bool staffOnlyParking)
    {
        // Only parking lots whose StaffOnlyParking equals the argument are summed, so staff and
        // public parking are counted separately.
        DynamicSimpleArray<PlaceableStructure> searchArray = buildingArrayManager.GetStructureArrayByType(StructureType.PersonCarParkingLot);
        int value = 0;

        for (int i = 0; i < searchArray.Length; i++)
        {
            if (searchArray.array[i] is ParkingLotController parking
                && staffOnlyParking == parking.StaffOnlyParking
            ) {
                value += parking.CurrentParkedVehicles;
            }
        }

        return value;
    }

    public List<Vector3> GetStandBlockedPositions()
    {
        // Adds four positions per stand, in this order: both block positions, then gate door walls
        // A and D. Entries that are not stands add nothing. The list is rebuilt on every call.
        DynamicSimpleArray<PlaceableStructure> searchArray = buildingArrayManager.GetStructureArrayByType(StructureType.AircraftStand);
        List<Vector3> positions = new List<Vector3>();

        for (int i = 0; i < searchArray.Length; i++)
        {
            if (searchArray.array[i] is StandModel stand)
            {
                positions.Add(stand.BlockPositionA);
                positions.Add(stand.BlockPositionB);
                positions.Add(stand.GateDoorWallA);
                positions.Add(stand.GateDoorWallD);
            }
        }

        return positions;

    }

    public bool CheckBlockedStandPositions(Vector3[] vectorArray)
    {
        // Returns true when no position in vectorArray equals any stand-blocked position, and
        // false at the first match. Unity's Vector3 == compares approximately, so nearly equal
        // positions also count as a match.
        List<Vector3> standBlockedPositions = GetStandBlockedPositions();

        for (int j = 0; j < vectorArray.Length; j++)
        {
            for (int i = 0; i < standBlockedPositions.Count; i++)
            {
                if (vectorArray[j] == standBlockedPositions[i])
                {
                    return false;
                }
            }
        }

        return true;
    }
    #endregion
    #region Nearest

    public PlaceableObject GetNearestObject(Vector2 refPosition)
    {
        // Returns the first object within 20 units in array order, without checking the rest.
        // Otherwise it returns the closest object, and later entries win ties because the test is
        // <=. With no objects the result is null.
        float closestDistance = float.MaxValue;
        PlaceableObject closestObject = null;

        for (int i = 0; i < allObjectsArray.Length; i++)
        {
            PlaceableObject currentObject = allObjectsArray.array[i];

            if (currentObject != null)
            {
                float distance = Utils.GetDistance(currentObject.Position, refPosition);

                if (distance < 20f)
                {
                    return currentObject;
                }
                else if (distance <= closestDistance)
                {
                    closestDistance = distance;
                    closestObject = currentObject;
                }
            }
        }

        return closestObject;
    }

    /// <returns>returns null if Nothing is found</returns>
    public PlaceableItem GetNearestItem(ItemType itemType, Vector3 refPosition)
    {
        // Uses the same early exit at 10 units, filtered by item type. It scans every item rather
        // than the per-type array.
        float closestDistance = float.MaxValue;

        PlaceableItem closestObject = null;
        for (int i = 0; i < allItemsArray.Length; i++)
        {
            PlaceableItem currentObject = allItemsArray.array[i];

            if (currentObject != null && currentObject.itemType == itemType)
            {
                float distance = Utils.GetDistance(currentObject.Position, refPosition);
                if (distance < 10f)
                {
                    return currentObject;
                }
                else if (distance <= closestDistance)
                {
                    closestDistance = distance;
                    closestObject = currentObject;
                }
            }
        }

        return closestObject;
    }

    public PlaceableStructure GetNearestStructure(StructureType structureType, Vector3 referencePosition, byte[] previousDeliverySiteToIgnore = null, bool requireSecureZoneLeavable = false)
    {
        // Considers only non-null, available structures. Ties keep the earlier structure because
        // the test is a strict <.
        DynamicSimpleArray<PlaceableStructure> structures = GetDynamicArrayOfSpecificStructureType(structureType);
        pls = null;

        float distance = float.MaxValue;

        for (int i = 0; i < structures.Length; i++)
        {
            if (structures.array[i] != null && structures.array[i].IsAvailable())
            {
                if (previousDeliverySiteToIgnore != null && structures.array[i].ReferenceBytes == previousDeliverySiteToIgnore)
                {
                    continue;
                }

                // With requireSecureZoneLeavable set, structures whose zone area has no security
                // exits are skipped. A structure with no ZoneArea is kept, because comparing a
                // null int with 0 yields false.
                if (requireSecureZoneLeavable &&
                    (structures.array[i].ZoneArea?.SecurityExitCount <= 0)
                )
                {
                    continue;
                }

                float newDistance = Utils.GetDistance(referencePosition, structures.array[i].FloorPosition);
                if (newDistance < distance)
                {
                    pls = structures.array[i];
                    distance = newDistance;
                }
            }
        }

        return pls;
    }

    /// <returns>returns null if Nothing is found</returns>
    public PlaceableItem GetNearestItem(ItemType itemType, Vector3 referencePosition, float acceptableDistance = 0, bool fetchAutomated = false, bool ignoreAvailability = false, bool requireOnlyBuilt = false)
    {
        // With acceptableDistance at 0 or below, returns the nearest eligible item, and later
        // entries win ties. With a positive acceptableDistance it returns the first eligible item
        // closer than that distance and never falls back to the nearest. Example: with eligible
        // items at 7 and 12, acceptableDistance 5 gives null, while 0 gives the item at 7.
        DynamicSimpleArray<PlaceableItem> items = buildingArrayManager.GetItemArrayByType(itemType);

        float distance = float.MaxValue;
        PlaceableItem closestItem = null;

        bool hasAcceptableDistance = acceptableDistance > 0;

        for (int i = 0; i < items.Length; i++)
        {
            PlaceableItem currentObject = items.array[i];

            if (currentObject == null)
            {
                continue;
            }

            // Eligibility filters, in order: built if required, available unless
            // ignoreAvailability is set, same ZoneArea number as the reference position, not
            // inside any room, and automated when fetchAutomated is set.
            if (requireOnlyBuilt && !currentObject.isBuilt)
            {
                continue;
            }

            if (!ignoreAvailability && !currentObject.IsAvailable())
            {
                continue;
            }

            if (AreaManager<ZoneArea>.GetAreaNumber(currentObject.FloorPosition) != AreaManager<ZoneArea>.GetAreaNumber(referencePosition))
            {
                continue;
            }

            if (currentObject.currentRoomType != Enums.RoomType.None)
            {
                continue;
            }

            // fetchAutomated reads the item as a DeskController and keeps only automated desks.
            if (fetchAutomated && !((currentObject as DeskController).isAutomated))
            {
                continue;
            }

            float newDistance = Utils.GetDistance(currentObject.FloorPosition, referencePosition);
            if (hasAcceptableDistance)
            {
                if (newDistance < acceptableDistance)
                {
                    return currentObject;
                }

                continue;
            }

            if (newDistance <= distance)
            {
                distance = newDistance;
                closestItem = currentObject;
            }
        }

        return closestItem;
    }
    #endregion

    #region Interactions

    // For finding a world based interaction item experiance
    public InteractionItemAndPointPackage GetInteractionItemByInteractionItemGroup(
        InteractionItemGroup interactionGroup,
        PersonType preferredPersonType,
        DistanceType distanceType,
        int maxRange,
        Vector3 requestPosition,
        PersonModel requestingPerson,
        PlaceableRoom relevantRoom,
        bool ignoreLimitations = false,
        ItemType preferredItem = ItemType.Hedge
    ) {
        // Chooses a list of item types for the group, tries each type once in a rotated order, and
        // returns the first item with a free interaction point, or null. With a relevant room the
        // search is limited to that room's items. Without one, ItemsManager searches around
        // requestPosition within maxRange.
        tempInteractionPoint = null;

        // checkVacant stays true for every group. checkAccessible is switched off for desks,
        // information displays, food items and trash items, so their points need not be
        // accessible.
        bool checkAccessible = true;
        bool checkVacant = true;

        if (interactionGroup == InteractionItemGroup.Desks)
        {
            checkAccessible = false;
            checkVacant = true;
        }

        if (interactionGroup == InteractionItemGroup.InformationDisplays
            || interactionGroup == InteractionItemGroup.FoodItems
            || interactionGroup == InteractionItemGroup.TrashItems
        ) {
            checkAccessible = false;
            checkVacant = true;
        }

        Enums.ItemType[] interactionTypes = null;

        // Hedge acts as the no-preference default. Any other preferredItem replaces the group's
        // list with that single type.
        if (preferredItem != Enums.ItemType.Hedge)
        {
            interactionTypes = new Enums.ItemType[] { preferredItem };
        }
        else
        {
            switch (interactionGroup)
            {
                case InteractionItemGroup.Seats:
                    // Person types other than passenger and employee leave interactionTypes null,
                    // which ends the search with null below.
                    if (requestingPerson.personType == PersonType.Passenger)
                    {
                        interactionTypes = seatInteractionTypes;
                    }
                    else if (requestingPerson.personType == PersonType.Employee)
                    {
                        if ((requestingPerson as EmployeeModel).employeeType != EmployeeType.Admin)
                        {
                            interactionTypes = employeeWorkSeatInteractionTypes;
                        }
                        else
                        {
                            interactionTypes = employeeSeatInteractionTypes;
                        }
                    }
                    break;

                case InteractionItemGroup.ReliefItems:
                    if (requestingPerson.gender == Gender.Female)
                    {
                        interactionTypes = femaleReliefInteractionTypes;
                    }
                    else if (requestingPerson.gender == Gender.Male)
                    {
                        interactionTypes = anyReliefInteractionTypes;
                    }
                    break;

                case InteractionItemGroup.WashItems:
                    interactionTypes = washInteractionTypes;
                    break;

                case InteractionItemGroup.Desks:
                    // Desks need a room. Without one, or for room types other than food and shop
                    // rooms, no types are chosen and the method returns null.
                    if (relevantRoom == null)
                    {
                        break;
                    }

                    switch (relevantRoom.roomType)
                    {
                        case RoomType.FoodRoom:
                            interactionTypes = cafeDeskInteractionTypes;
                            break;

                        case RoomType.ShopRoom:
                            interactionTypes = shopDeskInteractionTypes;
                            break;
                    }
                    break;

                case InteractionItemGroup.Shelves:
                    interactionTypes = shelfInteractionTypes;
                    break;

                case InteractionItemGroup.ConveyorBelts:
                    interactionTypes = conveoyrBeltInteractionTypes;
                    break;

                case InteractionItemGroup.InformationDisplays:
                    interactionTypes = informationDisplayInteractionTypes;
                    break;

                case InteractionItemGroup.InformationDesks:
                    interactionTypes = informationDeskInteractionTypes;
                    break;

                case InteractionItemGroup.WorkItems:
                    interactionTypes = workItemInteractionTypes;
                    break;

                case InteractionItemGroup.FoodItems:
                    if (relevantRoom != null)
                    {
                        interactionTypes = foodItemInteractionTypes;
                    }
                    else
                    {
                        interactionTypes = snackItemInteractionTypes;
                    }
                    break;

                case InteractionItemGroup.TrashItems:
                    interactionTypes = trashItemInteractionTypes;
                    break;
            }
        }

        if (interactionTypes == null)
        {
            return null;
        }

        // The terminal area number is used only for persons in the open zone and is -1 otherwise.
        // The secure and international numbers default to 0 outside their zones, and the
        // international one is set only for passengers.
        int genericAreaNumber = requestingPerson.currentGenericZoneType == GenericZoneType.OpenZone ?
            AreaManager<TerminalArea>.GetAreaNumber(requestPosition) : -1;

        int secureAreaNumber = requestingPerson.currentGenericZoneType == GenericZoneType.SecureZone ?
            AreaManager<ZoneArea>.GetAreaNumber(requestPosition) : 0;

        int internationalAreaNumber = (requestingPerson.personType == PersonType.Passenger
            && requestingPerson.currentSpecificZoneType == SpecificZoneType.InternationalZone) ?
            AreaManager<InternationalArea>.GetAreaNumber(requestPosition) : 0;

        int currentIndex = 0;

        int listLength = interactionTypes.Length;

        if (randomizationCounter == 10)
        {
            Utils.ShuffleList(randomIndexes);
            randomizationCounter = 0;
        }
        else
        {
            randomizationCounter++;
        }

        // Sets the rotation start. thisIndex is incremented before use and wraps to 0 at
        // listLength, so the loop visits every type exactly once. Example with three types: a
        // start of 1 visits 2, 0, 1, and a start of 7 wraps at once and visits 0, 1, 2.
        int thisIndex = randomIndexes[Utils.RandomRangeI(0, listLength - 1)];
        while (currentIndex < listLength)
        {
            currentIndex++;
            thisIndex++;

            if (thisIndex >= listLength)
            {
                thisIndex = 0;
            }

            Enums.ItemType currentItemType = interactionTypes[thisIndex];

            if (relevantRoom != null)
            {
                // For desks, the room's least occupied item of this type for the person type
                // becomes the only candidate.
                if (interactionGroup == InteractionItemGroup.Desks)
                {
                    itemListToReturn.Clear();
                    itemListToReturn.Add(relevantRoom.GetLeastOccupiedRoomItem(currentItemType, requestingPerson.personType, true));
                }
                else if (interactionGroup == InteractionItemGroup.ConveyorBelts)
                {
                    // For conveyor belts, the candidates come from the room based on the
                    // requesting person. The returned list replaces the shared one.
                    itemListToReturn.Clear();
                    itemListToReturn = relevantRoom.AttemptGetRelevantRoomItemByOwningParentReferenceID(requestingPerson);
                }
                else
                {
                    // Other groups inside a room return directly from the room or ItemsManager
                    // helper, chosen by distance type. On failure they move on to the next type
                    // without using the candidate list.
                    if (distanceType == DistanceType.Random)
                    {
                        if (relevantRoom.TryGetRandomRoomItems(currentItemType, preferredPersonType, requestingPerson.ReferenceID, true, checkVacant, checkAccessible, out InteractionItemAndPointPackage result))
                        {
                            return result;
                        }

                        continue;
                    }
                    else if (distanceType == DistanceType.Nearest)
                    {
                        if (ItemsManager.TryGetNearestAvailableRoomItem(currentItemType, requestPosition, relevantRoom.roomStartPos, relevantRoom.roomEndPos, preferredPersonType, requestingPerson.ReferenceID, checkVacant, checkAccessible, true, requestingPerson.floor, out InteractionItemAndPointPackage result))
                        {
                            return result;
                        }

                        continue;
                    }
                }

                // Each candidate must be an InteractionItemModel and accessible. An inaccessible
                // one gets one access-point refresh before it is skipped. The first candidate that
                // offers a free point is packaged and returned.
                for (int i = 0; i < itemListToReturn.Count; i++)
                {
                    tempInteractionItem = (itemListToReturn[i] as InteractionItemModel);

                    if (tempInteractionItem == null)
                    {
                        continue;
                    }

                    if (!tempInteractionItem.isAccessible)
                    {
                        tempInteractionItem.UpdateAccessPoints();
                        if (!tempInteractionItem.isAccessible)
                        {
                            continue;
                        }
                    }

                    tempInteractionPoint = tempInteractionItem.GetRandomAvailableInteractionPoint(preferredPersonType, checkVacant, checkAccessible, requestingPerson.ReferenceID);

                    if (tempInteractionPoint != null)
                    {
                        return new InteractionItemAndPointPackage(tempInteractionItem, tempInteractionPoint);
                    }
                }
            }
            else
            {
                // Outside a room, the long overload also filters by the person's zone types and
                // area numbers. ignoreLimitations switches to the short overload, which uses only
                // type, position, person type, ID and range. The trash group sets the extra flag
                // in the long overload.
                if (!ignoreLimitations)
                {
                    if (ItemsManager.TryGetNearestInteractionItems(
                        currentItemType,
                        requestPosition,
                        preferredPersonType,
                        requestingPerson.currentGenericZoneType,
                        requestingPerson.currentSpecificZoneType,
                        requestingPerson.ReferenceID,
                        genericAreaNumber,
                        secureAreaNumber,
                        internationalAreaNumber,
                        true,
                        checkVacant,
                        checkAccessible,
                        maxRange,
                        interactionGroup == InteractionItemGroup.TrashItems,
                        out InteractionItemAndPointPackage result))
                    {
                        return result;
                    }
                }
                else
                {
                    if (ItemsManager.TryGetNearestInteractionItems(
                        currentItemType,
                        requestPosition,
                        preferredPersonType,
                        requestingPerson.ReferenceID,
                        maxRange,
                        out InteractionItemAndPointPackage result
                    )) {
                        return result;
                    }
                }
            }
        }

        // Reached only when every type in the list failed.
        return null;
    }

    #endregion

    internal void ValidateAircraftReferenceObjects()
    {
        PlaceableStructure[] hangars = GetArrayOfSpecificStructureType(Enums.StructureType.AircraftHangar);

        // Treats every AircraftHangar entry as a HangarController and runs its
        // post-deserialization validation.
        for (int i = 0; i < hangars.Length; i++)
        {
            (hangars[i] as HangarController).PostDeserializationValidation();
        }
    }

    /// <summary>
    /// Finds the nearest available depot holding the requested fuel type. The depot's load is
    /// compared against 0 and 1: unloading needs a load above 0, and loading needs a load below 1.
    /// Later depots win ties. Returns null when none qualify.
    /// </summary>
    public FuelDepotController GetAvailableFuelDepot(Vector2 referencePosition, TransitDirection loadingDirection, FuelType fuelType)
    {
        float distance = float.MaxValue;

        FuelDepotController closestDepot = null;
        DynamicSimpleArray<PlaceableStructure> depots = buildingArrayManager.GetStructureArrayByType(StructureType.FuelDepot);

        for (int i = 0; i < depots.Length; i++)
        {
            if (depots.array[i] is FuelDepotController fuelDepot
                && fuelDepot.IsAvailable()
            ) {
                if (loadingDirection == TransitDirection.Unloading && fuelDepot.GetTotalFuelDepotLoadInPercent() <= 0)
                {
                    continue;
                }

                if (loadingDirection == TransitDirection.Loading && fuelDepot.GetTotalFuelDepotLoadInPercent() >= 1)
                {
                    continue;
                }

                if (fuelDepot.GetDepotFuelType() != fuelType)
                {
                    continue;
                }

                // Can filter out by distance and ensure that we only find depots which contain the correct fuel type

                var newDistance = Utils.GetDistance(depots.array[i].transform.position, referencePosition);
                // Uses <= so that, at equal distance, the later depot in the array is kept.
                if (newDistance <= distance)
                {
                    distance = newDistance;
                    closestDepot = fuelDepot;
                }
            }
        }

        return closestDepot;
    }

    public CateringDepotController GetAvailableCateringDepot(Vector2 referencePosition, int assignedTerminalNbr)
    {
        // Searches in two passes. The first collects available, stocked depots belonging to
        // assignedTerminalNbr. Only when that pass finds none does the second collect every
        // available, stocked depot. The first entry of the ordered list is returned, or null when
        // none qualify.
        CateringDepotController closestDepot = null;
        DynamicSimpleArray<PlaceableStructure> depots = buildingArrayManager.GetStructureArrayByType(StructureType.CateringDepot);
        availableCateringDepots.Clear();

        for (int i = 0; i < 2; i++)
        {
            bool findTerminalOnly = i == 0;

            for (int j = 0; j < depots.Length; j++)
            {
                // closestDepot is only a loop variable here. The actual choice comes from the
                // sorted list after the loops.
                closestDepot = depots.array[j] as CateringDepotController;
                if (closestDepot != null
                    && closestDepot.IsAvailable()
                ) {
                    // Depots with no stored meals are never candidates.
                    if (closestDepot.GetTotalMealStorageLoadInPercent() <= 0)
                    {
                        continue;
                    }

                    if (!findTerminalOnly || (findTerminalOnly && closestDepot.TerminalNumber == assignedTerminalNbr))
                    {
                        availableCateringDepots.Add(new Tuple<CateringDepotController, float, int>(closestDepot, Utils.GetDistance2D(closestDepot.Position, referencePosition), closestDepot.GetExpectedCateringTrucks()));
                    }
                }
            }

            if (findTerminalOnly && availableCateringDepots.Count > 0)
            {
                break;
            }
        }

        if (availableCateringDepots.Count >= 2)
        {
            // Orders by most stored meals, then fewest expected catering trucks, then shortest 2D
            // distance. Example: A has 50 meals, 2 trucks, 30 away; B has 50 meals, 1 truck, 80
            // away; C has 40 meals. The order is B, A, C, so B is returned although it is farther.
            availableCateringDepots = availableCateringDepots.OrderByDescending(x => x.Item1.StoredMeals)
                .ThenBy(x => x.Item3)
                .ThenBy(x => x.Item2)
                .ToList();
        }

        if (availableCateringDepots.Count >= 1)
        {
            return availableCateringDepots[0].Item1;
        }

        return null;
    }

    public WasteDepotController GetAvailableWasteDepot(Vector2 referencePosition, int assignedTerminalNbr)
    {
        // Both passes always run, because nothing breaks after the terminal pass. That pass only
        // seeds the current pick, and the second pass compares every available depot that is not
        // full. Starting both values at float.MaxValue makes the first candidate always accepted.
        float distance = float.MaxValue;
        float wasteStored = float.MaxValue;

        WasteDepotController closestDepot = null;
        DynamicSimpleArray<PlaceableStructure> depots = buildingArrayManager.GetStructureArrayByType(StructureType.WasteDepot);

        for (int i = 0; i < 2; i++)
        {
            bool findTerminalOnly = i == 0;

            for (int j = 0; j < depots.Length; j++)
            {
                WasteDepotController currentDepot = depots.array[j] as WasteDepotController;
                if (currentDepot != null
                    && currentDepot.IsAvailable()
                ) {
                    // Depots at or above full storage are skipped.
                    if (currentDepot.WasteStoragePercent >= 1)
                    {
                        continue;
                    }

                    // Ensure that the find terminal depot, if applicable, belongs to this specific terminal
                    if (!findTerminalOnly || (findTerminalOnly && currentDepot.TerminalNumber == assignedTerminalNbr))
                    {
                        var newDistance = Utils.GetDistance2D(depots.array[j].Position, referencePosition);
                        var newWasteStorageAmount = currentDepot.storedWaste;
                        // A candidate replaces the current pick if it is no farther away, or if it
                        // is at most 1.5 times as far while storing at most 80% of the pick's
                        // waste. Example: pick 40 away storing 100; a depot 55 away (ratio 1.375)
                        // storing 70 (0.7) replaces it, while one storing 90 does not.
                        if (newDistance <= distance ||
                            (newDistance / distance <= 1.5f &&
                            newWasteStorageAmount / wasteStored <= 0.8f)
                        ) {
                            distance = newDistance;
                            wasteStored = newWasteStorageAmount;
                            closestDepot = currentDepot;
                        }
                    }
                }
            }
        }

        return closestDepot;
    }

    /// <summary>
    /// Uses the same load rules as the fuel search, with no fluid-type filter. Later depots win
    /// ties, and the result is null when none qualify.
    /// </summary>
    public DeicingFluidDepotController GetAvailableDeicingFluidDepot(Vector2 referencePosition, TransitDirection loadingDirection)
    {
        float distance = float.MaxValue;

        DeicingFluidDepotController closestDepot = null;
        DynamicSimpleArray<PlaceableStructure> depots = buildingArrayManager.GetStructureArrayByType(StructureType.DeicingFluidDepot);

        for (int i = 0; i < depots.Length; i++)
        {
            DeicingFluidDepotController fluidDepo = depots.array[i] as DeicingFluidDepotController;
            if (fluidDepo != null
                && fluidDepo.IsAvailable()
            ) {
                if (loadingDirection == TransitDirection.Unloading && fluidDepo.GetDepotLoadInPercent() <= 0)
                {
                    continue;
                }

                if (loadingDirection == TransitDirection.Loading && fluidDepo.GetDepotLoadInPercent() >= 1)
                {
                    continue;
                }

                var newDistance = Utils.GetDistance(depots.array[i].transform.position, referencePosition);
                if (newDistance <= distance)
                {
                    distance = newDistance;
                    closestDepot = fluidDepo;
                }
            }
        }

        return closestDepot;
    }

    #region ArrayProcessers

    public void AddToObjectsList(PlaceableObject plo)
    {
        // A byte reference that is already registered adds nothing and only logs an error. The
        // string key is added without its own check, so a string ID already present under
        // different bytes makes Dictionary.Add throw before any array is touched.
        if (!CheckIfObjectExists(plo.ReferenceBytes))
        {
            allPlaceableObjectsDict.Add(plo.ReferenceID, plo);
            allPlaceableObjectsDictByte.Add(plo.ReferenceBytes, plo);

            // This way we can re map the location without running a loop
            plo.objectManagerIndex = allObjectsArray.Add(plo);

            // Re references it as well in the additional array
            buildingArrayManager.AddObject(plo);

            // Structures, items and rooms are exclusive branches, and rooms get no stored slot.
            // Job-task membership is checked separately, so an object of any kind can also join
            // that array.
            if (plo is PlaceableStructure pls)
            {
                pls.structureManagerIndex = allStructuresArray.Add(pls);
            }
            else if (plo is PlaceableItem pli)
            {
                pli.itemManagerIndex = allItemsArray.Add(pli);
            }
            else if (plo is PlaceableRoom plr)
            {
                allRoomsArray.Add(plr);
            }

            if (plo is IJobTaskObject)
            {
                allJobTaskArray.Add(plo as IJobTaskObject);
            }
        }
        else
        {
            Debug.LogError("CRITICAL ERROR: Reference already exists, is the universe doomed? Was using template tool: " + Singleton<TemplateController>.Instance.IsPlacingTemplate());
        }
    }

    public void RemoveFromObjectList(PlaceableObject plo)
    {
        // Reverses AddToObjectsList using the slots stored at registration. It relies on those
        // stored indexes still pointing at this object. Dictionary.Remove simply returns false
        // when a key is absent.
        allPlaceableObjectsDict.Remove(plo.ReferenceID);
        allPlaceableObjectsDictByte.Remove(plo.ReferenceBytes);

        allObjectsArray.Remove(plo.objectManagerIndex);

        // Remove it from the additional array
        buildingArrayManager.RemoveObject(plo);

        if (plo is PlaceableStructure pls)
        {
            allStructuresArray.Remove(pls.structureManagerIndex);
        }
        else if (plo is PlaceableItem pli)
        {
            allItemsArray.Remove(pli.itemManagerIndex);
        }
        else if (plo.objectType == ObjectType.Room)
        {
            allRoomsArray.Remove(plo as PlaceableRoom);
        }

        if (plo is IJobTaskObject)
        {
            allJobTaskArray.Remove(plo as IJobTaskObject);
        }
    }

    #endregion

    public int GetObjectListCount()
    {
        return allObjectsArray.Length;
    }

    /// <summary>
    /// The tuple holds (toConstruct, toDemolish, toRemove). Unbuilt, unplanned structures count as
    /// toConstruct and unbuilt, unplanned items as toDemolish. Objects marked for demolition count
    /// as toRemove. Tiled buildables waiting to be built are added to toConstruct.
    /// </summary>
    public Tuple<int, int, int> GetNbrOfObjectsToConstruct()
    {
        // Built, planned and unmarked objects fall into neither branch and add nothing. Rooms
        // never count toward toConstruct or toDemolish. An unbuilt, unplanned object that is
        // marked for demolition counts only as toRemove.
        int toConstruct = 0, toDemolish = 0, toRemove = 0;

        for (int i = 0; i < allObjectsArray.Length; i++)
        {
            PlaceableObject currentObject = allObjectsArray.array[i];

            if (currentObject.isBuilt || currentObject.IsPlanned || currentObject.isMarkedForDemolish)
            {
                if (currentObject.isMarkedForDemolish)
                {
                    toRemove++;
                    continue;
                }
            }
            else
            {
                if (currentObject.objectType == ObjectType.Structure)
                {
                    toConstruct++;
                }
                else if (currentObject.objectType == ObjectType.Item)
                {
                    toDemolish++;
                }
            }
        }

        // Tiled buildables are counted by TiledObjectsManager, not through the object registry.
        toConstruct += Singleton<TiledObjectsManager>.Instance.GetBuildablesCountWhere(
            (buildable) => buildable.BuildStatus == Enums.ConstructionType.ToBuild
        );

        return new Tuple<int, int, int>(toConstruct, toDemolish, toRemove);
    }

    public void UpdateAllChangable()
    {
        // Runs a full refresh of every connectable piece in a fixed sequence: taxiway nodes,
        // builders and runway links; generic, road, conveyor and taxiway-center builders; wall
        // validation and tile builders; conveyor nodes and belt connections; stand remote status,
        // interaction access points, desk queues, IT repairs and road nodes; then an attempt to
        // merge all tiles.
        Singleton<TaxiwayController>.Instance.UpdateAllTaxiwayNodes();

        Singleton<TaxiwayController>.Instance.UpdateAllTaxiwayBuilders();

        Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();

        UpdateBuilderByType<GenericBuilder, PlaceableItem>(GetDynamicArrayOfSpecificItemType(ItemType.CounterTop));

        UpdateBuilderByType<GenericBuilder, PlaceableItem>(GetDynamicArrayOfSpecificItemType(ItemType.Hedge));

        UpdateBuilderByType<RoadBuilder, PlaceableStructure>(GetDynamicArrayOfSpecificStructureType(StructureType.Road));

        UpdateBuilderByType<ConveyorBeltBuilder, PlaceableItem>(GetDynamicArrayOfSpecificItemType(ItemType.ConveyorBelt));

        UpdateBuilderByType<ConveyorBeltBuilder, PlaceableItem>(GetDynamicArrayOfSpecificItemType(ItemType.ConveyorBelt));

        UpdateBuilderByType<TaxiwayCenterBuilder, PlaceableStructure>(GetDynamicArrayOfSpecificStructureType(StructureType.TaxiwayNode));

        Singleton<TiledObjectsManager>.Instance.ValidateWalls();

        Singleton<TileBuilderManager>.Instance.UpdateAll();

        Singleton<ConveyorBeltSystemController>.Instance.UpdateAllConveyorBeltNodes();

        Singleton<ConveyorBeltSystemController>.Instance.UpdateAllBeltConnections();

        UpdateAllStandsRemoteStatus();

        UpdateAllInteractionItems();

        UpdateAllDesks();

        UpdateAllITObjects();

        Singleton<TrafficController>.Instance.UpdateAllRoadNodes();

        TileMerger.AttemptMergeAll();
    }

    public void UpdateAllAgentChangeable()
    {
        // Refreshes agent-facing state in this order: room states, parked vehicles, automated
        // check-in desk activation, then interaction-point occupation.
        UpdateRoomStates();

        UpdateAllParkingObjects();

        AttemptReactivateAllAutomatedCheckInDesks();

        VerifyAllInteractionItemOccupationStates();
    }

    public void UpdateBuilderByType<T, P>(DynamicSimpleArray<P> listToUpdate) where T : IBuilderObject where P : PlaceableObject
    {
        // Calls UpdatePiece on the T component of each non-null entry. Entries without that
        // component are skipped.
        for (int i = 0; i < listToUpdate.Length; i++)
        {
            if (listToUpdate.array[i] != null)
            {
                T builderObject = listToUpdate.array[i].GetComponent<T>();

                if (builderObject != null)
                {
                    builderObject.UpdatePiece();
                }
            }
        }
    }

    public void UpdateBuildersByTypeAndPos<T, P>(Vector2 firstPos, Vector2 secondPos, float nodeDiameter, int floor, Func<Vector3, P> getObjectAtPosition) where T : IBuilderObject where P : PlaceableObject
    {
        // Widens the two corners by half a node outward and snaps them to multiples of 0.5. The
        // method then samples a grid between them, plus one node beyond each side, and refreshes
        // the T builder of whatever object getObjectAtPosition returns at each point.
        firstPos = new Vector2(Utils.RoundToNearestGivenNumber(firstPos.x - nodeDiameter / 2, 0.5f), Utils.RoundToNearestGivenNumber(firstPos.y - nodeDiameter / 2, 0.5f));
        secondPos = new Vector2(Utils.RoundToNearestGivenNumber(secondPos.x + nodeDiameter / 2, 0.5f), Utils.RoundToNearestGivenNumber(secondPos.y + nodeDiameter / 2, 0.5f));

        // Example with nodeDiameter 1 and a span of three nodes on each axis: xDist and yDist
        // round to magnitude 3, yxDist is (4, 4), and the array holds (4 + 2) × (4 + 2) = 36
        // points, with i and j running from -1 to 4.
        float xDist = (float)Math.Round((firstPos.x - secondPos.x) / nodeDiameter);
        float yDist = (float)Math.Round((firstPos.y - secondPos.y) / nodeDiameter);

        Vector2 yxDist = new Vector2(Math.Abs(xDist) + 1, Math.Abs(yDist) + 1);
        Vector3[] vectorArray = new Vector3[(int)((yxDist.x + 2) * (yxDist.y + 2))];

        int index = 0;
        for (int i = -1; i < yxDist.x + 1; i++)
        {
            for (int j = -1; j < yxDist.y + 1; j++)
            {
                // Each point steps from firstPos by i and j nodes, subtracted, with z set to the
                // floor number.
                vectorArray[index] = new Vector3(firstPos.x - i * nodeDiameter, firstPos.y - j * nodeDiameter, floor);
                index++;
            }
        }

        for (int i = 0; i < vectorArray.Length; i++)
        {
            var structure = getObjectAtPosition(vectorArray[i]);

            // Points with no object of type P are skipped, as are objects without a T builder.
            if (structure == null)
            {
                continue;
            }

            T builderObject = structure.GetComponent<T>();
            builderObject?.UpdatePiece();
        }
    }

    public void UpdateBuildersByTypeAndWithinPos<T, P>(
        DynamicSimpleArray<P> arrayToUpdate,
        Vector2 position,
        float range
    ) where T : IBuilderObject where P : PlaceableObject
    {
        // Does nothing until loading has finished. Afterwards it refreshes the T builder of each
        // entry whose transform lies within range of position, as judged by
        // Utils.IsPositionWithinArea.
        if (!SaveLoadGameDataController.loadComplete)
        {
            return;
        }

        for (int i = 0; i < arrayToUpdate.Length; i++)
        {
            if (arrayToUpdate.array[i] == null)
            {
                continue;
            }

            if (!Utils.IsPositionWithinArea(arrayToUpdate.array[i].transform.position, range, position))
            {
                continue;
            }

            T builderObject = arrayToUpdate.array[i].GetComponent<T>();
            builderObject?.UpdatePiece();
        }
    }

    public void UpdateSurroundingBuilders(Vector2 pos, PlaceableObject plo)
    {
        // Calls before loading has finished do nothing.
        if (!SaveLoadGameDataController.loadComplete)
        {
            return;
        }

        // Only roads, conveyor belts, taxiway nodes, draggable items, fences and cafe counter
        // desks trigger a refresh. Any other object returns without work.
        if (plo is PlaceableRoad
            || plo is ConveyorBeltModel
            || plo is TaxiwayNodeModel
            || plo is DragableItem
            || (plo is PlaceableStructure && (plo as PlaceableStructure).structureType == Enums.StructureType.Fence)
            || (plo is DeskController && (plo as PlaceableItem).itemType == Enums.ItemType.CafeCounter)
        ) {
            // The neighbourhood is one snap size in every direction around pos. It is converted
            // into drag start and end positions and widened by half a snap size, so the sampled
            // grid reaches the neighbouring pieces.
            Vector2 topRight = new Vector2(pos.x + plo.snapSize, pos.y + plo.snapSize);

            Vector2 bottomLeft = new Vector2(pos.x - plo.snapSize, pos.y - plo.snapSize);

            Vector2 startPos = Utils.GetAlteredPositionForDrag(topRight, bottomLeft, true);
            Vector2 endPos = Utils.GetAlteredPositionForDrag(topRight, bottomLeft, false);

            startPos = new Vector2(startPos.x - plo.snapSize / 2f, startPos.y - plo.snapSize / 2f);
            endPos = new Vector2(endPos.x + plo.snapSize / 2f, endPos.y + plo.snapSize / 2f);

            if (plo is PlaceableRoad)
            {
                UpdateBuildersByTypeAndPos<RoadBuilder, PlaceableRoad>(
                    startPos,
                    endPos,
                    plo.snapSize,
                    plo.Floor,
                    GridManager.GetStructureByTypeFromPosition<PlaceableRoad>
                );
            }
            else if (plo is ConveyorBeltModel)
            {
                UpdateBuildersByTypeAndPos<ConveyorBeltBuilder, ConveyorBeltModel>(
                    startPos,
                    endPos,
                    plo.snapSize,
                    plo.Floor,
                    GridManager.GetItemByTypeFromPosition<ConveyorBeltModel>
                );
            }
            else if (plo is TaxiwayNodeModel)
            {
                UpdateBuildersByTypeAndPos<TaxiwayCenterBuilder, TaxiwayNodeModel>(
                    startPos,
                    endPos,
                    plo.snapSize,
                    plo.Floor,
                    GridManager.GetStructureByTypeFromPosition<TaxiwayNodeModel>
                );
            }
            else if (plo is PlaceableStructure && (plo as PlaceableStructure).structureType == Enums.StructureType.Fence)
            {
                UpdateBuildersByTypeAndPos<GenericBuilder, PlaceableStructure>(
                    startPos,
                    endPos,
                    plo.snapSize,
                    plo.Floor,
                    GridManager.GetStructureByTypeFromPosition<PlaceableStructure>
                );
            }
            else if (plo is DragableItem || (plo as PlaceableItem).itemType == Enums.ItemType.CafeCounter)
            {
                // Only draggable items and cafe counter desks reach this branch. Counter tops,
                // food counters and small cafe counters all refresh their neighbours as
                // CounterTop, so these pieces link with one another. Other items refresh
                // neighbours of their own type.
                if ((plo as PlaceableItem).itemType == Enums.ItemType.CounterTop
                    || (plo as PlaceableItem).itemType == Enums.ItemType.FoodCounter
                    || ((plo as PlaceableItem).itemType == Enums.ItemType.CafeCounter
                        && (plo as PlaceableItem).objectSize == Enums.ThreeStepScale.Small)
                )
                {
                    plo.transform.GetComponent<GenericBuilder>()?.UpdateNeighborBuilders(Enums.ItemType.CounterTop);
                }
                else
                {
                    plo.transform.GetComponent<GenericBuilder>()?.UpdateNeighborBuilders((plo as PlaceableItem).itemType);
                }
            }
        }
    }

    public void UpdateAllStandsRemoteStatus()
    {
        // Entries of the AircraftStand array that are not StandModel are skipped.
        PlaceableStructure[] stands = GetArrayOfSpecificStructureType(StructureType.AircraftStand);

        for (int i = 0; i < stands.Length; i++)
        {
            if (stands[i] is StandModel stand)
            {
                stand.UpdateRemoteStatus();
            }
        }
    }

    public void UpdateAllInteractionItems()
    {
        for (int i = 0; i < allItemsArray.Length; i++)
        {
            if (allItemsArray.array[i] is InteractionItemModel interactionItem)
            {
                // Recomputes access points on every interaction item, which the interaction search
                // reads through isAccessible.
                interactionItem.UpdateAccessPoints();
            }
        }
    }

    public void UpdateAllDesks()
    {
        for (int i = 0; i < allItemsArray.Length; i++)
        {
            if (allItemsArray.array[i] is DeskController desk)
            {
                // Has each desk recheck its queue occupancy.
                desk.ValidateQueueOccupancy();
            }
        }
    }

    public void UpdateAllITObjects()
    {
        // Repairs run only while no power surge incident is active. Every broken item of a type
        // listed for that incident is restored to condition 1, marked unbroken, and has its
        // functionality updated. During a surge nothing is repaired.
        if (!Singleton<IncidentController>.Instance.IsIncidentActive(Enums.IncidentType.PowerSurge))
        {
            List<PlaceableItem> fixableItems = new List<PlaceableItem>();
            
            Enums.ItemType[] itTypes = IncidentController.incidentItems[Enums.IncidentType.PowerSurge];

            for (int j = 0; j < itTypes.Length; j++)
            {
                fixableItems.AddRange(GetArrayOfSpecificItemType(itTypes[j]).ToList());
            }

            for (int i = 0; i < fixableItems.Count; i++)
            {
                if (fixableItems[i].isBroken)
                {
                    fixableItems[i].Condition = 1;
                    fixableItems[i].isBroken = false;
                    fixableItems[i].UpdateObjectFunctionality();
                }
            }
        }
    }

    public void UpdateAllParkingObjects()
    {
        for (int i = 0; i < allObjectsArray.Length; i++)
        {
            // Every object implementing IVehicleAccessible revalidates its parked vehicles,
            // whatever its kind.
            if (allObjectsArray.array[i] is IVehicleAccessible vehicleAccessible)
            {
                vehicleAccessible.ValidateParkedVehicles();
            }
        }
    }

    public void VerifyAllInteractionItemOccupationStates()
    {
        for (int i = 0; i < allItemsArray.Length; i++)
        {
            if (allItemsArray.array[i] is InteractionItemModel interactionItem)
            {
                interactionItem.VerifyCurrentOccupation();
            }
        }
    }

    public void AttemptReactivateAllAutomatedCheckInDesks()
    {
        for (int i = 0; i < allItemsArray.Length; i++)
        {
            // Automated check-in desks reapply their own shouldBeActivated value. Desks that are
            // not automated are left untouched.
            if (allItemsArray.array[i] is CheckInDeskController checkInDesk
                && checkInDesk.isAutomated
            )
            {
                allItemsArray.array[i].ToggleActivation(checkInDesk.shouldBeActivated, true);
            }
        }
    }

    public void AttemptReopenAllRooms()
    {
        for (int i = 0; i < allRoomsArray.Length; i++)
        {
            // Passes each room its own current isActivated value with the second flag false,
            // re-running the activation logic for the state the room already has.
            allRoomsArray.array[i].ToggleActivation(allRoomsArray.array[i].isActivated, false);
        }
    }

    public void UpdateRoomStates()
    {
        for (int i = 0; i < allRoomsArray.Length; i++)
        {
            // For each room, children are updated first, then its specific graphics are shown,
            // then job task creation is checked.
            allRoomsArray.array[i].UpdateAllChildObjects();
            allRoomsArray.array[i].ToggleSpecificRoomTypeGraphics(true);

            allRoomsArray.array[i].VerifyJobTaskCreation();
        }
    }

    public void UpdateAllRunwayLetters() // This changes if removed, added or node changed
    {
        // Sets the L, R or C marker sprites at both ends of every runway. Returns early when there
        // are no runways.
        PlaceableStructure[] runways = GetArrayOfSpecificStructureType(StructureType.Runway);

        if (runways.Length == 0)
        {
            return;
        }

        RunwayModel northRunway = runways[0] as RunwayModel;
        RunwayModel southRunway = runways[0] as RunwayModel;
        RunwayModel eastRunway = runways[0] as RunwayModel;
        RunwayModel westRunway = runways[0] as RunwayModel;

        int runwayNSAmount = 0;
        int runwayWECount = 0;

        // Loop through all to define a baseplate to match aginst
        float furthestNorthBound = 0;
        float furthestSouthBound = float.MaxValue;
        float furthestEastBound = 0;
        float furthestWestBound = float.MaxValue;

        for (int i = 0; i < runways.Length; i++)
        {
            RunwayModel currentRunway = (runways[i] as RunwayModel);

            // Every runway starts with C on both ends. Only the two outermost runways of each
            // orientation are relabelled below, so with three parallel runways the middle one
            // keeps C.
            currentRunway.leftNumberExtra.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterC;
            currentRunway.rightNumberExtra.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterC;

            // East-west runways are ranked by y: the largest y goes to eastRunway and the smallest
            // to westRunway. North-south runways are ranked by x: the largest x goes to
            // northRunway and the smallest to southRunway. Ties go to the later runway because of
            // >= and <=.
            if (currentRunway.direction == Direction.E || currentRunway.direction == Direction.W)
            {
                runwayWECount++;

                if (currentRunway.Position.y >= furthestNorthBound)
                {
                    furthestNorthBound = currentRunway.Position.y;
                    eastRunway = currentRunway;
                }

                if (currentRunway.Position.y <= furthestSouthBound)
                {
                    furthestSouthBound = currentRunway.Position.y;
                    westRunway = currentRunway;
                }
            }
            else
            {
                runwayNSAmount++;

                if (currentRunway.Position.x >= furthestEastBound)
                {
                    furthestEastBound = currentRunway.Position.x;
                    northRunway = currentRunway;
                }

                if (currentRunway.Position.x <= furthestWestBound)
                {
                    furthestWestBound = currentRunway.Position.x;
                    southRunway = currentRunway;
                }
            }
        }

        if (runwayWECount > 1)
        {
            // Example: east-west runways at y 100, 50 and 0, all facing E. The one at y 100 gets L
            // on its left end and R on its right, the one at y 0 gets R and L, and the one at y 50
            // keeps C. A runway facing W has its pair swapped.
            eastRunway.leftNumberExtra.sprite = eastRunway.direction == Direction.E ?
                SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterL :
                SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterR;

            eastRunway.rightNumberExtra.sprite = eastRunway.direction == Direction.E ?
                SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterR :
                SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterL;

            westRunway.leftNumberExtra.sprite = westRunway.direction == Direction.E ?
                SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterR :
                SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterL;
            westRunway.rightNumberExtra.sprite = westRunway.direction == Direction.E ?
                SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterL :
                SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterR;
        }
        else if (runwayWECount == 1)
        {
            // With a single runway of this orientation, eastRunway and westRunway both point at
            // it, and both marker sprites are cleared so it shows no extra letter.
            eastRunway.leftNumberExtra.sprite = null;
            eastRunway.rightNumberExtra.sprite = null;
            westRunway.leftNumberExtra.sprite = null;
            westRunway.rightNumberExtra.sprite = null;
        }

        if (runwayNSAmount > 1)
        {
            // Mirrors the east-west case, with direction S deciding which end gets L.
            northRunway.leftNumberExtra.sprite = northRunway.direction == Direction.S ?
                SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterL :
                SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterR;

            northRunway.rightNumberExtra.sprite = northRunway.direction == Direction.S ?
                SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterR :
                SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterL;

            southRunway.leftNumberExtra.sprite = southRunway.direction == Direction.S ?
                SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterR :
                SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterL;
            southRunway.rightNumberExtra.sprite = southRunway.direction == Direction.S ?
                SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterL :
                SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetterR;
        }
        else if (runwayNSAmount == 1)
        {
            northRunway.leftNumberExtra.sprite = null;
            northRunway.rightNumberExtra.sprite = null;
            southRunway.leftNumberExtra.sprite = null;
            southRunway.rightNumberExtra.sprite = null;
        }
    }

    public void ToggleQueues()
    {
        DynamicSimpleArray<PlaceableItem> queues = buildingArrayManager.GetItemArrayByType(ItemType.QueuePoint);
        // Treats every QueuePoint entry as a QueuePointModel. Each overlay is inverted from its
        // own current state, so mixed states stay mixed. ShowHideQueueOverlays sets them all to
        // the same state instead.
        for (int i = 0; i < queues.Length; i++)
        {
            (queues.array[i] as QueuePointModel).ToggleQueueOverlay(!(queues.array[i] as QueuePointModel).IsQueueOverlayActivated());
        }
    }

    public void ShowHideQueueOverlays(bool status)
    {
        DynamicSimpleArray<PlaceableItem> queues = buildingArrayManager.GetItemArrayByType(ItemType.QueuePoint);
        for (int i = 0; i < queues.Length; i++)
        {
            (queues.array[i] as QueuePointModel).ToggleQueueOverlay(status);
        }
    }

    public void ToggleRooms()
    {
        // A room's sprite is switched on only if it was hidden and the room is on the current
        // floor. Every other room's sprite is switched off.
        for (int i = 0; i < allRoomsArray.Length; i++)
        {
            PlaceableRoom plr = allRoomsArray.array[i];

            plr.ToggleSprite(!plr.spriteTransform.gameObject.activeInHierarchy && plr.Floor == FloorManager.currentFloor);
        }
    }

    public void ShowHideRooms(bool value)
    {
        // Rooms on other floors are always hidden, whatever value is passed.
        for (int i = 0; i < allRoomsArray.Length; i++)
        {
            PlaceableRoom plr = allRoomsArray.array[i];

            plr.ToggleSprite(value && plr.Floor == FloorManager.currentFloor);
        }
    }

    public void SpawnStructure(StructureType structureType)
    {
        // Each SpawnStructure overload resolves a prefab and hands it to placement. An unknown
        // combination resolves to null and only logs a message.
        TryToSpawnStructure(GetStructureGameObject(structureType));
    }

    public void SpawnStructure(StructureType structureType, RoadType roadType)
    {
        TryToSpawnStructure(GetStructureGameObject(structureType, roadType));
    }

    public void SpawnStructure(StructureType structureType, ThreeStepScale size, QualityType quality = QualityType.Medium, int variationIndex = 0)
    {
        TryToSpawnStructure(GetStructureGameObject(structureType, size, quality, variationIndex));
    }

    private void TryToSpawnStructure(GameObject objectToPlace, TemplateObject templateObject = null)
    {
        // With a template object, its rotation and entry go to the placement controller. Otherwise
        // placement starts at rotation 0.
        if (objectToPlace != null)
        {
            if (templateObject == null)
            {
                objectPlacementController.SetObject(objectToPlace, 0);
            }
            else
            {
                objectPlacementController.SetObject(objectToPlace, templateObject.rot, templateObject);
            }
        }
        else
        {
            Debug.Log("Object is null, can not spawn null in world. Are you Alex?");
        }
    }

    public void SpawnItem(ItemType itemType)
    {
        TryToSpawnItem(GetItemGameObject(itemType));
    }

    public void SpawnItem(ItemType itemType, ThreeStepScale size, QualityType quality, int variationIndex)
    {
        TryToSpawnItem(GetItemGameObject(itemType, size, quality, variationIndex));
    }

    /// <summary>
    /// The object count minus one for the template being spawned. VerifyTemplatePlacement compares
    /// its call count against this value.
    /// </summary>
    private int templateItemsToSpawn;
    /// <summary>
    /// Counts VerifyTemplatePlacement calls since the last completed template.
    /// </summary>
    private int spawnedTemplateObjectsButZero;

    public void SpawnTemplate(Template template)
    {
        // Resets the counters, then spawns every template entry in order through the same paths as
        // a manual spawn, with the entry attached.
        templateItemsToSpawn = template.templateObjects.Length - 1;
        spawnedTemplateObjectsButZero = 0;

        for (int i = 0; i < template.templateObjects.Length; i++)
        {
            var templateObject = template.templateObjects[i];

            // Override variation index to ensure that the correct scenes are loaded
            VariationsHandler.currentVariationIndex = templateObject.variation;

            if (templateObject.type.Equals(ObjectType.Item))
            {
                // Subtypes are parsed by enum name, so a subtype that is not a member name makes
                // Enum.Parse throw.
                TryToSpawnItem(GetItemGameObject((ItemType)Enum.Parse(typeof(ItemType), templateObject.subtype), templateObject.size, templateObject.quality, templateObject.variation), templateObject);
            }
            else if (templateObject.type.Equals(ObjectType.Structure))
            {
                TryToSpawnStructure(GetStructureGameObject((StructureType)Enum.Parse(typeof(StructureType), templateObject.subtype), templateObject.size, templateObject.quality, templateObject.variation), templateObject);
            }
            else if (templateObject.type.Equals(ObjectType.Room))
            {
                SpawnRoom(templateObject.roomProperties.roomType, templateObject);
            }
        }
    }

    /// <summary>
    /// Set by ResetRelocation from its argument.
    /// </summary>
    public bool stopPlacement;

    /// <summary>
    /// Flags raised while template objects are confirmed. On completion they trigger a wall builder
    /// update with a wall merge, or a conveyor builder update, and are then cleared.
    /// </summary>
    private bool templateHasWalls;
    private bool templateHasBelts;
    /// <summary>
    /// Placed template objects waiting for a surrounding-builder refresh at completion.
    /// </summary>
    private readonly List<PlaceableObject> placedObjectsFromTemplate = new List<PlaceableObject>();

    public void VerifyTemplatePlacement(PlaceableObject placedObject = null)
    {
        // A null call only counts and returns, so it never runs the completion step itself. A
        // non-null call records the object and completes the template once the counter has already
        // reached templateItemsToSpawn; otherwise it counts. Example: four objects give
        // templateItemsToSpawn 3, three calls raise the counter to 3, and the fourth non-null call
        // completes the template.
        if (placedObject != null)
        {
            placedObjectsFromTemplate.Add(placedObject);
        }
        else
        {
            spawnedTemplateObjectsButZero++;
            return;
        }

        if (!templateHasWalls)
        {
            // Each flag is recomputed only while it is false, so once any placed object sets it,
            // it stays set until completion.
            templateHasWalls = placedObject is ITileSource tileSource && tileSource.TileType == TileType.Wall;
        }

        if (!templateHasBelts)
        {
            templateHasBelts = placedObject is ConveyorBeltModel;
        }

        if (spawnedTemplateObjectsButZero >= templateItemsToSpawn)
        {
            if (templateHasWalls)
            {
                Singleton<TileBuilderManager>.Instance.ScheduleBuilderUpdate(Enums.TileType.Wall, true);
                TileMerger.MergeTileablesByType(Enums.TileType.Wall);
                templateHasWalls = false;
            }

            if (templateHasBelts)
            {
                UpdateBuilderByType<ConveyorBeltBuilder, PlaceableItem>(GetDynamicArrayOfSpecificItemType(ItemType.ConveyorBelt));
                templateHasBelts = false;
            }

            for (int i = 0; i < placedObjectsFromTemplate.Count; i++)
            {
                // Unity's overloaded null check also catches objects destroyed since they were
                // placed, so those are skipped.
                if (placedObjectsFromTemplate[i] != null && placedObjectsFromTemplate[i].transform != null)
                {
                    UpdateSurroundingBuilders(placedObjectsFromTemplate[i].transform.position, placedObjectsFromTemplate[i]);
                }
            }

            placedObjectsFromTemplate.Clear();

            Singleton<TemplateController>.Instance.VerifyPlacedTemplateQueueItems();

            // Resets the counter, so the next template starts counting from 0.
            spawnedTemplateObjectsButZero = 0;
        }
        else
        {
            spawnedTemplateObjectsButZero++;
        }
    }

    private void TryToSpawnItem(GameObject objectToPlace, TemplateObject templateObject = null)
    {
        if (objectToPlace != null)
        {
            // Placement starts at rotation 0 unless a template entry supplies its own rotation.
            objectPlacementController.SetObject(objectToPlace, templateObject == null ? 0 : templateObject.rot, templateObject);
        }
        else
        {
            Debug.Log("Object is null, can not spawn null in world. Are you Alex?");
        }
    }

    public void SpawnZone(GenericZoneType genericZoneType)
    {
        objectPlacementController.SetZone(genericZone, genericZoneType);
    }

    public void SpawnZone(SpecificZoneType specificZoneType)
    {
        objectPlacementController.SetZone(specificZone, specificZoneType);
    }

    public void SpawnRoom(RoomType roomType, TemplateObject template = null)
    {
        // Baggage claim areas use their own prefab. The current planning mode is passed to room
        // placement.
        if (roomType == RoomType.BaggageClaimArea)
        {
            objectPlacementController.SetRoom(baggageClaimRoom, roomType, PlanningMode, template);
        }
        else
        {
            objectPlacementController.SetRoom(room, roomType, PlanningMode, template);
        }
    }

    public void SpawnByType(PlaceableObject placeableObject)
    {
        // Reuses an existing object's GameObject as the prefab for a new placement. Objects that
        // are neither structures nor items are ignored.
        if (placeableObject is PlaceableStructure)
        {
            TryToSpawnStructure(placeableObject.gameObject);
        }
        else if (placeableObject is PlaceableItem)
        {
            TryToSpawnItem(placeableObject.gameObject);
        }
    }

    private GameObject DetermineRoadType(RoadType roadType)
    {
        // Maps the three handled road kinds to their prefabs. Any other value logs and returns
        // null.
        switch (roadType)
        {
            case RoadType.ServiceRoad:
                return serviceRoad;
            case RoadType.PublicRoad:
                return road;
            case RoadType.OneWay:
                return oneWayRoad;
            default:
                Debug.Log("[ERROR]: DetermineRoadType returned a null value!");
                return null;
        }
    }

    /// <returns> Returns null if there is currently no gameObject with that reference </returns>
    public GameObject GetItemGameObject(ItemType itemType)
    {
        // Default prefab per item type, used directly and as the fallback of the sized overload.
        // The three logotype types share one prefab. Unlisted types log and return null.
        switch (itemType)
        {
            case ItemType.CheckInDesk:
                return checkInDesk;
            case ItemType.SelfCheckInDesk:
                return selfCheckInDesk;
            case ItemType.QueuePoint:
                return queuePoint;

            case ItemType.Window:
                return terminalPrefabs.mediumWindow;
            case ItemType.InformationDesk:
                return smallInformationDesk;
            case ItemType.Walkalator:
                return walkalator;
            case ItemType.Sofa:
                return sofa;
            case ItemType.Trashcan:
                return trashcan;
            case ItemType.BusShelter:
                return busShelter;
            case ItemType.Escalator:
                return terminalPrefabs.escalator;
            case ItemType.Stairs:
                return terminalPrefabs.smallStairs;
            case ItemType.Elevator:
                return terminalPrefabs.elevator;
            case ItemType.Chair:
                return chair;
            case ItemType.Armchair:
                return armchair;
            case ItemType.ModularSofa:
                return cafeSeating;
            case ItemType.LaptopTable:
                return laptopTable;
            case ItemType.Bench:
                return bench;
            case ItemType.SecureAreaExit:
                return securityAreaExit;
            case ItemType.ConveyorBelt:
                return conveyorBeltsPrefabs.conveyorBelt;
            case ItemType.OfficeDesk:
                return officeDesk;
            case ItemType.BoardingDesk:
                return smallBoardingDesk;
            case ItemType.PassportDesk:
                return passportDesk;
            case ItemType.Toilet:
                return toilet;
            case ItemType.Urinal:
                return urinal;
            case ItemType.Sink:
                return sink;
            case ItemType.HandDryer:
                return handDryer;
            case ItemType.ShopCounter:
                return shopCounter;
            case ItemType.CafeCounter:
                return cafeCounter;
            case ItemType.FoodCounter:
                return smallFoodCounter;
            case ItemType.CafeFridge:
                return cafeFridge;
            case ItemType.CounterTop:
                return counterTop;
            case ItemType.CookingStation:
                return stoveAndCounter;
            case ItemType.Stove:
                return stove;
            case ItemType.StainlessCounter:
                return stainlessSteelCounter;
            case ItemType.FridgeFreezer:
                return fridgeFreezer;
            case ItemType.VendingMachine:
                return vendingMachineFood;
            case ItemType.BuffetTable:
                return buffetTable;
            case ItemType.GenericConveyorBeltScanner:
                return conveyorBeltsPrefabs.genericBaggageScanner;
            case ItemType.SpecificConveyorBeltScanner:
                return conveyorBeltsPrefabs.specificBaggageScanner;
            case ItemType.ConveyorBeltScanningStation:
                return conveyorBeltsPrefabs.baggageScanningStation;
            case ItemType.BaggageBay:
                return conveyorBeltsPrefabs.baggageBay;
            case ItemType.FlightInformationScreen:
                return airportScreens;
            case ItemType.ConveyorBeltCargoDestroyer:
                return conveyorBeltsPrefabs.conveyorBeltCargoDestroyer;
            case ItemType.Decoration:
                return smallDecoration;
            case ItemType.Door:
                return terminalPrefabs.mediumDoor;
            case ItemType.Plant:
                return largePlant;
            case ItemType.Hedge:
                return hedge;
            case ItemType.LogoDecoration:
                return logoDecoration;
            case ItemType.GateSeating:
                return largeGateSeating;
            case ItemType.Table:
                return smallTable;
            case ItemType.SecurityCheckpoint:
                return mediumSecurityCheckpoint;
            case ItemType.Shelf:
                return smallShelf;
            case ItemType.AirportOfTheYearStatue:
                return airportOfTheYearStatue;
            case ItemType.Statue:
                return statue;
            case ItemType.SmallLogotype:
            case ItemType.MediumLogotype:
            case ItemType.LargeLogotype:
                return smallLogotype;
            case ItemType.FenceGate:
                return fenceGate;
            default:
                print("[ERROR]: Item prefab not found! Item type requested: " + itemType);
                return null;
        }
    }

    /// <returns> Returns null if there is currently no gameObject with that reference </returns>
    public GameObject GetItemGameObject(ItemType itemType, ThreeStepScale itemSize, QualityType qualityType, int variationIndex = 0)
    {
        // Picks a prefab by size, quality or variation for types that have variants. Any
        // combination not matched breaks out to the single-argument overload. Example: a Small
        // CheckInDesk of Medium quality matches neither Low nor High, so it falls back to
        // checkInDesk.
        switch (itemType)
        {
            case ItemType.ConveyorBelt:
                // Variations 1 and 5 share the escalator belt, and 4 and 6 share the high-speed
                // escalator. Any other value falls back to the basic belt.
                switch (variationIndex)
                {
                    case 0:
                        return conveyorBeltsPrefabs.conveyorBelt;
                    case 3:
                        return conveyorBeltsPrefabs.conveyorBeltHighSpeed;
                    case 2:
                        return conveyorBeltsPrefabs.tiltTray;
                    case 1:
                    case 5:
                        return conveyorBeltsPrefabs.conveyorBeltEscalator;
                    case 4:
                    case 6:
                        return conveyorBeltsPrefabs.conveyorBeltHighSpeedEscalator;
                }
                break;
            case ItemType.Door:
                switch (itemSize)
                {
                    case ThreeStepScale.Small:

                        // A small door of any quality other than Low returns the fence gate
                        // prefab.
                        if (qualityType == QualityType.Low)
                        {
                            return terminalPrefabs.smallDoor;
                        }
                        else
                        {
                            return fenceGate;
                        }
                    case ThreeStepScale.Medium:
                        return terminalPrefabs.mediumDoor;
                    case ThreeStepScale.Large:
                        return terminalPrefabs.largeDoor;

                }
                break;
            case ItemType.Window:
                switch (itemSize)
                {
                    case ThreeStepScale.Small:
                        return terminalPrefabs.smallWindow;
                    case ThreeStepScale.Medium:
                        return terminalPrefabs.mediumWindow;
                    case ThreeStepScale.Large:
                        return terminalPrefabs.largeWindow;

                }
                break;
            case ItemType.Plant:
                switch (itemSize)
                {
                    case ThreeStepScale.Small:
                        return smallPlant;
                    case ThreeStepScale.Medium:
                        return mediumPlant;
                    case ThreeStepScale.Large:
                        // For a large plant, Low gives the large plant and High the holiday tree.
                        // Medium falls back through the default overload to largePlant.
                        switch (qualityType)
                        {
                            case QualityType.Low:
                                return largePlant;
                            case QualityType.High:
                                return holidayTree;
                        }
                        break;

                }
                break;
            case ItemType.LogoDecoration:
                switch (itemSize)
                {
                    case ThreeStepScale.Small:
                        return smallLogoDecoration;
                    case ThreeStepScale.Medium:
                        return logoDecoration;
                }
                break;
            case ItemType.GateSeating:
                switch (itemSize)
                {
                    case ThreeStepScale.Small:
                        return smallGateSeating;
                    case ThreeStepScale.Large:
                        return largeGateSeating;
                }
                break;
            case ItemType.Table:
                switch (itemSize)
                {
                    case ThreeStepScale.Small:
                        return smallTable;
                }
                break;
            case ItemType.SecurityCheckpoint:
                switch (itemSize)
                {
                    case ThreeStepScale.Small:
                        return smallSecurityCheckpoint;
                    case ThreeStepScale.Medium:
                        return mediumSecurityCheckpoint;
                    case ThreeStepScale.Large:
                        return largeSecurityCheckpoint;
                }
                break;
            case ItemType.Shelf:
                switch (itemSize)
                {
                    case ThreeStepScale.Small:
                        return smallShelf;
                    case ThreeStepScale.Medium:
                        return mediumShelf;
                    case ThreeStepScale.Large:
                        return largeShelf;
                }
                break;
            case ItemType.InformationDesk:
                switch (itemSize)
                {
                    case ThreeStepScale.Small:
                        return smallInformationDesk;
                    case ThreeStepScale.Medium:
                        return mediumInformationDesk;
                }
                break;
            case ItemType.BoardingDesk:
                // Only Medium and High boarding desks have sized variants, and High offers only
                // the small automated desk. Every other combination falls back to
                // smallBoardingDesk.
                switch (qualityType)
                {
                    case QualityType.Medium:
                        switch (itemSize)
                        {
                            case ThreeStepScale.Small:
                                return smallBoardingDesk;
                            case ThreeStepScale.Medium:
                                return mediumBoardingDesk;
                        }
                        break;
                    case QualityType.High:
                        switch (itemSize)
                        {
                            case ThreeStepScale.Small:
                                return automatedBoardingDesk;
                        }
                        break;
                }
                break;
            case ItemType.ModularSofa:
                switch (itemSize)
                {
                    case ThreeStepScale.Small:
                        switch (qualityType)
                        {
                            case QualityType.Low:
                                return cafeSeating;
                            case QualityType.Medium:
                                return cafeSeatingCorner;
                            case QualityType.High:
                                return armchair;
                        }
                        break;
                }
                break;
            case ItemType.FoodCounter:
                switch (itemSize)
                {
                    case ThreeStepScale.Small:
                        return smallFoodCounter;
                    case ThreeStepScale.Medium:
                        return mediumFoodCounter;
                }
                break;
            case ItemType.CafeCounter:
                switch (itemSize)
                {
                    case ThreeStepScale.Small:
                        return smallCafeCounter;
                    case ThreeStepScale.Large:
                        return cafeCounter;
                }
                break;
            case ItemType.VendingMachine:
                // Variation 0 is the drink machine, and any other value the food machine.
                return variationIndex == 0 ? vendingMachineDrink : vendingMachineFood;
            case ItemType.BuffetTable:
                return buffetTable;
            case ItemType.Stairs:
                switch (itemSize)
                {
                    case ThreeStepScale.Small:
                        return terminalPrefabs.smallStairs;
                    case ThreeStepScale.Medium:
                        return terminalPrefabs.stairs;
                }
                break;
            case ItemType.Walkalator:
                switch (itemSize)
                {
                    case ThreeStepScale.Small:
                        return walkalator;
                    case ThreeStepScale.Medium:
                        return mediumWalkalator;
                    case ThreeStepScale.Large:
                        return largeWalkalator;
                }
                break;
            case ItemType.PassportDesk:
                switch (variationIndex)
                {
                    case 0:
                        return passportDesk;
                    case 1:
                        return automatedPassportCheckpoint;
                }
                break;
            case ItemType.CheckInDesk:
                switch (itemSize)
                {
                    case ThreeStepScale.Small:
                        if (qualityType == QualityType.Low)
                        {
                            return smallCheckInDesk;
                        }
                        else if (qualityType == QualityType.High)
                        {
                            return selfCheckInDesk;
                        }
                        break;
                    case ThreeStepScale.Medium:
                        if (variationIndex == 0)
                        {
                            return checkInDesk;
                        }
                        else if (variationIndex == 1)
                        {
                            return automatedCheckInDesk;
                        }
                        break;
                }
                break;
            case ItemType.Stove:
                switch (itemSize)
                {
                    case ThreeStepScale.Small:
                        return stove;
                    case ThreeStepScale.Medium:
                        // A medium stove gives the stainless counter for variation 0 and the
                        // kitchen sink for any other variation.
                        return variationIndex == 0 ? stainlessSteelCounter : kitchenSink;
                }
                break;
        }

        return GetItemGameObject(itemType);
    }

    /// <returns> Returns null if there is currently no gameObject with that reference </returns>
    public GameObject GetStructureGameObject(StructureType structureType)
    {
        // Default structure prefab per type, also used as the fallback of the sized overload.
        // Unlisted types return null without logging, unlike items.
        switch (structureType)
        {
            case StructureType.BusStop:
                return busStop;
            case StructureType.AirsideShuttleBusStop:
                return airsideShuttleBusStop;
            case StructureType.CarStop:
                return carStop;
            case StructureType.TaxiStop:
                return taxiStop;
            case StructureType.ServiceCarStop:
                return serviceCarStop;
            case StructureType.SubwayEntrance:
                return subwayEntrance;
            case StructureType.ContractorTransferSite:
                return contractorTransferSite;
            case StructureType.DeliverySite:
                return deliverySite;
            case StructureType.Tarmac:
                return tarmac;
            case StructureType.TerminalFoundation:
                return terminalPrefabs.terminalFoundation;
            case StructureType.TerminalWall:
                return terminalPrefabs.terminalWall;
            case StructureType.SideWalk:
                return sidewalk;
            case StructureType.HardFloor:
                return terminalPrefabs.hardFloor;
            case StructureType.SoftFloor:
                return terminalPrefabs.softFloor;
            case StructureType.WoodFloor:
                return terminalPrefabs.woodFloor;
            case StructureType.TiledFloor:
                return terminalPrefabs.tiledFloor;
            case StructureType.WeatherStation:
                return smallWeatherStation;
            case StructureType.BirdStrikePrevention:
                return aircraftStructuresPrefabs.birdStrikePrevention;
            case StructureType.AttachableFuelTank:
                return attachableFuelTank;
            case StructureType.VehicleDepot:
                return basicVehicleDepot;
            case StructureType.ServiceVehicleParkingLot:
                return serviceVehicleParkingLot;
            case StructureType.PersonCarParkingLot:
                return personCarParkingLot;
            case StructureType.AirportPoliceStation:
                return airportPoliceStation;
            case StructureType.EmergencyResponseStation:
                return emergencyResponseStation;
            case StructureType.RoadCheckPoint:
                return roadCheckPoint;
            case StructureType.RoadTunnel:
                return tunnelPrefabs.roadTunnelDown;
            case StructureType.WorldEntranceTunnel:
                return tunnelPrefabs.worldEntranceTunnel;
            case StructureType.CateringDepot:
                return cateringDepot;
            case StructureType.DeicingFluidDepot:
                return deicingFluidDepot;
            case StructureType.WasteDepot:
                return wasteDepot;
            case StructureType.Crosswalk:
                return crosswalk;
            case StructureType.Vegetation:
                return vegetation;
            case StructureType.Taxiway:
                return taxiwaySmall;
            case StructureType.TaxiwayNode:
                return taxiwayNode;
            case StructureType.FlowerBed:
                return flowerBed;
            case StructureType.PAPI:
                return papiLights;
            case StructureType.Fence:
                return fence;
            case StructureType.StreetLight:
                return streetLight;
            case StructureType.FloodLight:
                return floodLightCorner;
            case StructureType.Windsock:
                return windsock;
            case StructureType.Road:
                return road;
            case StructureType.RunwayEntrance:
                return runwayEntrancesPrefabs.runwayEntrance;
            case StructureType.FuelDepot:
                return mediumFuelDepot;
            case StructureType.ATCTower:
                return smallATCTower;
            case StructureType.RadarTower:
                return mediumRadarTower;
            case StructureType.AircraftStand:
                return aircraftStructuresPrefabs.smallStand;
            case StructureType.HelicopterStand:
                return aircraftStructuresPrefabs.smallHelicopterStand;
            case StructureType.AircraftDeicingStand:
                return aircraftStructuresPrefabs.smallDeicingPad;
            case StructureType.AircraftHangar:
                return aircraftStructuresPrefabs.smallHangar;
            case StructureType.Runway:
                return aircraftStructuresPrefabs.smallRunway;
            case StructureType.AirportDecoration:
                return aircraftStructuresPrefabs.airportDecoration;
            case StructureType.Pond:
                return pond;
            default:
                return null;
        }
    }
    public GameObject GetStructureGameObject(PlaceableStructureSerializable plsz)
    {
        // Resolves the prefab for a serialized structure from its stored type, size, quality and
        // variation.
        return GetStructureGameObject(plsz.structureType, plsz.objectSize, plsz.objectQuality, plsz.variationIndex);
    }

    /// <returns> Returns null if there is currently no gameObject with that reference </returns>
    public GameObject GetStructureGameObject(StructureType structureType, ThreeStepScale size, QualityType quality, int variationIndex)
    {
        // Follows the same pattern as the sized item lookup: a matched combination returns its
        // prefab, and anything else falls through to the single-argument overload.
        switch (structureType)
        {
            case StructureType.AirportDecoration:
                switch (size)
                {
                    case ThreeStepScale.Small:
                        return aircraftStructuresPrefabs.airportDecoration;
                    case ThreeStepScale.Medium:
                        switch (variationIndex)
                        {
                            case 0:
                                return aircraftStructuresPrefabs.blastFence;
                            case 1:
                                return aircraftStructuresPrefabs.ilsDecoration;
                        }
                        break;
                }
                break;
            case StructureType.RunwayEntrance:
                switch (size)
                {
                    case ThreeStepScale.Medium:

                        // A medium runway entrance of Low quality always uses the grass prefab,
                        // whatever its variation.
                        if (quality == QualityType.Low)
                        {
                            return runwayEntrancesPrefabs.runwayEntranceGrass;
                        }

                        switch (variationIndex)
                        {
                            case 0:
                                return runwayEntrancesPrefabs.runwayEntrance;
                            case 1:
                                return runwayEntrancesPrefabs.runwayFastEntrance;
                            case 2:
                                return runwayEntrancesPrefabs.runwayFastEntranceReversed;
                        }
                        break;
                    case ThreeStepScale.Large:
                        switch (variationIndex)
                        {
                            case 0:
                                return runwayEntrancesPrefabs.runwayEntranceLarge;
                            case 1:
                                return runwayEntrancesPrefabs.runwayFastEntranceLarge;
                            case 2:
                                return runwayEntrancesPrefabs.runwayFastEntranceReversedLarge;
                        }
                        break;
                }
                break;
            case StructureType.FuelDepot:
                switch (size)
                {
                    case ThreeStepScale.Small:
                        return smallFuelDepot;
                    case ThreeStepScale.Medium:
                        return mediumFuelDepot;
                }
                break;
            case StructureType.ATCTower:
                switch (size)
                {
                    case ThreeStepScale.Small:
                        return smallATCTower;
                    case ThreeStepScale.Medium:
                        return mediumATCTower;
                    case ThreeStepScale.Large:
                        return largeATCTower;
                }
                break;
            case StructureType.RadarTower:
                switch (size)
                {
                    case ThreeStepScale.Medium:
                        return mediumRadarTower;
                    case ThreeStepScale.Large:
                        return largeRadarTower;
                }
                break;
            case StructureType.AircraftStand:
                switch (size)
                {
                    case ThreeStepScale.Small:
                        // Within AircraftStand, variation 3 at Small and variation 4 at Medium
                        // select helicopter stands. Any other variation gives the regular stand of
                        // that size.
                        return variationIndex == 3 ? aircraftStructuresPrefabs.smallHelicopterStand : aircraftStructuresPrefabs.smallStand;
                    case ThreeStepScale.Medium:
                        return variationIndex == 4 ? aircraftStructuresPrefabs.mediumHelicopterStand : aircraftStructuresPrefabs.mediumStand;
                    case ThreeStepScale.Large:
                        return aircraftStructuresPrefabs.largeStand;
                }
                break;
            case StructureType.HelicopterStand:
                switch (size)
                {
                    case ThreeStepScale.Small:
                        return aircraftStructuresPrefabs.smallHelicopterStand;
                    case ThreeStepScale.Medium:
                        return aircraftStructuresPrefabs.mediumHelicopterStand;
                }
                break;
            case StructureType.AircraftDeicingStand:
                switch (size)
                {
                    case ThreeStepScale.Small:
                        return aircraftStructuresPrefabs.smallDeicingPad;
                    case ThreeStepScale.Medium:
                        return aircraftStructuresPrefabs.mediumDeicingPad;
                    case ThreeStepScale.Large:
                        return aircraftStructuresPrefabs.largeDeicingPad;
                }
                break;
            case StructureType.AircraftHangar:
                switch (size)
                {
                    case ThreeStepScale.Small:
                        return aircraftStructuresPrefabs.smallHangar;
                    case ThreeStepScale.Medium:
                        return aircraftStructuresPrefabs.mediumHangar;
                    case ThreeStepScale.Large:
                        return aircraftStructuresPrefabs.largeHangar;
                }
                break;
            case StructureType.Runway:
                switch (size)
                {
                    case ThreeStepScale.Small:
                        return aircraftStructuresPrefabs.smallRunway;
                    case ThreeStepScale.Medium:
                        return aircraftStructuresPrefabs.mediumRunway;
                    case ThreeStepScale.Large:
                        return aircraftStructuresPrefabs.largeRunway;
                }
                break;
            case StructureType.FloodLight:
                switch (size)
                {
                    case ThreeStepScale.Medium:
                        return floodLightCorner;
                    case ThreeStepScale.Large:
                        switch (quality)
                        {
                            case QualityType.Medium:
                                return floodLightCenter;
                            case QualityType.High:
                                return floodLightArray;
                        }
                        break;
                }
                break;
            case StructureType.Windsock:
                return windsock;
            case StructureType.WeatherStation:
                switch (size)
                {
                    case ThreeStepScale.Small:
                        return smallWeatherStation;
                    case ThreeStepScale.Large:
                        return largeWeatherStation;
                }
                break;
            case StructureType.RoadTunnel:
                switch (size)
                {
                    case ThreeStepScale.Small:
                        // Small tunnels: variation 0 goes down and any other value up. Medium
                        // tunnels: variation 2 is the service tunnel down and any other value the
                        // service tunnel up.
                        if (variationIndex == 0)
                        {
                            return tunnelPrefabs.roadTunnelDown;
                        }
                        else
                        {
                            return tunnelPrefabs.roadTunnelUp;
                        }
                    case ThreeStepScale.Medium:
                        if (variationIndex == 2)
                        {
                            return tunnelPrefabs.roadTunnelServiceDown;
                        }
                        else
                        {
                            return tunnelPrefabs.roadTunnelServiceUp;
                        }
                }
                break;
            case StructureType.PAPI:
                // Only Large selects the full PAPI set. Every other size returns the small set
                // directly, without the fallback.
                if (size == ThreeStepScale.Large)
                {
                    return papiLights;
                }

                return papiLightsSmall;
            case StructureType.Crosswalk:
                if (size == ThreeStepScale.Small)
                {
                    return smallCrosswalk;
                }

                return crosswalk;
        }

        return GetStructureGameObject(structureType);
    }

    /// <returns> Returns null if there is currently no gameObject with that reference </returns>
    public GameObject GetStructureGameObject(StructureType structureType, RoadType roadType)
    {
        switch (structureType)
        {
            // Only roads resolve, through DetermineRoadType. Every other structure type gives
            // null.
            case StructureType.Road:
                return DetermineRoadType(roadType);
        }

        return null;
    }

    public void ResetAllPersonInteractionItems()
    {
        // Frees every interaction point on every interaction item.
        for (int i = 0; i < allItemsArray.Length; i++)
        {
            if (allItemsArray.array[i] is InteractionItemModel interactionItem)
            {
                interactionItem.UnoccupyAllInteractionPoints();
            }
        }
    }

    public void ResetAllVehicleInteractionObjects()
    {
        // Each object is tested against every listed class in turn, so an object matching several
        // has each matching reset run.
        for (int i = 0; i < allObjectsArray.Length; i++)
        {
            if (allObjectsArray.array[i] is VehicleDepotController depot)
            {
                depot.UnparkAllVehicles();
            }

            if (allObjectsArray.array[i] is FuelDepotController fuelDepot)
            {
                fuelDepot.UnparkAllVehicles();
            }

            if (allObjectsArray.array[i] is StandModel stand)
            {
                stand.UnparkAllVehicles();
            }

            if (allObjectsArray.array[i] is TransitStructureController structure)
            {
                structure.ForceUnoccupy();
            }

            if (allObjectsArray.array[i] is CateringDepotController cateringDepot)
            {
                cateringDepot.UnparkAllVehicles();
            }

            if (allObjectsArray.array[i] is CargoBayController cargoBay)
            {
                cargoBay.UnparkAllVehicles();
            }
        }
    }

    public void ResetAllAircraftInteractionObjects()
    {
        PlaceableStructure[] stands = GetArrayOfSpecificStructureType(StructureType.AircraftStand);

        for (int i = 0; i < stands.Length; i++)
        {
            if (stands[i] is StandModel stand)
            {
                // Ends every stand's turnaround and clears its flight reference.
                stand.TerminateTurnaround();
                stand.currentFlightReferenceID = "";
            }
        }
    }

    public void ResetRelocation(bool stopPlacement)
    {
        // Ends relocation, records the stopPlacement value and hides the connection line.
        RelocationActive = false;
        this.stopPlacement = stopPlacement;
        relocatedObject = null;
        Singleton<ConnectionLineController>.Instance.DisableConnectionLine();
    }

    public float GetTotalAirportWorth()
    {
        // Sums ObjectCost over built objects that are not flagged as fixed. Planned or unbuilt
        // objects add nothing.
        float buildingCosts = 0;

        for (int i = 0; i < allObjectsArray.Length; i++)
        {
            if (!allObjectsArray.array[i].isFixedObject && allObjectsArray.array[i].isBuilt)
            {
                buildingCosts += allObjectsArray.array[i].ObjectCost;
            }
        }

        return buildingCosts;
    }


    public static PlaceableObject[] RemoveAndReturnOnPlaced<T>(Vector3[] vectorArray) where T : PlaceableObject
    {
        // For each position, every object of type T found there is demolished, and the last one
        // found is stored at that position's index. Positions with no T leave null. The array is
        // created as T[] and only ever receives T values.
        PlaceableObject[] valuesToReturn = new T[vectorArray.Length];
        List<PlaceableObject> aAtLocation;

        for (int k = 0; k < vectorArray.Length; k++)
        {
            aAtLocation = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVector<PlaceableObject>(vectorArray[k]);

            for (int l = 0; l < aAtLocation.Count; l++)
            {
                if (aAtLocation[l] is T)
                {
                    Singleton<DemolitionController>.Instance.DemolishObject(aAtLocation[l]);
                    valuesToReturn[k] = aAtLocation[l];
                }
            }
        }

        return valuesToReturn;
    }

    public bool IsObjectNameValid(PlaceableObject placeableObject, string attemptedObjectName)
    {
        // Names must be unique among objects of the same kind, and the name is assigned only on
        // success. The object itself is included in the scan, so submitting its current name again
        // fails. Objects of any other kind always succeed.
        if (placeableObject is PlaceableStructure)
        {
            for (int i = 0; i < allObjectsArray.Length; i++)
            {
                if (allObjectsArray.array[i].objectType == Enums.ObjectType.Structure && allObjectsArray.array[i].ObjectName.Equals(attemptedObjectName))
                {
                    return false;
                }
            }
        }
        else if (placeableObject is PlaceableItem)
        {
            for (int i = 0; i < allObjectsArray.Length; i++)
            {
                if (allObjectsArray.array[i].objectType == Enums.ObjectType.Item && allObjectsArray.array[i].ObjectName.Equals(attemptedObjectName))
                {
                    return false;
                }
            }
        }
        else if (placeableObject is PlaceableRoom)
        {
            for (int i = 0; i < allObjectsArray.Length; i++)
            {
                if (allObjectsArray.array[i].objectType == Enums.ObjectType.Room && allObjectsArray.array[i].ObjectName.Equals(attemptedObjectName))
                {
                    return false;
                }
            }
        }

        placeableObject.ObjectName = attemptedObjectName;
        return true;
    }

    public bool NeedToBringPersonsFromAiport()
    {
        // True when any transit structure, other than contractor transfer sites, airside shuttle
        // stops and service car stops, has at least one person queueing.
        for (int i = 0; i < allObjectsArray.Length; i++)
        {
            if (allObjectsArray.array[i] is TransitStructureController transferStructure
                && transferStructure.StructureType != StructureType.ContractorTransferSite
                && transferStructure.StructureType != StructureType.AirsideShuttleBusStop
                && transferStructure.StructureType != StructureType.ServiceCarStop
                && transferStructure.currentlyQueueingPersonReferenceIDs.Count > 0
            ) {
                return true;
            }
        }

        return false;
    }

    public void UpdateAllItemsWithinRoom(Vector2 start, Vector2 end, bool setToThisRoomType, int floor, RoomType roomType)
    {
        // start is the top-left corner and end the bottom-right: x must lie within [start.x,
        // end.x], y within [end.y, start.y], and the truncated z must equal floor. Example: start
        // (0, 10) and end (10, 0) cover an item at (4, 6) on that floor. Matched items refresh
        // their zone types and, when requested, take the given room type.
        for (int i = 0; i < allItemsArray.Length; i++)
        {
            if (allItemsArray.array[i] == null) { continue; }

            Vector3 position = allItemsArray.array[i].FloorPosition;
            if (position.x >= start.x && position.x <= end.x && position.y >= end.y && position.y <= start.y && (int)position.z == floor)
            {
                allItemsArray.array[i].UpdateItemZoneTypes();

                if (setToThisRoomType)
                {
                    allItemsArray.array[i].currentRoomType = roomType;
                }
            }
        }
    }

    public List<PlaceableObject> ColorSpecificObjectType(ServiceVehicleController vehicle, params Tuple<StructureType, ThreeStepScale>[] structures)
    {
        // Looks at current-floor structures that match any (type, size) pair and implement
        // IVehicleAccessible. Each gets a half-transparent overlay: light green if capacity
        // remains and the vehicle can park, light red otherwise. Returns the structures that were
        // recoloured.
        List<PlaceableObject> objects = new List<PlaceableObject>();

        for (int i = 0; i < allObjectsArray.Length; i++)
        {
            if (allObjectsArray.array[i] is PlaceableStructure structure && structure.ShouldShowOnFloor(FloorManager.currentFloor))
            {
                for (int j = 0; j < structures.Length; j++)
                {
                    if (structure.structureType == structures[j].Item1 && structure.objectSize == structures[j].Item2)
                    {
                        if(structure is IVehicleAccessible vehicleAccessible)
                        {
                            structure.overlay.SetPlacementOverlayColor(vehicleAccessible.RemainingCapacity > 0 && vehicleAccessible.CanPark(vehicle) ? Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBasedOnEnum(Enums.Colors.lightGreen), 0.5f) : Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBasedOnEnum(Enums.Colors.lightRed), 0.5f), true, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.spriteDefault);
                            objects.Add(structure);
                        }
                    }
                }
            }
        }

        return objects;
    }

    public void ValidateStandBoardingPosition()
    {
        // Non-stand entries become null through the as-cast and are skipped by the
        // null-conditional call.
        for (int i = 0; i < allObjectsArray.Length; i++)
        {
            (allObjectsArray.array[i] as StandModel)?.RemoveWallsAndSetZones();
        }
    }

    public void TogglePlanningMode()
    {
        // Turning planning on shows the planning panel. Turning it off shows the construction
        // panel when the placeable panel is displayed, and hides the context panel otherwise.
        // Build buttons are reset in both cases.
        PlanningMode = !PlanningMode;

        if (PlanningMode)
        {
            Singleton<MainInteractionPanelUI>.Instance.EnableContextPanel(ContextType.Planning);
        }
        else
        {
            if (Singleton<PlaceablePanelUI>.Instance.IsDisplayed)
            {
                Singleton<MainInteractionPanelUI>.Instance.EnableContextPanel(ContextType.Construction);
            }
            else
            {
                Singleton<MainInteractionPanelUI>.Instance.DisableContextPanel();
            }
        }


        Singleton<InteractionPanelUI>.Instance.ResetAllBuildButtons();
    }

    public void ToggleBuildPlannedMode()
    {
        // Leaves planning mode first, so its panel state is restored before the cursor changes.
        if (PlanningMode)
        {
            TogglePlanningMode();
        }

        BuildPlannedMode = !BuildPlannedMode;

        if (BuildPlannedMode)
        {
            Singleton<UIController>.Instance.SetBuildPlannedCursor();
        }
        else
        {
            Singleton<UIController>.Instance.SetNormalCursor();
        }
    }

    public void BuildPlannedObjects(List<PlaceableObject> plannedObjects)
    {
        // Converts each listed object from planned to regular, in list order.
        for (int i = 0; i < plannedObjects.Count; i++)
        {
            plannedObjects[i].ChangeFromPlanned();
        }
    }

    /// <summary>
    /// Prefab groups serialized for the inspector. The GetStructureGameObject and GetItemGameObject
    /// overloads pick entries from them by size and variation.
    /// </summary>
    [Serializable]
    public struct AircraftStructures
    {
        public GameObject smallRunway;
        public GameObject mediumRunway;
        public GameObject largeRunway;
        [Space]
        public GameObject smallStand;
        public GameObject mediumStand;
        public GameObject largeStand;
        [Space]
        public GameObject smallHelicopterStand;
        public GameObject mediumHelicopterStand;
        [Space]
        public GameObject smallDeicingPad;
        public GameObject mediumDeicingPad;
        public GameObject largeDeicingPad;
        [Space]
        public GameObject smallHangar;
        public GameObject mediumHangar;
        public GameObject largeHangar;
        [Space]
        public GameObject airportDecoration;
        public GameObject blastFence;
        public GameObject ilsDecoration;
        public GameObject birdStrikePrevention;
    }

    [Serializable]
    public struct ConveyorBeltsPrefabs
    {
        public GameObject conveyorBelt;
        public GameObject conveyorBeltHighSpeed;
        public GameObject tiltTray;
        public GameObject conveyorBeltEscalator;
        public GameObject conveyorBeltHighSpeedEscalator;
        public GameObject genericBaggageScanner;
        public GameObject specificBaggageScanner;
        public GameObject baggageScanningStation;
        public GameObject conveyorBeltCargoDestroyer;
        public GameObject baggageBay;
    }

    [Serializable]
    public struct RunwayEntrancesPrefabs
    {
        public GameObject runwayEntranceGrass;
        public GameObject runwayEntrance;
        public GameObject runwayEntranceLarge;
        [Space]
        public GameObject runwayFastEntrance;
        public GameObject runwayFastEntranceReversed;
        [Space]
        public GameObject runwayFastEntranceLarge;
        public GameObject runwayFastEntranceReversedLarge;
    }

    [Serializable]
    public struct TerminalPrefabs
    {
        public GameObject terminalFoundation;
        public GameObject terminalWall;
        [Space]
        public GameObject hardFloor;
        public GameObject softFloor;
        public GameObject woodFloor;
        public GameObject tiledFloor;
        [Space]
        public GameObject escalator;
        public GameObject stairs;
        public GameObject smallStairs;
        public GameObject elevator;
        [Space]
        public GameObject smallDoor;
        public GameObject mediumDoor;
        public GameObject largeDoor;
        [Space]
        public GameObject smallWindow;
        public GameObject mediumWindow;
        public GameObject largeWindow;
    }

    [Serializable]
    public struct TunnelPrefabs
    {
        public GameObject roadTunnelUp;
        public GameObject roadTunnelDown;
        public GameObject roadTunnelServiceUp;
        public GameObject roadTunnelServiceDown;
        public GameObject worldEntranceTunnel;
    }
}
