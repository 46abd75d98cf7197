/*
 * Holds one flight's schedule, aircraft and stand links, and a set of requested, in-progress and
 * completed flags for each turnaround service, which other code reads and sets as work is queued
 * and finished. Initialization runs in two steps: InitializeFlightDetails sets routes and aircraft
 * type data, then FinalizeFlightDetails binds an AircraftController and decides which services to
 * request from fuel level, flight kind, weight class and any emergency incident. Arrival time,
 * departure time and turnaround time are kept consistent by the Delay methods. The Request methods
 * flag a service as in progress and queue it through JobTaskRequestManager, and the Complete
 * methods set completion flags that TurnaroundComplete checks. DateTimes, the TimeSpan and object
 * links are carried through saves as strings and reference IDs, converted by SetForSerializer and
 * SetFromSerializer.
 */
using System;
using UnityEngine;


[System.Serializable]
public class FlightModel : System.IComparable<FlightModel>
{
    /// <summary>
    /// Not saved; SetFromSerializer rebuilds it from referenceID after loading, and ReferenceID and
    /// ReferenceBytes both read through it.
    /// </summary>
    [NonSerialized]
    public Reference reference;
    public Enums.TravelDirection currentTravelDirection;
    public Enums.FlightType flightType;

    public Route departureRoute;
    public System.DateTime arrivalTimeDT; // Arrival time to stand
    public System.DateTime recordedArrivalTime;

    public Route arrivalRoute;
    public System.DateTime departureTimeDT; // Departure time from stand
    public System.DateTime recordedDepartureTime;

    public Enums.AircraftType aircraftType;
    public bool isHelicopter;

    public Enums.ThreeStepScale weightClass;

    // Refueling
    public float aircraftStartingFuelTankLevelLiters;
    /// <summary>
    /// Target fuel level in liters, set in FinalizeFlightDetails; together with the starting level
    /// it defines the span that RequestedFuelPercentage measures progress across.
    /// </summary>
    public float requestedFuelTankLevel;

    // Aircraft
    [NonSerialized]
    public AircraftController Aircraft; // The aircraft that performed this flight
    /// <summary>
    /// Lazy cache filled from the aircraft on first read of Runway.
    /// </summary>
    private RunwayModel runway;

    /// <summary>
    /// Not saved; SetFromSerializer rebuilds it from assignedStandReferenceID.
    /// </summary>
    [NonSerialized]
    public Reference assignedStandReference;
    /// <summary>
    /// Lazy cache behind Stand; ResetFlightByEmergency clears it along with the ID so the next read
    /// looks the stand up again.
    /// </summary>
    private StandModel stand;

    public bool isAllocated;
    public bool isActivated = false;
    public bool isEmergency = false;
    public bool isAmbulance = false;
    public bool resetByEmergency = false;
    /// <summary>
    /// Not saved, so a loaded flight starts with false here whatever it was before saving.
    /// </summary>
    [NonSerialized]
    public bool isDelayed;
    public bool isInHoldingPattern;
    public bool isCompleted;
    public bool isCanceled = false;
    public bool isDismissed = false;
    public float delayCounter = 0;

    /// <summary>
    /// Scheduled turnaround time. Difference between arrival time and departure time.
    /// </summary>
    public TimeSpan turnaroundTime;
    public bool turnaroundInProgress;

    [Space]
    public bool deboardingRequested;
    public bool deboardingInProgress;
    public bool deboardingCompleted;

    [Space]
    public bool remoteDeboardingRequested;
    public bool remoteDeboardingInProgress;
    public bool remoteDeboardingCompleted;

    [Space]
    public bool rampAgentServiceRequested;
    public bool rampAgentServiceInProgress;
    public bool rampAgentServiceCompleted;
    public bool forceRampAgentServiceRequest;

    [Space]
    public bool stairAccessServiceRequested;
    public bool stairAccessServiceInProgress;
    public bool stairAccessServiceCompleted;

    [Space]
    public bool refuelingRequested;
    public bool refuelingInProgress;
    public bool refuelingCompleted;

    [Space]
    public bool cabinCleaningServiceRequested;
    public bool cabinCleaningServiceInProgress;
    public bool cabinCleaningServiceCompleted;

    [Space]
    public bool cateringServiceRequested;
    public bool cateringServiceInProgress;
    public bool cateringServiceCompleted;

    [Space]
    public bool cargoUnloadingRequested;
    public bool cargoUnloadingInitiated;
    public bool cargoUnloadingCompleted;
    public bool cargoUnloadingFromAircraftCompleted;
    public bool cargoUnloadingToCargoBayCompleted;

    [Space]
    public bool cargoLoadingRequested;
    public bool cargoLoadingInitiated;
    public bool cargoLoadingCompleted;
    public bool cargoLoadingFromCargoBayCompleted;
    public bool cargoLoadingToAircraftCompleted;

    [Space]
    public bool cargoTransferAssistanceRequested;
    public bool cargoTransferAssistanceInitiated;
    public bool cargoTransferAssistanceCompleted;

    public bool cargoHasArrivedToCargoClaimArea;

    [Space]
    public bool boardingRequested;
    public bool boardingInProgress;
    public bool boardingStarted;
    public bool boardingCompleted;

