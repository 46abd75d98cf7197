/*
 * Debug and testing actions that reach into the game's singleton controllers to force world state.
 * It can set the time of day and the weather, spawn aircraft, vehicles, staff, passengers and
 * bags, reset buildings for reconstruction, fill or empty fuel depots, and fake ratings,
 * notifications and reports. The object registers itself as a static instance on Awake, and every
 * public method is a standalone entry point: no method depends on another having run first. Most
 * methods follow the same pattern: take an object from a controller or pool, set model flags
 * directly, register the object with its controller, then launch it.
 */
using System;
using ContextType = Enums.ContextType;
using DeliveryContainerType = Enums.DeliveryContainerType;
using DeliveryContentType = Enums.DeliveryContentType;
using EmployeeType = Enums.EmployeeType;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StructureType = Enums.StructureType;
using TimeUnit = Enums.TimeUnit;
using TravelDirection = Enums.TravelDirection;
using UnityEngine;
using ItemType = Enums.ItemType;
using RoomType = Enums.RoomType;
using TextAlignmentOptions = TMPro.TextAlignmentOptions;
using NotificationType = Enums.NotificationType;
using NotificationOnClickAction = Enums.NotificationOnClickAction;
using DayState = Enums.DayState;
using WeatherState = Enums.WeatherState;
using TMPro;
using VehicleType = Enums.VehicleType;


