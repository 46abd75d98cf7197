/*
 * Serializable record of hourly money figures, with one float field for each expense or income
 * source and computed properties that sum them. Category totals feed HourlyIncome and
 * HourlyExpenses, whose difference is HourlyBalance; HourlyCashFlow then subtracts supplier and
 * other costs and adds other income. operator + adds another Economy into the left operand field
 * by field, and AverageBy divides every field. Summing several records and then calling AverageBy
 * with their count therefore gives their mean, and the totals follow because they are computed on
 * each read.
 */
using System;

[Serializable]
public class Economy
{
    #region Expenses

    /// <summary>
    /// Operations, employee, service vehicle and administrative costs only; supplier purchases and
    /// the Others group are left out and reach cash flow through TotalOtherCost instead.
    /// </summary>
    public float HourlyExpenses { get { return this.TotalOperationsExpenses + this.TotalEmployeeExpenses + this.TotalServiceVehicleExpenses + this.TotalAdministrativeCost; } }

    #region OperationsExpenses

    /// <summary>
    /// Each expense and income field is summed by exactly one Total property, so a new field also
    /// needs a place in a total, in operator + and in AverageBy.
    /// </summary>
    public float objectOperations;
    public float objectRepairs;
    public float contractorsCost;
    public float wastePickup;

    #endregion OperationsExpenses

    #region EmployeeExpenses

    public float airportStaffSalaries;
    public float securityStaffSalaries;
    public float rampAgentSalaries;
    public float janitorSalaries;
    public float serviceTechnicianSalaries;
    public float adminSalaries;
    public float executiveSalaries;

    #endregion EmployeeExpenses

    #region ServiceVehicleExpenses

    public float fuelTrucks;
    public float serviceTrucks;
    public float beltLoaderTrucks;
    public float pushbackTrucks;
    public float stairTrucks;
    public float airsideShuttleBuses;
    public float serviceCars;
    public float cateringTrucks;
    public float aircraftCabinCleaningTrucks;
    public float deicingTrucks;
    public float emergencyVehicles;

    #endregion ServiceVehicleExpenses

    #region AdministrativeCost

    /// <summary>
    /// Administrative costs count toward HourlyExpenses and therefore lower HourlyBalance.
    /// </summary>
    public float loanInterest;
    public float taxes;
    public float fines;

    #endregion AdministrativeCost

    #region SupplierCost

    /// <summary>
    /// Supplier purchases are outside HourlyExpenses; they lower HourlyCashFlow through
    /// TotalSuppliersCost, which is part of TotalOtherCost.
    /// </summary>
    public float aviationFuelPurchase;
    public float cateringFoodPurchase;
    public float deicingFluidPurchase;

    #endregion SupplierCost

    #region Others
    /// <summary>
    /// These are summed only in TotalOtherCost, so they lower HourlyCashFlow but not HourlyBalance.
    /// </summary>
    public float procurements;
    public float construction;
    public float loanPayback;
    public float staffTraining;
    #endregion Others

    #endregion Expenses

    #region Income

    /// <summary>
    /// Aircraft, passenger, parking and franchise income; the OtherIncome fields are left out and
    /// are added only in HourlyCashFlow.
    /// </summary>
    public float HourlyIncome { get { return this.TotalAircraftIncome + this.TotalPassengerIncome + this.TotalParkingIncome + this.TotalFranchiseIncome; } }

    #region AircraftIncome

    /// <summary>
    /// Runway, parking and repair fees form TotalAircraftInfraIncome; the consumable sales below
    /// form TotalAircraftConsumablesIncome.
    /// </summary>
    public float runwayFees;
    public float aircraftParkingFees;
    public float aircraftRepairFees;
    
    // Consumables
    public float aviationFuelSales;
    public float cateringMealSales;
    public float aircraftCabinCleaningSales;
    public float deicingServiceSales;

    #endregion AircraftIncome

    #region PassengerIncome

    public float bathroomUsage;
    public float vendingMachineSales;
    public float passengerHandlingFees;
    public float baggageHandlingFees;
    public float airlineLoungeFees;

    #endregion PassengerIncome

    #region ParkingIncome

    public float shortTermParkingFees;
    public float longTermParkingFees;

    #endregion ParkingIncome

    #region FranchiseIncome

    public float franchiseRent;
    public float foodFranchiseSales;
    public float shopFranchiseSales;

    #endregion FranchiseIncome

    #region OtherIncome

    /// <summary>
    /// Summed only in TotalOtherIncome, so these raise HourlyCashFlow but not HourlyBalance.
    /// </summary>
    public float refunds;
    public float incomeLoan;
    public float bonuses;

    #endregion OtherIncome

    #endregion Income

    #region Cashflow

