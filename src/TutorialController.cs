using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialController : Singleton<TutorialController>, IObserverMinutesTime
{
    /// <summary>
    /// Signature shared by step conditions and tutorial completion checks. It must return without
    /// side effects that depend on call count, because it is invoked every minute and again from
    /// GetCurrentTutorialStep.
    /// </summary>
    public delegate bool CompletionCondition();

    /// <summary>
    /// The numeric order of these values is the play order. CompletePreviousBranches and
    /// StartNextTutorialStep both rely on it.
    /// </summary>
    public enum TutorialBranch
    {
        Introduction,
        SmallAirfield,
        RegionalAirport,
        InternationalAirport,
        Completed
    }

    public bool debug;

    public List<Tutorial> introductionTutorialSteps;

    public List<Tutorial> smallAirfieldTutorialBranch;

    public List<Tutorial> regionalAirportTutorialBranch;

    public List<Tutorial> internationalAirportTutorialBranch;

    public List<Tutorial> tutorialCompletedBranch;

    public TutorialBranch currentBranchType;
    public int currentIndex;

    private Dictionary<TutorialBranch, List<Tutorial>> allBranches;

    // Bool that is false if no introduction steps are completed (Then one is in the introduction phase)
    public bool IntroductionCompleted { get; set; }

    public int IntroductionSteps { get; private set; }

    // Bool to know if the tutorials have been initialized or not.
    public bool isInitialized;

    private List<IObserverTutorial> tutorialObservers;

    public bool hasContractorDropOffSite;

    // Airsite Tutorial One
    public bool hasPlacedRunway;
    public bool hasCommercialRunway;
    public bool hasTaxiwayFoundation;
    public bool hasRunwayEntry;
    public bool hasPlacedRunwayEntry;
    public bool hasTaxiwayPath;

    // Airsite Tutorial Two
    public bool hasPlacedDoor;
    public bool hasPlacedServiceRoad;
    public bool hasPlacedParkingObject;

    // Airsite Tutorial Three
    public bool hasPlant;
    public bool hasFloor;
    public bool hasStaffRoom;
    public bool hasStaffRoomWithPlacedDesk;
    public bool hasBuiltFence;
    public bool hasBuiltFenceGate;
    public bool hasOpenStandWhichAllowsGA;
    public bool hasOpenStandWhichAllowsCom;

    // Airsite Tutorial Four
    public bool hasPlacedSecurityCheckpoint;
    public bool hasPlacedSecureZoneExit;
    public bool hasBoardingDesk;
    public bool hasPlacedBusStop;
    public bool hasPlacedCarStop;
    public bool hasSidewalk;
    public bool hasPlacedTerminalFoundation;
    public bool canChangeHeatmapStatus;
    public bool hasOpenedHeatMaps;
    public bool hasShopRoomWithCounterAndShelves;
    public bool hasOpenShopRoom;
    public bool hasConnectedStand;
    public bool hasPlacedCheckInDesk;
    public bool hasCheckInDeskWithBaggageBayConnection;
    public bool hasSecureZone;

    // Airsite Tutorial Five
    public bool hasConnectedHangar;
    public bool hasBuiltBSPS;
    public bool hasDomesticActivatedBaggageClaimArea;
    public bool hasDomesticBaggageClaimAreaWithBaggageBayConnection;
    public bool hasDomesticBaggageClaimAreaWithConveyorBelt;

    // Airsite Tutorial Six
    public bool hasSmallConcreteOrAsphaltStand;
    public bool hasStandWithBaggageBayConnection;
    public bool hasInternationalBoardingDesk;
    public bool hasArrivalPassportCheckpoint;
    public bool hasDeparturePassportCheckpoint;
    public bool hasConnectedBaggageBay;
    public bool hasActivatedBaggageBay;
    public bool hasConveyorBelt;
    public bool hasGenericConveyorBeltScanner;
    public bool hasConveyorBeltCargoDestroyer;
    public bool hasMediumCheckInDesk;
    public bool hasBaggageBay;


    private int debugCounter = 0;

    private void Awake()
    {
        base.Awake();

        // introductionTutorialSteps is not recreated here. It must already be a non-null list, for
        // example one assigned by the serializer, before CreateIntroductionTutorialBranch adds to
        // it.
        smallAirfieldTutorialBranch = new List<Tutorial>();
        regionalAirportTutorialBranch = new List<Tutorial>();
        internationalAirportTutorialBranch = new List<Tutorial>();
        tutorialCompletedBranch = new List<Tutorial>();

        // Filled by CreateNewTutorials. Until then every lookup by branch fails and the getters
        // return null.
        allBranches = new Dictionary<TutorialBranch, List<Tutorial>>();

        tutorialObservers = new List<IObserverTutorial>();
    }

    /// <summary>
    /// Order matters: tutorials and branch lists must exist before saved progress is restored, and
    /// progress must be restored before the current tutorial's coroutine starts. isInitialized is
    /// set only after all three steps have run.
    /// </summary>
    public void InitializeTutorials()
    {
        CreateNewTutorials();

        // Subscribing to game time makes NotifyMinuteHasPassed check the completion condition once
        // per game minute.
        TimeController.Instance.Subscribe(this);

        RestoreTutorials();

        StartCurrentTutorial();

        isInitialized = true;
    }

    /// <summary>
    /// Calling this twice throws on the second call, because Dictionary.Add rejects the branch keys
    /// that are already present.
    /// </summary>
    public void CreateNewTutorials()
    {
        CreateTutorials();

        allBranches.Add(TutorialBranch.Introduction, introductionTutorialSteps);
        allBranches.Add(TutorialBranch.SmallAirfield, smallAirfieldTutorialBranch);
        allBranches.Add(TutorialBranch.RegionalAirport, regionalAirportTutorialBranch);
        allBranches.Add(TutorialBranch.InternationalAirport, internationalAirportTutorialBranch);
        allBranches.Add(TutorialBranch.Completed, tutorialCompletedBranch);

        // Saved progress is read from the airport data. A branch value that is not a key in
        // allBranches falls back to the start of SmallAirfield.
        currentBranchType = AirportController.Instance.AirportData.currentTutorialBranch;
        currentIndex = AirportController.Instance.AirportData.currentTutorialIndex;


        if(allBranches.TryGetValue(currentBranchType, out List<Tutorial> currentBranch))
        {
            // The clamp keeps a saved index that is past the end of a branch (for example, after
            // tutorials were removed) on the last tutorial of that branch.
            currentIndex = Utils.Clamp(currentIndex, 0, currentBranch.Count - 1);
        }
        else
        {
            currentBranchType = TutorialBranch.SmallAirfield;
            currentIndex = 0;
        }
    }

    /// <summary>
    /// Saved states are adjusted first, so CompletePreviousBranches marks branches against the
    /// final currentBranchType.
    /// </summary>
    private void RestoreTutorials()
    {
        RestoreOldStates();

        CompletePreviousBranches();
    }

    /// <summary>
    /// Runs only when the saved branch is Introduction. In that case the per-branch saved indices
    /// decide where to resume: a small airfield index at or past that branch's length moves to
    /// RegionalAirport. A regional index at or past its length then moves to InternationalAirport.
    /// The second check runs after the first and overrides it.
    /// </summary>
    private void RestoreOldStates()
    {
        if (currentBranchType != TutorialBranch.Introduction)
            return;

        if (AirportController.Instance.AirportData.currentSmallAirfieldTutorialIndex >= smallAirfieldTutorialBranch.Count)
        {
            currentBranchType = TutorialBranch.RegionalAirport;
            // The regional index is clamped into the branch. For example, with 7 regional
            // tutorials a saved 9 becomes 6.
            currentIndex = Utils.Clamp(AirportController.Instance.AirportData.currentRegionalAirportTutorialIndex, 0, regionalAirportTutorialBranch.Count - 1);
        }

        if (AirportController.Instance.AirportData.currentRegionalAirportTutorialIndex >= regionalAirportTutorialBranch.Count)
        {
            currentBranchType = TutorialBranch.InternationalAirport;
            currentIndex = Utils.Clamp(AirportController.Instance.AirportData.currentInternationalAirportTutorialIndex, 0, internationalAirportTutorialBranch.Count - 1);
        }


    }

    private void CompletePreviousBranches()
    {
        // Every branch whose enum value is below the current one is marked active and completed,
        // which relies on the enum order matching play order.
        for (int i = 0; i < (int)currentBranchType; i++)
        {
            if (allBranches.TryGetValue((TutorialBranch)i, out List<Tutorial> branch))
            {
                for (int j = 0; j < branch.Count; j++)
                {
                    branch[j].isActive = true;
                    branch[j].isCompleted = true;
                }
            }
        }
    }

    /// <summary>
    /// Resumes the current branch: tutorials before currentIndex are marked done, and the current
    /// one is activated and its scan coroutine is started.
    /// </summary>
    private void StartCurrentTutorial()
    {
        if (allBranches.TryGetValue(currentBranchType, out List<Tutorial> currentBranch))
        {
            currentIndex = Utils.Clamp(currentIndex, 0, currentBranch.Count - 1);
            for (int i = 0; i < currentIndex; i++)
            {
                currentBranch[i].isActive = true;
                currentBranch[i].isCompleted = true;
            }

            currentBranch[currentIndex].isActive = true;

            if (currentBranch[currentIndex].coroutine != null)
            {
                // The coroutine is the IEnumerator built once in CreateTutorials, so one iterator
                // instance belongs to each tutorial for the lifetime of this controller.
                StartCoroutine(currentBranch[currentIndex].coroutine);
            }
        }
    }

    #region Tutorial Definitions

    /// <summary>
    /// All five branches are built in play order. The city and player name are read before any
    /// branch is built.
    /// </summary>
    private void CreateTutorials()
    {
        string cityname = GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.city.cityName;
        string playerFullName = GameDataController.GetUpdatedPlayerSessionProfileData().PlayerFullName;

        CreateIntroductionTutorialBranch();
        CreateSmallAirfieldTutorialBranch(cityname, playerFullName);
        CreateRegionalAirportTutorialBranch();
        CreateInternationalAirportTutorialBranch();
        CreateTutorialCompletedBranch();
    }

    /// <summary>
    /// Driven by TimeController once per game minute after InitializeTutorials subscribes. Each
    /// call checks the current tutorial and advances at most one tutorial.
    /// </summary>
    public void NotifyMinuteHasPassed()
    {
        TryMoveToNextTutorial(false);
    }

    private void CreateIntroductionTutorialBranch()
    {
        Tutorial introduction = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.0"), // "Welcome to AirportSim. Aliquam sapien est, luctus vel tincidunt vitae, fringilla consequat sapien. Pellentesque maximus felis sed velit blandit, quis vestibulum justo ornare. Nullam efficitur sed est non euismod. Quisque fermentum rhoncus nibh, sed tristique tellus faucibus ornare. Pellentesque tempus lacus turpis, vitae consequat purus vestibulum et. Vestibulum eu semper ligula, finibus blandit est. Maecenas justo ipsum, pulvinar placerat condimentum eget, tristique vel neque.",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.145"), // "Introduction into AirportSim",
            new string[] { " " },
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.3"), // "Success in ATC will result in more planes arriving at your airport and increased contact with neighbours. It also increases the rating you have with your neighbours.",
                    new CompletionCondition(CompletionConditions.NeverCompleted)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.4"), // "If you fail to provide ATC services when called upon your rating will lower and you may even be fined.",
                    new CompletionCondition(CompletionConditions.NeverCompleted)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValueVariables("TutorialController.cs.key.5", new[]{GameSettingManager.ToggleManagementPanel.ToString()}), // Click [" + GameSettingManager.ToggleManagementPanel + "] to open or close the management panel.",
                    new CompletionCondition(CompletionConditions.NeverCompleted)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.7"), // "Press the dollar sign to see your current economy status and quick menu button for loans and other economic actions.",
                    new CompletionCondition(CompletionConditions.NeverCompleted)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.8"), // "Planes expect to be handled by ground staff and service vehicles when landing. Make sure to build enough infrastructure to keep them happy.",
                    new CompletionCondition(CompletionConditions.NeverCompleted)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.1"), // "Airports have very specific construction requirements. Use the maps to place the correct structures in their correct locations.",
                    new CompletionCondition(CompletionConditions.NeverCompleted)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValueVariables("TutorialController.cs.key.9", new[]{GameSettingManager.ToggleManagementPanel.ToString()}), // Click [" + GameSettingManager.ToggleManagementPanel + "] to open or close the management panel.",
                    new CompletionCondition(CompletionConditions.NeverCompleted)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValueVariables("TutorialController.cs.key.11", new[]{GameSettingManager.ToggleFlightPlanner.ToString()}), // Press [" + GameSettingManager.ToggleFlightPlanner +"] to plan flight path, takeoff and landing with airplanes.",
                    new CompletionCondition(CompletionConditions.NeverCompleted)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValueVariables("TutorialController.cs.key.13", new[]{GameSettingManager.ToggleFrontTutorialPanel.ToString()}), // Press [" + GameSettingManager.ToggleFrontTutorialPanel + "] to expand and collapse this tutorial panel.",
                    new CompletionCondition(CompletionConditions.NeverCompleted))

            },
            new Sprite[] { },
            new string[] { "" },
            new CompletionCondition(CompletionConditions.IntroductionCompleted),
            null,
            CompleteIntroduction);

        introductionTutorialSteps.Add(introduction);

        // Holds the number of introduction steps, here 9, which TryGetIntroductionText uses as its
        // upper bound.
        IntroductionSteps = introduction.tutorialSteps.Length;
    }

    private void CreateSmallAirfieldTutorialBranch(string city, string playerFullName)
    {
        Tutorial stepOneOfSmallAirFieldTutorial = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.16"), // "Airport Construction - Part 1",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.17"), // "These tutorial steps will help you understand the different construction tasks that are required to build your airside area. Please build airport runways, taxiways and needed access points. Simple grass stands can be placed right from the start.",
            new string[] { LocalizationManager.GetLocalizedValue("TutorialController.cs.key.18") }, // "Please open the build tool by pressing [REPLACE STRING]",
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.19"), // "Construction of a contractor drop-off site to deliver your contractors until they have been hired to care for the demands of construction on your airport.",
                    new CompletionCondition(CompletionConditions.HasContractorDropOffSite),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[0] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.20"), // "Build a smaller single access delivery site for your construction supplies.",
                    new CompletionCondition(CompletionConditions.HasDeliverySite),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[1] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.21"), // "Successfully sign a contract with a contractor that has accepted your job offer.",
                    new CompletionCondition(CompletionConditions.HasContractorContract),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[2] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.22"), // "Watch your contractors as they walk to your construction location to start their tasks.",
                    new CompletionCondition(CompletionConditions.ContractorsAreDeployed),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[3] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.23"), // "Build a small grassy runway and a small grassy stand and watch the contractors work at your construction location before connecting them to the runway, activating it and assigning a staff member. Repeat the same process with a concrete or asphalt stand.",
                    new CompletionCondition(CompletionConditions.ConstructionWorkersExistInWorld),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[4] })
            },
            new Sprite[]{ DataPlaceholderUI.Instance.airfieldTutorialSprites[0] },
            new string[] { "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchOneStepOne),
            BranchOneStepOne());

        smallAirfieldTutorialBranch.Add(stepOneOfSmallAirFieldTutorial);

        Tutorial stepTwoOfSmallAirFieldTutorial = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.39"), // "Airport Construction - Part 2",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.40"), // "To continue building your airside structures please build the needed taxiways and remove the grid top-layer with [REPLACE STRING] grid button or by selecting the object and pressing (Y).",
            new string[] { LocalizationManager.GetLocalizedValueVariables("TutorialController.cs.key.41",new[]{GameSettingManager.ToggleTaxiways.ToString()}), // Press [" + GameSettingManager.ToggleTaxiways + "] to toggle taxiways visibility.",
                           LocalizationManager.GetLocalizedValue("TutorialController.cs.key.43")}, // "Compare with map for desired result.",
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.44"), // "Build a small grass runway for planes to land smoothly.",
                    new CompletionCondition(CompletionConditions.HasPlacedSmallGrassRunway),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[5] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.45"), // "Succesfully place the runway entries at both ends of the runway.",
                    new CompletionCondition(CompletionConditions.HasPlacedRunwayEntry),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[6] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.46"), // "Connect taxiways to runway entry. Right click to open context menu where the option to connect taxiways are selectable.",
                    new CompletionCondition(CompletionConditions.HasPlacedTaxiwayFoundation),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[7]} ),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.47"), // "Build a small grass stand that are needed for planes to stand on.",
                    new CompletionCondition(CompletionConditions.HasPlacedFiveSmallGrassStand),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[8] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.48"), // "Create a taxiway path from gate to runway entry by pressing [REPLACE STRING] place taxiway routing. The arrows show where you should click to build the path.",
                    new CompletionCondition(CompletionConditions.HasTaxiwayPath),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[9] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.49"), // "Build an air traffic control tower to let the planes know when they are allowed to land and to let you receive requests externally and internally. Make sure it's connected to the runway.",
                    new CompletionCondition(CompletionConditions.HasBuiltATCTower),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[10] })
            },
            new Sprite[]{ DataPlaceholderUI.Instance.airfieldTutorialSprites[1] },
            new string[] { "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchOneStepTwo),
            BranchOneStepTwo());

        smallAirfieldTutorialBranch.Add(stepTwoOfSmallAirFieldTutorial);


        Tutorial stepThreeOfSmallAirFieldTutorial = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.51"), // "Airport Construction - Part 3",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.52"), // "Ready for takeoffs. To make sure your first arriving plane will always have a place to land please build a few grass stands.",
            new string[] { LocalizationManager.GetLocalizedValue("TutorialController.cs.key.53"), // "After you've opened all your runways, stands and builds some infrastructure that allows ground staff and other service vehicles to reach your plane when it has landed. The first request(s) might be overlapping and you will have to manage them all, due to short demand time.",
                        LocalizationManager.GetLocalizedValue("TutorialController.cs.key.137")}, // "Open - [AO] Press the status selector in the top left of the building overlay or from the airside inspector menu to open the airside object.",
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.56"), // "Open the airport so that your airport can start receiving commercial planes.",
                    new CompletionCondition(CompletionConditions.HasOpenAirport),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[13] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.57"), // "Set the airport so it always accepts GA and it's possible to land at your airport in case there are no runways or stands available for incoming commercial flights. There are painful consequences involved if you just allow one or two commercial flights in the engine of a GA.",
                    new CompletionCondition(CompletionConditions.AlwaysAcceptGA),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[14] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.54"), // "Open your completed small runway to accept incoming GA flights",
                    new CompletionCondition(CompletionConditions.HasOpenSmallRunway),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[11] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.55"), // "Open your completed small stand to accept incoming GA flights.",
                    new CompletionCondition(CompletionConditions.HasOpenSmallStandWhichAllowsGA),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[12] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.58"), // "Start to receive GA flights and land five of them.",
                    new CompletionCondition(CompletionConditions.HasLandedFiveGAFlights),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[15] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.80"), // "Build a temporary fence that sets up a security perimeter at your airport. Fences will impact your GA traffic. The aircrafts will receive a fine if they don't stay within the perimeters.",
                    new CompletionCondition(CompletionConditions.HasBuiltFence),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[28] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.168"), // "Build a fence gate to allow GA traffic within fence perimeters.",
                    new CompletionCondition(CompletionConditions.HasBuiltFenceGate),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[29] })
            },
            new Sprite[]{ DataPlaceholderUI.Instance.airfieldTutorialSprites[2] },
            new string[]{ ""},
            new CompletionCondition(CompletionConditions.HasCompletedBranchOneStepThree),
            BranchOneStepThree());

        smallAirfieldTutorialBranch.Add(stepThreeOfSmallAirFieldTutorial);

        Tutorial stepFourOfSmallAirFieldTutorial = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.60"), // "Airport Construction - Part 4",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.61"), // "After building the needed fuel infrastructure. Build some infrastructure that allows ground and other service vehicles to reach your plane when it has landed.",
            new string[]{ LocalizationManager.GetLocalizedValue("TutorialController.cs.key.62"), // "Every time the crew has dropped a truckload of construction materials the task of constructing the buildings are not completed until the piece has been fully constructed.",
                        LocalizationManager.GetLocalizedValue("TutorialController.cs.key.63")}, // "To ensure that the right infrastructure are in place when new planes arrive to your airport while maintaining GA rating. Please read [PT] Press [AS] Open overview. Click on the text Airport Requirements at the front page of the airside objects overview.",
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.142"), // "Please wait for the contractors to arrive on site at your under construction structure.",
                    new CompletionCondition(CompletionConditions.ConstructionWorkersExistInWorld)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.66"), // "A service road that goes around gates and towards stands.",
                    new CompletionCondition(CompletionConditions.HasPlacedVehicleCheckpoint),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[18] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.67"), // "A service road that goes to the stand so service cars can reach the plane.",
                    new CompletionCondition(CompletionConditions.HasPlacedServiceRoad),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[19] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.68"), // "A place for your service car to wait: vehicle depot or car parking lot, whichever is available",
                    new CompletionCondition(CompletionConditions.HasPlacedParkingObject),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[20] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.69"), // "A fuel station connected to your stand.",
                    new CompletionCondition(CompletionConditions.HasConnectedAvgasFuelDepot),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[21] })
            },
            new Sprite[]{ DataPlaceholderUI.Instance.airfieldTutorialSprites[3] },
            new string[] { "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchOneStepFour),
            BranchOneStepFour());

        smallAirfieldTutorialBranch.Add(stepFourOfSmallAirFieldTutorial);

        Tutorial stepFiveOfSmallAirFieldTutorial = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.71"), // "Airside Services",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.72"), // Contact the service provider via email to supply you with an Avgas 100 LL fuel truck and fuel depot. Meanwhile you complete an objective only attainable by having a constant GA traffic that keeps your GA rating above 2 star.",
            new string[] { LocalizationManager.GetLocalizedValue("TutorialController.cs.key.73"), // "Staff will not progress your flight until all needed services are operational in the same demand window.",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.173")}, // "Pro-tip for step five: Wait for a fuel truck to be available for order through the AVGAS 100 LL Fuel Provider email.",
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.74"), // "One (refuels 15K liter per minute)",
                    new CompletionCondition(CompletionConditions.HasAvgas100LLFuelTruck),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[22] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.75"), // "Open - [AR] Fuel Service Provider The email that summarizes all available goods and services provided by the provider and the option to order the transport and installment.",
                    new CompletionCondition(CompletionConditions.HasAviationFuelSupplier),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[23] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.76"), // "Once you click the order button in the supplier email the truck will arrive at your airport in due time and unload its volume.",
                    new CompletionCondition(CompletionConditions.HasAvgas100LLFuelDepotWithContent),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[24] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.77"), // "If the active AVGAS qualifying truck has returned to your airport after the fuel unloading then it means you have more volume to refill the depot with. Click the order button again to repeat the process.",
                    new CompletionCondition(CompletionConditions.HasAvgas100LLFuelTruckWithContent),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[25] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.78"), // "As your fuel storage facilities are getting filled you are able to enable build apron service. As this service starts you automatically receive more planes from GA service and increase your fuel volume withdrawal to commercial need. Click the icon on the apron in the same market that you are filling with your trucks. Select enable minimum service and wait for your noise pollution to rise.",
                    new CompletionCondition(CompletionConditions.HasEnabledAvgas100LLFuelService),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[26] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.79"), // "Land and refuel five GA flights.",
                    new CompletionCondition(CompletionConditions.HasRefueledFiveGAFlights),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[27] })
            },
            new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialSmallAirfieldImages[16] },
            new string[] { "" },
             new CompletionCondition(CompletionConditions.HasCompletedBranchOneStepFive), null);

        smallAirfieldTutorialBranch.Add(stepFiveOfSmallAirFieldTutorial);
    }

    private void CreateRegionalAirportTutorialBranch()
    {
        Tutorial one = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.81"), // "Terminal Construction - Part 1",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.82"), // "Commercial flights would prefer a gateway with a couple of Commercial stands in order to maintain a reliable service and even passenger handling.",
            new string[]{ LocalizationManager.GetLocalizedValue("HelpPanelUI.cs.key.9"),
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.84"), // "Open for all operating in - [BO] Passenger handling overview",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.85")}, // "To find the right direction on what structures to build next and their requirements please take a look at the overview called [BO] Passenger handling and the sub overview called BR]Specific Passenger Terminal Requirements.",
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.142"), // "Please wait for the contractors to arrive on site at your under construction structure.",
                    new CompletionCondition(CompletionConditions.ConstructionWorkersExistInWorld)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.87"), // "Build a terminal foundation that will contain your future terminal gates, and other related structures.",
                    new CompletionCondition(CompletionConditions.HasPlacedTerminalFoundation),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialRegionalImages[1] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.88"), // "Use the terminal foundation to cut holes in the walls and make doors for the passengers.",
                    new CompletionCondition(CompletionConditions.HasPlacedDoor),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialRegionalImages[2] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.89"), // "Place a bus stop and car stop adjacent to the doors.",
                    new CompletionCondition(CompletionConditions.HasPlacedBusStopAndCarDropOff),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialRegionalImages[3] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.90"), // "Place a sidewalk tile inside the foundation and make it connect to the road you want your landside traffic to use.",
                    new CompletionCondition(CompletionConditions.HasSidewalk),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialRegionalImages[4] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.193"), //"Use the heat maps to see the traffic in your airport",
                    new CompletionCondition(CompletionConditions.HasOpenedHeatmap),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialRegionalImages[36] })
            },
            new Sprite[]{ DataPlaceholderUI.Instance.regionalTutorialSprites[0] },
            new string[] { "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchTwoStepOne),
            BranchTwoStepOne());

        regionalAirportTutorialBranch.Add(one);

        Tutorial three = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.105"), // "Terminal Construction - Part 3",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.106"), // "Done with the structures. Now it's time to start thinking about airport assets. Staff administrative office must be manned to operate commercial flights. Build a simple office with a staff desk and place a staff desk in it.",
            new string[] { LocalizationManager.GetLocalizedValue("TutorialController.cs.key.107") }, // "Please open the build tool by pressing [REPLACE STRING] For instructions on how to do this. Read and regard the large print. Click Overview Terminal Administration Staff Rooms.",
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.108"), // "A staff room is an airport only room. Build it like a room to reach create a staff room object.",
                    new CompletionCondition(CompletionConditions.HasStaffRoom),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialRegionalImages[12] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.109"), // "Place a staff desk in a staff room.",
                    new CompletionCondition(CompletionConditions.StaffRoomWithPlacedDeskExist),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[13] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.110"), // "Place a floor in the staff room.",
                    new CompletionCondition(CompletionConditions.HasFloor),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[14] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.111"), // "Place a plant in the staff room.",
                    new CompletionCondition(CompletionConditions.HasPlacedPlant),
                    new Sprite[] { DataPlaceholderUI.Instance.frontTutorialRegionalImages[15] })
            },
            new Sprite[]{ DataPlaceholderUI.Instance.regionalTutorialSprites[4] },
            new string[]{ "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchTwoStepThree),
            BranchTwoStepTwo());

        regionalAirportTutorialBranch.Add(three);

        Tutorial fourRevised = new Tutorial(
            LocalizationManager.GetLocalizedValue("project-tutorial.key.header"), // Before We Start:
            LocalizationManager.GetLocalizedValue("project-tutorial.key.instructions"), // Take a moment to explore Smart Launch settings and project components. Reconsider your pre-build buffer estimates and adapt them to ensure a resilient setup.
            new string[]{ LocalizationManager.GetLocalizedValue("project-tutorial.key.tip-one"), // This tutorial section will guide you through setting up Smart Launch, providing detailed instructions to help you begin.
            LocalizationManager.GetLocalizedValue("project-tutorial.key.tip-two"), // Performing this task at all airports is highly recommended, as it had immediate bonus on efficiency.
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.2")}, // "For instructions on how to activate Smart Launch, please read (OLC-fp2), Overview, Master Planner, How to Earn 15 Rating Points from Project Planning."
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("project-tutorial.key.hire-administrators"), // "Hire two Administrators for the regional airport",
                    new CompletionCondition(CompletionConditions.HasTwoAdmin),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[19] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("project-tutorial.key.working-admins"), // "(Wait while the Administratos are working)",
                    new CompletionCondition(CompletionConditions.HasTwoWorkingAdmins), new Sprite[]{ }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("project-tutorial.key.started-commercial-license"), // (in the lower right corner of the window): You have initiated your Commercial Airport License application, which streamlines project bundling by activating commercial licensing.
                    new CompletionCondition(CompletionConditions.HasStartedCommercialLicense),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[25] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("project-tutorial.key.hovered-ga-rating"), // (in GA RATING): Please hover your mouse over the text GA RATING (in GA RATING)",
                    new CompletionCondition(CompletionConditions.HasHoveredGARating), new Sprite[]{ }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("project-tutorial.key.complete-commercial-license"), // (in GA RATING): Complete your Commercial Airport License application to ensure both licensing and project bundling are streamlined for future projects.
                    new CompletionCondition(CompletionConditions.HasCompletedCommercialLicense),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[26] })
            },
            new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[23] },
            new string[]{ "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchAdmin),
            null);

        regionalAirportTutorialBranch.Add(fourRevised);

        Tutorial four = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.92"), // "Terminal Construction - Part 4",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.93"), // "Before commercial flights can continue to pursue your runways and stands all passenger requirements must be completed.",
            new string[]{ LocalizationManager.GetLocalizedValueVariables("TutorialController.cs.key.94", new[]{GameSettingManager.ToggleZones.ToString()}), // "The zone overlay can be toggled on/off by pressing [REPLACE STRING]",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.96")}, // "Place one staff room, three staff desks and three floors. Last step is to hire staff and assigning them to each their respective desk and room. Each administrative staff member has skills are are required to operate their station. Take care to hire the correct skillset. For instructions on staff requirements read [OB] Passenger handling / Requirements / Terminal administration / LO Staff Rooms.",
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.97"), // "Place check-in desks inside your terminal building.",
                    new CompletionCondition(CompletionConditions.HasPlacedCheckInDesks),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[5] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.98"), // "Space in the terminal must be zoned to indicate where passengers are allowed to move.",
                    new CompletionCondition(CompletionConditions.HasZonedSecureArea),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[6] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.99"), // "Place a security check point in the secure zone to keep it secure and move passengers towards the airplanes.",
                    new CompletionCondition(CompletionConditions.HasPlacedSecurityCheckPoint),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[7] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.100"), // "Place a secure area exit leaving the departures in the secure zone towards the airplanes.",
                    new CompletionCondition(CompletionConditions.HasPlacedSecureZoneExit),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[8] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.101"), // "Place a boarding desk that passengers walk to enter planes. Configure the boarding desk to have a passage window from 15 minutes before departure to 5 minutes before.",
                    new CompletionCondition(CompletionConditions.HasBoardingDesk),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[9] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.102"), // "Connect the boarding desk to a stand by placing the boarding desk on the stand connectors.",
                    new CompletionCondition(CompletionConditions.HasConnectedStand),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[10] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.103"), // "Build a small concrete or asphalt stand that commercial flights will be service on",
                    new CompletionCondition(CompletionConditions.HasStandForCommercialFlight),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[11] }),

                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.has-commercial-runway"), // "Build a small concrete or asphalt runway that commercial flights will be using for landings",
                    new CompletionCondition(CompletionConditions.HasRunwayForCommercialFlight),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[24] })

            },
            new Sprite[]{ DataPlaceholderUI.Instance.regionalTutorialSprites[1] },
            new string[]{ "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchTwoStepTwo),
            BranchTwoStepFour());

        regionalAirportTutorialBranch.Add(four);
        
        Tutorial five = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.113"), // "Terminal Construction - Part 5",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.114"), // "Now it's time to roll it out and start catering the commercial flights until your ground crew gets tired. But before that you should recruit the airport ground staff, ramp agents, cabin crew members and security officers while you're at it.",
            new string[] { LocalizationManager.GetLocalizedValue("TutorialController.cs.key.115"), // Open Contractor Ground Staff.",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.116"),// Hire the recommended staff. Repeat the steps for ramp agents, cabin cre members and security officers.",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.117"), // Open Staff.",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.118"), // Select the member that has hasn't been assigned to a staff desk. For administrative instructions on how to assign staff to desks please read (OBLO) Passenger handling, Requirements, Terminal administration, Staff Rooms.",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.120")}, // Click assign from the shortcut menu.
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.121"), // "Hire at least four airport ground staff.",
                    new CompletionCondition(CompletionConditions.HasHiredFourAirportStaff),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[16] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.122"), // "Hire at least four security officers.",
                    new CompletionCondition(CompletionConditions.HasHiredFourSecurityStaff),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[17] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.123"), // "Hire at least four ramp agents.",
                    new CompletionCondition(CompletionConditions.HasHiredFourRampAgents),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[18] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.124"), // "Wait for the tutorial staff to arrive at your airport.",
                    new CompletionCondition(CompletionConditions.TutorialStaffHasArrived),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[0] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.125"), // "Service options are active. Ramp agent service activated.",
                    new CompletionCondition(CompletionConditions.RampAgentServiceEnabled),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[20] })
            },
            new Sprite[]{ DataPlaceholderUI.Instance.regionalTutorialSprites[3] },
            new string[]{ "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchTwoStepFour), null);

        regionalAirportTutorialBranch.Add(five);

        Tutorial six = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.127"), // "Terminal Construction - Part 6",
            LocalizationManager.GetLocalizedValueVariables("TutorialController.cs.key.128", new[]{GameSettingManager.ToggleFlightPlanner.ToString()}), // "Press [" + GameSettingManager.ToggleFlightPlanner + "] pull down the block and mark a range to place an order on a new route at your airport. 
                                                                    
                                                                    // "Create a contract with one of the providers. This contract will light up your commercial stands that you have paid for so the flights can make reservations against them. For flight schedules and more information on airline relations see the help overview by opening the help overview Aviation Topics Commercial Aviation Flight schedules.",
            new string[]{ LocalizationManager.GetLocalizedValue("TutorialController.cs.key.131"), // "Complete all step pre-requirements before you receive your airport rating confirmation. For the exact requirements for each step read Airport Requirements on the front page (page number) of the airside objects overview.",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.184")}, // "Open all stands and a minimum of one runway for incoming commercial flights by pressing the key to open the airport online and their status is set to open and commercial flights allowed. Select each one and change their status one at the time.",
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.132"), // "When you open the flight planner you should see a flight available for flight planning on the left side. Select it.",
                    new CompletionCondition(CompletionConditions.HasSignedSmallAirlineContract),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[21] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.133"), // "On the top toolbar you see the current status of your airport as well as the options to toggle open and close on the right. Please set it to open. Make sure commercial flights are not discarded. - How to access commercial flight Setting Commercial flights allowed (issue ref: nav info) Press information Network. Settings to open input catalog view. Select option Commercial flight is allowed If you have set up staffs with the airport operation licence (withion 14 days after opening the airport)",
                    new CompletionCondition(CompletionConditions.HasOpenStandWhichAllowsCommercialFlight),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[35] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.134"), // "Press the Set Flight Plan button and try again. If there are any runways or stands available on your airport, you will find that the button has turned green. Press it to claim your first commercial flight.",
                    new CompletionCondition(CompletionConditions.HasPlannedFlight),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[22] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValueVariables("TutorialController.cs.key.135", new[]{GameSettingManager.ToggleFlightProcess.ToString()}), // Process your first commercial flight by Pressing [" + GameSettingManager.ToggleFlightProcess + "].",
                    new CompletionCondition(CompletionConditions.HasProcessedACommercialFlight)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.136"), // "Successfully land and transport five commercial flights.",
                    new CompletionCondition(CompletionConditions.HasProcessed5CommercialFlights))
            },
            new Sprite[]{ DataPlaceholderUI.Instance.regionalTutorialSprites[2] },
            new string[]{ "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchTwoStepFive),
            BranchTwoStepFive(),
            AddFundsForExpansion);

        regionalAirportTutorialBranch.Add(six);

        Tutorial seven = new Tutorial(
            LocalizationManager.GetLocalizedValue("project-title.key.emergency-units"), // "Terminal Construction - Part 7",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.33"), // "For safety reasons emergency units need to be in place on the airport grounds.",
            new string[]{ LocalizationManager.GetLocalizedValue("TutorialController.cs.key.35"), // "All project component objects placement and staff requirements are in the Emergency Response project plan. Read Overview, Ground Operations, Airport Emergency Unit.",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.36")}, // "A fire station, police station emergency response station and maintenance unit must all be built and manned for you to complete this step."
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.37"), // "Complete all airport emergency response units project step",
                    new CompletionCondition(CompletionConditions.HasCompletedEmergenciesProject), new Sprite[]{ }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.42"), // "Build emergency response station.",
                    new CompletionCondition(CompletionConditions.HasBuiltEmergencyResponseStation),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[27] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.50"), // "Build police station.",
                    new CompletionCondition(CompletionConditions.HasBuiltPoliceStation),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[28] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.59"), // "Build one fire trucks, one ambulance, one police car, two grounded vehicles.",
                    new CompletionCondition(CompletionConditions.HasAirportEmergencyVehicles),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[29] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.64"), // "Build a aircraft hangar that must be connected to a runway.",
                    new CompletionCondition(CompletionConditions.HasConnectedHangar),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[30] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.70"), // "Build bird strike prevention system",
                    new CompletionCondition(CompletionConditions.HasBuiltBSPS),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[31] }),

            },
            new Sprite[]{ DataPlaceholderUI.Instance.regionalTutorialSprites[5] },
            new string[]{ "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchTwoStepSix),
            BranchTwoStepSeven());

        regionalAirportTutorialBranch.Add(seven);

        Tutorial eight = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.83"), // "Send commercial group tours",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.86"), // "By doing sweep flights with commercial aircraft you gain a lot of rating and reputation boost from airline and the neighbours.",
            new string[]{ LocalizationManager.GetLocalizedValue("TutorialController.cs.key.91") }, // Press [REPLACE STRING] to open Patrol Wizard. If the patrol wizard is missing Airport Admin Ground Operations.
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.95")+"\n"+
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.104")+"\n"+
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.112")+"\n"+ // "Building a bird strike prevention system.",
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.119"), // "Create at least one commercial sweep flight pattern that leaves and returns your airport.",
                    new CompletionCondition(CompletionConditions.InsidePatrolExists),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[32] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.126"), // "Create at least one commercial sweep flight pattern that leaves your airport to fly around outside of the airport boundaries.",
                    new CompletionCondition(CompletionConditions.OutsidePatrolExists),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[33] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.129"), // "Click the red delete button to cancel any unwanted sweep flight.",
                    new CompletionCondition(CompletionConditions.HasDeletedPatrol),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialRegionalImages[34] })
            },
            new Sprite[]{ DataPlaceholderUI.Instance.regionalTutorialSprites[6] },
            new string[]{ "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchTwoStepSeven), null);

        regionalAirportTutorialBranch.Add(eight);
    }

    private void CreateInternationalAirportTutorialBranch()
    {
        Tutorial internationalOne = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.138"), // "Height improvements - Part 1",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.139"), // "Additional Landside service - Cargo Handling",
            new string[]{ LocalizationManager.GetLocalizedValue("TutorialController.cs.key.140"), // "By building the needed infrastructure to accept cargo flights, you will open a new income stream. Keep in mind that this extra runway and traffic will cause additional noise.",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.141")}, // "To continue your development into a high class airport with 4/4 star rating you need to build a medium sized check-in desk and at least 5 gate places with minimum one runway."
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.142"),
                    new CompletionCondition(CompletionConditions.ConstructionWorkersExistInWorld)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.156"), // "Build a medium sized check-in desk.",
                    new CompletionCondition(CompletionConditions.HasMediumCheckInDesk),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[20] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.143"), // "Make a large sized cargo handling layout. A long enough taxiway lead to a cargo depot to import goods to the plane.",
                    new CompletionCondition(CompletionConditions.HasUnlockedAnyArea),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[1] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.medum-runway"), // "Build a medium sized runway that planes can use for cargo distribution",
                    new CompletionCondition(CompletionConditions.HasMediumRunway),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[0] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.146"), // "Build a medium sized stand that planes always can use to be parked",
                    new CompletionCondition(CompletionConditions.HasMediumStand),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[3] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.147"), // "Build a stair access truck that can reach and connect to your medium sized cargo depot.",
                    new CompletionCondition(CompletionConditions.HasStairAccessTruck),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[4] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.148"), // "Build a small sized concrete or asphalt stand that planes use when they arrive.",
                    new CompletionCondition(CompletionConditions.HasSmallConcreteOrAsphaltStand),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[5] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.149"), // "Hire a \"Procurement Director\".",
                    new CompletionCondition(CompletionConditions.HasHiredProcurementDirector)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.151"), // "Build a Jet A fuel depot to have near where you plan to serve arriving commericial planes.",
                    new CompletionCondition(CompletionConditions.HasJetA1FuelDepot),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[12] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.152"), // "Order or buy a Jet A fuel truck to fill your fuel depot with the service.",
                    new CompletionCondition(CompletionConditions.HasJetA1FuelTruck)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.153"), // "Start the Jet A fuel service on the stand where your planes use AVGAS currently.",
                    new CompletionCondition(CompletionConditions.HasEnabledJetA1FuelService),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[13] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.154"), // "Get a Push Back truck for your airport to grow arriving planes.",
                    new CompletionCondition(CompletionConditions.HasPushBackTruck)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.155"), // "While waiting for arriving planes at the new cargo stand, Fill your Jet A fuel depot and serve five cargo airplanes with fuel.",
                    new CompletionCondition(CompletionConditions.HasRefuled5CommercialFlights))
            },
            new Sprite[]{ DataPlaceholderUI.Instance.internationalTutorialSprites[0] },
            new string[]{ "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchThreeStepOne),
            BranchThreeStepOne());

        internationalAirportTutorialBranch.Add(internationalOne);

        Tutorial internationalTwo = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.157"), // "Hoops improvement 2",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.158"), // "Additional Landside service - Shopping Street",
            new string[]{ LocalizationManager.GetLocalizedValue("TutorialController.cs.key.159"), // "By building the needed infrastructure to open a shopping street you will open a new income stream.",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.160")}, // "To build a shopping street, you must first open shops. You open shops by building small shop rooms, staffing them with ground staff, and then place shelves and shop counters inside said rooms."
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.161"), // "Hire a strategy director.",
                    new CompletionCondition(CompletionConditions.HasStrategyDirector)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.162"), // "Procure the pedestrian shopping strategy available in the strategy tab of the strategy director panel.",
                    new CompletionCondition(CompletionConditions.HasProcuredShopUpgrade)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.163"), // "Build a shop room.",
                    new CompletionCondition(CompletionConditions.HasShopRoom),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[14] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.164"), // "Place a shelf and a counter within the shop room.",
                    new CompletionCondition(CompletionConditions.ShopRoomWithCounterAndShelvesExist),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[15] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.165"), // "Enter the shop catalog and pay for the shop you've just built with the shelve.",
                    new CompletionCondition(CompletionConditions.ShopRoomWithContractExist),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[16] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.166"), // "Open the room that you've built the shelve and counter in for a shop to open.",
                    new CompletionCondition(CompletionConditions.OpenShopRoomExist)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.167"), // "Wait for a passenger to walk to your shop room to buy a product.",
                    new CompletionCondition(CompletionConditions.ShopPurchaseHasBeenMade))
            },
            new Sprite[]{ DataPlaceholderUI.Instance.internationalTutorialSprites[1] },
            new string[]{ "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchThreeStepTwo),
            BranchThreeStepTwo());

        internationalAirportTutorialBranch.Add(internationalTwo);

        Tutorial internationalThree = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.169"), // "Height improvements - Part 3",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.170"), // "Additional Landside service - Baggage Handling",
            new string[]{ LocalizationManager.GetLocalizedValue("TutorialController.cs.key.171"), // "By building the needed infrastructure to open a baggage handling system you will open a new income stream. Keep in mind that it will also increase you noise pollution, pollution and consumption levels.",
            LocalizationManager.GetLocalizedValueVariables("TutorialController.cs.key.172", new[]{GameSettingManager.ToggleBaggage.ToString()})}, // "All passenger planes will always need baggage handling except of course if the GA service is the chosen handling method. A destroyer is used to destroy the baggages that won't be flying with the planes. Press [" + GameSettingManager.ToggleBaggage + "] to toggle the visibility of the baggage overlay."
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.174"), // "Hire a COO.",
                    new CompletionCondition(CompletionConditions.HasHiredCOO)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.175"), // "Procure the large mixed-use baggage storage and baggage cars for arrivals and departures strategy in the COO panel.",
                    new CompletionCondition(CompletionConditions.HasProcuredBaggageServiceUpgrade)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.176"), // "Build one baggage bay.",
                    new CompletionCondition(CompletionConditions.HasBaggageBay),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[21] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.177"), // "Connect the baggage bay to a plane stand.",
                    new CompletionCondition(CompletionConditions.HasConnectedBaggageBay),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[22] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.178"), // "Place 30 conveyor belts. Belts must connect to at least one baggage bay. The belt of the baggage bay will require a service truck that later in this tutorial will drive these around your airport.",
                    new CompletionCondition(CompletionConditions.HasConveyorBelts),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[23] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.179"), // "Place a baggage claim area that connects check-in desk and belt.",
                    new CompletionCondition(CompletionConditions.HasDomesticBaggageClaimArea),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[24] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.180"),
                    new CompletionCondition(CompletionConditions.CheckInDeskWithBaggageBayConnectionExist),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[25] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.181"),
                    new CompletionCondition(CompletionConditions.StandWithBaggageBayConnectionExist),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[26] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.182"),
                    new CompletionCondition(CompletionConditions.BaggageClaimAreaWithBaggageBayConnectionExist),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[27] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.183"), // "Wait for a baggage belt service truck to arrive from your service provider. You are eligible for an order if you reach star rating 5 on your notoriety",
                    new CompletionCondition(CompletionConditions.HasDomesticBaggageClaimAreaWithConveyorBelt))
            },
            new Sprite[]{ DataPlaceholderUI.Instance.internationalTutorialSprites[3] },
            new string[]{ "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchThreeStepThree),
            BranchThreeStepThree());

        internationalAirportTutorialBranch.Add(internationalThree);

        Tutorial internationalFour = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.185"), // "Height improvements - Part 4",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.186"), // "Additional Landside service - Fully automated baggage handling system",
            new string[]{ LocalizationManager.GetLocalizedValue("TutorialController.cs.key.187") }, // "Working baggage handling with transfer is time-consuming and you will have to be very patient when starting the process of transferring vehicles between airside stands. You do not control the process, if for some reason you are denied the service you will have to restart the request from the beginning."
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.188"), // "Ensure there are enough ramp agents.",
                    new CompletionCondition(CompletionConditions.EnoughRampAgentsExist)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.189"), // "Ensure that there are two working baggage handling level vehicles.",
                    new CompletionCondition(CompletionConditions.TwoServiceTrucksExist)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.190"), // "Ensure there's at least two working baggage bays.",
                    new CompletionCondition(CompletionConditions.ActivatedCargoBayExist)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.191"), // "Ensure you have activated and enabled baggage handling with transfer service.",
                    new CompletionCondition(CompletionConditions.BaggageHandlingServiceEnabled),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[31] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.192"), // "Wait for baggage to be sucked onto the plane, then process five international returning flights to have them get all baggage service actions done airport side at once.",
                    new CompletionCondition(CompletionConditions.HasProcessedFiveCommercialFlightsWithBaggageHandling),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[32] })
            },
            new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[7] },
            new string[]{ "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchThreeStepFour),
            BranchThreeStepFour());

        internationalAirportTutorialBranch.Add(internationalFour);

        Tutorial internationalFive = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.194"), // "Height improvements - Part 5",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.195"), // "Additional Landside service - Big baggage belt scanner area",
            new string[]{ "" },
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.197"), // "Procure and provide the service with a belt scanner area.",
                    new CompletionCondition(CompletionConditions.HasProcuredTierOneConveyorBeltSecurity)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.198"), // "Provide the service with a belt scanner area.",
                    new CompletionCondition(CompletionConditions.HasGenericConveyorBeltScanner),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[34] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.199"), // "Provide the service with a conveyor belt cargo destroyer.",
                    new CompletionCondition(CompletionConditions.HasConveyorBeltCargoDestroyer),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[35] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.200"), // "Get 50 bags scanned at your airport to complete the last step of the tutorial" or "No bags have been scanned yet",
                    new CompletionCondition(CompletionConditions.FiftyBagsHasBeenScanned))
            },
            new Sprite[]{ DataPlaceholderUI.Instance.internationalTutorialSprites[5] },
            new string[]{ "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchThreeStepFive),
            BranchThreeStepFive());

        internationalAirportTutorialBranch.Add(internationalFive);

        Tutorial internationalSix = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.209"), // "Height improvements - Part 6",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.210"), // "Airside stand for service - \"Remote stand\"",
            new string[]{ LocalizationManager.GetLocalizedValue("TutorialController.cs.key.211") }, // "There are two airside transport options available, and they both lead to the requirement of a temporary airside stand service - \"Remote stand\". This stand accepts all aircrafts. They will require a "  that you eventually will have to find a way to provide them."
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.6"), // "Complete all remote stand infrastructure requirements.",
                    new CompletionCondition(CompletionConditions.HasCompletedRemoteStands)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.212"), // "Build an airside shuttle bus stop with an empty or occupied stand connection.",
                    new CompletionCondition(CompletionConditions.HasBuiltAnAirsideShuttleBusStop),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[39] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.213"), // "Connect the airside shuttle bus stop to your boarding desk.",
                    new CompletionCondition(CompletionConditions.HasBoardingDeskConnectedAirsideShuttleBusStop),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[8] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.214"), // "Build a car stop with an empty or occupied service stand connection.",
                    new CompletionCondition(CompletionConditions.HasBuiltAServiceCarStop),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[9] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.215"), // "Connect the car stop stand connection to the stand next to your shuttle bus stop.",
                    new CompletionCondition(CompletionConditions.HasServiceCarStopConnectedStand),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[10] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.216"), // "Wait for your service provider to supply you with an airside bus.",
                    new CompletionCondition(CompletionConditions.HasAirsideShuttleBus)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.217"), // "Wait for your service provider to supply you with a crew car.",
                    new CompletionCondition(CompletionConditions.HasServiceCar)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.147"),
                    new CompletionCondition(CompletionConditions.HasStairAccessTruck)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.219"), // "Plan a GA or commercial flight that uses the remote stand.",
                    new CompletionCondition(CompletionConditions.HasPlannedFlightOnRemoteStand)),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.220"), // "Process a GA or commercial flight that uses the remote stand.",
                    new CompletionCondition(CompletionConditions.HasProcessedFlightOnRemoteStand),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[11] })
            },
            new Sprite[]{ DataPlaceholderUI.Instance.internationalTutorialSprites[7] },
            new string[]{ "" },
            new CompletionCondition(CompletionConditions.HasCompletedBranchThreeStepSeven), null);

        internationalAirportTutorialBranch.Add(internationalSix);

        Tutorial internationalIn = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.10"), // "Airport level up",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.28"), // "For the next upgrade step, you must construct an international boarding desk and passport check-in desk",
            new string[]{ LocalizationManager.GetLocalizedValue("TutorialController.cs.key.12"), // "By building to the level requirements you will increase the power of your international business and open new income streams. Your balancing will get complicated, since your noise pollution and pollution will increase due to new planes on your tarmac.",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.14")}, // "To continue your development into a high class airport with 4/4 star rating you need to build a large sized runway, stand, 3 boarding desks and 3 passport desks."
            new TutorialStep[]{
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.29"), // "Place a large runway placement for your plane to land in and take off from",
                    new CompletionCondition(CompletionConditions.HasLargeRunway),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[42] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.15"), // "Place a large airplane stand that's configure to be able to contain both an A20 gate and international boarding stand. At the moment you have to place A20 gate and international boarding stand separately.",
                    new CompletionCondition(CompletionConditions.HasLargeStand),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[43] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.24"), // "Configure and place international boarding desk with departures and arrivals around the security checkpoint. The desk must be connected to the large stand that accp38ts A20 gates.",
                    new CompletionCondition(CompletionConditions.HasInternationalBoardingDesk),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[44] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.26"), // "Place passport desk in the arrival line and connect them to connectors on the large desk.",
                    new CompletionCondition(CompletionConditions.HasArrivingPassportDesk),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[45] }),
                new TutorialStep(
                    LocalizationManager.GetLocalizedValue("TutorialController.cs.key.32"), // "Place passport desk in the departures line and connect them to connectors on the large desk.",
                    new CompletionCondition(CompletionConditions.HasDepartingPassportDesk),
                    new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[45] })
            },
            new Sprite[]{ DataPlaceholderUI.Instance.frontTutorialInternationalImages[41] },
            new string[]{ "" },
            new CompletionCondition(CompletionConditions.PassportBranchCompleted),
            BranchThreeStepSeven());

        internationalAirportTutorialBranch.Add(internationalIn);
    }

    private void CreateTutorialCompletedBranch()
    {
        // The end state: no steps, and a condition that is never met, so normal progression stops
        // on this tutorial.
        Tutorial final = new Tutorial(
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.222"), // "AirportSim tutorial complete",
            LocalizationManager.GetLocalizedValue("TutorialController.cs.key.223") + LocalizationManager.GetLocalizedValue("TutorialController.cs.key.224"), // "You have now completed all significant tutorial steps that will guide you through the basics of AirportSim. Good luck and don't disappoint us."
            new string[]{ "" },
            new TutorialStep[]{ },
            new Sprite[]{  },
             new string[]{ "" },
            new CompletionCondition(CompletionConditions.NeverCompleted),
            null);

        tutorialCompletedBranch.Add(final);
    }

    #endregion


    #region Tutorial Finder

    #region Branch One

    /// <summary>
    /// Start the logic for step one in tutorial branch one.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BranchOneStepOne()
    {
        // debugCounter is shared by all scan coroutines and reset at each start. Only one scanner
        // runs at a time because StartNextTutorialStep stops all coroutines before starting the
        // next.
        debugCounter = 0;

        while (true)
        {
            // With debug on, the name is logged once the counter passes 15, that is on every 16th
            // pass. At 3 seconds per pass that is roughly every 48 seconds.
            debugCounter += debug ? 1 : 0;
            if (debugCounter > 15)
            {
                UnityEngine.Debug.Log("BranchOneStepOne");
                debugCounter = 0;
            }

            // Cleared at the start of each pass and set again only if a drop-off site still
            // exists, so removing the site makes the flag false again on the next scan.
            hasContractorDropOffSite = false;

            DynamicSimpleArray<PlaceableObject> placeableObjects = BuildingController.Instance.allObjectsArray;

            for (int i = 0; i < placeableObjects.Length; i++)
            {
                if (placeableObjects.array[i] is PlaceableStructure structure)
                {
                    if (structure.structureType == Enums.StructureType.ContractorTransferSite)
                    {
                        hasContractorDropOffSite = true;
                        break;
                    }
                }
            }

            // Real-time seconds, so the scan rate does not change with game speed or pause.
            yield return new WaitForSecondsRealtime(3);
        }
    }

    /// <summary>
    /// Start the logic for step two in tutorial branch one.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BranchOneStepTwo()
    {
        debugCounter = 0;
        while (true)
        {
            debugCounter += debug ? 1 : 0;
            if (debugCounter > 15)
            {
                UnityEngine.Debug.Log("BranchOneStepTwo");
                debugCounter = 0;
            }

            // Runway entrances are counted within one pass. Both entry flags require at least two
            // entrances.
            int entranceCounter = 0;
            hasPlacedRunway = false;
            // Taxiway presence comes from the tile manager's count rather than from the object
            // scan.
            hasTaxiwayFoundation = TiledObjectsManager.taxiwayCount > 0;
            hasRunwayEntry = false;
            hasPlacedRunwayEntry = false;

            DynamicSimpleArray<PlaceableObject> placeableObjects = BuildingController.Instance.allObjectsArray;

            for (int i = 0; i < placeableObjects.Length; i++)
            {
                if (placeableObjects.array[i] is PlaceableStructure structure)
                {
                    if (structure.structureType == Enums.StructureType.Runway)
                    {
                        hasPlacedRunway = true;
                    }
                    else if (structure.structureType == Enums.StructureType.RunwayEntrance)
                    {
                        entranceCounter++;
                        // isBuilt is read from the second or a later entrance found, not the
                        // first. One built entrance among those counted after the first is enough.
                        if (entranceCounter >= 2)
                        {
                            hasPlacedRunwayEntry = true;
                            if (structure.isBuilt)
                                hasRunwayEntry = true;
                        }
                    }
                    else if (structure.structureType == Enums.StructureType.TaxiwayNode)
                    {
                        // hasTaxiwayPath is never cleared in this loop, so once a taxiway node has
                        // been seen the flag stays true.
                        hasTaxiwayPath = true;
                    }
                }
            }

            yield return new WaitForSecondsRealtime(3);
        }
    }

    /// <summary>
    /// Start the logic for step three in tutorial branch one.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BranchOneStepThree()
    {
        debugCounter = 0;
        while (true)
        {
            debugCounter += debug ? 1 : 0;
            if (debugCounter > 15)
            {
                UnityEngine.Debug.Log("BranchOneStepThree");
                debugCounter = 0;
            }

            // Fence presence comes from the tile count. Fence gates come from the object scan
            // below.
            hasBuiltFence = TiledObjectsManager.fenceCount > 0;
            hasBuiltFenceGate = false;
            hasOpenStandWhichAllowsGA = false;

            DynamicSimpleArray<PlaceableObject> placeableObjects = BuildingController.Instance.allObjectsArray;

            for (int i = 0; i < placeableObjects.Length; i++)
            {
                // Once an activated GA stand is found, further stands are not examined. Objects
                // still go through the door check below.
                if(!hasOpenStandWhichAllowsGA)
                    if (placeableObjects.array[i] is StandModel stand)
                    {
                        if (stand.isActivated && stand.AcceptGA)
                        {
                            hasOpenStandWhichAllowsGA = true;
                            // Skips the fence gate check for this object only; the loop carries
                            // on.
                            continue;
                        }
                    }

                if(placeableObjects.array[i] is PlaceableDoor door)
                {
                    if(door.itemType == Enums.ItemType.FenceGate)
                    {
                        hasBuiltFenceGate = true;
                    }
                }
            }

            yield return new WaitForSecondsRealtime(3);
        }
    }

    /// <summary>
    /// Start the logic for step four in tutorial branch one.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BranchOneStepFour()
    {
        debugCounter = 0;
        while (true)
        {
            debugCounter += debug ? 1 : 0;
            if (debugCounter > 15)
            {
                UnityEngine.Debug.Log("BranchOneStepFour");
                debugCounter = 0;
            }

            hasPlacedServiceRoad = false;
            hasPlacedParkingObject = false;

            DynamicSimpleArray<PlaceableObject> placeableObjects = BuildingController.Instance.allObjectsArray;

            for (int i = 0; i < placeableObjects.Length; i++)
            {
                // A road counts only when it is a service road. Other roads fall through to the
                // structure check, which they do not match.
                if (placeableObjects.array[i] is PlaceableRoad roadItem && roadItem.roadType == Enums.RoadType.ServiceRoad)
                {
                    hasPlacedServiceRoad = true;
                }
                else if (placeableObjects.array[i] is PlaceableStructure structure)
                {
                    // Either a vehicle depot or a service vehicle parking lot satisfies the
                    // parking step.
                    if (structure.structureType == Enums.StructureType.VehicleDepot
                        || structure.structureType == Enums.StructureType.ServiceVehicleParkingLot)
                    {
                        hasPlacedParkingObject = true;
                    }
                }
            }

            yield return new WaitForSecondsRealtime(3);
        }
    }
    #endregion

    #region Branch Two
    /// <summary>
    /// Start the logic for step one in tutorial branch two.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BranchTwoStepOne()
    {
        debugCounter = 0;
        // Set when this scan starts and never cleared here, so heatmap status changes stay allowed
        // after this tutorial ends.
        canChangeHeatmapStatus = true;

        while (true)
        {
            debugCounter += debug ? 1 : 0;
            if (debugCounter > 15)
            {
                UnityEngine.Debug.Log("BranchTwoStepOne");
                debugCounter = 0;
            }

            hasPlacedBusStop = false;
            hasPlacedCarStop = false;
            hasPlacedDoor = false;
            // Sidewalk and terminal presence come from tile counts, not from the object scan.
            hasSidewalk = TiledObjectsManager.sidewalkCount > 0;
            hasPlacedTerminalFoundation = TiledObjectsManager.terminalCount > 0;

            DynamicSimpleArray<PlaceableObject> placeableObjects = BuildingController.Instance.allObjectsArray;

            for (int i = 0; i < placeableObjects.Length; i++)
            {
                if (placeableObjects.array[i] is PlaceableStructure structure)
                {
                    if (structure.structureType == Enums.StructureType.BusStop)
                    {
                        hasPlacedBusStop = true;
                    }
                    else if (structure.structureType == Enums.StructureType.CarStop)
                    {
                        hasPlacedCarStop = true;
                    }
                }
                else if (placeableObjects.array[i] is PlaceableItem item)
                {
                    // Any door type counts here, not just a specific item type.
                    if(item is PlaceableDoor)
                    {
                        hasPlacedDoor = true;
                    }
                }
            }

            yield return new WaitForSecondsRealtime(3);
        }
    }

    /// <summary>
    /// Start the logic for step two in tutorial branch two.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BranchTwoStepTwo()
    {
        debugCounter = 0;
        while (true)
        {
            debugCounter += debug ? 1 : 0;
            if (debugCounter > 15)
            {
                UnityEngine.Debug.Log("BranchTwoStepTwo");
                debugCounter = 0;
            }

            hasPlant = false;
            hasStaffRoom = false;
            // Floor progress is taken from the tile manager's change flag, not from a count.
            hasFloor = TiledObjectsManager.floorChanged;

            DynamicSimpleArray<PlaceableObject> placeableObjects = BuildingController.Instance.allObjectsArray;

            for (int i = 0; i < placeableObjects.Length; i++)
            {
                if (placeableObjects.array[i] is PlaceableItem item)
                {
                    // Once a plant or hedge is found, later items are not re-evaluated in this
                    // pass.
                    if (!hasPlant)
                        hasPlant = item.itemType == Enums.ItemType.Plant || item.itemType == Enums.ItemType.Hedge;
                }
                else if(placeableObjects.array[i] is PlaceableRoom room)
                {
                    if (room.roomType == Enums.RoomType.StaffRoom)
                    {
                        hasStaffRoom = true;

                        // hasStaffRoomWithPlacedDesk is only ever set to true here and never
                        // cleared, so once a staff room has held a desk the flag stays true even
                        // if the desk is removed.
                        if(!hasStaffRoomWithPlacedDesk)
                        {
                            // Can Create freezes / editor crash by adding new items
                            hasStaffRoomWithPlacedDesk = room.CheckIfItemExistInRoom(Enums.ItemType.OfficeDesk, false, true);
                        }
                    }

                }
            }

            yield return new WaitForSecondsRealtime(3);
        }
    }

    /// <summary>
    /// Start the logic for step three in tutorial branch two.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BranchTwoStepFour()
    {
        debugCounter = 0;

        while (true)
        {
            debugCounter += debug ? 1 : 0;
            if (debugCounter > 15)
            {
                UnityEngine.Debug.Log("BranchTwoStepFour");
                debugCounter = 0;
            }

            hasConnectedStand = false;
            hasPlacedCheckInDesk = false;
            hasPlacedSecurityCheckpoint = false;
            hasPlacedSecureZoneExit = false;
            hasBoardingDesk = false;
            hasCommercialRunway = false;

            DynamicSimpleArray<PlaceableObject> placeableObjects = BuildingController.Instance.allObjectsArray;

            for (int i = 0; i < placeableObjects.Length; i++)
            {
                if (placeableObjects.array[i] is RunwayModel runway)
                {
                    if (!hasCommercialRunway)
                    {
                        // The first runway that accepts commercial flights fixes the flag true for
                        // this pass.
                        hasCommercialRunway = runway.acceptCommercial;
                    }
                }
                else if (placeableObjects.array[i] is StandModel stand)
                {
                    // A stand counts as connected once at least one boarding desk is attached to
                    // it.
                    if (stand.BoardingDesks.Count > 0){ 
                        hasConnectedStand = true;
                    }
                }
                else if (placeableObjects.array[i] is PlaceableItem item)
                {
                    if (item.itemType == Enums.ItemType.CheckInDesk)
                    {
                        hasPlacedCheckInDesk = true;
                    }
                    else if (item.itemType == Enums.ItemType.SecurityCheckpoint)
                    {
                        hasPlacedSecurityCheckpoint = true;
                    }
                    else if(item.itemType == Enums.ItemType.SecureAreaExit)
                    {
                        hasPlacedSecureZoneExit = true;
                    }
                    else if(item.itemType == Enums.ItemType.BoardingDesk && item.isBuilt)
                    {
                        hasBoardingDesk = true;
                    }
                }
            }

            // hasSecureZone is never cleared here, so once the zone check passes it stays true.
            if(!hasSecureZone)
                hasSecureZone = ZoneAreaManager.IsSecureButNotStaff();

            yield return new WaitForSecondsRealtime(3);
        }
    }

    /// <summary>
    /// Start the logic for step five in tutorial branch two.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BranchTwoStepFive()
    {
        debugCounter = 0;
        while (true)
        {
            debugCounter += debug ? 1 : 0;
            if (debugCounter > 15)
            {
                UnityEngine.Debug.Log("BranchTwoStepFive");
                debugCounter = 0;
            }

            hasOpenStandWhichAllowsCom = false;

            DynamicSimpleArray<PlaceableObject> placeableObjects = BuildingController.Instance.allObjectsArray;

            for (int i = 0; i < placeableObjects.Length; i++)
            {
                if (placeableObjects.array[i] is StandModel stand)
                {
                    // A stand that is activated but does not accept GA is treated as open to
                    // commercial traffic. The first one found ends the scan.
                    if (stand.isActivated && !stand.AcceptGA)
                    {
                        hasOpenStandWhichAllowsCom = true;
                        break;
                    }
                }

            }

            yield return new WaitForSecondsRealtime(3);
        }
    }

    /// <summary>
    /// Start the logic for step seven in tutorial branch two.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BranchTwoStepSeven()
    {
        debugCounter = 0;
        while (true)
        {
            debugCounter += debug ? 1 : 0;
            if (debugCounter > 15)
            {
                UnityEngine.Debug.Log("BranchTwoStepSeven");
                debugCounter = 0;
            }

            hasConnectedHangar = false;
            hasBuiltBSPS = false;

            DynamicSimpleArray<PlaceableObject> placeableObjects = BuildingController.Instance.allObjectsArray;

            for (int i = 0; i < placeableObjects.Length; i++)
            {
                if (placeableObjects.array[i] is PlaceableStructure structure)
                {
                    // Hangars and bird strike prevention count only when built. The hangar flag is
                    // set for any built hangar, without checking a runway connection.
                    if (structure.isBuilt)
                    {
                        if (structure.structureType == Enums.StructureType.AircraftHangar)
                        {
                            hasConnectedHangar = true;
                        }
                        else if (structure.structureType == Enums.StructureType.BirdStrikePrevention)
                        {
                            hasBuiltBSPS = true;
                        }
                    }
                }
            }

            yield return new WaitForSecondsRealtime(3);
        }
    }
    #endregion

    #region Branch Three
    /// <summary>
    /// Start the logic for step one in tutorial branch three.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BranchThreeStepOne()
    {
        debugCounter = 0;
        while (true)
        {
            debugCounter += debug ? 1 : 0;
            if (debugCounter > 15)
            {
                UnityEngine.Debug.Log("BranchThreeStepOne");
                debugCounter = 0;
            }

            hasSmallConcreteOrAsphaltStand = false;
            hasMediumCheckInDesk = false;

            DynamicSimpleArray<PlaceableObject> placeableObjects = BuildingController.Instance.allObjectsArray;

            for (int i = 0; i < placeableObjects.Length; i++)
            {
                if (placeableObjects.array[i] is StandModel stand)
                {
                    // Only small stands with an asphalt or concrete foundation qualify. Grass or
                    // other foundations do not.
                    if (stand.objectSize == Enums.ThreeStepScale.Small && (stand.Foundation == Enums.FoundationType.Asphalt 
                        || stand.Foundation == Enums.FoundationType.Concrete))
                    {
                        hasSmallConcreteOrAsphaltStand = true;
                    }
                }
                else if(placeableObjects.array[i] is CheckInDeskController deskController)
                {
                    // Once a medium check-in desk is seen, later desks cannot clear the flag in
                    // the same pass.
                    if (!hasMediumCheckInDesk)
                    {
                        hasMediumCheckInDesk = deskController.objectSize == Enums.ThreeStepScale.Medium;
                    }
                }

            }

            yield return new WaitForSecondsRealtime(3);
        }
    }

    /// <summary>
    /// Start the logic for step two in tutorial branch three.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BranchThreeStepTwo()
    {
        debugCounter = 0;
        while (true)
        {
            debugCounter += debug ? 1 : 0;
            if (debugCounter > 15)
            {
                UnityEngine.Debug.Log("BranchThreeStepTwo");
                debugCounter = 0;
            }

            // Only the open shop room flag is reset each pass. hasShopRoomWithCounterAndShelves is
            // never cleared here, so it stays true once set.
            hasOpenShopRoom = false;

            DynamicSimpleArray<PlaceableObject> placeableObjects = BuildingController.Instance.allObjectsArray;

            for (int i = 0; i < placeableObjects.Length; i++)
            {
                if (placeableObjects.array[i] is PlaceableRoom room)
                {
                    if (room.roomType == Enums.RoomType.ShopRoom)
                    {
                        if (!hasOpenShopRoom)
                        {
                            hasOpenShopRoom = room.isActivated;
                        }

                        if (!hasShopRoomWithCounterAndShelves)
                        {
                            // The shelf and counter checks pass different flags to
                            // CheckIfItemExistInRoom, so the two items are looked up with
                            // different options.
                            if(room.CheckIfItemExistInRoom(Enums.ItemType.Shelf, true, true) 
                                && room.CheckIfItemExistInRoom(Enums.ItemType.ShopCounter, true, false))
                            {
                                hasShopRoomWithCounterAndShelves = true;
                                // Ends the whole scan, so rooms after this one are not examined
                                // for hasOpenShopRoom in this pass.
                                break;
                            }
                        }

                    }
                }

            }
            yield return new WaitForSecondsRealtime(3);
        }
    }

    /// <summary>
    /// Start the logic for step three in tutorial branch three.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BranchThreeStepThree()
    {
        debugCounter = 0;
        while (true)
        {
            debugCounter += debug ? 1 : 0;
            if (debugCounter > 15)
            {
                UnityEngine.Debug.Log("BranchThreeStepThree");
                debugCounter = 0;
            }
            hasBaggageBay = false;
            hasStandWithBaggageBayConnection = false;
            hasCheckInDeskWithBaggageBayConnection = false;
            hasConnectedBaggageBay = false;
            hasConveyorBelt = false;
            hasDomesticActivatedBaggageClaimArea = false;
            hasDomesticBaggageClaimAreaWithBaggageBayConnection = false;
            hasDomesticBaggageClaimAreaWithConveyorBelt = false;

            DynamicSimpleArray<PlaceableObject> placeableObjects = BuildingController.Instance.allObjectsArray;

            for (int i = 0; i < placeableObjects.Length; i++)
            {
                // A stand connected to a baggage bay is handled here, and its other checks are
                // skipped for this object.
                if (placeableObjects.array[i] is StandModel stand && stand.IsConnected(Enums.ConnectableObjectType.BaggageBay))
                {
                    hasStandWithBaggageBayConnection = true;
                }
                else if (placeableObjects.array[i] is PlaceableItem item && item.isBuilt)
                {
                    if (item is CheckInDeskController controller)
                    {
                        if (!hasCheckInDeskWithBaggageBayConnection)
                        {
                            hasCheckInDeskWithBaggageBayConnection = controller.IsTutorialConnected();
                        }
                    }
                    else if (item.itemType == Enums.ItemType.BaggageBay)
                    {
                        hasBaggageBay = true;
                        if (!hasConnectedBaggageBay)
                        {
                            // Baggage bay items are treated as road-connectable objects for the
                            // connection check.
                            hasConnectedBaggageBay = (item as IRoadConnectableObject).IsConnected();
                        }
                    }
                    else if (item.itemType == Enums.ItemType.ConveyorBelt)
                    {
                        hasConveyorBelt = true;
                    }
                }
                else if (placeableObjects.array[i] is BaggageClaimRoom baggageClaimRoom)
                {
                    // Each baggage claim flag latches within a pass. The first room that meets a
                    // condition fixes it, and later rooms are checked only for flags still false.
                    if (!hasDomesticActivatedBaggageClaimArea)
                    {
                        hasDomesticActivatedBaggageClaimArea = baggageClaimRoom.isActivated;
                    }

                    if (!hasDomesticBaggageClaimAreaWithBaggageBayConnection)
                    {
                        hasDomesticBaggageClaimAreaWithBaggageBayConnection = baggageClaimRoom.IsConnectedToBaggageBay();
                    }

                    if (!hasDomesticBaggageClaimAreaWithConveyorBelt)
                    {
                        hasDomesticBaggageClaimAreaWithConveyorBelt = baggageClaimRoom.CheckIfItemExistInRoom(Enums.ItemType.ConveyorBelt, true, true);
                    }
                }

            }
            yield return new WaitForSecondsRealtime(3);
        }
    }

    /// <summary>
    /// Start the logic for step four in tutorial branch three.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BranchThreeStepFour()
    {
        debugCounter = 0;
        while (true)
        {
            debugCounter += debug ? 1 : 0;
            if (debugCounter > 15)
            {
                UnityEngine.Debug.Log("BranchThreeStepFour");
                debugCounter = 0;
            }

            hasActivatedBaggageBay = false;

            DynamicSimpleArray<PlaceableObject> placeableObjects = BuildingController.Instance.allObjectsArray;

            for (int i = 0; i < placeableObjects.Length; i++)
            {
                if (placeableObjects.array[i] is PlaceableItem item)
                {
                    // Built baggage bays are examined until an activated one is found. The loop
                    // breaks right after that bay.
                    if (item.isBuilt && item.itemType == Enums.ItemType.BaggageBay && !hasActivatedBaggageBay)
                    {
                        hasActivatedBaggageBay = item.isActivated;
                        if (hasActivatedBaggageBay)
                            break;
                    }
                }
            }

            yield return new WaitForSecondsRealtime(3);
        }
    }

    /// <summary>
    /// Start the logic for step five in tutorial branch three.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BranchThreeStepFive()
    {
        debugCounter = 0;
        while (true)
        {
            debugCounter += debug ? 1 : 0;
            if (debugCounter > 15)
            {
                UnityEngine.Debug.Log("BranchThreeStepFive");
                debugCounter = 0;
            }

            hasGenericConveyorBeltScanner = false;
            hasConveyorBeltCargoDestroyer = false;

            DynamicSimpleArray<PlaceableObject> placeableObjects = BuildingController.Instance.allObjectsArray;

            for (int i = 0; i < placeableObjects.Length; i++)
            {
                if (placeableObjects.array[i] is PlaceableItem item)
                {
                    // Scanner and destroyer count only when built.
                    if (item.isBuilt)
                    {
                        if (item.itemType == Enums.ItemType.GenericConveyorBeltScanner)
                        {
                            hasGenericConveyorBeltScanner = true;
                        }
                        else if (item.itemType == Enums.ItemType.ConveyorBeltCargoDestroyer)
                        {
                            hasConveyorBeltCargoDestroyer = true;
                        }
                    }
                }

            }

            yield return new WaitForSecondsRealtime(3);
        }
    }

    /// <summary>
    /// Start the logic for step seven in tutorial branch three.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BranchThreeStepSeven()
    {
        debugCounter = 0;
        while (true)
        {
            debugCounter += debug ? 1 : 0;
            if (debugCounter > 15)
            {
                UnityEngine.Debug.Log("BranchThreeStepSeven");
                debugCounter = 0;
            }

            hasInternationalBoardingDesk = false;
            hasArrivalPassportCheckpoint = false;
            hasDeparturePassportCheckpoint = false;

            DynamicSimpleArray<PlaceableObject> placeableObjects = BuildingController.Instance.allObjectsArray;

            for (int i = 0; i < placeableObjects.Length; i++)
            {
                // Only boarding desks in the international zone count. Desks in other zones fall
                // through to the passport desk check, which they do not match.
                if (placeableObjects.array[i] is BoardingDeskController boardingDesk && boardingDesk.currentSpecificZoneType == Enums.SpecificZoneType.InternationalZone)
                {
                    hasInternationalBoardingDesk = true;
                }
                else if (placeableObjects.array[i] is PassportDeskController passportDesk)
                {
                    // Each passport desk has one direction, so arrival and departure must come
                    // from at least two different desks. Each flag latches on the first match.
                    if (!hasArrivalPassportCheckpoint)
                    {
                        hasArrivalPassportCheckpoint = passportDesk.passthroughDirection == Enums.TravelDirection.Arrival;
                    }

                    if (!hasDeparturePassportCheckpoint)
                    {
                        hasDeparturePassportCheckpoint = passportDesk.passthroughDirection == Enums.TravelDirection.Departure;
                    }
                }

            }

            yield return new WaitForSecondsRealtime(3);
        }
    }
    #endregion

    #endregion

    #region Tutorial Progrssion
    /// <summary>
    /// Checks if the current tutorial completion condition is true and moves to the next tutorial.
    /// </summary>
    /// <param name="forceAdvancement"></param>
    public void TryMoveToNextTutorial(bool forceAdvancement)
    {
        if (allBranches.TryGetValue(currentBranchType, out List<Tutorial> currentBranch))
        {
            // The saved or current index is clamped before use, so an index past the end points at
            // the branch's last tutorial rather than throwing.
            currentIndex = Utils.Clamp(currentIndex, 0, currentBranch.Count - 1);
            Tutorial current = currentBranch[currentIndex];

            // A null slot stops progression here on every check until something replaces it.
            if (current == null)
                return;

            // A tutorial with no completion condition counts as met on the first check.
            // forceAdvancement skips the condition entirely. The completion action only runs here,
            // once per advancement.
            if ((current.completeCondition == null || current.completeCondition.Invoke()) || forceAdvancement)
            {
                current.isCompleted = true;
                current.InvokeStepCompletionAction();

                StartNextTutorialStep();
            }
        }
    }

    /// <summary>
    /// Move to the next tutorial and start its logic.
    /// </summary>
    private void StartNextTutorialStep()
    {
        // Advances to the next tutorial, rolling over into the next branch when the current one
        // runs out. The previous tutorial's scan coroutine is stopped first, so only one scanner
        // writes the progress flags at a time.
        currentIndex++;

        // Stops every coroutine on this component, not just the scan loop of the tutorial being
        // left. Any other coroutine started on this controller ends here as well.
        StopAllCoroutines();
        try
        {
            if (currentIndex >= allBranches[currentBranchType].Count)
            {
                currentIndex = 0;
                // Moving to the next branch steps the enum value by one, so the declaration order
                // of TutorialBranch must match the order the branches are played in.
                currentBranchType++;

                // Observers receive the branch just entered, not the one that was finished.
                NotifyBranchCompleted(currentBranchType);
            }

            // With normal advancement, the Completed branch is the end: its single tutorial uses
            // NeverCompleted. Forcing advancement past it steps to an enum value that has no entry
            // in allBranches. The lookup then throws, and the exception is logged below.
            allBranches[currentBranchType][currentIndex].isActive = true;

            if (allBranches[currentBranchType][currentIndex].coroutine != null)
            {
                StartCoroutine(allBranches[currentBranchType][currentIndex].coroutine);
            }
        }
        catch (Exception e)
        {
            // An exception is logged and swallowed, so the caller sees no error and observers
            // below are still notified.
            UnityEngine.Debug.LogError("[TutorialController]: " + e + " Stack: " + e.StackTrace);
        }
        // Runs on every advancement, including a branch change, after NotifyBranchCompleted when
        // that fired.
        NotifyTutorialCompleted();
    }
    #endregion

    #region Getters
    /// <summary>
    /// Returns the tutorial branch
    /// </summary>
    /// <param name="tutorialBranchType"></param>
    /// <returns>Returns null if no branch is found</returns>
    public List<Tutorial> GetTutorialBranch(Enums.TutorialBranchType tutorialBranchType)
    {
        // Only the three construction branches map here. Introduction and Completed, and any other
        // value, yield null.
        switch (tutorialBranchType)
        {
            case Enums.TutorialBranchType.SmallAirfield:
                return smallAirfieldTutorialBranch;
            case Enums.TutorialBranchType.RegionalAirport:
                return regionalAirportTutorialBranch;
            case Enums.TutorialBranchType.InternationalAirport:
                return internationalAirportTutorialBranch;
            default:
                return null;
        }
    }

    /// <summary>
    /// Gets the currently active branch.
    /// </summary>
    /// <returns>Returns null if no branch is found</returns>
    public List<Tutorial> GetCurrentBranch()
    {
        if (allBranches.TryGetValue(currentBranchType, out List<Tutorial> currentBranch))
        {
            return currentBranch;
        }

        return null;
    }

    /// <summary>
    /// Gets the currently active tutorial.
    /// </summary>
    /// <returns>Returns null if no branch is found</returns>
    public Tutorial GetCurrentTutorial()
    {
        if (allBranches.TryGetValue(currentBranchType, out List<Tutorial> currentBranch))
        {
            // The index is clamped the same way as in TryMoveToNextTutorial, so the getter and the
            // progression check look at the same tutorial.
            return currentBranch[Utils.Clamp(currentIndex, 0, currentBranch.Count - 1)];
        }

        return null;
    }

    /// <summary>
    /// Gets the currently active tutorial step.
    /// </summary>
    /// <param name="index"> The index of the tutorial step in the tutorial steps array </param>
    /// <returns>Returns null if no tutorial step could be found</returns>
    public TutorialStep GetCurrentTutorialStep(out int index)
    {

        Tutorial currentTutorial = GetCurrentTutorial();
        if (currentTutorial != null)
        {
            for (int i = 0; i < currentTutorial.tutorialSteps.Length; i++)
            {
                // The current step is the first one whose condition is still false. Steps are not
                // required to be met in order, so a later step may already be met while an earlier
                // one is not.
                if (!currentTutorial.tutorialSteps[i].stepCompleteCondition.Invoke())
                {
                    index = i;
                    return currentTutorial.tutorialSteps[i];
                }
            }
        }
        // When every step is met, or no tutorial is found, the index is reported as 0 and the step
        // as null.
        index = 0;
        return null;
    }

    #region Introduction
    /// <summary>
    /// Completes the introduction branch.
    /// </summary>
    private void CompleteIntroduction()
    {
        IntroductionCompleted = true;
    }

    /// <summary>
    /// Valid indices run from 0 up to IntroductionSteps minus one. Anything at or above that
    /// returns false with the text "N/A". The introduction tutorial must already exist at slot 0.
    /// </summary>
    public bool TryGetIntroductionText(int index, out string text)
    {
        if(index < introductionTutorialSteps[0].tutorialSteps.Length)
        {
            text = introductionTutorialSteps[0].tutorialSteps[index].instructionText;
            return true;
        }

        text = "N/A";
        return false;
    }
    #endregion

    /// <summary>
    /// Returns the first tutorial of the balled tutorial branch.
    /// Used to restart the tutorial.
    /// </summary>
    /// <param name="tutorialBranchType"></param>
    /// <returns></returns>
    public Tutorial GetFirstTutorial(Enums.TutorialBranchType tutorialBranchType)
    {
        // Only defined for branch types GetTutorialBranch maps. Any other type dereferences a null
        // list.
        return GetTutorialBranch(tutorialBranchType)[0];
    }

    /// <summary>
    /// Returns the last tutorial of the balled tutorial branch.
    /// Used to skip a tutorial step.
    /// </summary>
    /// <param name="tutorialBranchType"></param>
    /// <returns></returns>
    public Tutorial GetLastTutorial(Enums.TutorialBranchType tutorialBranchType)
    {
        // The branch is looked up twice. The last tutorial is at Count - 1, so an empty branch has
        // no last tutorial and the index is out of range.
        return GetTutorialBranch(tutorialBranchType)[GetTutorialBranch(tutorialBranchType).Count - 1];
    }
    #endregion


    /// <summary>
    /// Gives funds to the player followed by a notification email.
    /// </summary>
    public void AddFundsForExpansion()
    {
        // A fixed bonus of 1,000,000 is paid through the economy controller. It runs as the
        // completion action of the regional tutorial whose condition is
        // HasCompletedBranchTwoStepFive, so it pays once per advancement past that tutorial.
        EconomyController.Instance.CollectBonus(1000000f);
        EmailController.Instance.GenerateBonusEmail();
    }


    #region Observer
    /// <summary>
    /// Notifies observers that a tutorial has been completed.
    /// </summary>
    private void NotifyTutorialCompleted()
    {
        // Observers are notified in subscription order.
        for (int i = 0; i < tutorialObservers.Count; i++)
        {
            tutorialObservers[i].NotifyTutorialCompleted();
        }
    }

    /// <summary>
    /// Notifies observers that a branch has been completed.
    /// </summary>
    private void NotifyBranchCompleted(TutorialBranch branch)
    {
        for (int i = 0; i < tutorialObservers.Count; i++)
        {
            tutorialObservers[i].NotifyBranchCompleted(branch);
        }
    }

    /// <summary>
    /// Subscribes the given observer to this singleton class.
    /// </summary>
    /// <param name="observer"></param>
    public void Subscribe(IObserverTutorial observer)
    {
        // Subscribing the same observer twice keeps a single entry, so it is notified once per
        // event.
        Utils.AddIfNotContains(tutorialObservers, observer);
    }

    /// <summary>
    /// Unsubscribes the given observer from this singleton class.
    /// </summary>
    /// <param name="observer"></param>
    public void Unsubscribe(IObserverTutorial observer)
    {
        // Removing an observer that was never subscribed has no effect.
        tutorialObservers.Remove(observer);
    }
    #endregion

}
