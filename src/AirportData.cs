/*
 * Serializable save-state record for one airport: settings flags, area unlocks, enabled ground
 * services, executive reference IDs, tutorial position, running statistics, project progress and
 * the last time of each incident type. Other systems read and write most fields directly. The
 * methods add project bookkeeping, unlock lookup by corner, and incident timestamps stored as
 * strings. Before a save, SetAirportDataForSerialization pulls the version, tutorial state and
 * in-progress projects from their managers. After a load, SetAirportDataFromSerialization corrects
 * flags that depend on completed projects, pushes settings back into managers and fills in a zero
 * world size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class AirportData
{
    /// <summary>
    /// Overwritten from the application version on every save and parsed by the version properties
    /// below; a value of one character or less makes them return "" or 0.
    /// </summary>
    public string currentGameVersion = "";
    public Vector3 worldSize;
    public Enums.WorldSize worldSizeType;
    public bool allowVisitors = true;
    public bool useNewWorldSize;
    /// <summary>
    /// Whole hours, defaulting to 19 for switching on and 7 for switching off.
    /// </summary>
    public int tarmacLightsOnTimeHour = 19;
    public int tarmacLightsOffTimeHour = 7;
    public bool airportStatus;
    public bool alwaysAcceptGA;
    public bool closeAllRunways;
    public bool enableAutoPlanner;
    public bool alwaysFetchNearestRunway;
    public bool centerUnlocked = false;
    public bool leftUnlocked = false;
    public bool topLeftUnlocked = false;
    public bool topUnlocked = false;
    public bool topRightUnlocked = false;
    public bool rightUnlocked = false;
    public bool avgas100LLRefuelingServiceEnabled = false;
    public bool jetA1RefuelingServiceEnabled = false;
    public bool rampAgentServiceRoundEnabled = false;
    public bool baggageHandlingSystemEnabled = false;
    public bool cateringServiceEnabled = false;
    public bool aircraftCabinCleaningServiceEnabled = false;
    public bool aircraftLavatoryEmptyingServiceEnabled =  false;
    public bool deicingServiceEnabled = false;
    public bool proactiveCleaningEnabled = false;
    public bool proactiveRepairsEnabled = false;
    public string CEOreferenceID = "";
    public string CFOreferenceID = "";
    public string COOreferenceID = "";
    public string CIOreferenceID = "";
    public string HRDirectorReferenceID = "";
    public string ProcurementDirectorReferenceID = "";
    public string StrategyDirectorReferenceID = "";
    public int flightSeparatorMinutes = 30;
    /// <summary>
    /// Ten preset slots, handed to ColorPresets when a save is loaded.
    /// </summary>
    public Color[] colorPickerPresets = new Color[10];
    public List<Enums.UpgradeCategories> upgradeCategories = new List<Enums.UpgradeCategories>();
    public int currentSmallAirfieldTutorialIndex;
    public int currentRegionalAirportTutorialIndex;
    public int currentInternationalAirportTutorialIndex;
    public TutorialController.TutorialBranch currentTutorialBranch;
    public int currentTutorialIndex = 0;
    public Enums.DelayActionType delayActionType;
    public int nbrProcessedGAFlights = 0;
    public int nbrRefueldGAFlights = 0;
    public int nbrProcessedCommercialFlighs = 0;
    public int nbrRefueldCommercialFlights = 0;
    public int nbrCateredCommercialFlights = 0;
    public int nbrProcessedCommercialFlightsWithBaggageHandling = 0;
    public int nbrProcessedCommercialFlighsOnRemoteStand = 0;
    public int nbrLandedGAFlights = 0;
    public int nbrLandedCommercialFlights = 0;
    public int nbrAircraftHandledLastYear = 0;
    public int nbrPassengersHandledLastYear = 0;
    public int nbrShopPurchasesMade = 0;
    public int nbrBagsScanned = 0;
    public int nbrBagsRerouted = 0;
    public bool winnerAOTY = false;
    public bool runnerUpAOTY = false;
    public List<Enums.SpecificProjectType> completedProjects = new List<Enums.SpecificProjectType>();
    public List<ProjectSerialized> startedProjects = new List<ProjectSerialized>();
    /// <summary>
    /// Holds exactly three entries; unlike completedProjects it is a fixed-length array.
    /// </summary>
    public Enums.SpecificProjectType[] activeProjects = new Enums.SpecificProjectType[3];
    /// <summary>
    /// Incident times are kept as strings produced by Utils.GetStringFromDateTime and are meant to
    /// be read back through GetTimeOfMostRecentIncident.
    /// </summary>
    public string mostRecentPowerSurgeDateTimeString = "";
    public string mostRecentRailwaySignalFailureDateTimeString = "";
    public string mostRecentPlumbingFailureDateTimeString = "";
    public string mostRecentSevereWeatherDateTimeString = "";
    public string mostRecentGlobalEconomyCrashDateTimeString = "";
    public string mostRecentPandemicDateTimeString = "";
    public string mostRecentOilCrisisDateTimeString = "";
    public string mostRecentVolcanoEruptionDateTimeString = "";
    public bool autoAssignEmployees = true;
    public bool autoAssignVehicles = true;
    public bool autoNegotiateContracts = false;
    public bool uiAspectRatioFixed;
    
    /// <summary>
    /// Horizontal camera start: 1.0 for a Large world and 0.5 for every other size.
    /// </summary>
    public float CameraXStart { get { return worldSizeType == Enums.WorldSize.Large ? 1.0f : 0.5f; } }
    
	/// <summary>
	/// The version properties split currentGameVersion on separators. For a string such as "Release
	/// 1.4-250", MajorVersion is the text before the first space ("Release"), MinorVersion is the
	/// piece after the space and before the first '.' (1), RevisionVersion is the piece between the
	/// first '.' and the next '.' or '-' (4), and BuildVersion is everything after the last '-'
	/// (250).
	/// </summary>
	public string MajorVersion { get { return currentGameVersion.Length > 1 ? currentGameVersion.Substring(0, currentGameVersion.IndexOf(" ")) : ""; } }
	public int MinorVersion { get { return currentGameVersion.Length > 1 ? int.Parse(currentGameVersion.Split(' ', '.')[1]) : 0; } }
	public int RevisionVersion { get { return currentGameVersion.Length > 1 ? int.Parse(currentGameVersion.Split('.', '-')[1]) : 0; } }
	public int BuildVersion { get { return currentGameVersion.Length > 1 ? int.Parse(currentGameVersion.Split('-').Last()) : 0; } }

	/// <summary>
	/// Keeps completedProjects free of duplicates, so a project recorded twice is still listed
	/// once.
	/// </summary>
	public void AddCompletedProject(Enums.SpecificProjectType project)
    {
        if (!completedProjects.Contains(project))
        {
            completedProjects.Add(project);
        }
    }

    public bool HasCompleted(Enums.SpecificProjectType project)
    {
        return completedProjects.Contains(project);
    }

    /// <summary>
    /// Drops the first matching entry, if there is one.
    /// </summary>
    public void RemoveCompletedProject(Enums.SpecificProjectType project)
    {
        if (completedProjects.Contains(project))
        {
            completedProjects.Remove(project);
        }
    }

    /// <summary>
    /// Maps a corner to its unlock flag; Front reads topUnlocked, and any corner value outside the
    /// six handled ones counts as locked.
    /// </summary>
    public bool HasUnlock(Enums.CornerType corner)
    {
        switch (corner)
        {
            case Enums.CornerType.Center:
                return centerUnlocked;
            case Enums.CornerType.Left:
                return leftUnlocked;
            case Enums.CornerType.TopLeft:
                return topLeftUnlocked;
            case Enums.CornerType.Front:
                return topUnlocked;
            case Enums.CornerType.TopRight:
                return topRightUnlocked;
            case Enums.CornerType.Right:
                return rightUnlocked;
            default: return false;
        }
    }

    /// <summary>
    /// Center is not checked, so a save with only the center unlocked returns false.
    /// </summary>
    public bool HasUnlockedAnyArea()
    {
        return HasUnlock(Enums.CornerType.Left) || HasUnlock(Enums.CornerType.TopLeft) || HasUnlock(Enums.CornerType.Front) ||HasUnlock(Enums.CornerType.TopRight) || HasUnlock(Enums.CornerType.Right);
    }

    /// <summary>
    /// Stores the time as a string through Utils; an incident type without a case is ignored and
    /// leaves every field unchanged.
    /// </summary>
    public void SetTimeOfMostRecentIncident(Enums.IncidentType incidentType, DateTime time)
    {
        string timeString = Utils.GetStringFromDateTime(time);

        switch (incidentType)
        {
            case Enums.IncidentType.PowerSurge:
                mostRecentPowerSurgeDateTimeString = timeString;
                break;
            case Enums.IncidentType.RailwaySignalFailure:
                mostRecentRailwaySignalFailureDateTimeString = timeString;
                break;
            case Enums.IncidentType.PlumbingFailure:
                mostRecentPlumbingFailureDateTimeString = timeString;
                break;
            case Enums.IncidentType.SevereWeather:
                mostRecentSevereWeatherDateTimeString = timeString;
                break;
            case Enums.IncidentType.GlobalEconomyCrash:
                mostRecentGlobalEconomyCrashDateTimeString = timeString;
                break;
            case Enums.IncidentType.Pandemic:
                mostRecentPandemicDateTimeString = timeString;
                break;
            case Enums.IncidentType.OilCrisis:
                mostRecentOilCrisisDateTimeString = timeString;
                break;
            case Enums.IncidentType.VolcanoEruption:
                mostRecentVolcanoEruptionDateTimeString = timeString;
                break;
        }
    }

    /// <summary>
    /// Converts the stored string back through Utils; an incident type without a case returns
    /// DateTime.MinValue.
    /// </summary>
    public DateTime GetTimeOfMostRecentIncident(Enums.IncidentType incidentType)
    {
        switch (incidentType)
        {
            case Enums.IncidentType.PowerSurge:
                return Utils.GetDateTimeFromString(mostRecentPowerSurgeDateTimeString);
            case Enums.IncidentType.RailwaySignalFailure:
                return Utils.GetDateTimeFromString(mostRecentRailwaySignalFailureDateTimeString);
            case Enums.IncidentType.PlumbingFailure:
                return Utils.GetDateTimeFromString(mostRecentPlumbingFailureDateTimeString);
            case Enums.IncidentType.SevereWeather:
                return Utils.GetDateTimeFromString(mostRecentSevereWeatherDateTimeString);
            case Enums.IncidentType.GlobalEconomyCrash:
                return Utils.GetDateTimeFromString(mostRecentGlobalEconomyCrashDateTimeString);
            case Enums.IncidentType.Pandemic:
                return Utils.GetDateTimeFromString(mostRecentPandemicDateTimeString);
            case Enums.IncidentType.OilCrisis:
                return Utils.GetDateTimeFromString(mostRecentOilCrisisDateTimeString);
            case Enums.IncidentType.VolcanoEruption:
                return Utils.GetDateTimeFromString(mostRecentVolcanoEruptionDateTimeString);
        }

        return DateTime.MinValue;
    }

    /// <summary>
    /// Sets data related to JSON deserialization type mismatches and other issues when the file contents were serialized alongside an older game version.
    /// </summary>
    public void SetAirportDataFromSerialization()
    {
        // A service flag is forced off when the project that provides it is not in
        // completedProjects, so a loaded save cannot keep baggage handling or Jet A-1 refuelling
        // running without that project.
        if(baggageHandlingSystemEnabled && !HasCompleted(Enums.SpecificProjectType.BaggageHandling))
        {
            baggageHandlingSystemEnabled = false;
        }

        if(jetA1RefuelingServiceEnabled && !HasCompleted(Enums.SpecificProjectType.JetA1Fuel))
        {
            jetA1RefuelingServiceEnabled = false;
        }

        // GA rating updates follow alwaysAcceptGA, while non-GA rating updates are enabled only
        // once the CommercialLicense project is completed.
        Singleton<AirportRatingManager>.Instance.SetUpdateGARatingsStatus(alwaysAcceptGA);
        Singleton<AirportRatingManager>.Instance.SetUpdateNonGARatingStatus(HasCompleted(Enums.SpecificProjectType.CommercialLicense));
        ColorPresets.Instance.SetPresets(colorPickerPresets);

        // A zero x or y, which is what an unset Vector3 holds, is replaced with the matching
        // component of GridManager.defaultGrid; z is kept as loaded.
        if (worldSize.x == 0)
        {
            worldSize = new Vector3(GridManager.defaultGrid.x, worldSize.y, worldSize.z);
        }

        if (worldSize.y == 0)
        {
            worldSize = new Vector3(worldSize.x, GridManager.defaultGrid.y, worldSize.z);
        }
    }

    /// <summary>
    /// Sets data related to JSON serialization type mismatches and other issues when the file contents are serialized.
    /// </summary>
    public void SetAirportDataForSerialization()
    {
        currentGameVersion = Singleton<ApplicationVersionHandler>.Instance.GetApplicationVersionString();
        currentTutorialBranch = Singleton<TutorialController>.Instance.currentBranchType;
        currentTutorialIndex = Singleton<TutorialController>.Instance.currentIndex;
        // Cleared first so that repeated saves rebuild the list instead of appending the same
        // projects again.
        startedProjects.Clear();

        for(int i = 0; i < Singleton<ProgressionManager>.Instance.allProjects.Count; i++)
        {
            Project project = Singleton<ProgressionManager>.Instance.allProjects[i];

            // Static projects are written whenever admins are assigned, even if completed. Other
            // projects are written only while incomplete and with some progress or assigned
            // admins, so untouched projects are left out.
            if(project is StaticProject)
            {
                if(project.AssignedAdmins > 0)
                {
                    startedProjects.Add(project.serializedProjectData);
                }
            }
            else
            {
                if(!project.isCompleted)
                {
                    if(project.Progress != 0 || project.AssignedAdmins != 0)
                    {
                        startedProjects.Add(project.serializedProjectData);
                    }
                }
            }
        }
    }
}