    [Space]
    public bool remoteBoardingRequested;
    public bool remoteBoardingInProgress;
    public bool remoteBoardingCompleted;

    [Space]
    public bool pushbackRequested;
    public bool pushbackInProgress;
    public bool pushbackCompleted;

    [Space]
    public bool hangarPushbackInProgress;
    public bool hangarPushbackCompleted;

    [Space]
    public bool extinguishingRequested;
    public bool extinguishingInProgress;
    public bool extinguishingCompleted;

    [Space]
    public bool securityAssistanceRequested;
    public bool securityAssistanceInProgress;
    public bool securityAssistanceCompleted;

    [Space]
    public bool medicalAssistanceRequested;
    public bool medicalAssistanceInProgress;
    public bool medicalAssistanceCompleted;

    // References
    public string referenceID = "";
    /// <summary>
    /// Reads the Reference object, not the referenceID field, so the two only match once the
    /// constructor or SetFromSerializer has built the reference.
    /// </summary>
    public string ReferenceID
    {
        get { return reference.referenceID; }
    }
    public byte[] ReferenceBytes
    {
        get { return reference.referenceBytes; }
    }

    // Flight
    public string arrivalStatus = "";
    /// <summary>
    /// These strings mirror the DateTime fields for saving; SetForSerializer fills them and
    /// SetFromSerializer parses them back.
    /// </summary>
    public string arrivalTimeDTString = "";
    public string recordedArrivalTimeString = "";
    public string departureFlightNbr = "";
    public string departureStatus = "";
    public string departureTimeDTString = "";
    public string recordedDepartureTimeString = "";

    // Aircraft
    public string aircraftTypeString = "";
    public string aircraftManufacturer = "";
    public string aircraftModelNbr = "";
    
    /// <summary>
    /// Any direction other than Departure yields the arrival time, unlike GetCurrentFlightDateTime,
    /// which returns a default DateTime for unknown directions.
    /// </summary>
    public System.DateTime ScheduledTime
    {
        get
        {
            if (currentTravelDirection == Enums.TravelDirection.Departure)
                return departureTimeDT;
            return arrivalTimeDT;
        }
    }

    // Aircraft
    public string assignedAircraftReferenceID = "";
    public bool AircraftIsAssigned
    {
        get { return Aircraft != null; }
    }
    /// <summary>
    /// On first read the runway is taken from the aircraft and cached, so an aircraft must be
    /// assigned until the cache is filled; later reads keep the cached runway even if the aircraft
    /// changes.
    /// </summary>
    public RunwayModel Runway
    {
        get
        {
            if (runway == null)
                runway = this.Aircraft.Runway;
            return runway;
        }
    }

    // Stand
    public string assignedStandReferenceID = "";
    /// <summary>
    /// The stand is looked up by assignedStandReferenceID only while the cache is null, so a failed
    /// lookup is retried on every read.
    /// </summary>
    public StandModel Stand
    {
        get
        {
            if (stand == null)
                stand = Singleton<BuildingController>.Instance.GetObjectByReferenceID<StandModel>(this.assignedStandReferenceID);
            return stand;
        }
        // The value must be non-null because its ReferenceID is read before caching; the ID and
        // the cache are updated together.
        set
        {
            this.assignedStandReferenceID = value.ReferenceID;
            stand = value;
        }
    }
    public bool StandIsAssigned
    {
        get { return Stand != null; }
    }
    /// <summary>
    /// Check whether this instance has an occupied stand.
    /// </summary>
    public bool HasOccupiedStand
    {
        // The object casts force a reference comparison, so the stand counts as occupied only when
        // its current flight is this exact instance.
        get { return StandIsAssigned && (object)this.Stand.CurrentFlight == (object)this; }
    }
    /// <summary>
    /// Check whether this instance has a remote stand.
    /// </summary>
    public bool StandIsRemote
    {
        get { return StandIsAssigned && Stand.isRemote; }
    }

    public HangarController Hangar
    {
        get { return Aircraft?.Hangar; }
    }

    public bool HangarIsAssigned
    {
        get { return  Hangar != null; }
    }

    // Services
    public string turnaroundTimeString = "";
    /// <summary>
    /// Virtual so subclasses can derive it instead of storing it; SyncFlightTimes both reads and
    /// writes through this property.
    /// </summary>
    public virtual System.TimeSpan TurnaroundTime
    {
        get { return this.turnaroundTime; }
        set { this.turnaroundTime = value; }
    }
    /// <summary>
    /// Pushback is tracked apart from the services, so a flight whose services are done still waits
    /// here until CompletePushback runs.
    /// </summary>
    public bool TurnaroundComplete
    {
        get { return TurnaroundServiceComplete && pushbackCompleted; }
    }
    /// <summary>
    /// All thirteen flags must be true, including both the normal and remote forms of boarding and
    /// deboarding; a service that was never requested still blocks this until its flag is set, for
    /// example by CompleteAllTurnaroundActivities. Extinguishing and cargo transfer assistance are
    /// not part of the check.
    /// </summary>
    public bool TurnaroundServiceComplete
    {
        get { return this.boardingCompleted &&
                      this.remoteBoardingCompleted &&
                      this.deboardingCompleted &&
                      this.remoteDeboardingCompleted &&
                      this.refuelingCompleted &&
                      this.rampAgentServiceCompleted &&
                      this.stairAccessServiceCompleted &&
                      this.cargoLoadingCompleted && this.cargoUnloadingCompleted &&
                      this.cabinCleaningServiceCompleted &&
                      this.cateringServiceCompleted &&
                      this.securityAssistanceCompleted &&
                      this.medicalAssistanceCompleted;
        }
    }

