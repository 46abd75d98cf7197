/*
 * Checks AirportRatingManager with progression, economy and statistics. A reported quality changes
 * its rating only on the tenth minute. The passenger and aircraft counts for the yearly award
 * cover only the year just read. A low average security rating leads to fines as days pass. The
 * general aviation flag is set before the rating is added.
 */
using System;
using UnityEngine;
using Xunit;

public class SimRatingTests : IDisposable
{
    private readonly SimWorld world = new SimWorld();
    private readonly AirportRatingManager rating;

    public SimRatingTests()
    {
        world.AddProgression();
        world.AddEconomy();
        world.Root.AddComponent<StatisticsRepository>().InitializeStatisticsSystem();
        // An airport that always accepts general aviation rates it from the start.
        Singleton<AirportController>.Instance.AirportData.alwaysAcceptGA = true;
        rating = world.AddRating();
    }

    public void Dispose()
    {
        world.Dispose();
    }

    [Fact]
    public void ReportedQualityMovesTheRatingOnTheTenthMinute()
    {
        // Set as after a finished load before the minutes run.
        SaveLoadGameDataController.loadComplete = true;
        float before = rating.GetRating(Enums.RatingType.GAInfraQualityRating);
        rating.ReportQualityRating(Enums.RatingType.GAInfraQualityRating, Enums.QualityType.Low, true);

        // Nine minutes leave the rating unchanged; the tenth one below moves it down for the low
        // report.
        for (int i = 0; i < 9; i++)
        {
            rating.NotifyMinuteHasPassed();
        }
        Assert.Equal(before, rating.GetRating(Enums.RatingType.GAInfraQualityRating));

        rating.NotifyMinuteHasPassed();
        Assert.True(rating.GetRating(Enums.RatingType.GAInfraQualityRating) < before);
        world.AssertNoErrors();
    }

    [Fact]
    public void YearlyThroughputCountsOnlyThatYear()
    {
        StatisticsRepository statistics = Singleton<StatisticsRepository>.Instance;
        // 12000, 3000, 11000 passengers, and a hundredth of that in GA flights: 120, 30, 110.
        int[] passengersPerYear = { 12000, 3000, 11000 };
        foreach (int passengers in passengersPerYear)
        {
            for (int i = 0; i < passengers; i++)
            {
                statistics.ReportStatistic(Enums.StatisticType.PassengersHandled);
            }
            for (int i = 0; i < passengers / 100; i++)
            {
                statistics.ReportStatistic(Enums.StatisticType.GAFlightsHandled);
            }

            // NotifyYearHasPassed takes these two counts before it draws the award from the
            // world's airport list.
            Assert.Equal(passengers, (int)SimWorld.Call(rating, "ReportPassengersLastYear"));
            Assert.Equal(passengers / 100, (int)SimWorld.Call(rating, "ReportAircraftHandledLastYear"));
        }
    }

    [Fact]
    public void LowSecurityRatingBringsFinesAsTheDaysPass()
    {
        world.Root.AddComponent<EmailController>().InitializeEmailSystem();
        EconomyController economy = Singleton<EconomyController>.Instance;
        // Between 0.3 and 0.5 no warning comes first: each day has a one in four chance of a fine.
        rating.GetAirportRatingData().averageSecurityRating = 0.4f;

        // Stops at the first fine. At one in four per day, 60 days pass with no fine only with a
        // chance of 0.75^60, about 3 in 100 million.
        for (int day = 0; day < 60 && economy.HourlyEconomy.fines == 0f; day++)
        {
            world.Time.UpdateTimeObservers(Enums.TimeUnit.Day);
            // A few frames run after each day so the day's work can finish before fines are
            // checked.
            EngineLoop.RunFrames(3);
        }

        Assert.True(economy.HourlyEconomy.fines > 0f);
        world.AssertNoErrors();
    }
}
