/*
 * Each test builds a SimWorld with a WeatherController and sets its clock to hour 10, then feeds
 * the controller a synthetic station table so that temperatures show which hour slot is current.
 * The tests launch the climate, move the game clock or call the controller directly, and then read
 * back the prognoses, the de-icing demand, the serialized data and a weather panel built from
 * UiWorld children. The static climateOverrides field is shared across tests, so it is reset by
 * reflection before the file-based lookup and again in Dispose.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The in-game weather: days of weather are generated from the station's hourly table and follow the
// game clock; freezing weather calls for de-icing; the forecast survives a save; override zones
// replace a station's climate class.
public class WeatherClimateTests : IDisposable
{
    private readonly SimWorld world = new SimWorld();
    private readonly WeatherController weather;

    public WeatherClimateTests()
    {
        weather = world.AddClimate();
        // Hour 10 is the starting point: with a station reading temperature equal to the hour, the
        // first slice reads about 10.
        world.Time.ForceSetWorldTime(1, 1, 1, 10, 0, 0);
    }

    public void Dispose()
    {
        // climateOverrides is static, so clearing it here keeps zones loaded by one test from
        // reaching the next.
        SetOverrides(null);
        world.Dispose();
    }

    /// <summary>A station whose every month reads the given temperature per hour of the day.</summary>
    private void Station(Func<int, float> temperatureAtHour)
    {
        // Twelve months of 24 hourly entries, each with the given temperature and fixed humidity
        // and pressure, so only temperature varies.
        WeatherData[][] table = new WeatherData[12][];
        for (int month = 0; month < 12; month++)
        {
            table[month] = new WeatherData[24];
            for (int hour = 0; hour < 24; hour++)
                table[month][hour] = new WeatherData { temperature = temperatureAtHour(hour), humidity = 0.5f, pressure = 1013f };
        }
        weather.WeatherStation = new WeatherStation("Station", 0, 0, table, 10, 0.5f, 1013, 3, 0, 0, 0f, 0.2f, 0.2f, 0, 25, -20, 10, 5);
    }

    private static void SetOverrides(ClimateOverride[] overrides)
    {
        // The field is static, which is why the target passed to SetValue is null.
        typeof(WeatherController).GetField("climateOverrides", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, overrides);
    }

    [Fact]
    public void AsGameTimePassesTheWeatherMovesOnToTheNextSliceOfTheStationsHours()
    {
        // Temperature equals the hour, so a slice's temperature reveals which hour it starts at.
        Station(hour => hour);
        weather.LaunchGameWorldClimate();
        WeatherPrognosis first = weather.GetCurrentWeather();
        Assert.InRange(first.weatherData.temperature, 9.5f, 10.5f);
        // The static load flag is set before the clock jumps, because the test relies on it for
        // the controller to move on.
        SaveLoadGameDataController.loadComplete = true;

        // The clock jumps to one minute past the end of the first slice.
        DateTime later = first.EndTime.AddMinutes(1);
        world.Time.ForceSetWorldTime(later.Year, later.Month, later.Day, later.Hour, later.Minute, 0);

        // The != compares references, so the wait ends as soon as the controller holds a new
        // prognosis object.
        Assert.True(EngineLoop.RunUntil(() => weather.GetCurrentWeather() != first, 600));
        WeatherPrognosis next = weather.GetCurrentWeather();
        // The slices are contiguous: the next one starts exactly where the first one ended.
        Assert.Equal(first.EndTime, next.StartTime);
        Assert.InRange(next.weatherData.temperature, next.StartTime.Hour - 0.5f, next.StartTime.Hour + 0.5f);
        Assert.True(weather.SimulatingWeather);
    }

    [Fact]
    public void FreezingWeatherCallsForDeicingWhileTheServiceIsOn()
    {
        Station(hour => -10f);
        // Before launch, nothing reads as near sub-zero, and the wind speed is 1.
        Assert.False(weather.CurrentWeatherTemperatureIsNearSubZero);
        Assert.Equal(1f, weather.WindSpeed);
        weather.LaunchGameWorldClimate();

        Assert.True(weather.CurrentWeatherTemperatureIsNearSubZero);
        // Freezing weather alone is not enough; de-icing is required only once the airport's
        // de-icing service is enabled.
        Assert.False(weather.AircraftDeicingRequired());
        AirportController.Instance.AirportData.deicingServiceEnabled = true;
        Assert.True(weather.AircraftDeicingRequired());

        // A clear spell set by hand thaws the airport at once.
        weather.ManualWeatherChange(Enums.WeatherState.Clear, TimeSpan.FromHours(2));
        Assert.Equal(Enums.WeatherState.Clear, weather.GetCurrentWeatherData().weatherState);
        Assert.False(weather.AircraftDeicingRequired());
    }

    [Fact]
    public void ASavedForecastIsTheRegeneratedOneAndComesBackOnLoad()
    {
        Station(hour => 12f);
        weather.LaunchGameWorldClimate();
        // Regenerating (as moving the clock does) replaces the queued days with twelve new ones.
        weather.RegenerateWeather();

        SerializedClimateData saved = weather.GetSerializedClimateData();
        // The regenerated forecast holds twelve days.
        Assert.Equal(12, saved.weatherQueue.Count);
        WeatherPrognosis current = saved.currentWeatherPrognosis;

        weather.SetSerializedClimateData(saved);
        weather.LaunchGameWorldClimate();
        // Assert.Same shows that the restored prognosis object is reused as the current weather,
        // not rebuilt.
        Assert.Same(current, weather.GetCurrentWeather());
        // Day indexes run from 0 to 11; index 12 throws.
        Assert.NotNull(weather.GetWeatherDayByDayIndex(11));
        Assert.ThrowsAny<ArgumentOutOfRangeException>(() => weather.GetWeatherDayByDayIndex(12));
    }

    [Fact]
    public void OverrideZonesFromTheDataFileReplaceTheClimateInsideThem()
    {
        // A unique temporary root keeps parallel or repeated runs from sharing the data file.
        string root = Path.Combine(Path.GetTempPath(), "weather-zones-" + Guid.NewGuid().ToString("N"));
        string oldRoot = Environment.GetEnvironmentVariable("UNITY_ROOT");
        Directory.CreateDirectory(root + "/Data/DataFiles/GameData/JSON");
        // Two zones are written: climate 3 over x -10..10 and y 20..40, and climate 0 over x
        // -60..-40 and y -80..-60.
        File.WriteAllText(root + "/Data/DataFiles/GameData/JSON/ClimateOverrides.json",
            "{\"array\":[{\"climate\":3,\"blCoordinate\":{\"x\":-10,\"y\":20},\"trCoordinate\":{\"x\":10,\"y\":40}}," +
            "{\"climate\":0,\"blCoordinate\":{\"x\":-60,\"y\":-80},\"trCoordinate\":{\"x\":-40,\"y\":-60}}]}");
        Environment.SetEnvironmentVariable("UNITY_ROOT", root);
        try
        {
            SetOverrides(null);
            // The lookup takes the y coordinate first: (30, 0) falls in the first box, and (-70,
            // -50) in the second; (30, 20) misses on x, and (45, 0) misses on y.
            Assert.True(WeatherController.GetClimateOverrideFromCoordinates(30, 0, out Enums.Climate desert));
            Assert.Equal(Enums.Climate.Desert, desert);
            Assert.True(WeatherController.GetClimateOverrideFromCoordinates(-70, -50, out Enums.Climate polar));
            Assert.Equal(Enums.Climate.Polar, polar);
            Assert.False(WeatherController.GetClimateOverrideFromCoordinates(30, 20, out _));
            Assert.False(WeatherController.GetClimateOverrideFromCoordinates(45, 0, out _));
        }
        finally
        {
            // The finally block restores UNITY_ROOT and deletes the directory even when an
            // assertion fails.
            Environment.SetEnvironmentVariable("UNITY_ROOT", oldRoot);
            Directory.Delete(root, true);
        }
    }

    /// <summary>The weather panel with the icons and texts its InitializePanel looks up, and the given number of
    /// forecast rows (an icon with its hidden severe marker, then a text) under each weather list.</summary>
    private static WeatherPanelUI WeatherPanel(int rows)
    {
        GameObject panel = new GameObject("WeatherPanel");
        UiWorld.Child<TMPro.TextMeshProUGUI>(UiWorld.Child<RectTransform>(panel.transform, "AccessDisplay"), "Text");
        UiWorld.Child<UnityEngine.UI.Image>(panel.transform, "WeatherDisplay/ForecastedWeather/Background");
        foreach (string side in new[] { "CurrentWeather", "ForecastedWeather" })
        {
            Transform display = UiWorld.Child<RectTransform>(panel.transform, "WeatherDisplay/" + side);
            UiWorld.Child<UnityEngine.UI.Image>(display, "StateIcon/SevereIcon");
            foreach (string field in new[] { "State", "Temp", "Precep", "Wind", "Humidity", "Pressure" })
            {
                UiWorld.Child<UnityEngine.UI.Image>(display, field + "Icon");
                UiWorld.Child<TMPro.TextMeshProUGUI>(display, field + "Text");
            }
            for (int i = 0; i < rows; i++)
            {
                UiWorld.Child<UnityEngine.UI.Image>(display, "ForecastedDisplay/WeatherList/Row" + i + "/Icon");
                // Each row's severe marker starts hidden.
                UiWorld.Child<UnityEngine.UI.Image>(display, "ForecastedDisplay/WeatherList/Row" + i + "/Icon/SevereIcon").gameObject.SetActive(false);
                UiWorld.Child<TMPro.TextMeshProUGUI>(display, "ForecastedDisplay/WeatherList/Row" + i + "/Text");
            }
        }
        WeatherPanelUI weatherPanel = panel.AddComponent<WeatherPanelUI>();
        // InitializePanel runs only after every child exists, since it looks them up.
        weatherPanel.InitializePanel();
        return weatherPanel;
    }

    [Fact]
    public void TodaysForecastRowsShowTheirOwnSlotsWeather()
    {
        Station(hour => 15f);
        weather.LaunchGameWorldClimate();
        // The panel draws its icons from this placeholder sprite array.
        world.Root.AddComponent<DataPlaceholder>().weatherIconSprites = Array.ConvertAll(new int[25], _ => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
        AirportController.Instance.hasSmallWeatherStation = true;
        WeatherPanelUI panel = WeatherPanel(1);
        // A sunny day with rain in the slot after the current one.
        WeatherDay today = weather.GetCurrentWeatherDay();
        // The day's average reads clear, while slot 1 reads rain, so the row's icon shows whether
        // it follows its own slot or the day.
        today.averageWeatherDayData.weatherState = Enums.WeatherState.Clear;
        today.weatherList[1].weatherData.weatherState = Enums.WeatherState.Rain;

        panel.UpdatePanel();

        UnityEngine.UI.Image rowIcon = panel.transform.Find("WeatherDisplay/CurrentWeather/ForecastedDisplay/WeatherList/Row0/Icon").GetComponent<UnityEngine.UI.Image>();
        // Row 0 must carry the rain icon at noon, which is the icon of slot 1 and not the clear
        // icon of the day's average.
        Assert.Same(weather.GetWeatherIcon(Enums.WeatherState.Rain, Enums.DayState.Noon), rowIcon.sprite);
    }
}