    /// <summary>
    /// Example: income 1000 and expenses 700 give a balance of 300.
    /// </summary>
    public float HourlyBalance { get { return this.HourlyIncome - this.HourlyExpenses; } }
    /// <summary>
    /// Example: balance 300, supplier purchases 50 and construction 100 give other cost 150; with
    /// incomeLoan 200 the cash flow is 300 - 150 + 200 = 350.
    /// </summary>
    public float HourlyCashFlow { get { return this.HourlyBalance - this.TotalOtherCost + this.TotalOtherIncome; } }

    #region PerformanceCost

    public float TotalAircraftIncome { get { return this.TotalAircraftInfraIncome + this.TotalAircraftConsumablesIncome; } }
    public float TotalAircraftInfraIncome { get { return this.runwayFees + this.aircraftParkingFees + this.aircraftRepairFees; } }
    public float TotalAircraftConsumablesIncome { get { return this.aviationFuelSales + this.cateringMealSales + this.aircraftCabinCleaningSales + this.deicingServiceSales; } }
    #endregion PerformanceCost

    #region PassengerIncome

    public float TotalPassengerIncome { get { return this.bathroomUsage + this.vendingMachineSales + this.passengerHandlingFees + this.baggageHandlingFees + this.airlineLoungeFees; } }

    #endregion PassengerIncome

    #region ParkingIncome

    public float TotalParkingIncome { get { return this.shortTermParkingFees + this.longTermParkingFees; } }

    #endregion ParkingIncome

    #region FranchiseIncome

    /// <summary>
    /// Rent plus food and shop franchise sales.
    /// </summary>
    public float TotalFranchiseIncome { get { return this.franchiseRent + this.TotalFranchiseShopping; } }
    public float TotalFranchiseShopping { get { return this.foodFranchiseSales + this.shopFranchiseSales; } }

    #endregion FranchiseIncome

    #region OtherIncome

    public float TotalOtherIncome { get { return this.refunds + this.incomeLoan + this.bonuses; } }

    #endregion OtherIncome

    #region OperationsExpenses

    public float TotalOperationsExpenses { get { return this.objectOperations + this.objectRepairs + this.wastePickup + contractorsCost; } }

    #endregion OperationsExpenses

    #region EmployeeExpenses

    public float TotalEmployeeExpenses { get { return this.airportStaffSalaries + this.securityStaffSalaries + this.rampAgentSalaries + this.janitorSalaries + this.serviceTechnicianSalaries + this.adminSalaries + this.executiveSalaries; } }

    #endregion EmployeeExpenses

    #region ServiceVehicleExpenses

    public float TotalServiceVehicleExpenses { get { return this.fuelTrucks + this.serviceTrucks + this.beltLoaderTrucks + this.pushbackTrucks + this.stairTrucks + this.airsideShuttleBuses + this.serviceCars + this.cateringTrucks + this.aircraftCabinCleaningTrucks + this.deicingTrucks + this.emergencyVehicles; } }

    #endregion ServiceVehicleExpenses

    #region AdministrativeCost

    public float TotalAdministrativeCost { get { return this.loanInterest + this.fines + this.taxes; } }

    #endregion AdministrativeCost

    #region AdministrativeCost

    /// <summary>
    /// Suppliers plus procurements, construction, loan payback and staff training: everything that
    /// reduces cash flow without being an hourly expense.
    /// </summary>
    public float TotalOtherCost { get { return this.TotalSuppliersCost + this.procurements + this.construction + this.loanPayback + this.staffTraining; } }

    #endregion AdministrativeCost

    #region SupplierCost

    public float TotalSuppliersCost { get { return this.aviationFuelPurchase + this.cateringFoodPurchase + this.deicingFluidPurchase; } }

    #endregion SupplierCost

    #endregion CashflowFunctions

    #region OperatorOverloading

