/*
 * Keeps the airport's money. One EconomyData holds the funds, the fee rates and the hourly and
 * daily EconomyState ledgers. Each income or expense passes through a small set of add and
 * subtract helpers, which change funds, refresh the balance display and spawn floating money text.
 * The public Pay and Collect methods are called as events happen: each applies its rate or
 * modifiers, moves the money and adds the amount to one category field of the current hourly
 * Economy. After StartEconomySimulationCoroutines subscribes to TimeController, each game hour
 * archives and resets the hourly ledger, then credits rent and parking and charges operations,
 * contractors, salaries, vehicles, loans and taxes as one lump each way. Each day archives and
 * resets the daily ledger.
 */
using System.Collections.Generic;
using static Enums;
using UnityEngine;

/// <summary>
/// The three observer interfaces are subscribed in StartEconomySimulationCoroutines, and they drive
/// the minute, hourly and daily updates at the end of the class.
/// </summary>
public class EconomyController : Singleton<EconomyController>, IObserverHoursTimeInstant, IObserverMinutesTime, IObserverDaysTime
{
    /// <summary>
    /// Holds the funds, the fee rates and both ledgers. It is replaced wholesale for new games and
    /// by SetEconomyData on load, and each funds change and ledger entry below goes through it.
    /// </summary>
    public EconomyData economyData;
    /// <summary>
    /// Holds objects whose operations cost is read again each hour instead of being kept in
    /// TotalOperationCost. The list is created in StartEconomySimulationCoroutines, so
    /// AddToOperationCostables, RemoveFromOperationCostable and the hourly payment need that call
    /// first.
    /// </summary>
    private List<IOperationCostable> specialOperationCostables;
    /// <summary>
    /// Turns on print logging of operations cost changes.
    /// </summary>
    public bool debug;
    /// <summary>
    /// Set here only when a new game builds its data. Loading through SetEconomyData does not touch
    /// it.
    /// </summary>
    public static bool EconomyInitialized;

    /// <summary>
    /// Display times handed to the floating money text. ShortTime is used by most per-passenger and
    /// per-service collections, NormalTime by construction, fines, purchases and per-aircraft fees.
    /// </summary>
    private float ShortTime => 4.0f;
    private float NormalTime => 6.0f;

    /// <summary>
    /// Area unlocks cost nothing when economy simulation is off.
    /// </summary>
    public float UnlockAreaCost => SimulateEconomy ? 750000 : 0;
    
    public bool UnlimitedFunds => GameDataController.Sandbox.UnlimitedFunds;
    
    /// <summary>
    /// Nearly every method below checks this first and does nothing, or returns 0, when the sandbox
    /// disables simulation.
    /// </summary>
    private bool SimulateEconomy => !GameDataController.Sandbox.DisableEconomySimulation;

    #region StartingFunds

    /// <summary>
    /// Starting funds per difficulty, used by SetStartFunds. A new game starts with the Easy amount
    /// until SetStartFunds replaces it.
    /// </summary>
    public static int StartMoneyEasy => 3000000;
    public static int StartMoneyModerate => 2000000;
    public static int StartMoneyDifficult => 1000000;
    public static int StartMoneyExtreme => 500000;

    #endregion

    #region EconomyFacade

    /// <summary>
    /// These read through economyData on each access, so they follow whichever data a new game or
    /// SetEconomyData installed.
    /// </summary>
    public Economy HourlyEconomy => HourlyEconomyState.currentEconomy;
    public Economy DailyEconomy => DailyEconomyState.currentEconomy;
    public EconomyState HourlyEconomyState => economyData.hourlyEconomy;
    public EconomyState DailyEconomyState => economyData.dailyEconomy;
    /// <summary>
    /// Running hourly operations total kept outside economyData. AddOperationsCost and
    /// ReduceOperationsCost raise and lower it, and after a load DeserializeTiledOperationCost adds
    /// the tile costs back into it.
    /// </summary>
    public float TotalOperationCost { get; set; }

    #endregion

    #region HourlyBalance

    public void StartEconomySimulationCoroutines()
    {
        // Only a new game (NewGame or EditorNewGame) builds fresh data with the Easy starting funds.
        // SetStartFunds can override these afterwards. Loaded games keep the data given through
        // SetEconomyData.
        if (Singleton<SaveLoadGameDataController>.Instance.inputGameLoadSetting == Enums.GameLoadSetting.NewGame || Singleton<SaveLoadGameDataController>.Instance.inputGameLoadSetting == Enums.GameLoadSetting.EditorNewGame)
        {
            // "New game"-specific startup "scripting"
            economyData = new EconomyData();
            EconomyInitialized = true;
            economyData.funds = StartMoneyEasy;
        }
        
        // Each interface is subscribed separately, and the cast selects the matching Subscribe
        // overload, so TimeController calls the hour, minute and day handlers.
        Singleton<TimeController>.Instance.Subscribe(this as IObserverHoursTimeInstant);
        Singleton<TimeController>.Instance.Subscribe(this as IObserverMinutesTime);
        Singleton<TimeController>.Instance.Subscribe(this as IObserverDaysTime);
        
        // The list is created anew on every call, so costables added before this call are dropped.
        specialOperationCostables = new List<IOperationCostable>();
    }