    // Refueling
    public float RequestedFuelPercentage
    {
        // Progress is measured from the starting level, not from empty: start 2000 L, target 10000
        // L, current 6000 L gives 4000 / 8000 = 0.5, clamped to 0..1. Without an aircraft it is 0.
        get
        {
            if (!AircraftIsAssigned) return 0;
            return Utils.Clamp((Aircraft.am.CurrentFuelTankLevelLiters - aircraftStartingFuelTankLevelLiters)
                / (requestedFuelTankLevel - aircraftStartingFuelTankLevelLiters), 0, 1);
        }
    }
    /// <summary>
    /// Base defaults of zero; subclasses that track waste or meals override these.
    /// </summary>
    public virtual float RequestedTrashBagRemovalPercentage { get { return 0f; } }
    public virtual float TrashBagRemovalPercentage { get { return 0f; } }
    public virtual float RequestedCateringMealsPercentage { get { return 0f; } }
    public virtual int RequestedCateringMeals { get { return 0; } }

    // Cargo
    public string departureCargoBayReferenceID = "";
    public string cargoClaimAreaReferenceID = "";

    public bool CargoHandlingServicesCompleted
    {
        get
        {
            return cargoLoadingCompleted && cargoUnloadingCompleted;
        }
    }
    /// <summary>
    /// Unlike Stand, this is not cached: every read looks the bay up by ID, and setting null stores
    /// an empty ID.
    /// </summary>
    public CargoBayController DepartureCargoBay
    {
        get { return Singleton<BuildingController>.Instance.GetObjectByReferenceID<CargoBayController>(departureCargoBayReferenceID); }
        set
        {
            if (value != null)
                departureCargoBayReferenceID = value.ReferenceID;
            else
                departureCargoBayReferenceID = "";
        }
    }

    public PlaceableRoom BaggageClaimArea
    {
        get { return Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableRoom>(cargoClaimAreaReferenceID); }
        set
        {
            if (value != null)
                cargoClaimAreaReferenceID = value.ReferenceID;
            else
                cargoClaimAreaReferenceID = "";
        }
    }

    /// <summary>
    /// Each new flight gets a fresh GUID as its reference ID; loading overwrites referenceID from
    /// saved data and SetFromSerializer rebuilds the reference to match.
    /// </summary>
    public FlightModel()
    {
        referenceID = Guid.NewGuid().ToString();
        reference = new Reference(referenceID);
    }

    /// <summary>
    /// First setup step: stores the routes, starts the flight in the Arrival direction, and copies
    /// manufacturer, model number and weight class from the aircraft model for the given type,
    /// returning that model to the caller.
    /// </summary>
    public virtual AircraftModel InitializeFlightDetails(string aircraftType, Route arrivalRoute, Route departureRoute)
    {
        this.departureRoute = departureRoute;
        this.arrivalRoute = arrivalRoute;

        SetCurrentTravelDirection(Enums.TravelDirection.Arrival);

        this.aircraftTypeString = aircraftType;
        isHelicopter = AirTrafficController.IsHelicopter(this.aircraftTypeString);
        AircraftModel aircraftModel = Singleton<AirTrafficController>.Instance.GetAircraftModel(aircraftType);
        this.aircraftManufacturer = aircraftModel.manufacturer;
        this.aircraftModelNbr = aircraftModel.modelNbr;
        weightClass = aircraftModel.weightClass;

        return aircraftModel;
    }

    public virtual void ActivateFlight()
    {
    }

