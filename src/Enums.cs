/*
 * Gathers the program's named constant sets as enums nested inside the Enums class, next to one
 * instance field, one shared static field and a small class of integer distance constants. There
 * are no methods, so nothing here runs on its own; other code names members as Enums.X.Y, stores
 * them and compares them. Every enum here has int underneath, and most take implicit values: the
 * first member is 0, each next one is one higher, and that first member is what an unassigned
 * field or default(...) holds. Inserting, removing or reordering members renumbers every later
 * member, so any value already stored or compared as a number would then name a different member.
 * Members named REMOVED or AVAILABLE take numbers like any other. A few enums set values
 * explicitly, some with gaps or out of declaration order.
 */
using UnityEngine;

/// <summary>
/// Outer type for every enum below, so other code writes Enums.Name. The class is not static and
/// can be instantiated; an instance carries only runwayOperationTypes, while ConstructionType and
/// all nested types belong to the class itself.
/// </summary>
public class Enums
{
    /// <summary>
    /// Per-instance field of the nested RunwayOperationTypes enum; a new Enums object starts with
    /// Both, since Both is the member whose value is 0.
    /// </summary>
    public Enums.RunwayOperationTypes runwayOperationTypes;

    /// <summary>
    /// Static field, set once by the class's static initialization; every reader of
    /// Enums.ConstructionType reaches this one field rather than a per-instance copy, so assigning
    /// it changes what all later readers see.
    /// </summary>
    public static ConstructionType ConstructionType = new ConstructionType();

    /// <summary>
    /// Implicit values run from Manhattan = 0 to StrictManhattan = 5, so a field of this type that
    /// nobody assigned selects Manhattan.
    /// </summary>
    public enum AStarHeuristics
    {
        Manhattan,
        Greedy,
        DiagonalDistance,
        EuclideanDistance,
        Chebyshev,
        StrictManhattan
    };

    /// <summary>
    /// Twenty members numbered 0 to 19 in declaration order: Landing is 0, Idle is 11, Test is 12,
    /// and PushBackFromHangar closes the list at 19. An unset field therefore reads as Landing, not
    /// Idle.
    /// </summary>
    public enum AircraftAction
    {
        Landing,
        VacateRunway,
        TaxiingToStand,
        Parking,
        ShutDown,
        StartUp,
        PushBack,
        TaxiingToRunway,
        EnterRunway,
        Takeoff,
        Liftoff,
        Idle,
        Test,
        TaxiingToDeicingStand,
        ApproachingDeicingStand,
        Deicing,
        TaxiingToHangar,
        ParkingAtHangar,
        StartUpHangar,
        PushBackFromHangar
    }

    /// <summary>
    /// None is 0, so an unset field of this type holds None rather than Random or Nearest.
    /// </summary>
    public enum DistanceType
    {
        None,
        Random,
        Nearest
    }

    /// <summary>
    /// Values are explicit and fall into four blocks: 0–12, 50–60, 100–108 and 150–154. Inside the
    /// third block 102 and 105 are not assigned, so (AchievementType)102 yields a value with no
    /// name and Enum.IsDefined returns false for it. A member added without a value takes one more
    /// than the member before it; placed right after Over9000 (12) it would get 13.
    /// </summary>
    public enum AchievementType
    {
        TakingOff = 0,
        TheCollector = 1,
        DoABarrelRoll = 2,
        AvianVeterinarian = 3,
        QueenOfTheSkies = 4,
        BehemothOfTheSkies = 5,
        SmallAirfield = 6,
        RegionalAirport = 7,
        InternationalHub = 8,
        AndIWouldFly500Miles = 9,
        FiveThousand = 10,
        TakeMeToYourHeaven = 11,
        Over9000 = 12,
        NoviceCEO = 50,
        InterimCEO = 51,
        OrACEO = 52,
        YoungSuccessfullEntrepreneur = 53,
        IveGrindedForThisView = 54,
        LifeAtApoapsis = 55,
        NotReallyACEO = 56,
        ThereAndBackAgain = 57,
        Scan750kBags = 58,
        Scan750MBags = 59,
        Hedda = 60,
        TheScientist = 100,
        CruisingAltitude = 101,
        TravelToExecutiveBathroomIsland = 103,
        TheAirportCEO = 104,
        TheLuxuryTrap = 106,
        ActuallyPresidentOfTheCompany = 107,
        NouveauRiche = 108,
        TheContributor = 150,
        TheExplorer = 151,
        WhenIsTheNextDevBlog = 152,
        MrRobot = 153,
        SerialEnterpreneur = 154
    }

    /// <summary>
    /// The explicit values 0 to 14 equal what implicit numbering would give, yet because they are
    /// written out, moving a line here leaves every value unchanged.
    /// </summary>
    public enum AchievmentEvent
    {
        PassengerDeparted = 0,
        FlightDelayed = 1,
        AirportStarted = 2,
        BagRerouted = 3,
        BagManuallyScanned = 4,
        PlaneRepaired = 5,
        AllProjectsCompleted = 6,
        ColorVehicle = 7,
        PlayerWinsAOTY = 8,
        RepayLoan = 9,
        UploadSave = 10,
        DownloadSave = 11,
        Cheat = 12,
        ExecutiveBathroom = 13,
        AllTurnarounds = 14
    }

    /// <summary>
    /// Inside Enums this nested AudioClip hides UnityEngine.AudioClip from the using directive, so
    /// within this class the plain name means this enum and Unity's type needs full qualification.
    /// None is 0 and the default.
    /// </summary>
    public enum AudioClip
    {
        None,
        PauseTime,
        NormalTime,
        DoubleTime,
        TripleTime,
        TimeNextDay,
        TypeText,
        RecieveNotification,
        NewEmail,
        DeleteEmail,
        PointerEnter,
        PointerClick,
        ConfirmOption,
        OpenDropdown,
        OpenMenu,
        CloseMenu,
        SwitchTab,
        PlaceObject,
        RemoveObject,
        EnableBulldozer,
        SummonContractos,
        DismissContractors,
        ZoneArea,
        PowerOnObject,
        PowerOffObject,
        RecieveMoney,
        PayMoney,
        OpenContract,
        SignContract,
        CancelContract,
        ItemBuilt,
        SmallStructureBuilt,
        LargeStructureBuilt,
        ConfirmCheckin,
        FlushToilet,
        RinseSink,
        DoorAutoOpen,
        DoorAutoClose,
        DoorWoodenOpen,
        DoorWoodenClose,
        TerminalAmbience,
        ContractorIdleAmbience,
        PerformConstruction,
        SplitFlapDisplayClick,
        MainMenuTerminalAnnouncement,
        MainMenuAircraftFlyby,
        PaintObject,
        CateringLiftDeploy,
        CateringLiftRetract,
        BaggageBayIdle,
        BaggageBayActive,
        BrokenPropEngine,
        BrokenJetEngine,
        StampDocument,
        SOS,
        IncidentEmergencyLanding,
        IncidentAircraftNotAirworthy,
        IncidentBirdStrike,
        IncidentWheelPuncture,
        IncidentGlobalEconomyCrash,
        IncidentOilCrisis,
        IncidentPandemic,
        IncidentPlumbingFailure,
        IncidentPowerSurge,
        IncidentRailwaySignalFailure,
        IncidentSevereWeather,
        IncidentStaffStrike,
        IncidentStaffStrikeAvoided,
        IncidentVolcano
    }

    /// <summary>
    /// Numbered in declaration order, with every REMOVED and AVAILABLE member holding a number of
    /// its own: REMOVED1 takes 15, which puts InitiatingPassSecurity at 16. The first nine members,
    /// Unspecified to DeboardingTransportationVehicle (0–8), match EmployeeAction by number and
    /// nearly by name; from 9 on the two enums differ, so a cast between them keeps the number but
    /// not the step.
    /// </summary>
    public enum PassengerAction
    {
        Unspecified,
        MovingToQueueEntryPoint,
        EnteringQueue,
        MovingThroughStaticQueue,
        MovingThroughDynamicQueue,
        WaitingForDeskInteractionPoint,
        InteractingWithDesk,
        LeavingQueue,
        DeboardingTransportationVehicle,
        MovingToTransportVehicleBaggageClaimPoint,
        ClaimingTransportationVehicleBaggage,
        MovingToTransitStructureDeboarding,
        InitiatingCheckIn,
        CheckingIn,
        DroppingBags,
        REMOVED1,
        InitiatingPassSecurity,
        WaitingForXRayDropBagPointAvailability,
        MovingToXRayDropBagPoint,
        DroppingBagAtXRay,
        WaitingForMetalDetectorAvailability,
        MovingToMetalDetectorEntryPoint,
        EnteringMetalDetector,
        MovingThroughMetalDetector,
        MovingToXRayBagPickUpPoint,
        PickingUpBagAtXRay,
        LeavingSecurity,
        REMOVED4,
        MovingToReliefItem,
        REMOVED2,
        EnteringOpenReliefItem,
        EnteringCloseReliefItem,
        InteractingWithReliefItem,
        LeavingOpenReliefItem,
        LeavingCloseReliefItem,
        MovingToInteractionItem,
        REMOVED3,
        InteractingWithInteractionItem,
        LeavingBathroom,
        InitiatingEating,
        REMOVED66,
        REMOVED42,
        Eating,
        LeavingEatingSeat,
        REMOVED89,
        REMOVED5,
        Resting,
        LeavingRestingItem,
        REMOVED10,
        Shopping,
        Wandering,
        StandingStill,
        MovingToGateArea,
        InitiatingAircraftBoarding,
        FinishingAircraftBoarding,
        BoardingAircraft,
        DeboardingAircraft,
        REMOVED11,
        MovingToConveyorBelt,
        WaitingForBaggageToAppear,
        MovingToSecureZoneExitEntryPoint,
        MovingThroughSecureZoneExit,
        REMOVED6,
        MovingToTransitStructureBoardingPoint,
        WaitingForTransportationVehicle,
        BoardingTransportationVehicle,
        REMOVED7,
        REMOVED8,
        InitiateGettingInformation,
        AVAILABLE9,
        BoardingTransferVehicleAtTransitStructure,
        MovingToTransitStructure,
        WaitingAtTransitStructure,
        WalkingAround,
        InitiatingPassPassportCheckpoint,
        TransitioningPassportCheckpoint,
        LeavingPassportCheckpoint,
        InitiatingSelfCheckIn,
        CompleteSelfCheckIn,
        MovingToRoom
    }

