/*
 * Loads recorded weather station data from JSON climate files, condenses it into WeatherStation
 * summaries, and drives the in-game weather from them. For the main menu, static methods load
 * every station file so the nearest station to any coordinates can be looked up. In a game,
 * InitializeGameWorldClimate picks the station nearest the player airport. LaunchGameWorldClimate
 * then builds a queue of weather days, each split into timed prognoses. The UpdateWeather
 * coroutine calls CycleWeather once the head prognosis has ended, and ActivateWeather applies the
 * next one: wind, particle precipitation, sunlight, severe-weather incidents and notifications.
 * SerializedClimateData mirrors the queued day types so a saved game can rebuild the same queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton holding the game's one weather state; ShowHide and SwapIndex serve the floor manager
/// subscription made in LaunchGameWorldClimate.
/// </summary>
public class WeatherController : Singleton<WeatherController>, IMultipleFloorToggler, IIndexable {
	/// <summary>
	/// Saved queue of day types plus the current prognosis. It is set by SetSerializedClimateData
	/// before launch or created by the first GenerateWeatherDays call, and it is advanced together
	/// with climateData whenever a day is used up.
	/// </summary>
	private SerializedClimateData serializedClimateData;

	public static bool debugWeatherData;
	/// <summary>
	/// Lets GenerateWeatherDays roll severe days even when the incident controller says incidents
	/// cannot occur.
	/// </summary>
	public bool debugWeatherGeneration;
	/// <summary>
	/// Last state applied by ShowHideAllWeatherEffects; repeated calls with the same state do
	/// nothing.
	/// </summary>
	public bool allWeatherEffectsDisplayed;
	/// <summary>
	/// Filled only by GenerateMainMenuWorldClimate; GetNearestWeatherStation and
	/// FlushMainMenuWorldClimate dereference it, so it must be created first.
	/// </summary>
	private static List<WeatherStation> allWeatherStations;
	/// <summary>
	/// Loaded once and cached; GenerateClimateOverrides returns early once this has been assigned.
	/// </summary>
	private static ClimateOverride[] climateOverrides;
	public WeatherStation WeatherStation { get; set; }
	/// <summary>
	/// Reads through WeatherStation, so it needs GenerateGameWorldClimate to have assigned a
	/// station first.
	/// </summary>
	public Enums.Climate Climate { get { return WeatherStation.Climate; } }
	private Transform windPlatform;
	private WindZone wind;
	private List<ParticleSystem> allPrecipitationEmitters;
	private List<ParticleSystemRenderer> allParticleSystemRenderers;
	/// <summary>
	/// Emitters currently playing or fading. SetPrecipitationAmount adds an emitter when it fades
	/// in and removes it once its rate reaches zero.
	/// </summary>
	private List<ParticleSystem> activatedPrecipitationEmitters;
	private ParticleSystem rainPrecipitation, hailPrecipitation, sleetPrecipitation, snowPrecipitation, fogPrecipitation, ashPrecipitation;
	/// <summary>
	/// Full emission rates per emitter, set in Awake.
	/// </summary>
	private float maxRainPrecipitationEmission, maxHailPrecipitationEmission, maxSleetPrecipitationEmission, maxSnowPrecipitationEmission, maxFogPrecipitationEmission, maxAshPrecipitationEmission;
	/// <summary>
	/// Base fade length shared by precipitation audio and particle fades: audio uses it or half of
	/// it, and particle fades multiply it into frame counts.
	/// </summary>
	private int weatherFadeTime = 2500;
	/// <summary>
	/// Running thunder loop, kept so a new rainstorm can stop the old loop before starting another.
	/// </summary>
	private Coroutine thunderCoroutine;

	public bool SimulatingWeather { get; set; }
	/// <summary>
	/// True at 1 degree or below. It returns false while the system is inactive, so calls made
	/// before launch never read the empty queue.
	/// </summary>
	public bool CurrentWeatherTemperatureIsNearSubZero { get { if (!systemActive) return false; return (GetCurrentWeather().weatherData.temperature <= 1); } }
	public bool SevereWeatherInEffect { get; set; }
	/// <summary>
	/// Returns 1 before launch instead of reading the queue.
	/// </summary>
	public float WindSpeed { get { if (!systemActive) return 1; return GetCurrentWeather().weatherData.windSpeed; } }
	/// <summary>
	/// Negated z rotation of the wind platform, which ChangeWindDirection turns toward each
	/// prognosis's direction.
	/// </summary>
	public float WindDirection { get { return -windPlatform.eulerAngles.z; } }
	/// <summary>
	/// Shifts the direction by 90 degrees and folds negative results back through
	/// Utils.CorrectNegativeAngleValueAlt.
	/// </summary>
	public float WorldWindDirection { get { return Utils.CorrectNegativeAngleValueAlt(WindDirection + 90); } }
	public bool IsSystemActive { get { return systemActive; } }
	/// <summary>
	/// systemActive becomes true only at the end of LaunchGameWorldClimate. cycleWeather lets the
	/// development toggle pause automatic cycling in UpdateWeather.
	/// </summary>
	private bool systemActive, cycleWeather;
	/// <summary>
	/// Live queue of WeatherDay objects: element 0 is the current day and its weatherList[0] is the
	/// active prognosis.
	/// </summary>
	private ClimateData climateData;
	public WorldTime weatherRegenerationStartWorldTime; // Time when we can start regenerating weather
	public DateTime weatherRegenerationStartContinuousTime; // Time when we can start regenerating weather
	/// <summary>
	/// Index returned by FloorManager.Subscribe and kept current by SwapIndex.
	/// </summary>
	public IndexWrapper floorManagerIndex;
	/// <summary>
	/// Set by RegenerateWeatherDays so that the first activation after loading restores severe
	/// weather without spawning a new incident. ActivateWeather clears it after that single use.
	/// </summary>
	private bool cycleFirstWeatherAsSerialized;

	/// <summary>
	/// Main menu entry point: loads every station file under the application data path.
	/// </summary>
	public static void InitializeMainMenuWorldClimate() {
		GenerateMainMenuWorldClimate(Application.dataPath);
	}

	/// <summary>
	/// Overrides are loaded even when station loading fails. If the station list comes back null,
	/// allWeatherStations keeps its previous value. Each file's records are compiled without an
	/// hourly table.
	/// </summary>
	private static void GenerateMainMenuWorldClimate(string dataPath) {
		List<WeatherSource[]> weatherData = GetWeatherSources(dataPath);
		GenerateClimateOverrides(dataPath);
		if (weatherData == null)
			return;
		allWeatherStations = new List<WeatherStation>();
		for (int i = 0; i < weatherData.Count; i++)
			allWeatherStations.Add(CompileWeatherStation(weatherData[i]));
	}

	/// <summary>
	/// Empties the station list; InitializeMainMenuWorldClimate must have created the list first.
	/// </summary>
	public static void FlushMainMenuWorldClimate() {
		allWeatherStations.Clear();
	}

	/// <summary>
	/// Linear scan that keeps the station with the smallest distance. It returns null when the list
	/// is empty. On equal distances the earlier station wins, because the comparison is strict.
	/// </summary>
	public static WeatherStation GetNearestWeatherStation(double latitude, double longitude) {
		double lastDistance = double.MaxValue;
		WeatherStation selectedStation = null;
		for (int x = 0; x < allWeatherStations.Count; x++) {
			double distance = Utils.GetDistanceBetweenCoordinates(allWeatherStations[x].latitude, allWeatherStations[x].longitude, latitude, longitude);
			if (distance < lastDistance) {
				selectedStation = allWeatherStations[x];
				lastDistance = distance;
			}
		}
		return selectedStation;
	}

	/// <summary>
	/// Shifts longitude by 180 and latitude by 90 so both are non-negative, then tests the point
	/// against each zone's centre and size. Example: a zone from (-10, 40) to (10, 50) becomes
	/// (170, 130)-(190, 140), with centre (180, 135) and size (20, 10); latitude 45, longitude 0
	/// maps to (180, 135) and matches. Zones are tested in array order and the first match wins.
	/// </summary>
	public static bool GetClimateOverrideFromCoordinates(double latitude, double longitude, out Enums.Climate climate) {
		// Loads the overrides lazily when this is called before either initializer.
		if (climateOverrides == null)
			GenerateClimateOverrides(Application.dataPath);
		for (int i = 0; i < climateOverrides.Length; i++) {
			ClimateOverride climateZone = climateOverrides[i];
			Vector2 blCoord = new Vector2(climateZone.blCoordinate.x + 180, climateZone.blCoordinate.y + 90);
			Vector2 trCoord = new Vector2(climateZone.trCoordinate.x + 180, climateZone.trCoordinate.y + 90);
			Vector2 midCoord = new Vector2((trCoord.x + blCoord.x) / 2.0f, (trCoord.y + blCoord.y) / 2.0f);
			Vector2 sizeCoord = new Vector2(trCoord.x - blCoord.x, trCoord.y - blCoord.y);
			Vector2 requestedPosition = new Vector2(Convert.ToSingle(longitude) + 180, Convert.ToSingle(latitude) + 90);
			if (Utils.IsPositionWithinArea(midCoord, sizeCoord, requestedPosition)) {
				climate = climateZone.climate;
				return true;
			}
		}
		// Outside every zone the out value is Polar, but the false return tells the caller not to
		// apply it.
		climate = Enums.Climate.Polar;
		return false;
	}

	/// <summary>
	/// Caches child objects by name, so the object must contain WindPlatform/Wind and the six
	/// precipitation children. The renderer list is built in the same order as the emitter list,
	/// which ShowHideAllWeatherEffects relies on when it indexes both with one counter.
	/// </summary>
	void Awake() {
		base.Awake();
		windPlatform = transform.Find("WindPlatform").transform;
		wind = windPlatform.Find("Wind").GetComponent<WindZone>();
		rainPrecipitation = transform.Find("Rain").GetComponent<ParticleSystem>();
		hailPrecipitation = transform.Find("Hail").GetComponent<ParticleSystem>();
		sleetPrecipitation = transform.Find("Sleet").GetComponent<ParticleSystem>();
		snowPrecipitation = transform.Find("Snow").GetComponent<ParticleSystem>();
		fogPrecipitation = transform.Find("Fog").GetComponent<ParticleSystem>();
		ashPrecipitation = transform.Find("Ash").GetComponent<ParticleSystem>();
		allPrecipitationEmitters = new List<ParticleSystem>() { rainPrecipitation, hailPrecipitation, sleetPrecipitation, snowPrecipitation, fogPrecipitation, ashPrecipitation };
		allParticleSystemRenderers = new List<ParticleSystemRenderer>();
		for (int x = 0; x < allPrecipitationEmitters.Count; x++)
			allParticleSystemRenderers.Add(allPrecipitationEmitters[x].GetComponent<ParticleSystemRenderer>());
		activatedPrecipitationEmitters = new List<ParticleSystem>();
		// Full-strength rates. GetPrecipitationEmissionAmount divides them by 5 for non-severe
		// weather, and the public SetPrecipitationAmount uses them as caps.
		maxRainPrecipitationEmission = 50000;
		maxHailPrecipitationEmission = 22500;
		maxSleetPrecipitationEmission = 20000;
		maxSnowPrecipitationEmission = 2750;
		maxFogPrecipitationEmission = 1000;
		maxAshPrecipitationEmission = 1000;
		// Every emitter starts silent; weather activation fades them in.
		rainPrecipitation.SetEmissionRate(0);
		hailPrecipitation.SetEmissionRate(0);
		sleetPrecipitation.SetEmissionRate(0);
		snowPrecipitation.SetEmissionRate(0);
		fogPrecipitation.SetEmissionRate(0);
		ashPrecipitation.SetEmissionRate(0);
	}

	/// <summary>
	/// Order matters here. Overrides must exist before GenerateGameWorldClimate checks the airport
	/// coordinates, and the emitters are resized to the loaded grid afterwards.
	/// LaunchGameWorldClimate is the later step that starts the simulation.
	/// </summary>
	public void InitializeGameWorldClimate() {
		GenerateClimateOverrides(Application.dataPath);
		GenerateGameWorldClimate(Application.dataPath);
		ScaleWeatherSystemsToGameWorld();
	}

	/// <summary>
	/// Chooses the profile nearest the player airport, loads that station's file and builds a 12 by
	/// 24 table of WeatherData from it. Any load failure leaves WeatherStation unassigned.
	/// </summary>
	private void GenerateGameWorldClimate(string dataPath) {
		WeatherSourceProfile[] weatherSourceProfiles = GetWeatherSourceProfiles(dataPath);
		if (weatherSourceProfiles == null)
			return;
		Airport playerAirport = GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport;
		double currentLat = playerAirport.latitude;
		double currentLon = playerAirport.longitude;
		string minName = "";
		double minDist = double.MaxValue;
		for (int x = 0; x < weatherSourceProfiles.Length; x++) {
			double thisDist = Utils.GetDistanceBetweenCoordinates(weatherSourceProfiles[x].lat, weatherSourceProfiles[x].lon, currentLat, currentLon);
			if (thisDist < minDist) {
				minName = weatherSourceProfiles[x].file_name;
				minDist = thisDist;
			}
		}
		// Stays empty when no profile beat double.MaxValue, for example with an empty profile
		// array.
		if (String.IsNullOrEmpty(minName)) {
			Debug.LogError("[WEATHER] ERROR: Could not find nearest weather station profile!");
			return;
		}
		WeatherSource[] closestWeatherStation = GetWeatherSource(dataPath, minName);
		if (closestWeatherStation == null)
			return;
		// Row x takes 24 consecutive records starting at 408 + 720x: row 0 reads 408-431, row 1
		// reads 1128-1151, and row 11 reads 8328-8351. The file therefore needs at least 8352
		// records, or indexing throws.
		WeatherData[][] dataEntries = new WeatherData[12][];
		int currentWeatherIndex = 408;
		for (int x = 0; x < 12; x++) {
			dataEntries[x] = new WeatherData[24];
			for (int y = 0; y < 24; y++) {
				int weatherIndex = currentWeatherIndex + y;
				// Humidity and clouds arrive as percentages and are divided by 100 into 0-1
				// fractions, matching the yearly averages.
				WeatherData weatherData = new WeatherData {
					temperature = Convert.ToSingle(closestWeatherStation[weatherIndex].main.temp),
					humidity = Convert.ToSingle(closestWeatherStation[weatherIndex].main.humidity) / 100,
					pressure = Convert.ToSingle(closestWeatherStation[weatherIndex].main.pressure),
					windSpeed = Convert.ToSingle(closestWeatherStation[weatherIndex].wind.speed),
					windDirection = closestWeatherStation[weatherIndex].wind.deg,
					precipitation = Convert.ToSingle(closestWeatherStation[weatherIndex].rain._1h),
					snowDepth = Convert.ToSingle(closestWeatherStation[weatherIndex].snow._1h),
					cloudiness = Convert.ToSingle(closestWeatherStation[weatherIndex].clouds.all) / 100
				};
				dataEntries[x][y] = weatherData;
			}
			currentWeatherIndex = currentWeatherIndex + 720;
		}
		// The yearly averages come from every record, while the table holds only the sampled
		// entries.
		WeatherStation = CompileWeatherStation(closestWeatherStation, dataEntries);
		Enums.Climate climateOverride;
		// A matching override zone replaces the climate the station derived.
		if (GetClimateOverrideFromCoordinates(currentLat, currentLon, out climateOverride))
			WeatherStation.Climate = climateOverride;
	}

	/// <summary>
	/// Starts the simulation after InitializeGameWorldClimate. A valid saved queue is rebuilt;
	/// otherwise nine fresh days are generated. CycleWeather(false) activates the head prognosis
	/// without advancing it. systemActive is set last, so during this call GetCurrentWeather
	/// returns null and the near-sub-zero check stays false, which keeps the deicing check here
	/// from deploying trucks.
	/// </summary>
	public void LaunchGameWorldClimate() {
		climateData = new ClimateData();
		cycleWeather = true;
		if (SerializeClimateDataInvalid())
			GenerateWeatherDays(9, true);
		else
			RegenerateWeatherDays();
		CycleWeather(false);
		AttemptInvokeSpecialWeatherDependantBehavior();
		StartCoroutine(UpdateWeather());
		floorManagerIndex = FloorManager.Subscribe(this, true);
		Singleton<EnvironmentController>.Instance.UpdateSeasons();
		systemActive = true;
	}

	/// <summary>
	/// Centres each emitter on the grid and scales its x and y to 1.25 times the world size,
	/// leaving z alone; a 200 by 100 world gives emitters 250 by 125.
	/// </summary>
	private void ScaleWeatherSystemsToGameWorld() {
		List<Transform> weatherPrecipitationTransforms  = new List<Transform>();
		for (int x = 0; x < allPrecipitationEmitters.Count; x++)
			weatherPrecipitationTransforms.Add(allPrecipitationEmitters[x].transform);
		Vector2 gameWorldSize = new Vector2(GridManager.worldSizeX * 1.25f, GridManager.worldSizeY * 1.25f);
		Vector3 gameWorldPos = GridManager.WorldCenter;
		for (int x = 0; x < weatherPrecipitationTransforms.Count; x++) {
			weatherPrecipitationTransforms[x].position = new Vector3(gameWorldPos.x, gameWorldPos.y, weatherPrecipitationTransforms[x].transform.position.z);
			weatherPrecipitationTransforms[x].localScale = new Vector3(gameWorldSize.x, gameWorldSize.y, weatherPrecipitationTransforms[x].transform.localScale.z);
		}
	}

	/// <summary>
	/// Returns null after logging when the climate folder is missing or the profiles file fails to
	/// load.
	/// </summary>
	private static WeatherSourceProfile[] GetWeatherSourceProfiles(string dataPath) {
		if (!Utils.DirectoryExists(Path.Combine(dataPath, "DataFiles/GameData/JSON/Climate/"))) {
			Debug.LogError("[WEATHER] ERROR: Could not find climate data folder!");
			return null;
		}
		WeatherSourceProfile[] weatherStationProfiles = null;
		try {
			weatherStationProfiles = Utils.LoadDataArray<WeatherSourceProfile>(Path.Combine(dataPath, "DataFiles/GameData/JSON/Climate/ClimateProfiles.json"));
		} catch (Exception ex) {
			Debug.LogError("[WEATHER] ERROR: Could not load climate data profiles! Stack: " + ex.ToString());
			return null;
		}
		return weatherStationProfiles;
	}

	/// <summary>
	/// Loads one station file named without its extension. It returns null when the folder is
	/// missing or loading fails, and GenerateGameWorldClimate then leaves the weather unset.
	/// </summary>
	private static WeatherSource[] GetWeatherSource(string dataPath, string weatherSourceName) {
		if (!Utils.DirectoryExists(Path.Combine(dataPath, "DataFiles/GameData/JSON/Climate/"))) {
			Debug.LogError("[WEATHER] ERROR: Could not find climate data folder!");
			return null;
		}
		WeatherSource[] weatherData = null;
		try {
			weatherData = Utils.LoadDataArray<WeatherSource>(Path.Combine(dataPath, "DataFiles/GameData/JSON/Climate/" + weatherSourceName + ".json"));
		} catch (Exception ex) {
			Debug.LogError("[WEATHER] ERROR: Could not load climate data profiles! Stack: " + ex.ToString());
			return null;
		}
		return weatherData;
	}

	/// <summary>
	/// Every .json in the climate folder except ClimateProfiles.json is loaded as a station. One
	/// failing file discards the whole list and the method returns null.
	/// </summary>
	private static List<WeatherSource[]> GetWeatherSources(string dataPath) {
		if (!Utils.DirectoryExists(Path.Combine(dataPath, "DataFiles/GameData/JSON/Climate/"))) {
			Debug.LogError("[WEATHER] ERROR: Could not find climate data folder!");
			return null;
		}
		string[] fileNames = Directory.GetFiles(Path.Combine(dataPath, "DataFiles/GameData/JSON/Climate/"), "*.json");
		List<WeatherSource[]> weatherData = new List<WeatherSource[]>();
		try {
			// ClimateProfiles.json lives in the same folder but holds profiles, not observations,
			// so it is skipped.
			for (int x = 0; x < fileNames.Length; x++)
				if (!Path.GetFileName(fileNames[x]).Equals("ClimateProfiles.json"))
					weatherData.Add(Utils.LoadDataArray<WeatherSource>(fileNames[x]));
		} catch (Exception ex) {
			Debug.LogError("[WEATHER] ERROR: Could not load climate data files! Stack: " + ex.ToString());
			return null;
		}
		return weatherData;
	}

	/// <summary>
	/// The first call assigns climateOverrides on every path: from ClimateOverrides.json, or from
	/// ClimateOverride.GenerateDefault when the JSON folder is missing or loading throws. Later
	/// calls return at once.
	/// </summary>
	private static void GenerateClimateOverrides(string dataPath) {
		if (climateOverrides != null)
			return;
		if (!Utils.DirectoryExists(Path.Combine(dataPath, "DataFiles/GameData/JSON/"))) {
			Debug.LogError("[WEATHER] ERROR: Could not find climate data folder!");
			climateOverrides = ClimateOverride.GenerateDefault();
			return;
		}
		try {
			climateOverrides = Utils.LoadDataArray<ClimateOverride>(Path.Combine(dataPath, "DataFiles/GameData/JSON/ClimateOverrides.json"));
		} catch (Exception ex) {
			climateOverrides = ClimateOverride.GenerateDefault();
			Debug.LogError("[WEATHER] ERROR: Could not load climate overrides data file! Stack: " + ex.ToString());
		}
	}

	/// <summary>
	/// Condenses raw records into a WeatherStation. Means are taken over all records. Records are
	/// grouped into consecutive blocks of 24, and a block counts as a wind, rain or snow event if
	/// any record in it reaches wind speed 7.5, rain 0.6 or snow 0.75. A trailing block shorter
	/// than 24 is not counted. Chances divide block counts by a fixed 365, so 73 wind blocks give
	/// windChance 0.2. The first record supplies name and coordinates, so the array must not be
	/// empty.
	/// </summary>
	private static WeatherStation CompileWeatherStation(WeatherSource[] weatherStation, WeatherData[][] weatherStationDataEntries = null) {
		double averageTemp = 0.0f, averageHumidity = 0.0f, averagePressure = 0.0f, averageWindSpeed = 0.0f, averagePrecipitation = 0.0f, snowDepth = 0.0f, averageCloudiness = 0.0f;
		int consecutiveDay = 0;
		bool activatesWindEvent = false;
		int windEventCount = 0;
		bool activatesPrecipitationEvent = false;
		int precipitationEventCount = 0;
		bool activatesSnowEvent = false;
		int snowEventCount = 0;
		// Wind and rain maxima start at 0, so they never go below it; the temperature extremes
		// start at the opposite limits so the first record sets both.
		double maxTemp = double.MinValue, minTemp = double.MaxValue, maxWindSpeed = 0.0f, maxPrecipitation = 0.0f;
		for (int x = 0; x < weatherStation.Length; x++) {
			averageTemp += weatherStation[x].main.temp;
			averageHumidity += (weatherStation[x].main.humidity / 100f);
			averagePressure += weatherStation[x].main.pressure;
			averageWindSpeed += weatherStation[x].wind.speed;
			averagePrecipitation += weatherStation[x].rain._1h;
			snowDepth += weatherStation[x].snow._1h;
			averageCloudiness += (weatherStation[x].clouds.all / 100f);
			if (weatherStation[x].main.temp > maxTemp)
				maxTemp = weatherStation[x].main.temp;
			if (weatherStation[x].main.temp < minTemp)
				minTemp = weatherStation[x].main.temp;
			if (weatherStation[x].wind.speed > maxWindSpeed)
				maxWindSpeed = weatherStation[x].wind.speed;
			if (weatherStation[x].rain._1h > maxPrecipitation)
				maxPrecipitation = weatherStation[x].rain._1h;
			if (!activatesWindEvent)
				if (weatherStation[x].wind.speed >= 7.5)
					activatesWindEvent = true;
			if (!activatesPrecipitationEvent)
				if (weatherStation[x].rain._1h >= 0.6f)
					activatesPrecipitationEvent = true;
			if (!activatesSnowEvent)
				if (weatherStation[x].snow._1h >= 0.75f)
					activatesSnowEvent = true;
			consecutiveDay++;
			// Closes a 24-record block: each flagged event is counted once, then the flags reset
			// for the next block.
			if (consecutiveDay == 24) {
				if (activatesWindEvent)
					windEventCount++;
				if (activatesPrecipitationEvent)
					precipitationEventCount++;
				if (activatesSnowEvent)
					snowEventCount++;
				consecutiveDay = 0;
				activatesWindEvent = false;
				activatesPrecipitationEvent = false;
				activatesSnowEvent = false;
			}
		}
		// Every mean divides by this count.
		int weatherDataEntries = weatherStation.Length;
		int numberOfDays = 365;
		float averageTempF = Convert.ToSingle(averageTemp) / weatherDataEntries;
		float averageHumidityF = Convert.ToSingle(averageHumidity) / weatherDataEntries;
		float averagePressureF = Convert.ToSingle(averagePressure) / weatherDataEntries;
		float averageWindSpeedF = Convert.ToSingle(averageWindSpeed) / weatherDataEntries;
		float averagePrecipitationF = Convert.ToSingle(averagePrecipitation) / weatherDataEntries;
		float windChance = Convert.ToSingle(windEventCount) / numberOfDays;
		float precipitationChance = Convert.ToSingle(precipitationEventCount) / numberOfDays;
		float snowChance = Convert.ToSingle(snowEventCount) / numberOfDays;
		float snowDepthF = Convert.ToSingle(snowDepth) / weatherDataEntries;
		float averageCloudinessF = Convert.ToSingle(averageCloudiness) / weatherDataEntries;
		return new WeatherStation(weatherStation[0].city_name, weatherStation[0].lat, weatherStation[0].lon, weatherStationDataEntries, averageTempF, averageHumidityF, averagePressureF, averageWindSpeedF, averagePrecipitationF,
			snowDepthF, averageCloudinessF, windChance, precipitationChance, snowChance, Convert.ToSingle(maxTemp), Convert.ToSingle(minTemp), Convert.ToSingle(maxWindSpeed), Convert.ToSingle(maxPrecipitation));
	}

	/// <summary>
	/// Debug dump of a compiled station's yearly figures to the Unity console.
	/// </summary>
	private static void PrintLoadedWeatherData(WeatherStation weatherStation) {
		print("[WEATHER]: Printing some samples from loaded weather data...");
		print("Station name: " + weatherStation.stationName);
		print("Coordinates: " + weatherStation.latitude + " latitude, " + weatherStation.longitude + " longitude");
		print("Average temperature: " + weatherStation.yearlyAverageWeather.TemperatureString);
		print("Average humidity: " + weatherStation.yearlyAverageWeather.HumidityString);
		print("Average pressure: " + weatherStation.yearlyAverageWeather.PressureString);
		print("Average wind speed: " + weatherStation.yearlyAverageWeather.WindSpeedKnotsString);
		print("Wind chance: " + weatherStation.yearlyAverageWeather.WindChanceString);
		print("Average precipitation: " + weatherStation.yearlyAverageWeather.PrecipitationAmountString);
		print("Precipitation chance: " + weatherStation.yearlyAverageWeather.PrecipitationChanceString);
		print("Average snow depth: " + weatherStation.yearlyAverageWeather.SnowDepthString);
		print("Snow chance: " + weatherStation.yearlyAverageWeather.SnowChanceString);
		print("Average cloudiness: " + weatherStation.yearlyAverageWeather.CloudinessString);
		print("Max temperature recorded: " + weatherStation.maxTemperature + " C");
		print("Min temperature recorded: " + weatherStation.minTemperature + " C");
		print("Max wind speed recorded: " + weatherStation.maxWindSpeed + " m/s");
		print("Max precipitation recorded: " + weatherStation.maxPrecipitation + " mm");
		print("[WEATHER]: Done!");
	}

	/// <summary>
	/// Waits until the save load has completed, then checks on every Utils.fiveSecondWait whether
	/// the head prognosis's EndTime lies before the continuous clock. A negative difference
	/// triggers one cycle, and only while cycleWeather is true. Only one cycle happens per check,
	/// so after a long time jump several checks are needed to catch up.
	/// </summary>
	IEnumerator UpdateWeather() {
		while (!SaveLoadGameDataController.loadComplete) // Delay initialization of the climate system until the game world is loaded
			yield return null;
		SimulatingWeather = true;
		while (true) {
			/// Time difference between when the weather first weather in the queue was suppose to end (e.g. 12.25) and the current time e.g. (12.47). 
			/// If the difference is negative it means we are currently in that weather.
			if ((climateData.weatherDays[0].weatherList[0].EndTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime()).TotalMinutes < 0 && cycleWeather)
				CycleWeather(true);
			yield return Utils.fiveSecondWait;
		}
	}

	/// <summary>
	/// Advances to the next day when the current one is used up. The serialized and live queues
	/// move together so their positions stay aligned. It then activates the head prognosis. When 8
	/// or fewer days remain, one more day is generated from the stored regeneration times, keeping
	/// the queue near nine days.
	/// </summary>
	private void CycleWeather(bool cycleWeatherForCurrentDay) {
		if (cycleWeatherForCurrentDay)
			climateData.CycleWeatherForCurrentDay();
		if (climateData.WeatherDayDepleted()) {
			serializedClimateData.CycleWeatherDay();
			climateData.CycleWeatherDay();
		}
		ActivateWeather(climateData.weatherDays[0].weatherList[0]);
		if (climateData.weatherDays.Count <= 8) // Start regenerating weather when we have 8 or less days queued up
			GenerateWeatherDays(1, false, weatherRegenerationStartWorldTime, weatherRegenerationStartContinuousTime);
	}

	/// <summary>
	/// Records the prognosis as current and applies it. The severe branch also runs while severe
	/// weather is still in effect, so EnableDisableSevereWeather can switch it off. Otherwise any
	/// leftover SevereWeather incident is completed. Wind changes run as coroutines; precipitation,
	/// the deicing check and the notification are applied at once.
	/// </summary>
	private void ActivateWeather(WeatherPrognosis weatherPrognosis) {
		climateData.currentWeather = weatherPrognosis;
		WeatherData weatherData = climateData.currentWeather.weatherData;
		if (weatherData.isSevere || SevereWeatherInEffect)
			EnableDisableSevereWeather(weatherData.isSevere, weatherData.weatherState, weatherPrognosis.Duration, cycleFirstWeatherAsSerialized);
		else {
			if (!weatherData.isSevere)
				if (Singleton<IncidentController>.Instance.IsIncidentActive(Enums.IncidentType.SevereWeather))
					Singleton<IncidentController>.Instance.ForceCompleteIncident(Enums.IncidentType.SevereWeather);
		}
		// Only the first activation after rebuilding from a save passes serialized = true.
		if (cycleFirstWeatherAsSerialized)
			cycleFirstWeatherAsSerialized = false;
		StartCoroutine(ChangeWindDirection(weatherData.WindDirection));
		StartCoroutine(ChangeWindSpeed(weatherData.windSpeed));
		SimulateWeather(weatherPrognosis.weatherData);
		AttemptInvokeSpecialWeatherDependantBehavior();
		SendWeatherNotification(weatherPrognosis.weatherData);
	}

	/// <summary>
	/// Generates nbrOfDays WeatherType values and their WeatherDay objects. By default, world time
	/// starts two days after the current world time and continuous time starts now; a default
	/// DateTime means the caller gave none. Day types go into serializedClimateData, or, when none
	/// exists yet, into a list used to create it. The times after the last day are stored so
	/// CycleWeather can continue from there.
	/// </summary>
	private void GenerateWeatherDays(int nbrOfDays, bool clearQueuedWeather, WorldTime weatherStartWorldTime = null, DateTime weatherStartCurrentTime = new DateTime()) {
		// A full regeneration empties both the live and the serialized queues so they stay
		// aligned.
		if (clearQueuedWeather) {
			climateData.weatherDays.Clear();
			if (serializedClimateData != null)
				serializedClimateData.PurgeWeatherQueue();
		}
		if (weatherStartWorldTime == null)
			weatherStartWorldTime = Singleton<TimeController>.Instance.GetCurrentWorldTime().AddDays(2);
		if (weatherStartCurrentTime == new DateTime())
			weatherStartCurrentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
		bool canRandomlyGenerateSevereWeather = Singleton<IncidentController>.Instance.IncidentsCanOccurr;
		List<WeatherType> weatherQueue = new List<WeatherType>();
		for (int x = 0; x < nbrOfDays; x++) {
			// A cloudiness roll picks 2 or 1, cast to a weather condition.
			int weatherCondition = Utils.ChanceOccured(WeatherStation.yearlyAverageWeather.cloudiness) ? 2 : 1;
			// The first day of each batch is always Average. Later days are Average 75% of the
			// time and otherwise Rain or Snow with equal odds.
			Enums.WeatherCondition weatherPrecipitationType = ((x == 0 || !Utils.ChanceOccured(0.25f)) ? Enums.WeatherCondition.Average : (Utils.ChanceOccured(0.5f) ? Enums.WeatherCondition.Rain : Enums.WeatherCondition.Snow));
			bool windy = x != 0 && Utils.ChanceOccured(WeatherStation.yearlyAverageWeather.windChance);
			// Drawn once per day; each prognosis varies it by up to 25 degrees.
			float generalWindDirection = Utils.RandomRangeF(0, 359);
			bool precipitate = x != 0 && Utils.ChanceOccured(WeatherStation.yearlyAverageWeather.precipitationChance);
			// Severe needs wind or precipitation, incidents allowed (or the debug flag), a day
			// other than the first of the batch, and a further 25% roll. The first day of a batch
			// is therefore never windy, precipitating or severe.
			bool isSevere = (windy || precipitate) && (canRandomlyGenerateSevereWeather || debugWeatherGeneration) && x >= 1 && Utils.ChanceOccured(0.25f);
			WeatherType weatherType = new WeatherType((Enums.WeatherCondition)weatherCondition, weatherPrecipitationType, windy, generalWindDirection, precipitate, isSevere);
			if (serializedClimateData != null)
				serializedClimateData.AddWeatherToQueue(weatherType);
			else
				weatherQueue.Add(weatherType);
			climateData.AddWeatherDayToQueue(GenerateWeatherDay(weatherType, weatherStartWorldTime, weatherStartCurrentTime));
			weatherStartWorldTime = weatherStartWorldTime.AddDays(1);
			weatherStartCurrentTime = weatherStartCurrentTime.AddDays(1);
		}
		// The first call without saved data builds the serialized copy from this batch.
		if (serializedClimateData == null)
			serializedClimateData = new SerializedClimateData(weatherQueue);
		weatherRegenerationStartWorldTime = weatherStartWorldTime;
		weatherRegenerationStartContinuousTime = weatherStartCurrentTime;
	}

	/// <summary>
	/// Rebuilds the live queue from the saved day types with the same start offsets as
	/// GenerateWeatherDays, so prognosis values are drawn afresh. Only the head prognosis is
	/// restored exactly. It requires a non-empty saved queue, which SerializeClimateDataInvalid
	/// checks before launch.
	/// </summary>
	private void RegenerateWeatherDays() {
		List<WeatherType> weatherQueue = serializedClimateData.weatherQueue;
		WorldTime weatherStartWorldTime = Singleton<TimeController>.Instance.GetCurrentWorldTime().AddDays(2);
		DateTime weatherStartCurrentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
		for (int x = 0; x < weatherQueue.Count; x++) {
			climateData.AddWeatherDayToQueue(GenerateWeatherDay(weatherQueue[x], weatherStartWorldTime, weatherStartCurrentTime));
			weatherStartWorldTime = weatherStartWorldTime.AddDays(1);
			weatherStartCurrentTime = weatherStartCurrentTime.AddDays(1);
		}
		// Replaces the freshly generated head with the saved prognosis, so the active weather
		// continues unchanged.
		climateData.weatherDays[0].weatherList[0] = serializedClimateData.currentWeatherPrognosis;
		weatherRegenerationStartWorldTime = weatherStartWorldTime;
		weatherRegenerationStartContinuousTime = weatherStartCurrentTime;
		cycleFirstWeatherAsSerialized = true;
	}

	/// <summary>
	/// Splits 24 hours into prognoses of random 75-135 minute lengths. Wind speed and precipitation
	/// are drawn once per day and varied by up to 25% per prognosis. Atmosphere values come from
	/// the station for each prognosis's world day and hour. When a draw would use up or exceed the
	/// time left, the prognosis takes exactly what remains: with 130 minutes left and a draw of
	/// 100, 30 remain, and the next prognosis is cut to 30. Each day therefore has at least one
	/// prognosis and totals 24 hours.
	/// </summary>
	private WeatherDay GenerateWeatherDay(WeatherType weatherType, WorldTime startWorldTime, DateTime startCurrentTime) {
		List<WeatherPrognosis> weatherPrognoses = new List<WeatherPrognosis>();
		TimeSpan timeLeft = new TimeSpan(24, 0, 0);
		bool windy = weatherType.windy;
		bool precipitate = weatherType.precipitate;
		bool isSevere = weatherType.isSevere;
		// Windy days draw between max(yearly average, 5) and the station maximum times 2 when
		// severe, or times 0.5 otherwise. Calm days draw 0-5.
		float windSpeed = windy ? Utils.RandomRangeF(Utils.ClampMin(WeatherStation.yearlyAverageWeather.windSpeed, 5f), WeatherStation.maxWindSpeed * (isSevere ? 2 : 0.5f)) : Utils.RandomRangeF(0f, 5f);
		float precipitation = precipitate ? Utils.RandomRangeF(Utils.ClampMin(WeatherStation.yearlyAverageWeather.precipitation, 1), WeatherStation.maxPrecipitation * (isSevere ? 2 : 0.5f)) : 0f;
		while (timeLeft.TotalSeconds > 0) {
			WeatherPrognosis weatherPrognosis = new WeatherPrognosis();
			// Start times are truncated to whole minutes.
			weatherPrognosis.StartTime = new DateTime(startCurrentTime.Year, startCurrentTime.Month, startCurrentTime.Day, startCurrentTime.Hour, startCurrentTime.Minute, 0);
			float4 randomWeatherData = WeatherStation.GetAtmosphere(startWorldTime.Day - 1, startWorldTime.Hour, weatherType.temperature);
			weatherPrognosis.weatherData.temperature = randomWeatherData.x;
			// Precipitating prognoses get 0.85-1 humidity; others scale the station value by
			// 0.75-1.25. Both are clamped to 0-1.
			weatherPrognosis.weatherData.humidity = Utils.Clamp(precipitate ? Utils.RandomRangeF(0.85f, 1f) : randomWeatherData.y * Utils.RandomRangeF(0.75f, 1.25f), 0f, 1f);
			// Precipitation lowers pressure to 90-95% of the station value; otherwise it rises to
			// 100-115%.
			weatherPrognosis.weatherData.pressure = randomWeatherData.z * (precipitate ? Utils.RandomRangeF(0.9f, 0.95f) : Utils.RandomRangeF(1f, 1.15f));
			weatherPrognosis.weatherData.windSpeed = windSpeed * Utils.RandomRangeF(0.75f, 1.25f);
			// Keeps the direction within 25 degrees of the day's general direction, folded into
			// the positive range.
			weatherPrognosis.weatherData.WindDirection = Utils.CorrectNegativeAngleValueAlt(weatherType.generalWindDirection + Utils.RandomRangeF(-25f, 25f));
			weatherPrognosis.weatherData.precipitation = precipitation * Utils.RandomRangeF(0.75f, 1.25f);
			// Precipitating prognoses get a 55-100% chance, which SimulateWeather rolls against on
			// activation.
			weatherPrognosis.weatherData.precipitationChance = precipitate ? (Utils.RandomRangeF(0.55f, 1f)) : (weatherPrognosis.weatherData.precipitation > 0.05f ? (Utils.RandomRangeF(0.1f, 0.25f)) : 0);
			weatherPrognosis.weatherData.cloudiness = Utils.Clamp(randomWeatherData.w * Utils.RandomRangeF(0.75f, 1.25f), 0.0f, 1.0f);
			weatherPrognosis.weatherData.weatherState = GetWeatherState(weatherType, weatherPrognosis.weatherData);
			weatherPrognosis.weatherData.isSevere = isSevere;
			weatherPrognosis.Duration = new TimeSpan(0, Utils.RandomRangeI(75f, 135f), 0);
			if (timeLeft.Subtract(weatherPrognosis.Duration).TotalMinutes <= 0)
				weatherPrognosis.Duration = timeLeft;
			weatherPrognosis.EndTime = weatherPrognosis.StartTime.Add(weatherPrognosis.Duration);
			weatherPrognoses.Add(weatherPrognosis);
			timeLeft = timeLeft.Subtract(weatherPrognosis.Duration);
			startWorldTime = startWorldTime.Add(weatherPrognosis.Duration);
			startCurrentTime = startCurrentTime.Add(weatherPrognosis.Duration);
		}
		// The day's average data is filled in before the day joins the queue.
		return GetAverageWeather(weatherType, new WeatherDay(weatherPrognoses));
	}

	/// <summary>
	/// Precipitation takes priority over wind, and wind over clouds and temperature. Day state and
	/// season come from the current clock, not from the prognosis's own time. Severity upgrades
	/// each result to its storm form.
	/// </summary>
	public Enums.WeatherState GetWeatherState(WeatherType weatherType, WeatherData weatherData) {
		bool isSevere = weatherType.isSevere;
		if (weatherType.precipitate) {
			float temperature = weatherData.temperature;
			float windSpeed = weatherData.windSpeed;
			Enums.DayState currentDayState = Singleton<TimeController>.Instance.GetCurrentDayState();
			Enums.Season currentSeason = Singleton<TimeController>.Instance.GetCurrentSeason();
			// Humid (above 0.95), calm (below 5) evening or night conditions turn precipitation
			// into fog half the time.
			if (weatherData.humidity > 0.95f && weatherData.windSpeed < 5.0f && (currentDayState == Enums.DayState.Night || currentDayState == Enums.DayState.Evening) && Utils.ChanceOccured(0.5f))
				return isSevere ? Enums.WeatherState.SevereFog : Enums.WeatherState.Fog;
			// Below -2 gives snow, -2 to 2 gives sleet, and anything warmer gives rain, with hail
			// replacing rain half the time in summer.
			if (temperature < -2) { // Snow: temperature < -2
				if (!isSevere)
					return Enums.WeatherState.Snow;
				// Severe snow becomes SnowStorm at wind speeds up to 15 and Blizzard above that.
				return windSpeed <= 15 ? Enums.WeatherState.SnowStorm : Enums.WeatherState.Blizzard;
			} else if ((temperature >= -2) && (temperature <= 2)) { // Sleet: -2 <= temperature <= 2
				return isSevere ? Enums.WeatherState.SleetStorm : Enums.WeatherState.Sleet;
			} else { // Hail/Rain: temperature > 2
				if (currentSeason == Enums.Season.Summer) // Is the current season is summer
					if (Utils.ChanceOccured(0.5f)) // Then there is a 50% of getting hail
						return isSevere ? Enums.WeatherState.HailStorm : Enums.WeatherState.Hail;
				return isSevere ? Enums.WeatherState.RainStorm : Enums.WeatherState.Rain;
			}
		}
		// Severe wind is always SevereHurricane whatever the speed. Otherwise speed bands run from
		// LightBreeze at 3 or less to Hurricane above 33, so 12 gives StrongBreeze.
		if (weatherType.windy) {
			if (!isSevere) {
				float windSpeed = weatherData.windSpeed;
				if (windSpeed <= 3)
					return Enums.WeatherState.LightBreeze;
				if (windSpeed <= 5.5f)
					return Enums.WeatherState.GentleBreeze;
				if (windSpeed <= 8)
					return Enums.WeatherState.ModerateBreeze;
				if (windSpeed <= 11)
					return Enums.WeatherState.FreshBreeze;
				if (windSpeed <= 14)
					return Enums.WeatherState.StrongBreeze;
				if (windSpeed <= 17)
					return Enums.WeatherState.NearGale;
				if (windSpeed <= 21)
					return Enums.WeatherState.Gale;
				if (windSpeed <= 25)
					return Enums.WeatherState.StrongGale;
				if (windSpeed <= 29)
					return Enums.WeatherState.Storm;
				if (windSpeed <= 33)
					return Enums.WeatherState.ViolentStorm;
				if (windSpeed > 33)
					return Enums.WeatherState.Hurricane;
			} else
				return Enums.WeatherState.SevereHurricane;
		} else {
			// With neither wind nor precipitation, more than half cloud cover wins. Otherwise
			// temperature bands run from Freezing (-15 or less) to ExtremelyHot (above 40), so 25
			// gives Warm.
			if (weatherData.cloudiness > 0.5f)
				return Enums.WeatherState.Cloudy;
			float temperature = weatherData.temperature;
			if (temperature <= -15)
				return Enums.WeatherState.Freezing;
			if (temperature > -15 && temperature <= -5)
				return Enums.WeatherState.Cold;
			if (temperature > -5 && temperature <= 2)
				return Enums.WeatherState.Cool;
			if (temperature > 2 && temperature <= 20)
				return Enums.WeatherState.Clear;
			if (temperature > 20 && temperature <= 30)
				return Enums.WeatherState.Warm;
			if (temperature > 30 && temperature <= 40)
				return Enums.WeatherState.Hot;
			if (temperature > 40)
				return Enums.WeatherState.ExtremelyHot;
		}
		// Reached only when every comparison above fails, as with a NaN value.
		return Enums.WeatherState.Clear;
	}

	/// <summary>
	/// Averages every prognosis of the day into averageWeatherDayData and derives its state from
	/// those averages with the day's WeatherType; GetWeatherState's random rolls can make this
	/// differ from individual prognoses. GenerateWeatherDay always supplies at least one prognosis.
	/// Wind direction divides by count % 360, which equals the count for any day with fewer than
	/// 360 prognoses.
	/// </summary>
	public WeatherDay GetAverageWeather(WeatherType weatherType, WeatherDay weatherDay) {
		weatherDay.averageWeatherDayData = new WeatherData();
		float temperature = 0.0f, humidity = 0.0f, pressure = 0.0f, windDirection = 0.0f, windSpeed = 0.0f,
			precipitation = 0.0f, precipitationChance = 0.0f, cloudiness = 0.0f;
		for (int x = 0; x < weatherDay.weatherList.Count; x++) {
			temperature += weatherDay.weatherList[x].weatherData.temperature;
			humidity += weatherDay.weatherList[x].weatherData.humidity;
			pressure += weatherDay.weatherList[x].weatherData.pressure;
			windDirection += weatherDay.weatherList[x].weatherData.WindDirection;
			windSpeed += weatherDay.weatherList[x].weatherData.windSpeed;
			precipitation += weatherDay.weatherList[x].weatherData.precipitation;
			precipitationChance += weatherDay.weatherList[x].weatherData.precipitationChance;
			cloudiness += weatherDay.weatherList[x].weatherData.cloudiness;
		}
		float weatherCount = weatherDay.weatherList.Count;
		weatherDay.averageWeatherDayData.temperature = temperature / weatherCount;
		weatherDay.averageWeatherDayData.humidity = humidity / weatherCount;
		weatherDay.averageWeatherDayData.pressure = pressure / weatherCount;
		weatherDay.averageWeatherDayData.WindDirection = windDirection / (weatherCount % 360);
		weatherDay.averageWeatherDayData.windSpeed = windSpeed / weatherCount;
		weatherDay.averageWeatherDayData.precipitation = precipitation / weatherCount;
		weatherDay.averageWeatherDayData.precipitationChance = precipitationChance / weatherCount;
		weatherDay.averageWeatherDayData.cloudiness = cloudiness / weatherCount;
		weatherDay.averageWeatherDayData.weatherState = GetWeatherState(weatherType, weatherDay.averageWeatherDayData);
		weatherDay.averageWeatherDayData.isSevere = weatherType.isSevere;
		return weatherDay;
	}

	/// <summary>
	/// Rolls precipitationChance once per activation, and that one result sets both the sunlight
	/// level and whether particles run. If the roll fails, all precipitation fades out. If it
	/// passes but the state has no case here, such as Cloudy, the current emitters are left as they
	/// are. Fog is added without fading out other precipitation.
	/// </summary>
	private void SimulateWeather(WeatherData weather) {
		bool canPrecipitate = Utils.ChanceOccured(weather.precipitationChance);
		Singleton<LightController>.Instance.SetMaxSunLightIntensity(GetSunLightIntensityByWeatherState(weather.weatherState, canPrecipitate, weather.isSevere));
		if (canPrecipitate) {
			switch (weather.weatherState) {
				case Enums.WeatherState.Rain:
				case Enums.WeatherState.RainStorm:
					ActivateDeactivatePrecipitation(Enums.PrecipitationType.Rain, weather.isSevere, true);
					if (weather.weatherState == Enums.WeatherState.RainStorm) {
						// Only one thunder loop runs at a time; an older loop is stopped before a
						// new one starts.
						if (thunderCoroutine != null)
							StopCoroutine(thunderCoroutine);
						thunderCoroutine = StartCoroutine(SimulateThunder());
					}
					break;
				case Enums.WeatherState.Hail:
				case Enums.WeatherState.HailStorm:
					ActivateDeactivatePrecipitation(Enums.PrecipitationType.Hail, weather.isSevere, true);
					break;
				case Enums.WeatherState.Sleet:
				case Enums.WeatherState.SleetStorm:
					ActivateDeactivatePrecipitation(Enums.PrecipitationType.Sleet, weather.isSevere, true);
					break;
				case Enums.WeatherState.Snow:
				case Enums.WeatherState.SnowStorm:
				case Enums.WeatherState.Blizzard:
					ActivateDeactivatePrecipitation(Enums.PrecipitationType.Snow, weather.isSevere, true);
					break;
				case Enums.WeatherState.Fog:
				case Enums.WeatherState.SevereFog:
					ActivateDeactivatePrecipitation(Enums.PrecipitationType.Fog, weather.isSevere, false);
					break;
			}
		} else
			ActivateDeactivatePrecipitation(Enums.PrecipitationType.None, false, false);
	}

	/// <summary>
	/// Interpolates the platform's z angle linearly over 250 frames. Mathf.Lerp clamps its factor
	/// at 1, so the value equals endValue by frame 250 and the loop ends. The start comes from
	/// eulerAngles, which reports 0-360, so the turn goes numerically between the two angles rather
	/// than by the shortest arc.
	/// </summary>
	IEnumerator ChangeWindDirection(float endValue) {
		float startValue = windPlatform.eulerAngles.z;
		float counter = 0.0f;
		float lerpTime = 250; // in frames
		float currentValue = startValue;
		while (!Mathf.Approximately(currentValue, endValue)) {
			counter++;
			float lerpCounter = counter / lerpTime;
			windPlatform.eulerAngles = new Vector3(0.0f, 0.0f, Mathf.Lerp(startValue, endValue, lerpCounter));
			currentValue = Mathf.Lerp(startValue, endValue, lerpCounter);
			yield return null;
		}
	}

	/// <summary>
	/// Scales the target by 80 and caps it at 4000, then fades windMain there over 500 frames: 10
	/// becomes 800, and 60 would be 4800 but is held at 4000. Wind-affected objects are updated
	/// only when the fade completes, not when it stops early at the cap.
	/// </summary>
	IEnumerator ChangeWindSpeed(float targetValue) {
		targetValue = Utils.ClampMax(targetValue * 80, 4000);
		float startValue = wind.windMain;
		float counter = 0.0f;
		float lerpTime = 500; // in frames
		float currentValue = startValue;
		while (!Mathf.Approximately(currentValue, targetValue)) {
			counter++;
			float lerpCounter = counter / lerpTime;
			wind.windMain = Mathf.Lerp(startValue, targetValue, lerpCounter);
			if (wind.windMain > 4000) {
				wind.windMain = 4000;
				yield break;
			}
			currentValue = Mathf.Lerp(startValue, targetValue, lerpCounter);
			yield return null;
		}
		Singleton<EnvironmentController>.Instance.UpdateWindAffectedObjects();
	}

	/// <summary>
	/// With weather effects disabled, only a None request still runs, so existing effects can
	/// always be stopped. None fades every active emitter out, but keeps ash and leaves the list
	/// uncleared while a volcano erupts. Any other type first fades the others out if asked, then
	/// fades its own emitter up to the type's emission amount. Fade lengths are multiples of
	/// weatherFadeTime, but SetPrecipitationAmount ends any fade after 2500 frames.
	/// </summary>
	public void ActivateDeactivatePrecipitation(Enums.PrecipitationType precipitationType, bool severePrecipitation, bool disableOtherPrecipitation) {
		if (GameSettingManager.DisableWeatherEffects && precipitationType != Enums.PrecipitationType.None)
			return;
		// Audio fades over 1250 when stopping and 2500 when starting.
		Singleton<AudioController>.Instance.SetPrecipitationAudio(precipitationType, severePrecipitation, precipitationType == Enums.PrecipitationType.None ? weatherFadeTime / 2 : weatherFadeTime);
		if (precipitationType == Enums.PrecipitationType.None) {
			bool isVolcanoErupting = Singleton<IncidentController>.Instance.IsIncidentActive(Enums.IncidentType.VolcanoEruption);
			for (int x = 0; x < activatedPrecipitationEmitters.Count; x++) {
				if (isVolcanoErupting && IsPrecipitationAsh(activatedPrecipitationEmitters[x]))
					continue;
				StartCoroutine(SetPrecipitationAmount(activatedPrecipitationEmitters[x], 0, weatherFadeTime * 100));
			}
			if (!isVolcanoErupting)
				activatedPrecipitationEmitters.Clear();
		} else {
			ParticleSystem precipitationEmitter = GetParticleSystemByPrecipitationType(precipitationType);
			if (disableOtherPrecipitation) {
				for (int x = 0; x < activatedPrecipitationEmitters.Count; x++)
					if (precipitationEmitter != activatedPrecipitationEmitters[x])
						StartCoroutine(SetPrecipitationAmount(activatedPrecipitationEmitters[x], 0, weatherFadeTime / 2));
			}
			StartCoroutine(SetPrecipitationAmount(precipitationEmitter, GetPrecipitationEmissionAmount(precipitationType, severePrecipitation), weatherFadeTime * 50));
		}
	}

	/// <summary>
	/// Each frame moves the current rate toward the target by counter/lerpTime of the remaining
	/// gap, so the steps grow as the fade goes on; with lerpTime 125000 the first step covers
	/// 0.0008% of the gap. After 2500 frames, or on reaching the target, the rate is set exactly.
	/// An emitter that ends at zero is stopped and dropped from the active list.
	/// </summary>
	IEnumerator SetPrecipitationAmount(ParticleSystem precipitationEmitter, float targetPrecipitationEmissionAmount, int timeToFade) {
		float startValue = precipitationEmitter.emission.rateOverTime.constant;
		float counter = 0.0f;
		float lerpTime = timeToFade; // in frames
		float currentEmissionRate = startValue;
		// Fading in registers the emitter at once, so a None request arriving mid-fade finds it
		// and fades it out.
		if (targetPrecipitationEmissionAmount > 0) {
			precipitationEmitter.Play();
			if (!activatedPrecipitationEmitters.Contains(precipitationEmitter))
				activatedPrecipitationEmitters.Add(precipitationEmitter);
		}
		float maxTimerCounter = 0.0f;
		while (!Mathf.Approximately(currentEmissionRate, targetPrecipitationEmissionAmount)) {
			if (++maxTimerCounter >= 2500) // Force the fade to end after 2500 frames
				break;
			counter++;
			float lerpCounter = counter / lerpTime;
			currentEmissionRate = Mathf.Lerp(currentEmissionRate, targetPrecipitationEmissionAmount, lerpCounter);
			precipitationEmitter.SetEmissionRate(currentEmissionRate);
			yield return null;
		}
		precipitationEmitter.SetEmissionRate(targetPrecipitationEmissionAmount);
		if (Mathf.Approximately(precipitationEmitter.emission.rateOverTime.constant, 0)) {
			precipitationEmitter.Stop();
			activatedPrecipitationEmitters.Remove(precipitationEmitter);
		}
	}

	private ParticleSystem GetParticleSystemByPrecipitationType(Enums.PrecipitationType precipitationType) {
		switch (precipitationType) {
			case Enums.PrecipitationType.Rain:
				return rainPrecipitation;
			case Enums.PrecipitationType.Hail:
				return hailPrecipitation;
			case Enums.PrecipitationType.Sleet:
				return sleetPrecipitation;
			case Enums.PrecipitationType.Snow:
				return snowPrecipitation;
			case Enums.PrecipitationType.Fog:
				return fogPrecipitation;
			case Enums.PrecipitationType.Ash:
				return ashPrecipitation;
			default:
				return null;
		}
	}

	/// <summary>
	/// None and unlisted types leave 0. Non-severe weather divides by 5, so ordinary rain targets
	/// 10000 of its 50000.
	/// </summary>
	private float GetPrecipitationEmissionAmount(Enums.PrecipitationType precipitationType, bool severePrecipitation) {
		float targetPrecipitationEmissionAmount = 0;
		switch (precipitationType) {
			case Enums.PrecipitationType.Rain: targetPrecipitationEmissionAmount = maxRainPrecipitationEmission; break;
			case Enums.PrecipitationType.Hail: targetPrecipitationEmissionAmount = maxHailPrecipitationEmission; break;
			case Enums.PrecipitationType.Sleet: targetPrecipitationEmissionAmount = maxSleetPrecipitationEmission; break;
			case Enums.PrecipitationType.Snow: targetPrecipitationEmissionAmount = maxSnowPrecipitationEmission; break;
			case Enums.PrecipitationType.Fog: targetPrecipitationEmissionAmount = maxFogPrecipitationEmission; break;
			case Enums.PrecipitationType.Ash: targetPrecipitationEmissionAmount = maxAshPrecipitationEmission; break;
		}
		if (!severePrecipitation)
			targetPrecipitationEmissionAmount /= 5;
		return targetPrecipitationEmissionAmount;
	}

	/// <summary>
	/// true resumes paused emitters and false pauses playing ones; the rest are left alone.
	/// </summary>
	public void ResumePausePrecipitationEmission(bool status) {
		for (int x = 0; x < activatedPrecipitationEmitters.Count; x++) {
			if (status && activatedPrecipitationEmitters[x].isPaused)
				activatedPrecipitationEmitters[x].Play();
			else if (!status && activatedPrecipitationEmitters[x].isPlaying)
				activatedPrecipitationEmitters[x].Pause();
		}
	}

	/// <summary>
	/// Only true acts, fading out all precipitation; false does nothing.
	/// </summary>
	public void ForceUpdatePrecipitationEnablement(bool status) {
		if (status)
			ActivateDeactivatePrecipitation(Enums.PrecipitationType.None, false, true);
	}

	/// <summary>
	/// Ends once the current state is no longer RainStorm. The check runs before each 10-45 second
	/// wait, so the strike after a wait fires without checking again.
	/// </summary>
	IEnumerator SimulateThunder() {
		while (true) {
			if (GetCurrentWeatherData().weatherState != Enums.WeatherState.RainStorm)
				yield break;
			yield return new WaitForSeconds(Utils.RandomRangeF(10f, 45f));
			TriggerLightningStrike();
		}
	}

	/// <summary>
	/// Sends deicing trucks when the temperature is at or below 1 and the airport offers deicing.
	/// </summary>
	public void AttemptInvokeSpecialWeatherDependantBehavior() {
		if (AircraftDeicingRequired())
			Singleton<AirportController>.Instance.DeployDeicingTrucks();
	}

	/// <summary>
	/// Ash is handled separately: it sets SevereWeatherInEffect directly and switches ash on or
	/// off. Otherwise, turning on marks severe weather in effect only when IncidentController.OhNo
	/// is true or the call restores a saved state, and only non-restored calls spawn a
	/// SevereWeather incident for the given duration. Turning off is ignored while a volcano
	/// eruption is active.
	/// </summary>
	public void EnableDisableSevereWeather(bool status, Enums.WeatherState weatherState, TimeSpan duration = new TimeSpan(), bool serialized = false) {
		if (weatherState == Enums.WeatherState.Ash) {
			SevereWeatherInEffect = status;
			ActivateDeactivatePrecipitation(status ? Enums.PrecipitationType.Ash : Enums.PrecipitationType.None, true, false);
			return;
		}
		if (status) {
			SevereWeatherInEffect = Singleton<IncidentController>.Instance.OhNo || serialized; // Whether severe weather is a manual change or caused by the incident controller, we want the field to read true
			if (SevereWeatherInEffect)
				if (!serialized)
					Singleton<IncidentController>.Instance.SpawnIncident(Enums.IncidentType.SevereWeather, duration);
		} else
			if (!Singleton<IncidentController>.Instance.IsIncidentActive(Enums.IncidentType.VolcanoEruption))
				SevereWeatherInEffect = false;
	}

	/// <summary>
	/// Any non-negative floor shows the effects; a negative floor hides them.
	/// </summary>
	public void ShowHide(int floor) {
		ShowHideAllWeatherEffects(floor >= 0);
	}

	/// <summary>
	/// Moves emitters along z rather than disabling them: when shown, fog goes to -1 and the others
	/// to -350; when hidden, all go to 1. Both lists are indexed with one counter, which relies on
	/// Awake building them in the same order.
	/// </summary>
	public void ShowHideAllWeatherEffects(bool status) {
		if (status != allWeatherEffectsDisplayed) {
			allWeatherEffectsDisplayed = status;
			for (int x = 0; x < allParticleSystemRenderers.Count; x++) {
				allPrecipitationEmitters[x].transform.position = new Vector3(allPrecipitationEmitters[x].transform.position.x, allPrecipitationEmitters[x].transform.position.y,
					status ? (allParticleSystemRenderers[x].name.Equals("Fog") ? -1 : -350) : 1);
			}
		}
	}

	/// <summary>
	/// Returns the current weather day
	/// </summary>
	public WeatherDay GetCurrentWeatherDay() {
		return climateData.weatherDays[0];
	}

	public WeatherDay GetPreviousWeatherDay() {
		return climateData.previousWeatherDay;
	}

	/// <summary>
	/// Null before launch; GetCurrentWeatherData has no such guard.
	/// </summary>
	public WeatherPrognosis GetCurrentWeather() {
		if (!systemActive)
			return null;
		return climateData.weatherDays[0].weatherList[0];
	}

	public WeatherData GetCurrentWeatherData() {
		return climateData.weatherDays[0].weatherList[0].weatherData;
	}

	/// <summary>
	/// Index 0 is the current day; the index is not range-checked.
	/// </summary>
	public WeatherDay GetWeatherDayByDayIndex(int index) {
		return climateData.weatherDays[index];
	}

	public bool AircraftDeicingRequired() {
		return (CurrentWeatherTemperatureIsNearSubZero && Singleton<AirportController>.Instance.AirportData.deicingServiceEnabled);
	}

	/// <summary>
	/// Updates the stored index only for the array this controller is registered in.
	/// </summary>
	public void SwapIndex(Guid arrayHashCode, int newIndex) {
		if (floorManagerIndex.ArrayID.Equals(arrayHashCode))
			floorManagerIndex.Index = newIndex;
	}

	public bool CanFetchCurrentWeather() {
		return Singleton<AirportController>.Instance.hasSmallWeatherStation || Singleton<AirportController>.Instance.hasLargeWeatherStation;
	}

	public bool CanFetchForecastedWeather() {
		return Singleton<AirportController>.Instance.hasLargeWeatherStation;
	}

	/// <summary>
	/// Severe weather or fog gives 0.5, and a successful precipitation roll gives 0.6. Otherwise
	/// Clear gives 0.85, Rain or Snow 0.9, and any other state 0.8.
	/// </summary>
	private float GetSunLightIntensityByWeatherState(Enums.WeatherState state, bool isPrecipitating, bool isSevere) {
		if (isSevere || state == Enums.WeatherState.Fog)
			return 0.5f;
		if (isPrecipitating)
			return 0.6f;
		return state switch {
			Enums.WeatherState.Clear => 0.85f,
			Enums.WeatherState.Rain => 0.9f,
			Enums.WeatherState.Snow => 0.9f,
			_ => 0.8f
		};
	}

	public bool IsPrecipitationAsh(ParticleSystem precipitation) {
		return ashPrecipitation == precipitation;
	}

	/// <summary>
	/// Copies the current prognosis into the serialized data before handing it out, so saves
	/// capture the active weather. serializedClimateData must already exist.
	/// </summary>
	public SerializedClimateData GetSerializedClimateData() {
		serializedClimateData.SetDataForSerialization(GetCurrentWeather());
		return serializedClimateData;
	}

	/// <summary>
	/// True when nothing usable remains to rebuild from, which makes LaunchGameWorldClimate
	/// generate fresh days.
	/// </summary>
	public bool SerializeClimateDataInvalid() {
		if (serializedClimateData == null || serializedClimateData.weatherQueue == null || serializedClimateData.weatherQueue.Count == 0 || serializedClimateData.currentWeatherPrognosis == null)
			return true;
		return false;
	}

	/// <summary>
	/// Must be called before LaunchGameWorldClimate for a saved queue to be rebuilt.
	/// </summary>
	public void SetSerializedClimateData(SerializedClimateData serializedClimateData) {
		this.serializedClimateData = serializedClimateData;
	}

	/// <summary>
	/// Maps a state to an icon sprite by index. Clear switches to its night icon in the evening or
	/// at night, and unlisted states get the question-mark sprite.
	/// </summary>
	public Sprite GetWeatherIcon(Enums.WeatherState weatherState, Enums.DayState dayState) {
		switch (weatherState) {
			case Enums.WeatherState.Clear:
				if (dayState == Enums.DayState.Evening || dayState == Enums.DayState.Night)
					return DataPlaceholder.Instance.weatherIconSprites[24]; // Clear Night icon
				return DataPlaceholder.Instance.weatherIconSprites[0]; // Clear Day icon
			case Enums.WeatherState.Warm:
				return DataPlaceholder.Instance.weatherIconSprites[14];
			case Enums.WeatherState.Hot:
			case Enums.WeatherState.ExtremelyHot:
				return DataPlaceholder.Instance.weatherIconSprites[15];
			case Enums.WeatherState.Cool:
				return DataPlaceholder.Instance.weatherIconSprites[12];
			case Enums.WeatherState.Cold:
			case Enums.WeatherState.Freezing:
				return DataPlaceholder.Instance.weatherIconSprites[13];
			case Enums.WeatherState.Cloudy:
				return DataPlaceholder.Instance.weatherIconSprites[1];
			case Enums.WeatherState.Fog:
			case Enums.WeatherState.SevereFog:
				return DataPlaceholder.Instance.weatherIconSprites[2];
			case Enums.WeatherState.Rain:
			case Enums.WeatherState.RainStorm:
				return DataPlaceholder.Instance.weatherIconSprites[3];
			case Enums.WeatherState.Hail:
			case Enums.WeatherState.HailStorm:
				return DataPlaceholder.Instance.weatherIconSprites[4];
			case Enums.WeatherState.Sleet:
			case Enums.WeatherState.SleetStorm:
				return DataPlaceholder.Instance.weatherIconSprites[5];
			case Enums.WeatherState.Snow:
			case Enums.WeatherState.SnowStorm:
				return DataPlaceholder.Instance.weatherIconSprites[6];
			case Enums.WeatherState.LightBreeze:
			case Enums.WeatherState.GentleBreeze:
			case Enums.WeatherState.ModerateBreeze:
			case Enums.WeatherState.FreshBreeze:
			case Enums.WeatherState.StrongBreeze:
			case Enums.WeatherState.NearGale:
			case Enums.WeatherState.Gale:
			case Enums.WeatherState.StrongGale:
			case Enums.WeatherState.Storm:
			case Enums.WeatherState.ViolentStorm:
				return DataPlaceholder.Instance.weatherIconSprites[17];
			case Enums.WeatherState.Hurricane:
				return DataPlaceholder.Instance.weatherIconSprites[8];
			case Enums.WeatherState.SevereHurricane:
				return DataPlaceholder.Instance.weatherIconSprites[7];
			case Enums.WeatherState.Blizzard:
				return DataPlaceholder.Instance.weatherIconSprites[10];
			case Enums.WeatherState.Ash:
				return DataPlaceholder.Instance.weatherIconSprites[16];
			default:
				return DataPlaceholderUI.Instance.UIQuestionMark;
		}
	}

	public Sprite GetCurrentWeatherIcon() {
		return GetWeatherIcon(GetCurrentWeatherData().weatherState, Singleton<TimeController>.Instance.GetCurrentDayState());
	}

	/// <summary>
	/// Uses the same temperature bands as GetWeatherState; NaN falls through to the question mark.
	/// </summary>
	public static Sprite GetTemperatureIcon(float temperature) {
		if (temperature <= -15)
			return DataPlaceholder.Instance.weatherIconSprites[22];
		if (temperature > -15 && temperature <= -5)
			return DataPlaceholder.Instance.weatherIconSprites[13];
		if (temperature > -5 && temperature <= 2)
			return DataPlaceholder.Instance.weatherIconSprites[12];
		if (temperature > 2 && temperature <= 20)
			return DataPlaceholder.Instance.weatherIconSprites[14];
		if (temperature > 20 && temperature <= 30)
			return DataPlaceholder.Instance.weatherIconSprites[23];
		if (temperature > 30 && temperature <= 40)
			return DataPlaceholder.Instance.weatherIconSprites[14];
		if (temperature > 40)
			return DataPlaceholder.Instance.weatherIconSprites[15];
		return DataPlaceholderUI.Instance.UIQuestionMark;
	}

	public Sprite GetPrecipitationIcon(float precipitation) {
		return DataPlaceholder.Instance.weatherIconSprites[18];
	}

	public Sprite GetWindIcon(float windSpeed) {
		return DataPlaceholder.Instance.weatherIconSprites[19];
	}

	public Sprite GetHumidityIcon(float humidity) {
		return DataPlaceholder.Instance.weatherIconSprites[20];
	}

	public Sprite GetCludinessIcon(float cloudiness) {
		return DataPlaceholder.Instance.weatherIconSprites[1];
	}

	public Sprite GetPressureIcon(float pressure) {
		return DataPlaceholder.Instance.weatherIconSprites[21];
	}

	/// <summary>
	/// Same bands as GetWeatherState; NaN falls through to N/A.
	/// </summary>
	public static string GetTemperatureString(float temperature) {
		if (temperature <= -15)
			return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.0");
		if (temperature > -15 && temperature <= -5)
			return LocalizationManager.GetLocalizedValue("generic.key.cold");
		if (temperature > -5 && temperature <= 2)
			return LocalizationManager.GetLocalizedValue("generic.key.cool");
		if (temperature > 2 && temperature <= 20)
			return LocalizationManager.GetLocalizedValue("generic.key.average");
		if (temperature > 20 && temperature <= 30)
			return LocalizationManager.GetLocalizedValue("generic.key.warm");
		if (temperature > 30 && temperature <= 40)
			return LocalizationManager.GetLocalizedValue("generic.key.hot");
		if (temperature > 40)
			return LocalizationManager.GetLocalizedValue("generic.key.extremely-hot");
		return "N/A";
	}

	/// <summary>
	/// Bands at 0.2 or less, up to 0.5, up to 0.75, and above; GetWindString uses the same bands
	/// and keys.
	/// </summary>
	public static string GetPrecipitationString(float precipitationChance) {
		if (precipitationChance <= 0.2f)
			return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.1");
		if (precipitationChance > 0.2f && precipitationChance <= 0.5f)
			return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.2");
		if (precipitationChance > 0.5f && precipitationChance <= 0.75f)
			return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.3");
		return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.4");
	}

	public static string GetWindString(float windChance) {
		if (windChance <= 0.2f)
			return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.1");
		if (windChance > 0.2f && windChance <= 0.5f)
			return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.2");
		if (windChance > 0.5f && windChance <= 0.75f)
			return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.3");
		return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.4");
	}

	/// <summary>
	/// Humidity is a 0-1 fraction here, banded at 0.2, 0.5 and 0.75.
	/// </summary>
	public static string GetHumidityString(float humidity) {
		if (humidity <= 0.2f)
			return LocalizationManager.GetLocalizedValue("generic.key.dry");
		if (humidity > 0.2f && humidity <= 0.5f)
			return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.5");
		if (humidity > 0.5f && humidity <= 0.75f)
			return LocalizationManager.GetLocalizedValue("generic.key.humid");
		return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.6");
	}

	public static string GetCloudinessString(float cloudiness) {
		if (cloudiness <= 0.2f)
			return LocalizationManager.GetLocalizedValue("generic.key.clear");
		if (cloudiness > 0.2f && cloudiness <= 0.5f)
			return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.9");
		if (cloudiness > 0.5f && cloudiness <= 0.75f)
			return LocalizationManager.GetLocalizedValue("generic.key.cloudy");
		return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.11");
	}

	/// <summary>
	/// Bands: below 1000, 1000 up to 1050, then 1050 and above.
	/// </summary>
	public static string GetPressureString(float pressure) {
		if (pressure < 1000)
			return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.17");
		if (pressure >= 1000 && pressure < 1050)
			return LocalizationManager.GetLocalizedValue("generic.key.average");
		return LocalizationManager.GetLocalizedValue("WeatherController.cs.key.26");
	}

	/// <summary>
	/// Builds a localized message for the state and decides whether to show it. Severe weather
	/// always passes; otherwise the state's chance is rolled, and states without a case leave
	/// chance at 0 and the message empty. The prefix is inserted at the start and every @ is
	/// replaced with a severity-dependent text. The notification is spawned only when the airport
	/// has a weather station.
	/// </summary>
	private void SendWeatherNotification(WeatherData weather) {
		StringBuilder weatherMessageBuilder = new StringBuilder();
		float chance = 0.0f;
		switch (weather.weatherState) {
			case Enums.WeatherState.Clear:
				weatherMessageBuilder.Append(LocalizationManager.GetLocalizedValue("WeatherController.cs.key.7"));
				chance = 0.25f;
				break;
			case Enums.WeatherState.Warm:
				weatherMessageBuilder.Append(LocalizationManager.GetLocalizedValueVariables("WeatherController.cs.key.8", new string[] { weather.TemperatureString }));
				break;
			case Enums.WeatherState.Cloudy:
				weatherMessageBuilder.Append(LocalizationManager.GetLocalizedValue("WeatherController.cs.key.15"));
				chance = 0.3f;
				break;
			case Enums.WeatherState.Rain:
				weatherMessageBuilder.Append(LocalizationManager.GetLocalizedValue("WeatherController.cs.key.19"));
				chance = 0.3f;
				break;
			case Enums.WeatherState.Hail:
				weatherMessageBuilder.Append(LocalizationManager.GetLocalizedValue("WeatherController.cs.key.21"));
				chance = 0.3f;
				break;
			case Enums.WeatherState.Sleet:
				weatherMessageBuilder.Append(LocalizationManager.GetLocalizedValue("WeatherController.cs.key.23"));
				chance = 0.3f;
				break;
			case Enums.WeatherState.Cold:
				weatherMessageBuilder.Append(LocalizationManager.GetLocalizedValue("WeatherController.cs.key.25") + weather.TemperatureString + ".");
				chance = 0.3f;
				break;
			case Enums.WeatherState.Snow:
				weatherMessageBuilder.Append(LocalizationManager.GetLocalizedValue("WeatherController.cs.key.27"));
				chance = 0.3f;
				break;
			case Enums.WeatherState.LightBreeze:
				weatherMessageBuilder.Append(LocalizationManager.GetLocalizedValueVariables("WeatherController.cs.key.31", new string[] { weather.WindSpeedKnotsString, "" }));
				chance = 0.3f;
				break;
			case Enums.WeatherState.Gale:
				weatherMessageBuilder.Append(LocalizationManager.GetLocalizedValueVariables("WeatherController.cs.key.34", new string[] { weather.WindSpeedKnotsString, "" }));
				break;
			case Enums.WeatherState.Storm:
				weatherMessageBuilder.Append(LocalizationManager.GetLocalizedValueVariables("WeatherController.cs.key.37", new string[] { weather.WindSpeedKnotsString, "" }));
				break;
			case Enums.WeatherState.Fog:
				weatherMessageBuilder.Append(LocalizationManager.GetLocalizedValue("WeatherController.cs.key.43"));
				chance = 0.3f;
				break;
		}
		if (weather.isSevere || Utils.ChanceOccured(chance)) {
			weatherMessageBuilder.Insert(0, LocalizationManager.GetLocalizedValue("WeatherController.cs.key.45"));
			if (!weather.isSevere)
				weatherMessageBuilder.Replace("@", LocalizationManager.GetLocalizedValue("WeatherController.cs.key.47"));
			else
				weatherMessageBuilder.Replace("@", LocalizationManager.GetLocalizedValue("WeatherController.cs.key.49"));
			if (CanFetchCurrentWeather())
				Singleton<NotificationController>.Instance.SpawnNotification(Enums.NotificationType.WeatherChange, default, false, default, weatherMessageBuilder.ToString(), Enums.NotificationOnClickAction.None);
		}
	}

	/// <summary>
	/// Null for any season value outside the four listed.
	/// </summary>
	public Sprite GetCurrentSeasonIcon() {
		return Singleton<TimeController>.Instance.GetCurrentSeason() switch {
			Enums.Season.Winter => DataPlaceholder.Instance.winterSeasonIcon,
			Enums.Season.Spring => DataPlaceholder.Instance.springSeasonIcon,
			Enums.Season.Summer => DataPlaceholder.Instance.summerSeasonIcon,
			Enums.Season.Autumn => DataPlaceholder.Instance.autumnSeasonIcon,
			_ => null,
		};
	}

	/// <summary>
	/// Development toggle: while any weather toggle is on, it flips the chosen precipitation on or
	/// off and pauses automatic cycling. With none on, it stops precipitation and resumes cycling.
	/// </summary>
	public void TogglePrecipitation(Enums.PrecipitationType precipitationType, float precipirationAmount) {
		if (DevelopmentActionDisplayUI.Instance.AnyWeatherToggleEnabled()) {
			ActivateDeactivatePrecipitation(GetParticleSystemByPrecipitationType(precipitationType).isPlaying ? Enums.PrecipitationType.None : precipitationType, false, false);
			cycleWeather = false;
		} else {
			ActivateDeactivatePrecipitation(Enums.PrecipitationType.None, false, false);
			cycleWeather = true;
		}
	}

	/// <summary>
	/// Sets every active emitter directly to amount times 1000, capped at that emitter's full rate:
	/// an amount of 5 gives rain 5000 but snow only 2750 and fog 1000.
	/// </summary>
	public void SetPrecipitationAmount(float precipitationAmount) {
		for (int x = 0; x < activatedPrecipitationEmitters.Count; x++) {
			float maximumPrecipitationForEmitter = 0f;
			if (activatedPrecipitationEmitters[x] == fogPrecipitation)
				maximumPrecipitationForEmitter = maxFogPrecipitationEmission;
			else if (activatedPrecipitationEmitters[x] == rainPrecipitation)
				maximumPrecipitationForEmitter = maxRainPrecipitationEmission;
			else if (activatedPrecipitationEmitters[x] == hailPrecipitation)
				maximumPrecipitationForEmitter = maxHailPrecipitationEmission;
			else if (activatedPrecipitationEmitters[x] == sleetPrecipitation)
				maximumPrecipitationForEmitter = maxSleetPrecipitationEmission;
			else if (activatedPrecipitationEmitters[x] == snowPrecipitation)
				maximumPrecipitationForEmitter = maxSnowPrecipitationEmission;
			else if (activatedPrecipitationEmitters[x] == ashPrecipitation)
				maximumPrecipitationForEmitter = maxAshPrecipitationEmission;
			float emitterPrecipitationAmount = precipitationAmount * 1000;
			if (emitterPrecipitationAmount > maximumPrecipitationForEmitter)
				emitterPrecipitationAmount = maximumPrecipitationForEmitter;
			activatedPrecipitationEmitters[x].SetEmissionRate(emitterPrecipitationAmount);
		}
	}

	/// <summary>
	/// true calms the wind to 0 at angle 0. false requests 40000, which ChangeWindSpeed caps at
	/// 4000, at angle 90.
	/// </summary>
	public void ToggleWind(bool value) {
		StartCoroutine(ChangeWindSpeed(value ? 0 : 40000));
		StartCoroutine(ChangeWindDirection(value ? 0 : 90));
	}

	public void TriggerLightningStrike() {
		Singleton<LightController>.Instance.TriggerLightningStrke(() => { Singleton<AudioController>.Instance.PlayRandomThunderAudioClip(); });
	}

	/// <summary>
	/// Replaces the whole queue with 12 new days, then cycles so a prognosis from the new queue is
	/// activated.
	/// </summary>
	public void RegenerateWeather() {
		GenerateWeatherDays(12, true);
		CycleWeather(true);
	}

	/// <summary>
	/// Overwrites slots 1-3 of the current day with fixed prognoses starting now; the day must
	/// already hold at least four prognoses.
	/// </summary>
	private void GenerateTestWeatherData() {
		climateData.weatherDays[0].weatherList[1] = new WeatherPrognosis();
		climateData.weatherDays[0].weatherList[1].weatherData.temperature = 20;
		climateData.weatherDays[0].weatherList[1].weatherData.WindDirection = 270;
		climateData.weatherDays[0].weatherList[1].weatherData.windSpeed = 10;
		climateData.weatherDays[0].weatherList[1].weatherData.precipitation = 25;
		climateData.weatherDays[0].weatherList[1].weatherData.precipitationChance = 1;
		climateData.weatherDays[0].weatherList[1].StartTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
		climateData.weatherDays[0].weatherList[1].Duration = new TimeSpan(0, 10, 0);
		climateData.weatherDays[0].weatherList[1].EndTime = climateData.weatherDays[0].weatherList[1].StartTime.Add(climateData.weatherDays[0].weatherList[1].Duration);
		climateData.weatherDays[0].weatherList[2] = new WeatherPrognosis();
		climateData.weatherDays[0].weatherList[2].weatherData.temperature = 22;
		climateData.weatherDays[0].weatherList[2].weatherData.WindDirection = 200;
		climateData.weatherDays[0].weatherList[2].weatherData.windSpeed = 5;
		climateData.weatherDays[0].weatherList[2].weatherData.precipitation = 0;
		climateData.weatherDays[0].weatherList[2].weatherData.precipitationChance = 0;
		climateData.weatherDays[0].weatherList[2].StartTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
		climateData.weatherDays[0].weatherList[2].Duration = new TimeSpan(0, 10, 0);
		climateData.weatherDays[0].weatherList[2].EndTime = climateData.weatherDays[0].weatherList[2].StartTime.Add(climateData.weatherDays[0].weatherList[2].Duration);
		climateData.weatherDays[0].weatherList[3] = new WeatherPrognosis();
		climateData.weatherDays[0].weatherList[3].weatherData.temperature = 0;
		climateData.weatherDays[0].weatherList[3].weatherData.WindDirection = 45;
		climateData.weatherDays[0].weatherList[3].weatherData.windSpeed = 25;
		climateData.weatherDays[0].weatherList[3].weatherData.precipitation = 40;
		climateData.weatherDays[0].weatherList[3].weatherData.precipitationChance = 1;
		climateData.weatherDays[0].weatherList[3].StartTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
		climateData.weatherDays[0].weatherList[3].Duration = new TimeSpan(1, 0, 0);
		climateData.weatherDays[0].weatherList[3].EndTime = climateData.weatherDays[0].weatherList[3].StartTime.Add(climateData.weatherDays[0].weatherList[3].Duration);
	}

	/// <summary>
	/// Makes sure the current day has a second slot, regenerating the queue if needed, and fills it
	/// with fixed values for the requested state. It then calls CycleWeather(true), the same step
	/// UpdateWeather takes when a prognosis ends. Severe variants set isSevere, so ActivateWeather
	/// routes them through the incident logic. The prognosis ends after duration, after which
	/// UpdateWeather cycles on.
	/// </summary>
	public void ManualWeatherChange(Enums.WeatherState weatherState, TimeSpan duration) {
		if (climateData.weatherDays.Count == 0 || climateData.weatherDays[0].weatherList.Count < 2)
			RegenerateWeather();
		WeatherData manualWeatherData = new WeatherData();
		switch (weatherState) {
			case Enums.WeatherState.Clear:
				manualWeatherData.temperature = 22;
				manualWeatherData.humidity = 0.5f;
				manualWeatherData.pressure = 1050;
				manualWeatherData.windSpeed = 2.5f;
				manualWeatherData.WindDirection = 0;
				manualWeatherData.precipitation = 0f;
				manualWeatherData.precipitationChance = 0f;
				manualWeatherData.windChance = 0f;
				manualWeatherData.snowChance = 0f;
				manualWeatherData.cloudiness = 0;
				break;
			case Enums.WeatherState.Rain:
			case Enums.WeatherState.RainStorm:
				manualWeatherData.temperature = 22;
				manualWeatherData.humidity = 0.9f;
				manualWeatherData.pressure = 950;
				manualWeatherData.windSpeed = weatherState == Enums.WeatherState.Rain ? 5 : 15;
				manualWeatherData.WindDirection = 270;
				manualWeatherData.precipitation = weatherState == Enums.WeatherState.Rain ? 5 : 25;
				manualWeatherData.precipitationChance = 1f;
				manualWeatherData.windChance = 0.50f;
				manualWeatherData.snowChance = 0;
				manualWeatherData.cloudiness = 1;
				manualWeatherData.isSevere = weatherState == Enums.WeatherState.RainStorm;
				break;
			case Enums.WeatherState.Hail:
			case Enums.WeatherState.HailStorm:
				manualWeatherData.temperature = 5;
				manualWeatherData.humidity = 0.75f;
				manualWeatherData.pressure = 1000;
				manualWeatherData.windSpeed = weatherState == Enums.WeatherState.Hail ? 5 : 15;
				manualWeatherData.WindDirection = 270;
				manualWeatherData.precipitation = weatherState == Enums.WeatherState.Hail ? 5 : 25;
				manualWeatherData.precipitationChance = 1f;
				manualWeatherData.windChance = 0.50f;
				manualWeatherData.snowChance = 0;
				manualWeatherData.cloudiness = 1;
				manualWeatherData.isSevere = weatherState == Enums.WeatherState.HailStorm;
				break;
			case Enums.WeatherState.Sleet:
			case Enums.WeatherState.SleetStorm:
				manualWeatherData.temperature = 2;
				manualWeatherData.humidity = 0.75f;
				manualWeatherData.pressure = 1000;
				manualWeatherData.windSpeed = weatherState == Enums.WeatherState.Sleet ? 5 : 15;
				manualWeatherData.WindDirection = 270;
				manualWeatherData.precipitation = weatherState == Enums.WeatherState.Sleet ? 5 : 25;
				manualWeatherData.precipitationChance = 1f;
				manualWeatherData.windChance = 0.50f;
				manualWeatherData.snowChance = 0.25f;
				manualWeatherData.cloudiness = 1;
				manualWeatherData.isSevere = weatherState == Enums.WeatherState.SleetStorm;
				break;
			case Enums.WeatherState.Snow:
			case Enums.WeatherState.SnowStorm:
			case Enums.WeatherState.Blizzard:
				manualWeatherData.temperature = -5;
				manualWeatherData.humidity = 0.25f;
				manualWeatherData.pressure = 950;
				manualWeatherData.windSpeed = weatherState == Enums.WeatherState.Snow ? 5 : 15;
				manualWeatherData.WindDirection = 270;
				manualWeatherData.precipitation = weatherState == Enums.WeatherState.Snow ? 5 : 25;
				manualWeatherData.precipitationChance = 1;
				manualWeatherData.windChance = 0.25f;
				manualWeatherData.snowChance = 1;
				manualWeatherData.cloudiness = 1;
				manualWeatherData.isSevere = weatherState == Enums.WeatherState.SnowStorm || weatherState == Enums.WeatherState.Blizzard;
				break;
			case Enums.WeatherState.Storm:
			case Enums.WeatherState.Hurricane:
				manualWeatherData.temperature = 7.5f;
				manualWeatherData.humidity = 0.75f;
				manualWeatherData.pressure = 900;
				manualWeatherData.windSpeed = weatherState == Enums.WeatherState.Storm ? 25 : 35;
				manualWeatherData.WindDirection = 270;
				manualWeatherData.precipitation = 15;
				manualWeatherData.precipitationChance = 1f;
				manualWeatherData.windChance = 1;
				manualWeatherData.snowChance = 0.25f;
				manualWeatherData.cloudiness = 1;
				manualWeatherData.isSevere = weatherState == Enums.WeatherState.Hurricane;
				break;
			case Enums.WeatherState.Fog:
			case Enums.WeatherState.SevereFog:
				manualWeatherData.temperature = 10;
				manualWeatherData.humidity = 1;
				manualWeatherData.pressure = 1050;
				manualWeatherData.windSpeed = Utils.RandomRangeF(2.5f, 5);
				manualWeatherData.WindDirection = 270;
				manualWeatherData.precipitation = 2.5f;
				manualWeatherData.precipitationChance = 1f;
				manualWeatherData.windChance = 0.1f;
				manualWeatherData.snowChance = 0;
				manualWeatherData.cloudiness = 0.5f;
				manualWeatherData.isSevere = weatherState == Enums.WeatherState.SevereFog;
				break;
			// Unsupported states leave the weather as it was, apart from any regeneration done
			// above.
			default:
				print("[WEATHER] WARNING: Weather state for manual change not implemented!");
				return;
		}
		WeatherPrognosis weatherPrognosis = new WeatherPrognosis();
		weatherPrognosis.weatherData = manualWeatherData;
		weatherPrognosis.StartTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
		weatherPrognosis.Duration = duration;
		weatherPrognosis.EndTime = weatherPrognosis.StartTime.Add(duration);
		weatherPrognosis.weatherData.weatherState = weatherState;
		climateData.weatherDays[0].weatherList[1] = weatherPrognosis;
		CycleWeather(true);
	}
}
