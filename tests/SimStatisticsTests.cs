/*
 * Checks StatisticsRepository after it is set up beside progression and the economy. Reports count
 * up a statistic and the totals built on it. A report on a snapshot statistic logs one error and
 * changes nothing. Logged statistics add an entry only on their interval as minutes pass.
 */
using System;
using Xunit;

public class SimStatisticsTests : IDisposable
{
    private readonly SimWorld world = new SimWorld();
    private readonly StatisticsRepository statistics;

    public SimStatisticsTests()
    {
        world.AddProgression();
        world.AddEconomy();
        statistics = world.Root.AddComponent<StatisticsRepository>();
        statistics.InitializeStatisticsSystem();
    }

    public void Dispose()
    {
        world.Dispose();
    }

    [Fact]
    public void ReportedCountIsReadBackWithItsRunningTotal()
    {
        statistics.ReportStatistic(Enums.StatisticType.CommercialFlightsHandled);
        statistics.ReportStatistic(Enums.StatisticType.CommercialFlightsHandled);
        statistics.ReportStatistic(Enums.StatisticType.GAFlightsHandled);

        // Two commercial reports give 2 in both the count and the commercial total; the GA report
        // makes the overall total 3.
        Assert.Equal(2f, statistics.GetCurrentStatisticValue(Enums.StatisticType.CommercialFlightsHandled));
        Assert.Equal(2f, statistics.GetCurrentStatisticValue(Enums.StatisticType.TotalCommercialFlightsHandled));
        Assert.Equal(3f, statistics.GetCurrentStatisticValue(Enums.StatisticType.TotalFlightsHandled));
        world.AssertNoErrors();

        // Snapshot values are not counted up by reports.
        statistics.ReportStatistic(Enums.StatisticType.PassengersAtAirport);
        // Reporting a snapshot statistic logs exactly one error and leaves its value at 0.
        Assert.Single(world.Errors);
        Assert.Equal(0f, statistics.GetCurrentStatisticValue(Enums.StatisticType.PassengersAtAirport));
    }

    [Fact]
    public void LoggedStatisticsSampleOnTheirInterval()
    {
        Statistic balance = statistics.GetStatistic(Enums.StatisticType.CurrentBalance);
        Statistic toBuild = statistics.GetStatistic(Enums.StatisticType.ObjectsToBuild);

        for (int minute = 1; minute <= 30; minute++)
        {
            statistics.NotifyMinuteHasPassedInstant();
            if (minute == 9)
            {
                // By minute 9 the balance log has not been updated yet.
                Assert.False(statistics.IsLogUpdated(Enums.StatisticType.CurrentBalance));
            }
        }

        // Thirty minutes give three balance entries, one every ten minutes, while ObjectsToBuild
        // gets only one.
        Assert.Equal(new[] { 3000000f, 3000000f, 3000000f }, balance.GetStatisticEntries());
        Assert.Single(toBuild.GetStatisticEntries());
        world.AssertNoErrors();
    }
}