    /// <summary>
    /// Empty (0) and Test (1) lead both this enum and EmployeeActivity; from 2 on the lists differ,
    /// so PassingSecurity is 4 here but 5 there.
    /// </summary>
    public enum PassengerActivity
    {
        Empty,
        Test,
        DeboardingTransport,
        CheckingIn,
        PassingSecurity,
        UsingBathroom,
        Eating,
        Resting,
        Shopping,
        Wandering,
        StandingStill,
        GoingToGate,
        BoardingAircraft,
        DeboardingAircraft,
        ClaimingBaggage,
        PassingPassportCheckpoint,
        LeavingSecureZone,
        LeavingAirport,
        MovingToBaggageClaimArea,
        CheckingFlightStatus,
        GettingInformation,
        WalkingAround,
        LeavingInternationalZone,
        Snacking,
        ThrowingTrash,
        MovingToAirlineLounge
    }

    /// <summary>
    /// Both is 0 and thus the value of an unset field, including runwayOperationTypes above.
    /// Arrival and Departure are 1 and 2 here but 0 and 1 in RunwayRequest and TravelDirection, so
    /// a cast across those enums shifts the meaning by one.
    /// </summary>
    public enum RunwayOperationTypes
    {
        Both,
        Arrival,
        Departure
    }

    /// <summary>
    /// Unspecified sits at 6 and Damage at 7, so the default value 0 is HumanBodyFluids, not
    /// Unspecified.
    /// </summary>
    public enum FilthTileType
    {

        HumanBodyFluids,
        Water,
        Trash,
        Dust,
        Snow,
        Oil,
        Unspecified,
        Damage
    }

    /// <summary>
    /// Jet is 0 and therefore the engine type of an unset field.
    /// </summary>
    public enum AircraftEngineType
    {
        Jet,
        Prop
    }

    /// <summary>
    /// Twenty-two members, 0 to 21, with the two helicopter packs last at 20 and 21. Several of
    /// these names also occur in AircraftType under other numbers, so converting between the two by
    /// cast picks a different member; only a conversion by name keeps it.
    /// </summary>
    public enum AircraftSoundPack
    {
        A320,
        A340,
        A380,
        A350,
        ATR72,
        BAE146,
        BARON58,
        B737,
        B747,
        B757,
        B777,
        B787,
        CESSNA182,
        CESSNA208,
        CONCORDE,
        CRJ700,
        DHC6,
        E175,
        MD80,
        SAAB2000,
        SmallHelicopter,
        LargeHelicopter
    }

    /// <summary>
    /// Unspecified is 9, between two named types, so an unset field holds DHC6 (0) rather than
    /// Unspecified; a test for Unspecified does not catch a field nobody assigned. A320 follows
    /// Unspecified at 10.
    /// </summary>
    public enum AircraftType
    {
        DHC6,
        CESSNA208,
        CRJ700,
        ATR72,
        B737600,
        BAE146,
        CESSNA182,
        B737800,
        ATR42,
        Unspecified,
        A320
    }

    /// <summary>
    /// Both is 0 and the default; Normal is 1 and Reversed 2.
    /// </summary>
    public enum AllowedDirection
    {
        Both,
        Normal,
        Reversed
    }

    /// <summary>
    /// Any is 0 and the default, AnyHand at 3 is a separate value, and None is the last member at
    /// 6.
    /// </summary>
    public enum AssetCarryType
    {
        Any,
        RightHand,
        LeftHand,
        AnyHand,
        Front,
        Back,
        None
    }

    /// <summary>
    /// Person 0 to Aircraft 8. Person, Passenger and Employee share 0–2 with
    /// InteractableObjectType, but at 3 this enum has SecurityEmployee and that one Asset, so casts
    /// between the two hold only for those first three.
    /// </summary>
    public enum AgentType
    {
        Person,
        Passenger,
        Employee,
        SecurityEmployee,
        Contractor,
        Asset,
        Vehicle,
        ServiceVehicle,
        Aircraft,
    }

    /// <summary>
    /// None is 0 and the default; Available sits at 2 between Shop (1) and Restaurant (3), so a
    /// range check such as value &gt; Shop includes it.
    /// </summary>
    public enum FranchiseType
    {
        None,
        Shop,
        Available,
        Restaurant,
        Cafe,
        Bar
    }

    /// <summary>
    /// The four fuels are 0–3 and Unspecified is 4, so an unset field reads as Gasoline.
    /// DeliveryContentType lists the same four names in the same order at 16–19, so for those four
    /// its value is this value plus 16, e.g. JetA1 3 becomes 19.
    /// </summary>
    public enum FuelType
    {
        Gasoline,
        Diesel,
        Avgas100LL,
        JetA1,
        Unspecified
    }
    
    /// <summary>
    /// RollBag is 0 and the model of an unset field.
    /// </summary>
    public enum BagModelType
    {
        RollBag,
        Backpack,
        Briefcase,
        ShoppingBag
    };

    /// <summary>
    /// Twenty-four pieces numbered 0–23 in three runs: unprefixed ones from Straight (0) to Center
    /// (9), Single ones from SingleToNormal (10) to SingleDiagonal (15), and Full ones from
    /// FullInnerTurn (16) to FullThreePoint (23).
    /// </summary>
    public enum BuilderPieceType
    {
        Straight,
        Turn,
        TTurn,
        XTurn,
        End,
        DoubleEnd,
        Corner,
        ThreeTurn,
        ThreeTurnFlipped,
        Center,
        SingleToNormal,
        SingleToNormalFlipped,
        SingleTurn,
        SingleStraight,
        SingleTTurn,
        SingleDiagonal,
        FullInnerTurn,
        FullTTurn,
        FullOuterTurn,
        FullStraight,
        FullCornerStraight,
        FullCornerStraightFlipped,
        FullDiagonal,
        FullThreePoint
    }

    /// <summary>
    /// Cheap 0 through Exclusive 4 come first, then Unspecified 5 and Premium 6; the default is
    /// Cheap, and a check like value &gt; Large is true for Exclusive, Unspecified and Premium
    /// alike.
    /// </summary>
    public enum BusinessClass
    {
        Cheap,
        Small,
        Medium,
        Large,
        Exclusive,
        Unspecified,
        Premium
    }

    /// <summary>
    /// Unspecified is 0 and the default; the business kinds follow from Contractor (1) to
    /// DeicingFluidSupplier (7).
    /// </summary>
    public enum BusinessType
    {
        Unspecified,
        Contractor,
        AviationFuelSupplier,
        Bank,
        Airline,
        Franchise,
        CateringFoodSupplier,
        DeicingFluidSupplier
    }

    /// <summary>
    /// Names int as its underlying type, which every enum gets anyway, so Polar 0 to Desert 3
    /// behave like the others here.
    /// </summary>
    public enum Climate : int
    {
        Polar,
        Temperate,
        Tropical,
        Desert
    }

    /// <summary>
    /// White is 0 and the default.
    /// </summary>
    public enum ColorType
    {
        White,
        Black,
        AirportCEOYellow
    }

    /// <summary>
    /// Lowercase and capitalised member names sit side by side, and names are case-sensitive, so
    /// Enum.Parse without ignoreCase needs the exact spelling, such as "DarkGreen" but
    /// "lightGreen". custom is 0 and the default.
    /// </summary>
    public enum Colors
    {
        custom,
        lightRed,
        red,
        darkRed,
        lightGreen,
        green,
        DarkGreen,
        lightBlue,
        blue,
        DarkBlue,
        orange,
        airportCEOYellow,
        magenta,
        executiveGold,
        white,
        superLightGray,
        veryLightGray,
        lightGray,
        gray,
        darkGray,
        veryDarkGray,
        softBlack,
        superDarkGray
    }

    /// <summary>
    /// Unspecified is 0 and the default; CargoDestroyer closes the list at 10.
    /// </summary>
    public enum ConveyorBeltNodeType
    {
        Unspecified,
        OvergroundBelt,
        UndergroundBelt,
        TiltTray,
        Escalator,
        Scanner,
        BaggageBayDeparture,
        BaggageBayArrival,
        CheckInExit,
        ScanningStation,
        CargoDestroyer
    }

    /// <summary>
    /// None is 0, so an unset sorting setting holds None rather than ToDestination.
    /// </summary>
    public enum ConveyorBeltSortingSetting
    {
        None,
        ToDestination,
        ForwardAndLeft,
        ForwardAndRight,
        LeftAndRight
    }

    /// <summary>
    /// Near is 0 and the default.
    /// </summary>
    public enum ConstructionLocation
    {
        Near,
        Random
    }

    /// <summary>
    /// Construct is 0, so an operation field nobody set reads as Construct, not Planned.
    /// </summary>
    public enum ConstructionOperation
    {
        Construct,
        Deconstruct,
        Planned
    }

    /// <summary>
    /// All is 0 and the default.
    /// </summary>
    public enum ConnectionTriggerType
    {
        All,
        Generic,
        ConveyorBeltNode
    }

    /// <summary>
    /// BaggageBay is 0 and thus the default. The size-qualified stands come last,
    /// MediumAircraftStand 10 to LargeMediumAircraftStand 12, apart from plain AircraftStand at 2.
    /// </summary>
    public enum ConnectableObjectType
    {
        BaggageBay,
        SecurityStation,
        AircraftStand,
        TaxiwayNode,
        CheckInDesk,
        BaggageClaim,
        BoardingDesk,
        AirsideShuttleBusStop,
        ServiceCarStop,
        ParkingObject,
        MediumAircraftStand,
        LargeAircraftStand,
        LargeMediumAircraftStand
    }

    /// <summary>
    /// None is 0 and the default context.
    /// </summary>
    public enum ContextType
    {
        None,
        Construction,
        Planning,
        Zone,
        Patrols,
        Terminal,
        Template,
        Coloring,
        HeatMapPersonWalkable,
        MindControl,
        ArrivalDeparture,
        RunwayMode,
        TaxiwayOverlay
    }

