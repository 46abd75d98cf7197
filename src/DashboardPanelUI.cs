/*
 * Fills the management dashboard with five app panels (email, weather, budget, data and
 * operations) plus a welcome line. InitializePanel looks up every child component by hierarchy
 * path once, guarded by initialLoadPerformed. LoadPanel then subscribes the budget graph to
 * StatisticsRepository if a CIO is hired, and calls UpdatePanel to refresh each panel in turn.
 * HidePanel drops that subscription. The weather and budget panels fall back to a
 * connection-status object and placeholder values when their data is unavailable. Notification
 * containers are reused by matching the notification they already hold, and containers no longer
 * wanted are destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static Enums;
using System;
using System.Globalization;

public class DashboardPanelUI : ManagementPanelUI
{
    /// <summary>
    /// Assigned only inside InitializePanel, so it stays null until this panel has been loaded
    /// once.
    /// </summary>
    public static DashboardPanelUI Instance;

    [Header("--- Dashboard Panel UI ---")]
    TextMeshProUGUI welcomeText;

    TextMeshProUGUI emailStatusText;

    Image currentStateIcon;
    TextMeshProUGUI timeText;
    TextMeshProUGUI dateText;
    TextMeshProUGUI currentTemperatureText;
    TextMeshProUGUI currentStateText;
    TextMeshProUGUI airportNameText;
    GameObject weatherAppConnectionStatus;

    GraphContainerUI budgetGraphContainer;
    GameObject budgetAppConnectionStatus;

    TextMeshProUGUI employeesAtAirportValueText;
    TextMeshProUGUI passengersAtAirportValueText;
    TextMeshProUGUI cargoInConveyorBeltSystemValueText;
    TextMeshProUGUI arrivingAircraftValueText;
    TextMeshProUGUI aircraftAtAirportValueText;
    TextMeshProUGUI departingAircraftValueText;
    TextMeshProUGUI highestGARatingValueText;
    TextMeshProUGUI highestAirlineRatingValueText;
    TextMeshProUGUI highestPassengerRatingValueText;
    TextMeshProUGUI highestSecurityRatingValueText;
    TextMeshProUGUI highestAirportRatingValueText;
    TextMeshProUGUI totalFlightsValueText;
    TextMeshProUGUI totalGAFlightsValueText;
    TextMeshProUGUI totalCommercialFlightsValueText;
    TextMeshProUGUI totalPassengersValueText;
    TextMeshProUGUI totalBaggageValueText;
    TextMeshProUGUI airportWorhtValueText;
    TextMeshProUGUI organizationWorhtValueText;

    Transform operationsDisplayContainerList;
    public GameObject notificationContainerPrefab;

    /// <summary>
    /// Holds the list from the latest UpdateOperationsApp call; both of that method's loops read
    /// it, the second to decide which existing containers are stale.
    /// </summary>
    List<Notification> allNotificationsList;

    #region Load/Unload Panel

    /// <summary>
    /// Runs its lookups only once. Every Find path must match the panel's child hierarchy: a
    /// renamed or moved child makes Find return null, and the chained GetComponent then throws a
    /// NullReferenceException.
    /// </summary>
    public void InitializePanel()
    {
        if (initialLoadPerformed == true)
        {
            return;
        }

        Instance = this;

        welcomeText = transform.Find("WelcomeText").GetComponent<TextMeshProUGUI>();

        #region Email App
        emailStatusText = transform.Find("EmailAppPanel/EmailStatusText").GetComponent<TextMeshProUGUI>();
        // Clicking anywhere on the email panel opens the Email management panel at the inbox
        // overview.
        transform.Find("EmailAppPanel").GetComponent<Button>().onClick.AddListener(() => ManagementPanelController.Instance.DisplayManagementPanel(ManagementPanelType.Email, ManagementSpecificPanelType.InboxOverview));
        #endregion

        #region Weather App
        Transform weatherAppPanel = transform.Find("WeatherAppPanel");
        weatherAppPanel.GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue;
        timeText = weatherAppPanel.Find("TimeText").GetComponent<TextMeshProUGUI>();
        dateText = weatherAppPanel.Find("DateText").GetComponent<TextMeshProUGUI>();
        currentStateIcon = weatherAppPanel.Find("CurrentStateIcon").GetComponent<Image>();
        currentTemperatureText = weatherAppPanel.Find("CurrentTemperatureText").GetComponent<TextMeshProUGUI>();
        currentStateText = weatherAppPanel.Find("CurrentStateText").GetComponent<TextMeshProUGUI>();
        airportNameText = weatherAppPanel.Find("AirportNameText").GetComponent<TextMeshProUGUI>();
        weatherAppConnectionStatus = weatherAppPanel.Find("ConnectionStatus").gameObject;
        #endregion

        #region Budget App
        budgetGraphContainer = transform.Find("BudgetAppPanel/GraphContainerRow").GetComponent<GraphContainerUI>();
        // The container is initialized once here; AttemptLoadBudgetGraph reconfigures this same
        // container on every UpdatePanel.
        budgetGraphContainer.Initialize();
        budgetAppConnectionStatus = transform.Find("BudgetAppPanel/ConnectionStatus").gameObject;
        budgetGraphContainer = budgetGraphContainer.GetComponent<GraphContainerUI>();
        #endregion

        #region Data App
        Transform dataAppPanel = transform.Find("DataAppPanel");
        dataAppPanel.GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
        // Passing true makes GetComponentInChildren include inactive objects, so the value text is
        // found even if it starts disabled.
        employeesAtAirportValueText = dataAppPanel.Find("EmployeesDisplay").GetComponentInChildren<TextMeshProUGUI>(true);
        passengersAtAirportValueText = dataAppPanel.Find("PassengersDisplay").GetComponentInChildren<TextMeshProUGUI>(true);
        cargoInConveyorBeltSystemValueText = dataAppPanel.Find("ConveyorBeltSystemDisplay").GetComponentInChildren<TextMeshProUGUI>(true);
        arrivingAircraftValueText = dataAppPanel.Find("ArrivingAircraftDisplay").GetComponentInChildren<TextMeshProUGUI>(true);
        aircraftAtAirportValueText = dataAppPanel.Find("AircraftAtAirportDisplay").GetComponentInChildren<TextMeshProUGUI>(true);
        departingAircraftValueText = dataAppPanel.Find("DepartingAircraftDisplay").GetComponentInChildren<TextMeshProUGUI>(true);
        Transform statisticsDisplay = dataAppPanel.Find("StatisticsDisplay");
        highestGARatingValueText = statisticsDisplay.Find("HighestGARating/ValueText").GetComponent<TextMeshProUGUI>();
        highestAirlineRatingValueText = statisticsDisplay.Find("HighestAirlineRating/ValueText").GetComponent<TextMeshProUGUI>();
        highestPassengerRatingValueText = statisticsDisplay.Find("HighestPassengerRating/ValueText").GetComponent<TextMeshProUGUI>();
        highestSecurityRatingValueText = statisticsDisplay.Find("HighestSecurityRating/ValueText").GetComponent<TextMeshProUGUI>();
        highestAirportRatingValueText = statisticsDisplay.Find("HighestAirportRating/ValueText").GetComponent<TextMeshProUGUI>();
        totalFlightsValueText = statisticsDisplay.Find("TotalFlights/ValueText").GetComponent<TextMeshProUGUI>();
        totalGAFlightsValueText = statisticsDisplay.Find("TotalGAFlights/ValueText").GetComponent<TextMeshProUGUI>();
        totalCommercialFlightsValueText = statisticsDisplay.Find("TotalCommercialFlights/ValueText").GetComponent<TextMeshProUGUI>();
        totalPassengersValueText = statisticsDisplay.Find("TotalPassengers/ValueText").GetComponent<TextMeshProUGUI>();
        totalBaggageValueText = statisticsDisplay.Find("TotalBaggage/ValueText").GetComponent<TextMeshProUGUI>();
        airportWorhtValueText = statisticsDisplay.Find("AirportWorth/ValueText").GetComponent<TextMeshProUGUI>();
        organizationWorhtValueText = statisticsDisplay.Find("CEOWorth/ValueText").GetComponent<TextMeshProUGUI>();
        #endregion

        #region Operations App
        // Parent for the notification containers; UpdateOperationsApp and
        // GetNotificationContainerByNotification expect every child here to carry a
        // NotificationContainerUI.
        operationsDisplayContainerList = transform.Find("OperationsAppPanel/OperationsDisplay/ContainerList");
        #endregion

        initialLoadPerformed = true;
        return;
    }

    /// <summary>
    /// InitializePanel must run before the subscription and UpdatePanel, because both use fields it
    /// assigns.
    /// </summary>
    public override void LoadPanel()
    {
        base.LoadPanel();
        InitializePanel();
        // Without a CIO the graph gets no subscription, and AttemptLoadBudgetGraph shows the
        // connection-status object instead.
        if(AirportController.Instance.HasHiredEmployeeType(Enums.EmployeeType.CIO) == true)
        {
            StatisticsRepository.Instance.Subscribe(budgetGraphContainer);
        }

        UpdatePanel();
        return;
    }

    public override void HidePanel()
    {
        // Unsubscribes whether or not LoadPanel subscribed the graph on this load.
        StatisticsRepository.Instance.Unsubscribe(budgetGraphContainer);
        base.HidePanel();
    }
    #endregion

    /// <summary>
    /// With a CIO, rebuilds the graph on every call: it clears the old series, sets title, colours,
    /// size, offset and the percentage flag (false), launches the container, hides the status
    /// object, then binds the Expenses and Income series. Without a CIO it shows the status object
    /// and unloads the graph with an empty string.
    /// </summary>
    public void AttemptLoadBudgetGraph()
    {
        if (AirportController.Instance.HasHiredEmployeeType(EmployeeType.CIO) == true)
        {
            budgetGraphContainer.DeleteAllAxisGraphSeries();

            budgetGraphContainer.SetContainerValues(LocalizationManager.GetLocalizedValue("DataPlaceholderAudio.cs.key.5"),
                                                    SingletonNonDestroy<DataPlaceholderColors>.Instance.darkBlue,
                                                    SingletonNonDestroy<DataPlaceholderColors>.Instance.offWhite,
                                                    new Vector2(450f, 600f),
                                                    new Vector2(5f, 0f),
                                                    false,
                                                    5);
            budgetGraphContainer.Launch();

            Utils.AttemptEnableDisableGameObject(budgetAppConnectionStatus, false);
            // Builds the y-axis title from the currency culture. For culture "en-US", RegionInfo
            // gives ISO symbol "USD" and the format gives "$", so the title is "USD($)".
            // RegionInfo throws ArgumentException for a neutral culture name such as "en", so
            // CurrencyCulture must be a specific culture.
            string yAxisTitle = $"{new RegionInfo(GameSettingManager.CurrencyCulture.Name).ISOCurrencySymbol}({GameSettingManager.CurrencyCulture.NumberFormat.CurrencySymbol})";
            budgetGraphContainer.SetAxisGraph(new StatisticType[] { StatisticType.Expenses, StatisticType.Income }, yAxisTitle, LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"));
        }
        else
        {
            Utils.AttemptEnableDisableGameObject(budgetAppConnectionStatus, true);

            budgetGraphContainer.UnloadGraph("");
        }
    }

    /// <summary>
    /// Sets the welcome line, then refreshes each panel; the budget graph is rebuilt last.
    /// </summary>
    public void UpdatePanel()
    {
        // The localized greeting prefix is joined with the player's full name and a trailing "!".
        welcomeText.text = LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.39") + GameDataController.GetUpdatedPlayerSessionProfileData().PlayerFullName + "!";

        UpdateEmailApp();
        UpdateWeatherApp();
        UpdateStatisticsApp();
        UpdateOperationsApp();
        AttemptLoadBudgetGraph();
        return;
    }

    private void UpdateEmailApp()
    {
        int nbrOfUnreadEmails = EmailController.Instance.GetNbrOfUnreadEmails();

        // Any count of zero or below uses the "no unread" text, exactly one uses the singular
        // text, and larger counts are substituted into the plural text (for example, 3 becomes the
        // variable "3").
        if(nbrOfUnreadEmails <= 0)
        {
            emailStatusText.text = LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.41");
        }
        else if(nbrOfUnreadEmails == 1)
        {
            emailStatusText.text = LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.43");
        }
        else
        {
            emailStatusText.text = LocalizationManager.GetLocalizedValueVariables("DashboardPanelUI.cs.key.42", new string[] { nbrOfUnreadEmails.ToString() });
        }
        return;
    }

    private void UpdateWeatherApp()
    {
        // When the weather can't be fetched, every field is overwritten with dashes and the
        // question-mark icon, so values from an earlier update don't linger.
        if(WeatherController.Instance.CanFetchCurrentWeather() == true)
        {
            Utils.AttemptEnableDisableGameObject(weatherAppConnectionStatus, false);
            timeText.text = TimeController.Instance.GetCurrentWorldTime().FormattedTime;
            dateText.text = TimeController.Instance.GetCurrentWorldTime().ToShortDateString();
            currentStateIcon.sprite = WeatherController.Instance.GetCurrentWeatherIcon();
            currentTemperatureText.text = WeatherController.Instance.GetCurrentWeatherData().TemperatureString;
            currentStateText.text = LocalizationManager.GetGenericKeyFromEnum(WeatherController.Instance.GetCurrentWeather().weatherData.weatherState, true);
            // The airport name is shown in upper case.
            airportNameText.text = GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.airportName.ToUpper();
        }
        else
        {
            // Shows the connection-status object over the placeholders.
            Utils.AttemptEnableDisableGameObject(weatherAppConnectionStatus, true);
            timeText.text = "--:--";
            dateText.text = "----------";
            currentStateIcon.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.questionMarkIcon;
            currentTemperatureText.text = "--.--";
            currentStateText.text = "----------";
            airportNameText.text = "----------";
        }
        return;
    }

    private void UpdateStatisticsApp()
    {
        // "N0" formats with the current culture's group separators and no decimals; for example,
        // 12345 shows as "12,345" under en-US.
        employeesAtAirportValueText.text = StatisticsRepository.Instance.NbrHiredEmployees.ToString("N0");
        passengersAtAirportValueText.text = StatisticsRepository.Instance.NbrPassengersAtAirport.ToString("N0");
        cargoInConveyorBeltSystemValueText.text = StatisticsRepository.Instance.NbrBagsInSystem.ToString("N0");
        arrivingAircraftValueText.text = StatisticsRepository.Instance.NbrOfArrivingAircraft.ToString("N0");
        aircraftAtAirportValueText.text = StatisticsRepository.Instance.NbrOfAircraftAtAirport.ToString("N0");
        departingAircraftValueText.text = StatisticsRepository.Instance.NbrOfDepartingAircraft.ToString("N0");
        // Ratings are divided by 100 and formatted with "P0", which multiplies by 100 again and
        // adds the culture's percent sign. So a value of 87 becomes 0.87 and shows as "87%" or "87
        // %", depending on culture. This assumes the repository stores ratings on a 0–100 scale.
        highestGARatingValueText.text = (StatisticsRepository.Instance.GetCurrentStatisticValue(StatisticType.HighestAverageGARating) / 100f).ToString("P0");
        highestAirlineRatingValueText.text = (StatisticsRepository.Instance.GetCurrentStatisticValue(StatisticType.HighestAverageAirlineRating) / 100f).ToString("P0");
        highestPassengerRatingValueText.text = (StatisticsRepository.Instance.GetCurrentStatisticValue(StatisticType.HighestAveragePassengerRating) / 100f).ToString("P0");
        highestSecurityRatingValueText.text = (StatisticsRepository.Instance.GetCurrentStatisticValue(StatisticType.HighestAverageSecurityRating) / 100f).ToString("P0");
        highestAirportRatingValueText.text = (StatisticsRepository.Instance.GetCurrentStatisticValue(StatisticType.HighestAverageAirportRating) / 100f).ToString("P0");
        totalFlightsValueText.text = StatisticsRepository.Instance.GetCurrentStatisticValue(StatisticType.TotalFlightsHandled).ToString("N0");
        totalGAFlightsValueText.text = StatisticsRepository.Instance.GetCurrentStatisticValue(StatisticType.TotalGAFlightsHandled).ToString("N0");
        totalCommercialFlightsValueText.text = StatisticsRepository.Instance.GetCurrentStatisticValue(StatisticType.TotalCommercialFlightsHandled).ToString("N0");
        totalPassengersValueText.text = StatisticsRepository.Instance.GetCurrentStatisticValue(StatisticType.TotalPassengersHandled).ToString("N0");
        totalBaggageValueText.text = StatisticsRepository.Instance.GetCurrentStatisticValue(StatisticType.TotalBaggageHandled).ToString("N0");

        // Organization worth is airport worth times (1 + AverageAirportRating). For example, a
        // worth of 1,000,000 with a rating of 0.8 gives 1,800,000, shown as whole currency units
        // with "C0".
        float totalAirportWorth = BuildingController.Instance.GetTotalAirportWorth();
        airportWorhtValueText.text = Utils.GetCurrencyFormat(totalAirportWorth, "C0");
        organizationWorhtValueText.text = Utils.GetCurrencyFormat(totalAirportWorth + (totalAirportWorth * AirportRatingManager.Instance.AverageAirportRating), "C0");
        return;
    }

    private void UpdateOperationsApp()
    {   
        // The notification list is re-fetched on every update.
        allNotificationsList = NotificationController.Instance.GetNotifications();

        for(int i = 0; i < allNotificationsList.Count; i++)
        {
            // Only indices 0 to 5 are visited, so at most six list entries are considered. Null
            // and world notifications still use up those slots, so fewer than six containers can
            // appear.
            if(i > 5)
            {
                break;
            }

            Notification notification = allNotificationsList[i];

            if(notification == null)
            {
                continue;
            }

            if(notification is WorldNotification)
            {
                continue;
            }

            // Reuses a container already showing this same notification, so repeated updates don't
            // duplicate entries.
            GameObject existingWorldNotificationContainer = GetNotificationContainerByNotification(notification);
            if(existingWorldNotificationContainer == null)
            {
                existingWorldNotificationContainer = Instantiate(notificationContainerPrefab, operationsDisplayContainerList);

                RectTransform rectTransform = existingWorldNotificationContainer.GetComponent<RectTransform>();
                // After parenting, scale is reset to one and the height fixed at 75, while the
                // width comes from the prefab.
                rectTransform.localScale = Vector3.one;

                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 75);

                NotificationContainerUI notificationContainerUI = existingWorldNotificationContainer.GetComponent<NotificationContainerUI>();
                // Initialize runs only for new containers; reused ones just receive fresh values.
                notificationContainerUI.Initialize();
                notificationContainerUI.SetContainerValues(notification, false, true, null, true);
            }
            else
            {
                NotificationContainerUI notificationContainerUI = existingWorldNotificationContainer.GetComponent<NotificationContainerUI>();
                notificationContainerUI.SetContainerValues(notification, false, true, null, true);
            }
            // Enabled on every update, whether the container is new or reused.
            Utils.AttemptEnableDisableGameObject(existingWorldNotificationContainer, true);
        }

        // Containers whose notification is null, removed or outside the first six are destroyed.
        // Destroy takes effect at the end of the frame, so childCount does not change while this
        // loop runs.
        for(int i = 0; i < operationsDisplayContainerList.childCount; i++)
        {
            NotificationContainerUI currentWorldNotificationContainer = operationsDisplayContainerList.GetChild(i).GetComponent<NotificationContainerUI>();
            // IndexOf returns -1 for a notification no longer in the freshly fetched list.
            int notificationIndex = allNotificationsList.IndexOf(currentWorldNotificationContainer.currentNotification);
            if(currentWorldNotificationContainer.currentNotification == null || notificationIndex < 0 || notificationIndex > 5)
            {
                Destroy(operationsDisplayContainerList.GetChild(i).gameObject);
                continue;
            }
        }
        return;
    }

    /// <summary>
    /// Linear search over the container list's children. Containers without a notification are
    /// skipped, and matching is by reference equality. Returns the first matching GameObject, or
    /// null if none matches.
    /// </summary>
    private GameObject GetNotificationContainerByNotification(Notification inputNotification)
    {
        for(int i = 0; i < operationsDisplayContainerList.childCount; i++)
        {
            NotificationContainerUI notificationContainerUI = operationsDisplayContainerList.GetChild(i).GetComponent<NotificationContainerUI>();
            if(notificationContainerUI.currentNotification == null)
            {
                continue;
            }

            if(notificationContainerUI.currentNotification == inputNotification)
            {
                return operationsDisplayContainerList.GetChild(i).gameObject;
            }
        }
        return null;
    }
}
