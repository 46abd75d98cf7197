/*
 * Checks how EconomyController moves money in a SimWorld with progression and an economy.
 * Purchases, loans and fines move funds away from StartMoneyEasy and are tallied in the current
 * hour's Economy. The second class adds the controllers the hour end and the start need. It checks
 * that an hour is archived into the day, that profit is taxed, and that the hourly history keeps
 * its order when restored twice.
 */
using System;
using Xunit;

public class SimEconomyTests : IDisposable
{
    private readonly SimWorld world = new SimWorld();
    private readonly EconomyController economy;

    public SimEconomyTests()
    {
        world.AddProgression();
        economy = world.AddEconomy();
    }

    public void Dispose()
    {
        world.Dispose();
    }

    [Fact]
    public void PurchaseIsPaidAndRecordedInTheHour()
    {
        economy.PayForProcurements(1500f);
        economy.PayForStaffTraining(500f);

        // 1500 + 500 = 2000 taken from the starting funds.
        Assert.Equal(EconomyController.StartMoneyEasy - 2000f, economy.economyData.funds);
        Assert.Equal(1500f, economy.HourlyEconomy.procurements);
        Assert.Equal(500f, economy.HourlyEconomy.staffTraining);
        // Spending is negative cash flow: -2000 for the hour.
        Assert.Equal(-2000f, economy.HourlyEconomy.HourlyCashFlow);
        // Spending exactly the balance is allowed; one more is not.
        Assert.True(economy.CanAffordPrice(economy.economyData.funds));
        Assert.False(economy.CanAffordPrice(economy.economyData.funds + 1f));
        world.AssertNoErrors();
    }

    [Fact]
    public void LoanIsTakenAndPaidBack()
    {
        economy.CollectLoans(200000f);
        Assert.Equal(EconomyController.StartMoneyEasy + 200000f, economy.economyData.funds);
        Assert.Equal(200000f, economy.HourlyEconomy.incomeLoan);

        economy.PayLoanCost(200000f);
        Assert.Equal(EconomyController.StartMoneyEasy, economy.economyData.funds);
        // The repayment sits in loanPayback, next to the incomeLoan of 200000.
        Assert.Equal(200000f, economy.HourlyEconomy.loanPayback);
        world.AssertNoErrors();
    }

    [Fact]
    public void FinesScaleWithTheLicenceHeld()
    {
        // With the flag and no licence, a 10000 fine is booked as 2500.
        economy.PayFine(10000f, true);
        Assert.Equal(2500f, economy.HourlyEconomy.fines);

        Singleton<ProgressionManager>.Instance.CompleteProject(Enums.SpecificProjectType.CommercialLicense, true);
        economy.PayFine(10000f, true);
        // With the commercial licence the same call adds 5000 (7500 - 2500).
        Assert.Equal(7500f, economy.HourlyEconomy.fines);

        economy.PayFine(10000f);
        // Without the flag the full 10000 is booked: 2500 + 5000 + 10000 = 17500, all taken from
        // funds.
        Assert.Equal(17500f, economy.HourlyEconomy.fines);
        Assert.Equal(EconomyController.StartMoneyEasy - 17500f, economy.economyData.funds);
    }
}

public class SimEconomyHourTests : IDisposable
{
    private readonly SimWorld world = new SimWorld();

    public void Dispose()
    {
        world.Dispose();
    }

    // The economy with the controllers its hour and its start read.
    private EconomyController Economy()
    {
        world.AddProgression();
        EconomyController economy = world.AddEconomy();
        world.AddRating();
        world.Root.AddComponent<BusinessController>();
        world.Root.AddComponent<ConnectionManager>();
        world.Root.AddComponent<BuildingController>();
        world.Root.AddComponent<TrafficController>();
        return economy;
    }

    [Fact]
    public void HourEndArchivesTheHourAndTaxesItsProfit()
    {
        EconomyController economy = Economy();
        // The hour took 10000 in runway fees; the running costs of 500 are paid each hour.
        economy.HourlyEconomy.runwayFees = 10000f;
        // The fees are written straight into the hour and do not reach funds; only the 500 cost
        // and the tax do.
        economy.AddOperationsCost(500f);

        // Afterwards HourlyEconomy is the new hour: it holds the 2000 tax and the 500 running cost
        // paid at the turn, while the 10000 fees moved into DailyEconomy. Funds fall by 500 + 2000
        // = 2500.
        economy.NotifyHourHasPassedInstant();

        Assert.Equal(2000f, economy.HourlyEconomy.taxes);
        Assert.Equal(500f, economy.HourlyEconomy.objectOperations);
        Assert.Equal(0f, economy.HourlyEconomy.runwayFees);
        Assert.Equal(10000f, economy.DailyEconomy.runwayFees);
        Assert.Equal(EconomyController.StartMoneyEasy - 2500f, economy.economyData.funds);

        // The next hour ran at a loss, so it pays no tax.
        economy.NotifyHourHasPassedInstant();
        // The second hour had only the 500 cost and no fees, so no tax; funds fall to -3000 from
        // the start.
        Assert.Equal(0f, economy.HourlyEconomy.taxes);
        Assert.Equal(EconomyController.StartMoneyEasy - 3000f, economy.economyData.funds);
        world.AssertNoErrors();
    }

    [Fact]
    public void StartingTheEconomyPaysTheFirstHoursRunningCosts()
    {
        EconomyController economy = Economy();
        economy.AddOperationsCost(500f);

        // Starting pays the first hour's 500 running costs at once.
        economy.StartEconomy();

        Assert.Equal(500f, economy.HourlyEconomy.objectOperations);
        Assert.Equal(EconomyController.StartMoneyEasy - 500f, economy.economyData.funds);
        world.AssertNoErrors();
    }

    [Fact]
    public void HourlyHistoryKeepsItsOrderOverTwoLoads()
    {
        EconomyState state = new EconomyState(24);
        for (int hour = 1; hour <= 3; hour++)
        {
            state.currentEconomy = new Economy { runwayFees = hour };
            // Hours 1, 2 and 3 are archived in order, each with fees equal to its hour.
            state.ArchiveHistoricalData(new WorldTime { Time = new DateTime(1, 1, 1, hour, 0, 0) });
        }

        // Each load restores the state from the saved list.
        state.RestoreFromSerialization();
        // A second restore must neither reorder nor duplicate the list.
        state.RestoreFromSerialization();

        // PreviousEconomy is the last one archived, hour 3.
        Assert.Equal(3f, state.PreviousEconomy.runwayFees);
        Assert.Equal(new[] { 1f, 2f, 3f }, state.historicalData.ConvertAll(d => d.economy.runwayFees));
    }
}
