using System;
using UnityEngine;
using Xunit;

public class SimTimeTests : IDisposable
{
    private readonly SimWorld world = new SimWorld();

    public void Dispose()
    {
        world.Dispose();
    }

    private class Counter : IObserverMinutesTime, IObserverFiveMinutesTime, IObserverQuartersTime, IObserverHalfHourTime, IObserverHoursTime, IObserverDaysTime, IObserverYearsTime
    {
        public int minutes, fiveMinutes, quarters, halfHours, hours, days, years;
        public void NotifyMinuteHasPassed() { minutes++; }
        public void NotifyFiveMinutesHasPassed() { fiveMinutes++; }
        public void NotifyQuarterHasPassed() { quarters++; }
        public void NotifyHalfHourHasPassed() { halfHours++; }
        public void NotifyHourHasPassed() { hours++; }
        public void NotifyDayHasPassed() { days++; }
        public void NotifyYearHasPassed() { years++; }
    }

    private Counter SubscribeCounter()
    {
        Counter counter = new Counter();
        TimeController time = world.Time;
        time.Subscribe((IObserverMinutesTime)counter);
        time.Subscribe((IObserverFiveMinutesTime)counter);
        time.Subscribe((IObserverQuartersTime)counter);
        time.Subscribe((IObserverHalfHourTime)counter);
        time.Subscribe((IObserverHoursTime)counter);
        time.Subscribe((IObserverDaysTime)counter);
        time.Subscribe((IObserverYearsTime)counter);
        return counter;
    }

    private static void OneMinutePerFrame()
    {
        // 1/3 s frames at speed 7 build up more than the 2.1 s an in-game minute needs.
        EngineLoop.FrameDelta = 1f / 3f;
        Time.timeScale = 7f;
    }

    [Fact]
    public void ClockAdvancesAndEachUnitsObserversAreTold()
    {
        OneMinutePerFrame();
        // These two frames run before anyone subscribes, so the counter only sees the 118 frames
        // after them.
        EngineLoop.RunFrames(2);
        Counter counter = SubscribeCounter();

        EngineLoop.RunFrames(118);

        Assert.Equal(new DateTime(1, 1, 1, 10, 0, 0), world.Time.GetCurrentContinuousTime());
        // Counts are boundaries crossed, not minutes divided by the unit. From 8:02 to 10:00 there
        // are 24 five-minute marks, 8 quarters, 4 half-hours and 2 hours.
        Assert.Equal(118, counter.minutes);
        Assert.Equal(24, counter.fiveMinutes);
        Assert.Equal(8, counter.quarters);
        Assert.Equal(4, counter.halfHours);
        Assert.Equal(2, counter.hours);
        world.AssertNoErrors();
    }

    [Fact]
    public void MidnightCarriesIntoNextMonthAndTwelfthDayEndsTheYear()
    {
        OneMinutePerFrame();
        world.AddWeather(Enums.Climate.Desert);
        EngineLoop.RunFrames(2);
        // The clock is set to the last minute of 31 January.
        world.Time.ForceSetWorldTime(1, 1, 31, 23, 59, 0);
        // The calendar day is then forced to 12, the year's last. One midnight then ends both the
        // day and the year.
        world.Time.worldTimeData.worldTime.Day = 12;
        Counter counter = SubscribeCounter();

        EngineLoop.RunFrames(2);

        // Two minutes from 23:59 reach 00:01 on 1 February. That is one day notice and one year
        // notice, and the calendar becomes year 2, day 1.
        Assert.Equal(new DateTime(1, 2, 1, 0, 1, 0), world.Time.GetCurrentContinuousTime());
        Assert.Equal(1, counter.days);
        Assert.Equal(1, counter.years);
        Assert.Equal(2, world.Time.GetCurrentWorldTime().Year);
        Assert.Equal(1, world.Time.GetCurrentWorldTime().Day);
        world.AssertNoErrors();
    }

    [Fact]
    public void DaysAddedOrTakenWrapOnTheTwelveDayCalendar()
    {
        WorldTime tenthDay = new WorldTime(new DateTime(1, 1, 10), 1, 10);
        // Day 10 plus two is day 12, which is still in year 1. Day 12 is the last valid day and
        // does not wrap.
        WorldTime twelfthDay = tenthDay.AddDays(2);
        Assert.Equal(12, twelfthDay.Day);
        Assert.Equal(1, twelfthDay.Year);

        // Thirteen days back from day 3 of year 2 is day 2 of year 1.
        WorldTime earlier = new WorldTime(new DateTime(1, 1, 15), 2, 3).SubtractDays(13);
        Assert.Equal(2, earlier.Day);
        Assert.Equal(1, earlier.Year);
    }
}
