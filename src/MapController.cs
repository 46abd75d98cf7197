using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Class that represents a script that controls a interactive online "virtual globe", it is done by a plugin in Unity called Online Maps.
/// </summary>
public class MapController : Singleton<MapController>
{
    //Instance variables
    private OnlineMaps map; //main component of the plugin, virtual globe and associated settings
    public bool displayDebug; //boolean to display debug values
    private OnlineMapsMarker marker;
    public Texture2D textureMarkerGreen; //the sprite displayed for the marker
    public Texture2D textureMarkerRed; //the sprite displayed for the marker
    public Texture2D textureMarkerYellow; //the sprite displayed for the marker
    private RectTransform rectTransform;
    /// <summary>
    /// Zoom is valueA - valueB * routeDistance; for example a 5000 route distance gives 6.34367 -
    /// 2.150625 = about 4.19.
    /// </summary>
    [Range(5f, 8f)] public float valueA = 6.34367f; //these two values act as a linear function for adjusting the zoom a values depending on the adjusted rect width of the parent
    [Range(0.00025f, 0.00065f)] public float valueB = 0.000430125f;
    private TextMeshProUGUI loadingTextTransform;

    //Info Box Texts
    public TextMeshProUGUI nearestCityText;
    public TextMeshProUGUI domesticAirportsText;
    public TextMeshProUGUI climateText;
    public TextMeshProUGUI deicingRequirementText;
    public Image tempIcon;
    public TextMeshProUGUI tempText;
    public TextMeshProUGUI precepText;
    public TextMeshProUGUI windText;
    public TextMeshProUGUI humidityText;
    public TextMeshProUGUI cloudinessText;
    public TextMeshProUGUI pressureText;

    //Properties
    private OnlineMaps Map
    {
        get
        {
            if (map == null)
                map = transform.GetComponent<OnlineMaps>();
            return map;
        }
    }

    //Called when program starts
    private void Awake()
    {
        base.Awake();
        rectTransform = transform.GetComponent<RectTransform>();
        // Assumes a child named "LoadingText" with a TextMeshProUGUI component; without it Awake
        // throws.
        loadingTextTransform = transform.Find("LoadingText").GetComponent<TextMeshProUGUI>();
        loadingTextTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the map up for one of three uses; reset clears markers and recenters before the mode is
    /// applied.
    /// </summary>
    public void LoadMap(Enums.MapDisplayType mapDisplayType, Transform parentTransform, Vector2 size, bool reset = true)
    {
        //reset map for new data set
        if (reset)
        {
            ResetMap();
        }
        switch (mapDisplayType)
        {
            case Enums.MapDisplayType.SetAirportLocation:
                // Only this mode hooks map clicks to placing the selection marker.
                OnlineMapsControlBase.instance.OnMapClick = OnMapClick;
                nearestCityText.text = "N/A";
                domesticAirportsText.text = "N/A";
                climateText.text = "N/A";
                deicingRequirementText.text = "N/A";
                tempText.text = "N/A";
                // The placeholder icon uses 0 degrees here, while ResetTextData uses 15.
                tempIcon.sprite = WeatherController.GetTemperatureIcon(0f);
                precepText.text = "N/A";
                windText.text = "N/A";
                humidityText.text = "N/A";
                cloudinessText.text = "N/A";
                pressureText.text = "N/A";
                break;
            case Enums.MapDisplayType.CEOPanel:
                //set parent and rect size
                transform.SetParent(parentTransform);
                // The CEO panel uses a fixed 640x640 map regardless of the size argument.
                rectTransform.sizeDelta = new Vector2(640, 640);
                rectTransform.localPosition = new Vector3(0, -122, 0);
                Airport playerAirport = GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport;
                DisplayPlayerAirportLocation(playerAirport);
                SetTextData(playerAirport.latitude, playerAirport.longitude, true, playerAirport.city, WeatherController.Instance.WeatherStation);
                break;
            case Enums.MapDisplayType.FlightPanel:
                //set parent and rect size
                transform.SetParent(parentTransform);
                rectTransform.sizeDelta = size;
                rectTransform.localPosition = Vector3.zero;
                break;
        }
    }

    private void OnMapClick()
    {
        OnlineMapsControlBase.instance.GetCoords(out double longitude, out double latitude); //grab the current mouse position in coordinates

        StartCoroutine(AnalyzeMarkerPosition(longitude, latitude));
    }

    /// <summary>
    /// Decides land or water from the rendered screen color under the cursor, then places the
    /// marker and fills in the info box.
    /// </summary>
    private IEnumerator AnalyzeMarkerPosition(double longitude, double latitude)
    {
        // ReadPixels needs the frame to be finished rendering, or the map may not yet be drawn
        // into the buffer.
        yield return new WaitForEndOfFrame(); //wait for end of frame to grab texture

        //check for body of water, the ocean is so deep that there probably shouldn't be an airport here
        Texture2D mapTexture = new(Screen.width, Screen.height); //create texture with correct size
        mapTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0); //grab pixels from graphics
        mapTexture.Apply(); //apply changes
        // Pixels at or below 0.2 brightness, taken as deep water, count as invalid sites; the
        // check samples the current mouse position, not the clicked coordinates.
        bool validPosition = Utils.ColorBrightnessAboveThreshold(mapTexture.GetPixel((int)Input.mousePosition.x, (int)Input.mousePosition.y), 0.2f); //check brightness against a threshold
        Destroy(mapTexture); //release the temporary texture

        SetSelectionMarkerPosition(latitude, longitude, validPosition);
        if (displayDebug)
        {
            Debug.Log("Latitude: " + latitude + ", Longitude: " + longitude);
        }

        SetTextData(latitude, longitude, validPosition);
    }

