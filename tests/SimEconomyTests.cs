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

        Assert.Equal(EconomyController.StartMoneyEasy - 2000f, economy.economyData.funds);
        Assert.Equal(1500f, economy.HourlyEconomy.procurements);
        Assert.Equal(500f, economy.HourlyEconomy.staffTraining);
        Assert.Equal(-2000f, economy.HourlyEconomy.HourlyCashFlow);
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
        Assert.Equal(200000f, economy.HourlyEconomy.loanPayback);
        world.AssertNoErrors();
    }

    [Fact]
    public void FinesScaleWithTheLicenceHeld()
    {
        economy.PayFine(10000f, true);
        Assert.Equal(2500f, economy.HourlyEconomy.fines);

        Singleton<ProgressionManager>.Instance.CompleteProject(Enums.SpecificProjectType.CommercialLicense, true);
        economy.PayFine(10000f, true);
        Assert.Equal(7500f, economy.HourlyEconomy.fines);

        economy.PayFine(10000f);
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

    [Fact]
    public void HourEndArchivesTheHourAndTaxesItsProfit()
    {
        world.AddProgression();
        EconomyController economy = world.AddEconomy();
        world.AddRating();
        world.Root.AddComponent<BusinessController>();
        world.Root.AddComponent<ConnectionManager>();
        world.Root.AddComponent<BuildingController>();
        world.Root.AddComponent<TrafficController>();
        // The hour took 10000 in runway fees; the running costs of 500 are paid each hour.
        economy.HourlyEconomy.runwayFees = 10000f;
        economy.AddOperationsCost(500f);

        economy.NotifyHourHasPassedInstant();

        Assert.Equal(2000f, economy.HourlyEconomy.taxes);
        Assert.Equal(500f, economy.HourlyEconomy.objectOperations);
        Assert.Equal(0f, economy.HourlyEconomy.runwayFees);
        Assert.Equal(10000f, economy.DailyEconomy.runwayFees);
        Assert.Equal(EconomyController.StartMoneyEasy - 2500f, economy.economyData.funds);

        // The next hour ran at a loss, so it pays no tax.
        economy.NotifyHourHasPassedInstant();
        Assert.Equal(0f, economy.HourlyEconomy.taxes);
        Assert.Equal(EconomyController.StartMoneyEasy - 3000f, economy.economyData.funds);
        world.AssertNoErrors();
    }
}