    /// <summary>
    /// Corners run TopRight 0, BottomRight 1, BottomLeft 2, TopLeft 3, then sides Front 4 to Left 7
    /// and Center 8. DirectionNonCompass uses the same names with sides first, so a cast of
    /// TopRight (0) to that enum yields Front.
    /// </summary>
    public enum CornerType
    {
        TopRight,
        BottomRight,
        BottomLeft,
        TopLeft,
        Front,
        Right,
        Back,
        Left,
        Center
    }

    /// <summary>
    /// Dollar is 0 and the default currency.
    /// </summary>
    public enum CurrencySystem
    {
        Dollar,
        Euro,
        PoundSterling,
        Renminbi,
        JapaneseYen,
        BrazilianReal,
        RussianRuble,
        IndianRupee,
        TurkishLira,
        Krona,
        KoreanWon,
        PolishZloty,
        HungarianFlorint,
        CroatianKuna,
        CzechKoruna
    }

    /// <summary>
    /// Morning 0 to Night 5 in the order of the day, so value &gt;= Afternoon covers Afternoon,
    /// Evening and Night.
    /// </summary>
    public enum DayState
    {
        Morning,
        Forenoon,
        Noon,
        Afternoon,
        Evening,
        Night
    }

    /// <summary>
    /// Prompt is 0 and the default for an unset field.
    /// </summary>
    public enum DelayActionType
    {
        Prompt,
        AlwaysDelay,
        AlwaysSendAway
    }

    /// <summary>
    /// Unspecified is 0 and the default.
    /// </summary>
    public enum DeliveryContainerType
    {
        Unspecified,
        Seat,
        CarryOnBaggage,
        CheckedInBaggage,
        DeliveryBox,
        LiquidStorageTank,
        Tool,
        ShoppingBag,
        RollContainer,
        MealCart,
        TrashBag
    }

    /// <summary>
    /// Unspecified is 0 and the default; the list ends with Sewage at 28.
    /// </summary>
    public enum DeliveryContentType
    {
        Unspecified,
        Person,
        Clothes,
        Souvernirs,
        Spirits,
        Electronics,
        Cigarettes,
        Perfume,
        Candy,
        Organics,
        Guns,
        Explosives,
        Drugs,
        Money,
        Magazines,
        ConstructionMaterial,
        Gasoline,
        Diesel,
        Avgas100LL,
        JetA1,
        BodyParts,
        Snuff,
        Wine,
        Toys,
        Toiletries,
        Food,
        DeicingFluid,
        Waste,
        Sewage
    }

    /// <summary>
    /// Local is 0 and the default.
    /// </summary>
    public enum DeploymentBranchType
    {
        Local,
        InternalDev,
        Internal,
        Experimental
    }

    /// <summary>
    /// CheckInDesk is 0 and the default; SelfCheckInDesk is last at 7.
    /// </summary>
    public enum DeskType
    {
        CheckInDesk,
        InformationDesk,
        SecurityCheckpoint,
        ShopCounter,
        CafeCounter,
        BoardingDesk,
        PassportDesk,
        SelfCheckInDesk
    }

    /// <summary>
    /// Easy 0 to Extreme 3 rise in order, so value &gt;= Difficult selects the two highest
    /// settings.
    /// </summary>
    public enum DifficultySetting
    {
        Easy,
        Moderate,
        Difficult,
        Extreme
    }

    /// <summary>
    /// N 0, E 1, S 2, W 3 run clockwise; adding 2 modulo 4 gives the opposite, e.g. E (1) → W (3),
    /// and adding 1 modulo 4 turns a quarter clockwise, W (3) → N (0).
    /// </summary>
    public enum Direction
    {
        N,
        E,
        S,
        W
    }

    /// <summary>
    /// Sides come first, Front 0 to Left 3, then corners clockwise from TopRight 4 to TopLeft 7,
    /// and Middle 8; Front is the default.
    /// </summary>
    public enum DirectionNonCompass
    {
        Front,
        Right,
        Back,
        Left,
        TopRight,
        BottomRight,
        BottomLeft,
        TopLeft,
        Middle
    }

    /// <summary>
    /// Inbox is 0 and the default folder.
    /// </summary>
    public enum EmailFolder
    {
        Inbox,
        Saved,
        Trash,
    }

    /// <summary>
    /// REMOVED members keep numbers here too, and the digits in their names are not their values:
    /// REMOVED10 is 10, putting InitiatePassingSecurity at 11, but REMOVED1 is 25. MovingToRoom
    /// closes the list.
    /// </summary>
    public enum EmployeeAction
    {
        Unspecified,
        MovingToQueueEntryPoint,
        EnteringQueue,
        MovingThroughStaticQueue,
        MovingThroughDynamicQueue,
        WaitingForInteractionPoint,
        InteractingWithDesk,
        LeavingQueue,
        DeboardingTransportationVehicle,
        MovingToTransitStructureDeboarding,
        REMOVED10,
        InitiatePassingSecurity,
        WaitingForXRayDropBagPointAvailability,
        MovingToXRayDropBagPoint,
        DroppingBagAtXRay,
        WaitingForMetalDetectorAvailability,
        GoingToMetalDetectorEntryPoint,
        EnteringMetalDetector,
        MovingThroughMetalDetector,
        MovingToXRayBagPickUpPoint,
        PickingUpBagAtXRay,
        LeavingSecurity,
        GoingToJobTaskMaterial,
        PickingUpJobTaskMaterial,
        MovingToJobTaskLocation,
        REMOVED1,
        WaitingForWorkToStart,
        WaitingForJobSiteOccupancy,
        Working,
        FinishingWork,
        REMOVED33,
        REMOVED2,
        Resting,
        LeavingRestingItem,
        Wandering,
        StandingStill,
        MovingToSecureZoneExitEntryPoint,
        MovingThroughSecureZoneExit,
        REMOVED3,
        MovingToTransitStructureBoardingPoint,
        WaitingForTransportationVehicle,
        BoardingTransportationVehicle,
        BoardingTransferVehicleAtTransitStructure,
        MovingToTransitStructure,
        WaitingAtTransitStructure,
        BoardingTransferVehicleAtStand,
        WalkingAround,
        PerformingAdministrativeWork,
        REMOVED11,
        MovingToReliefItem,
        EnteringOpenReliefItem,
        EnteringCloseReliefItem,
        InteractingWithReliefItem,
        LeavingOpenReliefItem,
        LeavingCloseReliefItem,
        MovingToInteractionItem,
        InteractingWithInteractionItem,
        LeavingBathroom,
        MovingToRoom
    }

    /// <summary>
    /// Empty is 0 and the default; Snacking (16) and ThrowingTrash (17) close the list.
    /// </summary>
    public enum EmployeeActivity
    {
        Empty,
        Test,
        EnrouteToAirport,
        DeboardingTransport,
        GoingToStaffRoom,
        PassingSecurity,
        Working,
        UsingBathroom,
        Eating,
        Resting,
        Wandering,
        StandingStill,
        LeavingSecureZone,
        LeavingAirport,
        WalkingAround,
        PerformingAdministrativeWork,
        Snacking,
        ThrowingTrash
    }

    /// <summary>
    /// Unspecified is 0 and the default. ConductSecurityPatrol is 20 here and also 20 in
    /// VehicleJobTaskType, as Unspecified is 0 in both; every member between differs, so only those
    /// two numbers carry over.
    /// </summary>
    public enum EmployeeJobTaskType
    {
        Unspecified,
        InformationDesk,
        CheckInDesk,
        SecurityStationOperation,
        SecurityStationHelp,
        SecurityStationSearch,
        SecurityStationMetalDetector,
        BoardingDesk,
        FranchiseStaffing,
        ObjectCleaning,
        FloorCleaning,
        ServiceRound,
        BaggageBayLoading,
        BaggageBayUnloading,
        ConveyorBeltScanningStation,
        ObjectMaintenance,
        AircraftMaintenance,
        PassportDesk,
        SecurityStationBodyScanner,
        AirlineLoungeInformationDesk,
        ConductSecurityPatrol
    }

    /// <summary>
    /// All is 0, so an unset field means All. CEO (10) to StrategyDirector (16) are contiguous,
    /// followed by Executives 17, Admin 18 and FireFighter 19, so a range check 10–16 selects just
    /// those seven roles.
    /// </summary>
    public enum EmployeeType
    {
        All,
        Contractor,
        PassengerServiceAgent,
        SecurityOfficer,
        Janitor,
        ServiceTechnician,
        RampAgent,
        AmbulanceStaff,
        AirportPolice,
        FranchiseStaff,
        CEO,
        CFO,
        CIO,
        COO,
        HRDirector,
        ProcurementDirector,
        StrategyDirector,
        Executives,
        Admin,
        FireFighter
    }

    /// <summary>
    /// UseBroom, UseWrench and UseComputer line up with ToolType's Broom, Wrench and Computer at 2,
    /// 3 and 4, but UseClipboard is 1 against Clipboard 0 and Construct (0) matches no tool name,
    /// so a cast between them holds only for those three.
    /// </summary>
    public enum EmployeeWorkAnimationType
    {
        Construct,
        UseClipboard,
        UseBroom,
        UseWrench,
        UseComputer
    }

    /// <summary>
    /// Rock is 0 and the default.
    /// </summary>
    public enum EnvironmentTerrainObjectType
    {
        Rock,
        Palm,
        Tree,
        Bush
    }

    /// <summary>
    /// Domestic is 0 and the default; Both follows the two single kinds at 2.
    /// </summary>
    public enum FlightRouteType
    {
        Domestic,
        International,
        Both,
    }

    /// <summary>
    /// Unspeficied is 0 and the default; parsing by name needs that exact spelling, since
    /// Enum.Parse throws for names the enum does not declare.
    /// </summary>
    public enum FlightType
    {
        Unspeficied,
        Commercial,
        GeneralAviation,
        Cargo,
        Arrival
    }

    /// <summary>
    /// Grass is 0 and the default, with Unspecified last at 3.
    /// </summary>
    public enum FoundationType
    {
        Grass,
        Asphalt,
        Concrete,
        Unspecified
    }

    /// <summary>
    /// NewGame 0 and ContinueGame 1 are followed by their editor counterparts in the same order, so
    /// each editor member is its plain member plus 2.
    /// </summary>
    public enum GameLoadSetting
    {
        NewGame,
        ContinueGame,
        EditorNewGame,
        EditorContinueGame
    }

