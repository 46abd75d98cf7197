/*
 * A central lookup of UI sprites and prefabs. The public fields hold references assigned from
 * outside this code, and the Header and Space attributes only group them in the Unity Inspector.
 * The Get methods turn game enums, flags, a float and floor indices into one of those references
 * through switch statements. No method changes state, so every result depends only on what the
 * fields held when the call ran. Some lookups return null for unlisted values and others fall back
 * to a generic sprite, so callers must know which kind they are using.
 */
using UnityEngine;

/// <summary>
/// Passes itself as the type argument to SingletonNonDestroy. Every lookup here is an instance
/// member, so it only gives useful results on an instance whose fields have been assigned.
/// </summary>
public class DataPlaceholderUI : SingletonNonDestroy<DataPlaceholderUI> {
    //Background Sprites
    [Space]
    [Header("Backgrounds")]
    public Sprite circleBackground;
    /// <summary>
    /// No lookup in this class returns any of the background sprites, so they are only reachable as
    /// public fields.
    /// </summary>
    public Sprite roundedLessBackground;
    public Sprite roundedMiddleBackground;
    public Sprite roundedMoreBackground;
    public Sprite squareBackground;

    //Single Icon Sprites
    [Header("Single icons")]
    public Sprite UICross;
    /// <summary>
    /// Several of these icons are also results of the lookups below. UIArrow and UIDoubleArrow
    /// serve runway entrances, UIPersonAny, UIPassenger and UIStaff serve person types, UIToggle,
    /// UITools, UICogs, UIStaff and UIExclamation serve notification types, and UIQuestionMark
    /// serves incidents. Swapping one sprite changes every one of those displays.
    /// </summary>
    public Sprite UICheckMark;
    public Sprite UIExclamation;
    public Sprite UIQuestionMark;
    public Sprite UIPersonAny;
    public Sprite UIStaff;
    public Sprite UIPassenger;
    public Sprite UITools;
    public Sprite UICogs;
    public Sprite UIReturn;
    public Sprite UIToggle;
    public Sprite UIAircraft;
    public Sprite UIArrow;
    public Sprite UIDoubleArrow;
    public Sprite UIDemolition;
    public Sprite UIContract;
    public Sprite UIBag;
    public Sprite UIFuel;
    public Sprite UIQueue;
    public Sprite UIClearBaggageBay;
    public Sprite UIDismissAircraft;
    public Sprite UIAirsideShuttleBusStop;
    public Sprite UIClearAirsideShuttleBusStop;
    public Sprite UIServiceCarStop;
    public Sprite UIClearServiceCarStop;
    public Sprite UISquare;
    public Sprite UIDepot;
    public Sprite UINone;
    public Sprite UICamera;
    public Sprite UIHangar;
    public Sprite UITrashIcon;
    public Sprite UIPrice;
    public Sprite UILoadIcon;
    
    //Path issue icon sprites
    [Space]
    [Header("Path issue icons")]
    public Sprite UIPath;
    /// <summary>
    /// UIPath above is what GetNotificationTypeIcon returns for TerminalNoPathway. None of the
    /// typed path variants in this group is returned by a lookup in this class.
    /// </summary>
    public Sprite UIPathVehicle;
    public Sprite UIPathBag;
    public Sprite UIPathAircraft;
    
    //Contract icon sprites
    [Space]
    [Header("Contract icons")]
    public Sprite[] stars; //0 Cheap 1 Small 2 Medium 3 Large 4 Exclusive
    /// <summary>
    /// stars needs at least five entries, in the order of its trailing comment, because
    /// GetStarsByBusinessClass reads fixed indices 0 to 4.
    /// </summary>
    public Sprite contractorIcon;
    public Sprite franchiseIcon;
    public Sprite aviationFuelSupplierIcon;
    public Sprite airlineIcon;
    public Sprite airlineReoccuringIcon;
    public Sprite cateringFoodSupplierIcon;
    public Sprite deicingFluidSupplierIcon;
    public Sprite helicopterAirlineIcon;
    
    //Notifications icon sprites
    [Space]
    [Header("Notification icons")]
    public Sprite[] notificationTypeIcons;