/// <summary>
/// Each public method here is meant to be triggered on its own, for example from a debug menu. They
/// share no fields beyond the static instance, so calling them in any order, or repeatedly, is
/// allowed.
/// </summary>
public class DevelopmentActionController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no duplicate check, so if more than one instance exists, the last one to
    /// wake replaces the earlier one.
    /// </summary>
    public static DevelopmentActionController Instance;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Only stores the name on the save/load controller; nothing is saved or loaded here.
    /// </summary>
    public void SetSaveName(string selectedSave)
    {
        Singleton<SaveLoadGameDataController>.Instance.saveName = selectedSave;
    }

    public void SetDayState(DayState state)
    {
        Singleton<TimeController>.Instance.SetDayState(state);
    }

    /// <summary>
    /// The manual weather change is requested with a one-hour TimeSpan, so every debug weather
    /// change uses that same fixed duration.
    /// </summary>
    public void SetWeatherCondition(WeatherState state)
    {
        Singleton<WeatherController>.Instance.ManualWeatherChange(state, new TimeSpan(1, 0, 0));
    }

    /// <summary>
    /// Spawns one aircraft at the generic spawn point, tied to a fresh test flight. The type string
    /// is checked against DLC ownership first; if the aircraft is not owned, a dialog is shown and
    /// nothing is created.
    /// </summary>
    public void SpawnAircraft(string type, string airlineName)
    {
        if (!AirTrafficController.OwnsDLCAircraft(type))
        {
            DialogPanel.Instance.ShowMessagePanel("You do not own the selected aircraft DLC!", false, TextAlignmentOptions.Center);
            return;
        }

        // The flight is added to the traffic list before the aircraft object exists. Its reference
        // ID is copied onto the aircraft model a few lines below, which links the two.
        TestFlightModel flightModel = new TestFlightModel();
        Singleton<AirTrafficController>.Instance.AddToFlightList(flightModel);

        GameObject aircraftGO = Instantiate(Singleton<AirTrafficController>.Instance.GetAircraftGameObject(type));
        aircraftGO.transform.position = Singleton<ObjectPoolController>.Instance.genericSpawnPoint.position;
        aircraftGO.transform.eulerAngles = Singleton<ObjectPoolController>.Instance.genericSpawnPoint.eulerAngles;

        AircraftController aircraft = aircraftGO.GetComponent<AircraftController>();
        // The order matters. Flight details are created from the aircraft's own type, the
        // reference ID is set, the model is initialized, and the flight is activated. Only then is
        // it finalized with the controller, and the livery and launch come last, once the flight
        // is fully set up.
        AircraftModel aircraftModel = flightModel.InitializeFlightDetails(aircraft.am.aircraftType);
        aircraft.am.FlightRefID = flightModel.referenceID;
        aircraftModel.Initialize();
        flightModel.ActivateFlight();
        flightModel.FinalizeFlightDetails(aircraft);

        aircraft.SetLivery(airlineName);
        aircraft.LaunchAircraft();
    }

    /// <summary>
    /// Creates a vehicle through the traffic controller and either parks it at a depot right away
    /// or hands it to the normal spawn queue. A null game object from the controller aborts the
    /// spawn with a printed warning.
    /// </summary>
    public void SpawnVehicle(VehicleType vehicleType, Enums.VehicleSubType vehicleSubType, int vehicleVariationIndex, bool spawnAtDepot)
    {
        GameObject vehicleGO = Singleton<TrafficController>.Instance.SpawnVehicleGameObject(vehicleType, vehicleSubType, vehicleVariationIndex);

        if (vehicleGO == null)
        {
            print("WARNING: Vehicle spawning not possible!");
            return;
        }

        // The object is deactivated before it is initialized and configured, so it does not appear
        // until it is launched, or until the spawn queue brings it in.
        vehicleGO.SetActive(false);
        VehicleController vehicle = vehicleGO.GetComponent<VehicleController>();

        vehicle.Initialize();
        vehicle.vehicleModel.vehicleType = vehicleType;
        vehicle.vehicleModel.vehicleSubType = vehicleSubType;
        vehicle.vehicleModel.variationIndex = vehicleVariationIndex;

        // Only types in the service-vehicle list (the call's argument is false) are marked as
        // owned by the airport; other vehicles keep the model's default ownership.
        if (Singleton<TrafficController>.Instance.GetArrayOfServiceVehicleTypes(false).ToList().Contains(vehicleType))
        {
            vehicle.vehicleModel.isOwnedByAirport = true;
        }

        vehicle.ColorObject(SingletonNonDestroy<DataPlaceholderColors>.Instance.GetDefaultVehicleColor(vehicle.vehicleModel.vehicleType));

        // With spawnAtDepot, the first depot returned is always used, even when several exist. If
        // no depot exists, the method falls back to the spawn queue rather than failing.
        if (spawnAtDepot)
        {
            List<PlaceableStructure> depots = new List<PlaceableStructure>();
            depots.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(StructureType.VehicleDepot));

            if (depots.Count > 0)
            {
                vehicleGO.transform.position = depots[0].transform.position;
                // The depot branch reads the model as a ServiceVehicleModel. The parking space
                // index passed to ParkVehicle is whatever value that model already holds.
                ServiceVehicleModel serviceVehicle = vehicle.GetModel<ServiceVehicleModel>();
                depots[0].GetComponent<VehicleDepotController>().ParkVehicle(serviceVehicle.referenceID, serviceVehicle.vehicleType, serviceVehicle.parkingSpaceIndex, false);
                // The depot's reference ID, the at-airport flag and the service road type are set
                // before the vehicle is added to the list and launched, so its first update
                // already sees it as parked on airport grounds.
                serviceVehicle.currentParkingObjectReferenceID = depots[0].GetComponent<VehicleDepotController>().ReferenceID;
                serviceVehicle.isAtAirport = true;
                serviceVehicle.roadType = Enums.RoadType.ServiceRoad;
                Singleton<TrafficController>.Instance.AddVehicleToList(vehicle);
                vehicle.Launch();
            }
            else
            {
                Singleton<TrafficController>.Instance.AddVehicleToSpawnQueue(vehicle, true, DeliveryContentType.Unspecified, false);
                print("WARNING: No vehicle depots found! Adding vehicle to traffic spawn queue.");
            }
        }
        else
        {
            Singleton<TrafficController>.Instance.AddVehicleToSpawnQueue(vehicle, true, DeliveryContentType.Unspecified, false);
        }
    }

    /// <summary>
    /// Spawns one fully hired employee of the given type, either placed in a random staff room or
    /// just registered with the airport. The loop count is fixed at one, so each call adds exactly
    /// one employee.
    /// </summary>
    public void SpawnStaff(Enums.EmployeeType employeeType, bool spawnInStaffRoom)
    {
        int employeesToSpawn = 1;

        for (int i = 0; i < employeesToSpawn; i++)
        {
            EmployeeController employee = Singleton<ObjectPoolController>.Instance.GetEmployee();
            employee.Initialize(employeeType);
            employee.EmployeeModel.isAtAirport = true;
            employee.EmployeeModel.employeeType = employeeType;
            employee.EmployeeModel.isHired = true;
            employee.EmployeeModel.hasDeboarded = true;
            employee.EmployeeModel.hiringDate = Singleton<TimeController>.Instance.GetCurrentWorldTime();
            // White-collar employees are registered with the job task controller. Their working
            // flag is taken from the current working hours, and admins are also registered with
            // the progression manager. For other types, the lookup returns None and this whole
            // block is skipped.
            var whiteCollarEmployeeType = Singleton<JobTaskController>.Instance.GetWhiteCollarEmployeeType(employee.EmployeeModel.employeeType);

            if (whiteCollarEmployeeType != Enums.WhiteCollarEmployeeType.None)
            {
                Singleton<JobTaskController>.Instance.AddWhiteCollarWorkerToList(employee.EmployeeModel);
                employee.EmployeeModel.isWorking = Singleton<JobTaskController>.Instance.IsEmployeeWorkingHours(whiteCollarEmployeeType);

                if (whiteCollarEmployeeType == Enums.WhiteCollarEmployeeType.Admin)
                {
                    Singleton<ProgressionManager>.Instance.AddAdmin(employee);
                }
            }

            DynamicSimpleArray<PlaceableRoom> staffRooms = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificRoomType(Enums.RoomType.StaffRoom);

            // Room placement needs both at least one staff room and spawnInStaffRoom. Otherwise
            // the employee is only added to the person list, without being launched or given a
            // room or position.
            if (staffRooms.Length > 0 && spawnInStaffRoom)
            {
                PlaceableRoom staffRoom;

                if((staffRoom = staffRooms.GetRandomItem()) != null)
                {
                    employee.EmployeeModel.isAtStaffRoom = true;
                    employee.EmployeeModel.currentRoomReferenceID = staffRoom.ReferenceID;

                    // A staff room inside the secure zone gives the employee passed-security
                    // status, sets the current zone, and adds secure-zone permission. Without
                    // this, the employee would be placed in a zone it is not allowed in.
                    if(staffRoom.genericZoneType == Enums.GenericZoneType.SecureZone)
                    {
                        employee.EmployeeModel.hasPassedSecurity = true;
                        employee.EmployeeModel.currentGenericZoneType = Enums.GenericZoneType.SecureZone;
                        employee.EmployeeModel.permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.SecureZone);
                    }

                    // The spawn point is the centre of the room's start and end corners, on the
                    // room's own floor height (z).
                    Vector2 centerPoint = Utils.GetCenterPoint(staffRoom.roomStartPos, staffRoom.roomEndPos);
                    employee.FloorPosition = new Vector3(centerPoint.x, centerPoint.y, staffRoom.FloorPosition.z);

                    Singleton<AirportController>.Instance.AddPersonToList(employee);

                    employee.Launch();
                }
                else
                {
                    print("[Debug]: Can't spawn staff, no room found!");
                }
            }
            else
            {
                Singleton<AirportController>.Instance.AddPersonToList(employee);
            }
        }
    }

    /// <summary>
    /// Brings waiting passengers into the airport at an information desk. It targets every
    /// passenger in the person list whose flight is allocated, who is not yet at the airport, and
    /// whose direction matches. Their zone, check-in state and needs are set from the arguments.
    /// </summary>
    public void SpawnPassenger(TravelDirection direction, string location, bool needsBathroom, bool isHungry, bool isTired, bool isBored)
    {
        List<DeskController> informationDesks = new List<DeskController>();
        DeskController desk = null;
        Enums.GenericZoneType genericZoneType;

        // Only the exact string "Outside Security" selects the open zone. Any other location
        // value, including a misspelled one, selects the secure zone.
        if (location.Equals("Outside Security"))
        {
            genericZoneType = Enums.GenericZoneType.OpenZone;
        }
        else
        {
            genericZoneType = Enums.GenericZoneType.SecureZone;
        }

        foreach (var item in Singleton<BuildingController>.Instance.GetArrayOfSpecificItemType(ItemType.InformationDesk))
        {
            informationDesks.Add(item as DeskController);
        }

        if (informationDesks.Count > 0)
        {
            // The first information desk found in the chosen zone is used for every passenger. If
            // there are desks but none in that zone, the method prints the same message as when no
            // desks exist at all.
            foreach (DeskController item in informationDesks)
            {
                if (item.currentGenericZoneType == genericZoneType)
                {
                    desk = item;
                    break;
                }
            }

            if (desk != null)
            {
                // The person array is fetched again on every iteration, so this loop goes over the
                // full list as the airport controller currently returns it.
                for (int i = 0; i < Singleton<AirportController>.Instance.GetAllPersons().Length; i++)
                {
                    if (Singleton<AirportController>.Instance.GetAllPersons()[i] is PassengerController passenger)
                    {
                        if (passenger.PassengerModel.CurrentFlight.isAllocated && passenger.PassengerModel.isAtAirport == false)
                        {
                            bool skipPassenger = false;

                            // Only the Arrival and Departure cases can skip a passenger. Any other
                            // direction value leaves skipPassenger false, so matching passengers
                            // of every direction are spawned.
                            switch (direction)
                            {
                                case TravelDirection.Arrival:

                                    if (passenger.PassengerModel.travelDirection != TravelDirection.Arrival)
                                    {
                                        skipPassenger = true;
                                    }

                                    break;

                                case TravelDirection.Departure:

                                    if (passenger.PassengerModel.travelDirection != TravelDirection.Departure)
                                    {
                                        skipPassenger = true;
                                    }

                                    break;
                            }

                            if (skipPassenger)
                            {
                                continue;
                            }

                            passenger.PassengerModel.isAtAirport = true;
                            passenger.PersonModel.Position = desk.transform.position;

                            // The secure zone marks the passenger as checked in and past security.
                            // The open zone clears both flags. Either way, the matching zone
                            // permission is added.
                            if(genericZoneType == Enums.GenericZoneType.SecureZone)
                            {
                                passenger.PassengerModel.isCheckedIn = true;
                                passenger.PassengerModel.hasPassedSecurity = true;
                                passenger.PassengerModel.currentGenericZoneType = Enums.GenericZoneType.SecureZone;
                                passenger.PassengerModel.permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.SecureZone);
                            }
                            else
                            {
                                passenger.PassengerModel.isCheckedIn = false;
                                passenger.PassengerModel.hasPassedSecurity = false;
                                passenger.PassengerModel.currentGenericZoneType = Enums.GenericZoneType.OpenZone;
                                passenger.PassengerModel.permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.OpenZone);
                            }

                            // Each need is set to an extreme. A true flag sets it to 0 and false
                            // sets it to 1, so 0 is the end of the scale that makes the passenger
                            // want that need met.
                            if (needsBathroom)
                            {
                                passenger.PassengerModel.needs.Bladder = 0;
                            }
                            else
                            {
                                passenger.PassengerModel.needs.Bladder = 1;
                            }

                            if (isHungry)
                            {
                                passenger.PassengerModel.needs.Hunger = 0;
                            }
                            else
                            {
                                passenger.PassengerModel.needs.Hunger = 1;
                            }

                            if (isTired)
                            {
                                passenger.PassengerModel.needs.Energy = 0;
                            }
                            else
                            {
                                passenger.PassengerModel.needs.Energy = 1;
                            }

                            if (isBored)
                            {
                                passenger.PassengerModel.needs.Fun = 0;
                            }
                            else
                            {
                                passenger.PassengerModel.needs.Fun = 1;
                            }

                            // The game object is activated last, after position, zone and needs
                            // are all set, so the passenger's first active frame already has the
                            // forced state.
                            passenger.gameObject.SetActive(true);
                        }
                    }
                }            
            }
            else
            {
                print("Can't spawn arriving passengers! Build an information desk in " + direction + " related zone!");
            }
        }
        else
        {
            print("Can't spawn arriving passengers! Build an information desk in " + direction + " related zone!");
        }
    }

    /// <summary>
    /// Runs as a coroutine so the bags are spread over frames instead of all being created in one
    /// call.
    /// </summary>
    public void SpawnBaggage(TravelDirection travelDirection)
    {
        StartCoroutine(SpawnBaggageWithDelay(travelDirection));
    }

    /// <summary>
    /// Arrival bags appear on the unloading points of a baggage bay connected to a random claim
    /// area, up to 1000 of them. Departure bags appear at a random check-in desk's drop point and
    /// go onto the conveyor, up to 100 of them. Both branches stop early if the needed rooms or
    /// items, or any baggage bay, are missing.
    /// </summary>
    IEnumerator SpawnBaggageWithDelay(TravelDirection travelDirection)
    {
        PlaceableItem[] baggageBays = Singleton<BuildingController>.Instance.GetArrayOfSpecificItemType(Enums.ItemType.BaggageBay);

        if (travelDirection == TravelDirection.Arrival)
        {
            PlaceableRoom[] baggageClaims = Singleton<BuildingController>.Instance.GetArrayOfSpecificRoomType(Enums.RoomType.BaggageClaimArea);

            if (baggageClaims.Length == 0 || baggageBays.Length == 0)
            {
                print("No baggage claim found, can't spawn baggage!");
                yield break;
            }

            // An iteration whose random claim area has no connected bay is skipped without
            // creating a bag, so fewer than 1000 bags can appear. A skipped iteration also does
            // not yield, so the next try runs in the same frame.
            for (int i = 0; i < 1000; i++)
            {
                CargoBayController bay = (Utils.RandomItemInCollection(baggageClaims) as BaggageClaimRoom).GetConnectedBaggageBay();

                if (bay == null)
                {
                    continue;
                }

                BagController bag = Singleton<ObjectPoolController>.Instance.GetBaggage();
                bag.Initialize();
                BagModel bagModel = bag.GetModel<BagModel>();
                bagModel.containerType = DeliveryContainerType.CheckedInBaggage;
                // An empty owning parent ID leaves the bag unowned by any passenger. It is still
                // flagged as checked in, so it can go through the baggage system on its own.
                bagModel.owningParentReferenceID = "";
                bagModel.cargoClaimAreaReferenceID = bay.GetRandomConnectedBaggageClaimArea().ReferenceID;
                bagModel.hasBeenCheckedIn = true;
                bagModel.travelDirection = TravelDirection.Arrival;
                bagModel.threatLevel = Utils.RandomItemInCollection(Utils.threatLevels);
                bagModel.cargoBayReferenceID = bay.ReferenceID;
                bagModel.threatLevel = Utils.RandomItemInCollection(Utils.threatLevels);
                bagModel.contentType = SingletonNonDestroy<DataPlaceholder>.Instance.GetRandomContentTypeByThreatLevel(bagModel.threatLevel);

                // The index is drawn from the declared BagModelType values starting at 1 rather
                // than 0. The same number is stored as assetIndex, so the chosen type and the
                // asset index stay paired.
                Array values = Enum.GetValues(typeof(Enums.BagModelType));
                int index = Utils.RandomRangeI(1, values.Length - 1);
                bagModel.bagModelType = (Enums.BagModelType)values.GetValue(index);
                bagModel.assetIndex = index;

                bag.SetColor(Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholder>.Instance.bagColors));

                // Picks a random set of unloading parking points on the bay and uses its first
                // transform as the drop position. The target is set to that same position, so the
                // bag starts at rest there.
                Transform dropPoint = Utils.RandomItemInCollection(bay.unloadingCargoParkingPoints)[0];
                bag.moveData.Position = dropPoint.position;
                bag.moveData.rotation = Quaternion.identity;
                bag.moveData.SetTarget(bag.moveData.position, false);
                bag.moveData.shouldMove = true;

                // The bag is registered as an asset and as clickable, with debug mode on, before
                // Launch. It is then unparked so it leaves the bay toward the claim area set
                // above.
                Singleton<AirportController>.Instance.AddAssetToList(bag);
                Singleton<SelectionController>.Instance.AddClickableObjectToList(bag);
                bag.debugModeEnabled = true;
                bag.Launch();
                bag.UnParkAssetFromBaggageBay();

                // Yielding null after each bag spaces them one per frame; for example, 1000
                // arrival bags take at least 1000 frames.
                yield return null;
            }
        }
        else
        {
            PlaceableItem[] checkInDesks = Singleton<BuildingController>.Instance.GetArrayOfSpecificItemType(Enums.ItemType.CheckInDesk);

            if (checkInDesks.Length == 0 || baggageBays.Length == 0)
            {
                print("No check-in desks found, can't spawn baggage!");
                yield break;
            }

            // Uses the same skip rule as the arrival branch: a desk with no connected baggage bay
            // uses up an iteration without producing a bag.
            for (int i = 0; i < 100; i++)
            {
                CheckInDeskController checkInDesk = Utils.RandomItemInCollection(checkInDesks) as CheckInDeskController;
                CargoBayController bay = checkInDesk.ConnectedBaggageBay;

                if (bay == null)
                {
                    continue;
                }

                BagController bag = Singleton<ObjectPoolController>.Instance.GetBaggage();
                bag.Initialize();
                BagModel bagModel = bag.GetModel<BagModel>();
                bagModel.containerType = DeliveryContainerType.CheckedInBaggage;
                bagModel.owningParentReferenceID = "";
                bagModel.checkInDeskReferenceID = checkInDesk.ReferenceID;
                bagModel.hasBeenCheckedIn = true;
                bagModel.travelDirection = TravelDirection.Departure;
                bagModel.threatLevel = Utils.RandomItemInCollection(Utils.threatLevels);
                bagModel.cargoBayReferenceID = bay.ReferenceID;
                bagModel.threatLevel = Utils.RandomItemInCollection(Utils.threatLevels);
                bagModel.contentType = SingletonNonDestroy<DataPlaceholder>.Instance.GetRandomContentTypeByThreatLevel(bagModel.threatLevel);

                Array values = Enum.GetValues(typeof(Enums.BagModelType));
                int index = Utils.RandomRangeI(1, values.Length - 1);
                bagModel.bagModelType = (Enums.BagModelType)values.GetValue(index);
                bagModel.assetIndex = index;

                bag.SetColor(Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholder>.Instance.bagColors));

                // The drop point index is drawn from 0 to one less than the number of points. A
                // desk with a single drop point therefore always uses index 0.
                int pointIndex = Utils.RandomRangeI(0, checkInDesk.bagDropPoints.Count() - 1);
                bag.moveData.Position = checkInDesk.bagDropPoints[pointIndex];
                bag.moveData.SetTarget(bag.moveData.position, false);
                bag.moveData.shouldMove = true;

                Singleton<AirportController>.Instance.AddAssetToList(bag);
                Singleton<SelectionController>.Instance.AddClickableObjectToList(bag);
                bag.debugModeEnabled = true;
                bag.Launch();
                // Instead of being unparked from a bay, departure bags are fed into the conveyor
                // belt system at the position they were just placed.
                bag.EnterConveyorBeltSystem(bag.moveData.position);

                yield return null;
            }
        }
    }

    public void StartSpawnPassengerBaggageCoroutine()
    {
        StartCoroutine(SpawnPassengerBaggage());
    }

    IEnumerator SpawnPassengerBaggage()
    {
        yield break;
    }

    /// <summary>
    /// Takes nbrToSpawn passengers from the pool, with activity execution turned off and global
    /// zone access. Each is placed at a random point between 0 and 100 on both axes. A count of
    /// zero or less spawns nothing.
    /// </summary>
    public void SpawnPassengersWithDebugBehavior(int nbrToSpawn)
    {
        for (int i = 0; i < nbrToSpawn; i++)
        {
            PassengerController passenger = Singleton<ObjectPoolController>.Instance.GetPassenger();
            passenger.InitializePerson();
            var passengerModel = passenger.PassengerModel;

            passengerModel.ignoreActivityExecution = true;
            passengerModel.permissions.globalAccess = true;
            passengerModel.currentGenericZoneType = Enums.GenericZoneType.GlobalZone;
            passengerModel.currentSpecificZoneType = Enums.SpecificZoneType.None;
            passengerModel.permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.GlobalZone);

            // The passenger is added to the person list before its position is set and before
            // Launch, so it is already tracked when it first acts.
            Singleton<AirportController>.Instance.AddPersonToList(passenger);

            passengerModel.Position = new Vector2((float)Utils.RandomRangeI(0, 100), (float)Utils.RandomRangeI(0, 100));
            passenger.Launch();
        }
    }

    /// <summary>
    /// Marks every live service vehicle in the traffic array as airport-owned. Null slots in the
    /// array are skipped, and other vehicle classes are left as they are.
    /// </summary>
    public void ClaimAllServiceVehicles()
    {
        var vehicles = Singleton<TrafficController>.Instance.GetVehicleArray();

        for (int i = 0; i < vehicles.Length; i++)
        {
            if (vehicles[i] == null)
            {
                continue;
            }

            if (vehicles[i] is ServiceVehicleController)
            {
                vehicles[i].vehicleModel.isOwnedByAirport = true;
            }
        }
    }

    /// <summary>
    /// Empties the allowed employee type list of every staff room. Null entries in the dynamic
    /// array are skipped, because the loop walks the backing array up to Length.
    /// </summary>
    public void ClearStaffRoomOfAllowedEmployeeTypes()
    {
        var staffRooms = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificRoomType(Enums.RoomType.StaffRoom);

        for (int i = 0; i < staffRooms.Length; i++)
        {
            if (staffRooms.array[i] == null)
            {
                continue;
            }

            staffRooms.array[i].allowedEmployeeTypes.Clear();
        }
    }

    /// <summary>
    /// Generates one small business of the requested type and accepts it at once. If generation
    /// returns null, an error is printed and nothing is accepted.
    /// </summary>
    public void AcceptRandomContract(Enums.BusinessType businessType)
    {
        var business = SingletonNonDestroy<BusinessController>.Instance.GenerateBusiness(businessType, Enums.BusinessClass.Small, true);

        if(business != null)
        {
            SingletonNonDestroy<BusinessController>.Instance.AcceptBusiness(business);
        }
        else
        {
            print("ERROR: Can't find an acceptable business!");
        }
    }

    public void CompleteAllFranchiseContracts()
    {
    }
        
    /// <summary>
    /// Resets every movable placed object to unbuilt and sends it back through the construction
    /// queue. Fixed objects, contractor transfer sites, delivery sites, vegetation not placed by
    /// the player, and queue points are left alone.
    /// </summary>
    public void RebuildAllObjects()
    {
        var placeableObjects = Singleton<BuildingController>.Instance.GetDynamicArrayOfAllObjects();
        List<PlaceableObject> queues = new List<PlaceableObject>();

        // Any queued construction is forced to finish before the loop, so each object below is
        // reset from a completed state.
        Singleton<ConstructionController>.Instance.ForceCompleteConstructionQueue();

        for (int i = 0; i < placeableObjects.Length; i++)
        {
            if (placeableObjects.array[i].isFixedObject)
            {
                continue;
            }

            // Objects with a queue are collected before the structure-type filter runs. A skipped
            // structure that has a queue still ends up in this list and has its queue removed at
            // the end.
            if (placeableObjects.array[i].GetComponentInChildren<QueueController>() != null)
            {
                queues.Add(placeableObjects.array[i]);
            }

            if (placeableObjects.array[i] is PlaceableStructure)
            {
                PlaceableStructure structure = placeableObjects.array[i] as PlaceableStructure;

                if(structure.structureType == Enums.StructureType.ContractorTransferSite ||
                    structure.structureType == Enums.StructureType.DeliverySite || 
                    (structure.structureType == Enums.StructureType.Vegetation && structure.IsNotPlacedByPlayer))
                {
                    continue;
                }

                SetPlaceableObjectForReconstruction(structure);
            }
            else if (placeableObjects.array[i] is PlaceableItem)
            {
                PlaceableItem item = placeableObjects.array[i] as PlaceableItem;

                if(item.itemType == ItemType.QueuePoint)
                {
                    continue;
                }

                SetPlaceableObjectForReconstruction(item);
            }
        }

        // Queues are removed only after every object has been reset, so the object array is not
        // changed while the loop above is still going through it.
        for (int i = 0; i < queues.Count; i++)
        {
            queues[i].GetComponentInChildren<QueueController>().RemoveQueue();
        }
    }

    /// <summary>
    /// Removes the object from the main grid, refreshes walkability on its border cells, clears all
    /// build state, puts it back on the grid and queues a Construct operation. Removing it first
    /// keeps the later AddToMainGrid from adding its reference a second time.
    /// </summary>
    private void SetPlaceableObjectForReconstruction(PlaceableObject placeableObject)
    {
        SingletonNonDestroy<GridController>.Instance.RemoveReferenceFromMainGrid(placeableObject.GetAllBorderPositions(), placeableObject.reference.referenceBytes);
        GridManager.UpdateWalkableStatusOnPositions(placeableObject.GetAllBorderPositions());

        placeableObject.isBuilt = false;
        placeableObject.constructionInProgress = false; 
        placeableObject.deconstructionInProgress = false;
        placeableObject.constructionEnergyAdded = 0;

        placeableObject.AddToMainGrid();

        // Even if fully built, they need to now be rebuilt which is better handled by running them through the construction queue again
        Singleton<ConstructionController>.Instance.AddObjectToOperationsQueue(placeableObject, Enums.ConstructionOperation.Construct);
    }

    /// <summary>
    /// For each fuel depot, fills one available loading tank at a time until the depot's total load
    /// reaches 0.99 or more. For example, a depot with four equal tanks that are all empty needs
    /// four passes.
    /// </summary>
    public void RestockFuelDepots()
    {
        var sites = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificStructureType(StructureType.FuelDepot);

        for (int i = 0; i < sites.Length; i++)
        {
            FuelDepotController fuelDepot = sites.array[i] as FuelDepotController;

            if (fuelDepot != null)
            {
                // The loop relies on each filled tank raising the total load. It exits only once
                // the 0.99 threshold is reached.
                while(fuelDepot.GetTotalFuelDepotLoadInPercent() < 0.99f)
                {
                    FuelTankModel availableFuelTank = fuelDepot.GetAvailalbleLoadingFuelTank();
                    availableFuelTank.CurrentFuelLevel = availableFuelTank.TankCapacity;
                }
            }
        }
    }

    /// <summary>
    /// The reverse of restocking: it empties one unloading tank per pass until the depot's total
    /// load is 0.01 or less.
    /// </summary>
    public void DepleteFuelDepots()
    {
        var sites = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificStructureType(StructureType.FuelDepot);

        for (int i = 0; i < sites.Length; i++)
        {
            FuelDepotController fuelDepot = sites.array[i] as FuelDepotController;

            if (fuelDepot != null)
            {
                while (fuelDepot.GetTotalFuelDepotLoadInPercent() > 0.01f)
                {
                    FuelTankModel availableFuelTank = fuelDepot.GetAvailalbleUnloadingFuelTank();
                    availableFuelTank.CurrentFuelLevel = 0;
                }
            }
        }
    }

    /// <summary>
    /// Spawns a notification of type Unspecified with fixed test text. DeleteNotification removes
    /// notifications by that same type.
    /// </summary>
    public void SpawnNotification()
    {
        Singleton<NotificationController>.Instance.SpawnNotification(NotificationType.Unspecified, 
            default, false, null, "This is a test notification!", NotificationOnClickAction.None, false, null, false);
    }

    public void DeleteNotification()
    {
        Singleton<NotificationController>.Instance.RemoveNotification(NotificationType.Unspecified);
    }

    /// <summary>
    /// Only ramp agents who are not performing a job task are asked to verify their position. Busy
    /// agents are left as they are.
    /// </summary>
    public void ResetRampAgents()
    {
        List<EmployeeController> employees = Singleton<AirportController>.Instance.allEmployees;

        for (int i = 0; i < employees.Count; i++)
        {
            if (employees[i].EmployeeModel.employeeType == EmployeeType.RampAgent && !employees[i].EmployeeModel.isPerformingJobTask)
            {
                employees[i].VerifyCurrentPosition(true);
            }
        }
    }

    /// <summary>
    /// Each terminal foundation has a 50% chance of having the person node at its position made
    /// fully dirty. Interact is then called on that node; foundations with no node at that position
    /// are skipped.
    /// </summary>
    public void GenerateRandomFloorCleaningJobTasks()
    {
        var placeableObjects = Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(StructureType.TerminalFoundation);

        for (int i = 0; i < placeableObjects.Length; i++)
        {
            if (!Utils.ChanceOccured(0.5f))
            {
                continue;
            }

            var nodeA = GridManager.GetPersonNodeFromPosition(placeableObjects[i].Position);

            if (nodeA != null)
            {
                nodeA.cleanliness = 0f;
                nodeA.Interact(true, true, false);
            }
        }
    }

    /// <summary>
    /// A forcedValue of -1 (the default) reports a random 0 or 1 per rating. Any other value is
    /// reported as given. For example, 0.5 reports 0.5 for every type in all 25 rounds.
    /// </summary>
    public void ReportRandomRatings(float forcedValue = -1)
    {
        var values = System.Enum.GetValues(typeof(Enums.RatingType));

        // Each reportable rating type gets 25 reports. The current and average aggregate ratings
        // are skipped, so only individual rating types are reported.
        for (int i = 0; i < 25; i++)
        {
            for (int j = 0; j < values.Length; j++)
            {
                Enums.RatingType ratingType = (Enums.RatingType)values.GetValue(j);

                if (ratingType == Enums.RatingType.CurrentAirportRating ||
                    ratingType == Enums.RatingType.AverageAirportRating ||
                    ratingType == Enums.RatingType.CurrentGARating ||
                    ratingType == Enums.RatingType.AverageGARating ||
                    ratingType == Enums.RatingType.CurrentAirlineRating ||
                    ratingType == Enums.RatingType.AverageAirlineRating ||
                    ratingType == Enums.RatingType.CurrentPassengerRating ||
                    ratingType == Enums.RatingType.AveragePassengerRating ||
                    ratingType == Enums.RatingType.CurrentSecurityRating ||
                    ratingType == Enums.RatingType.AverageSecurityRating)
                {
                    continue;
                }

                Singleton<AirportRatingManager>.Instance.ReportGenericRating(ratingType, Mathf.Approximately(forcedValue, -1) ? (Utils.ChanceOccured(0.5f) ? 0 : 1) : forcedValue);
            }
        }
    }

    public void TestAirportOfTheYear(bool win)
    {
        // A win sets the average airport rating to 0.95 and a loss sets it to 0.8. The qualifying
        // period then starts at the current continuous time.
        var data = Singleton<AirportRatingManager>.Instance.GetAirportRatingData();
        data.SetRating(Enums.RatingType.AverageAirportRating, win ? 0.95f : 0.8f);
        data.timeStartedMaintainingQualifyingRating = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        // 360 / 10 is integer division, giving 36 days. The world clock is forced 36 days past the
        // start of the qualifying period.
        var time = data.timeStartedMaintainingQualifyingRating.AddDays(360 / 10);
        Singleton<TimeController>.Instance.ForceSetWorldTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);

        // Both throughput goals are marked achieved before the year-end notification. This way,
        // the result depends on the forced rating.
        data.hasAchievedPassengerThroughput = true;
        data.hasAchievedAircraftThroughput = true;
        
        Singleton<AirportRatingManager>.Instance.NotifyYearHasPassed();
    }

    /// <summary>
    /// An Operations report makes sure at least one security officer exists, and every other report
    /// type makes sure a firefighter exists. If none is present, one is spawned in a staff room
    /// before the report is generated.
    /// </summary>
    public void TestPerformanceReport(Enums.PerformanceReportType reportType)
    {
        EmployeeType employeeType = reportType == Enums.PerformanceReportType.Operations ?
            Enums.EmployeeType.SecurityOfficer : Enums.EmployeeType.FireFighter;

        if (Singleton<AirportController>.Instance.GetEmployeeCountByType(employeeType) == 0)
        {
            SpawnStaff(employeeType, true);
        }

        Singleton<EmailController>.Instance.GeneratePerformanceReport(reportType);
    }
}
