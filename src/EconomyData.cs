/*
 * Holds the airport's serializable economy settings: a funds balance, a set of fees and costs that
 * each have a fixed maximum and a default derived from it, and two income and expense ledgers. The
 * constructor sets every fee to its default. ArchiveHistoricalData adds the current hourly ledger
 * into the daily one and then pushes it onto the hourly history. After a load,
 * RestoreFromSerialization must run so each ledger rebuilds its in-memory history from the saved
 * list.
 */
using UnityEngine;

[System.Serializable]
public class EconomyData
{
    /// <summary>
    /// The constructor leaves this at the float default of 0; only the fee and cost fields below
    /// are set there.
    /// </summary>
    public float funds;
    public float smallAircraftRunwayFee;
    public float mediumAircraftRunwayFee;
    public float largeAircraftRunwayFee;
    public float smallStandParkingFee;
    public float mediumStandParkingFee;
    public float largeStandParkingFee;
    public float hangarAircraftRepairFee;
    public float jetA1FuelCost;
    public float avgas100LLFuelCost;
    public float cateringMealCost;
    public float aircraftCabinCleaningCost;
    public float deicingFluidCost;
    public float bathroomEntranceFee;
    public float vendingMachineItemMarkup;
    public float passengerHandlingFee;
    public float baggageHandlingFee;
    public float shortTermParkingFee;
    public float longTermParkingFee;

    /// <summary>
    /// Keeps up to 24 archived records, and once full each new archive drops the oldest. Field
    /// initializers run before the constructor body, so both ledgers already exist when
    /// ResetHourlyEconomy is called.
    /// </summary>
    public EconomyState hourlyEconomy = new EconomyState(24);
    /// <summary>
    /// Capped at 12 records. In this class it only receives hourly totals through
    /// ArchiveHistoricalData and is cleared by ResetDailyEconomy.
    /// </summary>
    public EconomyState dailyEconomy = new EconomyState(12);


    // Ranges
    #region MaximumRange
    public float SmallAircraftRunwayFeeMax { get { return 1000; } }
    /// <summary>
    /// These maxima are plain getters with no backing field, and nothing in this class clamps the
    /// public fee fields to them.
    /// </summary>
    public float MediumAircraftRunwayFeeMax { get { return 3000; } }
    public float LargeAircraftRunwayFeeMax { get { return 5000; } }
    public float SmallStandParkingFeeMax { get { return 800; } }
    public float MediumStandParkingFeeMax { get { return 1000; } }
    public float LargeStandParkingFeeMax { get { return 1200; } }
    public float HangarAircraftRepairFeeMax { get { return 1200; } }
    public float JetA1FuelCostMax { get { return 1; } }
    public float Avgas100LLFuelCostMax { get { return 4; } }
    public float CateringMealCostMax { get { return 10; } }
    public float AircraftCabinCleaningCostMax { get { return 5; } }
    public float DeicingFluidCostMax { get { return 20; } }
    public float BathroomEntranceFeeMax { get { return 10; } }
    public float VendingMachineItemMarkupMax { get { return 0.1f; } }
    public float PassengerHandlingFeeMax { get { return 30; } }
    public float BaggageHandlingFeeMax { get { return 20; } }
    public float ShortTermParkingFeeMax { get { return 20; } }
    public float LongTermParkingFeeMax { get { return 400; } }