    /// <summary>
    /// Second setup step, after an aircraft exists: binds it and its ID, then decides fuel,
    /// catering, cabin cleaning, ramp agent and emergency settings. Catering is requested only for
    /// commercial, non-helicopter, Medium or Large flights whose departure route is over 1000 or
    /// that win a 50% roll.
    /// </summary>
    public virtual void FinalizeFlightDetails(AircraftController aircraftController)
    {
        this.Aircraft = aircraftController;
        this.assignedAircraftReferenceID = aircraftController.ReferenceID;
        if (this.Aircraft != null)
        {
            // The tank starts between 15% and 25% full; a 20000 L tank at a 0.2 roll starts with
            // 4000 L, which is written to the aircraft as well.
            this.aircraftStartingFuelTankLevelLiters = Aircraft.am.fuelTankCapacityLiters * Utils.RandomRangeF(0.15f, 0.25f);
            Aircraft.am.CurrentFuelTankLevelLiters = this.aircraftStartingFuelTankLevelLiters;
            // Fuel scales with the share of the aircraft's range the departure route uses, times
            // 1.4 to 1.5, held between 30% and 100% of capacity; 20000 L capacity, 1000 km route,
            // 5000 km range and 1.45 gives 5800 L, raised to the 6000 L floor.
            this.requestedFuelTankLevel = Utils.Clamp(Aircraft.am.fuelTankCapacityLiters * (TravelController.GetRouteDistance(departureRoute) / Aircraft.am.rangeKM) * Utils.RandomRangeF(1.4f, 1.5f), Aircraft.am.fuelTankCapacityLiters * 0.3f, Aircraft.am.fuelTankCapacityLiters);
            // Refueling is requested when the aircraft's tank load percentage is below 0.6.
            if (Aircraft.am.CurrentFuelTankLoadPercentage < 0.6f)
            {
                this.refuelingRequested = true;
            }
            else
            {
                this.refuelingRequested = false;
            }

            // Catering
            this.cateringServiceRequested = (this is CommercialFlightModel && !Aircraft.IsHelicopter 
                && (this.weightClass == Enums.ThreeStepScale.Medium || this.weightClass == Enums.ThreeStepScale.Large)
                && (departureRoute.routeDistance > 1000 || Utils.ChanceOccured(0.5f)));

            // Cabin cleaning
            if (this is CommercialFlightModel && !Aircraft.IsHelicopter 
                && (this.weightClass == Enums.ThreeStepScale.Medium || this.weightClass == Enums.ThreeStepScale.Large))
            {
                // Waste on board is set to the departing passenger count, so cabin cleaning is
                // requested only when at least one passenger departs.
                Aircraft.am.CurrentWasteStored = (this as CommercialFlightModel).currentTotalNbrOfDepartingPassengers;
                this.cabinCleaningServiceRequested = Aircraft.am.CurrentWasteStored > 0;
            }

            // Ramp agent
            if (rampAgentServiceRequested)
            {
                // A requested ramp agent service shows as zero service condition on the aircraft;
                // otherwise condition is full.
                Aircraft.am.ServiceCondition = 0f;
            }
            else
            {
                Aircraft.am.ServiceCondition = 1f;
            }

            // Emergency
            if (isEmergency)
            {
                // The incident is looked up by this flight's reference ID and tied to the aircraft
                // so it can be investigated; with no incident found, no emergency adjustments are
                // made.
                Incident incident = Singleton<IncidentController>.Instance.GetIncident(referenceID);
                if (incident != null)
                {
                    incident.SetInvestigatableObject(Aircraft, Enums.InteractableObjectType.Aircraft);
                    // Equipment failure and wheel puncture leave operation condition between 0 and
                    // 0.5; engine failure and bird strike zero it, set the engine fully on fire
                    // and request extinguishing.
                    if (incident.type == Enums.IncidentType.EquipmentFailure || incident.type == Enums.IncidentType.WheelPuncture)
                    {
                        Aircraft.am.OperationCondition = Utils.RandomRangeF(0f, 0.5f);
                    }
                    else if (incident.type == Enums.IncidentType.EngineFailure || incident.type == Enums.IncidentType.BirdStrike)
                    {
                        extinguishingRequested = true;
                        Aircraft.am.OperationCondition = 0f;
                        Aircraft.EngineFirePercentage = 1f;
                    }
                    else if (incident.type == Enums.IncidentType.FuelWarning)
                    {
                        // A fuel warning replaces the fuel level with 1% to 10% of capacity.
                        Aircraft.am.CurrentFuelTankLevelLiters = Utils.RandomRangeF(0.01f * Aircraft.am.fuelTankCapacityLiters, 0.1f * Aircraft.am.fuelTankCapacityLiters);
                    }
                    else if (incident.type == Enums.IncidentType.InflightSecurity)
                    {
                        securityAssistanceRequested = true;
                    }
                    else if (incident.type == Enums.IncidentType.InflightMedical || incident.type == Enums.IncidentType.AirAmbulanceFlight)
                    {
                        medicalAssistanceRequested = true;
                    }

                    // Cancel boarding, cargo loading, refueling, catering service and cabin cleaning service
                    if (incident.type == Enums.IncidentType.FuelWarning || incident.type == Enums.IncidentType.AircraftNotAirworthy || incident.type == Enums.IncidentType.AircraftDepartingWithEmergencyLanding)
                    {
                        // Fuel warning, not-airworthy and departing-emergency incidents cancel
                        // every departure-side service requested earlier in this method.
                        boardingRequested = false;
                        cargoLoadingRequested = false;
                        refuelingRequested = false;
                        cateringServiceRequested = false;
                        cabinCleaningServiceRequested = false;
                    }
                    // Cancel deboarding, boarding, cargo unloading, cargo loading, catering and cabin cleaning; adjust stair access and refueling
                    else if (incident.type == Enums.IncidentType.AircraftNotAirworthy || incident.type == Enums.IncidentType.AircraftArrivingWithEmergencyLanding || incident.type == Enums.IncidentType.WeatherWarning || incident.type == Enums.IncidentType.SevereWeather || incident.type == Enums.IncidentType.AircraftDepartingWithEmergencyLanding)
                    {
                        // Reached only for arriving emergency landings, weather warnings and
                        // severe weather, since the other listed types are taken by the branch
                        // above; here both passenger and cargo flows in each direction are
                        // cancelled.
                        deboardingRequested = false;
                        boardingRequested = false;
                        cargoUnloadingRequested = false;
                        cargoLoadingRequested = false;
                        // For the types that reach this branch, stair access stays requested
                        // except in severe weather.
                        stairAccessServiceRequested = (incident.type != Enums.IncidentType.SevereWeather && incident.type != Enums.IncidentType.FuelWarning);
                        refuelingRequested = (incident.type == Enums.IncidentType.FuelWarning || incident.type == Enums.IncidentType.AirAmbulanceFlight);
                        cateringServiceRequested = false;
                        cabinCleaningServiceRequested = false;
                    }
                }
            }
            else
            {
                // Non-emergency flights start with the aircraft in full operating condition.
                Aircraft.am.OperationCondition = 1f;
            }
        }
    }