    /// <summary>
    /// Any is declared last but set to 0, so it is the default of an unset field and Enum.GetValues
    /// lists it first; Female is 1 and Male 2.
    /// </summary>
    public enum Gender
    {
        Female = 1,
        Male = 2,
        Any = 0
    }

    /// <summary>
    /// InsufficientFunds is 0 and the default; the time messages take 1–5, Loading 6 and Saving 7.
    /// </summary>
    public enum GenericMessageType
    {
        InsufficientFunds,
        PausedTime,
        NormalTime,
        DoubleTime,
        TrippleTime,
        SlowMoTime,
        Loading,
        Saving
    }

    /// <summary>
    /// Lower values are larger sizes, from Gigantic 0 down to Tiny 7, so a &lt; b means a is the
    /// bigger size, e.g. Huge (1) &lt; Small (5). The comments inside group members but do not
    /// affect numbering; the default is Gigantic.
    /// </summary>
    public enum GenericSize
    {
        //TerminalSize
        Gigantic,

        //AircraftSize
        Huge,
        VeryLarge,
        Large,
        Medium,
        Small,
        VerySmall,
        Tiny
    }

    /// <summary>
    /// OpenZone is 0 and the default.
    /// </summary>
    public enum GenericZoneType
    {
        OpenZone,
        SecureZone,
        GlobalZone,
        RestrictedZone
    }

    /// <summary>
    /// AreaShading is 0 and the default; Random is a graph kind of its own at 10.
    /// </summary>
    public enum GraphType
    {
        AreaShading,
        Bar,
        Line,
        Radar,
        ScatterPlot,
        StackedLine,
        BezierBand,
        HexGrid,
        HierarchicalTree,
        Pie,
        Random,
        Ring,
        SquareGrid
    }

    /// <summary>
    /// Unspecified is 0 and the default; the reasons run from Refused (1) to NoExtinguish (7).
    /// </summary>
    public enum IncidentResolveReason
    {
        Unspecified,
        Refused,
        Completed,
        MaxDurationReached,
        NoAgent,
        NoCapacity,
        NoResponseCapacity,
        NoExtinguish
    }

    /// <summary>
    /// Unspecified is 0 and the default state.
    /// </summary>
    public enum IncidentStateType
    {
        Unspecified,
        Active,
        Passive,
        Occurred
    }

    /// <summary>
    /// The comments in the body group members but leave numbering continuous: EngineFailure is 1,
    /// StaffStrike continues at 8, and AirflowSecurityBreach closes at 27.
    /// </summary>
    public enum IncidentType
    {
        Unspecified,

        //Aircraft flight incidents
        EngineFailure,
        EquipmentFailure,
        WeatherWarning,
        FuelWarning,
        InflightMedical,
        AirAmbulanceFlight,
        InflightSecurity,

        //Global incidents
        StaffStrike,
        PowerSurge,
        RailwaySignalFailure,
        PlumbingFailure,
        SevereWeather,
        VolcanoEruption,
        GlobalEconomyCrash,
        Pandemic,
        OilCrisis,
        AircraftNotAirworthy,
        BirdStrike,
        WheelPuncture,
        UnrulyPassenger,
        PassengerDeniedSecurityClearance,
        PassengerDeniedInternationalClearance,
        AircraftCargoNotSecure,
        AircraftNotDeiced,
        AircraftArrivingWithEmergencyLanding,
        AircraftDepartingWithEmergencyLanding,
        AirflowSecurityBreach
    }

    /// <summary>
    /// Unspecified is last at 11, so an unset field reads as Person.
    /// </summary>
    public enum InteractableObjectType
    {
        Person,
        Passenger,
        Employee,
        Asset,
        Vehicle,
        Aircraft,
        JobTask,
        Object,
        Item,
        Structure,
        Room,
        Unspecified
    };

    /// <summary>
    /// None is 0 and the default group.
    /// </summary>
    public enum InteractionItemGroup
    {
        None,
        Seats,
        ReliefItems,
        WashItems,
        Shelves,
        Desks,
        ConveyorBelts,
        InformationDisplays,
        InformationDesks,
        TrashItems,
        WorkItems,
        FoodItems
    }

    /// <summary>
    /// None is 0 and the default.
    /// </summary>
    public enum InvestigationType
    {
        None,
        Pathfinding,
        Incident
    }

    /// <summary>
    /// Inside is 0 and the default; Both is 2.
    /// </summary>
    public enum ItemPlacementArea
    {
        Inside,
        Outside,
        Both
    }

    /// <summary>
    /// Sixty-six members numbered 0 to 65, from InformationDesk to FenceGate. There is no
    /// Unspecified member, so an unset field holds InformationDesk and cannot be told apart from a
    /// real one by value. Shelves (30) and Shelf (48) are separate values.
    /// </summary>
    public enum ItemType
    {
        InformationDesk,
        CheckInDesk,
        Stairs,
        LogoDecoration,
        BusShelter,
        BaggageCartStation,
        Sofa,
        Plant,
        AirportOfTheYearStatue,
        Walkalator,
        Trashcan,
        GateSeating,
        BoardingDesk,
        Armchair,
        Table,
        QueuePoint,
        PassportDesk,
        ConveyorBelt,
        Toilet,
        Sink,
        SelfCheckInDesk,
        VendingMachine,
        OfficeDesk,
        SecureAreaExit,
        Escalator,
        Urinal,
        ShopCounter,
        CookingStation,
        Stove,
        StainlessCounter,
        Shelves,
        CafeCounter,
        CafeWorkBench,
        CafeFridge,
        Counters,
        Chair,
        GenericConveyorBeltScanner,
        SpecificConveyorBeltScanner,
        ConveyorBeltScanningStation,
        LaptopTable,
        ConveyorBeltSeparator,
        BaggageBay,
        UndergroundConveyorBelt,
        Statue,
        QueueableItem,
        InteractionItem,
        HandDryer,
        SecurityCheckpoint,
        Shelf,
        Door,
        Bench,
        FlightInformationScreen,
        BuffetTable,
        ConveyorBeltCargoDestroyer,
        Decoration,
        Window,
        ModularSofa,
        FoodCounter,
        CounterTop,
        Hedge,
        SmallLogotype,
        MediumLogotype,
        LargeLogotype,
        FridgeFreezer,
        Elevator,
        FenceGate,
    }

    /// <summary>
    /// Once is 0 and the default.
    /// </summary>
    public enum JobTaskOccuranceType
    {
        Once,
        Continuous
    }

    /// <summary>
    /// Unspecified is 0 and the default; Cancelled 4, Completed 5 and Blocked 6 come after the
    /// active states.
    /// </summary>
    public enum JobTaskStatusType
    {
        Unspecified,
        OnTime,
        Initiated,
        Delayed,
        Cancelled,
        Completed,
        Blocked
    }

    /// <summary>
    /// Employee is 0 and Unspecified last at 2, so an unset field reads as Employee.
    /// </summary>
    public enum JobTaskType
    {
        Employee,
        Vehicle,
        Unspecified
    }

    /// <summary>
    /// Instant is 0 and the default.
    /// </summary>
    public enum LightingMode
    {
        Instant,
        Timed
    }

    /// <summary>
    /// CEO is 0 and the default; Unspecified is last at 10.
    /// </summary>
    public enum ManagementPanelType
    {
        CEO,
        Dashboard,
        Email,
        Data,
        Economy,
        Staff,
        Vehicles,
        Operations,
        Tutorial,
        Settings,
        Unspecified
    }

    /// <summary>
    /// Unspecified is 0 and the default.
    /// </summary>
    public enum ManagementSpecificPanelType
    {
        Unspecified,
        InboxOverview,
        SavedEmails,
        TrashedEmails,
        BudgetOverview,
        Fees,
        Salaries,
        Loans,
        Procurement,
        AcceptedContracts,
        OfferedContracts,
        StaffOverview,
        Applicants,
        Shifts,
        ExecutiveCommittee,
        VehiclesOverview,
        OperationsOverview,
        EmployeeJobTasks,
        VehicleJobTasks,
        Incidents,
        Construction,
        TutorialOverview,
        TutorialGlossary,
        AircraftData,
        PassengerData,
        StaffData,
        ConveyorBeltSystemData,
        VehicleData,
        IncidentData,
        EconomyData,
        AdminProjects
    }

    /// <summary>
    /// SetAirportLocation is 0 and the default.
    /// </summary>
    public enum MapDisplayType
    {
        SetAirportLocation,
        CEOPanel,
        FlightPanel
    }

    /// <summary>
    /// PreAlpha 0 to Full 3 rise in order, so value &gt;= Beta covers Beta and Full.
    /// </summary>
    public enum MajorGameVersionType
    {
        PreAlpha,
        Alpha,
        Beta,
        Full
    }

    /// <summary>
    /// GA is 0 and the default.
    /// </summary>
    public enum MajorRatingType
    {
        GA,
        Airline,
        Passenger,
        Security,
        Airport
    }

    /// <summary>
    /// Unspecified is 0, then Low 1 to Critical 4 rise, so value &gt;= High selects High and
    /// Critical and Unspecified compares below Low.
    /// </summary>
    public enum MessageSeverity
    {
        Unspecified,
        Low,
        Medium,
        High,
        Critical
    }

    /// <summary>
    /// Right is 0 and Left is 1, the reverse of Unity's Input mouse-button indices where 0 is left,
    /// so a cast of this value is not a button index.
    /// </summary>
    public enum MouseClick
    {
        Right,
        Left,
        Any
    }

    /// <summary>
    /// Sad 0, Indifferent 1, Happy 2: the value rises with the mood.
    /// </summary>
    public enum Modus
    {
        Sad,
        Indifferent,
        Happy
    }

    /// <summary>
    /// The value grows from ExtremelySatisfied 0 to ExtremelyUnsatisfied 6, the reverse of Modus,
    /// where the happy end is high; Satisfied is 3, between SomewhatSatisfied 2 and
    /// SomewhatUnsatisfied 4.
    /// </summary>
    public enum Mood
    {
        ExtremelySatisfied,
        VerySatisfied,
        SomewhatSatisfied,
        Satisfied,
        SomewhatUnsatisfied,
        VeryUnsatisfied,
        ExtremelyUnsatisfied
    }

    /// <summary>
    /// ATC is 0 and the default category; Weather is last at 9.
    /// </summary>
    public enum NotificationCategory
    {
        ATC,
        Passenger,
        Staff,
        ConveyorBeltSystem,
        Vehicles,
        Incidents,
        Business,
        Other,
        Project,
        Weather
    }

