/*
 * Tracks the airport's research projects. It builds the catalogue of ordinary, conditional and
 * static projects, records which are unlocked and completed, runs up to nbrOfProjects of them at
 * once in slots, and answers whether an item or structure variation is unlocked.
 * InitializeProgression must run first: it creates the lists and subscribes to TimeController,
 * after which each NotifyMinuteHasPassedInstant advances slotted projects by admin productivity
 * and moves static programs' efficiency toward 1 or 0. Completing a project unlocks its
 * nextProjects, records it in AirportController's AirportData and tells every
 * IObserverCompletedProject subscriber. Admins are counted rather than tied to projects:
 * AddAdminToProject refuses additions when none are free, and RemoveAdminReasonFired takes an
 * assignment back when a fired admin leaves none spare.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class ProgressionManager : Singleton<ProgressionManager>, IObserverMinutesTimeInstant
{
    /// <summary>
    /// Number of slots for projects that run at the same time. InitializeProgression sizes
    /// activeProjects from it, and TotalNbrAssignedAdmins and RemoveAdminReasonFired loop up to it,
    /// so it must not change after initialization.
    /// </summary>
    [HideInInspector] public int nbrOfProjects = 3;
    /// <summary>
    /// Every regular, conditional and static project. GenerateProjects sorts it by group and then
    /// by duration, and helicopter projects are appended after that sort when the DLC is owned.
    /// GetProject returns the first entry whose type matches.
    /// </summary>
    [HideInInspector] public List<Project> allProjects;
    /// <summary>
    /// Entries that are not real research projects. Only their type is used, to send observer
    /// notifications through CompleteNotProject. GenerateProjects fills it with a single AOTYWinner
    /// entry.
    /// </summary>
    public List<Project> notProjects;
    /// <summary>
    /// Growth factor for each admin beyond minAdmins. Progress is multiplied by this value raised
    /// to (effective admins minus minAdmins). With 1.2, two admins above the minimum give 1.44, and
    /// one admin short gives about 0.83.
    /// </summary>
    public float additionalAdminProgressionBoost = 1.2f;
    /// <summary>
    /// Integer value of the first static program type, set once in InitializeProgression.
    /// </summary>
    private int staticEnumStart;
    public GameObject projectCompletionIcon;

    #region Variables

    /// <summary>
    /// Every admin employee registered through AddAdmin. It stays null until InitializeProgression;
    /// in that state AddAdmin drops admins and GetNbrHiredAdmins reports 0.
    /// </summary>
    private List<EmployeeController> allAdmins;
    /// <summary>
    /// Listeners told about completions and resets. Subscribe ignores duplicates, and
    /// NotifyObservers calls them in subscription order.
    /// </summary>
    private List<IObserverCompletedProject> projectObservers;

    // Class variables
    private Project[] activeProjects;
    /// <summary>
    /// Slot that StartProject and PauseProject act on, so callers set it before calling either.
    /// StartProjectFromSerializedData leaves it at the last saved slot index.
    /// </summary>
    [HideInInspector] public int projectToSetIndex;
    /// <summary>
    /// Localized heading fetched once at initialization. Completion notifications show it in bold
    /// above the project title.
    /// </summary>
    private string completedMessage;
    /// <summary>
    /// Color of the employee section that GetUnlockableColoredList builds for CommercialLicense.
    /// </summary>
    public Color empColor;
    /// <summary>
    /// Color of the program section that GetUnlockableColoredList builds for the three
    /// static-unlocking projects.
    /// </summary>
    public Color programColor;

    /// <summary>
    /// Copies of ProductivityBoost's modifier, efficiency and assigned admins.
    /// UpdateCachedProjectModifierValues refreshes them at initialization and after each tick's
    /// update. GetStaticModifier uses them for that program instead of a lookup, so admin changes
    /// made between ticks take effect only after the next refresh.
    /// </summary>
    private float staticSevenProjectModifierValue;
    private float staticSevenProjectEfficiencyValue;
    private float staticSevenProjectAssignedAdminsValue;

    #endregion

    #region Projects

    /// <summary>
    /// Builds the project lists and empty slots, then unlocks the starting projects. A loaded game
    /// replays its completed and started projects on top of this afterwards.
    /// </summary>
    public void InitializeProgression()
    {
        // Creating new lists here also discards any admins and observers registered before, so
        // calling this a second time starts both from empty.
        allAdmins = new List<EmployeeController>();
        projectObservers = new List<IObserverCompletedProject>();
        // Slots start empty (null). A loaded game fills them later through
        // StartProjectFromSerializedData.
        activeProjects = new Project[nbrOfProjects];
        completedMessage = LocalizationManager.GetLocalizedValue("project.key.completed");
        // The 12 bonus programs run from UpkeepReduction to UnionRelations.
        staticEnumStart = (int)Enums.SpecificProjectType.UpkeepReduction;

        // GenerateProjects appends to this list and then replaces allProjects with a sorted copy,
        // so the list must exist before that call.
        allProjects = new List<Project>();
        GenerateProjects();
        // Helicopter projects are added after the sort, so they sit at the end of allProjects
        // whatever their group.
        if (DLCManager.OwnsHelicopterDLC)
        {
            AddHelicopterProjects();
        }

        // Starting unlocks must follow generation and any DLC additions, because UnlockProject
        // only flags projects that are already in allProjects.
        SetStartingProjects();
        // Fills the ProductivityBoost cache before the first tick, so GetStaticModifier has values
        // for that program from the start.
        UpdateCachedProjectModifierValues();
        // From here on the time controller drives NotifyMinuteHasPassedInstant. Progress therefore
        // begins only after every list above exists.
        Singleton<TimeController>.Instance.Subscribe(this);
    }

    public void StartProject(Enums.SpecificProjectType project)
    {
        // GetProject yields null for None or for an unknown type, and the Project overload
        // dereferences its argument, so callers must pass a generated type.
        StartProject(GetProject(project));
    }

    /// <summary>
    /// Places p into slot projectToSetIndex. If p already runs in another slot it is moved. The
    /// type is also recorded in AirportData's slot table at the same index.
    /// </summary>
    public void StartProject(Project p)
    {
        // The project being displaced loses its admins, which returns them to the available pool;
        // its progress stays on the project. If p itself already sat in this slot, its admins are
        // zeroed as well.
        if (activeProjects[projectToSetIndex] != null)
        {
            activeProjects[projectToSetIndex].AssignedAdmins = 0;
        }

        // Clears any other slot holding p, so one project never occupies two slots. A project
        // moved this way keeps its assigned admins.
        for (int i = 0; i < activeProjects.Length; i++)
        {
            if (activeProjects[i] == p)
            {
                activeProjects[i] = null;
            }
        }

        // p must be non-null, and projectToSetIndex must be a valid index into both activeProjects
        // and AirportData.activeProjects.
        activeProjects[projectToSetIndex] = p;
        AirportController.Instance.AirportData.activeProjects[projectToSetIndex] = p.SpecificProjectType;
    }

    /// <summary>
    /// Unlocks the six base projects, or seven with the helicopter DLC. ResetAllProjects also calls
    /// it after everything has been locked again.
    /// </summary>
    public void SetStartingProjects()
    {
        UnlockProject(Enums.SpecificProjectType.JetA1Fuel);
        UnlockProject(Enums.SpecificProjectType.MediumFuelDepot);
        UnlockProject(Enums.SpecificProjectType.MaverickFuelTrucks);
        UnlockProject(Enums.SpecificProjectType.CommercialLicense);
        UnlockProject(Enums.SpecificProjectType.UnlockStaticsOne);
        UnlockProject(Enums.SpecificProjectType.StructuralEngineering);

        if (DLCManager.OwnsHelicopterDLC)
        {
            UnlockProject(Enums.SpecificProjectType.SmallHelicopters);
        }
    }

    /// <summary>
    /// Advances each occupied slot by one tick of research. It also completes projects that reached
    /// full progress on an earlier tick.
    /// </summary>
    public void ProgressActiveProjects()
    {
        // Nothing advances outside admin working hours or during a staff strike. Completion of
        // finished projects waits too, since the whole pass is skipped.
        if (!JobTaskController.Instance.IsEmployeeWorkingHours(Enums.WhiteCollarEmployeeType.Admin) ||
            IncidentController.Instance.IsIncidentActive(Enums.IncidentType.StaffStrike))
        {
            return;
        }

        // Computed once per tick over admins doing administrative work. It is 1 when none are
        // working, so staffed projects still progress at the base rate.
        float averageAdminProductivity = GetAverageAdminProductivity();

        for (int i = 0; i < activeProjects.Length; i++)
        {
            Project activeProject = activeProjects[i];
            if (activeProject == null)
            {
                continue;
            }

            // Progress below 1 is advanced. At 1 the project is completed in the else branch, so
            // completion happens one tick after the final increment.
            if (activeProject.Progress < 1f)
            {
                // Below minAdmins the project stalls but keeps its progress.
                if (activeProject.AssignedAdmins < activeProject.minAdmins)
                {
                    continue;
                }

                // Looked up once per occupied slot. With zero admins on the ProjectTimeReduction
                // program the power gives 1, so it has no effect.
                float timeReductionStatic =
                    GetStaticModifier(Enums.SpecificProjectType.ProjectTimeReduction);
                // Only admins at the airport count, capped at the number assigned. This value can
                // fall below minAdmins, which makes the boost exponent negative and slows
                // progress.
                float adminAmount = Mathf.Min(GetNbrAdminsAtAirport(), activeProject.AssignedAdmins);
                // Rate per tick is 1/minutesToComplete, scaled by average productivity, the admin
                // boost, the time-reduction program and the strategy director modifier. Example:
                // minutesToComplete 60, productivity 1, minAdmins 1, three admins present and
                // assigned, other factors 1: 1/60 * 1.2^2 = 0.024 per tick. Progress reaches 1 on
                // the 42nd tick and completes on the 43rd. A time-reduction factor near zero is
                // replaced by 1 so it cannot stop progress.
                float progressIncrease = (1f / activeProject.minutesToComplete)
                                         * averageAdminProductivity
                                         *
                                         Mathf.Pow(additionalAdminProgressionBoost,
                                             adminAmount - activeProject.minAdmins)
                                         * (Mathf.Approximately(0f, timeReductionStatic) ? 1f : timeReductionStatic)
                                         * AirportController.Instance.GetExecutivePresenceModifier(
                                             Enums.EmployeeType.StrategyDirector);

                activeProject.Progress += progressIncrease;
                // Overshoot on the last increment is clamped so Progress ends at exactly 1, which
                // the else branch then detects.
                if (activeProject.Progress > 1f)
                {
                    activeProject.Progress = 1f;
                }
            }
            else
            {
                // Finished projects stay in their slot. The isCompleted check keeps
                // CompleteProject from running again on every later tick.
                if (!activeProject.isCompleted)
                {
                    CompleteProject(activeProject);
                }
            }
        }
    }

    /// <summary>
    /// Moves each static program's efficiency toward 1 while it has admins and toward 0 while it
    /// has none. Unlike active projects, this runs regardless of working hours.
    /// </summary>
    public void ProgressStaticProjects()
    {
        for (int i = 0; i < allProjects.Count; i++)
        {
            if (allProjects[i] is StaticProject staticProject)
            {
                float efficiency = staticProject.Efficiency;
                // Growth is 0.00139 per tick times the CIO presence modifier. With a modifier of
                // 1, efficiency climbs from 0 to 1 in 720 ticks.
                if (staticProject.AssignedAdmins > 0 && efficiency < 1f)
                {
                    efficiency += 0.00139f *
                                  AirportController.Instance.GetExecutivePresenceModifier(Enums.EmployeeType.CIO);
                }
                else if (staticProject.AssignedAdmins == 0 && efficiency > 0f)
                {
                    // Unstaffed programs decay faster than staffed ones grow in the base case,
                    // falling from 1 to 0 in about 100 ticks.
                    efficiency -= 0.01f;
                }

                // A strike sets efficiency to 0 on every tick it lasts, even for staffed programs,
                // which must then climb again from nothing.
                if (IncidentController.Instance.IsIncidentActive(Enums.IncidentType.StaffStrike))
                {
                    efficiency = 0f;
                }

                // The clamp absorbs overshoot from the steps above, since neither step checks its
                // bound after changing the value.
                staticProject.Efficiency = Utils.Clamp(efficiency, 0f, 1f);
            }
        }
    }

    /// <summary>
    /// Resolves the type first. An unknown type or None resolves to null, which the Project
    /// overload ignores.
    /// </summary>
    public void CompleteProject(Enums.SpecificProjectType project, bool hideNotifications = false)
    {
        CompleteProject(GetProject(project), hideNotifications);
    }

    /// <summary>
    /// Looks the type up in notProjects. On a miss GetNotProject logs an error and returns null,
    /// and the Project overload needs a non-null value.
    /// </summary>
    public void CompleteNotProject(Enums.SpecificProjectType project)
    {
        CompleteNotProject(GetNotProject(project));
    }

    /// <summary>
    /// Sets the input project to completed and unlocks the next projects in its chain
    /// </summary>
    /// <param name="project">project to complete</param>
    public void CompleteProject(Project project, bool hideNotifications = false)
    {
        // A null project, such as one from an unknown type, is ignored.
        if (project == null)
        {
            return;
        }
        // Completion also pins Progress to 1, so projects completed from save data or by
        // CompleteAll show full progress even if they never ran in a slot.
        project.isCompleted = true;
        project.Progress = 1f;
        // Successors are unlocked by type through UnlockProject. Types not in allProjects change
        // nothing, and a successor that is already completed is simply flagged unlocked again.
        if (project.nextProjects != null)
        {
            for (int j = 0; j < project.nextProjects.Length; j++)
            {
                UnlockProject(project.nextProjects[j]);
            }
        }


        // The record in AirportData is made on both the visible and the hidden path.
        AirportController.Instance.AirportData.AddCompletedProject(project.SpecificProjectType);
        // ProgressActiveProjects completes with notifications shown. CompleteFromSerializedData,
        // CompleteAll and most calls in CompletePre34 pass true to hide them.
        if (!hideNotifications)
        {
            // The notification text is the bold cached heading, a newline, then the project title.
            // Clicking it opens the management project view.
            NotificationController.Instance.SpawnNotification(Enums.NotificationType.ProjectCompleted,
                new Vector3(), false, null, text: completedMessage.ToBold() + "\n" + project.projectTitle,
                onClickAction: Enums.NotificationOnClickAction.OpenManagementProject);
            // Stands are switched to accept night flights only on this visible path. Hidden
            // completions leave each stand's acceptNightFlights flag unchanged.
            if (project.SpecificProjectType == Enums.SpecificProjectType.NightFlights)
            {
                // Each aircraft stand is cast to StandModel and the result is dereferenced, so
                // every AircraftStand structure returned here must be a StandModel.
                foreach (var stand in BuildingController.Instance.GetArrayOfSpecificStructureType(Enums
                             .StructureType.AircraftStand))
                {
                    (stand as StandModel).acceptNightFlights = true;
                }
            }
        }

        // Observers hear about every completion, with the hide flag passed through for them to
        // use.
        NotifyObservers(project.SpecificProjectType, true, hideNotifications);
        // When no project remains unlocked and uncompleted, this project's admins are released.
        // The achievement is granted only on a visible completion.
        if (!ExistsUnlockedProjects())
        {
            project.AssignedAdmins = 0;
            if (!hideNotifications)
            {
                SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(Enums.AchievementType.TheScientist);
            }
        }
    }

    /// <summary>
    /// Only notifies observers, and always hidden. The entry is neither marked completed nor
    /// recorded in AirportData, so repeating the call changes no state here. project must be
    /// non-null.
    /// </summary>
    public void CompleteNotProject(Project project)
    {
        NotifyObservers(project.SpecificProjectType, true, true);
    }

    /// <summary>
    /// Invokes a late completion or a lateunlock on the specific 
    /// </summary>
    /// <param name="project"></param>
    public void InvokeLateCompletionCheck(Enums.SpecificProjectType project, bool hide = true)
    {
        // In case a additional processing needs to be done for some project, this is the place to do it.
        // Make sure to add a additional method containing the additional functionalities.

        NotifyObservers(project, GetProjectCompletionStatus(project), hide);
    }

    /// <summary>
    /// Flags every entry of the given type in allProjects as unlocked. Types absent from
    /// allProjects, including notProjects entries, change nothing. Unlocking never clears
    /// completion.
    /// </summary>
    public void UnlockProject(Enums.SpecificProjectType project)
    {
        for (int i = 0; i < allProjects.Count; i++)
        {
            if (allProjects[i].SpecificProjectType.Equals(project))
            {
                allProjects[i].isUnlocked = true;
            }
        }
    }

    /// <summary>
    /// Replays saved completions with notifications hidden. Each one also unlocks its successors
    /// and notifies observers. Because unlocking only sets flags, a successor completed earlier in
    /// the list still ends up both completed and unlocked.
    /// </summary>
    public void CompleteFromSerializedData(List<Enums.SpecificProjectType> projects)
    {
        for (int i = 0; i < projects.Count; i++)
        {
            CompleteProject(projects[i], true);
        }
    }

    /// <summary>
    /// Restores per-project progress, assigned admins and efficiency. Every saved type must resolve
    /// through GetProject, because the result is dereferenced without a check. Projects are not
    /// placed into slots here; StartProjectFromSerializedData does that.
    /// </summary>
    public void SetProjectsFromSerializedData(List<ProjectSerialized> projects)
    {
        for (int i = 0; i < projects.Count; i++)
        {
            // Three lookups per entry, each a linear scan of allProjects.
            GetProject(projects[i].specificProjectType).Progress = projects[i].progress;
            GetProject(projects[i].specificProjectType).AssignedAdmins = projects[i].nbrAssignedAdmins;
            GetProject(projects[i].specificProjectType).Efficiency = projects[i].efficiency;
        }
    }

    /// <summary>
    /// Rebuilds the slot array from AirportData, whose slot table must be no longer than
    /// activeProjects. It then re-sends the AOTY notification.
    /// </summary>
    public void StartProjectFromSerializedData()
    {
        for (int i = 0; i < AirportController.Instance.AirportData.activeProjects.Length; i++)
        {
            // StartProject reads the slot from projectToSetIndex, so it is set before each call.
            // After the loop it stays at the last index.
            projectToSetIndex = i;
            // None marks an empty slot; starting it would pass a null project to StartProject.
            if (AirportController.Instance.AirportData.activeProjects[i] != Enums.SpecificProjectType.None)
            {
                // On a fresh load the slots are empty, so the admin zeroing inside StartProject
                // does not touch the admin counts restored earlier.
                StartProject(AirportController.Instance.AirportData.activeProjects[i]);
            }
        }

        // Runs after the slots are restored, so observers receive the AOTY notification on each
        // load where the flag is set.
        UnlockProgressionGameObjects();
    }

    #endregion

    #region Resetting Functions

    /// <summary>
    /// Maps each given upgrade category onto the projects that gate it and completes them with
    /// notifications hidden. It then completes a fixed base set whatever the list holds.
    /// </summary>
    public void CompletePre34(List<Enums.UpgradeCategories> upgrades)
    {
        for (int i = 0; i < upgrades.Count; i++)
        {
            switch (upgrades[i])
            {
                // Either fuel service upgrade, or BaggageBay, completes the five fuel chain
                // projects. Duplicate categories in the list just repeat these completions.
                case Enums.UpgradeCategories.Avgas100LLFuelServiceUpgrade:
                case Enums.UpgradeCategories.JetA1FuelServiceUpgrade:
                case Enums.UpgradeCategories.BaggageBay:
                    CompleteProject(Enums.SpecificProjectType.MediumFuelDepot, true);
                    CompleteProject(Enums.SpecificProjectType.MaverickFuelTrucks, true);
                    CompleteProject(Enums.SpecificProjectType.FjordTrailerTrucks, true);
                    CompleteProject(Enums.SpecificProjectType.MaverickTrailerTrucks, true);
                    CompleteProject(Enums.SpecificProjectType.FuelTanks, true);
                    break;
                // A conveyor belt system completes baggage handling plus high-speed belts. The
                // following categories each add a single tilt-tray or security tier.
                case Enums.UpgradeCategories.ConveyorBeltSystem:
                    CompleteProject(Enums.SpecificProjectType.BaggageHandling, true);
                    CompleteProject(Enums.SpecificProjectType.HighSpeedConveyorBelts, true);
                    break;
                case Enums.UpgradeCategories.AdvancedConveyorBeltSystemPaths:
                    CompleteProject(Enums.SpecificProjectType.TiltTray, true);
                    break;
                case Enums.UpgradeCategories.TierOneSecureConveyorBeltSystem:
                    CompleteProject(Enums.SpecificProjectType.BaggageSecurityOne, true);
                    break;
                case Enums.UpgradeCategories.TierTwoSecureConveyorBeltSystem:
                    CompleteProject(Enums.SpecificProjectType.BaggageSecurityTwo, true);
                    break;
                case Enums.UpgradeCategories.TierThreeSecureConveyorBeltSystem:
                    CompleteProject(Enums.SpecificProjectType.BaggageSecurityThree, true);
                    break;
                case Enums.UpgradeCategories.FoodUpgrade:
                    CompleteProject(Enums.SpecificProjectType.FranchiseRestaurants, true);
                    CompleteProject(Enums.SpecificProjectType.QualityKitchenRestaurants, true);
                    CompleteProject(Enums.SpecificProjectType.GourmetRestaurants, true);
                    break;
                case Enums.UpgradeCategories.ShopUpgrade:
                    CompleteProject(Enums.SpecificProjectType.FranchiseShops, true);
                    CompleteProject(Enums.SpecificProjectType.QualityBrandShops, true);
                    CompleteProject(Enums.SpecificProjectType.LuxuryBrandShops, true);
                    break;
                case Enums.UpgradeCategories.NightFlights:
                    CompleteProject(Enums.SpecificProjectType.NightFlights, true);
                    break;
            }
        }
        
        // These are completed on every call, even with an empty upgrade list.
        CompleteProject(Enums.SpecificProjectType.CommercialLicense, true);
        CompleteProject(Enums.SpecificProjectType.ExtendedCommercialLicense, true);
        CompleteProject(Enums.SpecificProjectType.UltimateCommercialLicense, true);
        CompleteProject(Enums.SpecificProjectType.MediumAircraft, true);
        CompleteProject(Enums.SpecificProjectType.BeltLoader, true);
        CompleteProject(Enums.SpecificProjectType.RemoteStand, true);
        // StructuralEngineering alone is completed with notifications shown. It therefore spawns a
        // notification and, if nothing unlocked remains, can grant the achievement.
        CompleteProject(Enums.SpecificProjectType.StructuralEngineering, false);
        CompleteProject(Enums.SpecificProjectType.FloorConstructionPermit, true);
        CompleteProject(Enums.SpecificProjectType.SubwayPermit, true);
    }

    /// <summary>
    /// Completes every non-static project with notifications hidden, in allProjects order. Static
    /// programs are skipped and left to run by efficiency.
    /// </summary>
    public void CompleteAll()
    {
        for (int i = 0; i < allProjects.Count; i++)
        {
            if (allProjects[i] is StaticProject)
            {
                continue;
            }

            CompleteProject(allProjects[i], true);
        }
    }

    /// <summary>
    /// Locks and un-completes one project, then tells observers with status false, hidden. Unlike
    /// ResetSpecificProject, it leaves progress, admins and efficiency as they were. Unknown types
    /// are ignored.
    /// </summary>
    public void ResetProject(Enums.SpecificProjectType projectType)
    {
        Project project = GetProject(projectType);
        if (project != null)
        {
            project.isUnlocked = false;
            project.isCompleted = false;
            AirportController.Instance.AirportData.RemoveCompletedProject(project.SpecificProjectType);
            NotifyObservers(project.SpecificProjectType, false, true);
        }
    }

    /// <summary>
    /// Returns projects to the fresh-game state: every project and notProject is cleared, and the
    /// starting projects are unlocked again.
    /// </summary>
    public void ResetAllProjects()
    {
        // There is nothing to reset before InitializeProgression has generated the lists.
        if (allProjects == null)
        {
            return;
        }
        
        for (int i = 0; i < allProjects.Count; i++)
        {
            ResetSpecificProject(allProjects[i]);
        }

        // notProjects entries are reset too, so observers also receive a hidden false for
        // AOTYWinner.
        for (int i = 0; i < notProjects.Count; i++)
        {
            ResetSpecificProject(notProjects[i]);
        }

        // Starting unlocks are applied last, after everything has been locked.
        SetStartingProjects();
    }

    /// <summary>
    /// Clears all state on one project, removes it from AirportData's completed list and notifies
    /// observers with status false, hidden.
    /// </summary>
    public void ResetSpecificProject(Project project)
    {
        project.isUnlocked = false;
        project.isCompleted = false;
        project.AssignedAdmins = 0;
        project.Efficiency = 0f;
        project.Progress = 0f;
        AirportController.Instance.AirportData.RemoveCompletedProject(project.SpecificProjectType);
        NotifyObservers(project.SpecificProjectType, false, true);
    }

    #endregion

    /// <summary>
    /// Winning and finishing runner-up count the same: either flag sends the AOTYWinner
    /// notification.
    /// </summary>
    public void UnlockProgressionGameObjects()
    {
        if (AirportController.Instance.AirportData.winnerAOTY || AirportController.Instance.AirportData.runnerUpAOTY)
        {
            CompleteNotProject(Enums.SpecificProjectType.AOTYWinner);
        }
    }

    #region GetHelperFunctions

    /// <summary>
    /// Linear search of allProjects that returns the first match. None short-circuits to null, and
    /// unknown types also return null without any log.
    /// </summary>
    public Project GetProject(Enums.SpecificProjectType project)
    {
        if (project == Enums.SpecificProjectType.None)
        {
            return null;
        }

        for (int i = 0; i < allProjects.Count; i++)
        {
            if (allProjects[i].SpecificProjectType == project)
            {
                return allProjects[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Same search over notProjects, except a miss is logged as an error before returning null.
    /// </summary>
    public Project GetNotProject(Enums.SpecificProjectType project)
    {
        if (project == Enums.SpecificProjectType.None)
        {
            return null;
        }

        for (int i = 0; i < notProjects.Count; i++)
        {
            if (notProjects[i].SpecificProjectType.Equals(project))
            {
                return notProjects[i];
            }
        }

        Debug.LogError("Project with specific type " + project + " couldn't be found!");
        return null;
    }

    public bool GetProjectCompletionStatus(Enums.SpecificProjectType project)
    {
        return GetProjectCompletionStatus(GetProject(project));
    }

    /// <summary>
    /// A null project counts as completed. Checks on None or on types not in allProjects therefore
    /// pass, for instance helicopter projects when the DLC projects were never added.
    /// </summary>
    public bool GetProjectCompletionStatus(Project project)
    {
        return project == null || project.isCompleted;
    }

    /// <summary>
    /// Unlike the completion check, this dereferences the lookup directly, so the type must exist
    /// in allProjects.
    /// </summary>
    public bool GetProjectUnlockStatus(Enums.SpecificProjectType project)
    {
        if (GetProject(project).isUnlocked)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Compares references in the slots. Passing null returns true when any slot is empty.
    /// </summary>
    public bool GetIsProjectActive(Project project)
    {
        for (int i = 0; i < activeProjects.Length; i++)
        {
            if (activeProjects[i] == project)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns 0 before InitializeProgression creates the list.
    /// </summary>
    public int GetNbrHiredAdmins()
    {
        if (allAdmins != null)
        {
            return allAdmins.Count;
        }

        return 0;
    }

    /// <summary>
    /// Counts admins flagged as doing administrative work. Unlike GetNbrHiredAdmins, it needs the
    /// list to exist.
    /// </summary>
    public int GetNbrWorkingAdmins()
    {
        var i = 0;
        for (int j = 0; j < allAdmins.Count; j++)
        {
            if (allAdmins[j].isPerformingAdministrativeWork)
            {
                i++;
            }
        }

        return i;
    }

    /// <summary>
    /// Sums admins on occupied slots plus those on the twelve static programs. Admins left on
    /// projects that are neither slotted nor static are not counted.
    /// </summary>
    public int TotalNbrAssignedAdmins()
    {
        var result = 0;
        // Loops to nbrOfProjects, so that value must match the slot array length.
        for (int i = 0; i < nbrOfProjects; i++)
        {
            if (GetActiveProject(i) != null)
            {
                result += GetActiveProject(i).AssignedAdmins;
            }
        }

        // Each static type is staticEnumStart plus 0 to 11. Every one must resolve, since
        // AssignedAdmins is read without a null check.
        for (int i = 0; i < 12; i++)
        {
            result += GetProject((Enums.SpecificProjectType)(i + staticEnumStart)).AssignedAdmins;
        }

        return result;
    }

    /// <summary>
    /// Returns free admins, floored at 0 and capped at 1000. Example: 5 hired with 7 assigned after
    /// firings gives 0, not -2, so AddAdminToProject refuses further assignments until counts drop.
    /// </summary>
    public int GetNbrAvailableAdmins()
    {
        return Mathf.Clamp(GetNbrHiredAdmins() - TotalNbrAssignedAdmins(), 0, 1000);
    }

    /// <summary>
    /// Returns the project in the given slot, or null when the slot is empty. index must lie within
    /// 0 to nbrOfProjects - 1.
    /// </summary>
    public Project GetActiveProject(int index)
    {
        Project activeProject = activeProjects[index];
        if (activeProject == null)
        {
            activeProject = default;
        }

        return activeProject;
    }

    /// <summary>
    /// Counts projects in the group that have at least one admin, not the admins themselves. Two
    /// projects with 3 and 1 admins give 2.
    /// </summary>
    public int GetNbrAssignedFromGroup(Enums.ProjectGroup group)
    {
        var j = 0;
        for (int i = 0; i < allProjects.Count; i++)
        {
            if (allProjects[i].projectGroup == group && allProjects[i].AssignedAdmins > 0)
            {
                j++;
            }
        }

        return j;
    }

    /// <summary>
    /// Checks the first project of that type, whether static or not. It returns false for types not
    /// in allProjects.
    /// </summary>
    public bool DoesStaticProjectHaveAdminsAssigned(Enums.SpecificProjectType staticProjectType)
    {
        for (int i = 0; i < allProjects.Count; i++)
        {
            if (allProjects[i].SpecificProjectType == staticProjectType)
            {
                return allProjects[i].AssignedAdmins > 0;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns (1 + modifier * efficiency) raised to the number of assigned admins, so each admin
    /// compounds the effect and zero admins give 1. Example: ProjectTimeReduction with modifier
    /// 0.10, efficiency 0.5 and 3 admins yields 1.05^3 ≈ 1.158. UpkeepReduction at -0.05 with full
    /// efficiency and 2 admins yields 0.95^2 = 0.9025.
    /// </summary>
    public float GetStaticModifier(Enums.SpecificProjectType staticProject)
    {
        // ProductivityBoost uses the cached values instead, so its result reflects the state at
        // the last refresh rather than the current one.
        if (staticProject == Enums.SpecificProjectType.ProductivityBoost)
        {
            return Mathf.Pow(1 + staticSevenProjectModifierValue * staticSevenProjectEfficiencyValue,
                staticSevenProjectAssignedAdminsValue);
        }

        // The type must name a StaticProject. Any other type casts to null, and the next line
        // dereferences it.
        var project = GetProject(staticProject) as StaticProject;
        return Mathf.Pow(1 + project.modifier * project.Efficiency, project.AssignedAdmins);
    }

    /// <summary>
    /// Removes a fired admin. When no admin was free, it also takes one assignment away so the
    /// assigned total stays within the remaining staff: static programs first, then active slots,
    /// each time choosing the one with the most admins.
    /// </summary>
    public void RemoveAdminReasonFired(EmployeeController emp)
    {
        // A free admin means the assigned total still fits after removal, so no project loses
        // anyone. Example: with 4 hired and 3 assigned, firing one leaves 3 hired and 3 assigned.
        if (GetNbrAvailableAdmins() > 0)
        {
            allAdmins.Remove(emp);
            return;
        }

        allAdmins.Remove(emp);

        int highestAdmins = 0;
        var projIndex = 0;

        // The strict greater-than test keeps the first program on ties, which is the earliest one
        // in the static range.
        for (int i = 0; i < 12; i++)
        {
            int project = GetProject((Enums.SpecificProjectType)(i + staticEnumStart)).AssignedAdmins;
            if (project >= 1)
            {
                if (project > highestAdmins)
                {
                    // The remembered value is the loop index plus 42. It is cast to the project
                    // type when the admin is removed below.
                    projIndex = i + 42;
                    highestAdmins = project;
                }
            }
        }

        // A static program gave up the admin, so active slots are left alone.
        if (highestAdmins > 0)
        {
            AddAdminToProject(GetProject((Enums.SpecificProjectType)(projIndex)), -1);
            return;
        }

        highestAdmins = 0;

        projIndex = 0;
        // Fallback: the slot with the most admins, with the first slot winning ties.
        for (int i = 0; i < nbrOfProjects; i++)
        {
            if (activeProjects[i] != null)
            {
                if (activeProjects[i].AssignedAdmins >= 1)
                {
                    if (activeProjects[i].AssignedAdmins > highestAdmins)
                    {
                        projIndex = i;
                        highestAdmins = activeProjects[i].AssignedAdmins;
                    }
                }
            }
        }

        // If no slot has admins, projIndex stays 0. AddAdminToProject then does nothing, because
        // slot 0 is either empty or already at zero admins.
        AddAdminToProject(activeProjects[projIndex], -1);
    }

    /// <summary>
    /// Collects projects that are unlocked and not yet completed, in allProjects order: by group,
    /// then duration, with helicopter projects last.
    /// </summary>
    public List<Project> GetAllUnlockedProjects()
    {
        List<Project> newList = new List<Project>();
        for (int i = 0; i < allProjects.Count; i++)
        {
            Project project = allProjects[i];
            if (project.isCompleted || !project.isUnlocked)
            {
                continue;
            }

            newList.Add(allProjects[i]);
        }

        return newList;
    }

    /// <summary>
    /// Mean TotalProductivity over admins currently doing administrative work, or 1 when none are.
    /// Example: two working admins at 0.8 and 1.2 give 1.0. Admins who are not working are left out
    /// of both the sum and the count.
    /// </summary>
    public float GetAverageAdminProductivity()
    {
        var totalProductivity = 0f;
        int productiveAdmins = 0;
        for (int i = 0; i < allAdmins.Count; i++)
        {
            if (allAdmins[i].isPerformingAdministrativeWork)
            {
                totalProductivity += allAdmins[i].EmployeeModel.TotalProductivity;
                productiveAdmins++;
            }
        }

        return productiveAdmins <= 0 ? 1f : totalProductivity / productiveAdmins;
    }

    /// <summary>
    /// Counts admins whose model reports them at the airport, whether or not they are working.
    /// ProgressActiveProjects uses it to cap each project's effective admins.
    /// </summary>
    public int GetNbrAdminsAtAirport()
    {
        var result = 0;
        for (int i = 0; i < allAdmins.Count; i++)
        {
            if (allAdmins[i].employeeModel.isAtAirport)
            {
                result++;
            }
        }

        return result;
    }

    /// <summary>
    /// Decides whether an item variation is unlocked, based on completed projects. Item types
    /// without a case, and cases that reach break, are allowed.
    /// </summary>
    public bool IsItemUnlocked(Enums.ItemType itemType, Variation variation)
    {
        // All three values are read up front, so variation and its package must be non-null even
        // for item types that have no rule.
        Enums.QualityType quality = variation.variationPackage.quality;
        Enums.ThreeStepScale size = variation.variationPackage.size;
        int index = variation.variationPackage.index;

        switch (itemType)
        {
            case Enums.ItemType.ConveyorBelt:
                // Conveyor belts need baggage handling, and specific variants need more. Example:
                // index 4 needs BaggageHandling, HighSpeedConveyorBelts and
                // FloorConstructionPermit, while index 2 needs TiltTray. Other indexes outside 2,
                // 3, 4 and 6 need only the base project.
                if (!GetProjectCompletionStatus(Enums.SpecificProjectType.BaggageHandling))
                {
                    return false;
                }

                if (!GetProjectCompletionStatus(Enums.SpecificProjectType.TiltTray) && index == 2)
                {
                    return false;
                }

                if (!GetProjectCompletionStatus(Enums.SpecificProjectType.HighSpeedConveyorBelts) &&
                    (index == 3 || index == 4 || index == 6))
                {
                    return false;
                }

                if (!GetProjectCompletionStatus(Enums.SpecificProjectType.FloorConstructionPermit) &&
                    (index == 4 || index == 6))
                {
                    return false;
                }

                break;
            case Enums.ItemType.CheckInDesk:
                // Every check-in desk needs the commercial license, and the high-quality one also
                // needs Automation.
                if (!GetProjectCompletionStatus(Enums.SpecificProjectType.CommercialLicense))
                {
                    return false;
                }

                if (!GetProjectCompletionStatus(Enums.SpecificProjectType.Automation) &&
                    quality == Enums.QualityType.High)
                {
                    return false;
                }

                // Medium check-in desks are blocked only when both MediumAircraft and
                // BaggageHandling are incomplete; either one is enough.
                if (!GetProjectCompletionStatus(Enums.SpecificProjectType.MediumAircraft) &&
                    !GetProjectCompletionStatus(Enums.SpecificProjectType.BaggageHandling) &&
                    size == Enums.ThreeStepScale.Medium)
                {
                    return false;
                }

                break;
            case Enums.ItemType.BoardingDesk:
                if (!GetProjectCompletionStatus(Enums.SpecificProjectType.CommercialLicense))
                {
                    return false;
                }

                if (!GetProjectCompletionStatus(Enums.SpecificProjectType.Automation) &&
                    quality == Enums.QualityType.High)
                {
                    return false;
                }

                // Unlike check-in desks, medium boarding desks need MediumAircraft specifically.
                // Other sizes need nothing more.
                if (size == Enums.ThreeStepScale.Medium)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.MediumAircraft);
                }
                else
                {
                    return true;
                }
            case Enums.ItemType.PassportDesk:
                // Passport desks need the commercial license first.
                if (!GetProjectCompletionStatus(Enums.SpecificProjectType.CommercialLicense))
                {
                    return false;
                }

                if (!GetProjectCompletionStatus(Enums.SpecificProjectType.CommercialLicense))
                {
                    return false;
                }

                // Variant index 1 also needs Automation.
                if (!GetProjectCompletionStatus(Enums.SpecificProjectType.Automation) &&
                    index == 1)
                {
                    return false;
                }

                break;
            case Enums.ItemType.SecurityCheckpoint:
                // Only size matters for checkpoints: medium needs MediumAircraft, large needs
                // LargeAircraft, and small is always allowed.
                if (size == Enums.ThreeStepScale.Medium)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.MediumAircraft);
                }

                if (size == Enums.ThreeStepScale.Large)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.LargeAircraft);
                }

                break;
            // These passenger-area basics all unlock with CommercialLicense.
            case Enums.ItemType.InformationDesk:
            case Enums.ItemType.SecureAreaExit:
            case Enums.ItemType.FlightInformationScreen:
                return GetProjectCompletionStatus(Enums.SpecificProjectType.CommercialLicense);
            // Franchise restaurant furniture. The kitchen equipment in the next case waits for the
            // quality kitchen tier.
            case Enums.ItemType.CafeCounter:
            case Enums.ItemType.CafeFridge:
            case Enums.ItemType.ModularSofa:
            case Enums.ItemType.FoodCounter:
            case Enums.ItemType.CounterTop:
                return GetProjectCompletionStatus(Enums.SpecificProjectType.FranchiseRestaurants);
            case Enums.ItemType.CookingStation:
            case Enums.ItemType.Stove:
            case Enums.ItemType.StainlessCounter:
            case Enums.ItemType.FridgeFreezer:
                return GetProjectCompletionStatus(Enums.SpecificProjectType.QualityKitchenRestaurants);
            // Shop fittings come with franchise shops.
            case Enums.ItemType.ShopCounter:
            case Enums.ItemType.Shelves:
                return GetProjectCompletionStatus(Enums.SpecificProjectType.FranchiseShops);
            // Vertical transport needs the floor construction permit.
            case Enums.ItemType.Stairs:
            case Enums.ItemType.Escalator:
            case Enums.ItemType.Elevator:
                return GetProjectCompletionStatus(Enums.SpecificProjectType.FloorConstructionPermit);
            case Enums.ItemType.BaggageBay:
                return GetProjectCompletionStatus(Enums.SpecificProjectType.BaggageHandling);
            // Scanning equipment follows the three baggage security tiers in order.
            case Enums.ItemType.GenericConveyorBeltScanner:
            case Enums.ItemType.ConveyorBeltCargoDestroyer:
                return GetProjectCompletionStatus(Enums.SpecificProjectType.BaggageSecurityOne);
            case Enums.ItemType.SpecificConveyorBeltScanner:
                return GetProjectCompletionStatus(Enums.SpecificProjectType.BaggageSecurityTwo);
            case Enums.ItemType.ConveyorBeltScanningStation:
                return GetProjectCompletionStatus(Enums.SpecificProjectType.BaggageSecurityThree);
            // The buffet table is tied to the extended commercial license.
            case Enums.ItemType.BuffetTable:
                return GetProjectCompletionStatus(Enums.SpecificProjectType.ExtendedCommercialLicense);
        }

        // Default for item types without a rule and for variations that passed every check.
        return true;
    }

    /// <summary>
    /// Structure counterpart of IsItemUnlocked. High quality generally needs StructuralEngineering,
    /// and medium or large sizes need the matching aircraft project. Unlisted types and
    /// fall-through cases are allowed, and variation must be non-null.
    /// </summary>
    public bool IsStructureUnlocked(Enums.StructureType structureType, Variation variation)
    {
        Enums.QualityType quality = variation.variationPackage.quality;
        Enums.ThreeStepScale size = variation.variationPackage.size;
        int index = variation.variationPackage.index;

        switch (structureType)
        {
            // Paved surfaces gate only their high-quality variant.
            case Enums.StructureType.Road:
            case Enums.StructureType.Taxiway:
            case Enums.StructureType.Tarmac:
                if (quality == Enums.QualityType.High)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.StructuralEngineering);
                }

                break;
            // High quality needs StructuralEngineering and large needs LargeAircraft. Medium
            // entrances need nothing extra.
            case Enums.StructureType.RunwayEntrance:
                if (quality == Enums.QualityType.High && !GetProjectCompletionStatus(Enums.SpecificProjectType.StructuralEngineering))
                {
                    return false;
                }

                if (size == Enums.ThreeStepScale.Large)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.LargeAircraft);
                }

                break;
            // Medium and large towers follow the extended and ultimate licenses. Small towers are
            // always allowed.
            case Enums.StructureType.ATCTower:
                if (size == Enums.ThreeStepScale.Medium)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.ExtendedCommercialLicense);
                }
                else if (size == Enums.ThreeStepScale.Large)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.UltimateCommercialLicense);
                }

                break;
            // Variant index 1 also needs JetA1Fuel, and every tank needs FuelTanks.
            case Enums.StructureType.AttachableFuelTank:
                if (index == 1 && !GetProjectCompletionStatus(Enums.SpecificProjectType.JetA1Fuel))
                {
                    return false;
                }

                return GetProjectCompletionStatus(Enums.SpecificProjectType.FuelTanks);
            // Index 1 depots need JetA1Fuel and medium depots need MediumFuelDepot. Every other
            // size is allowed.
            case Enums.StructureType.FuelDepot:
                if (index == 1 && !GetProjectCompletionStatus(Enums.SpecificProjectType.JetA1Fuel))
                {
                    return false;
                }

                if (size == Enums.ThreeStepScale.Medium)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.MediumFuelDepot);
                }
                else
                {
                    return true;
                }
            // Only large weather stations are gated.
            case Enums.StructureType.WeatherStation:
                if (size == Enums.ThreeStepScale.Large)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.EmergencyUnits);
                }

                break;
            // Runways and stands: high quality needs StructuralEngineering, then size selects the
            // aircraft project. Small sizes fall through to allowed.
            case Enums.StructureType.Runway:
            case Enums.StructureType.AircraftStand:
                if (quality == Enums.QualityType.High && !GetProjectCompletionStatus(Enums.SpecificProjectType.StructuralEngineering))
                {
                    return false;
                }

                if (size == Enums.ThreeStepScale.Medium)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.MediumAircraft);
                }

                if (size == Enums.ThreeStepScale.Large)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.LargeAircraft);
                }

                break;
            // Same rule as the ATC tower.
            case Enums.StructureType.RadarTower:
                if (size == Enums.ThreeStepScale.Medium)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.ExtendedCommercialLicense);
                }
                else if (size == Enums.ThreeStepScale.Large)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.UltimateCommercialLicense);
                }

                break;
            // Deicing stands need Deicing first, then follow size like aircraft stands.
            case Enums.StructureType.AircraftDeicingStand:
                if (!GetProjectCompletionStatus(Enums.SpecificProjectType.Deicing))
                {
                    return false;
                }

                if (size == Enums.ThreeStepScale.Medium)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.MediumAircraft);
                }

                if (size == Enums.ThreeStepScale.Large)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.LargeAircraft);
                }

                break;
            // Each service depot follows the project that introduces that service.
            case Enums.StructureType.CateringDepot:
                return GetProjectCompletionStatus(Enums.SpecificProjectType.Catering);
            case Enums.StructureType.DeicingFluidDepot:
                return GetProjectCompletionStatus(Enums.SpecificProjectType.Deicing);
            case Enums.StructureType.WasteDepot:
                return GetProjectCompletionStatus(Enums.SpecificProjectType.Cleaning);
            case Enums.StructureType.SubwayEntrance:
                return GetProjectCompletionStatus(Enums.SpecificProjectType.SubwayPermit);
            // Both remote-stand stops come with RemoteStand.
            case Enums.StructureType.AirsideShuttleBusStop:
            case Enums.StructureType.ServiceCarStop:
                return GetProjectCompletionStatus(Enums.SpecificProjectType.RemoteStand);
            // Safety buildings come with EmergencyUnits.
            case Enums.StructureType.AirportPoliceStation:
            case Enums.StructureType.EmergencyResponseStation:
            case Enums.StructureType.BirdStrikePrevention:
                return GetProjectCompletionStatus(Enums.SpecificProjectType.EmergencyUnits);
            // Hangars need CommercialLicense, then the aircraft project for their size.
            case Enums.StructureType.AircraftHangar:
                if (!GetProjectCompletionStatus(Enums.SpecificProjectType.CommercialLicense))
                {
                    return false;
                }

                if (size == Enums.ThreeStepScale.Medium)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.MediumAircraft);
                }

                if (size == Enums.ThreeStepScale.Large)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.LargeAircraft);
                }

                break;
            case Enums.StructureType.HelicopterStand:
                if (quality == Enums.QualityType.High && !GetProjectCompletionStatus(Enums.SpecificProjectType.StructuralEngineering))
                {
                    return false;
                }

                // Medium helicopter stands need MediumHelicopters. When the DLC projects were not
                // generated, that lookup is null, which counts as completed.
                if (size == Enums.ThreeStepScale.Medium)
                {
                    return GetProjectCompletionStatus(Enums.SpecificProjectType.MediumHelicopters);
                }

                break;
        }

        // Default for structure types without a rule and for variations that passed every check.
        return true;
    }

    #endregion

    #region Admins

    /// <summary>
    /// Lets AirportController feed each loaded admin through AddAdmin. It must run after
    /// InitializeProgression, or AddAdmin drops the admins.
    /// </summary>
    public void AddDeserializedAdmins()
    {
        AirportController.Instance.AddDeserializedAdmins(AddAdmin);
    }

    /// <summary>
    /// The null-conditional add silently ignores admins registered before the list exists.
    /// </summary>
    public void AddAdmin(EmployeeController emp)
    {
        allAdmins?.Add(emp);
    }

    /// <summary>
    /// Changes a project's assigned admins by increase, positive to add and negative to remove, and
    /// cuts efficiency by a quarter on every accepted change. Example: a static program at
    /// efficiency 0.8 that gains an admin drops to 0.6, then regrows at the per-tick rate.
    /// </summary>
    public void AddAdminToProject(Project project, int increase)
    {
        // A null project, such as one from an unknown type, is ignored.
        if (project == null)
        {
            return;
        }

        // Break statement if user tries to assign a project when there is no admins available
        if ((GetNbrAvailableAdmins() == 0 || project.AssignedAdmins == project.maxAdmins) && increase > 0)
        {
            return;
        }

        // Break statement if user tries to remove a admin from a project that already has zero admins assigned.
        if (project.AssignedAdmins == 0 && increase < 0)
        {
            return;
        }

        project.AssignedAdmins += increase;
        // A static program left without admins restarts from 0 efficiency.
        if (project is StaticProject && project.AssignedAdmins == 0)
        {
            project.Efficiency = 0f;
        }

        // The quarter cut applies to every project type, and to removals as well as additions.
        project.Efficiency *= 0.75f;
    }

    /// <summary>
    /// Null from an unknown type is ignored by the overload.
    /// </summary>
    public void AddAdminToProject(Enums.SpecificProjectType p, int increase)
    {
        AddAdminToProject(GetProject(p), increase);
    }

    #endregion

    #region Other

    /// <summary>
    /// Empties slot projectToSetIndex, returning its admins and writing None to AirportData. The
    /// slot must be occupied. Progress stays on the project, so starting it again resumes where it
    /// stopped.
    /// </summary>
    public void PauseProject()
    {
        activeProjects[projectToSetIndex].AssignedAdmins = 0;
        activeProjects[projectToSetIndex] = null;
        AirportController.Instance.AirportData.activeProjects[projectToSetIndex] = Enums.SpecificProjectType.None;
    }

    /// <summary>
    /// Builds the rich-text list of what a project unlocks: plain objects, an optional colored
    /// employee or program section, then vehicles and follow-up projects. Each section is a bullet
    /// list under a localized category heading. unlockObjects, unlockVehicles and nextProjects are
    /// all read through Length, so the project passed in must have all three non-null.
    /// </summary>
    public string GetUnlockableColoredList(Project project)
    {
        var sb = new StringBuilder();

        // A conditional project whose condition currently fails shows only its red failure message
        // instead of the unlock list.
        if (project is ConditionalProject projectWithCondition && !projectWithCondition.completionCondition.Invoke())
        {
            sb.Append(projectWithCondition.conditionFailedMessage.ColoredSingleText(SingletonNonDestroy<DataPlaceholderColors>.Instance.red));
            return sb.ToString();
        }

        // CommercialLicense entries are split at the first one marked with EMP. Entries before it
        // are plain objects, and entries from it on are employee types.
        if (project.SpecificProjectType == Enums.SpecificProjectType.CommercialLicense)
        {
            // pivot stays 0 when the first entry is marked or when no entry is marked. In both
            // cases the plain part is skipped and every entry goes into the employee section.
            int pivot = 0;
            for (int i = 0; i < project.unlockObjects.Length; i++)
            {
                if (project.unlockObjects[i].Contains("EMP"))
                {
                    pivot = i;
                    break;
                }
            }

            if (pivot != 0)
            {
                // Take(pivot) yields the plain entries. For CommercialLicense's list that is the
                // nine objects before the seven EMP-prefixed employee types.
                sb.AppendLine(Utils.TextList("• ", project.unlockObjects.Take(pivot).ToArray()));
                sb.AppendLine();
            }

            // Entries from the pivot onward appear under the localized employee-type heading in
            // empColor.
            sb.Append((Utils.ColoredTextList("• " + LocalizationManager.GetLocalizedValue("operation-panel.key.employee-type").ToCategory().ToBold(),
                empColor, project.unlockObjects.Skip(pivot).ToArray())));
            // The markers are removed only after both lists are in the builder, so they never
            // reach the displayed text.
            sb.Replace("EMP", "");
        }
        else if (project.SpecificProjectType == Enums.SpecificProjectType.UnlockStaticsOne
                 || project.SpecificProjectType == Enums.SpecificProjectType.UnlockStaticsTwo
                 || project.SpecificProjectType == Enums.SpecificProjectType.UnlockStaticsThree)
        {
            // Same split for the three static-unlocking projects, with PROG marking the program
            // names that are colored with programColor.
            int pivot = 0;
            for (int i = 0; i < project.unlockObjects.Length; i++)
            {
                if (project.unlockObjects[i].Contains("PROG"))
                {
                    pivot = i;
                    break;
                }
            }
            if (pivot != 0)
            {
                sb.AppendLine(Utils.TextList("• ", project.unlockObjects.Take(pivot).ToArray()));
                sb.AppendLine();
            }

            sb.Append(Utils.ColoredTextList("• " + 
                LocalizationManager.GetLocalizedValue("generic.key.program").ToCategory().ToBold(),
                programColor, project.unlockObjects.Skip(pivot).ToArray()));
            sb.Replace("PROG", "");
        }
        else
        {
            // Other projects list their objects plainly. A project with neither objects nor
            // vehicles lists its own title instead, followed by two line breaks.
            if (project.unlockObjects.Length != 0)
            {
                sb.Append(Utils.TextList("• ", project.unlockObjects));
            }
            else if(project.unlockVehicles.Length < 1)
            {
                sb.Append(Utils.TextList("• ", new string[] { project.projectTitle }));
                sb.AppendLine();
                sb.AppendLine();
            }
        }

        // A blank line separates the objects from what follows, but only when objects were printed
        // and a vehicle or next-project section comes after them.
        if ((project.unlockVehicles.Length != 0 || project.nextProjects.Length != 0) && project.unlockObjects.Length != 0)
        {
            sb.Append("\n\n");
        }

        // The vehicle section is appended even when unlockVehicles is empty; Utils.ColoredTextList
        // decides how an empty list renders.
        sb.Append(Utils.ColoredTextList("• " + 
            LocalizationManager.GetLocalizedValue("generic.key.vehicle").ToCategory().ToBold(),
            SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue, project.unlockVehicles));

        // A blank line separates vehicles from follow-up projects only when both have entries.
        if (project.nextProjects.Length != 0 && project.unlockVehicles.Length != 0)
        {
            sb.Append("\n\n");
        }

        // Follow-up projects are shown by title, so every type in nextProjects must resolve
        // through GetProject.
        sb.Append(Utils.ColoredTextList("• " +
            LocalizationManager.GetLocalizedValue("generic.key.r-and-d-project").ToCategory().ToBold(),
            SingletonNonDestroy<DataPlaceholderColors>.Instance.projectGreen,
            project.nextProjects.Select(p => GetProject(p).projectTitle).ToArray()));

        return sb.ToString();
    }

    /// <summary>
    /// Logs two lines to the console: completed projects, and projects unlocked but not completed.
    /// </summary>
    public void PrintProgress()
    {
        //Testing
        StringBuilder uString = new StringBuilder("");
        StringBuilder cString = new StringBuilder("");
        uString.Append("All Unlocked Projects: ");
        cString.Append("All Completed Projects: ");

        for (int i = 0; i < allProjects.Count; i++)
        {
            // Completed projects appear only under completed, even though they are usually
            // unlocked as well.
            if (allProjects[i].isCompleted)
            {
                cString.Append(allProjects[i].SpecificProjectType.ToString());
                cString.Append(" ");
            }
            else if (allProjects[i].isUnlocked)
            {
                uString.Append(allProjects[i].SpecificProjectType.ToString());
                uString.Append(" ");
            }
        }

        Debug.Log(cString);
        Debug.Log(uString);
    }

    /// <summary>
    /// Returns true when any project is unlocked and not completed. It is the same test as
    /// GetAllUnlockedProjects, without building a list.
    /// </summary>
    public bool ExistsUnlockedProjects()
    {
        for (int i = 0; i < allProjects.Count; i++)
        {
            if (allProjects[i].isCompleted || !allProjects[i].isUnlocked)
            {
                continue;
            }

            return true;
        }

        return false;
    }

    #endregion

    #region Observer subscriptions

    /// <summary>
    /// Copies ProductivityBoost's current values into the cache. That project must exist as a
    /// StaticProject, or the cast gives null and the reads fail.
    /// </summary>
    private void UpdateCachedProjectModifierValues()
    {
        var project7 = GetProject(Enums.SpecificProjectType.ProductivityBoost) as StaticProject;
        staticSevenProjectModifierValue = project7.modifier;
        staticSevenProjectEfficiencyValue = project7.Efficiency;
        staticSevenProjectAssignedAdminsValue = project7.AssignedAdmins;
    }

    /// <summary>
    /// Adds an observer once. It must be called after InitializeProgression, and it logs an error
    /// when the list does not exist yet.
    /// </summary>
    public void Subscribe(IObserverCompletedProject observer)
    {
        if (projectObservers == null)
        {
            Debug.LogError("[Progression]: Subscription list not instantiated yet");
        }

        if (projectObservers.Contains(observer))
        {
            return;
        }

        projectObservers.Add(observer);
    }

    /// <summary>
    /// Does nothing before initialization or for an observer that is not subscribed.
    /// </summary>
    public void Unsubscribe(IObserverCompletedProject observer)
    {
        if (projectObservers != null && projectObservers.Contains(observer))
        {
            projectObservers.Remove(observer);
        }
    }

    /// <summary>
    /// Calls every subscriber with the type, whether it now counts as completed (false on resets)
    /// and the hide flag. Before initialization there is no one to notify.
    /// </summary>
    public void NotifyObservers(Enums.SpecificProjectType project, bool status, bool hideNotifications)
    {
        if (projectObservers == null)
        {
            return;
        }

        for (int i = 0; i < projectObservers.Count; i++)
        {
            projectObservers[i].NotifyProjectCompleted(project, status, hideNotifications);
        }
    }

    #endregion

    public delegate bool CompletionCondition();
    /// <summary>
    /// Per-tick callback from the TimeController subscription made in InitializeProgression. Each
    /// call counts as one unit of minutesToComplete.
    /// </summary>
    public void NotifyMinuteHasPassedInstant()
    {
        // Active projects advance first, using the static efficiencies from before this tick's
        // update.
        ProgressActiveProjects();
        ProgressStaticProjects();
        // Refreshing last makes the ProductivityBoost cache include the efficiency change just
        // applied.
        UpdateCachedProjectModifierValues();
    }

    /// <summary>
    /// Builds the full catalogue: regular projects linked in unlock chains, conditional projects
    /// and twelve static programs. It then sorts them into allProjects and creates notProjects.
    /// </summary>
    private void GenerateProjects()
    {
        // Modifier for each static program, by position. Entry k goes to the k-th static project
        // below and into its description as a whole percentage of its absolute value; for example,
        // -0.05 shows as 5 and 0.08 as 8.
        float[] modifiers = new float[]
        {
            -0.05f, -0.05f, -0.05f, 0.10f, 0.10f, 0.05f, 0.08f, 0.05f, 0.05f, 0.05f, -0.05f, 0.10f
        };
        // An alias, not a copy: adding to it adds to allProjects, which must already exist.
        List<Project> allGeneratedProjects = allProjects;
        // Projects unlock in chains through nextProjects. CommercialLicense opens nine projects,
        // among them ExtendedCommercialLicense, which opens seven more. UnlockStaticsOne leads
        // through UnlockProjectTwo to UnlockStaticsTwo, and through UnlockProjectThree to
        // UnlockStaticsThree. EMP and PROG prefixes in unlockObjects are markers read by
        // GetUnlockableColoredList, which splits each list at its first marked entry, so marked
        // entries are written last. Deicing, FranchiseShops and FranchiseRestaurants are
        // ConditionalProjects. The twelve StaticProjects at the end take a modifier and set no
        // minutesToComplete.
        List<Project> allProjectProgression = new List<Project>
        {
            // Fuel group
            new Project
            {
                // The fuel group has three chains: JetA1Fuel with no successors,
                // MaverickFuelTrucks to FjordTrailerTrucks to MaverickTrailerTrucks, and
                // MediumFuelDepot to FuelTanks.
                projectGroup = Enums.ProjectGroup.Fuel,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.JetA1Fuel
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.jeta1"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.jet-a1"),
                maxAdmins = 3,
                minAdmins = 1,
                nextProjects = new Enums.SpecificProjectType[] {  },
                minutesToComplete = 60,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.28"),
                },
                unlockVehicles = new[]
                {
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.29"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.UIFuel
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Fuel,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.MaverickFuelTrucks
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.mav-fuel-trucks"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.mav-fuel-trucks"),
                maxAdmins = 3,
                minAdmins = 1,
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.FjordTrailerTrucks
                },
                minutesToComplete = 360,
                unlockVehicles = new[]
                {
                    LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.2"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.vehicleIcon
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Fuel,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.MediumFuelDepot
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.medium-fuel-depot"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.medium-fuel-depot"),
                maxAdmins = 4,
                minAdmins = 2,
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.FuelTanks
                },
                minutesToComplete = 480,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("object-name.key.medium-fuel-depot")
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.aviationFuelSupplierIcon
            },
            new  Project
            {
                projectGroup = Enums.ProjectGroup.Fuel,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.FjordTrailerTrucks
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.fjord-trailer-trucks"),
                projectDescription =
                    LocalizationManager.GetLocalizedValue("project-description.key.fjord-trailer-trucks"),
                maxAdmins = 5,
                minAdmins = 2,
                minutesToComplete = 600,
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.MaverickTrailerTrucks
                },
                unlockVehicles = new[]
                {
                    LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.4"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.vehicleIcon
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Fuel,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.FuelTanks
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.fuel-tanks"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.fuel-tanks"),
                maxAdmins = 5,
                minAdmins = 2,
                minutesToComplete = 1440,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("placeable-panel.key.fuel-tank-button")
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.fuelTankIcon

            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Fuel,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.MaverickTrailerTrucks
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.mav-trailer-trucks"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.mav-trailer-trucks"),
                maxAdmins = 6,
                minAdmins = 3,
                minutesToComplete = 1440,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.5"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.vehicleIcon
            },

            // Aircraft & Passengers
            new Project
            {
                projectGroup = Enums.ProjectGroup.AircraftsAndPassengers,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.CommercialLicense
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.commercial-license"),
                projectDescription =
                    LocalizationManager.GetLocalizedValue("project-description.key.commercial-license"),
                maxAdmins = 5,
                minAdmins = 2,
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.MediumAircraft,
                    Enums.SpecificProjectType.NightFlights,
                    Enums.SpecificProjectType.FloorConstructionPermit,
                    Enums.SpecificProjectType.ExtendedCommercialLicense,
                    Enums.SpecificProjectType.RemoteStand,
                    Enums.SpecificProjectType.BaggageHandling,
                    Enums.SpecificProjectType.FranchiseShops,
                    Enums.SpecificProjectType.FranchiseRestaurants,
                    Enums.SpecificProjectType.EmergencyUnits
                },
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.0"),
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.1"),
                    LocalizationManager.GetLocalizedValue("generic.key.check-in-desk"),
                    LocalizationManager.GetLocalizedValue("business-controller.key.req-security"),
                    LocalizationManager.GetLocalizedValue("object-name.key.secure-zone-exit"),
                    LocalizationManager.GetLocalizedValue("object-name.key.boarding-desk"),
                    LocalizationManager.GetLocalizedValue("generic.key.information-desk"),
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.2"),
                    LocalizationManager.GetLocalizedValue("generic.key.aircraft-hangar"),
                    "EMP" + LocalizationManager.GetLocalizedValue("generic.key.passenger-service-agent"),
                    "EMP" + LocalizationManager.GetLocalizedValue("generic.key.security-officer"),
                    "EMP" + LocalizationManager.GetLocalizedValue("generic.key.ramp-agent"),
                    "EMP" + LocalizationManager.GetLocalizedValue("generic.key.cio"),
                    "EMP" + LocalizationManager.GetLocalizedValue("generic.key.hr-director"),
                    "EMP" + LocalizationManager.GetLocalizedValue("generic.key.procurement-director"),
                    "EMP" + LocalizationManager.GetLocalizedValue("generic.key.strategy-director"),
                },
                minutesToComplete = 180,
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.commercialLicenseIcon
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.AircraftsAndPassengers,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.NightFlights
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.night-flights"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.night-flights"),
                maxAdmins = 3,
                minAdmins = 1,
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.AdvanceRunwayLights
                },
                minutesToComplete = 480,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("project-title.key.night-flights")
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.nightFlightsIcon
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.AircraftsAndPassengers,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.FloorConstructionPermit
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.floor-construction-permit"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.floors"),
                maxAdmins = 3,
                minAdmins = 1,
                minutesToComplete = 720,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.3"),
                    LocalizationManager.GetLocalizedValue("object-name.key.stairs"),
                    LocalizationManager.GetLocalizedValue("object-name.key.escalator"),
                    LocalizationManager.GetLocalizedValue("object-name.key.baggage-belt-escalator"),
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.4"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.UIContract
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.AircraftsAndPassengers,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.ExtendedCommercialLicense
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.extended-license"),
                projectDescription =
                    LocalizationManager.GetLocalizedValue("project-description.key.extended-commercial-license"),
                maxAdmins = 8,
                minAdmins = 5,
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.SubwayPermit,
                    Enums.SpecificProjectType.Cleaning,
                    Enums.SpecificProjectType.Catering,
                    Enums.SpecificProjectType.Deicing,
                    Enums.SpecificProjectType.Automation,
                    Enums.SpecificProjectType.UltimateCommercialLicense,
                    Enums.SpecificProjectType.MultipleTerminals
                },
                minutesToComplete = 1440,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.32"),
                    LocalizationManager.GetLocalizedValue("generic.key.airline-lounge")
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.commercialLicenseIcon
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.AircraftsAndPassengers,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.MediumAircraft
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.medium-aircraft"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.medium-aircraft"),
                maxAdmins = 6,
                minAdmins = 2,
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.LargeAircraft,
                    Enums.SpecificProjectType.BeltLoader
                },
                minutesToComplete = 1440,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("object-name.key.medium-runway"),
                    LocalizationManager.GetLocalizedValue("object-name.key.medium-stand"),
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.8"),
                    LocalizationManager.GetLocalizedValue("business-controller.key.req-medium-security"),
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.9"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.mediumAircraftIcon
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.AircraftsAndPassengers,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.RemoteStand
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.remote-stand-service"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.remote-stand"),
                maxAdmins = 5,
                minAdmins = 2,
                minutesToComplete = 720,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("object-name.key.airside-shuttle-bus-stop"),
                    LocalizationManager.GetLocalizedValue("object-name.key.service-car-stop"),

                },
                unlockVehicles = new []
                {
                    LocalizationManager.GetLocalizedValue("generic.key.airside-shuttle-bus"),
                    LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.77")
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.UIAirsideShuttleBusStop
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.AircraftsAndPassengers,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.SubwayPermit
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.subway-permit"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.subway-permit"),
                maxAdmins = 5,
                minAdmins = 1,
                minutesToComplete = 720,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("object-name.key.subway-entrance"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.subwayIcon
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.AircraftsAndPassengers,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.Cleaning
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.cleaning-service"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.cleaning"),
                maxAdmins = 5,
                minAdmins = 2,
                minutesToComplete = 720,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("object-name.key.waste-depot"),
                },
                unlockVehicles = new[]
                {
                    LocalizationManager.GetLocalizedValue("generic.key.aircraft-cabin-cleaning-truck")
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.trashcanIcon
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.AircraftsAndPassengers,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.Catering
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.catering-service"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.catering"),
                maxAdmins = 5,
                minAdmins = 2,
                minutesToComplete = 720,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("catering-depot-display.key.catering-depot"),
                },
                unlockVehicles = new[]
                {
                    LocalizationManager.GetLocalizedValue("generic.key.catering-truck"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.cateringFoodSupplierIcon
            },
            new ConditionalProject
            {
                projectGroup = Enums.ProjectGroup.AircraftsAndPassengers,
                serializedProjectData = new ProjectSerialized()
                {
                    specificProjectType = Enums.SpecificProjectType.Deicing
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.deicing-permit"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.deicing"),
                maxAdmins = 5,
                minAdmins = 2,
                minutesToComplete = 720,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.10"),
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.11"),
                },
                unlockVehicles = new[]
                {
                    LocalizationManager.GetLocalizedValue("generic.key.deicing-truck"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.deicingFluidSupplierIcon,
                completionCondition = CompletionConditions.HasBuiltWeatherStation,
                conditionFailedMessage = LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.40")
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.AircraftsAndPassengers,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.UltimateCommercialLicense
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.ultimate-license"),
                projectDescription =
                    LocalizationManager.GetLocalizedValue("project-description.key.ultimate-commercial-license"),
                maxAdmins = 20,
                minAdmins = 10,
                minutesToComplete = 5760,
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.commercialLicenseIcon,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.33")
                }
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.AircraftsAndPassengers,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.LargeAircraft
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.large-aircraft"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.large-aircraft"),
                maxAdmins = 8,
                minAdmins = 5,
                minutesToComplete = 2880,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("object-name.key.large-runway"),
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.13")
                },
                unlockVehicles = new[]
                {
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.14"),
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.15"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.largeAircraftIcon
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.AircraftsAndPassengers,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.BeltLoader
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.belt-loader"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.belt-loader"),
                maxAdmins = 3,
                minAdmins = 1,
                minutesToComplete = 720,
                unlockVehicles = new[]
                {
                    LocalizationManager.GetLocalizedValue("project-title.key.belt-loader"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.vehicleIcon
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.AircraftsAndPassengers,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.AdvanceRunwayLights
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.advance-runway-lighting"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.advance-runway-lightning"),
                maxAdmins = 5,
                minAdmins = 1,
                minutesToComplete = 1440,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("project-title.key.advance-runway-lighting"),
                }
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.AircraftsAndPassengers,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.MultipleTerminals
                },
                projectTitle =  LocalizationManager.GetLocalizedValue("project-title.key.multiple-terminals"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.multiple-terminals"),
                maxAdmins = 8,
                minAdmins = 4,
                minutesToComplete = 2880,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.31")
                },
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.AircraftsAndPassengers,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.EmergencyUnits
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.emergency-units"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.emergency-units"),
                maxAdmins = 6,
                minAdmins = 3,
                minutesToComplete = 1440,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.38"),
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.39"),
                    LocalizationManager.GetLocalizedValue("object-name.key.bsps"),
                    LocalizationManager.GetLocalizedValue("generic.key.large-weather-station"),
                },
            },
            // Baggage Group
            new Project
            {
                projectGroup = Enums.ProjectGroup.Baggage,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.BaggageHandling
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.baggage-handling"),
                projectDescription =
                    LocalizationManager.GetLocalizedValue("project-description.key.baggage-handling"),
                maxAdmins = 5,
                minAdmins = 2,
                minutesToComplete = 1440,
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.BaggageSecurityOne,
                    Enums.SpecificProjectType.TiltTray,
                    Enums.SpecificProjectType.HighSpeedConveyorBelts
                },
                unlockObjects = new[]
                    {
                        LocalizationManager.GetLocalizedValue("generic.key.baggage-bay"),
                        LocalizationManager.GetLocalizedValue("object-name.key.baggage-claim-room"),
                        LocalizationManager.GetLocalizedValue("buildbuttons-panel.key.conveyor-header"),
                        LocalizationManager.GetLocalizedValue("object-name.key.check-in-desk") + " (" + LocalizationManager.GetGenericKeyFromEnum(Enums.ThreeStepScale.Medium, true) + ")",
                    },
                unlockVehicles = new[]
                {
                    LocalizationManager.GetLocalizedValue("generic.key.service-truck"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.conveyorBeltIcon
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Baggage,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.BaggageSecurityOne
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.baggage-security-one"),
                projectDescription =
                    LocalizationManager.GetLocalizedValue("project-description.key.baggage-security-one"),
                minutesToComplete = 720,
                maxAdmins = 5,
                minAdmins = 2,
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.BaggageSecurityTwo
                },
                unlockObjects = new[]
                {
                    // BaggageSecurityOne
                    LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.146"),
                    LocalizationManager.GetLocalizedValue("object-name.key.cargo-destroyer"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.baggageSecurityOneIcon
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Baggage,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.TiltTray
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.tilt-tray"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.tilt-tray"),
                maxAdmins = 4,
                minAdmins = 2,
                minutesToComplete = 720,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("generic.key.tilt-tray"),
                }
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Baggage,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.BaggageSecurityTwo
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.baggage-security-two"),
                projectDescription =
                    LocalizationManager.GetLocalizedValue("project-description.key.baggage-security-two"),
                maxAdmins = 8,
                minAdmins = 4,
                minutesToComplete = 1440,
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.BaggageSecurityThree
                },
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.16"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.baggageSecurityTwoIcon
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Baggage,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.BaggageSecurityThree
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.baggage-security-three"),
                projectDescription =
                    LocalizationManager.GetLocalizedValue("project-description.key.baggage-security-three"),
                maxAdmins = 10,
                minAdmins = 6,
                minutesToComplete = 2880,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.17"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.baggageSecurityThreeIcon
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Baggage,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.HighSpeedConveyorBelts
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.high-speed-conveyor-belts"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.baggage-high-speed"),
                maxAdmins = 9,
                minAdmins = 3,
                minutesToComplete = 480,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.18"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.conveyorBeltHighSpeedIcon
            },
            // Franchise Group
            new ConditionalProject
            {
                projectGroup = Enums.ProjectGroup.Franchise,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.FranchiseShops
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.franchise-shops"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.franchise-shop"),
                maxAdmins = 5,
                minAdmins = 2,
                minutesToComplete = 720,
                nextProjects = new Enums.SpecificProjectType[] { },
                unlockObjects = new[]
                {
                    // Page 1
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.19"),
                    LocalizationManager.GetLocalizedValue("generic.key.shop-room"),
                    // Page 2
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.20"),
                    LocalizationManager.GetLocalizedValue("object-name.key.shop-counter"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.franchiseIcon,
                completionCondition = CompletionConditions.HasStrategyDirector,
                conditionFailedMessage = LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.30")
            },
            new ConditionalProject
            {
                projectGroup = Enums.ProjectGroup.Franchise,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.FranchiseRestaurants
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.franchise-restaurants"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.franchise-restaurant"),
                maxAdmins = 5,
                minAdmins = 2,
                minutesToComplete = 720,
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.QualityKitchenRestaurants
                },
                unlockObjects = new[]
                {
                    // Page 1
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.21"),
                    LocalizationManager.GetLocalizedValue("generic.key.food-room"),
                    LocalizationManager.GetLocalizedValue("placeable-panel.key.cashier-counter-button"),
                    // Page 2
                    LocalizationManager.GetLocalizedValue("object-name.key.food-counter"),
                    LocalizationManager.GetLocalizedValue("placeable-panel.key.display-fridge-button"),
                    // Page 3
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.22"),
                    LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.20"),
                },
                projectIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.cateringFoodSupplierIcon,
                completionCondition = CompletionConditions.HasStrategyDirector,
                conditionFailedMessage = LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.30")
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Franchise,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.QualityKitchenRestaurants
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.quality-kitchen-restaurants"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.quality-kitchen"),
                nextProjects = new Enums.SpecificProjectType[] { },
                maxAdmins = 6,
                minAdmins = 3,
                minutesToComplete = 1440,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.34"),
                    LocalizationManager.GetLocalizedValue("object-name.key.cooking-station"),
                    LocalizationManager.GetLocalizedValue("placeable-panel.key.food-preparing"),
                    LocalizationManager.GetLocalizedValue("object-name.key.fridge-freezer"),
                }
            },
            // Project Group
            new Project
            {
                projectGroup = Enums.ProjectGroup.Management,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.UnlockStaticsOne
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.statics-group-one"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.statics-group-one"),
                maxAdmins = 3,
                minAdmins = 1,
                minutesToComplete = 480,
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.UnlockProjectTwo,
                },
                unlockObjects = new[]
                {
                    "PROG" + LocalizationManager.GetLocalizedValue("project-title.key.static-one"),
                    "PROG" + LocalizationManager.GetLocalizedValue("project-title.key.static-two"),
                    "PROG" + LocalizationManager.GetLocalizedValue("project-title.key.static-three"),
                    "PROG" + LocalizationManager.GetLocalizedValue("project-title.key.static-four"),
                }
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Management,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.UnlockStaticsTwo
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.statics-group-two"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.statics-group-one"),
                maxAdmins = 6,
                minAdmins = 3,
                minutesToComplete = 600,
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.UnlockProjectThree
                },
                unlockObjects = new[]
                {
                    "PROG" + LocalizationManager.GetLocalizedValue("project-title.key.static-five"),
                    "PROG" + LocalizationManager.GetLocalizedValue("project-title.key.static-six"),
                    "PROG" + LocalizationManager.GetLocalizedValue("project-title.key.static-seven"),
                    "PROG" + LocalizationManager.GetLocalizedValue("project-title.key.static-eight"),
                }
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Management,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.UnlockStaticsThree
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.statics-group-three"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.statics-group-one"),
                maxAdmins = 9,
                minAdmins = 5,
                minutesToComplete = 720,
                unlockObjects = new[]
                {
                    "PROG" + LocalizationManager.GetLocalizedValue("project-title.key.static-nine"),
                    "PROG" + LocalizationManager.GetLocalizedValue("project-title.key.static-ten"),
                    "PROG" + LocalizationManager.GetLocalizedValue("project-title.key.static-eleven"),
                    "PROG" + LocalizationManager.GetLocalizedValue("project-title.key.static-twelve"),
                }
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Management,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.UnlockProjectTwo
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.project-two"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.unlock-project-two"),
                maxAdmins = 6,
                minAdmins = 3,
                minutesToComplete = 480,
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.UnlockStaticsTwo,
                    Enums.SpecificProjectType.ProactiveMaintenance,
                },
                unlockObjects = new string[] {}
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Management,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.UnlockProjectThree
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.project-three"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.unlock-project-three"),
                maxAdmins = 9,
                minAdmins = 5,
                minutesToComplete = 720,
                unlockObjects = new string[] { },
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.UnlockStaticsThree
                }
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Management,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.TheArtist
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.the-artist"),
                projectDescription = LocalizationManager.GetLocalizedValue(""),
                maxAdmins = 3,
                minAdmins = 1,
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.TheArchitect
                },
                unlockObjects = new string[] { }
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Management,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.TheArchitect
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.the-architect"),
                projectDescription = LocalizationManager.GetLocalizedValue(""),
                maxAdmins = 3,
                minAdmins = 1,
                unlockObjects = new string[] { }
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Management,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.LandExpansionOne
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.land-expansion-one"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.land-expansion"),
                maxAdmins = 6,
                minAdmins = 2,
                minutesToComplete = 360,
                nextProjects = new[]
                {
                    Enums.SpecificProjectType.LandExpansionTwo
                },
                unlockObjects = new string[] { }
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Management,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.LandExpansionTwo
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.land-expansion-two"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.land-expansion"),
                maxAdmins = 8,
                minAdmins = 4,
                minutesToComplete = 720,
                nextProjects =
                    new[]
                    {
                        Enums.SpecificProjectType.LandExpansionThree
                    },
                unlockObjects = new string[] { }
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Management,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.LandExpansionThree
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.land-expansion-three"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.land-expansion"),
                maxAdmins = 3,
                minAdmins = 1,
                unlockObjects = new string[] { }
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Management,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.StructuralEngineering
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.structural-engineering-one"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.structural-engineering"),
                maxAdmins = 5,
                minAdmins = 3,
                minutesToComplete = 600,
                unlockObjects = new[]
                {
                    // RoadOne
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.23"),
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.24"),
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.25"),
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.26"),
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.27"),
                }
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Management,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.ProactiveMaintenance
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.proactive-maintenance"),
                projectDescription =
                    LocalizationManager.GetLocalizedValue("project-description.key.proactive-maintenance"),
                maxAdmins = 5,
                minAdmins = 1,
                minutesToComplete = 480,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.36"),
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.37")
                }
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Management,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.Automation
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.automation"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.automation"),
                maxAdmins = 6,
                minAdmins = 4,
                nextProjects = new Enums.SpecificProjectType[] { },
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("object-name.key.self-check-in-desk"),
                    LocalizationManager.GetLocalizedValue("object-name.key.automated-bagdrop"),
                    LocalizationManager.GetLocalizedValue("object-name.key.automated-boarding-desk"),
                    LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.35"),
                },
                minutesToComplete = 1440
            },
            new Project
            {
                projectGroup = Enums.ProjectGroup.Management,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.SelfDrivingVehicles
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.self-driving"),
                projectDescription = LocalizationManager.GetLocalizedValue("project-description.key.self-driving"),
                maxAdmins = 3,
                minAdmins = 1,
                unlockObjects = new[]
                {
                    LocalizationManager.GetLocalizedValue("project-title.key.self-driving")
                }
            },
            // STATICS ROW ONE
            new StaticProject
            {
                projectGroup = Enums.ProjectGroup.StaticGroupOne,
                serializedProjectData = new ProjectSerialized()
                {
                    specificProjectType = Enums.SpecificProjectType.UpkeepReduction
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.static-one"),
                projectDescription = LocalizationManager.GetLocalizedValueVariables("project-description.key.static-one", new string[] {(100*Mathf.Abs(modifiers[0])).ToString("0")}),
                maxAdmins = 5,
                minAdmins = 1,
                modifier = modifiers[0],
            },
            new StaticProject
            {
                projectGroup = Enums.ProjectGroup.StaticGroupOne,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.SalaryReduction
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.static-two"),
                projectDescription = LocalizationManager.GetLocalizedValueVariables("project-description.key.static-two", new string[] { (100 * Mathf.Abs(modifiers[1])).ToString("0") }),
                maxAdmins = 5,
                minAdmins = 1,
                modifier = modifiers[1],
            },
            new StaticProject
            {
                projectGroup = Enums.ProjectGroup.StaticGroupOne,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.RepairReduction
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.static-three"),
                projectDescription = LocalizationManager.GetLocalizedValueVariables("project-description.key.static-three", new string[] { (100 * Mathf.Abs(modifiers[2])).ToString("0") }),
                maxAdmins = 5,
                minAdmins = 1,
                modifier = modifiers[2],
            },
            new StaticProject
            {
                projectGroup = Enums.ProjectGroup.StaticGroupOne,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.ConstructionSpeed
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.static-four"),
                projectDescription = LocalizationManager.GetLocalizedValueVariables("project-description.key.static-four", new string[] { (100 * Mathf.Abs(modifiers[3])).ToString("0") }),
                maxAdmins = 5,
                minAdmins = 1,
                modifier = modifiers[3],
            },
            // STATICS ROW 2
            new StaticProject
            {
                projectGroup = Enums.ProjectGroup.StaticGroupTwo,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.ProjectTimeReduction
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.static-five"),
                projectDescription = LocalizationManager.GetLocalizedValueVariables("project-description.key.static-five", new string[] { (100 * Mathf.Abs(modifiers[4])).ToString("0") }),
                maxAdmins = 5,
                minAdmins = 1,
                modifier = modifiers[4],
            },
            new StaticProject
            {
                projectGroup = Enums.ProjectGroup.StaticGroupTwo,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.PaxSatisfactionBoost
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.static-six"),
                projectDescription = LocalizationManager.GetLocalizedValueVariables("project-description.key.static-six", new string[] { (100 * Mathf.Abs(modifiers[5])).ToString("0") }),
                maxAdmins = 5,
                minAdmins = 1,
                modifier = modifiers[5],
            },
            new StaticProject
            {
                projectGroup = Enums.ProjectGroup.StaticGroupTwo,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.ProductivityBoost
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.static-seven"),
                projectDescription = LocalizationManager.GetLocalizedValueVariables("project-description.key.static-seven", new string[] { (100 * Mathf.Abs(modifiers[6])).ToString("0") }),
                maxAdmins = 5,
                minAdmins = 1,
                modifier = modifiers[6],
            },
            new StaticProject
            {
                projectGroup = Enums.ProjectGroup.StaticGroupTwo,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.Marketing
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.static-eight"),
                projectDescription = LocalizationManager.GetLocalizedValueVariables("project-description.key.static-eight", new string[] { (100 * Mathf.Abs(modifiers[7])).ToString("0") }),
                maxAdmins = 5,
                minAdmins = 1,
                modifier = modifiers[7],
            },
            // STATICS ROW 3
            new StaticProject
            {
                projectGroup = Enums.ProjectGroup.StaticGroupThree,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.AirlineRelations
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.static-nine"),
                projectDescription = LocalizationManager.GetLocalizedValueVariables("project-description.key.static-nine", new string[] { (100 * Mathf.Abs(modifiers[8])).ToString("0") }),
                maxAdmins = 5,
                minAdmins = 1,
                modifier = modifiers[8],
            },
            new StaticProject
            {
                projectGroup = Enums.ProjectGroup.StaticGroupThree,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.SecurityAlert
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.static-ten"),
                projectDescription = LocalizationManager.GetLocalizedValueVariables("project-description.key.static-ten", new string[] { (100 * Mathf.Abs(modifiers[9])).ToString("0") }),
                maxAdmins = 5,
                minAdmins = 1,
                modifier = modifiers[9],
            },
            new StaticProject
            {
                projectGroup = Enums.ProjectGroup.StaticGroupThree,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.SupplierDiscount
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.static-eleven"),
                projectDescription = LocalizationManager.GetLocalizedValueVariables("project-description.key.static-eleven", new string[] { (100 * Mathf.Abs(modifiers[10])).ToString("0") }),
                maxAdmins = 5,
                minAdmins = 1,
                modifier = modifiers[10],
            },
            new StaticProject
            {
                projectGroup = Enums.ProjectGroup.StaticGroupThree,
                serializedProjectData = new ProjectSerialized
                {
                    specificProjectType = Enums.SpecificProjectType.UnionRelations
                },
                projectTitle = LocalizationManager.GetLocalizedValue("project-title.key.static-twelve"),
                projectDescription = LocalizationManager.GetLocalizedValueVariables("project-description.key.static-twelve", new string[] { (100 * Mathf.Abs(modifiers[11])).ToString("0") }),
                maxAdmins = 5,
                minAdmins = 1,
                modifier = modifiers[11],
            },
        };
        // The generated projects join whatever allProjects already held, which in
        // InitializeProgression is nothing.
        allGeneratedProjects.AddRange(allProjectProgression);
        // Sorting replaces allProjects with a new list ordered by group, then by
        // minutesToComplete. Equal keys keep their written order because OrderBy is stable.
        // Lookups, UI lists and admin loops all iterate in this order.
        allProjects = allGeneratedProjects.OrderBy(x => x.projectGroup).ThenBy(x => x.minutesToComplete).ToList();

        // Holds entries used only for notifications. The single AOTYWinner entry sets nothing but
        // its type.
        notProjects = new List<Project>()
        {
            new Project()
            {
                serializedProjectData = new ProjectSerialized() {specificProjectType = Enums.SpecificProjectType.AOTYWinner}
            }
        };
    }

    /// <summary>
    /// Appends the two helicopter projects, with SmallHelicopters leading to MediumHelicopters. It
    /// runs after the sort, so they come last in allProjects, and InitializeProgression calls it
    /// only when the DLC is owned.
    /// </summary>
    private void AddHelicopterProjects()
    {
        // Alias of the already sorted allProjects, so both additions land directly in it.
        List<Project> allGeneratedProjects = allProjects;
        // SetStartingProjects unlocks this one under the same DLC check. MediumHelicopters is
        // unlocked only when this project completes.
        Project smallHelicopterProject = new Project()
        {
            projectGroup = Enums.ProjectGroup.Helicopters,
            serializedProjectData = new ProjectSerialized()
            {
                specificProjectType = Enums.SpecificProjectType.SmallHelicopters
            },
            projectTitle = LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.42"),
            projectDescription = LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.41"),
            maxAdmins = 6,
            minAdmins = 3,
            minutesToComplete = 480,
            nextProjects = new[]
            {
                Enums.SpecificProjectType.MediumHelicopters
            },
            unlockObjects = new[]
            {
                LocalizationManager.GetLocalizedValue("object-name.key.small-helicopter-stand"),
            }
        };
        allGeneratedProjects.Add(smallHelicopterProject);

        Project mediumHelicopterProject = new Project()
        {
            projectGroup = Enums.ProjectGroup.Helicopters,
            serializedProjectData = new ProjectSerialized()
            {
                specificProjectType = Enums.SpecificProjectType.MediumHelicopters
            },
            projectTitle = LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.43"),
            projectDescription = LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.44"),
            maxAdmins = 10,
            minAdmins = 5,
            minutesToComplete = 720,
            unlockObjects = new[]
            {
                LocalizationManager.GetLocalizedValue("object-name.key.medium-helicopter-stand"),
            }
        };
        allGeneratedProjects.Add(mediumHelicopterProject);
    }
}
