/*
 * Models one passenger airline turnaround on top of the shared flight base. It covers passenger
 * counts, check-in and boarding windows, spawning passengers with seats and zone permissions,
 * tracking baggage by reference ID, choosing desks and bus stops, and queuing ground-handling
 * jobs. Most counters and time values are derived from currentTotalNbrOfArrivingPassengers and
 * currentTotalNbrOfDepartingPassengers. Those totals are not serialized, so
 * SetFlightPassengerTrafficValues must run, in the constructor or on load, before any clamps or
 * desk counts mean anything. Other objects are found through singleton controllers by reference
 * ID, never held directly, so every lookup can return null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[Serializable]
public class CommercialFlightModel : FlightModel, ITerminalAreaNumber
{
    public AirlineModel Airline
    {
        get
        {
            // The airline is looked up by airlineReferenceID on every access rather than cached,
            // so it can be null once the business is gone; ActivateFlight and CancelFlight both
            // check for that.
            return SingletonNonDestroy<BusinessController>.Instance.GetBusinessModelByReferenceID<AirlineModel>(this.airlineReferenceID);
        }
    }

    public bool DeboardingComplete
    {
        // Deboarding counts as done when every arriving passenger has been spawned, or when the
        // base flag deboardingCompleted was set directly.
        get{ return this.currentTotalNbrOfArrivingPassengers == this.nbrOfDeboardedArrivingPassengers || this.deboardingCompleted; }
    }

    public int NbrOfBoardedDepartingPassengers
    {
        get { return nbrOfBoardedDepartingPassengers; }
        set {
            nbrOfBoardedDepartingPassengers = value;
            // Assigning the property to itself re-runs its clamp, so the passed-security count is
            // raised to at least the new boarded count. For example, with 40 passed security and
            // boarding set to 50, it becomes 50.
            NbrOfPassengersPassedSecurity = NbrOfPassengersPassedSecurity;
        }
    }

    public int NbrOfArrivedDepartingPassengers
    {
        get { return this.nbrOfArrivedDepartingPassengers; }
        set
        {
            // Spawned departing passengers never exceed the current departing total, so the extra
            // increments from forced fetches in GetPassenger are absorbed here.
            this.nbrOfArrivedDepartingPassengers = Mathf.Clamp(value, 0, this.currentTotalNbrOfDepartingPassengers);
        }
    }

    public int NbrOfPassengersPassedSecurity
    {
        get { return this.nbrOfPassengersPassedSecurity; }
        set
        {
            // The lower bound is the boarded count, because anyone already boarded must have
            // passed security.
            this.nbrOfPassengersPassedSecurity = Mathf.Clamp(value, this.NbrOfBoardedDepartingPassengers, this.currentTotalNbrOfDepartingPassengers);
        }
    }

    public int NbrOfPassengersPassedPassportCheckpoint
    {
        get { return this.nbrOfPassengersPassedPassportCheckpoint; }
        set
        {
            this.nbrOfPassengersPassedPassportCheckpoint = Mathf.Clamp(value, this.NbrOfBoardedDepartingPassengers, this.currentTotalNbrOfDepartingPassengers);
        }
    }

    public bool IsBoarding
    {
        get { return this.isBoarding; }
        set
        {
            this.isBoarding = value;
        }
    }
    public int NbrOfRequiredCheckInDesks
    {
        // One desk per 75 departing passengers, rounded up and kept between 1 and 5. For example,
        // 160 passengers gives ceil(2.13) = 3 desks, 0 passengers gives 1, and 400 passengers
        // gives 6, clamped to 5.
        get { return (int)Utils.Clamp(Math.Ceiling(this.currentTotalNbrOfDepartingPassengers / 75f), 1f, 5f); }
    }
    public bool HalfOfPassengersCheckedIn
    {
        // The integer half rounds down, so 151 departing passengers need 76 check-ins before this
        // becomes true.
        get { return this.NbrOfCheckedInPassengers > currentTotalNbrOfDepartingPassengers / 2; }
    }

    public DateTime CheckInOpenTime
    {
        get
        {
            try
            {
                int hours = 2;
                // Check-in opens before arrival: 2 hours by default, 3 for Medium and 4 for Large.
                // A Large flight arriving at 14:00 opens check-in at 10:00.
                if (this.weightClass == Enums.ThreeStepScale.Medium) hours = 3;
                else if (this.weightClass == Enums.ThreeStepScale.Large) hours = 4;

                return this.arrivalTimeDT.AddHours(-hours);
            }
            catch (ArgumentOutOfRangeException)
            {
                // AddHours throws when the result would fall below DateTime.MinValue, so very
                // early arrival times fall back to opening check-in at arrival.
                return this.arrivalTimeDT;
            }
        }
    }

    public DateTime CheckInCloseTime
    {
        get{ return this.CheckInOpenTime.Add(this.checkInDuration); }
    }

    public int NbrOfCheckedInPassengers
    {
        get{return this.nbrOfCheckedInPassengers; }
        set
        {
            this.nbrOfCheckedInPassengers = Utils.Clamp(value, 0, this.currentTotalNbrOfDepartingPassengers);
        }
    }
    public override float RequestedCateringMealsPercentage
    {
        get
        {
            if(!this.AircraftIsAssigned) return 0f;
            // The ratio is clamped to 0..1, so storing more meals than passengers still reads as
            // fully supplied.
            return Utils.Clamp(this.Aircraft.am.CurrentCateringMealsStored / this.currentTotalNbrOfDepartingPassengers, 0f, 1f);
        }
    }
    public override int RequestedCateringMeals
    {
        get
        {
            if(!this.AircraftIsAssigned) return 0;
            return this.currentTotalNbrOfDepartingPassengers;
        }
    }
    public override float TrashBagRemovalPercentage
    {
        get
        {
            if(!this.AircraftIsAssigned) return 0f;
            // This is the inverse of the stored waste fraction: an aircraft holding 30% waste
            // reports 0.7.
            return 1f - Utils.Clamp(this.Aircraft.am.CurrentWasteStoredPercentage, 0f, 1f);
        }
    }

    BoardingDeskController defaultBoardingDesk;
    List<BoardingDeskController> tempBoardingDesks;
    public BoardingDeskController DefaultBoardingDesk
    {
        get
        {
            // Only stands with an assigned boarding desk yield a default; otherwise the result is
            // null.
            if (this.StandIsAssigned && this.Stand.HasAssignedBoardingDesk)
            {
                this.tempBoardingDesks = this.Stand.BoardingDesks;
                if (tempBoardingDesks.Count > 0)
                {
                    // The earlier choice is kept while it is still one of the stand's desks. Only
                    // when it is missing or removed does the first desk in the list take over.
                    if (this.defaultBoardingDesk == null || !this.tempBoardingDesks.Contains(this.defaultBoardingDesk))
                    {
                        this.defaultBoardingDesk = this.tempBoardingDesks[0];
                    }
                }
                return this.defaultBoardingDesk;
            }
            return null;
        }
    }
    public TimeSpan BoardingDuration
    {
        get { return this.boardingDuration; }
        set
        {
            this.boardingDuration = value;
            try
            {
                // Boarding opens at departure minus the duration, but never earlier than 30
                // minutes after arrival. With arrival 10:00, departure 11:00 and 45 minutes, 10:15
                // is raised to 10:30.
                this.BoardingOpenTime = Utils.ClampMin(departureTimeDT.Add(-boardingDuration), this.arrivalTimeDT.Add(new TimeSpan(0,30,00)));
            }
            catch (ArgumentOutOfRangeException)
            {
                // If the subtraction or addition leaves the DateTime range, boarding opens at the
                // current game time instead.
                this.BoardingOpenTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
            }
        }
    }
    public void AddToBoardingDuration(TimeSpan timeSpan)
    {
        // This goes through the property so that BoardingOpenTime is recomputed as well.
        this.BoardingDuration = this.boardingDuration.Add(timeSpan);
    }
    public bool BeingAutoPlanned { get; set; }
    #region Flight Journey

    public string airlineReferenceID = "";

    public int totalNbrOfArrivingPassengers;
    public int nbrOfDeboardedArrivingPassengers;
    public int nbrOfRemoteDeboardedArrivingPassengers;
    /// <summary>
    /// Derived from totalNbrOfArrivingPassengers times a modifier in
    /// SetFlightPassengerTrafficValues, and rebuilt after loading instead of being saved.
    /// </summary>
    [NonSerialized] public int currentTotalNbrOfArrivingPassengers;
    public int expectedULDsToUnload;
    public int currentULDUnloaded;
    public List<string> arrivalPassengersReferenceList = new List<string>();
    public List<string> arrivalBaggageReferenceList = new List<string>();

    public int totalNbrOfDepartingPassengers;
    public int nbrOfBoardedDepartingPassengers;
    public int nbrOfRemoteBoardedDepartingPassengers;
    /// <summary>
    /// Derived the same way as the arriving total. It is the upper bound for the spawned,
    /// checked-in, security and passport counters.
    /// </summary>
    [NonSerialized] public int currentTotalNbrOfDepartingPassengers;
    public int expectedDepartureBaggages;
    public int expectedULDsToLoad;
    public int currentULDLoaded;
    public List<string> departurePassengersReferenceList = new List<string>();
    public List<string> departureBaggageReferenceList = new List<string>();

    public bool isCheckingIn;
    public bool checkinClosed;
    public List<string> checkInDeskReferenceIDs = new List<string>();

    public bool isBoarding;
    public bool boardingClosed;

    public bool isReoccuring;
    public int numberOfFlightsInSerie;

    public int nbrOfArrivedDepartingPassengers;
    public int nbrOfPassengersPassedSecurity;
    public int nbrOfPassengersPassedPassportCheckpoint;

    public TimeSpan checkInDuration;
    /// <summary>
    /// Text copy of checkInDuration, filled in SetForSerializer and parsed back in
    /// SetFromSerializer.
    /// </summary>
    public string checkInDurationString = "";
    public int nbrOfCheckedInPassengers;

    public DateTime BoardingOpenTime;
    public TimeSpan boardingDuration;
    /// <summary>
    /// Text copy of boardingDuration, used the same way as checkInDurationString.
    /// </summary>
    public string boardingDurationString = "";
    #endregion
    /// <summary>
    /// Seat labels built by GenerateSeats. takenSeats records the labels already handed out, so
    /// GetRandomSeat does not repeat them while free seats remain.
    /// </summary>
    List<string> seats;
    HashSet<string> takenSeats;
    /// <summary>
    /// Starts at 5 so that the first call to DepartingPassengersInSecurityExistInWorld performs a
    /// real scan.
    /// </summary>
    int paxAmalysisCounter = 5;
    public CommercialFlightModel(string airlineReference, bool isReoccuring, string aircraftType, Route arrivalRoute, Route departureRoute)
    {
        this.flightType = Enums.FlightType.Commercial;
        this.airlineReferenceID = airlineReference;
        this.isReoccuring = isReoccuring;

        AircraftModel aircraftModel = this.InitializeFlightDetails(aircraftType, arrivalRoute, departureRoute);

        this.departureFlightNbr = this.Airline.airlineFlightNbr + arrivalRoute.routeNbr;
        // The flight number is the airline's prefix joined to the arrival route number.
        this.TurnaroundTime = AirTrafficController.GetTurnaroundTime(aircraftModel.weightClass, this.isEmergency, false);

        // Each direction gets a random load between half and all of the aircraft's MaxPax, and
        // never fewer than 1 passenger.
        this.totalNbrOfArrivingPassengers = Utils.ClampMin(Utils.RandomRangeI(aircraftModel.MaxPax * 0.5f, aircraftModel.MaxPax), 1);
        this.totalNbrOfDepartingPassengers = Utils.ClampMin(Utils.RandomRangeI(aircraftModel.MaxPax * 0.5f, aircraftModel.MaxPax), 1);
        // This must run before the check-in duration below, because NbrOfRequiredCheckInDesks
        // reads the current departing total.
        this.SetFlightPassengerTrafficValues();
        // Minutes equal max(departing, 30) divided by the desk count, using integer division. For
        // example, 160 passengers on 3 desks gives 53 minutes, and 10 passengers on 1 desk gives
        // 30.
        this.checkInDuration = new TimeSpan(0, Utils.ClampMin(this.currentTotalNbrOfDepartingPassengers, 30) / this.NbrOfRequiredCheckInDesks, 0);
        // Seats are generated last, since their row count comes from the arriving passenger total
        // set above.
        this.GenerateSeats();
    }
    #region Tasks
    public override void ActivateFlight()
	{
        base.ActivateFlight();
        // Boarding lasts 15 minutes plus one minute per departing passenger, at least 45 minutes.
        // So 20 passengers gives 45 minutes and 100 passengers gives 115.
        this.BoardingDuration = new TimeSpan(0, Utils.ClampMin(15 + currentTotalNbrOfDepartingPassengers, 45), 0);
        this.rampAgentServiceRequested = true;
        this.deboardingRequested = true;
        this.deboardingCompleted = false;
        this.remoteDeboardingRequested = false;
        this.boardingRequested = true;
        this.boardingCompleted = false;
        this.remoteBoardingRequested = false;
        this.cargoLoadingRequested = true;
        this.cargoUnloadingRequested = true;

        this.checkinClosed = false;
        this.isCheckingIn = false;
        this.boardingClosed = false;
        this.isBoarding = false;

        // Without an airline the flight stays activated with the flags above, but the stand check
        // is skipped.
        if(this.Airline == null) return;
        if(Stand == null) {
            try{
                // A flight with no stand is cancelled right away, and any exception during the
                // cancel is swallowed so activation still returns normally.
                CancelFlight();
            }catch(Exception){}
            return;
        }
	}

    public override void FinalizeFlightDetails(AircraftController aircraftController)
    {
        base.FinalizeFlightDetails(aircraftController);
        this.stairAccessServiceRequested = this.Aircraft.requiresElevatedAccess;
        this.cargoTransferAssistanceRequested = this.Aircraft.requiresCargoTransferAssistance;

        // The arrival status text is taken from the air traffic controller's status for this
        // flight at the moment the aircraft is attached.
        this.arrivalStatus = Singleton<AirTrafficController>.Instance.GetFlightStatus(this).statusMessage;
    }
    #endregion
    public void GenerateSeats()
    {
        this.seats = new List<string>();
        AircraftModel aircraftModel = Singleton<AirTrafficController>.Instance.GetAircraftModel(aircraftTypeString);
        // If the aircraft type is unknown, the seat list falls back to the single seat "1A".
        if(aircraftModel == null){ this.seats.Add("1A"); return; }

        int seatNumber = 1;
        int seatRows = aircraftModel.seatRows;
        var strBuilder = new StringBuilder(3); // cache for 3 letters
        // seatRows is used as the number of seats across each row, and the row count is the
        // arriving passengers divided by it, rounded down. For 150 passengers and 6 across, this
        // produces 25 rows, "1A" through "25F".
        for(int seatRow = 0; seatRow < totalNbrOfArrivingPassengers / seatRows; seatRow++)
        {
            for(int seatRowPart = 0; seatRowPart < seatRows; seatRowPart++)
            {
                strBuilder.Append(seatNumber);
                strBuilder.Append(Utils.alphabet[seatRowPart]);
                this.seats.Add(strBuilder.ToString());
                // The builder is cleared after each label so it can be reused instead of
                // allocating a new one per seat.
                strBuilder.Clear();
            }
            seatNumber++;
        }
    }

    public bool PassengerToDeboardExist(Enums.TravelDirection travelDirection)
    {
        if(this.isCompleted) return false;
        if(travelDirection == Enums.TravelDirection.Arrival)
        {
            // Arrival passengers are spawned one by one; this compares how many have left the
            // aircraft with the current arriving total.
            return this.nbrOfDeboardedArrivingPassengers < this.currentTotalNbrOfArrivingPassengers;
        }
        else if (travelDirection == Enums.TravelDirection.Departure)
        {
            // For departures this reports whether more departing passengers still need to be
            // spawned at the airport, not whether anyone leaves an aircraft.
            return this.NbrOfArrivedDepartingPassengers < this.currentTotalNbrOfDepartingPassengers;
        }
        return false;
    }

    public PassengerController GetPassengerToDeboard(Enums.PersonWealthClass wealthClass, DateTime currentTime)
    {
        // The countdown is the minutes until check-in opens plus a random offset from -90 to 30.
        // If check-in opens in 150 minutes and the offset is -70, the result of 80 is under 90, so
        // a passenger spawns.
        double minutesToLeaveAirport = (this.CheckInOpenTime - currentTime).TotalMinutes + Utils.RandomRangeI(-90f, 30f);
        if(minutesToLeaveAirport >= 90)
        {
            // While check-in is still far away, no departing passenger is produced.
            return null;
        }
        return GetPassenger(Enums.TravelDirection.Departure);
    }

    string GetRandomSeat()
    {
        // Both collections are created lazily, which also covers models restored without them.
        if (this.takenSeats == null) this.takenSeats = new HashSet<string>();
        if (this.seats == null) this.GenerateSeats();

        if (this.seats.Count > 0)
        {
            try
            {
                int i = 0;
                int len = this.seats.Count;
                // The scan starts just after a random index and wraps around, checking each seat
                // once, so the first free seat found from a random point is taken.
                int idx = Utils.RandomIndexInCollection(this.seats);
                while (i < len)
                {
                    i++;
                    idx++;
                    if (idx >= len) idx = 0;
                    string seat = this.seats[idx];
                    if (!this.takenSeats.Contains(seat))
                    {
                        this.takenSeats.Add(seat);
                        return seat;
                    }
                }
            }
            catch (System.IndexOutOfRangeException)
            {
                return "1A";
            }
        }
        // When every seat is taken or none exist, the label "1A" is reused.
        return "1A";
    }

    public PassengerController GetPassenger(Enums.TravelDirection travelDirection, bool forceFetch = false)
    {
        // forceFetch spawns a passenger even when the quota is already met. The counter update
        // below is still applied.
        if(PassengerToDeboardExist(travelDirection) || forceFetch)
        {
            PassengerController passenger = Singleton<ObjectPoolController>.Instance.GetPassenger();
            passenger.InitializePerson();
            PassengerModel passengerModel = passenger.PassengerModel;

            passengerModel.flightReferenceID = this.referenceID;
            passengerModel.travelDirection = travelDirection;
            // About 20% of passengers are high wealth, and 90% of those are dressed in white.
            passengerModel.wealthClass = Utils.ChanceOccured(0.2f) ? Enums.PersonWealthClass.High : Enums.PersonWealthClass.Low;
            if (passengerModel.wealthClass == Enums.PersonWealthClass.High && Utils.ChanceOccured(0.9f))
            {
                passengerModel.personApperance.personClothingColorVector = Color.white;
            }

            if(travelDirection == Enums.TravelDirection.Arrival)
            {
                passengerModel.currentPassengerTicket = new Ticket(this.arrivalRoute, this.departureFlightNbr, this.GetRandomSeat());
                // Arriving passengers start on the aircraft inside the secure zone and may not
                // pass security.
                passengerModel.isOnAircraft = true;
                passengerModel.currentGenericZoneType = Enums.GenericZoneType.SecureZone;
                passengerModel.currentSpecificZoneType = Enums.SpecificZoneType.None;
                passengerModel.permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.SecureZone);
                passengerModel.isAllowedToPassSecurity = false;
                // At international-only stands, arriving passengers start in the international
                // zone and are already marked as past the passport checkpoint.
                if (Stand.onlyAcceptInternational)
                {
                    passengerModel.currentSpecificZoneType = Enums.SpecificZoneType.InternationalZone;
                    passengerModel.permissions.internationalAccess = true;
                    passengerModel.permissions.AddToAllowedSpecificZoneType(Enums.SpecificZoneType.InternationalZone);
                    passengerModel.hasPassedPassportCheckpoint = true;
                }
                else passengerModel.permissions.AddToAllowedSpecificZoneType(Enums.SpecificZoneType.None);

                this.nbrOfDeboardedArrivingPassengers++;
                this.arrivalPassengersReferenceList.Add(passenger.ReferenceID);
            }
            else if (travelDirection == Enums.TravelDirection.Departure)
            {
                passengerModel.currentPassengerTicket = new Ticket(this.departureRoute, this.departureFlightNbr, this.GetRandomSeat());
                passengerModel.currentGenericZoneType = Enums.GenericZoneType.OpenZone;
                passengerModel.currentSpecificZoneType = Enums.SpecificZoneType.None;
                passengerModel.permissions.internationalAccess = false;
                passengerModel.permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.OpenZone);
                // Departing passengers start landside in the open zone, with no international
                // access until they are processed.
                passengerModel.hasPassedPassportCheckpoint = false;

                // This goes through the clamped property, so the count stays at or below the
                // departing total.
                this.NbrOfArrivedDepartingPassengers++;
                this.departurePassengersReferenceList.Add(passenger.ReferenceID);
            }
            Singleton<AirportController>.Instance.AddPersonToList(passenger);
            return passenger;
        }
        return null;
    }

    public int GetTimeUntilArrival()
    {
        TimeSpan difference = this.arrivalTimeDT - Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        // The value is negative once arrival has passed, and partial minutes are truncated toward
        // zero.
        return (int)difference.TotalMinutes;
    }

    public void AddCargoToFlight(string referenceID, Enums.TravelDirection travelDireciton)
    {
        if(travelDireciton == Enums.TravelDirection.Arrival)
        {
            // Duplicate IDs are ignored in both directions. Only new departure bags raise
            // expectedDepartureBaggages.
            if(!this.arrivalBaggageReferenceList.Contains(referenceID)) this.arrivalBaggageReferenceList.Add(referenceID);
        }
        else if (travelDireciton == Enums.TravelDirection.Departure)
        {
            if(!this.departureBaggageReferenceList.Contains(referenceID))
            {
                this.departureBaggageReferenceList.Add(referenceID);
                this.expectedDepartureBaggages++;
            }
        }
    }

    public void ForceCheckInAllCargoByDirection(Enums.TravelDirection travelDirection)
    {
        List<TransportableAssetController> cargoPieces = new List<TransportableAssetController>();
        if(travelDirection == Enums.TravelDirection.Arrival) cargoPieces = Singleton<AirportController>.Instance.GetAssetListByReferenceIDs<TransportableAssetController>(arrivalBaggageReferenceList);
        else if(travelDirection == Enums.TravelDirection.Departure) cargoPieces = Singleton<AirportController>.Instance.GetAssetListByReferenceIDs<TransportableAssetController>(departureBaggageReferenceList);
        for(int i = 0; i < cargoPieces.Count; i++)
        {
            if(cargoPieces[i] == null) continue;
            // Every bag found is marked as checked in and routed to this flight; entries that no
            // longer resolve are skipped.
            cargoPieces[i].TransportableAssetModel.hasBeenCheckedIn = true;
            cargoPieces[i].TransportableAssetModel.destinationObjectReferenceID = this.referenceID;
        }
    }

    public void ForceCargoTransitUpdateAllBaggageByDirection(Enums.TravelDirection travelDirection)
    {
        List<string> removeBagsFromList = new List<string>();
        List<string> baggageReferenceList = new List<string>();

        switch (travelDirection)
        {
            case Enums.TravelDirection.Arrival:
                // The local variable points at the flight's own list, so removals are collected
                // first and applied after the loop. This avoids changing the list while it is
                // being iterated.
                baggageReferenceList = this.arrivalBaggageReferenceList;
                break;
            case Enums.TravelDirection.Departure:
                baggageReferenceList = this.departureBaggageReferenceList;
                break;
        }

        for(int i = 0; i < baggageReferenceList.Count; i++)
        {
            TransportableAssetController bag = Singleton<AirportController>.Instance.GetAssetByReferenceID(baggageReferenceList[i]) as TransportableAssetController;
            if(bag != null)
            {
                // A bag is dropped from the flight if it was revoked, was never checked in, or is
                // being handled by its owner.
                if(bag.TransportableAssetModel.hasBeenRevokedFromFlight || ( !bag.TransportableAssetModel.hasBeenCheckedIn || bag.TransportableAssetModel.isBeingHandledByOwner))
                {
                    removeBagsFromList.Add(bag.ReferenceID);
                }
            }
            else
            {
                // IDs whose asset no longer exists are also removed.
                removeBagsFromList.Add(baggageReferenceList[i]);
            }
        }

        for(int i = 0; i < removeBagsFromList.Count; i++)
        {
            switch (travelDirection)
            {
                case Enums.TravelDirection.Arrival:
                    this.arrivalBaggageReferenceList.Remove(removeBagsFromList[i]);
                    break;
                case Enums.TravelDirection.Departure:
                    this.departureBaggageReferenceList.Remove(removeBagsFromList[i]);
                    break;
            }
        }
    }

    public override void CompleteCargoTransfer(Enums.TravelDirection travelDirection)
    {
        base.CompleteCargoTransfer(travelDirection);
        if(travelDirection == Enums.TravelDirection.Departure)
        {
            AssetController assetController;
            for(int i = 0; i < this.departureBaggageReferenceList.Count; i++)
            {
                assetController = Singleton<AirportController>.Instance.GetAssetByReferenceID(this.departureBaggageReferenceList[i]);
                // Departure bags still being handled are left in the world, but the list is
                // cleared anyway, so the flight stops tracking them.
                if(assetController != null && !assetController.AssetModel.isBeingHandled) assetController.RemoveSelf(true);
            }
            this.departureBaggageReferenceList.Clear();
        }
    }

    float GetIncidentModification()
    {
        // The economy crash is checked first, so when both incidents are active the result is 0.5.
        if(Singleton<IncidentController>.Instance.IsIncidentActive(Enums.IncidentType.GlobalEconomyCrash)) return 0.5f;
        if(Singleton<IncidentController>.Instance.IsIncidentActive(Enums.IncidentType.Pandemic)) return 0.25f;
        return 1f;
    }

    public void SetFlightPassengerTrafficValues(float modifier = 1f)
    {
        // Arrivals never drop below 1, but departures can round to 0. For example, 120 departing
        // at a 0.25 modifier becomes 30.
        currentTotalNbrOfArrivingPassengers = Utils.ClampMin(Utils.RoundToIntLikeANormalPerson(this.totalNbrOfArrivingPassengers * modifier), 1);
        currentTotalNbrOfDepartingPassengers = Utils.RoundToIntLikeANormalPerson(this.totalNbrOfDepartingPassengers * modifier);
    }

    public void ResetArrivingPassengers()
    {
        this.totalNbrOfArrivingPassengers = 0;
        this.currentTotalNbrOfArrivingPassengers = 0;
    }

    public void ResetDeparingPassengers()
    {
        this.totalNbrOfDepartingPassengers = 0;
        this.currentTotalNbrOfDepartingPassengers = 0;
    }

    public List<DeskController> GetAllDesksByDeskType(Enums.DeskType deskType)
    {
        switch (deskType)
        {
            case Enums.DeskType.CheckInDesk:
                return Singleton<BuildingController>.Instance.GetObjectListByReferenceIDs<DeskController>(this.checkInDeskReferenceIDs);
            case Enums.DeskType.BoardingDesk:
                // Boarding desks come from the stand, so without a stand there is nothing to
                // return. Unknown desk types also return null.
                if(this.Stand == null) return null;
                return Singleton<BuildingController>.Instance.GetObjectListByReferenceIDs<DeskController>(this.Stand.boardingDeskReferenceIDs);
            default:
                return null;
        }
    }

    public CheckInDeskController GetRandomCheckInDesk()
    {
        CheckInDeskController output = null;
        if(this.checkInDeskReferenceIDs.Count > 0)
        {
            var references = this.checkInDeskReferenceIDs;
            int i = 0;
            int len = references.Count;
            int r = Utils.RandomIndexInCollection(references);
            while(i < len)
            {
                i++;
                r++;
                if(r >= len)
                {
                    r = 0;
                }

                // The scan starts after a random index and stops at the first operated desk. If
                // none is operated, the result is whatever the last lookup returned, which may be
                // an unoperated desk or null.
                output = Singleton<BuildingController>.Instance.GetObjectByReferenceID<CheckInDeskController>(references[r]);
                if(output != null && output.isOperated)
                {
                    break;
                }
            }
        }
        return output;
    }

    public BoardingDeskController GetRandomBoardingDesk(bool isBoarding, bool requireActivation = true)
    {
        if(this.Stand != null && this.Stand.boardingDeskReferenceIDs.Count > 0)
        {
            var references = Singleton<BuildingController>.Instance.GetObjectListByReferenceIDs<BoardingDeskController>(this.Stand.boardingDeskReferenceIDs);

            int i = 0;
            int len = references.Count;
            int r = Utils.RandomIndexInCollection(references);
            while(i < len)
            {
                i++;
                r++;
                if(r >= len)
                {
                    r = 0;
                }
                BoardingDeskController desk = references[r];
                if(desk != null)
                {
                    // With requireActivation false, inactive desks are accepted. With isBoarding
                    // true, the desk must also be operated.
                    if(!requireActivation || desk.isActivated)
                    {
                        if (!isBoarding || desk.isOperated) return desk;
                    }
                }
            }
            if(!isBoarding) return null;
            // When no operated desk is found for boarding, one retry accepts any existing desk.
            // That retry passes isBoarding false, so the recursion stops after it.
            return GetRandomBoardingDesk(!isBoarding, false);
        }
        return null;
    }

    public BoardingDeskController GetNearestOperatingBoardingDesk(Vector3 referencePosition)
    {
        if(this.Stand != null && this.Stand.boardingDeskReferenceIDs.Count > 0)
        {
            var references = Singleton<BuildingController>.Instance.GetObjectListByReferenceIDs<BoardingDeskController>(this.Stand.boardingDeskReferenceIDs);
            float nearestDistance = float.MaxValue;
            BoardingDeskController nearestDesk = null;
            for (int i = 0; i < references.Count; i++)
            {
                BoardingDeskController desk = references[i];
                if (desk != null)
                {
                    if (desk.isOperated)
                    {
                        float distance = Utils.GetDistance2D(referencePosition, desk.FloorPosition);
                        // Only strictly closer desks replace the current best, so on a tie the
                        // earlier desk in the list is kept.
                        if (distance < nearestDistance)
                        {
                            nearestDistance = distance;
                            nearestDesk = desk;
                        }
                    }
                }
            }
            return nearestDesk;
        }
        return null;
    }

    public List<TransitStructureController> GetAllConnectedAirsideShuttleBusStops()
    {
        StandModel stand = this.Stand; BoardingDeskController boardingDesk;
        List<TransitStructureController> busStops = new List<TransitStructureController>();
        if(stand != null)
        {
            // Bus stops are gathered only for remote stands, and only from activated desks. Stops
            // shared by several desks appear once.
            if(stand.isRemote && stand.boardingDeskReferenceIDs.Count > 0)
            {
                TransitStructureController busStop;
                for(int i = 0; i < stand.boardingDeskReferenceIDs.Count; i++)
                {
                    boardingDesk = Singleton<BuildingController>.Instance.GetObjectByReferenceID<BoardingDeskController>(stand.boardingDeskReferenceIDs[i]);
                    if(boardingDesk != null && boardingDesk.isActivated)
                    {
                        busStop = boardingDesk.ConnectedAirsideShuttleBusStop;
                        if(busStop != null && !busStops.Contains(busStop)) busStops.Add(busStop);
                    }
                }
            }
        }
        return busStops;
    }

    public FlightStatus GetCurrentFlightStatus()
    {
        return Singleton<AirTrafficController>.Instance.GetFlightStatus(this);
    }

    public PassengerController GetRandomPassengerInTravelDirection(Enums.TravelDirection travelDirection)
    {
        List<string> references = travelDirection == Enums.TravelDirection.Departure ? this.departurePassengersReferenceList : this.arrivalPassengersReferenceList;
        PassengerController[] persons = Singleton<AirportController>.Instance.GetPersonsByReferenceIDs<PassengerController>(references);
        int i = 0;
        int len = persons.Length;
        int r = Utils.RandomIndexInCollection(persons);
        while(i < len)
        {
            i++;
            r++;
            if(r >= len)
            {
                r = 0;
            }

            PassengerController person = persons[r];
            if(person != null && !person.PersonModel.isPaused)
            {
                // Departing passengers who are already leaving are skipped, and the scan continues
                // around the list from the random start.
                if(travelDirection == Enums.TravelDirection.Departure && person.PassengerModel.isLeaving) continue;

                return person;
            }
        }
        return null;
    }

    public bool DepartingPassengersInSecurityExistInWorld(Vector3 position, bool checkForPaused = false, bool forceCheck = false)
    {
        // The full scan is throttled. After a scan the counter is 0, the next five calls only
        // increment it and return true, and the sixth call scans again. forceCheck skips the wait.
        if (forceCheck || this.paxAmalysisCounter >= 5)
        {
            this.paxAmalysisCounter = 0;
            PassengerController[] persons = Singleton<AirportController>.Instance.GetPersonsByReferenceIDs<PassengerController>(this.departurePassengersReferenceList);
            foreach (PassengerController person in persons)
            {
                if (person != null && person.PassengerModel.hasPassedSecurity && !person.PassengerModel.isLeaving && person.PassengerModel.currentActivity != Enums.PassengerActivity.LeavingAirport)
                {
                    // && binds tighter than ||, so a match is either a paused passenger when
                    // checkForPaused is set, or any qualifying passenger within 50 units of the
                    // position.
                    if (checkForPaused && person.PassengerModel.isPaused || Utils.GetDistance2D(position, person.FloorPosition) < 50f) return true;
                }
            }
            return false;
        }
        this.paxAmalysisCounter++;
        // Between scans the answer is assumed to be true.
        return true;
    }

    public bool PassengerEligibleForBoardingExistInWorld(int secureAreaNbr)
    {
        return Singleton<AirportController>.Instance.PassengerEligibleForBoardingExistInWorld(secureAreaNbr, this.referenceID);
    }

    public DateTime[] GetAllOccuringFlightDates(DateTime firstTime, bool getAllFlightsInSerie)
    {
        if(this.isReoccuring && getAllFlightsInSerie)
        {
            // A series produces one date per day from firstTime. A count of 0, as set by
            // ResetFlightByEmergency, gives an empty array.
            DateTime[] times = new DateTime[this.numberOfFlightsInSerie];
            for(int i = 0; i < this.numberOfFlightsInSerie; i++)
            {
                times[i] = firstTime.AddDays(i);
            }
            return times;
        }
        return new DateTime[]{firstTime};
    }

    public TransportableAssetController GetNextArrivalBag(List<Enums.AssetCarryType> requestedCarryingTypes)
    {
        for(int i = 0; i < this.arrivalBaggageReferenceList.Count; i++)
        {
            TransportableAssetController bag = Singleton<AirportController>.Instance.GetAssetByReferenceID(this.arrivalBaggageReferenceList[i]) as TransportableAssetController;
            // Bags are returned in list order: the first that is checked in, not being handled,
            // not on a trailer, and carriable by the requested types.
            if(bag != null && bag.TransportableAssetModel.hasBeenCheckedIn && !bag.TransportableAssetModel.isBeingHandled && !bag.TransportableAssetModel.isOnTrailer && bag.IsCarryingPossible(requestedCarryingTypes)) return bag;
        }
        return null;
    }

    #region FlightTaskRequests
    public void RequestRampAgentService(int nbrOfAgents, bool requiresRemoteStandTransfer, bool isPerformingSafteyCheck)
    {
        this.rampAgentServiceInProgress = true;
        // One agent fewer is requested when the aircraft's weight class differs from the stand's
        // size.
        nbrOfAgents = this.Aircraft.am.weightClass == this.Stand.objectSize ? nbrOfAgents : nbrOfAgents - 1;
        bool requires = JobTaskRequestManager.RequestRampAgentService(this, this.Stand, nbrOfAgents, isPerformingSafteyCheck);
        // The transfer to a remote stand is queued only when the service request itself returned
        // true.
        if (requiresRemoteStandTransfer && requires)
        {
            JobTaskRequestManager.RequestRampAgentTransferToRemoteStand(this, this.Stand.ServiceCarStop, isPerformingSafteyCheck);
        }
    }

    public void RequestStairAccess(bool isPerformingSafteyCheck)
    {
        this.stairAccessServiceInProgress = true;
        JobTaskRequestManager.RequestStairAccess(this, isPerformingSafteyCheck);
    }

    public void RequestRemoteDeboarding(bool isPerformingSafteyCheck)
    {
        this.remoteDeboardingInProgress = true;
        TransitStructureController stop = this.Stand.ArrivalOnlyAirsideShuttleBusStop;

        // The arrival-only bus stop is preferred. Otherwise the stop of any boarding desk is used,
        // ignoring activation and operation, and the argument can be null if no desk exists.
        JobTaskRequestManager.RequestRemoteDeboarding(this, stop != null ? stop : this.GetRandomBoardingDesk(false, false)?.ConnectedAirsideShuttleBusStop, isPerformingSafteyCheck);
    }

    void RequestCargoLoading()
    {
        this.cargoLoadingInitiated = true;
        JobTaskRequestManager.RequestCargoLoading(this);
    }

    void RequestCargoUnloading(CargoBayController baggageBay)
    {
        this.cargoUnloadingInitiated = true;
        JobTaskRequestManager.RequestCargoUnloading(this, baggageBay);
    }

    void RequestCargoTransferAssistance()
    {
        this.cargoTransferAssistanceInitiated = true;
        JobTaskRequestManager.RequestCargoTransferAssistance(this);
    }

    public void RequestBoardingService(bool isPerformingSafteyCheck)
    {
        this.boardingInProgress = true;
        for(int i = 0; i < this.Stand.BoardingDesks.Count; i++)
        {
            // Automated desks get no staffed boarding job.
            if (this.Stand.BoardingDesks[i].isAutomated) continue;

            JobTaskRequestManager.RequestBoarding(this, this.Stand.BoardingDesks[i], isPerformingSafteyCheck);
        }
    }

    public void RequestRemoteBoarding()
    {
        var busStops = this.GetAllConnectedAirsideShuttleBusStops();
        if(busStops.Count > 0)
        {
            // The in-progress flag is set only when at least one bus stop exists, so the flight is
            // not stuck waiting on a remote boarding job that was never queued.
            this.remoteBoardingInProgress = true;
            for(int i = 0; i < busStops.Count; i++)
            {
                JobTaskRequestManager.RequestRemoteBoarding(this, busStops[i]);
            }
        }
    }

    public void RequestRampAgentTransferFromRemoteStand()
    {
        JobTaskRequestManager.RequestRampAgentTransferFromRemoteStand(this, this.Stand.ServiceCarStop);
    }

    #endregion
    #region Task Providers
    public void AttemptInitiateBaggageUnloading(string connectedCargoBayReferenceID)
    {
        CargoBayController cargoBay = Singleton<BuildingController>.Instance.GetObjectByReferenceID<CargoBayController>(connectedCargoBayReferenceID);
        // Unloading requires a baggage claim area reachable from the cargo bay; otherwise none of
        // the requests below are made.
        this.BaggageClaimArea = cargoBay.GetRandomConnectedBaggageClaimArea();
        if (this.BaggageClaimArea != null)
        {
            if (!cargoUnloadingInitiated) RequestCargoUnloading(cargoBay);
            if (cargoTransferAssistanceRequested && !cargoTransferAssistanceInitiated && !cargoTransferAssistanceCompleted) RequestCargoTransferAssistance();
            // The ramp agent service is requested here only if it was not already completed, in
            // progress, or requested.
            if (!rampAgentServiceCompleted && !rampAgentServiceInProgress && !rampAgentServiceRequested)
            {
                RequestRampAgentService(this.Stand.RequiredRampAgents, this.Stand.isRemote, false);
            }
        }
    }

    public void InitiateBaggageLoading(string connectedCargoBayReferenceID)
    {
        if (!cargoLoadingInitiated) RequestCargoLoading();
        if (cargoTransferAssistanceRequested && !cargoTransferAssistanceInitiated && !cargoTransferAssistanceCompleted) RequestCargoTransferAssistance();
        if(HasOccupiedStand)
        {
            if (!rampAgentServiceCompleted && !rampAgentServiceInProgress)
            {
                RequestRampAgentService(this.Stand.RequiredRampAgents, this.Stand.isRemote, false);
            }
        }
        else this.forceRampAgentServiceRequest = true;
    }
    #endregion
    #region Check-in
    
    public void AssignCheckinDesk()
    {
        if(this.checkinClosed) return;
        // No more desks are requested once check-in is closed, more than half of the passengers
        // have checked in, or the flight is not active.
        if(this.HalfOfPassengersCheckedIn) return;
        if(!this.isActivated) return;
        if(this.checkInDeskReferenceIDs.Count < this.NbrOfRequiredCheckInDesks)
        {
            Singleton<AirportController>.Instance.AssignAvailableCheckInDesks(this);
        }
    }
    #endregion
    #region Turnaround de-/initializers
    public override void CompleteAllTurnaroundActivities()
    {
        // The flags close check-in and boarding for good, unlike ResetFlightByEmergency, which
        // reopens both.
        base.CompleteAllTurnaroundActivities();
        this.isCheckingIn = false;
        this.checkinClosed = true;
        this.isBoarding = false;
        this.boardingClosed = true;
    }
    #endregion
    #region Flight state controllers
    public override void CompleteFlight()
    {
        base.CompleteFlight();
    }

    public override void ResetFlightByEmergency()
    {
        base.ResetFlightByEmergency();
        // Clearing the series count limits GetAllOccuringFlightDates to an empty result for the
        // whole series.
        this.numberOfFlightsInSerie = 0;
        this.checkinClosed = false;
        this.isCheckingIn = false;
        this.boardingClosed = false;
        this.isBoarding = false;
	}

    public override void CancelFlight(bool forceRemoveAircraft = false)
    {
        this.isAllocated = false;
        // Penalties apply only to activated flights: a fine of half the airline's per-flight
        // payment, a Large negative airline rating, and a zero airline rating.
        if(isActivated)
        {
            this.isCanceled = true;
            if(this.Airline != null)
            {
                Singleton<EconomyController>.Instance.PayFine(this.Airline.GetPaymentPerFlight(this.weightClass) / 2f, false);
                this.Airline.ReportRating(false, Enums.ThreeStepScale.Large);
            }
            Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.CurrentAirlineRating, 0f);
        }

        for(int i = 0; i < this.departurePassengersReferenceList.Count; i++)
        {
            PassengerController passenger = Singleton<AirportController>.Instance.GetPersonByReferenceID<PassengerController>(this.departurePassengersReferenceList[i]);
            if(passenger != null)
            {
                // Departing passengers are told to leave rather than removed, while their bags
                // below are removed outright.
                passenger.PassengerModel.shouldLeaveAirport = true;
            }
        }
        for(int i = 0; i < this.departureBaggageReferenceList.Count; i++)
        {
            AssetController bag = Singleton<AirportController>.Instance.GetAssetByReferenceID(this.departureBaggageReferenceList[i]);
            if(bag != null)
            {
                bag.RemoveSelf(false);
            }
        }
        Singleton<JobTaskController>.Instance.CompleteAllRelatedBusinessJobTasks(this.referenceID);
        Singleton<AirportController>.Instance.ClearCheckinDesksWithFlight(this);
        // Jobs and check-in desks are released before the base cancellation runs.
        base.CancelFlight(forceRemoveAircraft);
    }
    #endregion
    #region Timeslot controllers
    public void AllocateFlight(DateTime arrivalTime, DateTime departureTime, StandModel assignedStand)
    {
        this.arrivalTimeDT = arrivalTime;
        this.departureTimeDT = departureTime;
        this.Stand = assignedStand;
        this.isAllocated = true;
        this.resetByEmergency = false;
        this.isCanceled = false;
        // The turnaround time is derived from the allocated slot, replacing the estimate set in
        // the constructor.
        this.TurnaroundTime = departureTime - arrivalTime;
    }
    #endregion
    #region Serialization Control

    public override void SetForSerializer()
    {
        base.SetForSerializer();

        // TimeSpan values are stored as strings for the serializer.
        this.checkInDurationString = Utils.GetStringFromTimeSpan(checkInDuration);
        this.boardingDurationString = Utils.GetStringFromTimeSpan(boardingDuration);
    }

    public override void SetFromSerializer()
    {
        base.SetFromSerializer();

        this.checkInDuration = Utils.GetTimeSpanFromString(this.checkInDurationString);
        // This goes through the property so BoardingOpenTime is rebuilt from the arrival and
        // departure times restored by the base call.
        this.BoardingDuration = Utils.GetTimeSpanFromString(this.boardingDurationString);
        if (this.boardingDuration.TotalMinutes < 45) this.BoardingDuration = new TimeSpan(0, 45, 0);
        // A saved check-in time under 30 minutes is replaced by max(departing total, 30) minutes.
        // Because the departing total is not serialized, it may still be 0 here, which gives 30
        // minutes.
        if (this.checkInDuration.TotalMinutes < 30) this.checkInDuration = new TimeSpan(0, Utils.ClampMin(this.currentTotalNbrOfDepartingPassengers, 30), 0);
        // If both current totals are still 0, they are rebuilt from the saved totals at modifier
        // 1.
        if(currentTotalNbrOfArrivingPassengers == 0 && currentTotalNbrOfDepartingPassengers == 0) SetFlightPassengerTrafficValues();
    }
    #endregion
    #region ITerminalAreaNumber implementation
    public int TerminalNumber
    {
        get
        {
            // A flight with no assigned stand reports terminal 0.
            if(!StandIsAssigned) return 0;
            return Stand.TerminalNumber;
        }
    }
    #endregion
}