    /// <summary>
    /// None is 0 and the default action.
    /// </summary>
    public enum NotificationOnClickAction
    {
        None,
        OpenManagementProject,
        OpenManagementOperations,
        OpenManagementInbox,
        OpenInvestigationPanel,
        ToggleTerminals
    }

    /// <summary>
    /// Unspecified is 0 and the default; the Aircraft, Object and Person groups each sit in one
    /// contiguous run.
    /// </summary>
    public enum NotificationType
    {
        Unspecified,
        AirportClosed,
        ATCNotBuilt,
        RunwayNotBuilt,
        StandNotBuilt,
        TransitNotBuilt,
        ArrivalTransitNotEnough,
        VehicleCheckpointNotBuilt,
        NewEmail,
        LowGARating,
        LowAirlineRating,
        LowPassengerRating,
        LowSecurityRating,
        LowAirportRating,
        SeasonChange,
        NewProcurement,
        WeatherChange,
        ProjectCompleted,
        DialogPrompt,
        Emergency,
        AircraftFlightNoStand,
        AircraftFlightNoStandBaggageBay,
        AircraftFlightNoCheckInDesk,
        AircraftFlightNoTerminalCheckInDesk,
        AircraftFlightNoCheckInDeskBaggageBay,
        AircraftFlightNoCheckInDeskStandBaggageBay,
        AircraftFlightNotEnoughCheckIn,
        AircraftFlightNotEnoughCheckInBaggageBay,
        AircraftFlightStandOccupied,
        AircraftFlightHoldingPattern,
        AircraftFlightCantLand,
        AircraftFlightNotAccepted,
        AircraftFlightNoDeicing,
        AircraftFlightGoAround,
        AircraftFlightLandedRestrictedTime,
        AircraftFlightNotRefuled,
        AircraftFlightNotCleaned,
        AircraftFlightNoStairTruck,
        AircraftFlightNoAirsideShuttleBus,
        AircraftFlightNoRemoteService,
        AircraftFlightNoPushback,
        AircraftFlightNoAirportPoliceCar,
        AircraftFlightNoAmbulance,
        AircraftFlightNoFireTruck,
        AircraftFlightNoHangar,
        AircraftFlightNoDeicingPad,
        AircraftFlightNoRunwayExit,
        AircraftFlightNoRunwayEntry,
        AircraftFlightRunwayAssignmentIssue,
        AircraftAnimalBlocksPath,
        AircraftDelayDialog,
        BaggageWrongDestination,
        ObjectRepaired,
        ObjectCleaned,
        ObjectBroken,
        ObjectDirty,
        ObjectNotFunctional,
        ObjectMaxLoad,
        ObjectNoSecureAreaZoneExit,
        ObjectNotConnected,
        ObjectDeactivated,
        ObjectNotStaffed,
        ObjectNotReachable,
        PersonFailedPath,
        VehicleFailedPath,
        AircraftFlightFailedPath,
        PersonCantCheckIn,
        PersonCantPassSecurity,
        PersonCantPassPassportCheckpoint,
        PersonCantLocateStaffRoom,
        PersonCantWork,
        PersonCantBoardAircraft,
        PersonCantLeaveSecurity,
        PersonCantClaimBaggage,
        PersonCantLeaveAirport,
        TransitionNodeZonesDontMatch,
        TerminalEmployeeJobTaskAssignmentMismatch,
        TerminalVehicleJobTaskAssignmentMismatch,
        AircraftFlightCheckInDeskBlocked,
        TerminalNoPathway,
        DepartureTransitNotEnough,
        FirstAircraftTypeLanded
    }

    /// <summary>
    /// CheckInDeskDisplay is 0 and the default.
    /// </summary>
    public enum ObjectPanelDisplayType
    {
        CheckInDeskDisplay,
        InformationDeskDisplay,
        SecurityStationDisplay,
        VehicleDepotDisplay,
        FuelDepotDisplay,
        StandDisplay,
        RunwayDisplay,
        BathroomDisplay,
        BusinessRoomDisplay,
        BaggageClaimDisplay,
        BusDisplay,
        FuelTruckDisplay,
        CateringDepotDisplay,
        PassportDeskDisplay
    }

    /// <summary>
    /// The AVAILABLE members hold numbers unrelated to their digits: AVAILABLE7 is 14 and
    /// AVAILABLE6 15, while AVAILABLE2 is 24 and AVAILABLE3 25. Unspecified is 0 and UI closes the
    /// list at 32.
    /// </summary>
    public enum ObjectPoolType
    {
        Unspecified,
        Passenger,
        Employee,
        Contractor,
        Bag,
        Tool,
        Goods,
        PersonCar,
        Bus,
        DeliveryTruck,
        ContractorShuttle,
        BaggageCart,
        EmailContainer,
        Aircraft,
        AVAILABLE7,
        AVAILABLE6,
        Zone,
        ConveyorBelt,
        QueuePoint,
        AVAILABLE5,
        AVAILABLE4,
        PublicRoad,
        ServiceRoad,
        Vehicle,
        AVAILABLE2,
        AVAILABLE3,
        GenericSpriteObject,
        FuelTankTrailer,
        ProgressBar,
        SpeechBubble,
        InteractionEffect,
        EarthPatch,
        UI
    }

    /// <summary>
    /// Lowercase names as they stand; horizontal is 0 and the default.
    /// </summary>
    public enum ObjectRotation
    {
        horizontal,
        vertical
    }

    /// <summary>
    /// None is last at 4, so an unset field reads as Structure.
    /// </summary>
    public enum ObjectType
    {
        Structure,
        Item,
        Zone,
        Room,
        None
    }

    /// <summary>
    /// Working is 0 and the default engine state.
    /// </summary>
    public enum EngineState
    {
        Working,
        Broken,
        OnFire,
        Totaled,
        Afterburner
    }

    /// <summary>
    /// None is 0 and the default.
    /// </summary>
    public enum EscalatorDirection
    {
        None,
        Up,
        Down,
    }

    /// <summary>
    /// Vehicle is 0 and the default.
    /// </summary>
    public enum TrailerConnectionType
    {
        Vehicle,
        Trailer
    }

    /// <summary>
    /// Three members, 0 to 2, with Other last; separate from OperationSystemType below, which has
    /// four.
    /// </summary>
    public enum OperatingSystem
    {
        Windows,
        MacOS,
        Other
    }

    /// <summary>
    /// Four members, 0 to 3; values do not line up with OperatingSystem beyond the first.
    /// </summary>
    public enum OperationSystemType
    {
        Windows,
        Windows86x,
        macOS,
        macOS86x
    }

    /// <summary>
    /// None is last at 4, so an unset operator reads as Add.
    /// </summary>
    public enum OperatorType
    {
        Add,
        Subtract,
        Multiply,
        Divide,
        None
    }

    /// <summary>
    /// Forward is 0 and the default.
    /// </summary>
    public enum PathDirection
    {
        Forward,
        Backward,
    }

    /// <summary>
    /// SameArea is 0 and the default; FullSearch is 2.
    /// </summary>
    public enum PathFindingType
    {
        SameArea,
        AdjacentArea,
        FullSearch
    }

    /// <summary>
    /// Economy is 0 and the default.
    /// </summary>
    public enum PerformanceReportType
    {
        Economy,
        Operations,
    }

    /// <summary>
    /// CheckIn is 0 and the default; Happy, Neutral, Angry and Stressed take 25–28 among the
    /// activities, and Secure closes at 31.
    /// </summary>
    public enum PersonActivity
    {
        CheckIn,
        SelfCheckIn,
        BagDrop,
        SecurityCheckpoint,
        PassportCheckpoint,
        ReliefSelf,
        InformSelf,
        Snack,
        Trash,
        Eat,
        Rest,
        Shop,
        AirlineLounge,
        StaffRoom,
        Work,
        RemoteTransfer,
        BoardAircraft,
        SecurityExit,
        BaggageClaim,
        Bus,
        PersonCar,
        Taxi,
        ParkingLot,
        Subway,
        PathIssue,
        Happy,
        Neutral,
        Angry,
        Stressed,
        Repair,
        Heal,
        Secure
    }

    /// <summary>
    /// Idle is 0 and the default.
    /// </summary>
    public enum PersonAminations
    {
        Idle,
        SitDown,
        StandUp,
        SitDownIdle,
        WorkComputer,
        WalkHoldBoth,
        WalkHoldRight,
        WalkHoldLeft,
        Walk,
        Something,
        SitDownToWork
    };

    /// <summary>
    /// Four needs numbered 0 to 3, Bladder first.
    /// </summary>
    public enum PersonNeed
    {
        Bladder,
        Hunger,
        Energy,
        Fun
    }

    /// <summary>
    /// Any is 0, so an unset field matches any person type.
    /// </summary>
    public enum PersonType
    {
        Any,
        Passenger,
        Employee
    }

    /// <summary>
    /// Any is 0 and the default class.
    /// </summary>
    public enum PersonWealthClass
    {
        Any,
        Low,
        High
    }

    /// <summary>
    /// NonDragable is 0 and the default.
    /// </summary>
    public enum PlacementType
    {
        NonDragable,
        LineDragable,
        SquareDragable
    }

    /// <summary>
    /// None sits at 12 in the middle of the list, so the default is TerminalObjects.
    /// </summary>
    public enum PlaceablePanelType
    {
        TerminalObjects,
        AircraftInfrastructure,
        InfrastructureAndTransportation,
        ConveyorBeltSystem,
        Staff,
        Desks,
        Security,
        Bathroom,
        ShopRoom,
        Seating,
        Decoration,
        Other,
        None,
        FoodRoom,
        Templates,
        AirlineLounge,
        ZonesAndRooms
    }

    /// <summary>
    /// Enter is 0 and the default.
    /// </summary>
    public enum PointerInvokerType
    {
        Enter,
        Down,
        Up,
        Click,
        Exit
    }

    /// <summary>
    /// Top, Right, Bottom, Left run clockwise as 0–3, with Center at 4.
    /// </summary>
    public enum PositionInText
    {
        Top,
        Right,
        Bottom,
        Left,
        Center
    }