    /// <summary>
    /// Overwrites funds with the amount for the chosen difficulty, and any other value leaves funds
    /// unchanged. It needs economyData to exist; for a new game that object is created in
    /// StartEconomySimulationCoroutines.
    /// </summary>
    public void SetStartFunds(DifficultySetting difficultySetting)
    {
        switch (difficultySetting)
        {
            case DifficultySetting.Easy:
                economyData.funds = StartMoneyEasy;
                return;
            case DifficultySetting.Moderate:
                economyData.funds = StartMoneyModerate;
                return;
            case DifficultySetting.Difficult:
                economyData.funds = StartMoneyDifficult;
                return;
            case DifficultySetting.Extreme:
                economyData.funds = StartMoneyExtreme;
                return;
        }
    }

    // collects stuff that happens every game hour
    public void StartEconomy()
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        // Runs one income and expense pass straight away, outside the hourly tick.
        CalculateHourlyIncome();
        // A previous balance of 0 makes PayTaxes charge nothing on this pass.
        CalculateHourlyExpenses(0);
    }

    /// <summary>
    /// Rent and parking are summed and credited in one call, so one floating amount appears instead
    /// of one per source. A total of 0 is skipped by AddDirectlyToFunds.
    /// </summary>
    private void CalculateHourlyIncome()
    {
        float incomeSum = 0;
        
        incomeSum += CollectFranchiseRent();
        incomeSum += CollectParkingLotFees();
        
        AddDirectlyToFunds(incomeSum);
    }

    /// <summary>
    /// Each Pay method here books its share in the hourly ledger and only returns the amount; funds
    /// are reduced once with the total. Example: salaries 500, vehicles 200, everything else 0, a
    /// previous balance of 1000 and no CFO give 500 + 200 + 200 tax = 900 subtracted.
    /// </summary>
    private void CalculateHourlyExpenses(float previousHourlyBalance)
    {
        float expenseSum = 0;
        
        expenseSum += PayObjectOperationsCosts();
        expenseSum += PayContractorCosts();
        expenseSum += PaySalaries();
        expenseSum += PayVehicleOperationsCosts();
        expenseSum += PayLoansPayback();
        expenseSum += PayLoansInterest();
        expenseSum += PayTaxes(previousHourlyBalance);
        
        SubtractDirectlyFromFunds(expenseSum);
    }

    public void UpdateHourlyBalanceUI()
    {
        // The displays are blanked only when funds are unlimited and simulation is off together.
        // Unlimited funds alone still show real figures.
        bool showEmptyBalance = (UnlimitedFunds && !SimulateEconomy);
        Singleton<InteractionPanelUI>.Instance.UpdateHourlyBalance(HourlyEconomy.HourlyCashFlow, showEmptyBalance);
        Singleton<InteractionPanelUI>.Instance.UpdateTotalFundsText(economyData.funds, showEmptyBalance);
    }
    #endregion

    #region Expenses/Income

    // Adds funds directly to total funds, adjusts hourly balance shown in the UI and displays a float text element with amount
    public void AddDirectlyToFunds(float sum)
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        // A zero sum causes no funds change, no UI refresh and no floating text.
        if (sum == 0)
        {
            return;
        }
        
        AddFunds(sum);
        UpdateHourlyBalanceUI();
        Singleton<InteractionPanelUI>.Instance.AddFundsText(sum, NormalTime);
    }
    
    // This method works as the method above with one addition - a UI element created on the object the money was transferred for
    private void AddDirectlyToFunds<T>(float sum, T currentObject, float time, bool playSound = true) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        if (sum == 0)
        {
            return;
        }
        
        AddFunds(sum);
        UpdateHourlyBalanceUI();
        // Funds change either way; the floating text appears only when the object is visible on
        // the floor currently viewed.
        if(currentObject.ShouldShowOnFloor(FloorManager.currentFloor))
            Singleton<InteractionPanelUI>.Instance.AddFundsText(sum, currentObject, time, playSound);
    }

    /// <summary>
    /// Works like AddDirectlyToFunds, but the floating text is placed at a world position, as for
    /// tile refunds where no object is passed.
    /// </summary>
    public void AddDirectlyToFundsAtPosition(float sum, Vector3 position)
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        if (sum == 0)
        {
            return;
        }
        
        AddFunds(sum);
        UpdateHourlyBalanceUI();
        Singleton<InteractionPanelUI>.Instance.AddFundsTextAtPosition(sum, position, NormalTime, true);
    }
    
    // Same as the methods above, only deducting money
    private void SubtractDirectlyFromFunds(float sum)
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        if (sum == 0)
        {
            return;
        }
        
        SubtractFunds(sum);
        UpdateHourlyBalanceUI();
        // The text gets the negated sum so it shows as a loss, which means callers pass positive
        // amounts.
        Singleton<InteractionPanelUI>.Instance.AddFundsText(-sum, NormalTime);
    }

    private void SubtractDirectlyFromFunds<T>(float sum, T currentObject, float time) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        if (sum == 0)
        {
            return;
        }
        
        SubtractFunds(sum);
        UpdateHourlyBalanceUI();
        if(currentObject.ShouldShowOnFloor(FloorManager.currentFloor))
            Singleton<InteractionPanelUI>.Instance.AddFundsText(-sum, currentObject, time, true);
    }

    private void SubtractDirectlyFromFundsAtPosition(float sum, Vector3 position, float time)
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        if (sum == 0)
        {
            return;
        }
        
        SubtractFunds(sum);
        UpdateHourlyBalanceUI();
        Singleton<InteractionPanelUI>.Instance.AddFundsTextAtPosition(-sum, position, time, true);
    }
    
    /// <summary>
    /// Lowest-level funds change. It checks simulation again, so even a direct call has no effect
    /// when simulation is off. No lower bound is applied, so funds can drop below zero.
    /// </summary>
    private void SubtractFunds(float sum)
    {
        if (SimulateEconomy)
            economyData.funds -= sum;
    }

    private void AddFunds(float sum)
    {
        if (SimulateEconomy)
            economyData.funds += sum;
    }
    
    /// <summary>
    /// Unlike CanAffordPrice, this also returns true while BuildingController is in planning mode.
    /// </summary>
    public bool CanAffordObject(float price)
    {
        // if unlimited funds, return
        // if it's free, return
        // if we have affordable funds, return
        // if we're in planning mode, return
        return UnlimitedFunds || price == 0 || price <= economyData.funds || Singleton<BuildingController>.Instance.PlanningMode;
    }

    public bool CanAffordPrice(float price)
    {
        // if unlimited funds, return
        // if it's free, return
        // if we have affordable funds, return
        return UnlimitedFunds || price == 0 || price <= economyData.funds;
    }

    /// <summary>
    /// Looks up the placed object nearest to the position, with z dropped by the Vector2 cast, so
    /// the floor check and floating text have an object. It then defers to the generic overload.
    /// </summary>
    public void PayForConstruction(float sum, Vector3 objectPosition)
    {
        if (SimulateEconomy)
        {
            // get nearest object
            PlaceableObject nearestObject = Singleton<BuildingController>.Instance.GetNearestObject((Vector2)objectPosition);
            PayForConstruction(sum, nearestObject);
        }
    }
    
    public void PayForConstruction<T>(float sum, T objectTransform) where T : ITransform, IMultipleFloorObject
    {
        if (SimulateEconomy)
        {
            SubtractDirectlyFromFunds(sum, objectTransform, NormalTime);
            // The ledger entry is separate from the funds change; it is what makes the spending
            // show under construction in the hourly breakdown.
            HourlyEconomy.construction += sum;
        }
    }
    
    public void PayForConstructionAtPosition(float sum, Vector3 position)
    {
        if (SimulateEconomy)
        {
            SubtractDirectlyFromFundsAtPosition(sum, position, NormalTime);
            HourlyEconomy.construction += sum;
        }
    }
    
    public void PayRepairCostForObject<T>(float sum, T objectTransform) where T : ITransform, IMultipleFloorObject
    {
        if (SimulateEconomy)
        {
            SubtractDirectlyFromFunds(sum, objectTransform, NormalTime);
            HourlyEconomy.objectRepairs += sum;
        }
    }
    
    /// <summary>
    /// This overload charges the amount as given, without the CFO and licence scaling of the
    /// float-only overload.
    /// </summary>
    public void PayFine<T>(float sum, T objectTransform) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        SubtractDirectlyFromFunds(sum, objectTransform, NormalTime);
        HourlyEconomy.fines += sum;
    }
    
    public void PayFine(float sum, bool dependsOnLicence = false)
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        // The CFO presence modifier is applied first, and any licence scaling multiplies the
        // result.
        sum *= Singleton<AirportController>.Instance.GetExecutivePresenceModifier(EmployeeType.CFO);

        // Scaling applies only to licence-dependent fines while UltimateCommercialLicense is
        // incomplete. The higher licence is checked first, so its factor wins when both are done.
        // Example: 1000 after the CFO modifier becomes 750 with ExtendedCommercialLicense, 500
        // with only CommercialLicense and 250 with neither.
        if (dependsOnLicence && !Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(SpecificProjectType.UltimateCommercialLicense))
        {
            if (Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(SpecificProjectType.ExtendedCommercialLicense))
            {
                sum *= 0.75f;
            }
            else if (Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(SpecificProjectType.CommercialLicense))
            {
                sum *= 0.5f;
            }
            else
            {
                sum *= 0.25f;
            }
        }
        
        SubtractDirectlyFromFunds(sum);
        HourlyEconomy.fines += sum;
    }

    /// <summary>
    /// Fines twice the runway fee of the aircraft's weight class, shown at the runway, through the
    /// generic PayFine, so no CFO or licence scaling applies. Any other weight class charges
    /// nothing.
    /// </summary>
    public void PayArrivalDepartureAfterRestrictedTime<T>(ThreeStepScale weightClass, T runwayTransform) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        switch(weightClass)
        {
            case ThreeStepScale.Small:
                PayFine(economyData.smallAircraftRunwayFee * 2, runwayTransform);
                break;
            case ThreeStepScale.Medium:
                PayFine(economyData.mediumAircraftRunwayFee * 2, runwayTransform);
                break;
            case ThreeStepScale.Large:
                PayFine(economyData.largeAircraftRunwayFee * 2, runwayTransform);
                break;
            default:
                return;
        }
    }

    /// <summary>
    /// Negative costs are accepted and lower the total, but they are not logged.
    /// </summary>
    public void AddOperationsCost(float cost)
    {
        if (debug && cost > 0)
        {
            print("increase cost by " + cost);
        }
        
        TotalOperationCost += cost;
    }

    public void ReduceOperationsCost(float cost)
    {
        if (debug && cost > 0)
        {
            print("reduce cost by " + cost);
        }

        TotalOperationCost -= cost;
    }

    /// <summary>
    /// Rebuilds the tile share of TotalOperationCost after loading. It sums OperationsCost over
    /// tiles that are not planned and adds the sum in one step. It only adds, so a second call
    /// counts the tiles twice. Only the first Length entries of the backing array are read.
    /// </summary>
    public void DeserializeTiledOperationCost()
    {
        DynamicSimpleArray<ITileable> tiledObjects = Singleton<TiledObjectsManager>.Instance.tileables;
        float sum = 0;
        for (int i = 0; i < tiledObjects.Length; i++)
        {
            if (!tiledObjects.array[i].IsPlanned)
            {
                sum += tiledObjects.array[i].OperationsCost;
            }
        }
        
        AddOperationsCost(sum);
    }

    /// <summary>
    /// Combines the running total with the current cost of each special costable, then scales the
    /// result. A hired COO cuts it by 10 %, and the UpkeepReduction modifier multiplies the rest.
    /// Example: 1000 plus 200 from costables, with a COO and a modifier of 0.8, gives 1200 × 0.9 ×
    /// 0.8 = 864.
    /// </summary>
    private float PayObjectOperationsCosts()
    {
        float sum = TotalOperationCost;

        for (int i = 0; i < specialOperationCostables.Count; i++)
        {
            if (debug)
            {
                print("Conditional operation costs: " + specialOperationCostables[i].OperationsCost);
            }

            sum += specialOperationCostables[i].OperationsCost;
        }

        sum *= Singleton<AirportController>.Instance.GetExecutiveByType(EmployeeType.COO) != null ? 0.9f : 1f;
        sum *= Singleton<ProgressionManager>.Instance.GetStaticModifier(SpecificProjectType.UpkeepReduction);
        
        HourlyEconomy.objectOperations += sum;
        return sum;
    }

    /// <summary>
    /// When the costable is newly added, its current cost is taken out of TotalOperationCost,
    /// because PayObjectOperationsCosts then reads that cost from the list each hour. Adding it
    /// again changes nothing.
    /// </summary>
    public void AddToOperationCostables(IOperationCostable costable)
    {
        if (Utils.AddIfNotContains(specialOperationCostables, costable))
        {
            ReduceOperationsCost(costable.OperationsCost);
        }
    }

    /// <summary>
    /// Only removes the costable from the list; TotalOperationCost is left as it is.
    /// </summary>
    public void RemoveFromOperationCostable(IOperationCostable costable)
    {
        specialOperationCostables.Remove(costable);
    }

    /// <summary>
    /// Cost is the number of contractors in the world times the current contractor's hourly rate,
    /// and it stays 0 with no contractor chosen. Example: 4 contractors at 50 give 200.
    /// </summary>
    private float PayContractorCosts()
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        float sum = 0;
        
        if (SingletonNonDestroy<BusinessController>.Instance.CurrentContractor != null)
        {
            sum = Singleton<AirportController>.Instance.GetNumberOfContractorsInWorld() * SingletonNonDestroy<BusinessController>.Instance.CurrentContractor.HourlyCostPerContractor;
        }

        HourlyEconomy.contractorsCost += sum;
        return sum;
    }

    /// <summary>
    /// Sums the salary of each employee who is present, hired, working and not flagged to ignore
    /// activity execution. Each salary is scaled by 0.85 when an HR director is hired and by the
    /// SalaryReduction modifier. Example: 100 with an HR director and a modifier of 0.9 costs 76.5.
    /// </summary>
    private float PaySalaries()
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        float sum = 0;
        
        List<EmployeeController> employees = Singleton<AirportController>.Instance.allEmployees;

        float hrReductionModifier = Singleton<AirportController>.Instance.HasHiredEmployeeType(EmployeeType.HRDirector) ? 0.85f : 1f;
        float staticProjectModifier = Singleton<ProgressionManager>.Instance.GetStaticModifier(SpecificProjectType.SalaryReduction);
        for (int i = 0; i < employees.Count; i++)
        {
            EmployeeController employee = employees[i];
            if (employee == null || !employee.EmployeeModel.isWorking || !employee.EmployeeModel.isHired || employee.EmployeeModel.ignoreActivityExecution)
            {
                continue;
            }

            float salary = employee.EmployeeModel.salary * hrReductionModifier * staticProjectModifier;
            // The switch picks the ledger line and adds to the sum; types it does not list are
            // neither charged nor recorded. All executive roles share executiveSalaries.
            switch (employee.EmployeeModel.employeeType)
            {
                case EmployeeType.PassengerServiceAgent:
                    HourlyEconomy.airportStaffSalaries += salary;
                    sum += salary;
                    break;
                case EmployeeType.SecurityOfficer:
                    HourlyEconomy.securityStaffSalaries += salary;
                    sum += salary;
                    break;
                case EmployeeType.RampAgent:
                    HourlyEconomy.rampAgentSalaries += salary;
                    sum += salary;
                    break;
                case EmployeeType.ServiceTechnician:
                    HourlyEconomy.serviceTechnicianSalaries += salary;
                    sum += salary;
                    break;
                case EmployeeType.Janitor:
                    HourlyEconomy.janitorSalaries += salary;
                    sum += salary;
                    break;
                case EmployeeType.Admin:
                    HourlyEconomy.adminSalaries += salary;
                    sum += salary;
                    break;
                case EmployeeType.CEO:
                    HourlyEconomy.executiveSalaries += salary;
                    sum += salary;
                    break;
                case EmployeeType.CFO:
                    HourlyEconomy.executiveSalaries += salary;
                    sum += salary;
                    break;
                case EmployeeType.CIO:
                    HourlyEconomy.executiveSalaries += salary;
                    sum += salary;
                    break;
                case EmployeeType.COO:
                    HourlyEconomy.executiveSalaries += salary;
                    sum += salary;
                    break;
                case EmployeeType.HRDirector:
                    HourlyEconomy.executiveSalaries += salary;
                    sum += salary;
                    break;
                case EmployeeType.ProcurementDirector:
                    HourlyEconomy.executiveSalaries += salary;
                    sum += salary;
                    break;
                case EmployeeType.StrategyDirector:
                    HourlyEconomy.executiveSalaries += salary;
                    sum += salary;
                    break;
            }
        }
        
        return sum;
    }

    /// <summary>
    /// Charges each airport-owned vehicle its OperatingCost for the hour. Null slots and vehicles
    /// the airport does not own are skipped.
    /// </summary>
    private float PayVehicleOperationsCosts()
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        float sum = 0;

        VehicleController[] vehicles = Singleton<TrafficController>.Instance.GetVehicleArray();
        
        for (int i = 0; i < vehicles.Length; i++)
        {
            if (vehicles[i] == null || !vehicles[i].vehicleModel.isOwnedByAirport)
            {
                continue;
            }
            
            float operationsCost = vehicles[i].OperatingCost;
            // The switch only picks a ledger line. Types it does not list are still added to the
            // sum below but appear under no vehicle category.
            switch (vehicles[i].vehicleModel.vehicleType)
            {
                case VehicleType.FuelTruck:
                case VehicleType.FuelTruckAvgas100LL:
                case VehicleType.FuelTruckJetA1:
                    HourlyEconomy.fuelTrucks += operationsCost;
                    break;
                case VehicleType.ServiceTruck:
                    HourlyEconomy.serviceTrucks += operationsCost;
                    break;
                case VehicleType.BeltLoaderTruck:
                case VehicleType.LargeBeltLoaderTruck:
                    HourlyEconomy.beltLoaderTrucks += operationsCost;
                    break;
                case VehicleType.PushbackTruck:
                case VehicleType.LargePushbackTruck:
                    HourlyEconomy.pushbackTrucks += operationsCost;
                    break;
                case VehicleType.StairTruck:
                    HourlyEconomy.stairTrucks += operationsCost;
                    break;
                case VehicleType.AirsideShuttleBus:
                    HourlyEconomy.airsideShuttleBuses += operationsCost;
                    break;
                case VehicleType.ServiceCar:
                    HourlyEconomy.serviceCars += operationsCost;
                    break;
                case VehicleType.CateringTruck:
                    HourlyEconomy.cateringTrucks += operationsCost;
                    break;
                case VehicleType.AircraftCabinCleaningTruck:
                    HourlyEconomy.aircraftCabinCleaningTrucks += operationsCost;
                    break;
                case VehicleType.DeicingTruck:
                    HourlyEconomy.deicingTrucks += operationsCost;
                    break;
                case VehicleType.Ambulance:
                case VehicleType.AirportPoliceCar:
                case VehicleType.FireTruck:
                    HourlyEconomy.emergencyVehicles += operationsCost;
                    break;
            }
            
            sum += operationsCost;
        }
        
        return sum;
    }

    private float PayLoansInterest()
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        // The amount comes from BusinessController. Here it is only recorded, and it is paid with
        // the hourly expense total.
        float interest = SingletonNonDestroy<BusinessController>.Instance.GetInterest();
        HourlyEconomy.loanInterest += interest;
        return interest;
    }

    private float PayLoansPayback()
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        // Recorded as loan payback and returned; funds are reduced with the hourly total, not
        // here.
        float payback = SingletonNonDestroy<BusinessController>.Instance.GetAndPayPaybackCost();
        HourlyEconomy.loanPayback += payback;
        return payback;
    }

    /// <summary>
    /// Charges a loan fee at once instead of with the hourly total, unlocks TheLuxuryTrap on every
    /// call and books the fee as loan payback.
    /// </summary>
    public void PayLoanCost(float fee)
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        SubtractDirectlyFromFunds(fee);
        SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(AchievementType.TheLuxuryTrap);
        HourlyEconomy.loanPayback += fee;
    }

    /// <summary>
    /// Tax is 20 % of the previous hour's balance when that balance is positive, cut by a quarter
    /// when a CFO is hired. A zero or negative balance costs nothing. Example: 10000 gives 2000, or
    /// 1500 with a CFO.
    /// </summary>
    private float PayTaxes(float previousHourlyBalance)
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        float sum = 0;
        
        if (previousHourlyBalance > 0)
        {
            sum = previousHourlyBalance * 0.20f;
        }

        if (Singleton<AirportController>.Instance.GetExecutiveByType(EmployeeType.CFO) != null)
        {
            sum *= 0.75f;
        }
        
        HourlyEconomy.taxes += sum;
        return sum;
    }

    /// <summary>
    /// This method and the purchase methods below charge the amount as given, show it at the object
    /// and book it under one ledger line each.
    /// </summary>
    public void PayForWastePickup<T>(T objectTransform, float cost) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        SubtractDirectlyFromFunds(cost, objectTransform, NormalTime);
        HourlyEconomy.wastePickup += cost;
    }

    public void PayForFuel<T>(float sum, T objectTransform) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        SubtractDirectlyFromFunds(sum, objectTransform, NormalTime);
        HourlyEconomy.aviationFuelPurchase += sum;
    }
    
    public void PayForFood<T>(float sum, T objectTransform) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        SubtractDirectlyFromFunds(sum, objectTransform, NormalTime);
        HourlyEconomy.cateringFoodPurchase += sum;
    }
    
    public void PayForDeicingFluid<T>(float sum, T objectTransform) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        SubtractDirectlyFromFunds(sum, objectTransform, NormalTime);
        HourlyEconomy.deicingFluidPurchase += sum;
    }

    public void PayForProcurements(float sum)
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        // The ProcurementDirector presence modifier scales the amount first, and the scaled amount
        // is both charged and recorded.
        sum *= Singleton<AirportController>.Instance.GetExecutivePresenceModifier(EmployeeType.ProcurementDirector);
        SubtractDirectlyFromFunds(sum);
        HourlyEconomy.procurements += sum;
    }

    public void PayForStaffTraining(float fee)
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        SubtractDirectlyFromFunds(fee);
        HourlyEconomy.staffTraining += fee;
    }
    
    public void CollectRunwayUseageFee<T>(ThreeStepScale weightClass, T runwayTransform) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        // An unlisted weight class leaves the fee at 0, so funds are untouched and only 0 reaches
        // the ledger.
        float fee = 0;
        switch(weightClass)
        {
            case ThreeStepScale.Small:
                fee = economyData.smallAircraftRunwayFee;
                break;
            case ThreeStepScale.Medium:
                fee = economyData.mediumAircraftRunwayFee;
                break;
            case ThreeStepScale.Large:
                fee = economyData.largeAircraftRunwayFee;
                break;
        }

        AddDirectlyToFunds(fee, runwayTransform, NormalTime);
        HourlyEconomy.runwayFees += fee;
    }

    /// <summary>
    /// Each call credits a quarter of the stand-size parking fee, so four calls add up to the full
    /// rate; a rate of 400 gives 100 per call. The money is booked as aircraft parking fees.
    /// </summary>
    public void CollectStandParkingFee<T>(ThreeStepScale standSize, T standTransform) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        float fee = 0;
        switch(standSize)
        {
            case ThreeStepScale.Small:
                fee = economyData.smallStandParkingFee/4;
                break;
            case ThreeStepScale.Medium:
                fee = economyData.mediumStandParkingFee/4;
                break;
            case ThreeStepScale.Large:
                fee = economyData.largeStandParkingFee/4;
                break;
        }

        AddDirectlyToFunds(fee, standTransform, NormalTime);
        HourlyEconomy.aircraftParkingFees += fee;
    }

    public void CollectFlightCompletionFee<T>(float fee, T aircraft) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        // The caller supplies the fee, and it is booked as aircraft parking fees, not under a line
        // of its own.
        AddDirectlyToFunds(fee, aircraft, NormalTime);
        HourlyEconomy.aircraftParkingFees += fee;
    }

    public void CollectAviationFuelSalePayment<T>(FuelType fuelType, float fuelAmount, T fueltruckTransform) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        // Revenue is the fuel type's price per unit times the amount; other fuel types give 0, so
        // nothing is credited. Example: 200 units at a JetA1 price of 2 give 400.
        float fee = 0;
        if (fuelType == FuelType.Avgas100LL)
        {
            fee = economyData.avgas100LLFuelCost * fuelAmount;
        }
        else if (fuelType == FuelType.JetA1)
        {
            fee = economyData.jetA1FuelCost * fuelAmount;
        }
        
        AddDirectlyToFunds(fee, fueltruckTransform, ShortTime);
        HourlyEconomy.aviationFuelSales += fee;
    }

    public void CollectAircraftRepairPayment<T>(T aircraft, int updateMinutes) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        // Pays the repair fee in slices, each covering updateMinutes of an hour. Example: with 15
        // minutes the divisor is 60 / 15 = 4, so four calls make one full fee. An updateMinutes of
        // 0 makes the divisor infinite and the fee 0, so nothing is credited.
        float fee = economyData.hangarAircraftRepairFee / (60f / updateMinutes);
        AddDirectlyToFunds(fee, aircraft, ShortTime);
        HourlyEconomy.aircraftRepairFees += fee;
    }
    
    public void CollectCateringMealSalePayment<T>(float mealAmount, T cateringTruckTransform) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        // Unit price times quantity; cabin cleaning and deicing below follow the same pattern with
        // their own rates.
        float fee = economyData.cateringMealCost * mealAmount;
        AddDirectlyToFunds(fee, cateringTruckTransform, ShortTime);
        HourlyEconomy.cateringMealSales += fee;
    }
    
    public void CollectAircraftCabinCleaningSalePayment<T>(float trashBagAmount, T aircraftCabinCleaningTruckTransform) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        float fee = economyData.aircraftCabinCleaningCost * trashBagAmount;
        AddDirectlyToFunds(fee, aircraftCabinCleaningTruckTransform, ShortTime);
        HourlyEconomy.aircraftCabinCleaningSales += fee;
    }
    
    public void CollectDeicingServiceSalePayment<T>(float deicingFluidAmount, T deicingTruckTransform) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        float fee = economyData.deicingFluidCost * deicingFluidAmount;
        AddDirectlyToFunds(fee, deicingTruckTransform, ShortTime);
        HourlyEconomy.deicingServiceSales += fee;
    }

    public float CollectAirportBathroomUsageFee<T>(T passenger) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        float fee = economyData.bathroomEntranceFee;
        AddDirectlyToFunds(fee, passenger, ShortTime);
        HourlyEconomy.bathroomUsage += fee;
        return fee;
    }

    public float CollectVendingMachineItemMarkupCost<T>(T person) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        // The markup multiplies a fixed base of 25 per item.
        float fee = 25 * economyData.vendingMachineItemMarkup;
        AddDirectlyToFunds(fee, person, ShortTime);
        HourlyEconomy.vendingMachineSales += fee;
        return fee;
    }

    public float CollectFranchiseSalesCut<T>(float fee, T passenger, RoomType roomType) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        // Clamped to a minimum of 1 before crediting, and the clamped value is returned. Rooms
        // other than ShopRoom and FoodRoom are credited but recorded under no ledger line.
        fee = Utils.ClampMin(fee, 1f);
        AddDirectlyToFunds(fee, passenger, ShortTime);

        if (roomType == RoomType.ShopRoom)
        {
            HourlyEconomy.shopFranchiseSales += fee;
        }
        else if (roomType == RoomType.FoodRoom)
        {
            HourlyEconomy.foodFranchiseSales += fee;
        }

        return fee;
    }
    
    public float CollectAirlineLoungeEntranceFee<T>(T person, BusinessClass businessClass) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        // The fee is the numeric value of the BusinessClass member, not a rate from economyData.
        float fee = (int)businessClass;
        AddDirectlyToFunds(fee, person, ShortTime);
        HourlyEconomy.airlineLoungeFees += fee;
        return fee;
    }

    public float CollectPassengerHandlingFee<T>(T passenger, bool playSound = true) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        float fee = economyData.passengerHandlingFee;
        // playSound is handed on to the floating text so batch callers can silence it.
        AddDirectlyToFunds(fee, passenger, ShortTime, playSound);
        HourlyEconomy.passengerHandlingFees += fee;
        return fee;
    }

    public float CollectBaggageHandlingFee<T>(T baggage, bool playSound = true) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        float fee = economyData.baggageHandlingFee;
        AddDirectlyToFunds(fee, baggage, ShortTime, playSound);
        HourlyEconomy.baggageHandlingFees += fee;
        return fee;
    }
    
    public float CollectBaggageHandlingFeeViaULD<T>(T beltLoader, float amountOfBaggageToTransfer) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        // Charges the per-bag rate times the number of bags moved at once, shown at the belt
        // loader with the longer text time.
        float fee = economyData.baggageHandlingFee * amountOfBaggageToTransfer;
        AddDirectlyToFunds(fee, beltLoader, NormalTime);
        HourlyEconomy.baggageHandlingFees += fee;
        return fee;
    }

    public float CollectRefund<T>(float refund, T transform) where T : ITransform, IMultipleFloorObject
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        // Refunds count as income under the refunds line, and the amount is returned unchanged.
        AddDirectlyToFunds(refund, transform, ShortTime);
        HourlyEconomy.refunds += refund;
        return refund;
    }

    /// <summary>
    /// Besides crediting the refund at a position, lowers TotalOperationCost by the tile's
    /// operations cost so that cost stops being charged each hour.
    /// </summary>
    public void CollectTiledRefund(float refund, Vector3 position, float operationCost)
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        AddDirectlyToFundsAtPosition(refund, position);
        ReduceOperationsCost(operationCost);
        HourlyEconomy.refunds += refund;
    }

    /// <summary>
    /// Sums CollectRent over each accepted franchise business.
    /// </summary>
    private float CollectFranchiseRent()
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        float rentSum = 0;
        BusinessModel[] businesses = SingletonNonDestroy<BusinessController>.Instance.GetArrayOfAcceptedBusinesses().ToArray();
        for (int i = 0; i < businesses.Length; i++)
        {
            if (businesses[i] != null && businesses[i].businessType == BusinessType.Franchise)
            {
                rentSum += (businesses[i] as FranchiseModel).CollectRent();
            }
        }

        // The ledger line is assigned, not added to, so it holds only the rent from this pass.
        HourlyEconomy.franchiseRent = rentSum;
        return rentSum;
    }

    /// <summary>
    /// Only ParkingLotController lots that are not staff-only earn fees.
    /// </summary>
    private float CollectParkingLotFees()
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        PlaceableStructure[] parkingLots = Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(StructureType.PersonCarParkingLot);
        float shortTermParkingSum = 0;
        float longTermParkingSum = 0;

        for (int i = 0; i < parkingLots.Length; i++)
        {
            if (parkingLots[i] is ParkingLotController parkingLot && !parkingLot.StaffOnlyParking)
            {
                if (parkingLot.isLongTermParking)
                {
                    // Long-term lots charge a 24th of their fee per parked car each hour, and
                    // short-term lots charge the full fee per car each hour. Example: a long-term
                    // fee of 240 with 3 cars gives 30; a short-term fee of 5 with 10 cars gives
                    // 50.
                    longTermParkingSum += economyData.longTermParkingFee / 24 * parkingLot.CurrentParkedVehicles;
                }
                else
                {
                    shortTermParkingSum += economyData.shortTermParkingFee * parkingLot.CurrentParkedVehicles;
                }
            }
        }

        HourlyEconomy.longTermParkingFees += longTermParkingSum;
        HourlyEconomy.shortTermParkingFees += shortTermParkingSum;
        
        // Used for monitoring passenger cost in rating display
        Singleton<AirportRatingManager>.Instance.ReportCostRating(RatingType.PassengerCostRating, RatingEvaluationType.LongTermParking, ThreeStepScale.Small);
        Singleton<AirportRatingManager>.Instance.ReportCostRating(RatingType.PassengerCostRating, RatingEvaluationType.ShortTermParking, ThreeStepScale.Small);
        
        return shortTermParkingSum + longTermParkingSum;
    }

    public void CollectLoans(float loan)
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        // Loan money is booked as hourly income and credited at once.
        HourlyEconomy.incomeLoan += loan;
        AddDirectlyToFunds(loan);
    }

    public void CollectBonus(float bonus)
    {
        if (!SimulateEconomy)
        {
            return;
        }
        
        // Bonuses are booked under their own line before being credited.
        HourlyEconomy.bonuses += bonus;
        AddDirectlyToFunds(bonus);
    }

    public void SetEconomyData(EconomyData economyData)
    {
        // A NaN would carry into every later sum on funds, so it is replaced with 1000000 before
        // the data is installed.
        if (float.IsNaN(economyData.funds))
        {
            economyData.funds = 1000000f;
        }

        this.economyData = economyData;
        // RestoreFromSerialization runs on the data only after it is installed.
        this.economyData.RestoreFromSerialization();
    }

    /// <summary>
    /// Returns the data the controller works on, for saving.
    /// </summary>
    public EconomyData GetEconomyDataSerialized()
    {
        return economyData;
    }

    /// <summary>
    /// Fixed hourly cost table by vehicle type, and every type costs 0 with simulation off.
    /// ServiceTruck cost depends on variationIndex: 0 gives 25, 1 gives 30 and any other value 15.
    /// vehicleSubType matters only for fuel trucks, and unlisted types fall to 0.
    /// </summary>
    public float GetVehicleOperationCost(VehicleType vehicleType, VehicleSubType vehicleSubType = VehicleSubType.Unspecified, int variationIndex = 0)
    {
        if (!SimulateEconomy)
        {
            return 0;
        }
        
        switch (vehicleType)
        {
            case VehicleType.Unspecified:
                return 0;
            case VehicleType.PersonCar:
                return 0;
            case VehicleType.ServiceTruck:
                switch (variationIndex)
                {
                    case 0:
                        return 25;
                    case 1:
                        return 30;
                    default:
                        return 15;
                }
            case VehicleType.FuelTruck:
            case VehicleType.FuelTruckAvgas100LL:
            case VehicleType.FuelTruckJetA1:
                // Fuel trucks of the Unspecified subtype cost 50 for variant 0 and 75 otherwise.
                // Other subtypes cost 100 and 150.
                if (vehicleSubType == VehicleSubType.Unspecified)
                {   if (variationIndex == 0) return 50; return 75; }
                else
                {   if (variationIndex == 0) return 100; return 150; }
            case VehicleType.BeltLoaderTruck:
            {   return 50; }
            case VehicleType.LargeBeltLoaderTruck:
            {   return 100; }
            case VehicleType.PushbackTruck:
            {   return 50; }
            case VehicleType.LargePushbackTruck:
            {   return 100; }
            case VehicleType.StairTruck:
                return 50;
            case VehicleType.Bus:
                return 0;
            case VehicleType.AirsideShuttleBus:
            {   return 50; }
            case VehicleType.ServiceCar:
            {   return 25; }
            case VehicleType.MiniBus:
            {   return 50; }
            case VehicleType.CateringTruck:
            {   return 50; }
            case VehicleType.DeicingTruck:
            {   return 50; }
            case VehicleType.AircraftCabinCleaningTruck:
            {   return 75; }
            case VehicleType.AirportPoliceCar:
            {   return 100; }
            case VehicleType.Ambulance:
            {   return 150; }
            case VehicleType.FireTruck:
            {   return 200; }
            case VehicleType.ContractorShuttle:
                return 0;
            case VehicleType.FluidSupplyTruck:
                return 0;
            case VehicleType.DeliveryTruck:
                return 0;
            default:
                return 0;
        }
    }

    public void NotifyMinuteHasPassed()
    {
        // Runs every game minute, also while simulation is off, so the displays stay current.
        UpdateHourlyBalanceUI();
    }

    public void NotifyHourHasPassedInstant()
    {
        if (!SimulateEconomy)
        {
            return;
        }

        WorldTime currentTime = Singleton<TimeController>.Instance.GetCurrentWorldTime();
        // The finished hour's balance is read before the ledger is archived and reset, because
        // PayTaxes uses it as its base.
        float lastBalance = HourlyEconomy.HourlyBalance;
        
        // Archiving comes before resetting so the finished hour is kept; the new hour's income and
        // expenses are then booked into the fresh ledger.
        economyData.ArchiveHistoricalData(currentTime);
        economyData.ResetHourlyEconomy();
        
        CalculateHourlyIncome();
        CalculateHourlyExpenses(lastBalance);

        // This is checked on each hourly tick, so at most one report is generated per day.
        if (currentTime.Hour == 8)
        {
            // Economy Performance Reports are always generated at 8 AM.
            // If the CFO is not hired, the player has no economy performance statistics.    
            if (Singleton<AirportController>.Instance.HasHiredEmployeeType(EmployeeType.CFO))
            {
                Singleton<EmailController>.Instance.GeneratePerformanceReport(PerformanceReportType.Economy);
            }
        }
    }
    /// <summary>
    /// Unlike the hourly handler, this does not check SimulateEconomy. It archives the daily ledger
    /// with the current time and then resets it.
    /// </summary>
    public void NotifyDayHasPassed()
    {
        economyData.dailyEconomy.ArchiveHistoricalData(Singleton<TimeController>.Instance.GetCurrentWorldTime());
        economyData.ResetDailyEconomy();
    }

    #endregion
}
