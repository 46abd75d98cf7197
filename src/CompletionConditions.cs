/*
 * Tutorial and progression objectives are checked here by parameterless static predicates that
 * read the current state of game-wide singletons: TutorialController flags, AirportController
 * flags and AirportData counters, TrafficController vehicle counts, BusinessController contracts,
 * ProgressionManager projects, JobTaskController patrols and BuildingController structures.
 * Regions group the predicates by branch and step. Most steps end in a HasCompleted… method
 * (PassportBranchCompleted for 3:7) that ANDs that step's predicates, so a step passes only when
 * every listed condition holds at the moment of the call. The class keeps no state, so results
 * follow the live game state and a condition that was true can become false again.
 */
using UnityEngine;

/// <summary>
/// Has no fields; each method reaches the singletons through their Instance property on every call,
/// so the order in which predicates are called does not matter.
/// </summary>
public static class CompletionConditions
{
    #region Auxillary

    /// <summary>
    /// Returns true regardless of game state, for objectives that have no real requirement.
    /// </summary>
    public static bool AlwaysCompleted()
    {
        return true;
    }

    /// <summary>
    /// Returns false regardless of game state, so an objective bound to it can never pass through
    /// this check.
    /// </summary>
    public static bool NeverCompleted()
    {
        return false;
    }

    /// <summary>
    /// Passes straight through the IntroductionCompleted property of the tutorial controller.
    /// </summary>
    public static bool IntroductionCompleted()
    {
        return Singleton<TutorialController>.Instance.IntroductionCompleted;
    }

    #endregion

    #region Branch 1

    #region 1:1 - Build a contractor dropoff side

    /// <summary>
    /// True as soon as the persistent BusinessController holds any current contractor object,
    /// whatever its terms.
    /// </summary>
    public static bool HasContractorContract()
    {
        return SingletonNonDestroy<BusinessController>.Instance.CurrentContractor != null;
    }

    public static bool HasContractorDropOffSite()
    {
        return Singleton<TutorialController>.Instance.hasContractorDropOffSite;
    }

    public static bool HasDeliverySite()
    {
        return Singleton<AirportController>.Instance.hasDeliverySite;
    }

    /// <summary>
    /// Deployment and presence are read from two different ConstructionController calls, so the
    /// step can require both.
    /// </summary>
    public static bool ContractorsAreDeployed()
    {
        return Singleton<ConstructionController>.Instance.ContractorsDeployed();
    }

    public static bool ConstructionWorkersExistInWorld()
    {
        return Singleton<ConstructionController>.Instance.ContractorsExistInWorld();
    }

    /// <summary>
    /// Short-circuits left to right: without a contractor contract, none of the later singleton
    /// reads happen and the result is false.
    /// </summary>
    public static bool HasCompletedBranchOneStepOne()
    {
        return HasContractorContract() && HasContractorDropOffSite() && HasDeliverySite() && ContractorsAreDeployed() && ConstructionWorkersExistInWorld();
    }

    #endregion

    #region 1:2 - Create small grass runway

    /// <summary>
    /// Reads an AirportController flag, while the matching Placed predicate below reads a separate
    /// TutorialController flag, so built and placed can differ.
    /// </summary>
    public static bool HasBuiltSmallGrassRunway()
    {
        return Singleton<AirportController>.Instance.hasRunway;
    }

    public static bool HasPlacedSmallGrassRunway()
    {
        return Singleton<TutorialController>.Instance.hasPlacedRunway;
    }

    public static bool HasBuiltSmallGrassStand()
    {
        return Singleton<AirportController>.Instance.hasSmallStand;
    }

    /// <summary>
    /// Counts small stands rather than reading a flag, e.g. four stands gives false and five or six
    /// gives true.
    /// </summary>
    public static bool HasPlacedFiveSmallGrassStand()
    {
        return Singleton<AirportController>.Instance.smallStandCount >= 5;
    }

    /// <summary>
    /// Reads the same hasTaxiwayFoundation flag as HasPlacedTaxiwayFoundation, so the two
    /// predicates always return the same value.
    /// </summary>
    public static bool HasBuiltTaxiwayFoundation()
    {
        return Singleton<TutorialController>.Instance.hasTaxiwayFoundation;
    }

    public static bool HasPlacedTaxiwayFoundation()
    {
        return Singleton<TutorialController>.Instance.hasTaxiwayFoundation;
    }


    public static bool HasTaxiwayPath()
    {
        return Singleton<TutorialController>.Instance.hasTaxiwayPath;
    }

    public static bool HasBuiltRunwayEntry()
    {
        return Singleton<TutorialController>.Instance.hasRunwayEntry;
    }

    public static bool HasPlacedRunwayEntry()
    {
        return Singleton<TutorialController>.Instance.hasPlacedRunwayEntry;
    }

    public static bool HasBuiltATCTower()
    {
        return Singleton<AirportController>.Instance.hasATC;
    }

    /// <summary>
    /// Checks the built variants of runway, stand and runway entry; the placed predicates and the
    /// five-stand count are not part of this conjunction.
    /// </summary>
    public static bool HasCompletedBranchOneStepTwo()
    {
        return HasBuiltSmallGrassRunway() && HasBuiltSmallGrassStand() && HasBuiltTaxiwayFoundation() && HasTaxiwayPath() && HasBuiltRunwayEntry() && HasBuiltATCTower();
    }