    /// <summary>
    /// None is 0 and the default; Ash is last at 6.
    /// </summary>
    public enum PrecipitationType
    {
        None,
        Fog,
        Rain,
        Hail,
        Sleet,
        Snow,
        Ash
    }

    /// <summary>
    /// Twenty-four products numbered 0 to 23 with no none member, so an unset field holds the first
    /// product.
    /// </summary>
    public enum ProcureableProductType
    {
        SmallOldAvgas100LLFuelTruck,
        SmallOldJetA1FuelTruck,
        SmallModernAvgas100LLFuelTruck,
        SmallModernJetA1FuelTruck,
        OldAvgas100LLFuelTrailerTruck,
        OldJetA1FuelTrailerTruck,
        ModernAvgas100LLFuelTailerTruck,
        ModernJetA1FuelTrailerTruck,
        SmallServiceTruckRoofless,
        LargeServiceTruckRoofless,
        LargeServiceTruckRoof,
        BeltLoaderTruck,
        LargeBeltLoaderTruck,
        PushbackTruck,
        LargePushbackTruck,
        StairTruck,
        AirsideShuttleBus,
        ServiceCar,
        CateringTruck,
        AircraftCabinCleaningTruck,
        DeicingTruck,
        AirportPoliceCar,
        Ambulance,
        FireTruck
    }

    /// <summary>
    /// Explicit values that are not evenly spaced: Low 0, Medium 1441, High 7201. A cast yields
    /// these numbers, and comparisons keep Low &lt; Medium &lt; High.
    /// </summary>
    public enum ProjectEffort
    {
        Low = 0,
        Medium = 1441,
        High = 7201
    }

    /// <summary>
    /// None is 0 and the default group.
    /// </summary>
    public enum ProjectGroup
    {
        None,
        AircraftsAndPassengers,
        Fuel,
        Baggage,
        Franchise,
        StaticGroupOne,
        StaticGroupTwo,
        StaticGroupThree,
        Repeatable,
        Management,
        Helicopters
    }

    /// <summary>
    /// The first member is 0 and thus the default.
    /// </summary>
    public enum PublishingPlatformType
    {
        Steam,
        GOG,
        EpicGames
    }

    /// <summary>
    /// The explicit values 0–2 equal implicit numbering; Low is the default.
    /// </summary>
    public enum QualityType
    {
        Low = 0,
        Medium = 1,
        High = 2
    }

    /// <summary>
    /// Nearest is 0 and the default; NearestAvailable is a separate value at 7.
    /// </summary>
    public enum QueueableObjectPreferenceType
    {
        Nearest,
        LeastOccupied,
        MostOccupied,
        Cyclic,
        Random,
        Inverted,
        Preference,
        NearestAvailable
    }

    /// <summary>
    /// Placement is 0 and the default.
    /// </summary>
    public enum QueueMode
    {
        Placement,
        Projection
    }

    /// <summary>
    /// Static is 0 and the default.
    /// </summary>
    public enum QueueType
    {
        Static,
        Dynamic
    }

    /// <summary>
    /// None is 0 and the default.
    /// </summary>
    public enum RatingEvaluationType
    {
        None,
        RunwayUsage,
        StandParking,
        PassengerHandling,
        BaggageHandling,
        Avgas100LL,
        JetA1,
        CateringMeal,
        AircraftCabinCleaning,
        DeicingFluid,
        BathroomEntrance,
        ShortTermParking,
        LongTermParking,
        GATimeDelayed,
        AirlineTimeDelayed,
        PassengerAircraftDelayed,
        PassengerBaggageDelayed,
        DistanceWalked,
        TimeQueued,
        SnackPrice,
        HangarAircraftRepair
    }

    /// <summary>
    /// AverageAirportRating is 0. Several names here, such as CurrentGARating, also appear in
    /// StatisticType at other numbers, so a cast between those enums changes the member.
    /// </summary>
    public enum RatingType
    {
        AverageAirportRating,
        CurrentAirportRating,
        AverageGARating,
        CurrentGARating,
        GAInfraQualityRating,
        GAInfraCostRating,
        GAServicesOfferedRating,
        GAGoodsCostRating,
        GAArrivalTimeRating,
        GADepartureTimeRating,
        AverageAirlineRating,
        CurrentAirlineRating,
        AirlineInfraQualityRating,
        AirlineInfraCostRating,
        AirlineServicesOfferedRating,
        AirlineGoodsCostRating,
        AirlineArrivalTimeRating,
        AirlineDepartureTimeRating,
        AirlineBaggageLoadedRating,
        AirlineBaggageUnloadedRating,
        AveragePassengerRating,
        CurrentPassengerRating,
        PassengerQualityRating,
        PassengerCleanlinessRating,
        PassengerCostRating,
        PassengerAmenitiesAvailableRating,
        PassengerStaffTreatmentRating,
        PassengerTimeSpentRating,
        PassengerDelaysRating,
        PassengerDistanceWalkedRating,
        AverageSecurityRating,
        CurrentSecurityRating,
        OperationalSafetyRating,
        SecurityStaffSkillRating,
        CargoScannedSecurityTierIRating,
        CargoScannedSecurityTierIIRating,
        CargoScannedSecurityTierIIIRating,
        CargoCorrectlyDestroyedRating,
    }

    /// <summary>
    /// PublicRoad 0, ServiceRoad 1, Both 2, Unspecified 3, OneWay 4; an unset field reads as
    /// PublicRoad.
    /// </summary>
    public enum RoadType
    {
        PublicRoad,
        ServiceRoad,
        Both,
        Unspecified,
        OneWay
    }

    /// <summary>
    /// None sits at 5 and AVAILABLE1 at 7, so an unset field reads as StaffRoom.
    /// </summary>
    public enum RoomType
    {
        StaffRoom,
        AirlineLounge,
        Bathroom,
        FoodRoom,
        ShopRoom,
        None,
        BaggageClaimArea,
        AVAILABLE1,
        AmenityRoom,
        InternationalRoom
    }

    /// <summary>
    /// End is 0 and the default.
    /// </summary>
    public enum RunwayPieceType
    {
        End,
        Middle
    }

    /// <summary>
    /// Arrival 0, Departure 1, Cross 2; the first two match TravelDirection by number.
    /// </summary>
    public enum RunwayRequest
    {
        Arrival,
        Departure,
        Cross
    }

    /// <summary>
    /// Spring 0 to Winter 3 in calendar order; (value + 1) % 4 gives the next season, e.g. Winter 3
    /// → Spring 0.
    /// </summary>
    public enum Season
    {
        Spring,
        Summer,
        Autumn,
        Winter
    }

    /// <summary>
    /// Circle is 0 and the default.
    /// </summary>
    public enum SelectionImage
    {
        Circle,
        Square
    }

    /// <summary>
    /// NoService is 0 and the default, then the phases in list order up to Pushback at 4.
    /// </summary>
    public enum ServicePhase
    {
        NoService,
        Deboarding,
        Refueling,
        Boarding,
        Pushback
    }

    /// <summary>
    /// Thirty-two members; None is last at 31, so an unset field reads as MoveToCheckPoint.
    /// TransportationVehicleAction shares several names under other numbers, e.g. MoveToCheckPoint
    /// is 0 here and 8 there.
    /// </summary>
    public enum ServiceVehicleAction
    {
        MoveToCheckPoint,
        PassCheckPoint,
        MoveToParkingObject,
        ParkAtParkingObject,
        WaitAtParkingObjectForExit,
        ExitParkingObject,
        MoveToJobTaskObject,
        ParkAtJobTaskObject,
        PerformJobTask,
        ExitJobTaskObject,
        MoveToRoamingPosition,
        MoveToWorldExit,
        MoveToGoodsDepot,
        WaitAtGoodsDepot,
        ParkAtGoodsDepot,
        WaitForGoodsDepotInteractionCompletion,
        ExitGoodsDepot,
        MoveToBaggageBay,
        WaitForBaggageBayOccupancy,
        ParkAtBaggageBay,
        WaitForBaggageBayTransitCompletion,
        ExitBaggageBay,
        BoardPersonsAtStand,
        MoveToTransitStructure,
        WaitForTransitStructureOccupation,
        ParkAtTransitStructure,
        DeboardPersonsAtTransitStructure,
        BoardPersonsAtTransitStructure,
        ExitTransitStructure,
        DeboardPersonsAtStand,
        WaitAtParkingObjectForEntry,
        None,
    }

    /// <summary>
    /// Idling is 0 and the default, with None at 1.
    /// </summary>
    public enum ServiceVehicleActivity
    {
        Idling,
        None,
        GoingToAirport,
        GoingToParkingObject,
        PerformingJobTask,
        InteractingWithGoodsDepot,
        Roaming,
        LeavingAirport,
        DeboardOnboardPersons,
        Test
    }

    /// <summary>
    /// None is last at 3, so an unset mode reads as Variation.
    /// </summary>
    public enum ShadowRenderingMode
    {
        Variation,
        Base,
        Specific,
        None
    }

    /// <summary>
    /// MoneySlider is 0 and the default.
    /// </summary>
    public enum SliderType
    {
        MoneySlider,
        TimeSlider
    }

    /// <summary>
    /// Percent is 0 and the default; AltPercent is 2.
    /// </summary>
    public enum SliderValueType
    {
        Percent,
        Integer,
        AltPercent
    }

    /// <summary>
    /// Values are explicit and not in declaration order: AdvanceRunwayLights (57) through
    /// EmergencyUnits (64) come before BaggageHandling (20), and Enum.GetValues lists by value, not
    /// by line. C# accepts two members with the same number, so a repeated value would compile and
    /// make both names equal. None is 0 and the default.
    /// </summary>
    public enum SpecificProjectType
    {
        None = 0,
        JetA1Fuel = 1,
        MediumFuelDepot = 2,
        FuelTanks = 3,
        MaverickFuelTrucks = 4,
        FjordTrailerTrucks = 5,
        MaverickTrailerTrucks = 6,
        CommercialLicense = 7,
        NightFlights = 8,
        FloorConstructionPermit = 9,
        ExtendedCommercialLicense = 10,
        MediumAircraft = 11,
        RemoteStand = 12,
        SubwayPermit = 13,
        Cleaning = 14,
        Catering = 15,
        Deicing = 16,
        UltimateCommercialLicense = 17,
        LargeAircraft = 18,
        BeltLoader = 19,
        AdvanceRunwayLights = 57,
        LargePushbackTruck = 58,
        LargeBeltLoader = 59,
        MultipleTerminals = 63,
        EmergencyUnits = 64,

