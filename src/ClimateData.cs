/*
 * Holds the weather models. ClimateData keeps a queue of WeatherDays, each a list of
 * WeatherPrognosis entries, and steps through them from the front. WeatherPrognosis keeps its
 * start time and duration as strings so they survive serialization, and parses them lazily.
 * WeatherData stores raw values and formats them for display in the chosen unit system.
 * WeatherStation holds a station's per-day, per-hour data plus yearly averages, classifies its
 * climate and derives a randomized atmosphere for a given hour.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Unity.Mathematics;

public class ClimateData
{
    public WeatherPrognosis currentWeather;
    public WeatherPrognosis previousWeather;
    public WeatherDay previousWeatherDay;
    /// <summary>
    /// The front of the list is the current day; the cycle and depletion methods all read index 0
    /// and throw on an empty list.
    /// </summary>
    public List<WeatherDay> weatherDays;

    public ClimateData()
    {
        weatherDays = new List<WeatherDay>();
    }

    public void AddWeatherDayToQueue(WeatherDay weatherDay)
    {
        weatherDays.Add(weatherDay);
    }

    public void RemoveNextWeatherDayFromQueue()
    {
        weatherDays.RemoveAt(0);
    }

    public void CycleWeatherDay()
    {
        // Remove with that same object drops the first element, since WeatherDay does not override
        // Equals.
        previousWeatherDay = weatherDays[0];
        weatherDays.Remove(weatherDays[0]);
    }

    public void CycleWeatherForCurrentDay()
    {
        // currentWeather is copied to previousWeather, but currentWeather itself is left unchanged
        // here.
        previousWeather = currentWeather;
        // Drops the head prognosis of the front day; once that list is empty, WeatherDayDepleted
        // reports true.
        weatherDays[0].weatherList.Remove(weatherDays[0].weatherList[0]);
    }

    public bool WeatherDayDepleted()
    {
        return weatherDays[0].weatherList.Count <= 0;
    }
}

[System.Serializable]
public class WeatherType
{
    public Enums.WeatherCondition visibility;
    public Enums.WeatherCondition temperature;
    public bool windy;
    public float generalWindDirection;
    public bool precipitate;
    public bool isSevere;

    public WeatherType(Enums.WeatherCondition visibility, 
        Enums.WeatherCondition temperature, bool windy, float generalWindDirection, bool precipitate, bool isSevere)
    {
        this.visibility = visibility;
        this.temperature = temperature;
        this.windy = windy;
        this.generalWindDirection = generalWindDirection;
        this.precipitate = precipitate;
        this.isSevere = isSevere;
    }
}

public class WeatherDay
{
    public List<WeatherPrognosis> weatherList;
    /// <summary>
    /// Not set by the constructor, so it stays null until assigned.
    /// </summary>
    public WeatherData averageWeatherDayData;

    public WeatherDay(List<WeatherPrognosis> weatherList)
    {
        this.weatherList = weatherList;
    }
}

[System.Serializable]
public class WeatherPrognosis
{
    public WeatherData weatherData;
    public string startTimeDateTimeString;
    /// <summary>
    /// These string fields are the serialized form; the private DateTime and TimeSpan are caches
    /// rebuilt from them.
    /// </summary>
    public string durationTimeSpanString;

    private DateTime startTime;
    private TimeSpan duration;
    public DateTime endTime;
    
    public DateTime StartTime
    {
        get
        {
            // default(DateTime) marks an unparsed cache, so a stored value equal to
            // DateTime.MinValue is parsed again on each read.
            if (startTime == default(DateTime))
            {
                startTime = startTimeDateTimeString.GetDateTimeFromString();
            }
            return startTime;
        }
        set
        {
            startTime = value;
            // Setting the value also rewrites the string, so the serialized form stays in step.
            startTimeDateTimeString = startTime.GetStringFromDateTime();
        }
    }

    public TimeSpan Duration
    {
        get
        {
            // Same lazy parse as StartTime, with TimeSpan.Zero as the unparsed marker.
            if (duration == default(TimeSpan))
            {
                duration = durationTimeSpanString.GetTimeSpanFromString();
            }
            return duration;
        }
        set
        {
            duration = value;
            durationTimeSpanString = duration.GetStringFromTimeSpan();
        }
    }

    public DateTime EndTime
    {
        get
        {
            if (endTime == default(DateTime))
            {
                // Computed once, e.g. a 10:00 start with a 2 hour duration gives 12:00; later
                // changes to StartTime or Duration do not refresh a cached endTime.
                endTime = StartTime + Duration;
            }
            return endTime;
        }
        set
        {
            endTime = value;
        }
    }

    public WeatherPrognosis()
    {
        weatherData = new WeatherData();
    }
}


[System.Serializable]
public class WeatherData
{
    public float temperature;
    public float humidity;
    public float pressure;
    public float windSpeed;
    public float windChance;
    public float windDirection;
    public float precipitation;
    public float precipitationChance;
    public float snowDepth;
    public float snowChance;
    public float cloudiness;
    public Enums.WeatherState weatherState;
    public bool isSevere;

    /// <summary>
    /// Celsius to Fahrenheit: 20 gives 20*1.8+32 = 68.
    /// </summary>
    public float TemperatureFarenheit { get { return temperature * 1.8f + 32; } }

    public string TemperatureString
    {
        get
        {
            // Any unit system other than Metric shows Fahrenheit.
            switch (GameSettingManager.UnitSystem)
            {
                case Enums.UnitSystem.Metric:
                {
                    return temperature.ToString("N1") + " °C";
                }
                default:
                {
                    return TemperatureFarenheit.ToString("N1") + " °F";
                }
            }
        }
    }
    /// <summary>
    /// Humidity is a fraction: 0.45 formats as "45%".
    /// </summary>
    public string HumidityString { get { return humidity.ToString("0%"); } }
    public string PressureString { get { return pressure.ToString("F0") + " millibar"; } }

    /// <summary>
    /// Metres per second to knots: 10 gives about 19.44, shown as "19 kts".
    /// </summary>
    public float WindSpeedKnots { get { return windSpeed * 1.9438444924406f; } }
    public string WindSpeedKnotsString { get { return WindSpeedKnots.ToString("F0") + " kts"; } }
    public string WindChanceString { get { return windChance.ToString("0%"); } }

    public float WindDirection
    {
        get
        {
            // Both the getter and the setter pass through Clamp with 0 and 360; the field itself
            // can still hold an unclamped value if it is set directly.
            return windDirection.Clamp(0f, 360f);
        }
        set
        {
            windDirection = value.Clamp(0f, 360f);
        }
    }

    public string WindDirectionString
    {
        get
        {
            // With no wind the direction is meaningless, so "N/A" is shown instead.
            if (!Mathf.Approximately(windSpeed, 0f))
            {
                return WindDirection.ToString("F0") + "°";
            }
            else
            {
                return "N/A";
            }
        }
    }

    /// <summary>
    /// Millimetres to inches: 25.4 gives about 1.0.
    /// </summary>
    public float PrecipitationAmountInches { get { return precipitation * 0.03937f; } }
    public string PrecipitationAmountString
    {
        get
        {
            switch(GameSettingManager.UnitSystem)
            {
                case Enums.UnitSystem.Metric:
                {
                    return precipitation.ToString("F1") + " mm";
                }
                default:
                {
                    return PrecipitationAmountInches.ToString("F1") + " ''";
                }
            }
        }
    }

    public string PrecipitationChanceString
    {
        get
        {
            // A zero precipitation chance falls back to the snow chance string.
            if (Mathf.Approximately(precipitationChance, 0f))
            {
                return SnowChanceString;
            }
            else
            {
                return precipitationChance.ToString("0%");
            }
        }
    }

    public string SnowDepthString { get { return snowDepth.ToString("F1") + " mm"; } }
    public string SnowChanceString { get { return snowChance.ToString("0%"); } }
    public string CloudinessString { get { return cloudiness.ToString("0%"); } }
    public string WeatherStateString { get { return weatherState.GetGenericKeyFromEnum(true); } }
}

public class WeatherStation
{
    public string stationName;
    public double latitude;
    public double longitude;
    public WeatherData[][] weatherData;
    public WeatherData yearlyAverageWeather;
    public Enums.Climate Climate { get; set; }
    public float maxTemperature;
    public float minTemperature;
    public float maxWindSpeed;
    public float maxPrecipitation;

    public WeatherStation(string stationName, double latitude, double longitude, WeatherData[][] weatherData,
        float averageTemperature, float averageHumidity, float averagePressure, float averageWindSpeed, float averagePrecipitation, float averageSnowDepth, float averageCloudiness, float windChance, 
        float precipitationChance, float snowChance, float maxTemperature, float minTemperature, float maxWindSpeed, float maxPrecipitation)
    {
        this.stationName = stationName;
        this.latitude = latitude;
        this.longitude = longitude;
        this.weatherData = weatherData;
        yearlyAverageWeather = new WeatherData() { temperature = averageTemperature, humidity = averageHumidity, pressure = averagePressure, windSpeed = averageWindSpeed, 
            precipitation = averagePrecipitation, snowDepth = averageSnowDepth, cloudiness = averageCloudiness, windChance = windChance, precipitationChance = precipitationChance, snowChance = snowChance };
        this.maxTemperature = maxTemperature;
        this.minTemperature = minTemperature;
        this.maxWindSpeed = maxWindSpeed;
        this.maxPrecipitation = maxPrecipitation;

        // Climate is fixed at construction; later edits to yearlyAverageWeather do not change it.
        Climate = GetClimate();
    }

    public float4 GetAtmosphere(int dayIndex, int hourIndex, Enums.WeatherCondition temperatureCharacter)
    {
        // Indexes the jagged array by day, then by hour; out-of-range indices throw.
        WeatherData forecastedDataForHour = weatherData[dayIndex][hourIndex];
        // Packs temperature, humidity, pressure and cloudiness into x, y, z and w; only x is
        // adjusted below.
        float4 atmosphere = new float4(forecastedDataForHour.temperature, forecastedDataForHour.humidity, forecastedDataForHour.pressure, forecastedDataForHour.cloudiness);

        switch (temperatureCharacter)
        {
            case Enums.WeatherCondition.Average:
            {
                // An Average day shifts the temperature by up to half a degree either way;
                // condition values not listed leave the forecast unchanged.
                atmosphere.x += Utils.RandomRangeF(-0.5f, 0.5f);
                break;
            }
            case Enums.WeatherCondition.Warm:
            {
                // Warm days add 5 to 10 degrees, but the resulting temperature is capped near
                // maxTemperature, up to 10 percent above it, and never falls below the forecast.
                atmosphere.x = Mathf.Max(atmosphere.x, (atmosphere.x + Utils.RandomRangeF(5f, 10f)).ClampMax(maxTemperature * Utils.RandomRangeF(1f, 1.1f)));
                break;
            }
            case Enums.WeatherCondition.Cold:
            {
                // Cold days subtract 5 to 10 degrees, but the resulting temperature is floored at
                // minTemperature and never rises above the forecast.
                atmosphere.x = Mathf.Min(atmosphere.x, (atmosphere.x + Utils.RandomRangeF(-5f, -10f)).ClampMin(minTemperature));
                break;
            }
        }
        return atmosphere;
    }

    public Enums.Climate GetClimate()
    {
        // Order matters, because warm and wet places are Tropical before the Desert test sees
        // them. Example: an average of 22 with humidity 0.8 is Tropical, an average of 22 with
        // humidity 0.5 and precipitation chance 0.1 is Desert, and a dry average of 19 is
        // Temperate.
        float averageTemperature = yearlyAverageWeather.temperature;
        //Handle Climate Types
        if (averageTemperature > 18f)
        {
            if (yearlyAverageWeather.precipitationChance >= 0.2f || yearlyAverageWeather.humidity > 0.7f)
            {
                return Enums.Climate.Tropical;
            }
        }

        if (averageTemperature >= 20f)
        {
            return Enums.Climate.Desert;
        }
        if (averageTemperature <= 0f)
        {
            return Enums.Climate.Polar;
        }

        return Enums.Climate.Temperate;
    }

    public string GetDeicingFrequencyString()
    {
        // A station that never rises above freezing, and one that never drops to it, are settled
        // first, whatever the average.
        if (maxTemperature <= 0f)
        {
            return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.32");
        }
        if (minTemperature > 0f)
        {
            return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.33");
        }

        float averageTemperature = yearlyAverageWeather.temperature;
        // The average then picks a band in steps of five degrees, e.g. 12 falls in the 10 to 15
        // band; the key for 25 and above is the same as for a station that never freezes.
        if (averageTemperature >= 25)
        {
            return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.33");
        } 
        else if (averageTemperature < 25 && averageTemperature >= 20)
        {
            return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.1");
        }
        else if (averageTemperature < 20 && averageTemperature >= 15)
        {
            return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.35");
        }
        else if (averageTemperature < 15 && averageTemperature >= 10)
        {
            return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.36");
        }
        else if (averageTemperature < 10 && averageTemperature >= 5)
        {
            return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.38");
        }
        else if (averageTemperature < 5 && averageTemperature >= 0)
        {
            return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.39");
        }

        // Reached when the average is below 0 while the maximum is above it, or when the average
        // is NaN.
        return "N/A";
    }
}
