/*
 * Shows one category of statistic graphs in a scrolling list, drawing GraphContainerUI objects
 * from a pool. InitializePanel runs once to clear design-time children and build the pool.
 * LoadPanel records whether the commercial license project is complete. DisplayData returns any
 * shown containers to the pool and dispatches to a per-category method. Each category method first
 * calls CanLoadPanel, which switches between an access display and the graph list depending on
 * whether a CIO is hired. It then calls GenerateContainer once per graph, passing a title,
 * statistic series, and axis titles. A completed commercial license adds series or whole graphs in
 * the aircraft and incident views.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Enums;

public class DataPanelUI : ManagementPanelUI
{
    [Header("--- Data Panel UI ---")]
    
    Transform graphList;
    Transform accessDisplay;
    /// <summary>
    /// Containers currently shown, tracked so DestroyContainers can hand each one back to the pool.
    /// </summary>
    readonly List<GraphContainerUI> spawnedGraphContainers = new List<GraphContainerUI>();
    public GameObject graphContainerPrefab;

    /// <summary>
    /// Created once in InitializePanel, with graphList as the parent for pooled containers.
    /// </summary>
    PoolHandler<GraphContainerUI> pool;

    /// <summary>
    /// Cached by LoadPanel only; DisplayData does not refresh it, so it reflects the license status
    /// at the last LoadPanel.
    /// </summary>
    bool commercialLicenseComplete = false;
    /// <summary>
    /// Reused by DisplayAircraftData for each graph's series set; a new array is assigned every
    /// time rather than mutated, so arrays already passed to earlier graphs keep their contents.
    /// </summary>
    StatisticType[] statisticGraphsToSpawn = new StatisticType[] { };

    #region Initialization/Loading/Unloading
    public void InitializePanel()
    {
        if (initialLoadPerformed == true)
        {
            return;
        }

        #region Graph Container
        graphList = transform.Find("GraphDisplay/ScrollView/GraphList");
        accessDisplay = transform.Find("AccessDisplay");

        // Removes children placed in the scene before the pool starts filling graphList. Destroy
        // is deferred to the end of the frame.
        for (int i = 0; i < graphList.childCount; i++)
        {
            Destroy(graphList.GetChild(i).gameObject);
        }

        pool = new PoolHandler<GraphContainerUI>(graphContainerPrefab, graphList, 6, false, 6, null);
        DestroyContainers();
        #endregion

        initialLoadPerformed = true;
        return;
    }

    public override void LoadPanel()
    {
        base.LoadPanel();
        InitializePanel();

        // Reading this on every load lets the aircraft and incident views pick up a newly
        // completed license.
        commercialLicenseComplete = ProgressionManager.Instance.GetProjectCompletionStatus(SpecificProjectType.CommercialLicense);
        return;
    }
    #endregion

    /// <summary>
    /// Calls base.LoadPanel, not this class's LoadPanel, so neither InitializePanel nor the license
    /// refresh runs here. LoadPanel must have run first, or pool and graphList are still null.
    /// Containers are returned before the switch, so an unknown data type leaves the list empty.
    /// </summary>
    public void DisplayData(StatisticDataType dataType)
    {
        base.LoadPanel();
        DestroyContainers();
        switch (dataType)
        {
            case StatisticDataType.Aircraft:

                DisplayAircraftData();
                break;
            case StatisticDataType.Passenger:

                DisplayPassengerData();
                break;
            case StatisticDataType.Employee:

                DisplayStaffData();
                break;
            case StatisticDataType.ConveyorBeltSystem:

                DisplayConveyorBeltSystemData();
                break;
            case StatisticDataType.Vehicle:

                DisplayVehiclesData();
                break;
            case StatisticDataType.Economy:

                DisplayEconomyData();
                break;
            case StatisticDataType.Incident:

                DisplayIncidentData();
                break;
            default:
                break;
        }
        return;
    }

    void DisplayAircraftData()
    {
        // Nothing is generated without a CIO; CanLoadPanel has already swapped in the access
        // display.
        if (CanLoadPanel() == true)
        {
            // Without the license only the GA flights series is drawn; with it, the all-flights,
            // GA and commercial series share one graph.
            if (commercialLicenseComplete == false)
            {
                statisticGraphsToSpawn = new StatisticType[] 
                { 
                StatisticType.GAFlightsHandling 
                };
            }
            else
            {
                statisticGraphsToSpawn = new StatisticType[]
                {
                    StatisticType.FlightsHandling,
                    StatisticType.GAFlightsHandling,
                    StatisticType.CommercialFlightsHandling 
                };
            }
            GenerateContainer(LocalizationManager.GetLocalizedValue("flight-planner-panel.key.active-flights-hover-header"), 
                              statisticGraphsToSpawn, 
                              LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.0"), 
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"));


            // Three small-aircraft series without the license. With it, nine series: arriving, at
            // airport and departing for each of small, medium and large aircraft.
            if (commercialLicenseComplete == false)
            {
                statisticGraphsToSpawn = new StatisticType[] 
                { 
                    StatisticType.SmallAircraftArriving,
                    StatisticType.SmallAircraftAtAirport,
                    StatisticType.SmallAircraftDeparting
                };
            }
            else
            {
                statisticGraphsToSpawn = new StatisticType[]
                {
                    StatisticType.SmallAircraftArriving,
                    StatisticType.SmallAircraftAtAirport,
                    StatisticType.SmallAircraftDeparting,
                    StatisticType.MediumAircraftArriving,
                    StatisticType.MediumAircraftAtAirport,
                    StatisticType.MediumAircraftDeparting,
                    StatisticType.LargeAircraftArriving,
                    StatisticType.LargeAircraftAtAirport,
                    StatisticType.LargeAircraftDeparting
                };
            }
            GenerateContainer(LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.1"),
                              statisticGraphsToSpawn,
                              LocalizationManager.GetLocalizedValue("MainMenuWorldEnvironmentController.cs.key.2"),
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"));
            

            if (commercialLicenseComplete == false)
            {
                statisticGraphsToSpawn = new StatisticType[]
                {
                    StatisticType.CurrentGARating,
                    StatisticType.AverageGARating
                };
            }
            else
            {
                statisticGraphsToSpawn = new StatisticType[]
                {
                    StatisticType.CurrentGARating,
                    StatisticType.AverageGARating,
                    StatisticType.CurrentAirlineRating,
                    StatisticType.AverageAirlineRating
                };
            }
            // The rating graph passes percentage as true, unlike the two count graphs above it.
            GenerateContainer(LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.2"),
                              statisticGraphsToSpawn,
                              LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.3"),
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"),
                              true);
        }
        return;
    }

    void DisplayPassengerData()
    {
        if (CanLoadPanel() == true)
        {
            // Two graphs: passengers at the airport, then current and average passenger rating as
            // a percentage graph.
            GenerateContainer(LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.4"),
                              new StatisticType[] { StatisticType.PassengersAtAirport },
                              LocalizationManager.GetLocalizedValue("generic.key.passengers"),
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"));

            GenerateContainer(LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.8"),
                              new StatisticType[] 
                              {
                                  StatisticType.CurrentPassengerRating, 
                                  StatisticType.AveragePassengerRating 
                              },
                              LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.3"),
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"),
                              true);
        }
        return;
    }

    void DisplayStaffData()
    {
        if (CanLoadPanel() == true)
        {
            // Three single-series graphs: employees at the airport, available job tasks, and
            // average productivity.
            GenerateContainer(LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.9"),
                              new StatisticType[] { StatisticType.EmployeesAtAirport },
                              LocalizationManager.GetLocalizedValue("generic.key.employees"),
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"));

            GenerateContainer(LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.10"),
                              new StatisticType[] { StatisticType.AvailableEmployeeJobTasks },
                              LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.11"),
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"));

            GenerateContainer(LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.13"),
                              new StatisticType[] { StatisticType.AverageEmployeeProductivity },
                              LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.14"),
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"));
        }
        return;
    }

    void DisplayConveyorBeltSystemData()
    {
        if (CanLoadPanel() == true)
        {
            // A single graph of the baggage count in the conveyor belt system.
            GenerateContainer(LocalizationManager.GetLocalizedValue("StatisticsRepository.cs.key.6"),
                              new StatisticType[] { StatisticType.BaggageInConveyorBeltSystem },
                              LocalizationManager.GetLocalizedValue("generic.key.baggage"),
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"));
        }
        return;
    }

    void DisplayVehiclesData()
    {
        if (CanLoadPanel() == true)
        {
            // Two graphs: vehicles at the airport and available vehicle job tasks.
            GenerateContainer(LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.17"),
                              new StatisticType[] { StatisticType.VehiclesAtAirport },
                              LocalizationManager.GetLocalizedValue("generic.key.vehicles"),
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"));

            GenerateContainer(LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.19"),
                              new StatisticType[] { StatisticType.AvailableVehicleJobTasks },
                              LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.11"),
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"));
        }
        return;
    }

    void DisplayIncidentData()
    {
        if (CanLoadPanel() == true)
        {
            // Only the other-incidents graph is unconditional, so this view shows one graph
            // without the license and three with it (ATC incidents and security rating added).
            if (commercialLicenseComplete == true)
            {
                GenerateContainer(LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.21"),
                              new StatisticType[] { StatisticType.OngoingATCIncidents },
                              LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.30"),
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"));
            }

            GenerateContainer(LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.22"),
                              new StatisticType[] { StatisticType.OngoingOtherIncidents },
                              LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.30"),
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"));

            if(commercialLicenseComplete == true)
            {
                GenerateContainer(LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.23"),
                              new StatisticType[]
                              {
                                  StatisticType.CurrentSecurityRating,
                                  StatisticType.AverageSecurityRating
                              },
                              LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.3"),
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"),
                              true);
            }
        }
        return;
    }

    void DisplayEconomyData()
    {
        if (CanLoadPanel() == true)
        {
            // Uses the same currency axis title as the dashboard budget graph, shared by both
            // money graphs below.
            string yAxisTitle = $"{new System.Globalization.RegionInfo(GameSettingManager.CurrencyCulture.Name).ISOCurrencySymbol}({GameSettingManager.CurrencyCulture.NumberFormat.CurrencySymbol})";
            GenerateContainer(LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.6"),
                              new StatisticType[] { StatisticType.CurrentBalance },
                              yAxisTitle,
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"));

            GenerateContainer(LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.24"),
                              new StatisticType[] 
                              { 
                                  StatisticType.Income, 
                                  StatisticType.Expenses,
                                  StatisticType.Balance
                              },
                              yAxisTitle,
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"));

            // The economy view ends with the airport rating drawn as a percentage graph.
            GenerateContainer(LocalizationManager.GetLocalizedValue("rating.key.airport-rating"),
                              new StatisticType[] 
                              {
                                  StatisticType.CurrentAirportRating,
                                  StatisticType.AverageAirportRating
                              },
                              LocalizationManager.GetLocalizedValue("DataPanelUI.cs.key.3"),
                              LocalizationManager.GetLocalizedValue("DashboardPanelUI.cs.key.36"),
                              true);
        }
        return;
    }
    
    public void UpdatePanel()
    {

    }

    /// <summary>
    /// Takes a container from the pool, sets its title, colours, 1345×400 size, offset and
    /// percentage flag, then binds the series and axis titles. If the pool yields nothing, this
    /// graph is skipped without any notice.
    /// </summary>
    void GenerateContainer(string graphTitle, StatisticType[] statisticTypesToGenerate, string YAxisTitle, string XAxisTitle, bool percentage = false)
    {
        if(pool.TryGetPoolObject(true, out GraphContainerUI poolObject) == true)
        {
            // Scale is reset to one after the pooled object is taken.
            poolObject.transform.localScale = Vector3.one;

            poolObject.SetContainerValues(graphTitle, 
                                          SingletonNonDestroy<DataPlaceholderColors>.Instance.darkBlue, 
                                          SingletonNonDestroy<DataPlaceholderColors>.Instance.offWhite, 
                                          new Vector2(1345f, 400f),
                                          new Vector2(5f, 10f),
                                          percentage,
                                          15);
            poolObject.SetAxisGraph(statisticTypesToGenerate, YAxisTitle, XAxisTitle);

            // Tracked so the next DisplayData or DestroyContainers call returns this container.
            spawnedGraphContainers.Add(poolObject);
        }
        return;
    }

    /// <summary>
    /// Returns every tracked container to the pool, then clears the list, so a second call returns
    /// nothing twice.
    /// </summary>
    void DestroyContainers()
    {
        for(int i = 0; i < spawnedGraphContainers.Count; i++)
        {
            pool.ReturnPoolObject(spawnedGraphContainers[i] );
        }
        spawnedGraphContainers.Clear();
        return;
    }

    /// <summary>
    /// Has a side effect besides its result: without a CIO it shows the access display and hides
    /// the graph list, and with one it does the reverse.
    /// </summary>
    bool CanLoadPanel()
    {
        if(AirportController.Instance.HasHiredEmployeeType(Enums.EmployeeType.CIO) == false)
        {
            Utils.AttemptEnableDisableGameObject(accessDisplay.gameObject, true);
            Utils.AttemptEnableDisableGameObject(graphList.gameObject, false);
            return false;
        }

        Utils.AttemptEnableDisableGameObject(accessDisplay.gameObject, false);
        Utils.AttemptEnableDisableGameObject(graphList.gameObject, true);
        return true;
    }
}