        BaggageHandling = 20,
        BaggageSecurityOne = 21,
        BaggageSecurityTwo = 22,
        BaggageSecurityThree = 23,
        TiltTray = 24,
        HighSpeedConveyorBelts = 25,

        FranchiseShops = 26,
        QualityBrandShops = 27,
        LuxuryBrandShops = 28,
        FranchiseRestaurants = 29,
        QualityKitchenRestaurants = 30,
        GourmetRestaurants = 31,

        UnlockStaticsOne = 32,
        UnlockStaticsTwo = 33,
        UnlockStaticsThree = 34,
        UnlockProjectTwo = 35,
        UnlockProjectThree = 36,

        TheArtist = 37,
        TheArchitect = 38,
        LandExpansionOne = 39,
        LandExpansionTwo = 40,
        LandExpansionThree = 41,

        StructuralEngineering = 55,

        StructuralEngineeringTwo = 56,
        ProactiveMaintenance = 60,
        Automation = 61,
        SelfDrivingVehicles = 62,

        UpkeepReduction = 42,
        SalaryReduction = 43,
        RepairReduction = 44,
        ConstructionSpeed = 45,

        ProjectTimeReduction = 46,
        PaxSatisfactionBoost = 47,
        ProductivityBoost = 48,
        Marketing = 49,

        AirlineRelations = 50,
        SecurityAlert = 51,
        SupplierDiscount = 52,
        UnionRelations = 53,
        RepeatOne = 54,
        ProcurementAlwaysHide = 99,
        All = 100,
        AOTYWinner = 101,
        SmallHelicopters = 150,
        MediumHelicopters = 151,
    }

    /// <summary>
    /// StaffZone is 0 and the default, None is 3, and RestrictedZone is 4 here but 3 in
    /// GenericZoneType.
    /// </summary>
    public enum SpecificZoneType
    {
        StaffZone,
        PriorityZone,
        AVAILABLE,
        None,
        RestrictedZone,
        InternationalZone,
        BelowExtension
    }

    /// <summary>
    /// The comments and regions only group members; numbering runs on across them, so
    /// FlightsHandling is 17 after ObjectsDemolished 16.
    /// </summary>
    public enum StatisticType
    {
        // General/CEO
        TotalIncomeEarned,
        TotalExpensesLost,

        // Operations/Flights
        TotalFlightsHandled,
        TotalGAFlightsHandled,
        TotalCommercialFlightsHandled,

        TotalPassengersHandled,
        TotalBaggageHandled,

        //Staff
        TotalEmployeesHired,

        // Vehicles bought
        TotalVehiclesBought,

        // Construction
        ObjectsToBuild,
        ObjectsBuilt,
        StructuresToBuild,
        StructuresBuilt,
        ItemsToBuild,
        ItemsBuilt,
        ObjectsToDemolish,
        ObjectsDemolished,

        #region Flights

        FlightsHandling,
        FlightsHandled,
        GAFlightsHandling,
        GAFlightsHandled,
        CommercialFlightsHandling,
        CommercialFlightsHandled,

        SmallAircraftArriving,
        MediumAircraftArriving,
        LargeAircraftArriving,

        SmallAircraftAtAirport,
        MediumAircraftAtAirport,
        LargeAircraftAtAirport,

        SmallAircraftDeparting,
        MediumAircraftDeparting,
        LargeAircraftDeparting,

        SmallAircraftHandled,
        MediumAircrafHandled,
        LargeAircraftHandled,

        AircraftRefueled,
        AircraftCatered,
        AircraftCleaned,
        AircraftDeiced,
        #endregion

        #region Passenger

        PassengersAtAirport,
        PassengersHandled,
        PassengerTransactionsMade,

        #endregion

        #region Baggage

        BaggageInConveyorBeltSystem,
        BaggageHandled,
        BaggageCorrectlyScanned,
        BaggageIncorrectlyScanned,
        BaggageCorrectlyDestroyed,
        BaggageIncorrectlyDestroyed,

        #endregion

        #region Staff and Vehicles

        EmployeesAtAirport,
        VehiclesAtAirport,

        AvailableEmployeeJobTasks,
        AvailableVehicleJobTasks,
        ExecutedEmployeeJobTasks,
        ExecutedVehicleJobTasks,

        AverageEmployeeProductivity,
        AverageEmployeeSkill,

        #endregion

        #region Incidents

        OngoingATCIncidents,
        OngoingOtherIncidents,
        OccurredATCIncidents,
        OccurredOtherIncidents,

        #endregion

        #region Reputation

        CurrentGARating,
        AverageGARating,
        CurrentAirlineRating,
        AverageAirlineRating,
        CurrentPassengerRating,
        AveragePassengerRating,
        CurrentSecurityRating,
        AverageSecurityRating,
        CurrentAirportRating,
        AverageAirportRating,

        #endregion

        #region Record Ratings

        HighestAverageGARating,
        HighestAverageAirlineRating,
        HighestAveragePassengerRating,
        HighestAverageSecurityRating,
        HighestAverageAirportRating,

        #endregion

        #region Economy

        Income,
        Expenses,
        Balance,
        CurrentBalance

        #endregion
    }

    /// <summary>
    /// Passenger is 0 and the default.
    /// </summary>
    public enum StatisticDataType
    {
        Passenger,
        Employee,
        ConveyorBeltSystem,
        Vehicle,
        Aircraft,
        Economy,
        Incident,
        Construction,
        Rating
    }

    /// <summary>
    /// Road is 0 and the default; AllStandTypes is one value at the end, not a union of the stand
    /// members.
    /// </summary>
    public enum StructureType
    {
        Road,
        Taxiway,
        Runway,
        AircraftStand,
        TerminalFoundation,
        TerminalWall,
        HardFloor,
        FuelDepot,
        BusStop,
        SideWalk,
        PAPI,
        Tarmac,
        WeatherStation,
        WorldEntranceTunnel,
        Pond,
        VehicleDepot,
        RoadTunnel,
        RoadCheckPoint,
        ATCTower,
        RunwayExtension,
        Crosswalk,
        CarStop,
        AttachableFuelTank,
        ContractorTransferSite,
        Vegetation,
        DeliverySite,
        Fence,
        TaxiwayNode,
        StreetLight,
        SubwayEntrance,
        AirsideShuttleBusStop,
        RunwayEntrance,
        ServiceCarStop,
        ServiceVehicleParkingLot,
        FloodLight,
        CateringDepot,
        AircraftDeicingStand,
        DeicingFluidDepot,
        WasteDepot,
        TaxiStop,
        AirportDecoration,
        SoftFloor,
        PersonCarParkingLot,
        TiledFloor,
        WoodFloor,
        FlowerBed,
        AircraftHangar,
        AirportPoliceStation,
        EmergencyResponseStation,

        BirdStrikePrevention,
        RadarTower,
        Windsock,
        HelicopterStand,
        AllStandTypes
    }

    /// <summary>
    /// Plain is 0 and the default.
    /// </summary>
    public enum TaxiwayBuilderType
    {
        Plain,
        StraightEdge,
        CornerEdge,
        TurnEdge
    }

    /// <summary>
    /// Slow 0, Normal 1, Fast 2.
    /// </summary>
    public enum Tempo
    {
        Slow,
        Normal,
        Fast
    }

    /// <summary>
    /// Small 0, Medium 1, Large 2.
    /// </summary>
    public enum ThreeStepScale
    {
        Small,
        Medium,
        Large
    }

    /// <summary>
    /// None is last at 12, so an unset tile reads as Floor.
    /// </summary>
    public enum TileType
    {
        Floor,
        SecureZone,
        InternationalZone,
        StaffZone,
        Wall,
        Taxiway,
        Sidewalk,
        Tarmac,
        FlowerBed,
        TerminalZone,
        Fence,
        Pond,
        None
    }

    /// <summary>
    /// Pause is 0 and the default; Normal, Double and Triple are 1, 2 and 3.
    /// </summary>
    public enum TimeState
    {
        Pause,
        Normal,
        Double,
        Triple
    }

    /// <summary>
    /// Second 0 to Year 4 are followed by Quarter 5, FiveMinute 6 and HalfHour 7, so by value
    /// FiveMinute &gt; Year and comparing members does not compare durations.
    /// </summary>
    public enum TimeUnit
    {
        Second,
        Minute,
        Hour,
        Day,
        Year,
        Quarter,
        FiveMinute,
        HalfHour
    }

    /// <summary>
    /// None is last at 5, so an unset tool reads as Clipboard.
    /// </summary>
    public enum ToolType
    {
        Clipboard,
        Hammer,
        Broom,
        Wrench,
        Computer,
        None
    }

    /// <summary>
    /// Unspecified is 0 and the default.
    /// </summary>
    public enum TrailerType
    {
        Unspecified,
        BaggageCart,
        FuelTank,
        ULDCart
    }

    /// <summary>
    /// Unspecified is last at 3, so an unset target reads as BaggageBay.
    /// </summary>
    public enum TransportableAssetTargetObjectType
    {
        BaggageBay,
        BaggageWarehouse,
        BaggageClaimArea,
        Unspecified
    }

    /// <summary>
    /// None is 0 and the default.
    /// </summary>
    public enum TransportableAssetAction
    {
        None,
        PassThroughXRay,
        EnterConveyorBeltSystem,
        HoldForConveyorBeltSystemEntry,
        PassThroughConveyorBeltSystem,
        PlotPathToWaitObject,
        Wait,
        PlotPathToBaggageBay,
        GetAvailableBaggageBayParkingPath,
        ParkAtBaggageBay,
        PlotPathToBaggageClaimArea,
        WaitForClaim,
        BeingHandled,
        BeingTransported,
        UnParkAtBaggageBay,
        OnBeltLoaderToAircraft,
        OnBeltLoaderFromAircraft
    }