    /// <summary>
    /// Places a map marker to represent the airport location
    /// </summary>
    private void SetSelectionMarkerPosition(double latitude, double longitude, bool positionValid)
    {
        //remove a preexisting marker
        if (marker != null)
        {
            // Only one selection marker exists at a time; the old one is removed before a new one
            // is made.
            OnlineMapsMarkerManager.RemoveItem(marker, true);
            marker = null;
        }
        //apply a new one
        marker = OnlineMapsMarkerManager.CreateItem(longitude, latitude,
            positionValid ? textureMarkerGreen : textureMarkerRed,
            positionValid ? LocalizationManager.GetLocalizedValue("MapController.cs.key.0") : LocalizationManager.GetLocalizedValue("MapController.cs.key.4"));
        marker.scale = 0.75f;

        if (AirportCreationMenuUI.Instance != null)
        {
            AirportCreationMenuUI.Instance.ResetSetAirportLocationContinueButtonColor();
            // The continue button is enabled only for a valid site.
            AirportCreationMenuUI.Instance.SetContinueButtonInteractable(positionValid);
        }
    }

    /// <summary>
    /// Shows info for a site; passing nearestCity or a weather station skips the nearest-one
    /// lookup.
    /// </summary>
    public void SetTextData(double latitude, double longitude, bool positionValid = false, City nearestCity = null, WeatherStation nearestWeatherStation = null)
    {
        if (positionValid)
        {
            //grab nearest city to the lat/long
            if (nearestCity == null)
            {
                nearestCity = TravelController.GetNearestCity(latitude, longitude);
            }

            //set nearest city text
            nearestCityText.text = nearestCity.cityName;

            //set nbr airports in country
            domesticAirportsText.text = TravelController.GetNbrDomesticAirportsInCountry(nearestCity.country).ToString();

            //grab nearest weather station to the lat/long to ensure an updated one
            if (nearestWeatherStation == null)
            {
                nearestWeatherStation = WeatherController.GetNearestWeatherStation(latitude, longitude);
            }
            Enums.Climate climate;

            //check for a climate override first
            if (WeatherController.GetClimateOverrideFromCoordinates(latitude, longitude, out Enums.Climate climateOverride))
            {
                climate = climateOverride;
            }
            else
            {
                climate = nearestWeatherStation.Climate;
            }
            WeatherData weatherData = nearestWeatherStation.yearlyAverageWeather;
            //set climate
            climateText.text = LocalizationManager.GetGenericKeyFromEnum(climate) + (displayDebug ? " (" + nearestWeatherStation.stationName + ")" : "");

            //set deicing frequency
            deicingRequirementText.text = nearestWeatherStation.GetDeicingFrequencyString();

            //set temp
            tempText.text = WeatherController.GetTemperatureString(weatherData.temperature) + (displayDebug ? " (" + weatherData.TemperatureString + ")" : "");
            tempIcon.sprite = WeatherController.GetTemperatureIcon(weatherData.temperature);

            //set precip
            precepText.text = WeatherController.GetPrecipitationString(weatherData.precipitationChance) + (displayDebug ? " (" + weatherData.PrecipitationChanceString + ")" : "");

            //set wind
            windText.text = WeatherController.GetWindString(weatherData.windChance) + (displayDebug ? " (" + weatherData.WindChanceString + ")" : "");

            //set humidity
            humidityText.text = WeatherController.GetHumidityString(weatherData.humidity) + (displayDebug ? " (" + weatherData.HumidityString + ")" : "");

            //set cloudiness
            cloudinessText.text = WeatherController.GetCloudinessString(weatherData.cloudiness) + (displayDebug ? " (" + weatherData.CloudinessString + ")" : "");

            //set pressure
            pressureText.text = WeatherController.GetPressureString(weatherData.pressure) + (displayDebug ? " (" + weatherData.PressureString + ")" : "");
        }
        else
        {
            ResetTextData();
        }

        //play item built or placed audio
        AudioController.Instance.PlayAudio(Enums.AudioClip.ItemBuilt);

        // Uses the field directly, not the Map property, so it relies on map having been set
        // earlier through Map.
        map.Redraw();
    }

