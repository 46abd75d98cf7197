/*
 * Sets up a SimWorld with economy, rating, notifications, jobs, traffic, email and an
 * investigation panel of three incident containers, then arms the incident controller and fixes
 * the clock's pace. The first test spawns a three-minute oil crisis and follows it through its
 * run, the hour it is kept and its purge. EmergencyLandingPromptTests holds an instance of this
 * class as its whole fixture and answers an inflight medical prompt both ways through the dialog's
 * confirm action. NotificationsPanel and InvestigationPanel are static so that other fixtures can
 * build the same panels.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Incidents as the clock drives them: started ones are shown in the investigation panel's
// containers, passive ones run their duration out, aircraft emergencies are prompted to the player
// and fined by how far they were handled when they end.
public class EmergencyIncidentTests : IDisposable
{
    /// <summary>
    /// Internal so EmergencyLandingPromptTests can reach the world's Errors and checks through its
    /// setup field.
    /// </summary>
    internal readonly SimWorld world = new SimWorld();
    private readonly IncidentController incidents;
    private readonly EconomyController economy;
    private readonly EmailController email;
    /// <summary>
    /// These are the three containers built by InvestigationPanel, used to count what the panel
    /// shows.
    /// </summary>
    private readonly IncidentContainerUI[] containers;

    public EmergencyIncidentTests()
    {
        world.AddProgression();
        economy = world.AddEconomy();
        world.AddRating();
        GameObject root = world.Root;
        // Notification and incident icons: a placeholder sprite and colour per category the lists are indexed by.
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        // Every public Sprite[] and Color[] field of DataPlaceholderUI is filled by reflection
        // with 64 entries, so any category index below 64 finds an icon and a colour.
        foreach (System.Reflection.FieldInfo field in typeof(DataPlaceholderUI).GetFields())
        {
            if (field.FieldType == typeof(Sprite[]))
                field.SetValue(DataPlaceholderUI.Instance, Enumerable.Repeat(sprite, 64).ToArray());
            else if (field.FieldType == typeof(Color[]))
                field.SetValue(DataPlaceholderUI.Instance, Enumerable.Repeat(Color.white, 64).ToArray());
        }
        root.AddComponent<StatisticsRepository>().InitializeStatisticsSystem();
        NotificationController.Instance.InitializeNotificationSystem();
        NotificationsPanel(root);
        root.AddComponent<JobTaskController>().InitializeJobTaskController();
        root.AddComponent<AirTrafficController>();
        // What the hourly accounts and the emergency checks look through.
        root.AddComponent<BusinessController>();
        root.AddComponent<ConnectionManager>();
        root.AddComponent<BuildingController>();
        root.AddComponent<TrafficController>();
        email = root.AddComponent<EmailController>();
        email.InitializeEmailSystem();
        // Built before the IncidentController is added and initialized.
        containers = InvestigationPanel(root, 3);
        incidents = root.AddComponent<IncidentController>();
        incidents.InitializeIncidentSystem();
        // The system is armed: its hourly warm-up is over.
        incidents.IncidentSystemActive = true;
        // The player's setting to drop to normal speed on an incident is off: the clock keeps its pace.
        GameSettingManager.NormalTimeOnIncident = false;
        // One in-game minute per frame.
        EngineLoop.FrameDelta = 1f / 3f;
        Time.timeScale = 7f;
        // Anything logged during setup is dropped, so each test starts with no errors.
        world.Errors.Clear();
    }

    public void Dispose()
    {
        // The setting is static and would otherwise stay false for later tests.
        GameSettingManager.NormalTimeOnIncident = true;
        world.Dispose();
    }

    /// <summary>The notifications panel, open, with no container free: notifications are only listed.</summary>
    internal static void NotificationsPanel(GameObject root)
    {
        NotificationsPanelUI notificationsPanel = root.AddComponent<NotificationsPanelUI>();
        notificationsPanel.IsDisplayed = true;
        // Replaces the private field overviewPool through reflection with a pool created from
        // null, null, 0 and false.
        VehicleWorld.SetField(notificationsPanel, "overviewPool", new PoolHandler<NotificationContainerUI>(null, null, 0, false));
    }

    /// <summary>The investigation panel as the scene carries it, with the given number of incident containers.</summary>
    internal static IncidentContainerUI[] InvestigationPanel(GameObject root, int containerCount)
    {
        GameObject go = new GameObject("InvestigationPanel");
        // Kept inactive while its fields and children are filled, so the components' Awake runs
        // only at SetActive(true) with everything assigned.
        go.SetActive(false);
        InvestigationPanelUI panel = go.AddComponent<InvestigationPanelUI>();
        panel.canvas = go.AddComponent<Canvas>();
        panel.headerDisplay = VehicleWorld.Child(go, "Header").AddComponent<Image>();
        panel.headerText = VehicleWorld.Child(go, "HeaderText").AddComponent<TextMeshProUGUI>();
        panel.closeButton = VehicleWorld.Child(go, "Close").AddComponent<Button>();
        panel.directionArrowsTransform = VehicleWorld.Child(go, "Arrows").transform;
        panel.targetDisplayImage = VehicleWorld.Child(go, "Target").AddComponent<Image>();
        panel.resultIcon = VehicleWorld.Child(go, "Result").AddComponent<Image>();
        panel.pathfindingDisplay = VehicleWorld.Child(go, "Pathfinding").AddComponent<Canvas>();
        panel.incidentDisplay = VehicleWorld.Child(go, "Incident").AddComponent<Canvas>();
        GameObject selection = VehicleWorld.Child(go, "PositionSelection");
        panel.positionSelectionDisplay = selection.AddComponent<Canvas>();
        selection.AddComponent<RectTransform>();
        VehicleWorld.Child(selection, "Text").AddComponent<TextMeshProUGUI>();
        panel.incidentCamera = VehicleWorld.Child(go, "Camera").AddComponent<Camera>();
        panel.locateIncidentButton = VehicleWorld.Child(go, "Locate").AddComponent<Button>();
        panel.locateResponseUnitButton = VehicleWorld.Child(go, "LocateUnit").AddComponent<Button>();
        panel.incidentContainerDisplayTransform = VehicleWorld.Child(go, "Containers").transform;
        // Each container gets its CanvasGroup, Image, Button, Icon and DurationText before
        // IncidentContainerUI is added last.
        for (int i = 0; i < containerCount; i++)
        {
            GameObject container = VehicleWorld.Child(panel.incidentContainerDisplayTransform.gameObject, "Container" + i);
            container.AddComponent<CanvasGroup>();
            container.AddComponent<Image>();
            container.AddComponent<Button>();
            VehicleWorld.Child(container, "Icon").AddComponent<Image>();
            VehicleWorld.Child(container, "DurationText").AddComponent<TextMeshProUGUI>();
            container.AddComponent<IncidentContainerUI>();
        }
        go.SetActive(true);
        panel.InitializePanel();
        // Passing true also returns containers on inactive objects. The search follows hierarchy
        // order, so index i is Container i.
        return panel.incidentContainerDisplayTransform.GetComponentsInChildren<IncidentContainerUI>(true);
    }

    /// <summary>
    /// Counts the containers whose isDisplayed flag is set, from 0 to 3 here.
    /// </summary>
    private int ShownContainers => containers.Count(c => c.isDisplayed);

    [Fact]
    public void APassiveIncidentIsShownRunsItsDurationOutAndIsDroppedAnHourLater()
    {
        // A passive crisis must leave funds untouched; this value is compared after it ends.
        float funds = economy.economyData.funds;

        Assert.True(incidents.SpawnIncident(Enums.IncidentType.OilCrisis, TimeSpan.FromMinutes(3)));

        Incident crisis = incidents.GetIncident(Enums.IncidentType.OilCrisis);
        Assert.True(incidents.IsIncidentActive(Enums.IncidentType.OilCrisis));
        // The modifier the running crisis applies, expected between 4 and 8.
        Assert.InRange(incidents.GetIncidentModifier(Enums.IncidentType.OilCrisis), 4f, 8f);
        Assert.Equal(1, ShownContainers);
        // A second crisis while one runs is a duplicate.
        Assert.False(incidents.SpawnIncident(Enums.IncidentType.OilCrisis, TimeSpan.FromMinutes(3)));

        // Allows at most 10 frames, which at one minute per frame is well past the three-minute
        // duration.
        Assert.True(EngineLoop.RunUntil(() => crisis.IsResolved, 10));
        Assert.Equal(Enums.IncidentResolveReason.Completed, crisis.resolveReason);
        Assert.False(incidents.IsIncidentActive(Enums.IncidentType.OilCrisis));
        Assert.Equal(funds, economy.economyData.funds);

        // Kept an hour for display, then purged at the next five-minute mark and its container
        // freed; the type then cools down.
        EngineLoop.RunFrames(6);
        // Six frames after the end the resolved crisis is still the only incident listed, and its
        // container still shows it.
        Assert.Same(crisis, incidents.GetAllIncidents().Single());
        Assert.Equal(1, ShownContainers);
        // The clock jumps to 59 minutes after the end, so the next six frames cross the hour mark.
        DateTime later = crisis.EndTime.Time.AddMinutes(59);
        world.Time.ForceSetWorldTime(later.Year, later.Month, later.Day, later.Hour, later.Minute, 0);
        EngineLoop.RunFrames(6);
        Assert.Empty(incidents.GetAllIncidents());
        Assert.Equal(0, ShownContainers);
        Assert.False(incidents.SpawnIncident(Enums.IncidentType.OilCrisis, TimeSpan.FromMinutes(3)));
        // Fails if the run logged any error or exception.
        world.AssertNoErrors();
    }
}

/// <summary>
/// The fixture is a field, so each test gets a fresh EmergencyIncidentTests world, and Dispose
/// tears it down again.
/// </summary>
public class EmergencyLandingPromptTests : IDisposable
{
    private readonly EmergencyIncidentTests setup = new EmergencyIncidentTests();

    public void Dispose()
    {
        setup.Dispose();
    }

    /// <summary>A medical emergency landing offered to the player for the flight; the prompt's answer button.</summary>
    private static Action<bool> Prompt(CommercialFlightModel flight, out Incident incident)
    {
        // PromptIncident must report success. The incident is then looked up by the flight's
        // referenceID, and exactly one choice dialog must be listed.
        Assert.True(IncidentController.Instance.PromptIncident(Enums.IncidentType.InflightMedical, flight));
        incident = IncidentController.Instance.GetIncident(flight.referenceID);
        Notification dialog = NotificationController.Instance.GetNotifications().Single(n => n.IsChoiceDialog);
        // The returned action calls the dialog's confirm action with the dialog's reference ID and
        // the given answer.
        return accept => dialog.dialogConfirmAction(dialog.dialogObjectReferenceID, accept);
    }

    [Fact]
    public void ARefusedEmergencyLandingCancelsTheFlightAndIsFinedInFull()
    {
        float funds = EconomyController.Instance.economyData.funds;
        CommercialFlightModel flight = PaxWorld.Flight(10);
        Action<bool> answer = Prompt(flight, out Incident incident);
        // While awaiting the answer the incident exists but is not active.
        Assert.False(incident.isActive);
        Assert.True(IncidentController.Instance.DoesPromptedAircraftEmergencyLandingIncidentExist());

        answer(false);

        Assert.True(incident.IsResolved);
        Assert.Equal(Enums.IncidentResolveReason.Refused, incident.resolveReason);
        Assert.True(flight.isCanceled);
        Assert.DoesNotContain(flight, AirTrafficController.Instance.GetAllFlights());
        Assert.DoesNotContain(NotificationController.Instance.GetNotifications(), n => n.IsChoiceDialog);
        // The full fine of 25000, at a quarter without a commercial licence.
        Assert.Equal(funds - 25000f * 0.25f, EconomyController.Instance.economyData.funds);
        setup.world.AssertNoErrors();
    }

    [Fact]
    public void AnAcceptedMedicalLandingWithoutAnEmergencyStationFailsForLackOfResponse()
    {
        CommercialFlightModel flight = PaxWorld.Flight(10);
        Action<bool> answer = Prompt(flight, out Incident incident);

        answer(true);

        Assert.True(incident.IsResolved);
        Assert.Equal(Enums.IncidentResolveReason.NoResponseCapacity, incident.resolveReason);
        Assert.True(flight.isCanceled);
        // Nothing was done for the incident, so its completion stays at 0.
        Assert.Equal(0f, incident.CompletionPercentage);
        setup.world.AssertNoErrors();
    }
}