    /// <summary>
    /// The direction is mirrored onto the aircraft model only if an aircraft is already assigned;
    /// otherwise only the flight records it.
    /// </summary>
    public void SetCurrentTravelDirection(Enums.TravelDirection travelDirection)
    {
        this.currentTravelDirection = travelDirection;
        if (this.AircraftIsAssigned)
            Aircraft.am.TravelDirection = travelDirection;
    }

    public virtual void DelayArrival(TimeSpan timeToDelay)
    {
        // Delaying arrival moves departure too, keeping turnaround fixed: arrival 10:00 with 1:30
        // turnaround delayed 20 minutes gives arrival 10:20 and departure 11:50.
        this.arrivalTimeDT = this.arrivalTimeDT.Add(timeToDelay);
        SyncFlightTimes(true);
    }
    public virtual void DelayArrival(DateTime newArrivalTime)
    {
        this.arrivalTimeDT = newArrivalTime;
        SyncFlightTimes(true);
    }
    public virtual void DelayDeparture(TimeSpan timeToDelay)
    {
        // Delaying departure leaves arrival fixed and stretches the turnaround instead: 10:00 to
        // 11:30 delayed 15 minutes becomes a 1:45 turnaround.
        this.departureTimeDT = this.departureTimeDT.Add(timeToDelay);
        SyncFlightTimes(false);
    }
    public virtual void DelayDeparture(DateTime newDepartureTime)
    {
        this.departureTimeDT = newDepartureTime;
        SyncFlightTimes(false);
    }
    /// <summary>
    /// With true, departure is rebuilt from arrival plus turnaround; with false, turnaround is
    /// rebuilt from the two times. Either way the three display strings are refreshed afterwards so
    /// they match the new values.
    /// </summary>
    private void SyncFlightTimes(bool updateDepartueTime)
    {
        if (updateDepartueTime)
        {
            departureTimeDT = arrivalTimeDT.Add(TurnaroundTime);
        }
        else
        {
            TurnaroundTime = departureTimeDT - arrivalTimeDT;
        }
        arrivalTimeDTString = Utils.GetStringFromDateTime(arrivalTimeDT);
        departureTimeDTString = Utils.GetStringFromDateTime(departureTimeDT);
        turnaroundTimeString = Utils.GetStringFromTimeSpan(TurnaroundTime);
    }

    public virtual void CompleteFlight()
    {
        this.isCompleted = true;
    }

    public virtual void TryCancelDeparture()
    {
        // An airworthiness incident is spawned on the aircraft; only if it succeeds is the flight
        // turned into an emergency with its departure services closed.
        bool incidentSpawned = Singleton<IncidentController>.Instance.SpawnIncident(Enums.IncidentType.AircraftNotAirworthy, Aircraft, Enums.InteractableObjectType.Aircraft);
        if (incidentSpawned)
        {
            isEmergency = true;
            // Cancel boarding
            boardingRequested = false;
            // Marking these services complete, rather than just unrequesting them, lets the
            // turnaround completion checks pass without the work being done.
            CompleteBoarding();

            // Cancel remote boarding
            remoteBoardingCompleted = true;

            // Close boarding
            if (this is CommercialFlightModel)
            {
                (this as CommercialFlightModel).boardingClosed = true;
            }

            // Cargo transfer
            CompleteCargoTransfer(Enums.TravelDirection.Departure);

            // Cancel refueling
            refuelingCompleted = true;

            // Cancel Catering
            cateringServiceCompleted = true;

            // Cancel cabin cleaning
            cabinCleaningServiceCompleted = true;
        }
        else // Incident could not be spawned
        {
            // When no incident is spawned, the aircraft's operation condition is restored to full.
            Aircraft.OperationCondition = 1;
        }
    }

