/*
 * Holds the state of one simulated airport passenger on top of the shared person model, and moves
 * that state to and from a plain save object. A new passenger is set up by InitializePassenger,
 * which fills identity, starting zone and appearance only when the passenger was not restored from
 * a save. A restored passenger is filled by SetPassengerModelFromSerializer from a
 * PassengerModelSerializable, and SetPassengerModelForSerializer fills that object in the opposite
 * direction. The flight is resolved lazily through the air traffic controller from the stored
 * reference ID. Both copy methods list the same fields, so a new saved field must be added to both
 * to survive a save and load.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable()]
public class PassengerModel : PersonModel
{
    /// <summary>
    /// Key that CurrentFlight hands to the air traffic controller; once a flight has been found it
    /// is cached, so changing this afterwards does not change what CurrentFlight returns.
    /// </summary>
    public string flightReferenceID = "";
    public string passportNbr = "";
    public string currentAirlineLoungeReferenceID = "";

    [Space]
    [Header("Passenger Activities Variables")]
    public Enums.PassengerActivity currentActivity;
    public Enums.PassengerActivity justNowFailedActivity;
    public List<FailedActivityData> recentlyFailedActivities;

    [Space]
    public List<Enums.PassengerAction> currentActionDescriptionList;

    [Space]
    [Header("Passenger Information Variables")]
    public Ticket currentPassengerTicket;

    [Space]
    [Header("Passenger Stage States")] 
    public Enums.TravelDirection travelDirection;
    public bool isAllowedToCheckIn;
    public bool hasAttemptedToCheckIn;
    public bool isCheckingIn;
    public bool isSelfCheckedIn;
    public bool isCheckedIn;
    public bool isPassingSecurity;
    public bool hasPassedPassportCheckpoint;
    public bool canGoToGate;
    public bool shouldGoToGate;
    public bool isAllowedToBoard;
    public bool hasBoarded;
    public bool isOnAircraft;
    public bool hasBaggageToClaim;

    [Space]
    [Header("Passenger Location States")] 
    public bool isAtEntrance;
    public bool isAtGate;
    public bool isBoarding;
    public bool isAtBaggageClaim;
    public bool isInAirlineLounge;

    [Space]
    [Header("Passenger Needs Variables")]
    public bool isUnhappyWithEmployees;
    public bool isUnhappyWithWaitTime;

    /// <summary>
    /// Cache behind CurrentFlight; neither serializer method copies it, so a restored passenger
    /// resolves it again from flightReferenceID on first access.
    /// </summary>
    CommercialFlightModel currentFlight;

    /// <summary>
    /// The flight this passenger travels on, looked up by its reference ID on first access.
    /// </summary>
    public CommercialFlightModel CurrentFlight
    {
        get
        {
            // Only a non-null result is kept, so while the lookup returns null it is repeated on
            // every access.
            if (currentFlight == null)
            {
                currentFlight = Singleton<AirTrafficController>.Instance.GetFlightByReferenceID<CommercialFlightModel>(flightReferenceID);

            }
            return currentFlight;

        } 
            
    }


    /// <summary>
    /// Base person setup runs first; generated data and appearance are skipped when
    /// spawnedFromSerializer is set, so values restored from a save are not overwritten.
    /// </summary>
    public void InitializePassenger(bool isAtAirport)
    {
        this.isAtAirport = isAtAirport;
        InitializePerson();
        if (!spawnedFromSerializer)
        {
            currentActionDescriptionList = new List<Enums.PassengerAction>();
            GeneratePassengerData(wealthClass, travelDirection);
            GeneratePersonAppearance();               
        }
        // Runs for restored passengers too, so any failed-activity list assigned before this call
        // is replaced by an empty one.
        recentlyFailedActivities = new List<FailedActivityData>();
    }

    /// <summary>
    /// Writes the passenger type, wealth class and direction onto the model and picks the starting
    /// zone. A departing passenger starts in the open zone; an arriving one starts in the secure
    /// zone and may not pass security. Any other direction leaves the zone unchanged and adds no
    /// permission.
    /// </summary>
    private void GeneratePassengerData(Enums.PersonWealthClass wealthClass, Enums.TravelDirection travelDirection)
    {
        personType = Enums.PersonType.Passenger;
        this.wealthClass = wealthClass;
        this.travelDirection = travelDirection;
        currentSpecificZoneType = Enums.SpecificZoneType.None;

        if (travelDirection == Enums.TravelDirection.Departure)
        {
            currentGenericZoneType = Enums.GenericZoneType.OpenZone;
            permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.OpenZone);
        }
        else if (travelDirection == Enums.TravelDirection.Arrival)
        {
            currentGenericZoneType = Enums.GenericZoneType.SecureZone;
            permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.SecureZone);
            isAllowedToPassSecurity = false;
        }

        passportNbr = Singleton<AirportController>.Instance.GetRandomPassportNumber();

    }

    /// <summary>
    /// Adds clothing on top of the base appearance. A random draw above 0.4 on the 0 to 1 range
    /// selects from the colourable clothing list; otherwise the clothing comes from the female or
    /// male list by gender. Shirt and pants colours are drawn in both cases.
    /// </summary>
    public override void GeneratePersonAppearance()
    {
        base.GeneratePersonAppearance();

        personApperance.hasColorableClothing = Utils.RandomRangeF(0F, 1F) > 0.4F;

        if (personApperance.hasColorableClothing)
        {
            personApperance.photoClothesIndex = Utils.RandomIndexInCollection(SingletonNonDestroy<DataPlaceholderPerson>.Instance.personPhotoClothesColorable);
        }
        else
        {
            if(personApperance.genderType == Enums.Gender.Female)
            {
                personApperance.photoClothesIndex = Utils.RandomIndexInCollection(SingletonNonDestroy<DataPlaceholderPerson>.Instance.personPhotoClothesNonColorableFemale);
            }
            else
            {
                personApperance.photoClothesIndex = Utils.RandomIndexInCollection(SingletonNonDestroy<DataPlaceholderPerson>.Instance.personPhotoClothesNonColorableMale);
            }
        }
        personApperance.personClothingColorVector = (Vector4)Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholderPerson>.Instance.personShirtColors);
        personApperance.personPantsColorVector = (Vector4)Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholderPerson>.Instance.personPantsColors);
    }

    /// <summary>
    /// Restores from a save. The base person state comes first so passenger fields can override it.
    /// isAtBaggageClaim is restored with the other location flags.
    /// </summary>
    public void SetPassengerModelFromSerializer(PassengerModelSerializable pms)
    {
        SetPersonModelFromSerializer(pms);

        currentActivity = pms.currentActivity;
        // Lists are assigned by reference, so after this the model and the save object hold the
        // same list instances.
        recentlyFailedActivities = pms.recentlyFailedActivities;

        currentActionDescriptionList = pms.currentActionDescriptionList;

        currentPassengerTicket = pms.currentPassengerTicket;
        flightReferenceID = pms.flightReferenceID;

        passportNbr = pms.passportNbr;
        currentAirlineLoungeReferenceID = pms.currentAirlineLoungeReferenceID;
        travelDirection = pms.travelDirection;

        isAllowedToCheckIn = pms.isAllowedToCheckIn;
        hasAttemptedToCheckIn = pms.hasAttemptedToCheckIn;
        isCheckingIn = pms.isCheckingIn;
        isSelfCheckedIn = pms.isSelfCheckedIn;
        isCheckedIn = pms.isCheckedIn;
        isPassingSecurity = pms.isPassingSecurity;
        hasPassedPassportCheckpoint = pms.hasPassedPassportCheckpoint;
        canGoToGate = pms.canGoToGate;
        shouldGoToGate = pms.shouldGoToGate;
        isAllowedToBoard = pms.isAllowedToBoard;
        hasBoarded = pms.hasBoarded;
        isOnAircraft = pms.isOnAircraft;
        hasBaggageToClaim = pms.hasBaggageToClaim;
        isInAirlineLounge = pms.isInAirlineLounge;

        isAtEntrance = pms.isAtEntrance;
        isAtGate = pms.isAtGate;
        isBoarding = pms.isBoarding;
        isAtBaggageClaim = pms.isAtBaggageClaim;

        isUnhappyWithEmployees = pms.isUnhappyWithEmployees;
        isUnhappyWithWaitTime = pms.isUnhappyWithWaitTime;

    }
}

/// <summary>
/// Plain save snapshot of a passenger, filled from a live model by SetPassengerModelForSerializer
/// and read back by PassengerModel.SetPassengerModelFromSerializer.
/// </summary>
[Serializable]
public class PassengerModelSerializable : PersonModelSerializable
{
    public Enums.PassengerActivity currentActivity;
    public List<FailedActivityData> recentlyFailedActivities;

    public List<Enums.PassengerAction> currentActionDescriptionList;

    public Ticket currentPassengerTicket;
    public List<Ticket> passengerTickets;
    public string flightReferenceID;

    public string passportNbr;
    public string currentAirlineLoungeReferenceID;
    public Enums.TravelDirection travelDirection;

    public bool isAllowedToCheckIn;
    public bool hasAttemptedToCheckIn;
    public bool isCheckingIn;
    public bool isSelfCheckedIn;
    public bool isCheckedIn;
    public bool isPassingSecurity;
    public bool hasPassedPassportCheckpoint;
    public bool canGoToGate;
    public bool shouldGoToGate;
    public bool isAllowedToBoard;
    public bool hasBoarded;
    public bool isOnAircraft;
    public bool isOnAirsideShuttleBus;
    public bool hasBaggageToClaim;
    public bool isAtEntrance;
    public bool isAtGate;
    public bool isBoarding;
    public bool isAtBaggageClaim;
    public bool isInAirlineLounge;

    public bool isUnhappyWithEmployees;
    public bool isUnhappyWithWaitTime;



    /// <summary>
    /// Copies the live passenger into this snapshot: base person fields first through
    /// SetPersonModelForSerializer, then the passenger fields in the same grouping in which the
    /// restore method reads them.
    /// </summary>
    public void SetPassengerModelForSerializer(PassengerModel pm)
    {
        SetPersonModelForSerializer(pm);

        currentActivity = pm.currentActivity;
        recentlyFailedActivities = pm.recentlyFailedActivities;

        currentActionDescriptionList = pm.currentActionDescriptionList;

        currentPassengerTicket = pm.currentPassengerTicket;
        flightReferenceID = pm.flightReferenceID;

        passportNbr = pm.passportNbr;
        currentAirlineLoungeReferenceID = pm.currentAirlineLoungeReferenceID;
        travelDirection = pm.travelDirection;

        isAllowedToCheckIn = pm.isAllowedToCheckIn;
        hasAttemptedToCheckIn = pm.hasAttemptedToCheckIn;
        isCheckingIn = pm.isCheckingIn;
        isSelfCheckedIn = pm.isSelfCheckedIn;
        isCheckedIn = pm.isCheckedIn;
        isPassingSecurity = pm.isPassingSecurity;
        hasPassedPassportCheckpoint = pm.hasPassedPassportCheckpoint;
        canGoToGate = pm.canGoToGate;
        shouldGoToGate = pm.shouldGoToGate;
        isAllowedToBoard = pm.isAllowedToBoard;
        hasBoarded = pm.hasBoarded;
        isOnAircraft = pm.isOnAircraft;
        hasBaggageToClaim = pm.hasBaggageToClaim;
        isInAirlineLounge = pm.isInAirlineLounge;

        isAtEntrance = pm.isAtEntrance;
        isAtGate = pm.isAtGate;
        isBoarding = pm.isBoarding;
        isAtBaggageClaim = pm.isAtBaggageClaim;

        isUnhappyWithEmployees = pm.isUnhappyWithEmployees;
        isUnhappyWithWaitTime = pm.isUnhappyWithWaitTime;
    }
}
