/*
 * Writes weather station files and a profile index into a temporary climate folder, then checks
 * how the weather controller picks the nearest station and derives its climate figures. Both the
 * main-menu path (static) and the game-world path (using the player's airport location) are
 * covered. A third test maps wind, cloud and temperature readings to weather states.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class DataClimateTests : IDisposable
{
    private readonly DataRoot data = new DataRoot("data-climate");
    private readonly string climateFolder;

    public DataClimateTests()
    {
        // The folder path ends in a slash, so file names are appended directly.
        climateFolder = data.Root + "/Data/DataFiles/GameData/JSON/Climate/";
        Directory.CreateDirectory(climateFolder);
    }

    public void Dispose()
    {
        data.Dispose();
    }

    // One entry per hour; windyHour (if >= 0) blows at 8 m/s, the rest at 2 m/s.
    private void WriteStation(string name, double lat, double lon, int hours, double temp, int humidity, int windyHour = -1)
    {
        StringBuilder json = new StringBuilder("{\"array\":[");
        for (int i = 0; i < hours; i++)
        {
            // Invariant culture keeps decimals such as 30.3 written with a dot in any locale. The
            // doubled braces produce literal JSON braces in the format string.
            json.Append(i == 0 ? "" : ",").AppendFormat(CultureInfo.InvariantCulture,
                "{{\"city_name\":\"{0}\",\"lat\":{1},\"lon\":{2},\"main\":{{\"temp\":{3},\"pressure\":1013,\"humidity\":{4}}},\"wind\":{{\"speed\":{5},\"deg\":90}},\"clouds\":{{\"all\":10}},\"rain\":{{\"_1h\":0}},\"snow\":{{\"_1h\":0}}}}",
                name, lat, lon, temp, humidity, i == windyHour ? 8 : 2);
        }
        // Each station file is named after its city. That is the file_name the profile index
        // refers to.
        File.WriteAllText(climateFolder + name + ".json", json.Append("]}").ToString());
    }

    [Fact]
    public void TheMainMenuMapFindsTheNearestStationAndItsClimate()
    {
        // The station has 48 hourly entries at a constant 22 degrees, with wind only in hour 30.
        WriteStation("Zagora", 30.3, -5.8, 48, 22, 20, windyHour: 30);
        WriteStation("Tromso", 69.6, 18.9, 48, -10, 80);
        // The profile index lists each station's file name and coordinates. Nearest-station
        // lookups use these coordinates.
        File.WriteAllText(climateFolder + "ClimateProfiles.json",
            "{\"array\":[{\"file_name\":\"Zagora\",\"lat\":30.3,\"lon\":-5.8},{\"file_name\":\"Tromso\",\"lat\":69.6,\"lon\":18.9}]}");

        WeatherController.InitializeMainMenuWorldClimate();

        // (30.0, -6.0) lies next to Zagora, so it is picked over Tromso.
        WeatherStation desert = WeatherController.GetNearestWeatherStation(30.0, -6.0);
        Assert.Equal("Zagora", desert.stationName);
        Assert.Equal(Enums.Climate.Desert, desert.Climate);
        Assert.Equal(22f, desert.yearlyAverageWeather.temperature, 3);
        // The single windy hour gives a wind chance of 1/365.
        Assert.Equal(1f / 365f, desert.yearlyAverageWeather.windChance, 5);
        // The temperature is constant, so the minimum and maximum are both 22.
        Assert.Equal((22f, 22f), (desert.minTemperature, desert.maxTemperature));
        Assert.Equal(LocalizationManager.GetLocalizedValue("WeatherController.cs.key.33"), desert.GetDeicingFrequencyString());
        WeatherStation polar = WeatherController.GetNearestWeatherStation(68.0, 20.0);
        Assert.Equal("Tromso", polar.stationName);
        Assert.Equal(Enums.Climate.Polar, polar.Climate);
        Assert.Equal(-10f, polar.maxTemperature);
    }

    [Fact]
    public void TheGameWorldClimateLoadsTheProfileNearestThePlayerAirport()
    {
        // 8352 hourly entries is 348 days at 24 per day.
        WriteStation("Lund", 55.7, 13.2, 8352, 8, 70);
        WriteStation("Cairo", 30.0, 31.2, 8352, 25, 30);
        File.WriteAllText(climateFolder + "ClimateProfiles.json",
            "{\"array\":[{\"file_name\":\"Cairo\",\"lat\":30.0,\"lon\":31.2},{\"file_name\":\"Lund\",\"lat\":55.7,\"lon\":13.2}]}");
        new GameObject("Time").AddComponent<TimeController>().InitializeTime();
        // The player's airport at (55.6, 13.4) sits next to Lund, not Cairo.
        GameDataController.SetPlayerSessionProfileData(new NewPlayerSessionProfileData
        {
            playerAirportLocation = new Vector2(55.6f, 13.4f), playerAirportName = "Test Field", playerAirportIATACode = "tst",
            playerAppearance = new PersonAppearance(), logoSettings = new LogoSettings()
        });
        WeatherController weather = SimWorld.Weather();

        weather.InitializeGameWorldClimate();

        Assert.Equal("Lund", weather.WeatherStation.stationName);
        Assert.Equal(Enums.Climate.Temperate, weather.Climate);
        // The x component of the atmosphere is read as temperature. It is expected to stay within
        // half a degree of the constant 8.
        float temperature = weather.WeatherStation.GetAtmosphere(5, 12, Enums.WeatherCondition.Average).x;
        Assert.InRange(temperature, 7.5f, 8.5f);
    }

    [Fact]
    public void WeatherStateFollowsWindCloudAndTemperatureBands()
    {
        WeatherController weather = SimWorld.Weather();
        // The third flag marks wind and the last flag marks severe wind. Calm sets neither.
        WeatherType calm = new WeatherType(Enums.WeatherCondition.Clear, Enums.WeatherCondition.Average, false, 0, false, false);
        WeatherType windy = new WeatherType(Enums.WeatherCondition.Clear, Enums.WeatherCondition.Average, true, 0, false, false);
        WeatherType severeWind = new WeatherType(Enums.WeatherCondition.Clear, Enums.WeatherCondition.Average, true, 0, false, true);

        // At 9.2 m/s a windy day maps to FreshBreeze. At 40 m/s it maps to Hurricane.
        Assert.Equal(Enums.WeatherState.FreshBreeze, weather.GetWeatherState(windy, new WeatherData { windSpeed = 9.2f }));
        Assert.Equal(Enums.WeatherState.Hurricane, weather.GetWeatherState(windy, new WeatherData { windSpeed = 40f }));
        // The severe-wind flag gives SevereHurricane even at only 9.2 m/s.
        Assert.Equal(Enums.WeatherState.SevereHurricane, weather.GetWeatherState(severeWind, new WeatherData { windSpeed = 9.2f }));
        // Cloudiness of 0.6 gives Cloudy even though 25 degrees alone would give Warm.
        Assert.Equal(Enums.WeatherState.Cloudy, weather.GetWeatherState(calm, new WeatherData { cloudiness = 0.6f, temperature = 25 }));
        Assert.Equal(Enums.WeatherState.Warm, weather.GetWeatherState(calm, new WeatherData { temperature = 25 }));
        Assert.Equal(Enums.WeatherState.Cold, weather.GetWeatherState(calm, new WeatherData { temperature = -10 }));
    }
}