    public bool TrySetDepartureEmergency(Enums.IncidentType type)
    {
        // The flight is reset only when the incident prompt is accepted; the result is returned so
        // the caller knows whether the emergency took effect.
        bool emergencyAccepted = Singleton<IncidentController>.Instance.PromptIncident(type, this);
        if (emergencyAccepted)
        {
            ResetFlightByEmergency();
        }
        return emergencyAccepted;
    }
    public virtual void ResetFlightByEmergency()
    {
        // Returns the flight to a fresh arriving state: status flags cleared, aircraft and stand
        // unlinked, and every service flag reset.
        resetByEmergency = true;
        isEmergency = true;
        isDelayed = false;
        isInHoldingPattern = false;
        isCompleted = false;
        isCanceled = false;
        isDismissed = false;
        isAllocated = false;
        // The aircraft and stand links are cleared, including the cached stand field.
        assignedAircraftReferenceID = "";
        this.Aircraft = null;
        assignedStandReference = null;
        assignedStandReferenceID = "";
        stand = null;

        // Deboarding and, below, cargo unloading are the only services left requested, so the
        // flight will again unload people and cargo when it arrives.
        deboardingRequested = true;
        deboardingCompleted = false;

        remoteDeboardingRequested = false;
        remoteDeboardingRequested = false;
        remoteDeboardingInProgress = false;
        remoteDeboardingCompleted = false;

        rampAgentServiceRequested = false;
        rampAgentServiceInProgress = false;
        rampAgentServiceCompleted = false;
        forceRampAgentServiceRequest = false;

        stairAccessServiceRequested = false;
        stairAccessServiceInProgress = false;
        stairAccessServiceCompleted = false;

        refuelingRequested = false;
        refuelingInProgress = false;
        refuelingCompleted = false;

        cabinCleaningServiceRequested = false;
        cabinCleaningServiceInProgress = false;
        cabinCleaningServiceCompleted = false;

        cateringServiceRequested = false;
        cateringServiceInProgress = false;
        cateringServiceCompleted = false;

        cargoUnloadingRequested = true;
        cargoUnloadingInitiated = false;
        cargoUnloadingCompleted = false;
        cargoUnloadingFromAircraftCompleted = false;
        cargoUnloadingToCargoBayCompleted = false;

        cargoLoadingRequested = false;
        cargoLoadingInitiated = false;
        cargoLoadingCompleted = false;
        cargoLoadingFromCargoBayCompleted = false;
        cargoLoadingToAircraftCompleted = false;

        cargoTransferAssistanceRequested = false;
        cargoTransferAssistanceInitiated = false;
        cargoTransferAssistanceCompleted = false;
        // The cargo bay and claim area links are dropped so new ones can be chosen.
        departureCargoBayReferenceID = "";
        cargoClaimAreaReferenceID = "";
        cargoHasArrivedToCargoClaimArea = false;

        boardingRequested = false;
        boardingInProgress = false;
        boardingStarted = false;
        boardingCompleted = false;

        remoteBoardingRequested = false;
        remoteBoardingInProgress = false;
        remoteBoardingCompleted = false;

        pushbackRequested = false;
        pushbackInProgress = false;
        pushbackCompleted = false;

        hangarPushbackInProgress = false;
        hangarPushbackCompleted = false;

        extinguishingRequested = false;
        extinguishingInProgress = false;
        extinguishingCompleted = false;

        securityAssistanceRequested = false;
        securityAssistanceInProgress = false;
        securityAssistanceCompleted = false;

        medicalAssistanceRequested = false;
        medicalAssistanceInProgress = false;
        medicalAssistanceCompleted = false;
    }

    public virtual void CancelFlight(bool forceRemoveAircraft = false)
    {
        // The flight is marked both canceled and completed and taken off the flight list before
        // the aircraft is handled.
        isCanceled = true;
        isCompleted = true;
        Singleton<AirTrafficController>.Instance.RemoveFromFlightList(this);
        // Forced removal takes the aircraft out directly; otherwise it is sent away. With no
        // aircraft, nothing more happens.
        if (forceRemoveAircraft)
        {
            Aircraft?.OnRemoveAircraft();
            return;
        }
        
        Aircraft?.SendAwayAircraft();
    }

    public System.DateTime GetCurrentFlightDateTime()
    {
        switch (currentTravelDirection)
        {
            case Enums.TravelDirection.Arrival:
                return arrivalTimeDT;
            case Enums.TravelDirection.Departure:
                return departureTimeDT;
            default:
                return new DateTime();
        }
    }
    public Route GetCurrentRoute()
    {
        switch (currentTravelDirection)
        {
            case Enums.TravelDirection.Arrival:
                return arrivalRoute;
            case Enums.TravelDirection.Departure:
                return departureRoute;
            default:
                return null;
        }
    }

    public bool ShouldActivateFlight(DateTime currentTime)
    {
        // Activation is due once the current time passes five hours before arrival.
        return this.TimeUntilFlightActivation(currentTime).TotalHours < 0;
    }

    public TimeSpan TimeUntilFlightActivation(DateTime currentTime)
    {
        // Arrival 14:00 and current time 08:30 give 09:00 minus 08:30, 30 minutes, so not yet due.
        // If subtracting five hours falls below the smallest DateTime, the catch falls back to the
        // plain time until arrival.
        try
        {
            return this.arrivalTimeDT.AddHours(-5) - currentTime;
        }
        catch
        {
            return this.arrivalTimeDT - currentTime;
        }
    }

    public bool IsTurnaroundComplete(Enums.VehicleType vehicleType)
    {
        // Pushback trucks and service cars are always told the turnaround is not complete; every
        // other vehicle type gets TurnaroundComplete.
        switch (vehicleType)
        {
            case Enums.VehicleType.PushbackTruck:
            case Enums.VehicleType.LargePushbackTruck:
                return false;
            case Enums.VehicleType.ServiceCar:
                return false;
            default:
                return TurnaroundComplete;
        }
    }

