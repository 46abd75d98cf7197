/*
 * Shows current weather and multi-day forecasts on a panel. When the WeatherController denies
 * access to a section, that section shows question-mark icons and "N/A" instead. InitializePanel
 * caches every child icon and text once and leaves the object inactive. ShowHidePanel then drives
 * visibility through a PanelAnimationHandler and refreshes the content through a callback when the
 * panel is shown. UpdatePanel first asks the controller which sections may be fetched and
 * positions an access overlay to match. It then fills the current section from today's and
 * tomorrow's prognoses and the forecast section from daily averages.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets up the in-game weather panel and provides the logic for displaying weather data
/// </summary>
public class WeatherPanelUI : MonoBehaviour, IPanel
{
    /// <summary>
    /// Overlay shown when one or both sections are unavailable. SetAccessDisplay repositions it and
    /// sets its message.
    /// </summary>
    private Transform accessDisplay;

    private Image currentWeatherStateIcon;
    private Image currentWeatherSevereIcon;
    private TextMeshProUGUI currentWeatherStateText;
    private Image currentWeatherTempIcon;
    private TextMeshProUGUI currentWeatherTempText;
    private Image currentWeatherPrecepIcon;
    private TextMeshProUGUI currentWeatherPrecepText;
    private Image currentWeatherWindIcon;
    private TextMeshProUGUI currentWeatherWindText;
    private Image currentWeatherHumidityIcon;
    private TextMeshProUGUI currentWeatherHumidityText;
    private Image currentWeatherPressureIcon;
    private TextMeshProUGUI currentWeatherPressureText;
    /// <summary>
    /// Filled in hierarchy order. UpdatePanel indexes this array with each index of the matching
    /// text array, so it must line up one-to-one with those rows.
    /// </summary>
    private Image[] currentWeatherForecastedStateIcons;
    private TextMeshProUGUI[] currentWeatherForecastedTexts;

    private Image forecastedWeatherStateIcon;
    private Image forecastedWeatherSevereIcon;
    private TextMeshProUGUI forecastedWeatherStateText;
    private Image forecastedWeatherTempIcon;
    private TextMeshProUGUI forecastedWeatherTempText;
    private Image forecastedWeatherPrecepIcon;
    private TextMeshProUGUI forecastedWeatherPrecepText;
    private Image forecastedWeatherWindIcon;
    private TextMeshProUGUI forecastedWeatherWindText;
    private Image forecastedWeatherHumidityIcon;
    private TextMeshProUGUI forecastedWeatherHumidityText;
    private Image forecastedWeatherPressureIcon;
    private TextMeshProUGUI forecastedWeatherPressureText;
    /// <summary>
    /// Same pairing rule as the current-weather rows: the icon at index i belongs to the text at
    /// index i.
    /// </summary>
    private Image[] forecastedWeatherForecastedStateIcons;
    private TextMeshProUGUI[] forecastedWeatherForecastedTexts;

    /// <summary>
    /// Guards ShowHidePanel, so showing an already shown panel or hiding an already hidden one
    /// starts no animation.
    /// </summary>
    public bool IsDisplayed { get; set; }

    private PanelAnimationHandler panelAnimationHandler;

    /// <summary>
    /// Both flags are recomputed at the start of every UpdatePanel. The forecast flag also decides
    /// whether severe markers in the current section may appear.
    /// </summary>
    private bool canUpdateCurrentWeather = false;
    private bool canUpdateForecastedWeather = false;

    /// <summary>
    /// Initializes the panel by setting up its dependencies
    /// </summary>
    public void InitializePanel()
    {
        Transform weatherDisplay = transform.Find("WeatherDisplay");
        accessDisplay = transform.Find("AccessDisplay");

        Transform currentWeatherDisplay = weatherDisplay.Find("CurrentWeather");
        Transform currentWeatherForecastedDisplay = currentWeatherDisplay.Find("ForecastedDisplay").Find("WeatherList");

        Transform forecastedWeatherDisplay = weatherDisplay.Find("ForecastedWeather");
        Transform forecastedWeatherForecastedDisplay = forecastedWeatherDisplay.Find("ForecastedDisplay").Find("WeatherList");

        // The forecast section's background uses the shared dark blue at 90% opacity.
        weatherDisplay.Find("ForecastedWeather").Find("Background").GetComponent<Image>().color = Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.darkBlue, 0.9f);

        currentWeatherStateIcon = currentWeatherDisplay.Find("StateIcon").GetComponent<Image>();
        currentWeatherSevereIcon = currentWeatherStateIcon.transform.Find("SevereIcon").GetComponent<Image>();
        currentWeatherStateText = currentWeatherDisplay.Find("StateText").GetComponent<TextMeshProUGUI>();

        currentWeatherTempIcon = currentWeatherDisplay.Find("TempIcon").GetComponent<Image>();
        currentWeatherTempText = currentWeatherDisplay.Find("TempText").GetComponent<TextMeshProUGUI>();
        
        currentWeatherPrecepIcon = currentWeatherDisplay.Find("PrecepIcon").GetComponent<Image>();
        currentWeatherPrecepText = currentWeatherDisplay.Find("PrecepText").GetComponent<TextMeshProUGUI>();
        
        currentWeatherWindIcon = currentWeatherDisplay.Find("WindIcon").GetComponent<Image>();
        currentWeatherWindText = currentWeatherDisplay.Find("WindText").GetComponent<TextMeshProUGUI>();
        
        currentWeatherHumidityIcon = currentWeatherDisplay.Find("HumidityIcon").GetComponent<Image>();
        currentWeatherHumidityText = currentWeatherDisplay.Find("HumidityText").GetComponent<TextMeshProUGUI>();
        
        currentWeatherPressureIcon = currentWeatherDisplay.Find("PressureIcon").GetComponent<Image>();
        currentWeatherPressureText = currentWeatherDisplay.Find("PressureText").GetComponent<TextMeshProUGUI>();

        currentWeatherForecastedStateIcons = currentWeatherForecastedDisplay.GetComponentsInChildren<Image>();
        // The text lookup includes inactive children, and both loops run to this array's length,
        // so every row counted here needs a matching icon in the array above.
        currentWeatherForecastedTexts = currentWeatherForecastedDisplay.GetComponentsInChildren<TextMeshProUGUI>(true);

        forecastedWeatherStateIcon = forecastedWeatherDisplay.Find("StateIcon").GetComponent<Image>();
        forecastedWeatherSevereIcon = forecastedWeatherStateIcon.transform.Find("SevereIcon").GetComponent<Image>();
        forecastedWeatherStateText = forecastedWeatherDisplay.Find("StateText").GetComponent<TextMeshProUGUI>();
        
        forecastedWeatherTempIcon = forecastedWeatherDisplay.Find("TempIcon").GetComponent<Image>();
        forecastedWeatherTempText = forecastedWeatherDisplay.Find("TempText").GetComponent<TextMeshProUGUI>();

        forecastedWeatherPrecepIcon = forecastedWeatherDisplay.Find("PrecepIcon").GetComponent<Image>();
        forecastedWeatherPrecepText = forecastedWeatherDisplay.Find("PrecepText").GetComponent<TextMeshProUGUI>();

        forecastedWeatherWindIcon = forecastedWeatherDisplay.Find("WindIcon").GetComponent<Image>();
        forecastedWeatherWindText = forecastedWeatherDisplay.Find("WindText").GetComponent<TextMeshProUGUI>();

        forecastedWeatherHumidityIcon = forecastedWeatherDisplay.Find("HumidityIcon").GetComponent<Image>();
        forecastedWeatherHumidityText = forecastedWeatherDisplay.Find("HumidityText").GetComponent<TextMeshProUGUI>();

        forecastedWeatherPressureIcon = forecastedWeatherDisplay.Find("PressureIcon").GetComponent<Image>();
        forecastedWeatherPressureText = forecastedWeatherDisplay.Find("PressureText").GetComponent<TextMeshProUGUI>();

        forecastedWeatherForecastedStateIcons = forecastedWeatherForecastedDisplay.GetComponentsInChildren<Image>();
        forecastedWeatherForecastedTexts = forecastedWeatherForecastedDisplay.GetComponentsInChildren<TextMeshProUGUI>(true);

        panelAnimationHandler = transform.GetComponent<PanelAnimationHandler>();

        // The panel starts inactive, and IsDisplayed keeps its default false value to match.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows or hides the currently active in-game panel.
    /// </summary>
    /// <param name="status">True for show. False for hide.</param>
    public void ShowHidePanel(bool status)
    {
        if (status && !IsDisplayed)
        {
            IsDisplayed = true;
            // UpdatePanelImmediately is passed as the callback, so showing the panel refreshes its
            // content. Hiding passes null and leaves the content as it is.
            panelAnimationHandler.EnableDisableAnimation(true, UpdatePanelImmediately);
        }

        else if (!status && IsDisplayed)
        {
            IsDisplayed = false;
            panelAnimationHandler.EnableDisableAnimation(false, null);
        }
    }

    /// <summary>
    /// Matches the callback signature that the animation handler expects. The flag is ignored, and
    /// every call does a full refresh.
    /// </summary>
    private void UpdatePanelImmediately(bool status)
    {
        UpdatePanel();
    }

    /// <summary>
    /// Updates the panel by displaying the current and forecasted weather information
    /// </summary>
    public void UpdatePanel()
    {
        // Check for access

        canUpdateCurrentWeather = Singleton<WeatherController>.Instance.CanFetchCurrentWeather();
        // Both flags are read before any drawing, so the overlay and both sections agree for this
        // refresh.
        canUpdateForecastedWeather = Singleton<WeatherController>.Instance.CanFetchForecastedWeather();
        SetAccessDisplay(canUpdateCurrentWeather, canUpdateForecastedWeather);

        // Update current weather info

        if (canUpdateCurrentWeather)
        {
            ///
            /// Current weather info
            ///

            WeatherData currentWeatherData = Singleton<WeatherController>.Instance.GetCurrentWeatherData();

            // A null reading leaves the previous current values on screen, but the day rows below
            // are still refreshed.
            if (currentWeatherData != null)
            {
                currentWeatherStateIcon.sprite = Singleton<WeatherController>.Instance.GetWeatherIcon(currentWeatherData.weatherState, Singleton<TimeController>.Instance.GetCurrentDayState());
                // The severe marker on the current reading also needs forecast access, so with
                // current access alone it stays hidden.
                Utils.AttemptEnableDisableGameObject(currentWeatherSevereIcon.gameObject, canUpdateForecastedWeather && currentWeatherData.isSevere);
                currentWeatherStateText.text = LocalizationManager.GetGenericKeyFromEnum(currentWeatherData.weatherState);

                currentWeatherTempIcon.sprite = WeatherController.GetTemperatureIcon(currentWeatherData.temperature);
                currentWeatherTempText.text = currentWeatherData.TemperatureString;

                currentWeatherPrecepIcon.sprite = Singleton<WeatherController>.Instance.GetPrecipitationIcon(currentWeatherData.precipitation);
                currentWeatherPrecepText.text = currentWeatherData.PrecipitationAmountString + " (" + currentWeatherData.PrecipitationChanceString + ")";

                currentWeatherWindIcon.sprite = Singleton<WeatherController>.Instance.GetWindIcon(currentWeatherData.windSpeed);
                currentWeatherWindText.text = currentWeatherData.WindSpeedKnotsString + " (" + currentWeatherData.WindDirectionString + ")";

                currentWeatherHumidityIcon.sprite = Singleton<WeatherController>.Instance.GetHumidityIcon(currentWeatherData.humidity);
                currentWeatherHumidityText.text = currentWeatherData.HumidityString;

                currentWeatherPressureIcon.sprite = Singleton<WeatherController>.Instance.GetPressureIcon(currentWeatherData.pressure);
                currentWeatherPressureText.text = currentWeatherData.PressureString;
            }

            ///
            /// Current weather day forecast info
            ///

            WeatherDay currentWeatherDay = Singleton<WeatherController>.Instance.GetCurrentWeatherDay();
            int tomorrowIndex = 0;

            // Row i shows today's entry i + 1, so today's entry 0 is never listed. With four
            // entries today and five rows, rows 0 to 2 show today's entries 1 to 3. Row 3 finds
            // that i + 1 = 4 reaches the count, so it shows tomorrow's entry 0. Row 4 then shows
            // tomorrow's entry 1.
            for (int i = 0; i < currentWeatherForecastedTexts.Length; i++)
            {
                System.DateTime time;
                string displayedTime;

                // Once today's entries are used up, the rest come from day index 1 in order. After
                // the first switch every remaining row keeps reading tomorrow's entries in
                // sequence.
                if (tomorrowIndex > 0 || i + 1 >= currentWeatherDay.weatherList.Count)
                {
                    currentWeatherDay = Singleton<WeatherController>.Instance.GetWeatherDayByDayIndex(1);
                    // Tomorrow's list must hold at least as many entries as the rows left after
                    // today's entries run out, because tomorrowIndex grows by one per remaining
                    // row.
                    currentWeatherData = currentWeatherDay.weatherList[tomorrowIndex].weatherData;

                    time = currentWeatherDay.weatherList[tomorrowIndex].StartTime;
                    displayedTime = Utils.GetTimeBasedOnUnitSystem(time, GameSettingManager.AmPM);

                    tomorrowIndex++;
                }

                else
                {
                    currentWeatherData = currentWeatherDay.weatherList[i + 1].weatherData;

                    time = currentWeatherDay.weatherList[i + 1].StartTime;
                    displayedTime = Utils.GetTimeBasedOnUnitSystem(time, GameSettingManager.AmPM);
                }

                // The icon uses the slot's own state and picks its day or night variant from the
                // slot's time.
                currentWeatherForecastedStateIcons[i].sprite = Singleton<WeatherController>.Instance.GetWeatherIcon(currentWeatherData.weatherState, Singleton<TimeController>.Instance.GetDayStateAtTime(time));
                Utils.AttemptEnableDisableGameObject(currentWeatherForecastedStateIcons[i].transform.Find("SevereIcon"), canUpdateForecastedWeather && currentWeatherData.isSevere);
                // The row uses rich text: a bold time label, then temperature, wind and
                // precipitation separated by bold dashes, in the form "<b>TIME:</b> TEMP <b>-</b>
                // WIND <b>-</b> AMOUNT (CHANCE)".
                currentWeatherForecastedTexts[i].text = "<b>" + displayedTime + ":</b> " + currentWeatherData.TemperatureString + " <b>-</b> " + currentWeatherData.WindSpeedKnotsString + " <b>-</b> " + currentWeatherData.PrecipitationAmountString + " (" + currentWeatherData.PrecipitationChanceString + ")";
            }
        }

        else
        {
            // Without current access, every field of the current section, including each day row,
            // gets the question-mark icon and N/A, and all its severe markers are hidden, so no
            // older data stays visible.
            Sprite icon = SingletonNonDestroy<DataPlaceholderUI>.Instance.UIQuestionMark;
            currentWeatherStateIcon.sprite = icon;
            Utils.AttemptEnableDisableGameObject(currentWeatherSevereIcon.gameObject, false);
            currentWeatherStateText.text = "N/A";

            currentWeatherTempIcon.sprite = icon;
            currentWeatherTempText.text = "N/A";

            currentWeatherPrecepIcon.sprite = icon;
            currentWeatherPrecepText.text = "N/A";

            currentWeatherWindIcon.sprite = icon;
            currentWeatherWindText.text = "N/A";

            currentWeatherHumidityIcon.sprite = icon;
            currentWeatherHumidityText.text = "N/A";

            currentWeatherPressureIcon.sprite = icon;
            currentWeatherPressureText.text = "N/A";

            for (int i = 0; i < currentWeatherForecastedTexts.Length; i++)
            {
                currentWeatherForecastedStateIcons[i].sprite = icon;
                Utils.AttemptEnableDisableGameObject(currentWeatherForecastedStateIcons[i].transform.Find("SevereIcon"), false);
                currentWeatherForecastedTexts[i].text = "N/A";
            }
        }

        // Update forecasted weather info

        if (canUpdateForecastedWeather)
        {
            ///
            /// Forecasted weather info primary display
            ///

            WeatherData forecastedWeatherData = Singleton<WeatherController>.Instance.GetWeatherDayByDayIndex(1).averageWeatherDayData;

            // The main forecast shows the daily average for day index 1. A null average leaves the
            // previous values in place, while the rows below still update.
            if (forecastedWeatherData != null)
            {
                // Daily averages have no time of day, so this icon and the row icons below use the
                // noon variant.
                forecastedWeatherStateIcon.sprite = Singleton<WeatherController>.Instance.GetWeatherIcon(forecastedWeatherData.weatherState, Enums.DayState.Noon);
                // Inside this branch the access flag is already true, so the marker follows
                // isSevere alone.
                Utils.AttemptEnableDisableGameObject(forecastedWeatherSevereIcon.gameObject, canUpdateForecastedWeather && forecastedWeatherData.isSevere);
                forecastedWeatherStateText.text = LocalizationManager.GetGenericKeyFromEnum(forecastedWeatherData.weatherState);

                forecastedWeatherTempIcon.sprite = WeatherController.GetTemperatureIcon(forecastedWeatherData.temperature);
                forecastedWeatherTempText.text = forecastedWeatherData.TemperatureString;

                forecastedWeatherPrecepIcon.sprite = Singleton<WeatherController>.Instance.GetPrecipitationIcon(forecastedWeatherData.precipitation);
                forecastedWeatherPrecepText.text = forecastedWeatherData.PrecipitationAmountString + " (" + forecastedWeatherData.PrecipitationChanceString + ")";

                forecastedWeatherWindIcon.sprite = Singleton<WeatherController>.Instance.GetWindIcon(forecastedWeatherData.windSpeed);
                forecastedWeatherWindText.text = forecastedWeatherData.WindSpeedKnotsString + " (" + forecastedWeatherData.WindDirectionString + ")";

                forecastedWeatherHumidityIcon.sprite = Singleton<WeatherController>.Instance.GetHumidityIcon(forecastedWeatherData.humidity);
                forecastedWeatherHumidityText.text = forecastedWeatherData.HumidityString;

                forecastedWeatherPressureIcon.sprite = Singleton<WeatherController>.Instance.GetPressureIcon(forecastedWeatherData.pressure);
                forecastedWeatherPressureText.text = forecastedWeatherData.PressureString;
            }

            ///
            /// Forecasted weather info secondary display
            ///

            for (int i = 0; i < forecastedWeatherForecastedTexts.Length; i++)
            {
                // Row i shows day index i + 2. With three rows, for example, day indexes 2, 3 and
                // 4 are listed after the main forecast's day 1.
                WeatherDay weatherDay = Singleton<WeatherController>.Instance.GetWeatherDayByDayIndex(i + 2);
                // Only the first prognosis is read, and only for its date in the weekday label.
                // The displayed values come from the day average.
                WeatherPrognosis weatherPrognosis = weatherDay.weatherList[0];
                forecastedWeatherData = weatherDay.averageWeatherDayData;

                forecastedWeatherForecastedStateIcons[i].sprite = Singleton<WeatherController>.Instance.GetWeatherIcon(forecastedWeatherData.weatherState, Enums.DayState.Noon);
                Utils.AttemptEnableDisableGameObject(forecastedWeatherForecastedStateIcons[i].transform.Find("SevereIcon"), canUpdateForecastedWeather && forecastedWeatherData.isSevere);
                // The label is the weekday name cut by SafeSubstring(0, 3) and upper-cased, so
                // DayOfWeek.Friday shows as FRI.
                forecastedWeatherForecastedTexts[i].text = "<b>" + weatherPrognosis.StartTime.DayOfWeek.ToString().SafeSubstring(0, 3).ToUpper() + ":</b> " + forecastedWeatherData.TemperatureString + " <b>-</b> " + forecastedWeatherData.WindSpeedKnotsString + " <b>-</b> " + forecastedWeatherData.PrecipitationAmountString + " (" + forecastedWeatherData.PrecipitationChanceString + ")";
            }
        }

        else
        {
            // Without forecast access, the forecast section and each of its rows get the
            // question-mark icon and N/A, with all severe markers hidden.
            Sprite icon = SingletonNonDestroy<DataPlaceholderUI>.Instance.UIQuestionMark;
            forecastedWeatherStateIcon.sprite = icon;
            Utils.AttemptEnableDisableGameObject(forecastedWeatherSevereIcon.gameObject, false);
            forecastedWeatherStateText.text = "N/A";

            forecastedWeatherTempIcon.sprite = icon;
            forecastedWeatherTempText.text = "N/A";

            forecastedWeatherPrecepIcon.sprite = icon;
            forecastedWeatherPrecepText.text = "N/A";

            forecastedWeatherWindIcon.sprite = icon;
            forecastedWeatherWindText.text = "N/A";

            forecastedWeatherHumidityIcon.sprite = icon;
            forecastedWeatherHumidityText.text = "N/A";

            forecastedWeatherPressureIcon.sprite = icon;
            forecastedWeatherPressureText.text = "N/A";

            for (int i = 0; i < forecastedWeatherForecastedTexts.Length; i++)
            {
                forecastedWeatherForecastedStateIcons[i].sprite = icon;
                Utils.AttemptEnableDisableGameObject(forecastedWeatherForecastedStateIcons[i].transform.Find("SevereIcon"), false);
                forecastedWeatherForecastedTexts[i].text = "N/A";
            }
        }
    }

    /// <summary>
    /// Shows the overlay when either section is denied and hides it only when both are allowed. The
    /// layout and message depend only on the current-weather flag. When current access is denied,
    /// with or without forecast access, the overlay uses insets of 0, 0, 0 and 80 from left, top,
    /// right and bottom and shows the access-display text. When only forecasts are denied, it uses
    /// insets of 505, 10, 10 and 90 and shows the other message.
    /// </summary>
    private void SetAccessDisplay(bool canUpdateCurrentWeather, bool canUpdateForecastedWeather)
    {
        if (!canUpdateCurrentWeather || !canUpdateForecastedWeather)
        {
            RectTransform rectTransform = accessDisplay.GetComponent<RectTransform>();
            TextMeshProUGUI text = accessDisplay.Find("Text").GetComponent<TextMeshProUGUI>();

            rectTransform.SetLeft(!canUpdateCurrentWeather ? 0 : 505);
            rectTransform.SetTop(!canUpdateCurrentWeather ? 0 : 10);
            rectTransform.SetRight(!canUpdateCurrentWeather ? 0 : 10);
            rectTransform.SetBottom(!canUpdateCurrentWeather ? 80 : 90);

            text.text = !canUpdateCurrentWeather ? LocalizationManager.GetLocalizedValue("UI-weather-panel.key.access-display") : LocalizationManager.GetLocalizedValue("WeatherPanelUI.cs.key.0");

            Utils.AttemptEnableDisableGameObject(accessDisplay.gameObject, true);
        }

        else
        {
            Utils.AttemptEnableDisableGameObject(accessDisplay.gameObject, false);
        }
    }
}