    public void ResetTextData()
    {
        nearestCityText.text = "N/A";
        domesticAirportsText.text = "N/A";
        climateText.text = "N/A";
        deicingRequirementText.text = "N/A";
        tempText.text = "N/A";
        tempIcon.sprite = WeatherController.GetTemperatureIcon(15f);
        precepText.text = "N/A";
        windText.text = "N/A";
        humidityText.text = "N/A";
        cloudinessText.text = "N/A";
        pressureText.text = "N/A";
    }

    /// <summary>
    /// Returns true if the marker has been placed by the player, false if not.
    /// </summary>
    public bool MapMarkerExists() => marker != null;

    /// <summary>
    /// Returns the map position of the marker in Vector2 format, this can include 0s that represent that the airport location has not been set yet.
    /// </summary>
    public Vector2 GetAirportLocationMapMarkerPosition() => marker.position;

    /// <summary>
    /// Takes in a Airport object, displays it in the map. This is intended to be used as the current player's airport location.
    /// </summary>
    public void DisplayPlayerAirportLocation(Airport playerAirport)
    {
        //clear preexisting elements
        OnlineMapsDrawingElementManager.RemoveAllItems();
        OnlineMapsMarkerManager.RemoveAllItems();

        // This local marker is not stored in the field, so MapMarkerExists stays false for the
        // player airport.
        OnlineMapsMarker marker = OnlineMapsMarkerManager.CreateItem(playerAirport.longitude, playerAirport.latitude, playerAirport.airportName);
        marker.scale = 0.5f;
        marker.texture = textureMarkerYellow;

        //position map on airport
        Map.SetPositionAndZoom(playerAirport.longitude, playerAirport.latitude, 5f);
        Map.Redraw();
    }

    /// <summary>
    /// Takes in a Route object, displays the two airports in the route and the path between them
    /// </summary>
    public void DisplayFlightRoute(Route flightRoute)
    {
        //clear preexisting elements
        OnlineMapsMarkerManager.RemoveAllItems();

        //mark from airport
        OnlineMapsMarker markerFrom = OnlineMapsMarkerManager.CreateItem(flightRoute.FromAirport.longitude, flightRoute.FromAirport.latitude, flightRoute.FromAirport.airportName);
        markerFrom.scale = 1.5f;
        markerFrom.texture = textureMarkerRed;

        //mark to airport
        OnlineMapsMarker markerTo = OnlineMapsMarkerManager.CreateItem(flightRoute.ToAirport.longitude, flightRoute.ToAirport.latitude, flightRoute.ToAirport.airportName);
        markerTo.scale = 1.5f;
        markerTo.texture = textureMarkerGreen;

        //clear preexisting elements
        OnlineMapsDrawingElementManager.RemoveAllItems();

        //display lines between airports
        OnlineMapsDrawingElementManager.AddItem(new OnlineMapsDrawingLine(new List<Vector2> { markerFrom.position, markerTo.position },
                                                                          DataPlaceholderColors.Instance.airportCEOYellow,
                                                                          2));

        //Set position and zoom depending on the distance
        Vector2 middlePoint = Vector2.Lerp(markerFrom.position, markerTo.position, .5f);
        // Centers on the midpoint of the two marker positions, with the zoom shrinking linearly as
        // the route gets longer.
        Map.SetPositionAndZoom(middlePoint.x, middlePoint.y, valueA - valueB * flightRoute.routeDistance);
    }

    /// <summary>
    /// Clears map data.
    /// </summary>
    public void ResetMap()
    {
        //clear map data
        OnlineMapsMarkerManager.RemoveAllItems();
        // Clears the reference since RemoveAllItems has already destroyed the marker.
        marker = null;
        Map.SetPositionAndZoom(0, 0, 1);
    }
}