    /// <summary>
    /// Ordinal comparison uses raw character codes, so the order does not change with culture
    /// settings; other must be non-null.
    /// </summary>
    public int CompareTo(FlightModel other)
    {
        // Flights with the same reference ID are equal. Others are ordered by reference ID so the
        // sort order is consistent.
        if (other.referenceID.Equals(this.referenceID))
        {
            return 0;
        }
        return string.CompareOrdinal(this.referenceID, other.referenceID);
    }

    // Boarding ////////////////////////////////////////////////////////////////
    public void CompleteBoarding()
    {
        boardingCompleted = true;
    }

    /// <summary>
    /// Refueling is queued only when a stand is assigned; with no stand the flags are untouched and
    /// false is returned. The aircraft's fuel type is passed on, so an aircraft is needed too.
    /// </summary>
    public bool RequestRefueling()
    {
        if (StandIsAssigned)
        {
            refuelingInProgress = true;
            JobTaskRequestManager.RequestRefueling(this, this.Aircraft.am.FuelType);
            return true;
        }
        return false;
    }

    public bool RequestCatering()
    {
        if (StandIsAssigned)
        {
            cateringServiceInProgress = true;
            JobTaskRequestManager.RequestCatering(this);
            return true;
        }
        return false;
    }

    public bool RequestCabinCleaning()
    {
        if (StandIsAssigned)
        {
            cabinCleaningServiceInProgress = true;
            JobTaskRequestManager.RequestAircraftCabinCleaning(this);
            return true;
        }
        return false;
    }

    public bool RequestPushback(bool isPerformingSafteyCheck = false)
    {
        if (StandIsAssigned)
        {
            pushbackInProgress = true;
            // The truck type checked follows the weight class: Large aircraft need large pushback
            // trucks, the rest standard ones. The notification does not stop the request, which
            // still returns true.
            JobTaskRequestManager.RequestPushback(this, isPerformingSafteyCheck, false);

            // Notify of zero pushback vehicles
            if (Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Aircraft.am.weightClass == Enums.ThreeStepScale.Large ? Enums.VehicleType.LargePushbackTruck : Enums.VehicleType.PushbackTruck) == 0)
                Singleton<NotificationController>.Instance.SpawnNotification(Enums.NotificationType.AircraftFlightNoPushback, Stand.FloorPosition, false, ReferenceBytes, LocalizationManager.GetLocalizedValue("FlightModel.cs.key.19"), Enums.NotificationOnClickAction.None, true, Aircraft);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Request a pushback from a hangar
    /// </summary>
    /// <returns></returns>
    public bool RequestHangarPushback(bool isPerformingSafteyCheck)
    {
        // Same as RequestPushback, but gated on a hangar instead of a stand, with its own
        // in-progress flag, and the notification is placed at the hangar.
        if (HangarIsAssigned)
        {
            hangarPushbackInProgress = true;
            JobTaskRequestManager.RequestPushback(this, isPerformingSafteyCheck, true);

            // Notify of zero pushback vehicles
            if (Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Aircraft.am.weightClass == Enums.ThreeStepScale.Large ? Enums.VehicleType.LargePushbackTruck : Enums.VehicleType.PushbackTruck) == 0)
                Singleton<NotificationController>.Instance.SpawnNotification(Enums.NotificationType.AircraftFlightNoPushback, Hangar.FloorPosition, false, ReferenceBytes, LocalizationManager.GetLocalizedValue("FlightModel.cs.key.19"), Enums.NotificationOnClickAction.None, true, Aircraft);
            return true;
        }
        return false;
    }

    public bool RequestMedicalAssistance(bool isPerformingSafteyCheck)
    {
        if (StandIsAssigned)
        {
            medicalAssistanceInProgress = true;
            JobTaskRequestManager.RequestMedicalAssistance(this, isPerformingSafteyCheck);
            return true;
        }
        return false;
    }

    public bool RequestSecurityAssistance(bool isPerformingSafteyCheck)
    {
        if (StandIsAssigned)
        {
            securityAssistanceInProgress = true;
            JobTaskRequestManager.RequestSecurityAssistance(this, isPerformingSafteyCheck);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike the other requests there is no stand or hangar precondition, and it always returns
    /// true; the notification is placed at the runway, which needs an aircraft if the runway is not
    /// yet cached.
    /// </summary>
    public bool RequestExtinguishing(bool isPerformingSafteyCheck)
    {
        extinguishingInProgress = true;
        JobTaskRequestManager.RequestExtinguishing(this, isPerformingSafteyCheck);
        // Notify of zero fire trucks
        if (Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Enums.VehicleType.FireTruck) == 0)
            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoFireTruck, Runway.FloorPosition, true, ReferenceBytes, LocalizationManager.GetLocalizedValueVariables("FlightModel.cs.key.0", new string[] { LocalizationManager.GetLocalizedValue("FlightModel.cs.key.7"), LocalizationManager.GetLocalizedValue("FlightModel.cs.key.8"), LocalizationManager.GetLocalizedValue("FlightModel.cs.key.9") }), Runway);
        return true;
    }