    /// <summary>
    /// Each default is recomputed from its maximum on every read, so LargeAircraftRunwayFeeMax 5000
    /// gives 2500 and VendingMachineItemMarkupMax 0.1 gives 0.05. The bathroom fee is the one
    /// exception and starts at 0.
    /// </summary>
    public float SmallAircraftRunwayFeeDefault { get { return SmallAircraftRunwayFeeMax / 2f; } }
    public float MediumAircraftRunwayFeeDefault { get { return MediumAircraftRunwayFeeMax / 2f; } }
    public float LargeAircraftRunwayFeeDefault { get { return LargeAircraftRunwayFeeMax / 2f; } }
    public float SmallStandParkingFeeDefault { get { return SmallStandParkingFeeMax / 2f; } }
    public float MediumStandParkingFeeDefault { get { return MediumStandParkingFeeMax / 2f; } }
    public float LargeStandParkingFeeDefault { get { return LargeStandParkingFeeMax / 2f; } }
    public float HangarAircraftRepairFeeDefault { get { return HangarAircraftRepairFeeMax / 2f; } }
    public float JetA1FuelCostDefault { get { return JetA1FuelCostMax / 2f; } }
    public float Avgas100LLFuelCostDefault { get { return Avgas100LLFuelCostMax / 2f; } }
    public float CateringMealCostDefault { get { return CateringMealCostMax / 2f; } }
    public float AircraftCabinCleaningCostDefault { get { return AircraftCabinCleaningCostMax / 2f; } }
    public float DeicingFluidCostDefault { get { return DeicingFluidCostMax / 2f; } }
    public float BathroomEntranceFeeDefault { get { return 0; } }
    public float VendingMachineItemMarkupDefault { get { return VendingMachineItemMarkupMax / 2f; } }
    public float PassengerHandlingFeeDefault { get { return PassengerHandlingFeeMax / 2f; } }
    public float BaggageHandlingFeeDefault { get { return BaggageHandlingFeeMax / 2f; } }
    public float ShortTermParkingFeeDefault { get { return ShortTermParkingFeeMax / 2f; } }
    public float LongTermParkingFeeDefault { get { return LongTermParkingFeeMax / 2f; } }
    #endregion


    public EconomyData()
    {
        smallAircraftRunwayFee = SmallAircraftRunwayFeeDefault;
        mediumAircraftRunwayFee = MediumAircraftRunwayFeeDefault;
        largeAircraftRunwayFee = LargeAircraftRunwayFeeDefault;
        
        smallStandParkingFee = SmallStandParkingFeeDefault;
        mediumStandParkingFee = MediumStandParkingFeeDefault;
        largeStandParkingFee = LargeStandParkingFeeDefault;
        
        hangarAircraftRepairFee = HangarAircraftRepairFeeDefault;
        jetA1FuelCost = JetA1FuelCostDefault;
        avgas100LLFuelCost = Avgas100LLFuelCostDefault;
        cateringMealCost = CateringMealCostDefault;
        aircraftCabinCleaningCost = AircraftCabinCleaningCostDefault;
        deicingFluidCost = DeicingFluidCostDefault;
        bathroomEntranceFee = BathroomEntranceFeeDefault;
        vendingMachineItemMarkup = VendingMachineItemMarkupDefault;
        passengerHandlingFee = PassengerHandlingFeeDefault;
        baggageHandlingFee = BaggageHandlingFeeDefault;
        shortTermParkingFee = ShortTermParkingFeeDefault;
        longTermParkingFee = LongTermParkingFeeDefault;

        // EconomyState's constructor already gave the hourly ledger an Economy, so this replaces
        // it with another empty one and leaves the daily ledger as it was built.
        ResetHourlyEconomy();
    }

    public void ResetHourlyEconomy()
    {
        // Assigns a new Economy instead of altering the current one, so whatever the hourly
        // history stored from it stays as it was.
        this.hourlyEconomy.currentEconomy = new Economy();
    }

    public void ResetDailyEconomy()
    {
        this.dailyEconomy.currentEconomy = new Economy();
    }

    public void RestoreFromSerialization()
    {
        // Both ledgers rebuild their linked-list history, which is not saved. Run this before
        // PreviousEconomy or archiving, since both read that list.
        this.hourlyEconomy.RestoreFromSerialization();
        this.dailyEconomy.RestoreFromSerialization();
    }

    public void ArchiveHistoricalData(WorldTime time)
    {
        // The hour's totals go into the day's running total before the hour is archived. This
        // method does not reset the hourly ledger.
        this.dailyEconomy.currentEconomy += this.hourlyEconomy.currentEconomy;
        this.hourlyEconomy.ArchiveHistoricalData(time);
    }
}