    //Tutorial icons
    [Space]
    [Header("Tutorial icons")]
    public Sprite[] tutorialTypeIcons;
    
    //Input icon sprites
    [Space]
    [Header("Context icons")]
    public Sprite secureZoneIcon;
    public Sprite internationalZoneIcon;
    public Sprite staffZoneIcon;
    public Sprite CTRLIcon;
    public Sprite arrowsIcon;
    public Sprite EIcon;
    public Sprite shiftIcon;
    public Sprite lessThanIcon;
    public Sprite leftClickIcon;
    public Sprite rightClickIcon;
    public Sprite defaultRoundIcon;
    public Sprite inaccessibleIcon;
    public Sprite plannedIcon;
    public Sprite underConstructionIcon;
    public Sprite terminalIcon;
    
    //Rating arrow sprites
    [Space]
    [Header("Rating icons")]
    public Sprite ratingUpArrow;
    public Sprite ratingDownArrow;
    
    //Aircraft icon sprites
    [Space]
    [Header("Aircraft icons")]
    public Sprite lightAircraftIcon;
    public Sprite mediumAircraftIcon;
    public Sprite largeAircraftIcon;
    public Sprite concordeAircraftIcon;
    public Sprite smallHelicopterIcon;
    public Sprite mediumHelicopterIcon;
    /// <summary>
    /// bothIcon, gaIcon and commercialIcon are what the float overload of GetRunwayOperationSprite
    /// returns for 0, 1 and 2. The light, medium and large icons above answer the three size steps.
    /// </summary>
    public Sprite bothIcon;
    public Sprite gaIcon;
    public Sprite commercialIcon;
    //Tutorial sprites
    [Space]
    public Sprite[] airfieldTutorialSprites;
    public Sprite[] regionalTutorialSprites;
    public Sprite[] internationalTutorialSprites;

    [Space]
    [Header("Front tutorial images")]
    public Sprite[] frontTutorialSmallAirfieldImages;
    public Sprite[] frontTutorialRegionalImages;
    public Sprite[] frontTutorialInternationalImages;

    //Front tutorial player completed airport images
    [Space]
    [Header("Front tutorial images")]
    public Sprite airportAwardImage;

    //Aviation fuel sprites
    [Space]
    [Header("Aviation fuel icons")]
    public Sprite avgasIcon;
    public Sprite jetA1Icon;

    //Runway sprites
    [Space]
    [Header("Runway icons")]
    public Sprite runwayOperationBoth;
    /// <summary>
    /// runwayOperationBoth above serves two purposes. It is the Both case of the enum-based runway
    /// lookup and the fallback of the float-based one for values outside 0 to 2.
    /// </summary>
    public Sprite runwayOperationArrival;
    public Sprite runwayOperationDeparture;
    [Space]
    public Sprite runwayTakeoffModeSpecific;
    public Sprite runwayTakeoffModeSingle;
    [Space]
    public Sprite runwayExitGrass;
    [Space]
    public Sprite runwayExitAsphalt;
    public Sprite runwayFastExitAsphalt;
    public Sprite runwayFastExitReversedAsphalt;
    [Space]
    public Sprite runwayExitConcrete;
    public Sprite runwayFastExitConcrete;
    public Sprite runwayFastExitReversedConcrete;

    //Gender sprites
    [Space]
    [Header("Gender icons")]
    public Sprite genderAny;
    public Sprite genderMale;
    public Sprite genderFemale;

    //Employee type sprites
    [Space]
    [Header("Employee icons")]
    public Sprite rampAgentIcon;
    public Sprite airportStaffIcon;
    public Sprite janitorIcon;
    public Sprite serviceTechnicanIcon;
    public Sprite securityIcon;
    public Sprite executiveIcon;

    //Incident sprites
    [Space]
    [Header("Incident icons")]
    public Sprite volcanoEruptionIcon;
    public Sprite globalEconomyCrashIcon;
    public Sprite pandemicIcon;
    public Sprite oilCrisisIcon;
    