    /// <summary>
    /// Mutates and returns a: after x = a + b, x and a are the same object holding the sum, while b
    /// is unchanged. Every field is added; the Total properties need no handling because they are
    /// computed. To keep the inputs intact, use a fresh Economy as the left operand.
    /// </summary>
    public static Economy operator +(Economy a, Economy b)
    {
        a.runwayFees += b.runwayFees;
        a.aircraftParkingFees += b.aircraftParkingFees;

        a.aviationFuelSales += b.aviationFuelSales;
        a.cateringMealSales += b.cateringMealSales;
        a.aircraftCabinCleaningSales += b.aircraftCabinCleaningSales;
        a.deicingServiceSales += b.deicingServiceSales;

        a.bathroomUsage += b.bathroomUsage;
        a.vendingMachineSales += b.vendingMachineSales;
        a.airlineLoungeFees += b.airlineLoungeFees;
        a.passengerHandlingFees += b.passengerHandlingFees;
        a.baggageHandlingFees += b.baggageHandlingFees;

        a.shortTermParkingFees += b.shortTermParkingFees;
        a.longTermParkingFees += b.longTermParkingFees;

        a.aircraftRepairFees += b.aircraftRepairFees;

        a.franchiseRent += b.franchiseRent;
        a.foodFranchiseSales += b.foodFranchiseSales;
        a.shopFranchiseSales += b.shopFranchiseSales;

        a.refunds += b.refunds;
        a.incomeLoan += b.incomeLoan;
        a.bonuses += b.bonuses;

        a.objectOperations += b.objectOperations;
        a.objectRepairs += b.objectRepairs;
        a.contractorsCost += b.contractorsCost;
        a.wastePickup += b.wastePickup;

        a.adminSalaries += b.adminSalaries;

        a.airportStaffSalaries += b.airportStaffSalaries;
        a.securityStaffSalaries += b.securityStaffSalaries;
        a.rampAgentSalaries += b.rampAgentSalaries;
        a.janitorSalaries += b.janitorSalaries;
        a.serviceTechnicianSalaries += b.serviceTechnicianSalaries;

        a.executiveSalaries += b.executiveSalaries;

        a.fuelTrucks += b.fuelTrucks;
        a.serviceTrucks += b.serviceTrucks;
        a.beltLoaderTrucks += b.beltLoaderTrucks;
        a.pushbackTrucks += b.pushbackTrucks;
        a.stairTrucks += b.stairTrucks;

        a.airsideShuttleBuses += b.airsideShuttleBuses;
        a.serviceCars += b.serviceCars;

        a.cateringTrucks += b.cateringTrucks;
        a.aircraftCabinCleaningTrucks += b.aircraftCabinCleaningTrucks;
        a.deicingTrucks += b.deicingTrucks;
        a.emergencyVehicles += b.emergencyVehicles;

        a.loanInterest += b.loanInterest;
        a.taxes += b.taxes;
        a.fines += b.fines;

        a.aviationFuelPurchase += b.aviationFuelPurchase;
        a.cateringFoodPurchase += b.cateringFoodPurchase;
        a.deicingFluidPurchase += b.deicingFluidPurchase;

        a.procurements += b.procurements;
        a.construction += b.construction;
        a.loanPayback += b.loanPayback;
        a.staffTraining += b.staffTraining;
        return a;
    }

    #endregion OperatorOverloading

    #region Math

    /// <summary>
    /// Divides every field by count, in the same field order as operator +. Example: three summed
    /// hours with runwayFees 90 give 30. A count of 0 makes the fields infinite, or NaN where the
    /// field is 0, by float rules.
    /// </summary>
    public void AverageBy(float count)
    {
        this.runwayFees /= count;
        this.aircraftParkingFees /= count;

        this.aviationFuelSales /= count;
        this.cateringMealSales /= count;
        this.aircraftCabinCleaningSales /= count;
        this.deicingServiceSales /= count;

        this.bathroomUsage /= count;
        this.vendingMachineSales /= count;
        this.airlineLoungeFees /= count;
        this.passengerHandlingFees /= count;
        this.baggageHandlingFees /= count;

        this.shortTermParkingFees /= count;
        this.longTermParkingFees /= count;

        this.aircraftRepairFees /= count;

        this.franchiseRent /= count;
        this.foodFranchiseSales /= count;
        this.shopFranchiseSales /= count;

        this.refunds /= count;
        this.incomeLoan /= count;
        this.bonuses /= count;
        
        this.objectOperations /= count;
        this.objectRepairs /= count;
        this.contractorsCost /= count;
        this.wastePickup /= count;

        this.adminSalaries /= count;

        this.airportStaffSalaries /= count;
        this.securityStaffSalaries /= count;
        this.rampAgentSalaries /= count;
        this.janitorSalaries /= count;
        this.serviceTechnicianSalaries /= count;

        this.executiveSalaries /= count;

        this.fuelTrucks /= count;
        this.serviceTrucks /= count;
        this.beltLoaderTrucks /= count;
        this.pushbackTrucks /= count;
        this.stairTrucks /= count;

        this.airsideShuttleBuses /= count;
        this.serviceCars /= count;

        this.cateringTrucks /= count;
        this.aircraftCabinCleaningTrucks /= count;
        this.deicingTrucks /= count;
        this.emergencyVehicles /= count;

        this.loanInterest /= count;
        this.taxes /= count;
        this.fines /= count;

        this.aviationFuelPurchase /= count;
        this.cateringFoodPurchase /= count;
        this.deicingFluidPurchase /= count;

        this.procurements /= count;
        this.construction /= count;
        this.loanPayback /= count;
        this.staffTraining /= count;
    }

    #endregion
}
