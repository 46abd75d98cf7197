/*
 * Json.NET models for one recorded weather observation and for the profile list that locates
 * station files. Every property is Required.Always, so a record missing any field makes
 * deserialization throw; the loaders in WeatherController catch this and log it.
 */
using Newtonsoft.Json;
using Unity.Mathematics;
using UnityEngine;

// This class represent a single instance of weather data in data files
[JsonObject]
public class WeatherSource {
	[JsonProperty(Required = Required.Always)] public Coord coord;
	[JsonProperty(Required = Required.Always)] public Weather[] weather;
	/// <summary>
	/// The @ prefix lets a C# keyword serve as the field name; the JSON property is base.
	/// </summary>
	[JsonProperty(Required = Required.Always)] public string @base;
	/// <summary>
	/// temp, humidity and pressure feed both the station averages and the sampled table.
	/// </summary>
	[JsonProperty(Required = Required.Always)] public Main main;
	[JsonProperty(Required = Required.Always)] public Visibility visibility;
	[JsonProperty(Required = Required.Always)] public Wind wind;
	[JsonProperty(Required = Required.Always)] public Clouds clouds;
	[JsonProperty(Required = Required.Always)] public Rain rain;
	[JsonProperty(Required = Required.Always)] public Snow snow;
	[JsonProperty(Required = Required.Always)] public long dt;
	[JsonProperty(Required = Required.Always)] public Sys sys;
	[JsonProperty(Required = Required.Always)] public int timezone;
	[JsonProperty(Required = Required.Always)] public int id;
	/// <summary>
	/// Name and coordinates are read from the first record of a file only.
	/// </summary>
	[JsonProperty(Required = Required.Always)] public string city_name;
	[JsonProperty(Required = Required.Always)] public double lat;
	[JsonProperty(Required = Required.Always)] public double lon;
	[JsonProperty(Required = Required.Always)] public int cod;

	[JsonObject]
	public class Coord {
		[JsonProperty(Required = Required.Always)] public double lon;
		[JsonProperty(Required = Required.Always)] public double lat;
	}

	[JsonObject]
	public class Weather {
		[JsonProperty(Required = Required.Always)] public int id;
		[JsonProperty(Required = Required.Always)] public string main;
		[JsonProperty(Required = Required.Always)] public string description;
		[JsonProperty(Required = Required.Always)] public string icon;
	}

	[JsonObject]
	public class Main {
		[JsonProperty(Required = Required.Always)] public double temp;
		[JsonProperty(Required = Required.Always)] public double feels_like;
		[JsonProperty(Required = Required.Always)] public double temp_min;
		[JsonProperty(Required = Required.Always)] public double temp_max;
		[JsonProperty(Required = Required.Always)] public double pressure;
		/// <summary>
		/// A percentage; the loaders divide it by 100 into a 0-1 fraction.
		/// </summary>
		[JsonProperty(Required = Required.Always)] public double humidity;
	}

	[JsonObject]
	public class Visibility {
		[JsonProperty(Required = Required.Always)] public int distance;
	}

	[JsonObject]
	public class Wind {
		[JsonProperty(Required = Required.Always)] public double speed;
		[JsonProperty(Required = Required.Always)] public double gust;
		/// <summary>
		/// Read through SingleValueArrayConverter; it becomes windDirection in the sampled table.
		/// </summary>
		[JsonProperty(Required = Required.Always)][JsonConverter(typeof(SingleValueArrayConverter<int>))] public int deg;
	}

	[JsonObject]
	public class Clouds {
		/// <summary>
		/// Cloud cover percentage, divided by 100 when loaded.
		/// </summary>
		[JsonProperty(Required = Required.Always)] public int all;
	}

	[JsonObject]
	public class Rain {
		/// <summary>
		/// _1h feeds the rain average, the maximum and the 0.6 per-block event threshold.
		/// </summary>
		[JsonProperty(Required = Required.Always)][JsonConverter(typeof(SingleValueObjectConverter<float>))] public float _1h;
		[JsonProperty(Required = Required.Always)][JsonConverter(typeof(SingleValueObjectConverter<float>))] public float _3h;
	}

	[JsonObject]
	public class Snow {
		/// <summary>
		/// _1h feeds the average snow depth and the 0.75 per-block event threshold.
		/// </summary>
		[JsonProperty(Required = Required.Always)][JsonConverter(typeof(SingleValueObjectConverter<float>))] public float _1h;
		[JsonProperty(Required = Required.Always)][JsonConverter(typeof(SingleValueObjectConverter<float>))] public float _3h;
	}

	[JsonObject]
	public class Sys {
		[JsonProperty(Required = Required.Always)] public string type;
		[JsonProperty(Required = Required.Always)] public int id;
		[JsonProperty(Required = Required.Always)] public string country;
		[JsonProperty(Required = Required.Always)] public long sunrise;
		[JsonProperty(Required = Required.Always)] public long sunset;
	}
}

// This class represents a single complete data entry in the climate profiles file
[JsonObject]
public class WeatherSourceProfile {
	/// <summary>
	/// File name without extension; the loader appends .json and looks in the Climate folder.
	/// </summary>
	[JsonProperty(Required = Required.Always)] public string file_name;
	/// <summary>
	/// Compared against the player airport to choose the nearest station.
	/// </summary>
	[JsonProperty(Required = Required.Always)] public double lat;
	[JsonProperty(Required = Required.Always)] public double lon;
}