    //Equipment type sprites
    [Space]
    [Header("Vehicle icons")]
    public Sprite fuelTruckIcon;
    public Sprite serviceTruckIcon;
    public Sprite serviceCarIcon;
    public Sprite pushbackTruckIcon;
    public Sprite largePushbackTruckIcon;
    public Sprite airsideShuttleBusIcon;
    public Sprite beltLoaderTruckIcon;
    public Sprite largeBeltLoaderTruckIcon;
    public Sprite stairTruckIcon;
    public Sprite securityCarIcon;
    public Sprite cateringTruckIcon;
    public Sprite deicingTruckIcon;
    public Sprite aircraftCabinCleaningTruckIcon;
    public Sprite allowedVehiclesOnlyIcon;
    public Sprite oneWayRoadArrow;

    //Project type sprites
    [Space]
    [Header("Project icons (must match enum number of ProjectGroup)")]
    public Sprite[] projectGroupLogos;
    [Space] 
    public Sprite fuelTankIcon;
    public Sprite commercialLicenseIcon;
    /// <summary>
    /// vehicleIcon is the fallback of GetVehicleIcon for any vehicle type that the switch does not
    /// list.
    /// </summary>
    public Sprite vehicleIcon;
    public Sprite nightFlightsIcon;
    public Sprite subwayIcon;
    public Sprite trashcanIcon;
    public Sprite conveyorBeltIcon;
    public Sprite baggageSecurityOneIcon;
    public Sprite baggageSecurityTwoIcon;
    public Sprite baggageSecurityThreeIcon;
    public Sprite conveyorBeltHighSpeedIcon;

    //Elevator status sprites
    [Space]
    [Header("Elevator status icons (must match enum number of ElevatorType)")]
    public Sprite[] elevatorStatusSprites;
    
    [Space]
    [Header("Generic UI prefabs")]
    //Graph canvas gameObjects
    public GameObject areaShadingGraphPrefab;
    public GameObject barGraphPrefab;
    public GameObject lineGraphPrefab;
    public GameObject radarGraphPrefab;
    public GameObject scatterPlotGraphPrefab;
    public GameObject stackedLineGraphPrefab;
    public GameObject bezierBandGraphPrefab;
    public GameObject hexGridGraphPrefab;
    public GameObject hierarchicalTreeGraphPrefab;
    public GameObject pieGraphPrefab;
    public GameObject randomGraphPrefab;
    public GameObject ringGraphPrefab;
    public GameObject squareGridGraphPrefab;
    public GameObject terminalTextPrefab;
    
    [Space]
    [Header("Generic UI prefabs")]
    public GameObject worldNoitificationContainerPrefab;

    [Space]
    [Header("Floor icons")] 
    public Sprite secondLowerFloorSprite;
    public Sprite lowerFloorSprite;
    public Sprite groundFloorSprite;
    public Sprite firstFloorSprite;
    public Sprite secondFloorSprite;

    public const int CLOCK_ICON_INDEX = 0;
    public const int ARROW_INDEX = 1;
    public const int DUAL_ARROW_INDEX = 2;
    public const int EMPLOYEE_ICON_INDEX = 11;

