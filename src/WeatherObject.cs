using System;
using UnityEngine;


/// <summary>
/// Provides JSON Serialiation for Weather Objects
/// </summary>
[Serializable]
public class WeatherSourceProfile
{
    public string file_name = default;
    public double lat = default;
    public double lon = default;
}

/// <summary>
/// Provides JSON Serialiation for Weather Objects
/// </summary>
[Serializable]
public class WeatherSource
{
    public string city_name = default;
    public double lat = default;
    public double lon = default;
    public Main main = default;
    public Wind wind = default;
    public Clouds clouds = default;
    public Rain rain = default;
    public Snow snow = default;
    public Weather weather = default;
    public string dt;
    public string dt_iso;
    public string timezone;
}

/// <summary>
/// Provides JSON Serialiation for Main Data
/// </summary>
[Serializable]
public class Main
{
    public double temp = default;
    public double feels_like = default;
    public int pressure = default;
    public int humidity = default;
    public double temp_min = default;
    public double temp_max = default;
}

/// <summary>
/// Provides JSON Serialiation for Wind Data
/// </summary>
[Serializable]
public class Wind
{
    public double speed = default;
    public int deg = default;
}

/// <summary>
/// Provides JSON Serialiation for Cloud Data
/// </summary>
[Serializable]
public class Clouds
{
    public int all = default;
}

/// <summary>
/// Provides JSON Serialiation for Rain Data
/// </summary>
[Serializable]
public class Rain
{
    /// <summary>
    /// The leading underscore makes this a valid C# name, since an identifier cannot start with a
    /// digit.
    /// </summary>
    public double _1h = default;
}

/// <summary>
/// Provides JSON Serialiation for Snow Data
/// </summary>
[Serializable]
public class Snow
{
    public double _1h = default;
}

/// <summary>
/// Provides JSON Serialiation for Weather Data
/// </summary>
[Serializable]
public class Weather
{
    public int id;
    public string main;
    public string description;
    public string icon;
}

[System.Serializable]
public struct ClimateOverride
{
    public Enums.Climate climate;
    /// <summary>
    /// blCoordinate and trCoordinate are the bottom-left and top-right corners of the area this
    /// climate covers.
    /// </summary>
    [SerializeField]
    public Vector2 blCoordinate;
    public Vector2 trCoordinate;

    /// <summary>
    /// The default is a single Temperate override spanning the unit square from (0,0) to (1,1).
    /// </summary>
    public static ClimateOverride[] GenerateDefault()
    {
        return new[]
        {
            new ClimateOverride()
            {
                climate = Enums.Climate.Temperate,
                blCoordinate = new Vector2(0f, 0f),
                trCoordinate = new Vector2(1f, 1f)
            }
        };
    }

    public override string ToString()
    {
        return climate.ToString() + ": " + blCoordinate + " - " + trCoordinate;
    }
}
