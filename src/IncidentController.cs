/*
 * Runs the airport's incident system as a singleton that, once subscribed to the time controller,
 * rolls for new incidents every game hour, advances and times out running incidents every minute,
 * and purges resolved ones every five minutes. New incidents pass through SpawnIncident or
 * PromptIncident into GenerateIncident, which rejects duplicates and types still cooling down;
 * prompted incidents wait for the player's dialog answer before StartIncident applies their
 * effect. StopIncident undoes passive effects, records the type's last occurrence and sends the
 * incident to EvaluateIncident, where some types are fined and lose security rating. The shared
 * allIncidents list holds pending, running and recently resolved incidents alike, and its size
 * caps spawning at five.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Observes three time ticks, but the handlers only run after InitializeIncidentSystem subscribes
/// this instance.
/// </summary>
public class IncidentController : Singleton<IncidentController>, IObserverMinutesTimeInstant, IObserverFiveMinutesTime, IObserverHoursTime
{
    /// <summary>
    /// Pool for TryPromptAircraftIncident. BirdStrike and WheelPuncture count as emergency landings
    /// elsewhere in this class but are never picked from here.
    /// </summary>
    public static Enums.IncidentType[] aircraftEmergencyTypes = { Enums.IncidentType.EngineFailure, Enums.IncidentType.EquipmentFailure, Enums.IncidentType.WeatherWarning, Enums.IncidentType.FuelWarning, Enums.IncidentType.InflightMedical, Enums.IncidentType.InflightSecurity, Enums.IncidentType.AirAmbulanceFlight };
    /// <summary>
    /// Pool for the random, unprompted incidents of TrySpawnIncident. SevereWeather and StaffStrike
    /// are not in it, and the strike is raised through TrySpawnCausalityIncident instead.
    /// </summary>
    public static Enums.IncidentType[] emergencyTypes = { Enums.IncidentType.PowerSurge, Enums.IncidentType.RailwaySignalFailure, Enums.IncidentType.PlumbingFailure, Enums.IncidentType.VolcanoEruption, Enums.IncidentType.GlobalEconomyCrash, Enums.IncidentType.Pandemic, Enums.IncidentType.OilCrisis };
    /// <summary>
    /// Every tracked incident: prompts awaiting an answer, running incidents, and resolved ones
    /// kept up to MINUTES_SAVE_RESOLVED minutes. Its Count is what CanSpawnIncident compares with
    /// MAX_NBR_INCIDENTS.
    /// </summary>
    private List<Incident> allIncidents;
    /// <summary>
    /// Item types an incident affects. A power surge breaks the listed activated items anywhere,
    /// and a plumbing failure breaks the listed items inside one bathroom. Only these two types
    /// have entries, so indexing it with any other type throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<Enums.IncidentType, Enums.ItemType[]> incidentItems = new Dictionary<Enums.IncidentType, Enums.ItemType[]>
    {
        { Enums.IncidentType.PowerSurge, new [] { Enums.ItemType.InformationDesk, Enums.ItemType.SelfCheckInDesk, Enums.ItemType.CheckInDesk, Enums.ItemType.PassportDesk, Enums.ItemType.BoardingDesk, Enums.ItemType.CafeCounter, Enums.ItemType.FoodCounter, Enums.ItemType.ShopCounter, Enums.ItemType.OfficeDesk, Enums.ItemType.FlightInformationScreen, Enums.ItemType.VendingMachine } },
        { Enums.IncidentType.PlumbingFailure, new [] { Enums.ItemType.Toilet, Enums.ItemType.Urinal, Enums.ItemType.Sink, Enums.ItemType.HandDryer } }
    };

    /// <summary>
    /// Cap on tracked incidents. Unresolved and recently resolved ones both count, so resolved
    /// incidents can block new spawns for up to an hour.
    /// </summary>
    private const int        MAX_NBR_INCIDENTS = 5;

    /// <summary>
    /// Game time of the first hourly tick at which incidents became allowed. It stays default until
    /// then, and the warm-up before IncidentSystemActive is measured from it.
    /// </summary>
    private System.DateTime      systemStartTime;
    /// <summary>
    /// Resolved incidents stay listed this many minutes before TryRemoveIncidents drops them. The
    /// same value is reused as the prompt length for non-aircraft prompts.
    /// </summary>
    private const int        MINUTES_SAVE_RESOLVED = 60;
    /// <summary>
    /// Cached time of the last staff strike. It is fetched from JobTaskController while default and
    /// reset to default when a strike ends, so the next check fetches it again.
    /// </summary>
    private System.DateTime      mostRecentStaffStrikeDateTime;

    /// <summary>
    /// Read from game data on every access, so a changed emergency chance applies at once.
    /// </summary>
    private static float     EMEGENCY_CHANCE => GameDataController.GetEmergencyChance();

    /// <summary>
    /// Incidents are eligible only when sandbox emergencies are not disabled and the commercial
    /// license project is complete. This gates switching the system on, not individual spawns.
    /// </summary>
    public bool       IncidentsCanOccurr => !GameDataController.Sandbox.EmergenciesDisabled && Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.CommercialLicense);
    /// <summary>
    /// Set by NotifyHourHasPassed after the warm-up. While it is false, CanSpawnIncident and both
    /// rolls below return false.
    /// </summary>
    public bool       IncidentSystemActive { get; set; }
    public bool       OhNo => IncidentSystemActive && Utils.ChanceOccured(EMEGENCY_CHANCE);
    /// <summary>
    /// Same roll at one fiftieth of the chance: with an emergency chance of 0.1 it succeeds with
    /// probability 0.002.
    /// </summary>
    public bool       AdjustedOhNo => IncidentSystemActive && Utils.ChanceOccured(EMEGENCY_CHANCE / 50f);
    /// <summary>
    /// Aircraft emergencies need an open airport, an open runway, and no running severe weather or
    /// volcano incident.
    /// </summary>
    private bool      CanPromptAircraftEmergency => Singleton<AirportController>.Instance.IsAirportOpen && Singleton<AirTrafficController>.Instance.OpenRunwayExists() && !this.IsActiveEmergencyBlockingAirTraffic();
    /// <summary>
    /// Fire and medical responses both depend on an emergency response station, while security
    /// responses need an airport police station.
    /// </summary>
    private bool      CanStartFireEmergency => Singleton<BuildingController>.Instance.CheckIfActiveStructureTypeExistInWorld(Enums.StructureType.EmergencyResponseStation);
    private bool      CanStartMedicalEmergency => Singleton<BuildingController>.Instance.CheckIfActiveStructureTypeExistInWorld(Enums.StructureType.EmergencyResponseStation);
    private bool      CanStartSecurityEmergency => Singleton<BuildingController>.Instance.CheckIfActiveStructureTypeExistInWorld(Enums.StructureType.AirportPoliceStation);

    /// <summary>
    /// Forwards Unity's Awake to the singleton base.
    /// </summary>
    private void Awake()
    {
        base.Awake();
    }
    /// <summary>
    /// Creates the incident list only if a loaded save has not already created it through
    /// SetAllIncidents, then subscribes to the minute, five-minute and hour ticks. No tick handler
    /// runs before this call.
    /// </summary>
    public void InitializeIncidentSystem()
    {
        if (allIncidents == null)
        {
            allIncidents = new List<Incident>();
        }
        // The casts select the Subscribe overload for each time interface.
        Singleton<TimeController>.Instance.Subscribe((IObserverMinutesTimeInstant)this);
        Singleton<TimeController>.Instance.Subscribe((IObserverFiveMinutesTime)this);
        Singleton<TimeController>.Instance.Subscribe((IObserverHoursTime)this);
    }

    /// <summary>
    /// Each game minute this advances and times out running incidents; it is skipped while the list
    /// is empty.
    /// </summary>
    public void NotifyMinuteHasPassedInstant()
    {
        if(GetNbrOfIncidents() > 0)
        {
            UpdateIncidentProgression();
        }
    }


    /// <summary>
    /// Every five game minutes this purges resolved incidents that have been kept long enough.
    /// </summary>
    public void NotifyFiveMinutesHasPassed()
    {
        if (GetNbrOfIncidents() > 0)
        {
            TryRemoveIncidents();
        }
    }

    /// <summary>
    /// Runs two stages each game hour: first a warm-up that switches the system on, then a random
    /// chance to spawn an incident.
    /// </summary>
    public void NotifyHourHasPassed()
    {
        // The warm-up runs only while the system is off and incidents are allowed. Once
        // IncidentSystemActive is true, this method never enters the block again.
        if (!IncidentSystemActive && IncidentsCanOccurr)
        {
            // The first eligible hour only stamps the start time and cannot activate the system.
            if (systemStartTime == default)
            {
                systemStartTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
            }
            else
            {
                // Later hours compare the elapsed hours with a threshold between 3 and 6 that is
                // drawn again every hour. For example, 4 elapsed hours activate the system only if
                // this hour's draw is at most 4.
                IncidentSystemActive = (Singleton<TimeController>.Instance.GetCurrentContinuousTime() - systemStartTime).TotalHours >=
                                       Utils.RandomRangeI(3f, 6f);
            }
        }

        // OhNo is false while the system is inactive. A spawn can therefore happen in the same
        // hour the warm-up succeeds, but never before it.
        if (OhNo)
        {
            TrySpawnNewIncident();
        }
    }

    /// <summary>
    /// Tries a staff strike first; only if no strike is prompted does it split 50/50 between an
    /// aircraft emergency and a ground incident. Each branch rolls the emergency chance again. With
    /// a chance of 0.1 and aircraft prompts possible, an hour yields an aircraft prompt with
    /// probability 0.1 × 0.5 × 0.1 = 0.005.
    /// </summary>
    public void TrySpawnNewIncident()
    {
        if (!TrySpawnCausalityIncident())
        {
            if (CanPromptAircraftEmergency && Utils.ChanceOccured(0.5f))
            {
                TryPromptAircraftIncident();
                // Returns even when the inner roll fails, so an hour that takes the aircraft
                // branch never falls through to a ground incident.
                return;
            }
            TrySpawnIncident();
        }
    }

    /// <summary>
    /// Prompts a staff strike when none is active, the last strike lies more than a random 5 to 8
    /// days back, and average employee happiness is below 0.5. The return value tells
    /// TrySpawnNewIncident whether to try other incidents.
    /// </summary>
    public bool TrySpawnCausalityIncident()
    {
        if (!IsIncidentActive(Enums.IncidentType.StaffStrike))
        {
            // If JobTaskController also reports default, the elapsed span below is measured from
            // DateTime.MinValue and the day test passes.
            if (mostRecentStaffStrikeDateTime == default)
            {
                mostRecentStaffStrikeDateTime = Singleton<JobTaskController>.Instance.GetTimeOfMostRecentStaffStrike();
            }
            // The day threshold is redrawn on every call, so the same elapsed time can pass in one
            // hour and fail in the next.
            if ((Singleton<TimeController>.Instance.GetCurrentContinuousTime() - mostRecentStaffStrikeDateTime).TotalDays > Utils.RandomRangeI(5f, 8f) 
             && Singleton<AirportController>.Instance.GetAverageEmployeeHappiness() < .5f)
            {
                return PromptIncident(Enums.IncidentType.StaffStrike);

            }
        }
        return false;
    }

    /// <summary>
    /// Rolls the emergency chance and prompts a random aircraft emergency. The flight itself is
    /// picked or generated in GetPromptableIncident.
    /// </summary>
    public void TryPromptAircraftIncident()
    {
        if (Utils.ChanceOccured(EMEGENCY_CHANCE))
        {
            PromptIncident(Utils.RandomItemInCollection(aircraftEmergencyTypes));
        }
    }

    /// <summary>
    /// Rolls the emergency chance and spawns a random incident straight away, without a prompt.
    /// SpawnIncident can still reject it through the cap, CanActivateIncident, a duplicate or a
    /// cooldown.
    /// </summary>
    public void TrySpawnIncident()
    {
        if (Utils.ChanceOccured(EMEGENCY_CHANCE))
        {
            SpawnIncident(Utils.RandomItemInCollection(emergencyTypes));
        }
    }

    /// <summary>
    /// Per-minute pass over running, unresolved incidents that settles on at most one resolve
    /// reason for each. Completion outranks the no-agent timeout, which outranks the max-duration
    /// timeout.
    /// </summary>
    private void UpdateIncidentProgression()
    {
        DateTime currentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        for (int i = 0; i < allIncidents.Count; i++)
        {
            Incident incident = allIncidents[i];
            // Pending prompts, which are not yet active, and resolved incidents kept for display
            // are skipped.
            if (incident.isActive && !incident.IsResolved)
            {
                // Starts as MaxDurationReached once the time since StartTime reaches MaxDuration;
                // the checks below can override it.
                Enums.IncidentResolveReason resolveReason = (currentTime - incident.StartTime.Time >= incident.MaxDuration) ? Enums.IncidentResolveReason.MaxDurationReached : Enums.IncidentResolveReason.Unspecified;
                // Incidents that resolve with time gain completion here every minute instead of
                // through player actions.
                if (incident.ResolvesAfterDuration)
                {
                    incident.IncreaseCompletion();
                }
                if (incident.IsCompleted)
                {
                    resolveReason = Enums.IncidentResolveReason.Completed;
                }
                else if (incident.investigatableObjectType != Enums.InteractableObjectType.Unspecified && (incident.InvestigatableObject == null || incident.InvestigatableObject.Transform == null) && (currentTime - incident.StartTime.Time).TotalMinutes >= (incident.type == Enums.IncidentType.AirAmbulanceFlight ? 2880 : 30))
                {
                    // An incident tied to an object type whose object no longer exists ends with
                    // NoAgent after 30 minutes. An air ambulance flight instead gets 2880 minutes
                    // (48 hours), and both timeouts count from StartTime.
                    resolveReason = Enums.IncidentResolveReason.NoAgent;
                }
                if (resolveReason != Enums.IncidentResolveReason.Unspecified)
                {
                    // ignoreEvaluation is false, so StopIncident evaluates the incident instead of
                    // removing it, and the list being iterated keeps its entries and indices.
                    StopIncident(incident, resolveReason, false);
                }
            }
        }
    }

    #region IncidentCreation

    /// <summary>
    /// Spawns an incident bound to a specific object. This path skips CanActivateIncident and uses
    /// a default duration. Types whose state is Occurred are evaluated at once in GenerateIncident
    /// instead of being tracked.
    /// </summary>
    public bool SpawnIncident(Enums.IncidentType type, IInvestigatable investigatableObject, Enums.InteractableObjectType investigatableObjectType)
    {
        if (!CanSpawnIncident())
        {
            return false;
        }
        return GenerateIncident(new Incident(type, LocalizationManager.GetGenericKeyFromEnum(type, true), GetIncidentText(type, investigatableObject), default,
            GetIncidentStateType(type), investigatableObject, investigatableObjectType), true);
    }

    /// <summary>
    /// Spawns an incident from its type alone. CanActivateIncident first ensures the world has
    /// something for it to affect, and a default duration asks GetIncidentDuration for a random
    /// one.
    /// </summary>
    public bool SpawnIncident(Enums.IncidentType type, TimeSpan duration = default)
    {
        Enums.IncidentStateType stateType = GetIncidentStateType(type);
        if (!CanSpawnIncident())
        {
            return false;
        }
        if (!CanActivateIncident(type))
        {
            return false;
        }
        return GenerateIncident(new Incident(type, LocalizationManager.GetGenericKeyFromEnum(type, true), GetIncidentText(type), 
            duration == default ? GetIncidentDuration(type) : duration, stateType), true);
    }

    /// <summary>
    /// Creates an incident that waits for the player. GenerateIncident adds it without starting it,
    /// and a dialog with TryActivatePromptableIncident as its callback decides what happens next.
    /// Returns false when spawning is blocked, no incident can be built, or GenerateIncident
    /// rejects it.
    /// </summary>
    public bool PromptIncident(Enums.IncidentType type, FlightModel emergencyFlight = null)
    {
        if (!CanSpawnIncident())
        {
            return false;
        }
        Incident incident = GetPromptableIncident(type, emergencyFlight);
        if (incident != null)
        {
            bool incidentResult = GenerateIncident(incident, false);
            if (incidentResult)
            {
                // The dialog carries the incident's businessObjectReferenceID, which the callback
                // uses to find the incident again.
                Singleton<NotificationController>.Instance.SpawnDialogNotification(Enums.NotificationType.DialogPrompt, Vector3.zero, true, null,
                                                                                   incident.Text, null, incident.businessObjectReferenceID,
                                                                                   GetIncidentPromptLength(type), true, TryActivatePromptableIncident);
            }
            return incidentResult;
        }
        return false;
    }

    /// <summary>
    /// Shared final step of every spawn path. It rejects an incident that duplicates a tracked one
    /// or whose type is still cooling down, then tracks it and optionally starts it. Occurred
    /// incidents are never added to the list; they are stopped as Completed at once, so their fine
    /// and report happen immediately. Returns true whenever the incident got past both rejections.
    /// </summary>
    private bool GenerateIncident(Incident incident, bool activate)
    {
        for (int i = 0; i < allIncidents.Count; i++)
        {
            if (allIncidents[i].IsDuplicate(incident))
            {
                return false;
            }
        }
        if (!HasIncidentCooledDown(incident.type))
        {
            return false;
        }

        if (incident.stateType != Enums.IncidentStateType.Occurred)
        {
            AddIncident(incident);
            if (activate)
            {
                StartIncident(incident);
            }
        }
        else
        {
            StopIncident(incident, Enums.IncidentResolveReason.Completed, false);
        }
        // Prompted incidents (activate false) get their dialog from PromptIncident instead of this
        // notification.
        if (activate)
        {
            SpawnIncidentNotificiation(incident);
        }
        // The audio plays for prompted and immediate incidents alike.
        StartCoroutine(PlayIncidentAudio(incident.type));
        return true;
    }

    /// <summary>
    /// Applies an incident's effects and marks it active. On a first start isActive is still false
    /// while the passive or active setup runs, and those methods read it to tell a first start from
    /// a restart. The investigation panel container is added even for a resolved incident, which
    /// happens for recently resolved ones restored by SetAllIncidents.
    /// </summary>
    private void StartIncident(Incident incident, bool serialized = false)
    {
        if (!incident.IsResolved)
        {
            // A restored incident keeps its saved StartTime, so its elapsed time and MaxDuration
            // check carry on from where they were.
            if(incident.StartTime == null)
            {
                incident.StartTime = Singleton<TimeController>.Instance.GetCurrentWorldTime();
            }
            // Passive incidents reapply their effect even when already active, while other
            // incidents run their setup only on a first start.
            if (incident.stateType == Enums.IncidentStateType.Passive)
            {
                ActivateDeactivatePassiveIncident(incident, true, serialized);
            }
            else if(!incident.isActive)
            {
                ActivateIncident(incident);
            }

            // Time is set back to normal only on a first start, and only when the player setting
            // asks for it.
            if (!incident.isActive && GameSettingManager.NormalTimeOnIncident)
            {
                Singleton<TimeController>.Instance.NormalTime();
            }
            incident.isActive = true;
        }
        Singleton<InvestigationPanelUI>.Instance.SpawnIncidentContainer(incident);
    }

    /// <summary>
    /// Starts the first tracked incident of this type, whatever its state, and does nothing if none
    /// exists.
    /// </summary>
    public void StartIncident(Enums.IncidentType type)
    {
        Incident incident = GetIncident(type);
        if (incident != null)
        {
            StartIncident(incident);
        }
    }

    /// <summary>
    /// Every add reports one statistic, counted separately for aircraft-bound incidents and all
    /// others. This includes incidents added while loading a save.
    /// </summary>
    private void AddIncident(Incident incident)
    {
        allIncidents.Add(incident);
        Singleton<StatisticsRepository>.Instance.ReportStatistic(incident.investigatableObjectType == Enums.InteractableObjectType.Aircraft ? Enums.StatisticType.OccurredATCIncidents : Enums.StatisticType.OccurredOtherIncidents);
    }
    #endregion

    #region IncidentModification
    /// <summary>
    /// Ends an incident with a reason. Aircraft emergency landings go through
    /// CancelEmergencyFlight, and other incidents undo any passive effect and resolve. Either path
    /// evaluates the incident (fine, rating, report) unless ignoreEvaluation is true; in that case
    /// the incident is removed from the list at once. The type's last occurrence time is stored at
    /// the end, and HasIncidentCooledDown reads it.
    /// </summary>
    public void StopIncident(Incident incident, Enums.IncidentResolveReason resolveReason, bool ignoreEvaluation)
    {
        incident.isActive = false;
        incident.resolveReason = resolveReason;
        incident.EndTime = Singleton<TimeController>.Instance.GetCurrentWorldTime();
        // A non-default Duration is kept. Otherwise the actual elapsed span is stored: start 10:00
        // and end 10:45 give 45 minutes, and an incident that never started gets zero.
        if (incident.Duration == default)
        {
            if (incident.StartTime != null)
            {
                incident.Duration = incident.EndTime.Time - incident.StartTime.Time;
            }
            else
            {
                incident.Duration = new TimeSpan();
            }
        }
        if (IsIncidentAircraftEmergencyLanding(incident.type))
        {
            CancelEmergencyFlight(incident, ignoreEvaluation);
        }
        else
        {
            if (incident.stateType == Enums.IncidentStateType.Passive)
            {
                ActivateDeactivatePassiveIncident(incident, false);
            }
            ResolveIncident(incident, false, ignoreEvaluation);
        }
        // Continuous time is stored here to match HasIncidentCooledDown, while EndTime above uses
        // world time.
        DateTime mostRecentIncidentDateTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        Singleton<AirportController>.Instance.AirportData.SetTimeOfMostRecentIncident(incident.type, mostRecentIncidentDateTime);
    }

    /// <summary>
    /// Reopens the room the incident blocked, but only when the incident is completed, and marks it
    /// resolved. It then either evaluates it, leaving it listed until the five-minute purge, or
    /// removes it at once when evaluation is skipped.
    /// </summary>
    private void ResolveIncident(Incident incident, bool forceIncidentFailure, bool ignoreEvaluation)
    {
        if (incident == null)
        {
            return;
        }
        ValidateInvestigatableObjectOnIncidentResolvement(incident.IsCompleted, incident.InvestigatableObject, incident.investigatableObjectType);
        incident.IsResolved = true;
        if (!ignoreEvaluation)
        {
            EvaluateIncident(incident, forceIncidentFailure);
        }
        else
        {
            RemoveIncident(incident);
        }
    }

    /// <summary>
    /// Removes null entries, resolved entries with no EndTime, and resolved entries that ended at
    /// least MINUTES_SAVE_RESOLVED minutes ago. An incident that ended 45 minutes ago stays; one
    /// that ended 60 minutes ago goes. Candidates are gathered first and removed in a second loop,
    /// so the list is not changed while it is being walked.
    /// </summary>
    private void TryRemoveIncidents()
    {
        DateTime currentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        List<Incident> tempList = new List<Incident>();
        for (int i = 0; i < allIncidents.Count; i++)
        {
            if(allIncidents[i] != null)
            {
                if (!allIncidents[i].IsResolved)
                {
                    continue;
                }
                if(allIncidents[i].EndTime != null)
                {
                    if (((currentTime - allIncidents[i].EndTime.Time).TotalMinutes < MINUTES_SAVE_RESOLVED))
                    {
                        continue;
                    }
                }
            }

            tempList.Add(allIncidents[i]);
        }
        for (int i = 0; i < tempList.Count; i++)
        {
            RemoveIncident(tempList[i]);
        }
        tempList.Clear();
    }

    /// <summary>
    /// Takes the incident out of the investigation panel (hiding the panel and dropping its
    /// container) before dropping it from the list.
    /// </summary>
    private void RemoveIncident(Incident incident)
    {
        Singleton<InvestigationPanelUI>.Instance.TryHidePanel(incident);
        Singleton<InvestigationPanelUI>.Instance.RemoveIncidentContainer(incident);
        allIncidents.Remove(incident);
    }
    #endregion

    #region IncidentActivation 
    /// <summary>
    /// The notification opens the investigation panel on click only when the incident has an object
    /// to investigate.
    /// </summary>
    public void SpawnIncidentNotificiation(Incident incident)
    {
        Singleton<NotificationController>.Instance.SpawnNotification(Enums.NotificationType.Emergency, Vector3.zero, true, null,
            incident.Text, incident.InvestigatableObject != null ? Enums.NotificationOnClickAction.OpenInvestigationPanel : Enums.NotificationOnClickAction.None);
    }

    /// <summary>
    /// Turns a passive incident's world effect on (status true) or off (status false). Starts and
    /// restarts both pass true. Checks of !incident.isActive separate a first start, which draws
    /// random values and delays flights, from a restart of an already active incident, which only
    /// reapplies state.
    /// </summary>
    private void ActivateDeactivatePassiveIncident(Incident incident, bool status, bool serialized = false)
    {
        Enums.IncidentType type = incident.type;
        switch (type)
        {
            case Enums.IncidentType.RailwaySignalFailure:
                PlaceableStructure[] subwayEntrances = Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.SubwayEntrance);
                // Subway entrances stay closed for the whole incident and reopen when it stops.
                if (status)
                {
                    for (int i = 0; i < subwayEntrances.Length; i++)
                    {
                        subwayEntrances[i].ToggleActivation(false);
                    }
                }
                else
                {
                    for (int i = 0; i < subwayEntrances.Length; i++)
                    {
                        subwayEntrances[i].ToggleActivation(true);
                    }
                }
                break;
            case Enums.IncidentType.PowerSurge:
                // On start, only items that are currently activated are broken (Condition 0). On
                // stop, every listed item is set back to Condition 1 and its broken-object
                // notification is removed. Job tasks on all listed items are completed in both
                // directions.
                List<PlaceableItem> allItems = new List<PlaceableItem>();
                Enums.ItemType[] itemTypes = incidentItems[type];

                for (int i = 0; i < itemTypes.Length; i++)
                {
                    allItems.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificItemType(itemTypes[i]).ToList());
                }

                for (int i = 0; i < allItems.Count; i++)
                {
                    Singleton<JobTaskController>.Instance.CompleteJobTaskByJobTaskObject(allItems[i].ReferenceID, true, true);
                    if (allItems[i].isActivated || !status)
                    {
                        allItems[i].Condition = status ? 0 : 1;
                        allItems[i].UpdateObjectFunctionality();
                        if (!status)
                        {
                            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectBroken, allItems[i].ReferenceBytes);
                        }
                    }
                }
                break;
            case Enums.IncidentType.StaffStrike:
                // The second argument is true for a first start or a stop, and false when an
                // already active strike is reapplied.
                Singleton<JobTaskController>.Instance.SetStaffOnStrikeStatus(status, (status && !incident.isActive) || !status);
                if (!status)
                {
                    // Clearing the cache makes the next strike check fetch the latest strike time
                    // again.
                    mostRecentStaffStrikeDateTime = default;
                }
                else
                {
                    if (status && !incident.isActive)
                    {
                        Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.IncidentStaffStrike, false, .75f);
                    }
                }
                break;
            case Enums.IncidentType.VolcanoEruption:
            case Enums.IncidentType.SevereWeather:
                // Only the volcano changes the weather in this method, to ash.
                if (type == Enums.IncidentType.VolcanoEruption)
                {
                    Singleton<WeatherController>.Instance.EnableDisableSevereWeather(status, Enums.WeatherState.Ash, serialized: serialized);
                }
                // Flight delays are applied once, on a first start, against an end time of now
                // plus the incident's duration.
                if (status && !incident.isActive)
                {
                    FlightModel[] allFlights = Singleton<AirTrafficController>.Instance.GetAllFlights();
                    FlightModel flight;
                    DateTime currentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
                    TimeSpan duration = incident.Duration;
                    DateTime emergencyEnd = currentTime.Add(duration);
                    DateTime departureLimit = emergencyEnd.Add(new TimeSpan(0, 15, 0));
                    DateTime arrivalLimit = emergencyEnd.Add(new TimeSpan(0, 30, 0));
                    // Only allocated flights that have not started boarding are moved. Example
                    // with an 8-hour duration, now 10:00, end 18:00: a flight with an aircraft
                    // departing at 14:00 moves to 18:15, and an arrival due at 16:00 moves to
                    // 18:30. An arrival due at 20:00 gets DelayArrival with the 8-hour span.
                    for (int i = 0; i < allFlights.Length; i++)
                    {
                        flight = allFlights[i];
                        if (flight.isAllocated && !flight.boardingStarted)
                        {
                            if (flight.AircraftIsAssigned && flight.departureTimeDT < emergencyEnd)
                            {
                                flight.DelayDeparture(departureLimit);
                            }
                            else if (flight.arrivalTimeDT < emergencyEnd)
                            {
                                flight.DelayArrival(arrivalLimit);
                            }
                            else
                            {
                                flight.DelayArrival(duration);
                            }
                        }
                    }
                }
                // An open flight planner is refreshed so it shows the changed times, on start and
                // on stop.
                if (FlightPlannerPanelUI.Instance.isDisplayed)
                {
                    FlightPlannerPanelUI.Instance.RefreshPlanner();
                }
                break;
            case Enums.IncidentType.GlobalEconomyCrash:
            case Enums.IncidentType.Pandemic:
                // The passenger modifier is drawn only on the first start: 0.5–0.75 for an economy
                // crash, 0.1–0.5 for a pandemic.
                if (!incident.isActive)
                {
                    incident.modifierValue = type == Enums.IncidentType.GlobalEconomyCrash ? Utils.RandomRangeF(0.5f, 0.75f) : Utils.RandomRangeF(0.1f, 0.5f);
                }
                CommercialFlightModel[] commercialFlights = Singleton<AirTrafficController>.Instance.GetCommercialFlights();
                for (int i = 0; i < commercialFlights.Length; i++)
                {
                    // Only flights not yet allocated, or allocated but not activated and arriving
                    // more than 6 hours from now, are changed. Nearer flights keep their current
                    // passenger values, and stopping restores the factor to 1.
                    if (!commercialFlights[i].isAllocated ||
                    (!commercialFlights[i].isActivated && (commercialFlights[i].arrivalTimeDT - Singleton<TimeController>.Instance.GetCurrentContinuousTime()).TotalHours > 6))
                    {
                        commercialFlights[i].SetFlightPassengerTrafficValues(status ? incident.modifierValue : 1f);
                    }
                }
                break;
            case Enums.IncidentType.OilCrisis:
                // An oil crisis has no direct effect here. Its modifier of 4–8 is only stored, to
                // be read through GetIncidentModifier.
                if (!incident.isActive)
                {
                    incident.modifierValue = Utils.RandomRangeF(4f, 8f);
                }
                break;
            case Enums.IncidentType.PlumbingFailure:
            default:
                break;
        }
    }

    /// <summary>
    /// Checks that the world contains something the incident can affect; types not listed always
    /// pass.
    /// </summary>
    private bool CanActivateIncident(Enums.IncidentType type)
    {
        switch (type)
        {
            case Enums.IncidentType.PowerSurge:
                List<PlaceableItem> allItems = new List<PlaceableItem>();
                Enums.ItemType[] itemTypes = incidentItems[type];
                for (int i = 0; i < itemTypes.Length; i++)
                {
                    allItems.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificItemType(itemTypes[i]).ToList());
                }
                return allItems.Count > 0;
            case Enums.IncidentType.PlumbingFailure:
                return Singleton<BuildingController>.Instance.CheckIfOpenRoomExistsInWorld(Enums.RoomType.Bathroom);
            case Enums.IncidentType.RailwaySignalFailure:
                return Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.SubwayEntrance).Length > 0;
            default:
                return true;

        }
    }

    /// <summary>
    /// Runs the setup of non-passive incidents when they start. Aircraft emergencies look up their
    /// flight, check response capacity and set how many completion steps they need, while a
    /// plumbing failure disables one bathroom. Any failed precondition stops the incident
    /// immediately.
    /// </summary>
    private void ActivateIncident(Incident incident)
    {
        Enums.IncidentType type = incident.type;
        switch (type)
        {
            case Enums.IncidentType.EngineFailure:
            case Enums.IncidentType.EquipmentFailure:
            case Enums.IncidentType.WeatherWarning:
            case Enums.IncidentType.FuelWarning:
            case Enums.IncidentType.InflightMedical:
            case Enums.IncidentType.AirAmbulanceFlight:
            case Enums.IncidentType.InflightSecurity:
            case Enums.IncidentType.BirdStrike:
            case Enums.IncidentType.WheelPuncture:
                if (!incident.isActive)
                {
                    FlightModel emergencyFlight = Singleton<AirTrafficController>.Instance.GetFlightByReferenceID(incident.businessObjectReferenceID);

                    if (emergencyFlight != null)
                    {
                        Enums.VehicleType vehicleType = GetEmergencyResponseVehicleByIncidentType(type);
                        // Each response vehicle requires its building, and types with no vehicle
                        // (Unspecified) pass. A missing building ends the incident with
                        // NoResponseCapacity, and the incident is evaluated.
                        if ((vehicleType == Enums.VehicleType.FireTruck && !CanStartFireEmergency) || (vehicleType == Enums.VehicleType.Ambulance && !CanStartMedicalEmergency) || (vehicleType == Enums.VehicleType.AirportPoliceCar && !CanStartSecurityEmergency))
                        {
                            StopIncident(incident, Enums.IncidentResolveReason.NoResponseCapacity, false);
                            return;
                        }

                        // Completion steps start at 2. Engine failure or bird strike add 1 for
                        // general aviation or 2 otherwise (3 or 4 steps), equipment failure or
                        // wheel puncture add 0 or 1 (2 or 3 steps), and all other types stay at 2.
                        int completionValue = 2;
                        if (type == Enums.IncidentType.EngineFailure || type == Enums.IncidentType.BirdStrike)
                        {
                            completionValue += emergencyFlight.flightType == Enums.FlightType.GeneralAviation ? 1 : 2;
                        }
                        else if (type == Enums.IncidentType.EquipmentFailure || type == Enums.IncidentType.WheelPuncture)
                        {
                            completionValue += emergencyFlight.flightType == Enums.FlightType.GeneralAviation ? 0 : 1;
                        }
                        incident.SetCompletionValues(completionValue);

                        // Commercial emergencies open the flight planner. Any other flight type is
                        // respawned through RespawnGA, and if that fails the incident ends with
                        // NoCapacity.
                        if (emergencyFlight.flightType == Enums.FlightType.Commercial)
                        {
                            Singleton<UIController>.Instance.ToggleFlightPlannerPanel(true);
                        }
                        else if (!Singleton<AirTrafficController>.Instance.RespawnGA(incident.businessObjectReferenceID))
                        {
                            StopIncident(incident, Enums.IncidentResolveReason.NoCapacity, false);
                        }
                    }
                    else
                    {
                        // The flight has vanished, so the incident ends as NoAgent without
                        // evaluation: it is removed at once and costs nothing.
                        StopIncident(incident, Enums.IncidentResolveReason.NoAgent, true);
                    }
                }
                break;
            case Enums.IncidentType.AircraftNotAirworthy:
                // The not-airworthy incident needs 3 completion steps.
                incident.SetCompletionValues(3);
                break;
            case Enums.IncidentType.UnrulyPassenger:
                Debug.Log("[INCIDENT]: " + type.ToString() + " incident not implemented!");
                break;
            case Enums.IncidentType.PassengerDeniedSecurityClearance:
                Debug.Log("[INCIDENT]: " + type.ToString() + " incident not implemented!");
                break;
            case Enums.IncidentType.PassengerDeniedInternationalClearance:
                Debug.Log("[INCIDENT]: " + type.ToString() + " incident not implemented!");
                break;
            case Enums.IncidentType.PlumbingFailure:
                // Picks a random activated bathroom by shuffling the array and taking the first
                // activated entry.
                PlaceableRoom[] bathrooms = Singleton<BuildingController>.Instance.GetArrayOfSpecificRoomType(Enums.RoomType.Bathroom);
                PlaceableRoom bathroom = null;
                Utils.ShuffleList(bathrooms);
                for (int i = 0; i < bathrooms.Length; i++)
                {
                    if (bathrooms[i].isActivated)
                    {
                        bathroom = bathrooms[i];
                        break;
                    }
                }
                if (bathroom != null)
                {
                    List<PlaceableItem> allItems = new List<PlaceableItem>();
                    Enums.ItemType[] itemTypes = incidentItems[type];

                    for (int i = 0; i < itemTypes.Length; i++)
                    {
                        allItems.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificItemType(itemTypes[i]).ToList());
                    }
                    // Items of every plumbing type are gathered, and only those whose parent room
                    // is the chosen bathroom are broken and dirtied. Their count becomes the
                    // number of completion steps, so 2 toilets and 1 sink give 3.
                    int itemCount = 0;
                    for (int i = 0; i < allItems.Count; i++)
                    {
                        PlaceableItem item = allItems[i];
                        if (item.parentRoomReferenceID.Equals(bathroom.ReferenceID))
                        {
                            item.Condition = 0;
                            item.Cleanliness = 0;
                            item.UpdateObjectFunctionality();
                            item.UpdateObjectCleanliness();
                            itemCount++;
                        }
                    }
                    incident.SetCompletionValues(itemCount);
                    incident.SetInvestigatableObject(bathroom, Enums.InteractableObjectType.Room);
                    // The bathroom stays deactivated until a completed resolution reopens it in
                    // ValidateInvestigatableObjectOnIncidentResolvement.
                    bathroom.ToggleActivation(false, false, false);
                }
                else
                {
                    // With no activated bathroom, the incident is dropped without evaluation.
                    StopIncident(incident, Enums.IncidentResolveReason.Unspecified, true);
                }
                break;
            case Enums.IncidentType.PowerSurge:
            case Enums.IncidentType.StaffStrike:
            case Enums.IncidentType.RailwaySignalFailure:
            case Enums.IncidentType.SevereWeather:
            case Enums.IncidentType.VolcanoEruption:
            case Enums.IncidentType.GlobalEconomyCrash:
            case Enums.IncidentType.Pandemic:
            case Enums.IncidentType.OilCrisis:
            default:
                break;
        }
    }

    // Incident related to incidents that require manual action to start (Prompted)
    private Incident GetPromptableIncident(Enums.IncidentType type, FlightModel emergencyFlight = null)
    {
        // Builds an unstarted incident for a prompt, or returns null. For aircraft emergencies
        // with no flight given, it makes up to 10 attempts to pick a random airline of the fitting
        // kind and generate an emergency flight for it. Air ambulance flights use ambulance
        // airlines only, and all other emergencies use non-ambulance airlines.
        if (IsIncidentAircraftEmergencyLanding(type))
        {
            AirlineModel emergencyAirline = null;
            if (emergencyFlight == null)
            {
                // An airline that already holds an unallocated emergency flight generates nothing,
                // and the loop moves on to its next attempt. Finding no airline at all ends the
                // search with null.
                for (int i = 0; i < 10; i++)
                {
                    emergencyAirline = SingletonNonDestroy<BusinessController>.Instance.GetRandomAirline(airline => type == Enums.IncidentType.AirAmbulanceFlight ? airline.isAmbulance : !airline.isAmbulance);
                    if (emergencyAirline == null)
                    {
                        Debug.Log("[INCIDENT]: Could not fetch emergency airline!");
                        return null;
                    }

                    if (emergencyAirline.GetUnallocatedEmergencyFlight() == null)
                    {
                        // The second argument asks for an ambulance flight only for air ambulance
                        // incidents.
                        emergencyAirline.GenerateFlight(true, type == Enums.IncidentType.AirAmbulanceFlight);
                        emergencyFlight = emergencyAirline.GetUnallocatedEmergencyFlight();
                        if (emergencyFlight != null && emergencyFlight != null)
                        {
                            break;
                        }
                    }
                }
            }
            if (emergencyFlight != null)
            {
                // A helicopter engine failure produces no incident: the flight is removed from the
                // flight list instead.
                if (emergencyFlight.isHelicopter && type == Enums.IncidentType.EngineFailure)
                {
                    Singleton<AirTrafficController>.Instance.RemoveFromFlightList(emergencyFlight);
                }
                else
                {
                    // Aircraft emergency incidents carry the flight's referenceID as
                    // businessObjectReferenceID, which the prompt callback and ActivateIncident
                    // use to find the flight. Their object type is Aircraft, but no object is set
                    // yet.
                    return new Incident(type, LocalizationManager.GetLocalizedValueVariables("IncidentController.cs.key.2", LocalizationManager.GetGenericKeyFromEnum(type, true)),
                        GetAircraftEmergencyLandingIncidentText(type, emergencyAirline, emergencyFlight), default, GetIncidentStateType(type), null, Enums.InteractableObjectType.Aircraft, emergencyFlight.referenceID, true);
                }
            }
            else
            {
                Debug.Log("[INCIDENT]: Could not spawn emergency flight!");
            }
        }
        else if (type == Enums.IncidentType.StaffStrike)
        {
            // The staff strike uses the fixed reference "staffStrike" so the prompt callback can
            // find it, and it gets its random 4–6 hour duration up front.
            return new Incident(type, LocalizationManager.GetLocalizedValue("IncidentController.cs.key.4"), LocalizationManager.GetLocalizedValue("IncidentController.cs.key.5"), GetIncidentDuration(type), GetIncidentStateType(type), null, Enums.InteractableObjectType.Unspecified, "staffStrike", false);
        }
        return null;
    }

    /// <summary>
    /// Dialog callback for prompts. Accepting starts an aircraft emergency; for other prompts such
    /// as the strike, accepting only opens the related panel and leaves the incident pending.
    /// Declining stops a refusable incident as Refused, evaluated like any other stop, and starts a
    /// non-refusable one. The prompt notification is removed whenever the incident is found.
    /// </summary>
    private void TryActivatePromptableIncident(string businessObjectReferenceID, bool status)
    {
        Incident emergencyLandingIncident = GetIncident(businessObjectReferenceID);
        if (emergencyLandingIncident != null)
        {
            if (status)
            {
                if (IsIncidentAircraftEmergencyLanding(emergencyLandingIncident.type))
                {
                    StartIncident(emergencyLandingIncident);
                }
                else
                {
                    OpenUIPanelByIncidentType(emergencyLandingIncident.type);
                }
            }
            else
            {
                if (emergencyLandingIncident.canBeRefused)
                {
                    StopIncident(emergencyLandingIncident, Enums.IncidentResolveReason.Refused, false);
                }
                else
                {
                    StartIncident(emergencyLandingIncident);
                }
            }
            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.DialogPrompt, businessObjectReferenceID);
            return;
        }
        Debug.Log("[INCIDENT]: Could not activate emergency landing incident!");
        return;
    }

    /// <summary>
    /// Only the staff strike has a panel here: the staff overview, followed by the union panel.
    /// </summary>
    private void OpenUIPanelByIncidentType(Enums.IncidentType type)
    {
        if (type == Enums.IncidentType.StaffStrike)
        {
            Singleton<UIController>.Instance.OpenManagementPanel(Enums.ManagementPanelType.Staff, Enums.ManagementSpecificPanelType.StaffOverview);
            Singleton<SelectedContractUI>.Instance.ShowUnionPanel();
        }
        else
        {
            Debug.Log("[INCIDENT]: Could not open incident related UI panel!");
        }
    }
    #endregion

    #region IncidentEvaluation
    /// <summary>
    /// Charges the result of a finished incident, using a failure multiplier of 1 minus completion.
    /// At 60% completion the standard fine is 25000 × 0.4 = 10000 and the rating penalty is 50 ×
    /// 0.4 = 20, while a completed incident gets a penalty of 25 instead. Unsecured cargo and
    /// undeiced aircraft ignore completion, with fixed fines of 5000 and 50000 and penalties of 10
    /// and 25.
    /// </summary>
    private void EvaluateIncident(Incident incident, bool forceIncidentFailure = false)
    {
        if (forceIncidentFailure)
        {
            // Forced failure zeroes completion, which gives standard types the full 25000 fine.
            incident.CompletionPercentage = 0;
        }
        float failureMultiplier = (1 - incident.CompletionPercentage);
        // Passed to the rating booster: 1 for a completed incident, 0 otherwise.
        float completionFactor = incident.IsCompleted ? 1f : 0f;

    #region Fine
        float baseFine = 25000f;
        float fine;
        bool isStandardFine = true;
        switch (incident.type)
        {
            case Enums.IncidentType.AircraftCargoNotSecure:
                fine = 5000f;
                isStandardFine = false;
                break;
            case Enums.IncidentType.AircraftNotDeiced:
                fine = 50000f;
                isStandardFine = false;
                break;
            default:
                fine = baseFine * failureMultiplier;
                break;
        }
        #endregion

        #region Rating
        int baseRatingPunishment = 50;
        int ratingPunishment;
        switch (incident.type)
        {
            case Enums.IncidentType.AircraftCargoNotSecure:
                ratingPunishment = 10;
                break;
            case Enums.IncidentType.AircraftNotDeiced:
                ratingPunishment = 25;
                break;
            default:
                ratingPunishment = incident.IsCompleted ? 25 : Utils.RoundToIntLikeANormalPerson(baseRatingPunishment * failureMultiplier);
                break;
        }
        #endregion

        // Occurred incidents get no result notification. Others report completion as a whole
        // percentage (0.6 shows as 60), plus the resolve reason in brackets unless it is
        // Unspecified.
        if (incident.stateType != Enums.IncidentStateType.Occurred)
        {
            string resultText = LocalizationManager.GetLocalizedValueVariables(incident.stateType == Enums.IncidentStateType.Active ? "IncidentController.cs.key.18" : "IncidentController.cs.key.19",
                LocalizationManager.GetGenericKeyFromEnum(incident.type, true).ToLower(),
                (incident.CompletionPercentage * 100f).ToString("N0"),
                incident.resolveReason == Enums.IncidentResolveReason.Unspecified ? "" : " (" + GetResolveReasonString(incident.resolveReason) + ")");
            Singleton<NotificationController>.Instance.SpawnNotification(Enums.NotificationType.Emergency, Vector3.zero, false, null,
                resultText, Enums.NotificationOnClickAction.None);
        }
        // The report email is generated for every evaluated incident, even when no fine applies.
        Singleton<EmailController>.Instance.GenerateSpecificSecurityIncidentReport(incident, fine);
        // Fines and rating penalties apply only to the types in CanIncidentAffectFineAndRating.
        // Strikes, railway failures, weather and economy events are reported but never charged.
        if (CanIncidentAffectFineAndRating(incident.type))
        {
            if (fine > 0f)
            {
                // isStandardFine is false only for the two fixed-fine types.
                Singleton<EconomyController>.Instance.PayFine(fine, isStandardFine);
            }
            if (ratingPunishment > 0)
            {
                Singleton<AirportRatingManager>.Instance.ReportRatingBooster(Enums.RatingType.CurrentSecurityRating, ratingPunishment, completionFactor);
            }
        }
    }

    /// <summary>
    /// Lists the types that can cost money and security rating: all emergency landings, the three
    /// aircraft inspection incidents, power surges and plumbing failures.
    /// </summary>
    private bool CanIncidentAffectFineAndRating(Enums.IncidentType incidentType)
    {
        return IsIncidentAircraftEmergencyLanding(incidentType) || incidentType == Enums.IncidentType.AircraftNotAirworthy || incidentType == Enums.IncidentType.AircraftCargoNotSecure ||
               incidentType == Enums.IncidentType.AircraftNotDeiced || incidentType == Enums.IncidentType.PowerSurge || incidentType == Enums.IncidentType.PlumbingFailure;
    }

    #endregion

    #region IncidentUtility
    /// <summary>
    /// Advances the incident tied to this object, if any; the first match in the list is used.
    /// </summary>
    public void TryIncreaseIncidentCompletion(IInvestigatable incidentObject)
    {
        Incident incident = GetIncident(incidentObject);
        if(incident != null)
        {
            incident.IncreaseCompletion();
        }
    }

    public void TryIncreaseIncidentCompletion(Enums.IncidentType type)
    {
        Incident incident = GetIncident(type);
        if (incident != null)
        {
            incident.IncreaseCompletion();
        }
    }

    /// <summary>
    /// Uses the object lookup whenever an object is given, and does not fall back to the type when
    /// that lookup finds nothing.
    /// </summary>
    public void TryIncreaseIncidentCompletion(IInvestigatable incidentObject, Enums.IncidentType type)
    {
        if(incidentObject != null)
        {
            TryIncreaseIncidentCompletion(incidentObject);
            return;
        }
        TryIncreaseIncidentCompletion(type);
    }

    /// <summary>
    /// Reopens an investigated room only when its incident was handled to completion. Other object
    /// types and unfinished incidents leave the object as it is.
    /// </summary>
    public void ValidateInvestigatableObjectOnIncidentResolvement(bool incidentCorrectlyHandled, IInvestigatable investigatableObject, Enums.InteractableObjectType investigatableObjectType)
    {
        if (investigatableObject == null)
        {
            return;
        }
        if (incidentCorrectlyHandled && investigatableObjectType == Enums.InteractableObjectType.Room)
        {
            ((PlaceableRoom)investigatableObject).ToggleActivation(true, false, false);
        }
    }

    /// <summary>
    /// Centres the camera on the incident's object; incidents without an object are ignored.
    /// </summary>
    public void LocateIncident(Incident incident)
    {
        IInvestigatable investigatableObject = incident.InvestigatableObject;
        if(investigatableObject != null)
        {
            Singleton<CameraController>.Instance.CenterCameraOnObject(investigatableObject.FloorPosition, 5f);
        }
    }

    /// <summary>
    /// Ends an aircraft emergency. Unless ResolvementInProgress is set, evaluation is forced to
    /// fail, and the aircraft is handled by its state. One not yet landing or landed has its
    /// coroutines stopped and its flight cancelled and withdrawn from its airline; one landing or
    /// landed that is on fire is totaled. While resolution is in progress, the aircraft is left
    /// alone and the incident is judged on its actual completion.
    /// </summary>
    private void CancelEmergencyFlight(Incident incident, bool ignoreEvaluation)
    {
        AircraftController aircraftController = incident.InvestigatableObject as AircraftController;
        bool aircraftControllerExists = !incident.ResolvementInProgress;
        if (aircraftControllerExists)
        {
            if (aircraftController == null || (!aircraftController.isLanding && !aircraftController.am.hasLanded))
            {
                if (aircraftController != null)
                {
                    aircraftController.StopAllCoroutines();
                }
                // The flight's related job tasks are completed so none remain open for a cancelled
                // flight.
                FlightModel flight = Singleton<AirTrafficController>.Instance.GetFlightByReferenceID(incident.businessObjectReferenceID);
                if (flight != null)
                {
                    if (flight is CommercialFlightModel commercialEmergency)
                    {
                        commercialEmergency.Airline.RemoveFlight(commercialEmergency);
                    }
                    flight.CancelFlight(true);
                    Singleton<JobTaskController>.Instance.CompleteAllRelatedBusinessJobTasks(flight.referenceID);
                }
            }
            else if (aircraftController.IsOnFire)
            {
                aircraftController.SetAsTotaled();
            }
        }
        ResolveIncident(incident, aircraftControllerExists, ignoreEvaluation);
    }

    /// <summary>
    /// Plays the SOS sound, waits 1.5 seconds of scaled game time, then plays the type's own clip
    /// if the type has one.
    /// </summary>
    private IEnumerator PlayIncidentAudio(Enums.IncidentType incidentType)
    {
        Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.SOS);
        yield return new WaitForSeconds(1.5f);
        Enums.AudioClip audioClip = Enums.AudioClip.None;
        switch (incidentType)
        {
            case Enums.IncidentType.EngineFailure:
            case Enums.IncidentType.EquipmentFailure:
            case Enums.IncidentType.WeatherWarning:
            case Enums.IncidentType.FuelWarning:
            case Enums.IncidentType.InflightMedical:
            case Enums.IncidentType.AirAmbulanceFlight:
            case Enums.IncidentType.InflightSecurity:
            case Enums.IncidentType.BirdStrike:
            case Enums.IncidentType.WheelPuncture:
                audioClip = Enums.AudioClip.IncidentEmergencyLanding;
                break;
            case Enums.IncidentType.UnrulyPassenger:
            case Enums.IncidentType.PassengerDeniedInternationalClearance:
            case Enums.IncidentType.PassengerDeniedSecurityClearance:
            case Enums.IncidentType.AircraftCargoNotSecure:
            case Enums.IncidentType.AircraftNotDeiced:
                break;
            case Enums.IncidentType.PowerSurge:
                audioClip = Enums.AudioClip.IncidentPowerSurge;
                break;
            case Enums.IncidentType.PlumbingFailure:
                audioClip = Enums.AudioClip.IncidentPlumbingFailure;
                break;
            case Enums.IncidentType.RailwaySignalFailure:
                audioClip = Enums.AudioClip.IncidentRailwaySignalFailure;
                break;
            case Enums.IncidentType.SevereWeather:
                audioClip = Enums.AudioClip.IncidentSevereWeather;
                break;
            case Enums.IncidentType.VolcanoEruption:
                audioClip = Enums.AudioClip.IncidentVolcano;
                break;
            case Enums.IncidentType.GlobalEconomyCrash:
                audioClip = Enums.AudioClip.IncidentGlobalEconomyCrash;
                break;
            case Enums.IncidentType.Pandemic:
                audioClip = Enums.AudioClip.IncidentPandemic;
                break;
            case Enums.IncidentType.OilCrisis:
                audioClip = Enums.AudioClip.IncidentOilCrisis;
                break;
            case Enums.IncidentType.AircraftNotAirworthy:
                audioClip = Enums.AudioClip.IncidentAircraftNotAirworthy;
                break;
            default:
                break;
        }
        if (audioClip != Enums.AudioClip.None)
        {
            Singleton<AudioController>.Instance.PlayAudio(audioClip,false,.75f);
        }
    }

    #endregion

    #region GetIncident

    /// <summary>
    /// Returns the first incident of the type in list order, in any state, or null.
    /// </summary>
    public Incident GetIncident(Enums.IncidentType type)
    {
        for (int i = 0; i < allIncidents.Count; i++)
        {
            if (allIncidents[i].type == type)
            {
                return allIncidents[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Matches by reference, so passing null returns the first incident that has no object.
    /// </summary>
    public Incident GetIncident(IInvestigatable investigatableObject)
    {
        for (int i = 0; i < allIncidents.Count; i++)
        {
            if (allIncidents[i].InvestigatableObject == investigatableObject)
            {
                return allIncidents[i];
            }
        }
        return null;
    }
    public bool DoesIncidentExistForObject(IInvestigatable investigatableObject)
    {
        return GetIncident(investigatableObject) != null;
    }
    /// <summary>
    /// Looks an incident up by businessObjectReferenceID, the link from prompts, flights and the
    /// staff strike back to their incident.
    /// </summary>
    public Incident GetIncident(string businessObjectReferenceID)
    {
        for (int i = 0; i < allIncidents.Count; i++)
        {
            if (allIncidents[i].businessObjectReferenceID.Equals(businessObjectReferenceID))
            {
                return allIncidents[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns a new list, so callers can change it without changing which incidents are tracked.
    /// </summary>
    public List<Incident> GetAllIncidents()
    {
        return allIncidents.ToList();
    }

    private int GetNbrOfIncidents()
    {
        return allIncidents.Count;
    }

    /// <summary>
    /// Counts incidents whose object type equals the given one when include is true, or differs
    /// from it when include is false. With three incidents of which one is Aircraft, (Aircraft,
    /// true) gives 1 and (Aircraft, false) gives 2.
    /// </summary>
    public int GetNbrOfIncidents(Enums.InteractableObjectType investigatableObjectType, bool include = true)
    {
        int count = 0;
        for (int i = 0; i < allIncidents.Count; i++)
        {
            if(include == (allIncidents[i].investigatableObjectType == investigatableObjectType))
            {
                count++;
            }
        }
        return count;
    }
    #endregion

    #region IncidentInformation
    /// <summary>
    /// Sorts types into three states. Active incidents are set up by ActivateIncident and worked
    /// off through completion steps. Passive incidents are timed world effects applied and undone
    /// by ActivateDeactivatePassiveIncident, and Occurred incidents are evaluated immediately and
    /// never tracked.
    /// </summary>
    private Enums.IncidentStateType GetIncidentStateType(Enums.IncidentType type)
    {
        switch (type)
        {
            case Enums.IncidentType.EngineFailure:
            case Enums.IncidentType.EquipmentFailure:
            case Enums.IncidentType.WeatherWarning:
            case Enums.IncidentType.FuelWarning:
            case Enums.IncidentType.InflightMedical:
            case Enums.IncidentType.AirAmbulanceFlight:
            case Enums.IncidentType.InflightSecurity:
            case Enums.IncidentType.PlumbingFailure:
            case Enums.IncidentType.AircraftNotAirworthy:
            case Enums.IncidentType.BirdStrike:
            case Enums.IncidentType.WheelPuncture:
            case Enums.IncidentType.UnrulyPassenger:
            case Enums.IncidentType.PassengerDeniedSecurityClearance:
            case Enums.IncidentType.PassengerDeniedInternationalClearance:
                return Enums.IncidentStateType.Active;
            case Enums.IncidentType.StaffStrike:
            case Enums.IncidentType.PowerSurge:
            case Enums.IncidentType.RailwaySignalFailure:
            case Enums.IncidentType.SevereWeather:
            case Enums.IncidentType.VolcanoEruption:
            case Enums.IncidentType.GlobalEconomyCrash:
            case Enums.IncidentType.Pandemic:
            case Enums.IncidentType.OilCrisis:
                return Enums.IncidentStateType.Passive;
            case Enums.IncidentType.AircraftCargoNotSecure:
            case Enums.IncidentType.AircraftNotDeiced:
                return Enums.IncidentStateType.Occurred;
            default:
                Debug.Log("[INCIDENT]: An incident state was not correctly returned!");
                return Enums.IncidentStateType.Unspecified;
        }
    }

    /// <summary>
    /// Draws a random duration per type, and the number of TimeSpan constructor arguments decides
    /// the units. A power surge lasts 1–3 hours plus 0–59 minutes, a volcano 6–12 hours, and an
    /// economy crash 2–4 days plus 0–23 hours. An oil crisis lasts 1–2 days, 0–23 hours and 0–59
    /// minutes.
    /// </summary>
    private TimeSpan GetIncidentDuration(Enums.IncidentType type)
    {
        switch (type)
        {
            case Enums.IncidentType.StaffStrike:
                return new TimeSpan(Utils.RandomRangeI(4f, 6f),0,0);
            case Enums.IncidentType.PowerSurge:
            case Enums.IncidentType.RailwaySignalFailure:
                return new TimeSpan(Utils.RandomRangeI(1f, 3f), Utils.RandomRangeI(0f, 59f), 0);
            case Enums.IncidentType.VolcanoEruption:
                return new TimeSpan(0, Utils.RandomRangeI(6f, 12f), 0, 0, 0);
            case Enums.IncidentType.SevereWeather:
                Debug.Log("[INCIDENT]: Severe weather duration is generated by weather system!");
                return new TimeSpan();
            case Enums.IncidentType.GlobalEconomyCrash:
                return new TimeSpan(Utils.RandomRangeI(2f, 4f), Utils.RandomRangeI(0f, 23f), 0, 0);
            case Enums.IncidentType.Pandemic:
                return new TimeSpan(Utils.RandomRangeI(1f, 3f), Utils.RandomRangeI(0f, 23f), 0, 0);
            case Enums.IncidentType.OilCrisis:
                return new TimeSpan(Utils.RandomRangeI(1f, 2f), Utils.RandomRangeI(0f, 23f), Utils.RandomRangeI(0f, 59f), 0, 0);
            default:
                return new TimeSpan();
        }
    }

    /// <summary>
    /// Allows a type again once more than a random number of days, from a range per type, has
    /// passed since its last stop. For example, a power surge last stopped 3.5 days ago passes if
    /// the draw is 3, but not if it is 4 or 5. Types never recorded, and types not listed, always
    /// pass.
    /// </summary>
    private bool HasIncidentCooledDown(Enums.IncidentType type)
    {
        DateTime mostRecentIncidentDateTime = Singleton<AirportController>.Instance.AirportData.GetTimeOfMostRecentIncident(type);
        if (mostRecentIncidentDateTime == default)
        {
            return true;
        }
        int iterationDaysMin;
        int iterationDaysMax;
        switch (type)
        {
            case Enums.IncidentType.PowerSurge:
                iterationDaysMin = 3;
                iterationDaysMax = 5;
                break;
            case Enums.IncidentType.RailwaySignalFailure:
                iterationDaysMin = 2;
                iterationDaysMax = 4;
                break;
            case Enums.IncidentType.VolcanoEruption:
                iterationDaysMin = 10;
                iterationDaysMax = 15;
                break;
            case Enums.IncidentType.SevereWeather:
                iterationDaysMin = 4;
                iterationDaysMax = 6;
                break;
            case Enums.IncidentType.GlobalEconomyCrash:
                iterationDaysMin = 16;
                iterationDaysMax = 24;
                break;
            case Enums.IncidentType.Pandemic:
                iterationDaysMin = 24;
                iterationDaysMax = 48;
                break;
            case Enums.IncidentType.OilCrisis:
                iterationDaysMin = 20;
                iterationDaysMax = 28;
                break;
            default:
                return true;
        }
        return (Singleton<TimeController>.Instance.GetCurrentContinuousTime() - mostRecentIncidentDateTime).TotalDays > Utils.RandomRangeI(iterationDaysMin, iterationDaysMax);
    }

    /// <summary>
    /// Gives the prompt length passed to the dialog: 30 for aircraft emergencies, and
    /// MINUTES_SAVE_RESOLVED (60) for all others.
    /// </summary>
    private int GetIncidentPromptLength(Enums.IncidentType type)
    {
        if (!IsIncidentAircraftEmergencyLanding(type))
        {
            return MINUTES_SAVE_RESOLVED;
        }
        return 30;
    }

    /// <summary>
    /// Reads the modifier drawn when an economy crash, pandemic or oil crisis first started, taken
    /// from the first incident of that type.
    /// </summary>
    public float GetIncidentModifier(Enums.IncidentType type)
    {
        return GetIncident(type).modifierValue;
    }

    /// <summary>
    /// Maps an item type to the incident that can break it, and returns that type only while such
    /// an incident is active; otherwise it returns Unspecified.
    /// </summary>
    public Enums.IncidentType GetActiveIncidentTypeByItemType(Enums.ItemType type)
    {
        Enums.IncidentType incidentType = GetIncidentByItemType(type);
        for (int i = 0; i < allIncidents.Count; i++)
        {
            if (allIncidents[i].type == incidentType && allIncidents[i].isActive)
            {
                return incidentType;
            }
        }
        return Enums.IncidentType.Unspecified;
    }

    /// <summary>
    /// Builds the notification text. Aircraft inspection and passenger types cast the object to
    /// AircraftController or PassengerController and fill the text from its flight, using "GA" as
    /// the airline when that flight is not commercial. The other handled types use fixed localized
    /// texts.
    /// </summary>
    private string GetIncidentText(Enums.IncidentType type, IInvestigatable investigatableObject = null)
    {
        switch (type)
        {
            case Enums.IncidentType.PowerSurge:
                return LocalizationManager.GetLocalizedValue("IncidentController.cs.key.6");
            case Enums.IncidentType.PlumbingFailure:
                return LocalizationManager.GetLocalizedValue("IncidentController.cs.key.7");
            case Enums.IncidentType.SevereWeather:
                return LocalizationManager.GetLocalizedValue("IncidentController.cs.key.8");
            case Enums.IncidentType.RailwaySignalFailure:
                return LocalizationManager.GetLocalizedValue("IncidentController.cs.key.9");
            case Enums.IncidentType.VolcanoEruption:
                return LocalizationManager.GetLocalizedValue("IncidentController.cs.key.10");
            case Enums.IncidentType.GlobalEconomyCrash:
                return LocalizationManager.GetLocalizedValue("IncidentController.cs.key.11");
            case Enums.IncidentType.Pandemic:
                return LocalizationManager.GetLocalizedValue("IncidentController.cs.key.12");
            case Enums.IncidentType.OilCrisis:
                return LocalizationManager.GetLocalizedValue("IncidentController.cs.key.13");
            case Enums.IncidentType.AircraftNotAirworthy:
            case Enums.IncidentType.AircraftCargoNotSecure:
            case Enums.IncidentType.AircraftNotDeiced:
                FlightModel flight = ((AircraftController)investigatableObject).FlightModel;
                AirlineModel airline = (flight as CommercialFlightModel) is CommercialFlightModel cargo ? cargo.Airline : null;
                if (type == Enums.IncidentType.AircraftNotAirworthy)
                {
                    return LocalizationManager.GetLocalizedValueVariables("IncidentController.cs.key.14", airline != null ? airline.businessName : "GA", flight.departureFlightNbr, flight.departureRoute.ToAirport.airportIATACode, Utils.GetTimeBasedOnUnitSystem(flight.departureTimeDT, GameSettingManager.AmPM, false));
                }
                else if (type == Enums.IncidentType.AircraftCargoNotSecure)
                {
                    return LocalizationManager.GetLocalizedValueVariables("IncidentController.cs.key.28", flight.departureFlightNbr);
                }
                else if (type == Enums.IncidentType.AircraftNotDeiced)
                {
                    return LocalizationManager.GetLocalizedValueVariables("IncidentController.cs.key.29", flight.departureFlightNbr);
                }
                return "N/A";
            case Enums.IncidentType.UnrulyPassenger:
                PassengerController unruly = ((PassengerController)investigatableObject);
                CommercialFlightModel unrulyFlight = unruly.PassengerModel.CurrentFlight;
                return LocalizationManager.GetLocalizedValueVariables("IncidentController.cs.key.15", unruly.PassengerModel.FullName, unrulyFlight.Airline.businessName, unrulyFlight.departureFlightNbr);
            case Enums.IncidentType.PassengerDeniedSecurityClearance:
                PassengerController deniedSecurityClearance = ((PassengerController)investigatableObject);
                CommercialFlightModel securityFlight = deniedSecurityClearance.PassengerModel.CurrentFlight;
                return LocalizationManager.GetLocalizedValueVariables("IncidentController.cs.key.16", deniedSecurityClearance.PassengerModel.FullName, securityFlight.Airline.businessName, securityFlight.departureFlightNbr);
            case Enums.IncidentType.PassengerDeniedInternationalClearance:
                PassengerController deniedInternationalClearance = ((PassengerController)investigatableObject);
                CommercialFlightModel internationalFlight = deniedInternationalClearance.PassengerModel.CurrentFlight;
                return LocalizationManager.GetLocalizedValueVariables("IncidentController.cs.key.17", deniedInternationalClearance.PassengerModel.FullName, internationalFlight.Airline.businessName, internationalFlight.departureFlightNbr);
            default:
                Debug.Log("[INCIDENT]: An incident text was not correctly returned!");
                return "N/A";
        }
    }
    
    /// <summary>
    /// Air ambulance texts insert the flight number, weight class and "48". Other emergency texts
    /// add the airline (or "GA"), type and response vehicle, plus "30". These match the no-agent
    /// timeouts in UpdateIncidentProgression, where 2880 minutes is 48 hours.
    /// </summary>
    private string GetAircraftEmergencyLandingIncidentText(Enums.IncidentType type, AirlineModel airline, FlightModel emergencyFlight)
    {
        if (type == Enums.IncidentType.AirAmbulanceFlight)
        {
            return LocalizationManager.GetLocalizedValueVariables("IncidentController.cs.key.27", emergencyFlight.departureFlightNbr, LocalizationManager.GetGenericKeyFromEnum(emergencyFlight.weightClass, true).ToLower(), "48");
        }
        return LocalizationManager.GetLocalizedValueVariables("IncidentController.cs.key.3", airline != null ? airline.businessName : "GA", emergencyFlight.departureFlightNbr, LocalizationManager.GetGenericKeyFromEnum(emergencyFlight.weightClass, true).ToLower(), LocalizationManager.GetGenericKeyFromEnum(type, true).ToLower(), LocalizationManager.GetGenericKeyFromEnum(GetEmergencyResponseVehicleByIncidentType(type), true).ToLower(), "30");
    }

    /// <summary>
    /// Spawning needs an active system and fewer than five tracked incidents, resolved ones
    /// included.
    /// </summary>
    private bool CanSpawnIncident()
    {
        if (!IncidentSystemActive)
        {
            return false;
        }
        return GetNbrOfIncidents() < MAX_NBR_INCIDENTS;
    }

    /// <summary>
    /// True when any incident of the type is flagged active; a pending prompt does not count.
    /// </summary>
    public bool IsIncidentActive(Enums.IncidentType type)
    {
        for (int i = 0; i < allIncidents.Count; i++)
        {
            if (allIncidents[i].type == type && allIncidents[i].isActive)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// The nine aircraft emergency landing types. They take the CancelEmergencyFlight path in
    /// StopIncident and the 30-minute prompt.
    /// </summary>
    private bool IsIncidentAircraftEmergencyLanding(Enums.IncidentType type)
    {
        return type == Enums.IncidentType.EngineFailure || type == Enums.IncidentType.EquipmentFailure || type == Enums.IncidentType.FuelWarning ||
               type == Enums.IncidentType.InflightMedical || type == Enums.IncidentType.InflightSecurity || type == Enums.IncidentType.WeatherWarning ||
               type == Enums.IncidentType.BirdStrike || type == Enums.IncidentType.WheelPuncture || type == Enums.IncidentType.AirAmbulanceFlight;
    }

    /// <summary>
    /// An emergency landing that is neither active nor resolved is one still waiting for the
    /// player's answer.
    /// </summary>
    public bool DoesPromptedAircraftEmergencyLandingIncidentExist()
    {
        for (int i = 0; i < allIncidents.Count; i++)
        {
            if (IsIncidentAircraftEmergencyLanding(allIncidents[i].type) && !allIncidents[i].isActive && !allIncidents[i].IsResolved)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Running severe weather or volcano incidents block new aircraft emergency prompts through
    /// CanPromptAircraftEmergency.
    /// </summary>
    public bool IsActiveEmergencyBlockingAirTraffic()
    {
        for (int i = 0; i < allIncidents.Count; i++)
        {
            Enums.IncidentType type = allIncidents[i].type;
            if (type == Enums.IncidentType.SevereWeather || type == Enums.IncidentType.VolcanoEruption)
            {
                if (allIncidents[i].isActive && !allIncidents[i].IsResolved)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first incident type whose item list contains the item. For any other item,
    /// FirstOrDefault yields a default pair, so the enum's default value is returned.
    /// </summary>
    public Enums.IncidentType GetIncidentByItemType(Enums.ItemType itemType)
    {
        return incidentItems.FirstOrDefault(x => x.Value.Contains(itemType)).Key;
    }

    /// <summary>
    /// Prefers an active severe weather incident; otherwise it returns the volcano incident in any
    /// state, or null.
    /// </summary>
    public Incident GetFlightPlannerBlockingIncident()
    {
        return IsIncidentActive(Enums.IncidentType.SevereWeather) ? GetIncident(Enums.IncidentType.SevereWeather) : GetIncident(Enums.IncidentType.VolcanoEruption);
    }

    /// <summary>
    /// Engine failures and bird strikes need a fire truck, medical and air ambulance cases an
    /// ambulance, and security cases a police car. Every other type needs no vehicle.
    /// </summary>
    public Enums.VehicleType GetEmergencyResponseVehicleByIncidentType(Enums.IncidentType type)
    {
        if (type == Enums.IncidentType.EngineFailure || type == Enums.IncidentType.BirdStrike)
        {
            return Enums.VehicleType.FireTruck;
        }
        else if (type == Enums.IncidentType.InflightMedical || type == Enums.IncidentType.AirAmbulanceFlight)
        {
            return Enums.VehicleType.Ambulance;
        }
        else if (type == Enums.IncidentType.InflightSecurity)
        {
            return Enums.VehicleType.AirportPoliceCar;
        }
        return Enums.VehicleType.Unspecified;
    }

    /// <summary>
    /// Returns false, without throwing, for incident types that have no item list.
    /// </summary>
    public bool IsIncidentItem(Enums.IncidentType incidentType, Enums.ItemType itemType)
    {
        return incidentItems.TryGetValue(incidentType, out Enums.ItemType[] itemTypes) && itemTypes.Contains(itemType);
    }

    #endregion

    #region IncidentDebug

    /// <summary>
    /// Stops every active incident of the type as Completed. StopIncident keeps entries listed on
    /// this path, so the forward loop skips none.
    /// </summary>
    public void ForceCompleteIncident(Enums.IncidentType type)
    {
        for (int i = 0; i < allIncidents.Count; i++)
        {
            if (allIncidents[i].type == type && allIncidents[i].isActive)
            {
                StopIncident(allIncidents[i], Enums.IncidentResolveReason.Completed, false);
            }
        }
    }

    /// <summary>
    /// Grade bands: 0.95 and up is A, then B from 0.9, C from 0.8, D from 0.5, E from 0.25, and F
    /// below that, so 0.92 is B. Only NaN fails every comparison and gets 'N'.
    /// </summary>
    public char GetIncidentHandlingGrade(float completionPercentage)
    {
        if (completionPercentage >= 0.95f) return 'A';
        if (completionPercentage < 0.95f && completionPercentage >= 0.9f) return 'B';
        if (completionPercentage < 0.9f && completionPercentage >= 0.8f) return 'C';
        if (completionPercentage < 0.8f && completionPercentage >= 0.5f) return 'D';
        if (completionPercentage < 0.5f && completionPercentage >= 0.25f) return 'E';
        if (completionPercentage < 0.25f) return 'F';
        return 'N';
    }
    /// <summary>
    /// Gives the text shown in brackets after an evaluation; Unspecified and unlisted reasons give
    /// an empty string.
    /// </summary>
    public string GetResolveReasonString(Enums.IncidentResolveReason resolveReason)
    {
        switch (resolveReason)
        {
            case Enums.IncidentResolveReason.Completed:
                return LocalizationManager.GetLocalizedValue("IncidentController.cs.key.20");
            case Enums.IncidentResolveReason.MaxDurationReached:
                return LocalizationManager.GetLocalizedValue("IncidentController.cs.key.21");
            case Enums.IncidentResolveReason.NoCapacity:
                return LocalizationManager.GetLocalizedValue("IncidentController.cs.key.22");
            case Enums.IncidentResolveReason.NoResponseCapacity:
                return LocalizationManager.GetLocalizedValue("IncidentController.cs.key.26");
            case Enums.IncidentResolveReason.NoExtinguish:
                return LocalizationManager.GetLocalizedValue("IncidentController.cs.key.23");
            case Enums.IncidentResolveReason.Refused:
                return LocalizationManager.GetLocalizedValue("IncidentController.cs.key.24");
            case Enums.IncidentResolveReason.NoAgent:
                return LocalizationManager.GetLocalizedValue("IncidentController.cs.key.25");
            default:
                return "";
        }
    }

    /// <summary>
    /// Types without a colour of their own log a message and fall back to light red.
    /// </summary>
    public Color GetIncidentColor(Enums.IncidentType type)
    {
        switch (type)
        {
            case Enums.IncidentType.StaffStrike:
            case Enums.IncidentType.PowerSurge:
            case Enums.IncidentType.PlumbingFailure:
            case Enums.IncidentType.VolcanoEruption:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.lightOrange;
            case Enums.IncidentType.RailwaySignalFailure:
            case Enums.IncidentType.SevereWeather:
                return Color.white;
            case Enums.IncidentType.GlobalEconomyCrash:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
            case Enums.IncidentType.OilCrisis:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack;
            default:
                Debug.Log("[INCIDENT]: An inident sprite was not correctly returned!");
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
        }
    }

    /// <summary>
    /// Severe weather borrows the weather controller's hurricane icon, and unlisted types log a
    /// message and return null.
    /// </summary>
    public Sprite GetIncidentIcon(Enums.IncidentType type)
    {
        switch (type)
        {
            case Enums.IncidentType.EngineFailure:
            case Enums.IncidentType.EquipmentFailure:
            case Enums.IncidentType.WeatherWarning:
            case Enums.IncidentType.FuelWarning:
            case Enums.IncidentType.InflightMedical:
            case Enums.IncidentType.AirAmbulanceFlight:
            case Enums.IncidentType.InflightSecurity:
            case Enums.IncidentType.AircraftNotAirworthy:
            case Enums.IncidentType.BirdStrike:
            case Enums.IncidentType.WheelPuncture:
                return SingletonNonDestroy<DataPlaceholderUI>.Instance.UIAircraft;
            case Enums.IncidentType.UnrulyPassenger:
            case Enums.IncidentType.PassengerDeniedSecurityClearance:
            case Enums.IncidentType.PassengerDeniedInternationalClearance:
                return SingletonNonDestroy<DataPlaceholderUI>.Instance.UIPassenger;
            case Enums.IncidentType.PowerSurge:
            case Enums.IncidentType.PlumbingFailure:
                return SingletonNonDestroy<DataPlaceholderUI>.Instance.UITools;
            case Enums.IncidentType.RailwaySignalFailure:
                return SingletonNonDestroy<DataPlaceholderUI>.Instance.subwayIcon;
            case Enums.IncidentType.StaffStrike:
                return SingletonNonDestroy<DataPlaceholderUI>.Instance.UIStaff;
            case Enums.IncidentType.VolcanoEruption:
                return SingletonNonDestroy<DataPlaceholderUI>.Instance.volcanoEruptionIcon;
            case Enums.IncidentType.SevereWeather:
                return Singleton<WeatherController>.Instance.GetWeatherIcon(Enums.WeatherState.SevereHurricane, Enums.DayState.Noon);
            case Enums.IncidentType.GlobalEconomyCrash:
                return SingletonNonDestroy<DataPlaceholderUI>.Instance.globalEconomyCrashIcon;
            case Enums.IncidentType.Pandemic:
                return SingletonNonDestroy<DataPlaceholderUI>.Instance.pandemicIcon;
            case Enums.IncidentType.OilCrisis:
                return SingletonNonDestroy<DataPlaceholderUI>.Instance.oilCrisisIcon;
            case Enums.IncidentType.AircraftCargoNotSecure:
            case Enums.IncidentType.AircraftNotDeiced:
                return SingletonNonDestroy<DataPlaceholderUI>.Instance.UICheckMark;
            default:
                Debug.Log("[INCIDENT]: An incident sprite was not correctly returned!");
                return null;
        }
    }

    /// <summary>
    /// Emergency steps are shown for emergency landings and for unairworthy aircraft.
    /// </summary>
    public bool DisplayEmergencySteps(Enums.IncidentType type)
    {
        return IsIncidentAircraftEmergencyLanding(type) || type == Enums.IncidentType.AircraftNotAirworthy;
    }
    /// <summary>
    /// Restores saved incidents. Each is added, which reports a statistic, and started with
    /// serialized true, so saved start times are kept and the volcano's weather is restored with
    /// the serialized flag.
    /// </summary>
    public void SetAllIncidents(List<Incident> incidents)
    {
        if (allIncidents == null)
        {
            allIncidents = new List<Incident>();
        }
        for (int i = 0; i < incidents.Count; i++)
        {
            AddIncident(incidents[i]);
            StartIncident(incidents[i], true);
        }
    }

    /// <summary>
    /// Clears strike status on the staff whenever no strike incident is active.
    /// </summary>
    public void ValidateIncidents()
    {
        if(!IsIncidentActive(Enums.IncidentType.StaffStrike))
        {
            Singleton<JobTaskController>.Instance.SetStaffOnStrikeStatus(false, true);
        }
    }

    /// <summary>
    /// Test hook. For AircraftNotAirworthy it lowers the operation condition of the first landed,
    /// unbroken commercial aircraft to a random 0–0.25 and logs whether one was found; other types
    /// only log false.
    /// </summary>
    public void TestInvokeIncident(Enums.IncidentType type)
    {
        bool validInvokation = false;
        switch (type)
        {
            case Enums.IncidentType.AircraftNotAirworthy:
                AircraftController[] aircrafts = Singleton<AirTrafficController>.Instance.GetAircraftList();
                for (int i = 0; i < aircrafts.Length; i++)
                {
                    if (aircrafts[i].am.hasLanded 
                     && aircrafts[i].FlightModel.flightType == Enums.FlightType.Commercial 
                     && !aircrafts[i].IsBroken)
                    {
                        aircrafts[i].OperationCondition = Utils.RandomRangeF(0, 0.25f);
                        validInvokation = true;
                        break;
                    }
                }
                break;
            default:
                break;
        }

        Debug.Log("[INCIDENT]: " + type.ToString() + " test executed: " + validInvokation.ToString());
    }

    /// <summary>
    /// Stops everything without evaluation, which removes each incident from the list, so it walks
    /// backwards to keep the remaining indices valid.
    /// </summary>
    public void StopAllIncidents()
    {
        for (int i = allIncidents.Count - 1; i >= 0; i--)
        {
            if (allIncidents[i] != null)
            {
                StopIncident(allIncidents[i], Enums.IncidentResolveReason.Unspecified, true);
            }
        }
    }

    #endregion
}