    #region Get sprites
    /// <summary>
    /// Maps each business class to its fixed slot in stars. Any other value falls back to index 2,
    /// the Medium sprite, so an unknown class shows as Medium rather than null. The matching index
    /// throws IndexOutOfRangeException if stars is too short.
    /// </summary>
    public Sprite GetStarsByBusinessClass(Enums.BusinessClass businessClass) {
        switch (businessClass) {
            case Enums.BusinessClass.Cheap: return stars[0];
            case Enums.BusinessClass.Small: return stars[1];
            case Enums.BusinessClass.Medium: return stars[2];
            case Enums.BusinessClass.Large: return stars[3];
            case Enums.BusinessClass.Exclusive: return stars[4];
            default: return stars[2];
        }
    }
    /// <summary>
    /// This size-only variant never considers helicopters or special aircraft types. It returns
    /// null for any scale outside Small, Medium and Large.
    /// </summary>
    public Sprite GetAircraftSizeIcon(Enums.ThreeStepScale aircraftSize) {
        switch (aircraftSize) {
            case Enums.ThreeStepScale.Small: return lightAircraftIcon;
            case Enums.ThreeStepScale.Medium: return mediumAircraftIcon;
            case Enums.ThreeStepScale.Large: return largeAircraftIcon;
            default: return null;
        }
    }
    /// <summary>
    /// Chooses by size first, then refines the result. The helicopter flag only matters for Small
    /// and Medium, since no large helicopter icon exists here, and aircraftType is only read for
    /// Large. For example, (Large, "TU144", true) gives concordeAircraftIcon and (Medium, any type,
    /// true) gives mediumHelicopterIcon.
    /// </summary>
    public Sprite GetAircraftSizeIcon(Enums.ThreeStepScale aircraftSize, string aircraftType, bool isHelicopter) {
        switch (aircraftSize) {
            case Enums.ThreeStepScale.Small: 
                return isHelicopter ? smallHelicopterIcon : lightAircraftIcon;
            case Enums.ThreeStepScale.Medium: 
                return isHelicopter ? mediumHelicopterIcon : mediumAircraftIcon;
            case Enums.ThreeStepScale.Large:
                // string.Equals compares ordinally and is case-sensitive, so "Concorde" falls
                // through to largeAircraftIcon. A null aircraftType throws NullReferenceException
                // here, but only on the Large path.
                if (aircraftType.Equals("CONCORDE") || aircraftType.Equals("TU144"))
                {
                    return concordeAircraftIcon;
                }
                return largeAircraftIcon;
            default: return null;
        }
    }
    /// <summary>
    /// Unlisted operation types return null, whereas the float overload below falls back to a
    /// sprite.
    /// </summary>
    public Sprite GetRunwayOperationSprite(Enums.RunwayOperationTypes runwayOperationType) {
        switch (runwayOperationType) {
            case Enums.RunwayOperationTypes.Both: return runwayOperationBoth;
            case Enums.RunwayOperationTypes.Arrival: return runwayOperationArrival;
            case Enums.RunwayOperationTypes.Departure: return runwayOperationDeparture;
            default: return null;
        }
    }
    /// <summary>
    /// The cast truncates toward zero before matching. 1.9 becomes 1 and returns gaIcon, -0.7
    /// becomes 0 and returns bothIcon, and 3.0 hits the default runwayOperationBoth. Apart from
    /// that default, the results come from the aircraft icon group, not the runway group.
    /// </summary>
    public Sprite GetRunwayOperationSprite(float value)
    {
        switch ((int)value)
        {
            case 0: return bothIcon;
            case 1: return gaIcon;
            case 2: return commercialIcon;
            default: return runwayOperationBoth;
        }
    }
    public Sprite GetRunwayTakeOffModeSprite(bool useSpecificPoints) {
        return useSpecificPoints ? runwayTakeoffModeSpecific : runwayTakeoffModeSingle;
    }
    /// <summary>
    /// Entrances only distinguish one-way from two-way use. Arrival and Departure share the single
    /// arrow and Both gets the double arrow, so the sprite does not encode direction.
    /// </summary>
    public Sprite GetRunwayEntranceOperationSprite(Enums.RunwayOperationTypes runwayOperationType) {
        switch (runwayOperationType) {
            case Enums.RunwayOperationTypes.Both: return UIDoubleArrow;
            case Enums.RunwayOperationTypes.Arrival:
            case Enums.RunwayOperationTypes.Departure: return UIArrow;
            default: return null;
        }
    }
    /// <summary>
    /// Returns null for any unlisted person type. Employee reuses UIStaff, which
    /// GetNotificationTypeIcon also returns for unstaffed objects.
    /// </summary>
    public Sprite GetPersonSprite(Enums.PersonType person) {
        switch (person) {
            case Enums.PersonType.Any: return UIPersonAny;
            case Enums.PersonType.Passenger: return UIPassenger;
            case Enums.PersonType.Employee: return UIStaff;
            default: return null;
        }
    }
    /// <summary>
    /// Returns null for any value other than Any, Male and Female.
    /// </summary>
    public Sprite GetGenderSprite(Enums.Gender gender) {
        switch (gender) {
            case Enums.Gender.Any: return genderAny;
            case Enums.Gender.Male: return genderMale;
            case Enums.Gender.Female: return genderFemale;
            default: return null;
        }
    }
    /// <summary>
    /// isHelicopter is optional and only consulted for Airline. Every other business type ignores
    /// it, and unlisted types return null.
    /// </summary>
    public Sprite GetContractIcon(Enums.BusinessType businessType, bool isHelicopter = false)
    {
        switch (businessType) {
            case Enums.BusinessType.Contractor: return contractorIcon;
            case Enums.BusinessType.AviationFuelSupplier: return aviationFuelSupplierIcon;
            case Enums.BusinessType.Franchise: return franchiseIcon;
            case Enums.BusinessType.Airline: return isHelicopter ? helicopterAirlineIcon : airlineIcon;
            case Enums.BusinessType.CateringFoodSupplier: return cateringFoodSupplierIcon;
            case Enums.BusinessType.DeicingFluidSupplier: return deicingFluidSupplierIcon;
            default: return null;
        }
    }
    /// <summary>
    /// Passing false yields the same airlineIcon as a non-helicopter Airline in GetContractIcon.
    /// This lookup has no helicopter variant.
    /// </summary>
    public Sprite GetReoccuringIcon(bool isReoccuring)
    {
        return isReoccuring ? airlineReoccuringIcon : airlineIcon;
    }
    public GameObject GetGraphPrefab(Enums.GraphType graphType) {
        switch (graphType) {
            case Enums.GraphType.AreaShading: return areaShadingGraphPrefab;
            case Enums.GraphType.Bar: return barGraphPrefab;
            case Enums.GraphType.Line: return lineGraphPrefab;
            case Enums.GraphType.Radar: return radarGraphPrefab;
            case Enums.GraphType.ScatterPlot: return scatterPlotGraphPrefab;
            case Enums.GraphType.StackedLine: return stackedLineGraphPrefab;
            case Enums.GraphType.BezierBand: return bezierBandGraphPrefab;
            case Enums.GraphType.HexGrid: return hexGridGraphPrefab;
            case Enums.GraphType.HierarchicalTree: return hierarchicalTreeGraphPrefab;
            case Enums.GraphType.Pie: return pieGraphPrefab;
            case Enums.GraphType.Random: return randomGraphPrefab;
            case Enums.GraphType.Ring: return ringGraphPrefab;
            case Enums.GraphType.SquareGrid: return squareGridGraphPrefab;
            default: return null;
        }
    }
    /// <summary>
    /// Folds many employee types onto a few icons. Contractors share the ramp agent icon, and all
    /// listed executive and director roles share executiveIcon. Any other type gets
    /// airportStaffIcon, so this only returns null if a field is unassigned.
    /// </summary>
    public Sprite GetStaffIcon(Enums.EmployeeType employeeType) {
        switch (employeeType) {
            case Enums.EmployeeType.SecurityOfficer: return securityIcon;
            case Enums.EmployeeType.RampAgent:
            case Enums.EmployeeType.Contractor: return rampAgentIcon;
            case Enums.EmployeeType.Janitor: return janitorIcon;
            case Enums.EmployeeType.ServiceTechnician: return serviceTechnicanIcon;
            case Enums.EmployeeType.Executives:
            case Enums.EmployeeType.CIO:
            case Enums.EmployeeType.CEO:
            case Enums.EmployeeType.CFO:
            case Enums.EmployeeType.COO:
            case Enums.EmployeeType.HRDirector:
            case Enums.EmployeeType.ProcurementDirector:
            case Enums.EmployeeType.StrategyDirector: return executiveIcon;
            default: return airportStaffIcon;
        }
    }
    /// <summary>
    /// Both fuel truck variants share one icon whatever their fuel. Fire trucks, police cars and
    /// ambulances all use securityCarIcon. Anything unlisted gets the generic vehicleIcon instead
    /// of null.
    /// </summary>
    public Sprite GetVehicleIcon(Enums.VehicleType vehicleType) {
        switch (vehicleType) {
            case Enums.VehicleType.FuelTruckJetA1:
            case Enums.VehicleType.FuelTruckAvgas100LL: return fuelTruckIcon;
            case Enums.VehicleType.ServiceTruck: return serviceTruckIcon;
            case Enums.VehicleType.ServiceCar: return serviceCarIcon;
            case Enums.VehicleType.PushbackTruck: return pushbackTruckIcon;
            case Enums.VehicleType.LargePushbackTruck: return largePushbackTruckIcon;
            case Enums.VehicleType.AirsideShuttleBus: return airsideShuttleBusIcon;
            case Enums.VehicleType.BeltLoaderTruck: return beltLoaderTruckIcon;
            case Enums.VehicleType.LargeBeltLoaderTruck: return largeBeltLoaderTruckIcon;
            case Enums.VehicleType.StairTruck: return stairTruckIcon;
            case Enums.VehicleType.FireTruck:
            case Enums.VehicleType.AirportPoliceCar:
            case Enums.VehicleType.Ambulance: return securityCarIcon;
            case Enums.VehicleType.CateringTruck: return cateringTruckIcon;
            case Enums.VehicleType.DeicingTruck: return deicingTruckIcon;
            case Enums.VehicleType.AircraftCabinCleaningTruck: return aircraftCabinCleaningTruckIcon;
            default: return vehicleIcon;
        }
    }
    /// <summary>
    /// Reads fixed slots of notificationTypeIcons, so the array order must match these indices. ATC
    /// and Weather share slot 0. Other reads slot 9, which needs an array of at least ten entries
    /// to avoid IndexOutOfRangeException. Unlisted categories return null.
    /// </summary>
    public Sprite GetNotificationCategoryIcon(Enums.NotificationCategory category) {
        switch (category) {
            case Enums.NotificationCategory.ATC: return notificationTypeIcons[0];
            case Enums.NotificationCategory.Weather: return notificationTypeIcons[0];
            case Enums.NotificationCategory.Passenger: return notificationTypeIcons[1];
            case Enums.NotificationCategory.Staff: return notificationTypeIcons[2];
            case Enums.NotificationCategory.ConveyorBeltSystem: return notificationTypeIcons[3];
            case Enums.NotificationCategory.Vehicles: return notificationTypeIcons[4];
            case Enums.NotificationCategory.Incidents: return notificationTypeIcons[5];
            case Enums.NotificationCategory.Business: return notificationTypeIcons[6];
            case Enums.NotificationCategory.Project: return notificationTypeIcons[7];
            case Enums.NotificationCategory.Other: return notificationTypeIcons[9];
            default: return null;
        }
    }
    /// <summary>
    /// Only the object and pathway problems get specific icons. Every other notification type falls
    /// back to the exclamation mark, so this never returns null unless a field is unassigned.
    /// </summary>
    public Sprite GetNotificationTypeIcon(Enums.NotificationType type) {
        switch (type) {
            case Enums.NotificationType.ObjectDeactivated: return UIToggle;
            case Enums.NotificationType.ObjectBroken: return UITools;
            case Enums.NotificationType.ObjectNotFunctional: return UICogs;
            case Enums.NotificationType.ObjectNotStaffed: return UIStaff;
            case Enums.NotificationType.TerminalNoPathway: return UIPath;
            default: return UIExclamation;
        }
    }
    /// <summary>
    /// AirflowSecurityBreach is the only incident with its own icon. All other incident types share
    /// the exclamation mark, the same sprite as the fallback of GetNotificationTypeIcon.
    /// </summary>
    public Sprite GetIncidentTypeIcon(Enums.IncidentType type) {
        switch (type) {
            case Enums.IncidentType.AirflowSecurityBreach: return UIQuestionMark;
            default: return UIExclamation;
        }
    }
    /// <summary>
    /// Floor indices run from -2 to 2, with 0 as ground level. For example, -1 gives
    /// lowerFloorSprite, while 3 or -3 return null, so callers must handle floors outside that
    /// range.
    /// </summary>
    public Sprite GetFloorIconSprite(int floorIndex) {
        switch (floorIndex) {
            case -2: return secondLowerFloorSprite;
            case -1: return lowerFloorSprite;
            case 0: return groundFloorSprite;
            case 1: return firstFloorSprite;
            case 2: return secondFloorSprite;
            default: return null;
        }
    }
    #endregion
}