    #endregion

    #region 1:3 - Small airport- requirements for opening

    /// <summary>
    /// Both conditions are needed: the runway must be built and AirportController must also report
    /// an open runway.
    /// </summary>
    public static bool HasOpenSmallRunway()
    {
        return HasBuiltSmallGrassRunway() && Singleton<AirportController>.Instance.hasOpenRunway;
    }

    public static bool HasOpenSmallStandWhichAllowsGA()
    {
        return Singleton<TutorialController>.Instance.hasOpenStandWhichAllowsGA;
    }

    /// <summary>
    /// The airportStatus field is used directly as a bool, with true meaning the airport is open.
    /// </summary>
    public static bool HasOpenAirport()
    {
        return Singleton<AirportController>.Instance.AirportData.airportStatus;
    }

    /// <summary>
    /// Reads the airport's stored always-accept-GA setting, so the player must have switched it on
    /// rather than just accepting single flights.
    /// </summary>
    public static bool AlwaysAcceptGA()
    {
        return Singleton<AirportController>.Instance.AirportData.alwaysAcceptGA;
    }

    /// <summary>
    /// Cumulative landing counter with a threshold of five: four landings fail, five or more pass.
    /// </summary>
    public static bool HasLandedFiveGAFlights()
    {
        return Singleton<AirportController>.Instance.AirportData.nbrLandedGAFlights >= 5;
    }

    public static bool HasBuiltFence()
    {
        return Singleton<TutorialController>.Instance.hasBuiltFence;
    }

    public static bool HasBuiltFenceGate()
    {
        return Singleton<TutorialController>.Instance.hasBuiltFenceGate;
    }

    /// <summary>
    /// Seven conditions, starting with HasOpenSmallRunway, which itself requires the runway to be
    /// built first.
    /// </summary>
    public static bool HasCompletedBranchOneStepThree()
    {
        return HasOpenSmallRunway() && HasOpenSmallStandWhichAllowsGA() && HasOpenAirport() && AlwaysAcceptGA() && HasLandedFiveGAFlights() && HasBuiltFence() && HasBuiltFenceGate();
    }

    #endregion

    #region 1:4 - Vehicle infrastructure requirements

    /// <summary>
    /// Checkpoint and fuel-depot state come from AirportController, while service road and parking
    /// come from TutorialController flags.
    /// </summary>
    public static bool HasPlacedVehicleCheckpoint()
    {
        return Singleton<AirportController>.Instance.hasPlacedVehicleCheckpoint;
    }
    public static bool HasPlacedServiceRoad()
    {
        return Singleton<TutorialController>.Instance.hasPlacedServiceRoad;
    }
    public static bool HasPlacedParkingObject()
    {
        return Singleton<TutorialController>.Instance.hasPlacedParkingObject;
    }
    public static bool HasConnectedAvgasFuelDepot()
    {
        return Singleton<AirportController>.Instance.hasConnectedAvgasFuelDepot;
    }
    /// <summary>
    /// All four vehicle infrastructure conditions must hold at the same time.
    /// </summary>
    public static bool HasCompletedBranchOneStepFour()
    {
        return HasPlacedVehicleCheckpoint() && HasPlacedServiceRoad() && HasPlacedParkingObject() && HasConnectedAvgasFuelDepot();
    }

    #endregion

    #region 1:5 - Refueling requirements

