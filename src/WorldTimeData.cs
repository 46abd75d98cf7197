/// <summary>
/// Wraps a WorldTime together with a time state and the current season, and moves the calendar
/// forward one day at a time. AdvanceTimeByOneDay increments the day, maps the new day to a season,
/// and after day 12 rolls over to day 1 of the next year and tells the time observers. A change of
/// season spawns a localized notification, and in a temperate climate the water is refreshed on
/// every day step.
/// </summary>
[System.Serializable]
public class WorldTimeData
{
    public WorldTime worldTime;
    public Enums.TimeState timeState;
    public Enums.Season season;

    public WorldTimeData(WorldTime worldTime)
    {
        this.worldTime = worldTime;
        // The initial state is always Normal and Spring, whatever day worldTime holds.
        this.timeState = Enums.TimeState.Normal;
        this.season = Enums.Season.Spring;
    }

    public void AdvanceTimeByOneDay()
    {
        worldTime.Day++;
        
        // This sees the value before the rollover, so stepping from day 12 passes 13, which
        // matches no case and leaves the season as it is.
        CycleSeason(worldTime.Day);

        if (worldTime.Day > 12)
        {
            worldTime.Year++;
            worldTime.Day = 1;
            
            // Tell all our observers that a year has passed
            Singleton<TimeController>.Instance.UpdateTimeObservers(Enums.TimeUnit.Year);
        }
    }
    
    private void CycleSeason(int dayIndex)
    {
        Enums.Season previousSeason = this.season;
        // This stays empty only when no case matches, and then the season cannot have changed, so
        // the notification never uses it.
        string seasonName = "";

        switch (dayIndex)
        {
            case 9:
            case 10:
            case 11:
                season = Enums.Season.Winter;
                seasonName = LocalizationManager.GetLocalizedValue("WorldTimeData.cs.key.1");
                break;
            
            case 1:
            case 2:
            case 12:
                season = Enums.Season.Spring;
                seasonName = LocalizationManager.GetLocalizedValue("WorldTimeData.cs.key.2");
                break;
            
            case 3:
            case 4:
            case 5:
                season = Enums.Season.Summer;
                seasonName = LocalizationManager.GetLocalizedValue("WorldTimeData.cs.key.3");
                break;
            
            case 6:
            case 7:
            case 8:
                season = Enums.Season.Autumn;
                seasonName = LocalizationManager.GetLocalizedValue("WorldTimeData.cs.key.4");
                break;
        }

        if (this.season != previousSeason)
        {
            // Spawn notification
            Singleton<NotificationController>.Instance.SpawnNotification(Enums.NotificationType.SeasonChange,
                new UnityEngine.Vector3(), false, null, LocalizationManager.GetLocalizedValue("WorldTimeData.cs.key.5") + seasonName,
                Enums.NotificationOnClickAction.None, false, null, false);
        }

        // This runs on every call, even when the season did not change.
        if (Singleton<WeatherController>.Instance.Climate == Enums.Climate.Temperate)
        {
            // Water content needs to be updated to reflect the new season
            Singleton<EnvironmentController>.Instance.UpdateWater();
        }
    }
}