    /// <summary>
    /// Each direction sets its own completion flags; assistance is marked complete only once both
    /// loading and unloading are done, in either call order.
    /// </summary>
    public virtual void CompleteCargoTransfer(Enums.TravelDirection travelDirection)
    {
        switch (travelDirection)
        {
            case Enums.TravelDirection.Arrival:
                cargoUnloadingFromAircraftCompleted = true;
                cargoUnloadingCompleted = true;
                break;
            case Enums.TravelDirection.Departure:
                cargoLoadingFromCargoBayCompleted = true;
                cargoLoadingToAircraftCompleted = true;
                cargoLoadingCompleted = true;
                break;
        }

        if (cargoUnloadingCompleted && cargoLoadingCompleted)
        {
            cargoTransferAssistanceCompleted = true;
        }
    }

    /// <summary>
    /// Only the remote form of deboarding is completed here; normal deboarding is left as it was.
    /// </summary>
    public virtual void CompleteAllPassengerTransfer() 
    {
        CompleteBoarding();
        boardingInProgress = false;
        remoteBoardingCompleted = true;
        remoteBoardingInProgress = false;
        remoteDeboardingCompleted = true;
        remoteDeboardingInProgress = false;
    }

    public void CompletePushback()
    {
        pushbackInProgress = false;
        pushbackCompleted = true;
    }

    /// <summary>
    /// Complete all turnaround tasks instantly. This is useful when aircrafts should immediately depart.
    /// </summary>
    public virtual void CompleteAllTurnaroundActivities()
    {
        // Boarding and deboarding
        CompleteBoarding();
        // Every flag TurnaroundServiceComplete reads is set below, so afterwards only pushback
        // decides TurnaroundComplete.
        remoteBoardingCompleted = true;
        deboardingCompleted = true;
        remoteDeboardingCompleted = true;
        stairAccessServiceCompleted = true;

        // Refueling
        refuelingCompleted = true;

        // Ramp agent
        rampAgentServiceCompleted = true;

        // Cargo transfer
        CompleteCargoTransfer(Enums.TravelDirection.Arrival);
        // Calling both directions makes the assistance flag true through CompleteCargoTransfer;
        // the next line sets it directly as well.
        CompleteCargoTransfer(Enums.TravelDirection.Departure);
        cargoTransferAssistanceCompleted = true;

        // Aircraft cleaning
        cabinCleaningServiceCompleted = true;

        // Catering service
        cateringServiceCompleted = true;

        // Security assistance
        securityAssistanceCompleted = true;

        // Medical assistance
        medicalAssistanceCompleted = true;
    }

    /// <summary>
    /// Complete pushback from a hangar
    /// </summary>
    public void CompleteHangarPushback()
    {
        hangarPushbackInProgress = false;
        hangarPushbackCompleted = true;
    }

    /// <summary>
    /// Dismissing completes all turnaround work first, so anything waiting on the turnaround can
    /// proceed.
    /// </summary>
    public void DismissFlight()
    {
        CompleteAllTurnaroundActivities();
        isDismissed = true;
        // A general aviation flight on a stand also releases the stand's parked marker; reading
        // Stand here may trigger a lookup.
        if (flightType == Enums.FlightType.GeneralAviation && Stand != null)
        {
            Stand.gaIsParked = false;
        }
    }

    /// <summary>
    /// Must run before saving so the string fields match the current DateTime and TimeSpan values.
    /// </summary>
    public virtual void SetForSerializer()
    {
        // Local variables
        arrivalTimeDTString = Utils.GetStringFromDateTime(arrivalTimeDT);
        departureTimeDTString = Utils.GetStringFromDateTime(departureTimeDT);
        recordedArrivalTimeString = Utils.GetStringFromDateTime(recordedArrivalTime);
        recordedDepartureTimeString = Utils.GetStringFromDateTime(recordedDepartureTime);
        turnaroundTimeString = Utils.GetStringFromTimeSpan(TurnaroundTime);
    }

    /// <summary>
    /// Rebuilds what saving leaves out: the times from their strings, then the aircraft and both
    /// references from their saved IDs.
    /// </summary>
    public virtual void SetFromSerializer()
    {
        // Local variables
        arrivalTimeDT = Utils.GetDateTimeFromString(arrivalTimeDTString);
        departureTimeDT = Utils.GetDateTimeFromString(departureTimeDTString);
        recordedArrivalTime = Utils.GetDateTimeFromString(recordedArrivalTimeString);
        recordedDepartureTime = Utils.GetDateTimeFromString(recordedDepartureTimeString);
        TurnaroundTime = Utils.GetTimeSpanFromString(turnaroundTimeString);

        // Older saves with an empty type string fall back to the enum name in upper case.
        if (aircraftTypeString == null || aircraftTypeString.Equals(""))
            aircraftTypeString = aircraftType.ToString().ToUpper();

        // The aircraft is found by its saved ID; the Runway and Stand caches are left empty and
        // filled on first use.
        Aircraft = Singleton<AirTrafficController>.Instance.GetAircraftByReferenceID(assignedAircraftReferenceID);
        reference = new Reference(referenceID);
        assignedStandReference = new Reference(assignedStandReferenceID);
    }
}