    /// <summary>
    /// Counts live fuel trucks of the Avgas 100LL type in the world; one truck is enough.
    /// </summary>
    public static bool HasAvgas100LLFuelTruck()
    {
        return Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Enums.VehicleType.FuelTruckAvgas100LL) > 0;
    }
    /// <summary>
    /// True when the persistent BusinessController holds any current aviation fuel supplier.
    /// </summary>
    public static bool HasAviationFuelSupplier()
    {
        return SingletonNonDestroy<BusinessController>.Instance.CurrentAviationFuelSupplier != null;
    }
    public static bool HasAvgas100LLFuelDepotWithContent()
    {
        return Singleton<AirportController>.Instance.hasAvgasFuelDepotWithContent;
    }
    /// <summary>
    /// Content on the truck is checked separately from content in the depot, so a filled depot with
    /// an empty truck still fails the step.
    /// </summary>
    public static bool HasAvgas100LLFuelTruckWithContent()
    {
        return Singleton<TrafficController>.Instance.HasFuelTruckWithContent(Enums.VehicleType.FuelTruckAvgas100LL);
    }
    public static bool HasEnabledAvgas100LLFuelService()
    {
        return Singleton<AirportController>.Instance.AirportData.avgas100LLRefuelingServiceEnabled;
    }
    /// <summary>
    /// Reads the refueled GA flight counter, field spelled nbrRefueldGAFlights; five or more
    /// passes.
    /// </summary>
    public static bool HasRefueledFiveGAFlights()
    {
        return Singleton<AirportController>.Instance.AirportData.nbrRefueldGAFlights >= 5;
    }
    /// <summary>
    /// Short-circuits in order truck, supplier, depot content, truck content, service enabled, then
    /// five refuels.
    /// </summary>
    public static bool HasCompletedBranchOneStepFive()
    {
        return HasAvgas100LLFuelTruck() && HasAviationFuelSupplier() && HasAvgas100LLFuelDepotWithContent() && HasAvgas100LLFuelTruckWithContent() && HasEnabledAvgas100LLFuelService() && HasRefueledFiveGAFlights();
    }

    #endregion

    #endregion

    #region Branch 2

    #region 2:1 Staff and supporting infrastructure- intro

    public static bool HasPlacedTerminalFoundation()
    {
        return Singleton<TutorialController>.Instance.hasPlacedTerminalFoundation;
    }
    public static bool HasPlacedDoor()
    {
        return Singleton<TutorialController>.Instance.hasPlacedDoor;
    }
    /// <summary>
    /// Needs both the bus stop flag and the car stop flag; either one alone returns false.
    /// </summary>
    public static bool HasPlacedBusStopAndCarDropOff()
    {
        return Singleton<TutorialController>.Instance.hasPlacedBusStop && Singleton<TutorialController>.Instance.hasPlacedCarStop;
    }
    public static bool HasSidewalk()
    {
        return Singleton<TutorialController>.Instance.hasSidewalk;
    }
    /// <summary>
    /// Unlike its neighbours this reads a UI singleton, InteractionPanelUI, so it becomes true once
    /// the heatmap panel flag is set there.
    /// </summary>
    public static bool HasOpenedHeatmap()
    {
        return Singleton<InteractionPanelUI>.Instance.hasOpenedHeatmaps;
    }
    /// <summary>
    /// Reuses ConstructionWorkersExistInWorld from step 1:1, so construction workers must still be
    /// present when this step is checked.
    /// </summary>
    public static bool HasCompletedBranchTwoStepOne()
    {
        return ConstructionWorkersExistInWorld() && HasPlacedTerminalFoundation() && HasPlacedDoor() && HasPlacedBusStopAndCarDropOff() && HasSidewalk() && HasOpenedHeatmap();
    }

    #endregion

    #region 2:2 Small passenger terminal

    public static bool HasPlacedCheckInDesks()
    {
        return Singleton<TutorialController>.Instance.hasPlacedCheckInDesk;
    }
    public static bool HasZonedSecureArea()
    {
        return Singleton<TutorialController>.Instance.hasSecureZone;
    }
    public static bool HasBuiltSecurityCheckPoint()
    {
        return Singleton<AirportController>.Instance.hasSecurityCheckpoint;
    }
    /// <summary>
    /// Placed check from TutorialController; HasBuiltSecurityCheckPoint above reads a separate
    /// AirportController flag.
    /// </summary>
    public static bool HasPlacedSecurityCheckPoint()
    {
        return Singleton<TutorialController>.Instance.hasPlacedSecurityCheckpoint;
    }
    public static bool HasBoardingDesk()
    {
        return Singleton<TutorialController>.Instance.hasBoardingDesk;
    }
    public static bool HasStandForCommercialFlight()
    {
        return Singleton<AirportController>.Instance.hasCommercialStand;
    }
    public static bool HasRunwayForCommercialFlight()
    {
        return Singleton<TutorialController>.Instance.hasCommercialRunway;
    }
    public static bool HasConnectedStand()
    {
        return Singleton<TutorialController>.Instance.hasConnectedStand;
    }
    public static bool HasPlacedSecureZoneExit()
    {
        return Singleton<TutorialController>.Instance.hasPlacedSecureZoneExit;
    }
    /// <summary>
    /// Uses the placed security checkpoint rather than the built one, and requires a commercial
    /// stand and runway as well as the terminal pieces.
    /// </summary>
    public static bool HasCompletedBranchTwoStepTwo()
    {
        return HasPlacedCheckInDesks() && HasZonedSecureArea() && HasPlacedSecurityCheckPoint() && HasBoardingDesk() && HasStandForCommercialFlight() && HasConnectedStand() && HasPlacedSecureZoneExit() && HasRunwayForCommercialFlight();
    }

    #endregion

    #region 2:3 Interior Decoration

    public static bool HasStaffRoom()
    {
        return Singleton<TutorialController>.Instance.hasStaffRoom;
    }
    public static bool StaffRoomWithPlacedDeskExist()
    {
        return Singleton<TutorialController>.Instance.hasStaffRoomWithPlacedDesk;
    }
    public static bool HasFloor()
    {
        return Singleton<TutorialController>.Instance.hasFloor;
    }
    public static bool HasPlacedPlant()
    {
        return Singleton<TutorialController>.Instance.hasPlant;
    }
    public static bool HasCompletedBranchTwoStepThree()
    {
        return HasStaffRoom() && StaffRoomWithPlacedDeskExist() && HasFloor() && HasPlacedPlant();
    }


    #endregion

    #region 2:4 Hire admin and commercial license

    /// <summary>
    /// Counts admins hired through AirportController; HasTwoWorkingAdmins asks ProgressionManager
    /// instead, and the admin step requires both counts to reach two.
    /// </summary>
    public static bool HasTwoAdmin()
    {
        return Singleton<AirportController>.Instance.GetHiredEmployeesCount(Enums.EmployeeType.Admin) >= 2;
    }
    public static bool HasTwoWorkingAdmins()
    {
        return Singleton<ProgressionManager>.Instance.GetNbrHiredAdmins() >= 2;
    }
    /// <summary>
    /// In sandbox mode with projects unlocked this is always true; otherwise it is true only when
    /// ProgressionManager returns a non-null active project for index 0 whose type is
    /// CommercialLicense, and any other project there gives false.
    /// </summary>
    public static bool HasStartedCommercialLicense()
    {
        if (GameDataController.Sandbox.ProjectsUnlocked)
        {
            return true;
        }
        else if(Singleton<ProgressionManager>.Instance.GetActiveProject(0) != null && Singleton<ProgressionManager>.Instance.GetActiveProject(0).SpecificProjectType == Enums.SpecificProjectType.CommercialLicense)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Constant true, so this condition passes as soon as it is checked.
    /// </summary>
    public static bool HasHoveredGARating()
    {
        return true;
    }
    /// <summary>
    /// Asks ProgressionManager for the stored completion status of the CommercialLicense project
    /// type.
    /// </summary>
    public static bool HasCompletedCommercialLicense()
    {
        return Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.CommercialLicense);
    }
    /// <summary>
    /// Completion needs two admins by both counts and a finished license; the started-license and
    /// GA-rating predicates are not part of it.
    /// </summary>
    public static bool HasCompletedBranchAdmin()
    {
        return HasTwoAdmin() && HasTwoWorkingAdmins() && HasCompletedCommercialLicense();
    }

    #endregion

    #region 2:5 Hire of staff and service broadcast

    /// <summary>
    /// Each of the three hiring checks needs four or more employees of its type; three hired of any
    /// one type fails the step.
    /// </summary>
    public static bool HasHiredFourAirportStaff()
    {
        return Singleton<AirportController>.Instance.GetHiredEmployeesCount(Enums.EmployeeType.PassengerServiceAgent) >= 4;
    }
    public static bool HasHiredFourSecurityStaff()
    {
        return Singleton<AirportController>.Instance.GetHiredEmployeesCount(Enums.EmployeeType.SecurityOfficer) >= 4;
    }
    public static bool HasHiredFourRampAgents()
    {
        return Singleton<AirportController>.Instance.GetHiredEmployeesCount(Enums.EmployeeType.RampAgent) >= 4;
    }
    /// <summary>
    /// Needs at least one employee of each of the three service types whose model reports
    /// hasDeboarded; hiring alone is not enough.
    /// </summary>
    public static bool TutorialStaffHasArrived()
    {
        bool passengerServiceAgentHasArrived = false;
        bool securityOfficerHasArrived = false;
        bool rampAgentHasArrived = false;

        // Walks the airport's full employee list; with an empty list all three flags stay false
        // and the method returns false.
        for (int i = 0; i < Singleton<AirportController>.Instance.allEmployees.Count; i++)
        {
            EmployeeController employeeController = Singleton<AirportController>.Instance.allEmployees[i];
            if (employeeController.EmployeeModel.employeeType == Enums.EmployeeType.PassengerServiceAgent)
            {
                if (employeeController.EmployeeModel.hasDeboarded)
                {
                    passengerServiceAgentHasArrived = true;
                    // Skips the early-exit test below once this employee has set a flag, so the
                    // loop may run to the end even after all three types have arrived.
                    continue;
                }
            }
            else if (employeeController.EmployeeModel.employeeType == Enums.EmployeeType.SecurityOfficer)
            {
                if (employeeController.EmployeeModel.hasDeboarded)
                {
                    securityOfficerHasArrived = true;
                    continue;
                }
            }
            else if (employeeController.EmployeeModel.employeeType == Enums.EmployeeType.RampAgent)
            {
                if (employeeController.EmployeeModel.hasDeboarded)
                {
                    rampAgentHasArrived = true;
                    continue;
                }
            }

            // The break is only an early exit; correctness comes from the return line, e.g.
            // deboarded agent, officer and ramp agent in that order all hit continue, the loop
            // ends naturally and the result is still true.
            if (passengerServiceAgentHasArrived && securityOfficerHasArrived && rampAgentHasArrived)
            {
                break;
            }
        }

        return passengerServiceAgentHasArrived && securityOfficerHasArrived && rampAgentHasArrived;
    }
    /// <summary>
    /// Reads the stored on/off setting for the ramp agent service round in AirportData.
    /// </summary>
    public static bool RampAgentServiceEnabled()
    {
        return Singleton<AirportController>.Instance.AirportData.rampAgentServiceRoundEnabled;
    }

    /// <summary>
    /// Four hires of each type must exist, at least one of each must have deboarded, and the ramp
    /// agent round must be enabled.
    /// </summary>
    public static bool HasCompletedBranchTwoStepFour()
    {
        return HasHiredFourAirportStaff() && HasHiredFourSecurityStaff() && HasHiredFourRampAgents() && TutorialStaffHasArrived() && RampAgentServiceEnabled();
    }

    #endregion

    #region 2:6 Commercial flights

    /// <summary>
    /// Asks the persistent BusinessController whether it holds an Airline business with class
    /// Unspecified and the third argument set to true.
    /// </summary>
    public static bool HasSignedSmallAirlineContract()
    {
        return SingletonNonDestroy<BusinessController>.Instance.HasBusinessType(Enums.BusinessType.Airline, Enums.BusinessClass.Unspecified, true);
    }
    public static bool HasOpenStandWhichAllowsCommercialFlight()
    {
        return Singleton<TutorialController>.Instance.hasOpenStandWhichAllowsCom;
    }
    public static bool HasPlannedFlight()
    {
        return Singleton<AirTrafficController>.Instance.HasPlannedFlight();
    }
    public static bool HasProcessedACommercialFlight()
    {
        // Counter field is spelled nbrProcessedCommercialFlighs; zero gives false, any positive
        // count gives true.
        return Singleton<AirportController>.Instance.AirportData.nbrProcessedCommercialFlighs > 0;
    }
    public static bool HasProcessed5CommercialFlights()
    {
        return Singleton<AirportController>.Instance.AirportData.nbrProcessedCommercialFlighs >= 5;
    }
    /// <summary>
    /// The single-flight check is implied by the five-flight check, so in practice the result
    /// hinges on the count reaching five.
    /// </summary>
    public static bool HasCompletedBranchTwoStepFive()
    {
        return HasSignedSmallAirlineContract() && HasOpenStandWhichAllowsCommercialFlight() && HasPlannedFlight() && HasProcessedACommercialFlight() && HasProcessed5CommercialFlights();
    }

    #endregion

    #region 2:7 Emergencies project

    /// <summary>
    /// Uses the ProgressionManager completion status for the EmergencyUnits project type.
    /// </summary>
    public static bool HasCompletedEmergenciesProject()
    {
        return Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.EmergencyUnits);
    }
    public static bool HasBuiltPoliceStation()
    {
        return Singleton<AirportController>.Instance.hasBuiltPoliceStation;
    }
    public static bool HasBuiltEmergencyResponseStation()
    {
        return Singleton<AirportController>.Instance.hasBuiltEmergencyResponseStation;
    }
    /// <summary>
    /// Needs at least one police car, one fire truck and one ambulance in the world; stops counting
    /// at the first type that has none.
    /// </summary>
    public static bool HasAirportEmergencyVehicles()
    {
        return Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Enums.VehicleType.AirportPoliceCar) > 0 && Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Enums.VehicleType.FireTruck) > 0 && Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Enums.VehicleType.Ambulance) > 0;
    }
    public static bool HasConnectedHangar()
    {
        return Singleton<TutorialController>.Instance.hasConnectedHangar;
    }
    public static bool HasBuiltBSPS()
    {
        return Singleton<TutorialController>.Instance.hasBuiltBSPS;
    }
    /// <summary>
    /// Combines the finished emergency project, both stations, all three vehicle types, a connected
    /// hangar and the BSPS flag.
    /// </summary>
    public static bool HasCompletedBranchTwoStepSix()
    {
        return HasCompletedEmergenciesProject() && HasBuiltPoliceStation() && HasBuiltEmergencyResponseStation() && HasAirportEmergencyVehicles() && HasConnectedHangar() && HasBuiltBSPS();
    }

    #endregion

    #region 2:8 Job tasks

    /// <summary>
    /// Patrol state lives on JobTaskController, not on the tutorial controller.
    /// </summary>
    public static bool InsidePatrolExists()
    {
        return Singleton<JobTaskController>.Instance.hasInsidePatrol;
    }
    public static bool OutsidePatrolExists()
    {
        return Singleton<JobTaskController>.Instance.hasOutsidePatrol;
    }
    public static bool HasDeletedPatrol()
    {
        return Singleton<JobTaskController>.Instance.hasDeletedPatrol;
    }
    /// <summary>
    /// Requires an inside patrol, an outside patrol and a recorded patrol deletion; the deletion
    /// flag is a separate flag, so creating patrols alone does not finish the step.
    /// </summary>
    public static bool HasCompletedBranchTwoStepSeven()
    {
        return InsidePatrolExists() && OutsidePatrolExists() && HasDeletedPatrol();
    }

    #endregion

    #endregion

    #region Branch 3

    #region 3:1 Commercial airport requirements

    /// <summary>
    /// Delegates to AirportData, which decides whether any area has been unlocked.
    /// </summary>
    public static bool HasUnlockedAnyArea()
    {
        return Singleton<AirportController>.Instance.AirportData.HasUnlockedAnyArea();
    }
    public static bool HasMediumRunway()
    {
        return Singleton<AirportController>.Instance.hasMediumClassRunway;
    }
    public static bool HasMediumStand()
    {
        return Singleton<AirportController>.Instance.hasMediumStand;
    }
    /// <summary>
    /// Only small stands of concrete or asphalt count here; HasConcreteOrAsphaltStand in branch 4
    /// reads a broader AirportController flag.
    /// </summary>
    public static bool HasSmallConcreteOrAsphaltStand()
    {
        return Singleton<TutorialController>.Instance.hasSmallConcreteOrAsphaltStand;
    }
    public static bool HasHiredProcurementDirector()
    {
        return Singleton<AirportController>.Instance.HasHiredEmployeeType(Enums.EmployeeType.ProcurementDirector);
    }
    public static bool HasJetA1FuelDepot()
    {
        return Singleton<AirportController>.Instance.hasConnectedJetA1FuelDepot;
    }
    public static bool HasJetA1FuelTruck()
    {
        return Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Enums.VehicleType.FuelTruckJetA1) > 0;
    }
    public static bool HasEnabledJetA1FuelService()
    {
        return Singleton<AirportController>.Instance.AirportData.jetA1RefuelingServiceEnabled;
    }
    /// <summary>
    /// Either a regular or a large pushback truck satisfies the condition; both counts are checked
    /// with an OR.
    /// </summary>
    public static bool HasPushBackTruck()
    {
        return Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Enums.VehicleType.PushbackTruck) > 0 || Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Enums.VehicleType.LargePushbackTruck) > 0;
    }
    /// <summary>
    /// Counter field is spelled nbrRefueldCommercialFlights; five or more refuels passes.
    /// </summary>
    public static bool HasRefuled5CommercialFlights()
    {
        return Singleton<AirportController>.Instance.AirportData.nbrRefueldCommercialFlights >= 5;
    }
    /// <summary>
    /// Calls HasMediumCheckInDesk and HasStairAccessTruck from the 3:3 and 3:6 regions; as static
    /// methods they can be used regardless of where they sit in the class.
    /// </summary>
    public static bool HasCompletedBranchThreeStepOne()
    {
        return HasUnlockedAnyArea() && HasMediumRunway() && HasMediumStand() && HasMediumCheckInDesk() &&
            HasStairAccessTruck() &&
            HasSmallConcreteOrAsphaltStand() &&
                HasHiredProcurementDirector() &&
                HasJetA1FuelDepot() && HasJetA1FuelTruck() && HasEnabledJetA1FuelService() &&
                HasPushBackTruck() &&
                HasRefuled5CommercialFlights();
    }

    #endregion

    #region 3:2 Shop unlock

    /// <summary>
    /// Reads the strategy director through its own AirportController method rather than
    /// HasHiredEmployeeType, and it is not part of the shop step below.
    /// </summary>
    public static bool HasStrategyDirector()
    {
        return Singleton<AirportController>.Instance.HasStrategyDirector();
    }
    /// <summary>
    /// Completion of FranchiseShops is read from AirportData.HasCompleted, whereas other project
    /// checks ask ProgressionManager.
    /// </summary>
    public static bool HasProcuredShopUpgrade()
    {
        return Singleton<AirportController>.Instance.AirportData.HasCompleted(Enums.SpecificProjectType.FranchiseShops);
    }
    public static bool HasShopRoom()
    {
        return Singleton<AirportController>.Instance.hasShopRoom;
    }
    public static bool ShopRoomWithCounterAndShelvesExist()
    {
        return Singleton<TutorialController>.Instance.hasShopRoomWithCounterAndShelves;
    }
    /// <summary>
    /// Any Franchise business held by BusinessController, with class Unspecified and the third
    /// argument true, counts as a shop contract.
    /// </summary>
    public static bool ShopRoomWithContractExist()
    {
        return SingletonNonDestroy<BusinessController>.Instance.HasBusinessType(Enums.BusinessType.Franchise, Enums.BusinessClass.Unspecified, true);
    }
    public static bool OpenShopRoomExist()
    {
        return Singleton<TutorialController>.Instance.hasOpenShopRoom;
    }
    /// <summary>
    /// One recorded shop purchase is enough; zero purchases fails.
    /// </summary>
    public static bool ShopPurchaseHasBeenMade()
    {
        return Singleton<AirportController>.Instance.AirportData.nbrShopPurchasesMade > 0;
    }

    /// <summary>
    /// Needs the procured shop project, a shop room with counter and shelves, a franchise contract,
    /// an open shop and at least one purchase.
    /// </summary>
    public static bool HasCompletedBranchThreeStepTwo()
    {
        return HasProcuredShopUpgrade() && HasShopRoom() && ShopRoomWithCounterAndShelvesExist() && ShopRoomWithContractExist() && OpenShopRoomExist() && ShopPurchaseHasBeenMade();
    }

    #endregion

    #region 3:3 Baggage handling

    public static bool HasHiredCOO()
    {
        return Singleton<AirportController>.Instance.HasHiredEmployeeType(Enums.EmployeeType.COO);
    }
    /// <summary>
    /// Delegates to an AirportController helper rather than a project-type lookup.
    /// </summary>
    public static bool HasProcuredBaggageServiceUpgrade()
    {
        return Singleton<AirportController>.Instance.HasCompletedBaggageHandlingProject();
    }
    public static bool HasMediumCheckInDesk()
    {
        return Singleton<TutorialController>.Instance.hasMediumCheckInDesk;
    }
    public static bool HasBaggageBay()
    {
        return Singleton<TutorialController>.Instance.hasBaggageBay;
    }
    public static bool HasConnectedBaggageBay()
    {
        return Singleton<TutorialController>.Instance.hasConnectedBaggageBay;
    }
    public static bool HasConveyorBelts()
    {
        return Singleton<TutorialController>.Instance.hasConveyorBelt;
    }
    public static bool HasDomesticBaggageClaimArea()
    {
        return Singleton<TutorialController>.Instance.hasDomesticActivatedBaggageClaimArea;
    }
    /// <summary>
    /// The three connection flags below each link one kind of object (check-in desk, stand, claim
    /// area) to a baggage bay; all three are required in the step.
    /// </summary>
    public static bool CheckInDeskWithBaggageBayConnectionExist()
    {
        return Singleton<TutorialController>.Instance.hasCheckInDeskWithBaggageBayConnection;
    }
    public static bool StandWithBaggageBayConnectionExist()
    {
        return Singleton<TutorialController>.Instance.hasStandWithBaggageBayConnection;
    }
    public static bool BaggageClaimAreaWithBaggageBayConnectionExist()
    {
        return Singleton<TutorialController>.Instance.hasDomesticBaggageClaimAreaWithBaggageBayConnection;
    }
    public static bool HasDomesticBaggageClaimAreaWithConveyorBelt()
    {
        return Singleton<TutorialController>.Instance.hasDomesticBaggageClaimAreaWithConveyorBelt;
    }
    /// <summary>
    /// Ten conditions chained with AND; the first one that is false stops evaluation.
    /// </summary>
    public static bool HasCompletedBranchThreeStepThree()
    {
        return (
            HasHiredCOO() &&
            HasProcuredBaggageServiceUpgrade() &&
            HasBaggageBay() &&
            HasConnectedBaggageBay() &&
            HasConveyorBelts() &&
            HasDomesticBaggageClaimArea() &&
            CheckInDeskWithBaggageBayConnectionExist() &&
            StandWithBaggageBayConnectionExist() &&
            BaggageClaimAreaWithBaggageBayConnectionExist() &&
            HasDomesticBaggageClaimAreaWithConveyorBelt()
        );
    }

    #endregion

    #region 3:4 Baggage service broadcast

    /// <summary>
    /// Threshold is eight ramp agents, double the four required in step 2:5.
    /// </summary>
    public static bool EnoughRampAgentsExist()
    {
        return Singleton<AirportController>.Instance.GetHiredEmployeesCount(Enums.EmployeeType.RampAgent) >= 8;
    }
    /// <summary>
    /// Requires two or more service trucks in the world; one truck fails.
    /// </summary>
    public static bool TwoServiceTrucksExist()
    {
        return Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Enums.VehicleType.ServiceTruck) >= 2;
    }
    public static bool ActivatedCargoBayExist()
    {
        return Singleton<TutorialController>.Instance.hasActivatedBaggageBay;
    }
    public static bool BaggageHandlingServiceEnabled()
    {
        return Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled;
    }
    /// <summary>
    /// Counts only commercial flights processed with baggage handling; five or more passes.
    /// </summary>
    public static bool HasProcessedFiveCommercialFlightsWithBaggageHandling()
    {
        return Singleton<AirportController>.Instance.AirportData.nbrProcessedCommercialFlightsWithBaggageHandling >= 5;
    }
    public static bool HasCompletedBranchThreeStepFour()
    {
        return (
            EnoughRampAgentsExist() &&
            TwoServiceTrucksExist() &&
            ActivatedCargoBayExist() &&
            BaggageHandlingServiceEnabled() &&
            HasProcessedFiveCommercialFlightsWithBaggageHandling()
        );
    }

    #endregion

    #region 3:5 Conveyor belt security

    /// <summary>
    /// Delegates to AirportController for completion of the secure conveyor belt system.
    /// </summary>
    public static bool HasProcuredTierOneConveyorBeltSecurity()
    {
        return Singleton<AirportController>.Instance.HasCompletedSecureConveyorBeltSystem();
    }
    public static bool HasGenericConveyorBeltScanner()
    {
        return Singleton<TutorialController>.Instance.hasGenericConveyorBeltScanner;
    }
    public static bool HasConveyorBeltCargoDestroyer()
    {
        return Singleton<TutorialController>.Instance.hasConveyorBeltCargoDestroyer;
    }
    /// <summary>
    /// Scanned-bag counter with threshold fifty, e.g. 49 fails and 50 passes.
    /// </summary>
    public static bool FiftyBagsHasBeenScanned()
    {
        return Singleton<AirportController>.Instance.AirportData.nbrBagsScanned >= 50;
    }
    /// <summary>
    /// Needs the procured system, a scanner, a cargo destroyer and fifty scanned bags.
    /// </summary>
    public static bool HasCompletedBranchThreeStepFive()
    {
        return HasProcuredTierOneConveyorBeltSecurity() && HasGenericConveyorBeltScanner() && HasConveyorBeltCargoDestroyer() && FiftyBagsHasBeenScanned();
    }

    #endregion

    #region 3:6 Flights on remote stands

    /// <summary>
    /// Completion status of the RemoteStand project from ProgressionManager.
    /// </summary>
    public static bool HasCompletedRemoteStands()
    {
        return Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.RemoteStand);
    }
    public static bool HasBuiltAnAirsideShuttleBusStop()
    {
        return Singleton<BuildingController>.Instance.CheckIfStructureTypeExistInWorld(Enums.StructureType.AirsideShuttleBusStop);
    }
    public static bool HasBoardingDeskConnectedAirsideShuttleBusStop()
    {
        // Collects every airside shuttle bus stop in the world; with none the loop does not run
        // and the method returns false.
        PlaceableStructure[] stops = Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.AirsideShuttleBusStop);
        foreach (PlaceableStructure stop in stops)
        {
            // Each stop is cast to TransitStructureController to reach its list of connected
            // boarding desk reference IDs.
            TransitStructureController stopController = stop as TransitStructureController;
            // Returns at the first stop with one or more boarding desks connected, so the
            // remaining stops are not examined.
            if (stopController.connectedBoardingDeskReferenceIDs.Count > 0)
            {
                return true;
            }
        }
        return false;
    }
    public static bool HasBuiltAServiceCarStop()
    {
        return Singleton<BuildingController>.Instance.CheckIfStructureTypeExistInWorld(Enums.StructureType.ServiceCarStop);
    }
    public static bool HasServiceCarStopConnectedStand()
    {
        // Scans every aircraft stand; an empty array returns false.
        PlaceableStructure[] stands = Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.AircraftStand);
        foreach (PlaceableStructure stand in stands)
        {
            StandModel standModel = stand as StandModel;
            // A stand counts as connected when its service car stop reference ID differs from the
            // empty string; the first such stand ends the scan.
            if (!standModel.connectedServiceCarStopReferenceID.Equals(""))
            {
                return true;
            }
        }
        return false;
    }
    public static bool HasAirsideShuttleBus()
    {
        return Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Enums.VehicleType.AirsideShuttleBus) >= 1;
    }
    public static bool HasServiceCar()
    {
        return Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Enums.VehicleType.ServiceCar) >= 1;
    }
    /// <summary>
    /// One stair truck is enough; this predicate is shared by the 3:1 and remote stand steps.
    /// </summary>
    public static bool HasStairAccessTruck()
    {
        return Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Enums.VehicleType.StairTruck) >= 1;
    }
    public static bool HasPlannedFlightOnRemoteStand()
    {
        return Singleton<AirTrafficController>.Instance.HasPlannedFlightOnRemoteStand();
    }
    public static bool HasProcessedFlightOnRemoteStand()
    {
        return Singleton<AirportController>.Instance.AirportData.nbrProcessedCommercialFlighsOnRemoteStand > 0;
    }
    /// <summary>
    /// Ten conditions covering the project, both stops and their connections, three vehicle types,
    /// a planned remote-stand flight and one processed remote-stand flight.
    /// </summary>
    public static bool HasCompletedBranchThreeStepSeven()
    {
        return HasCompletedRemoteStands() && HasBuiltAnAirsideShuttleBusStop() && HasBoardingDeskConnectedAirsideShuttleBusStop() && HasBuiltAServiceCarStop() && HasServiceCarStopConnectedStand() && HasAirsideShuttleBus() && HasServiceCar() && HasStairAccessTruck() && HasPlannedFlightOnRemoteStand() && HasProcessedFlightOnRemoteStand();
    }

    #endregion

    #region 3:7 Passport control

    public static bool HasLargeRunway()
    {
        return Singleton<AirportController>.Instance.hasLargeClassRunway;
    }
    public static bool HasLargeStand()
    {
        return Singleton<AirportController>.Instance.hasLargeStand;
    }
    public static bool HasInternationalBoardingDesk()
    {
        return Singleton<TutorialController>.Instance.hasInternationalBoardingDesk;
    }
    public static bool HasArrivingPassportDesk()
    {
        return Singleton<TutorialController>.Instance.hasArrivalPassportCheckpoint;
    }
    public static bool HasDepartingPassportDesk()
    {
        return Singleton<TutorialController>.Instance.hasDeparturePassportCheckpoint;
    }
    /// <summary>
    /// Requires large runway and stand plus international boarding and both arrival and departure
    /// passport checkpoints.
    /// </summary>
    public static bool PassportBranchCompleted()
    {
        return HasLargeRunway() && HasLargeStand() && HasInternationalBoardingDesk() && HasArrivingPassportDesk() && HasDepartingPassportDesk();
    }

    #endregion

    #endregion

    #region Branch 4

    #region 4:1 Major location requirements

    /// <summary>
    /// Either the medium security flag or the hasLargeLargeSecurity flag is enough.
    /// </summary>
    public static bool HasAtLeastMediumSecurity()
    {
        return Singleton<AirportController>.Instance.hasMediumSecurity || Singleton<AirportController>.Instance.hasLargeLargeSecurity;
    }
    public static bool HasConcreteOrAsphaltStand()
    {
        return Singleton<AirportController>.Instance.hasAnyConcreteOrAsphaltStand;
    }
    /// <summary>
    /// Checks BuildingController for any WeatherStation structure currently in the world.
    /// </summary>
    public static bool HasBuiltWeatherStation()
    {
        return Singleton<BuildingController>.Instance.CheckIfStructureTypeExistInWorld(Enums.StructureType.WeatherStation);
    }

    #endregion

    #endregion
}