    /// <summary>
    /// The semicolon after the closing brace is allowed and changes nothing; MoveToTransitStructure
    /// is 0 and the default.
    /// </summary>
    public enum TransportationVehicleAction
    {
        MoveToTransitStructure,
        WaitAtTransitStructure,
        ParkAtTransitStructure,
        UnloadShippment,
        LoadShippment,
        ExitTransitStructure,
        MoveToRoamingPosition,
        MoveToWorldExit,
        MoveToCheckPoint,
        PassCheckPoint,
        MoveToParkingObject,
        WaitAtParkingObjectForEntry,
        ParkAtParkingObject,
        WaitAtParkingObjectForExit,
        ExitParkingObject,
    };

    /// <summary>
    /// The explicit values 0–5 equal implicit numbering.
    /// </summary>
    public enum TransportationVehicleActivity
    {
        Empty = 0,
        Test = 1,
        GoingToAirport = 2,
        ParkingAtAirport = 3,
        Roam = 4,
        LeaveAirport = 5,
    };

    /// <summary>
    /// None is 0 and the default.
    /// </summary>
    public enum TransitionType
    {
        None,
        Walk,
        Move,
        Teleport
    }

    /// <summary>
    /// Loading is 0 and the default.
    /// </summary>
    public enum TransitDirection
    {
        Loading,
        Unloading
    }

    /// <summary>
    /// Escalator is 0 and the default.
    /// </summary>
    public enum TransitionItemType
    {
        Escalator,
        Stair,
        SecurityCheckpoint,
        Stand,
        Elevator,
        Walkalator
    }

    /// <summary>
    /// Arrival 0, Departure 1, Unspecified 2, so an unset field reads as Arrival.
    /// </summary>
    public enum TravelDirection
    {
        Arrival,
        Departure,
        Unspecified
    }

    /// <summary>
    /// TwoWay is 0 and the default.
    /// </summary>
    public enum TravelDirectionRule
    {
        TwoWay,
        OneWay
    }

    /// <summary>
    /// None is last at 3, so an unset branch reads as SmallAirfield.
    /// </summary>
    public enum TutorialBranchType
    {
        SmallAirfield,
        RegionalAirport,
        InternationalAirport,
        None
    }

    /// <summary>
    /// Metric is 0 and the default.
    /// </summary>
    public enum UnitSystem
    {
        Metric,
        Imperial
    }

    /// <summary>
    /// ConveyorBeltSystem is 0 and the default.
    /// </summary>
    public enum UpgradeCategories
    {
        ConveyorBeltSystem,
        ShopUpgrade,
        FoodUpgrade,
        Avgas100LLFuelServiceUpgrade,
        JetA1FuelServiceUpgrade,
        NightFlights,
        AdvancedConveyorBeltSystemPaths,
        TierOneSecureConveyorBeltSystem,
        TierTwoSecureConveyorBeltSystem,
        TierThreeSecureConveyorBeltSystem,
        MindReader,
        BaggageBay
    }

    /// <summary>
    /// Positive is 0 and the default.
    /// </summary>
    public enum ValueCharge
    {
        Positive,
        Negative,
        Both
    }

    /// <summary>
    /// Any is 0, so an unset filter matches every class.
    /// </summary>
    public enum VehicleClassType
    {
        Any,
        PersonCars,
        Buses,
        ServiceVehicles
    }

    /// <summary>
    /// No Flags attribute and consecutive values, so FrontDoors (10) to AllDoors (13) and
    /// RandomAccessDoor are single values, not unions; RightFrontDoor | LeftFrontDoor is 0 | 1 = 1,
    /// plain LeftFrontDoor.
    /// </summary>
    public enum VehicleDoorType
    {
        RightFrontDoor,
        LeftFrontDoor,
        RightRearDoor,
        LeftRearDoor,
        PrimaryCargoDoor,
        SecondaryCargoDoor,
        DriverDoor,
        PassengerDoorFront,
        PassengerDoorRearRight,
        PassengerDoorRearLeft,
        FrontDoors,
        RearDoors,
        CargoDoors,
        AllDoors,
        PrimaryAccessDoor,
        SecondaryAccessDoor,
        ThirdAccessDoor,
        RandomAccessDoor,
        PrimaryGalleyDoor,
        SecondaryGalleyDoor,
        PrimaryCabinCleaningDoor,
        SecondaryCabinCleaningDoor,
        PrimarySepticTankAccessDoor,
        SecondarySepticTankAccessDoor
    }

    /// <summary>
    /// Emergency is 0 and the default.
    /// </summary>
    public enum VehicleFilter
    {
        Emergency,
        Baggage,
        Transit,
        Aircraft,
        Fuel
    }

    /// <summary>
    /// Unspecified is 0 and the default; ExtinguishFire to ConductSecurityPatrol take 17–20.
    /// </summary>
    public enum VehicleJobTaskType
    {
        Unspecified,
        RefuelAircraft,
        LoadAircraftCargo,
        UnloadAircraftCargo,
        TransferAircraftCargo,
        PushbackAircraft,
        AircraftStairAccess,
        RemoteDeboardAircraft,
        RemoteBoardAircraft,
        RampAgentToStandTransfer,
        RampAgentFromStandTransfer,
        CaterAircraft,
        DeiceAircraft,
        CleanAircraftCabin,
        EmptyAircraftSepticTank,
        PushbackLargeAircraft,
        TransferLargeAircraftCargo,
        ExtinguishFire,
        HandleSecurityEmergency,
        HandleMedicalEmergency,
        ConductSecurityPatrol
    }

    /// <summary>
    /// AnyNonJobTask is 0 and the default.
    /// </summary>
    public enum VehicleParkingObjectType
    {
        AnyNonJobTask,
        ServiceVehicleParkingLot,
        VehicleDepot,
        AircraftStand,
        GeneircJobTaskObject,
        PersonCarParkingLot,
        SecurityObject,
        EmergencyResponseObject
    }

    /// <summary>
    /// None is 0 and the default.
    /// </summary>
    public enum VehicleProblem
    {
        None,
        DependencyObjectLost,
        PathIssue,
        WronglyPositionedJobTaskObject,
        WronglyPositionedBaggageBay,
        WronglyPositionedTransitStructure
    }

    /// <summary>
    /// Chassie is 0 and the default; names as they stand.
    /// </summary>
    public enum VehicleSpriteType
    {
        Chassie,
        Windowws
    }

    /// <summary>
    /// Unspecified is 0 and the default.
    /// </summary>
    public enum VehicleSubType
    {
        Unspecified,
        Trailer,
        HazardousHauler,
        Taxi
    }

    /// <summary>
    /// Unspecified is 0 and the default; AVAILABLE holds 3, and All is a single value at 16 in
    /// mid-list, not a combination.
    /// </summary>
    public enum VehicleType
    {
        Unspecified,
        PersonCar,
        Ambulance,
        AVAILABLE,
        Bus,
        ContractorShuttle,
        ServiceTruck,
        FuelTruck,
        FuelTruckAvgas100LL,
        FuelTruckJetA1,
        FluidSupplyTruck,
        BeltLoaderTruck,
        AirportPoliceCar,
        DeliveryTruck,
        Subway,
        Aircraft,
        All,
        PushbackTruck,
        StairTruck,
        AirsideShuttleBus,
        ServiceCar,
        MiniBus,
        CateringTruck,
        FireTruck,
        DeicingTruck,
        AircraftCabinCleaningTruck,
        LargePushbackTruck,
        LargeBeltLoaderTruck,
        CargoLoader,
        CargoTruck,
        DryBulkTruck,
        WaterTruck,
        EquipmentManagementVehicle,
        ThirdPartyToEquipmentManagementVehicle,
        LostAndFoundVan
    }

    /// <summary>
    /// Average is 0 and the default.
    /// </summary>
    public enum WeatherCondition
    {
        Average,
        Clear,
        Clouds,
        Warm,
        Cold,
        Fog,
        Rain,
        Snow
    }

    /// <summary>
    /// Clear is 0 and the default. LightBreeze (14) to Hurricane (24) follow the Beaufort names for
    /// forces 2 to 12 in order, so for those eleven the value minus 12 gives the force.
    /// </summary>
    public enum WeatherState
    {
        Clear,
        Warm,
        Hot,
        ExtremelyHot,
        Cool,
        Cold,
        Freezing,
        Cloudy,
        Fog,
        SevereFog,
        Rain,
        Hail,
        Sleet,
        Snow,
        LightBreeze,
        GentleBreeze,
        ModerateBreeze,
        FreshBreeze,
        StrongBreeze,
        NearGale,
        Gale,
        StrongGale,
        Storm,
        ViolentStorm,
        Hurricane,
        SevereHurricane,
        RainStorm,
        HailStorm,
        SleetStorm,
        SnowStorm,
        Blizzard,
        Ash
    }

    /// <summary>
    /// Monday 0 to Sunday 6, then Unspecified 7; System.DayOfWeek puts Sunday at 0, so a direct
    /// cast between the two shifts every day.
    /// </summary>
    public enum Weekday
    {
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday,
        Unspecified
    }

    /// <summary>
    /// None is 0 and the default.
    /// </summary>
    public enum WhiteCollarEmployeeType
    {
        None,
        Admin,
        Executive
    }

    /// <summary>
    /// Eight points clockwise from N 0; adding 4 modulo 8 gives the opposite point, e.g. SW (5) →
    /// NE (1).
    /// </summary>
    public enum WindDirection
    {
        N,
        NE,
        E,
        SE,
        S,
        SW,
        W,
        NW
    }

    /// <summary>
    /// Normal is 0 and the default.
    /// </summary>
    public enum WorldSize
    {
        Normal,
        Large
    }

    /// <summary>
    /// The member names repeat the enum names GenericZoneType and SpecificZoneType, but here they
    /// are values: ZoneType.GenericZoneType is 0, not the enum type.
    /// </summary>
    public enum ZoneType
    {
        GenericZoneType,
        SpecificZoneType
    }

    /// <summary>
    /// Grid steps as their cell counts, for (int) casts: a Quad tile snaps to 4 cells.
    /// </summary>
    public enum GridSize
    {
        Quad = 4
    }

    /// <summary>
    /// Distances handed to the vehicle controllers' CantProceedWithAction checks as maxDistance.
    /// None = 0 only checks that the object exists; S is the 40 units the other service vehicles
    /// pass for their stand.
    /// </summary>
    public static class PlaceableWithAccessSize
    {
        /// <summary>
        /// Consts are copied into each use at compile time, so code built against an older value
        /// keeps it until rebuilt.
        /// </summary>
        public const int None = 0;
        public const int S = 40;
    }
}
