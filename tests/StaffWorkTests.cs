using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Enums;

// Staff at work: a hired employee is dispatched a desk task, walks to the desk and staffs it.
public class StaffWorkTests : IDisposable
{
    private readonly VehicleWorld world = PaxWorld.World();
    private readonly JobTaskController jobs;

    public StaffWorkTests()
    {
        GameObject root = world.Root;
        jobs = root.AddComponent<JobTaskController>();
        jobs.InitializeJobTaskController();
        root.AddComponent<IncidentController>().InitializeIncidentSystem();
        root.AddComponent<ProgressionManager>().InitializeProgression();
        root.AddComponent<AirportRatingManager>().InitializeAirportRating();
        PeopleWorld.FillArrays(DataPlaceholderPerson.Instance);
        PeopleWorld.FillArrays(DataPlaceholderColors.Instance);
        PeopleWorld.Animations();
        // The speech bubbles on screen are at their cap: none is shown. Paths are searched on the frame.
        GameController.nbrOfShownSpeechBubbles = 50;
        GameSettingManager.GameSettings.disableThreading = true;
        root.AddComponent<PathRequestManagerPerson>().Initialize();
        // The coroutine runner is made before the movement system, so it steps first and a turn a
        // person's coroutine makes is not overwritten by the movement write-back that frame.
        MEC.Timing.Instance.Initialize();
        root.AddComponent<PersonMoveDirectSystem>();
        root.AddComponent<PersonPercieveTimeSystem>();
        root.AddComponent<PersonPercieveWorldSystem>();
        ObjectPoolController pool = root.AddComponent<ObjectPoolController>();
        GameObject prefab = new GameObject("Employee");
        prefab.AddComponent<EmployeeController>();
        pool.personPrefabs.employee = prefab;
        // The work bar (with its filler) and the work effect shown over working staff; the bar pool
        // is built as InitializePool builds it.
        GameObject bar = new GameObject("ProgressBar");
        bar.AddComponent<SpriteRenderer>();
        VehicleWorld.Child(bar, "Filler").AddComponent<SpriteRenderer>();
        bar.AddComponent<ProgressBarUI>();
        pool.personPrefabs.progressBar = bar;
        pool.progressBarsPool = new PoolHandler<ProgressBarUI>(bar, null, 0, true);
        GameObject effect = new GameObject("InteractionEffect");
        effect.AddComponent<ParticleSystem>();
        effect.AddComponent<ParticleSystemRenderer>();
        effect.AddComponent<InteractionEffectHandler>();
        pool.personPrefabs.interactionEffect = effect;
        // The selection highlights, the flight list the statistics count, and the taxiway checker,
        // which is not started (no stands here), as the scene carries them.
        PaxWorld.Selection(root);
        root.AddComponent<AirTrafficController>();
        root.AddComponent<TaxiwayConnectionManager>().enabled = false;
        // People's needs are ticked by the need system, which calls back into their activity choice.
        root.AddComponent<PersonNeedUpdateSystem>();
        SaveLoadGameDataController.loadComplete = true;
        // A sidewalk square, laid as saved sidewalks are restored: open ground the staff may walk.
        for (int x = 2; x <= 24; x++)
            for (int y = 2; y <= 24; y++)
                TiledObjectsManager.Instance.AddTileable(new SidewalkTile(new Vector3(x, y, 0), false));
        // The clock runs: the time controls switch the need updates on.
        PersonNeedUpdateSystem.ToggleUpdateNeeds(true);
    }

    public void Dispose()
    {
        SaveLoadGameDataController.loadComplete = false;
        GameController.nbrOfShownSpeechBubbles = 0;
        GameSettingManager.GameSettings.disableThreading = false;
        PersonNeedUpdateSystem.ToggleUpdateNeeds(false);
        PersonNeedUpdateSystem.ClearSystem();
        world.Dispose();
    }

    private static InformationDeskController InformationDesk(float x, float y)
    {
        InformationDeskController prefab = PaxWorld.Item<InformationDeskController>(ItemType.InformationDesk, new[] { PersonType.Employee, PersonType.Passenger },
            go =>
            {
                VehicleWorld.Child(go, "KeyboardAudio").AddComponent<AudioSource>();
                PaxWorld.Queue(go, QueueType.Dynamic, 0, -3, 90);
                GameObject overlay = VehicleWorld.Child(go, "Overlay");
                VehicleWorld.Child(overlay, "OverlaySprite").AddComponent<SpriteRenderer>();
                overlay.AddComponent<OverlayHandler>();
            }, desk =>
            {
                desk.objectSize = ThreeStepScale.Small;
                desk.hasOverlaySprite = true;
            });
        return (InformationDeskController)PlacementUtils.InstantiateObject(prefab, new Vector2(x, y), 0, 0);
    }

    /// <summary>An employee of the type hired from the applicants and arrived at the airport at the given place.</summary>
    internal static EmployeeController Hired(EmployeeType type, Vector3 position)
    {
        CandidateController candidates = CandidateController.Instance;
        if (candidates == null)
        {
            candidates = new GameObject("Candidates").AddComponent<CandidateController>();
            candidates.InitializeCandidateSystem();
        }
        candidates.GenerateCandidate(type);
        EmployeeController employee = AirportController.Instance.allEmployees.Last();
        Assert.True(candidates.HireEmployee(employee));
        employee.EmployeeModel.isAtAirport = true;
        employee.EmployeeModel.hasDeboarded = true;
        employee.Position = position;
        employee.Launch();
        return employee;
    }

    private static string Trace(EmployeeController agent)
    {
        return agent.EmployeeModel.currentActivity + " at " + agent.Position + ": " + string.Join(",", agent.EmployeeModel.currentActionDescriptionList);
    }

    private static void SetClock(DateTime time)
    {
        TimeController.Instance.ForceSetWorldTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
    }

    [Fact]
    public void HiredAgentIsDispatchedWalksToInformationDeskAndStaffsItUntilShiftEnds()
    {
        InformationDeskController desk = InformationDesk(12, 12);
        desk.CreateJobTasks(false);
        Assert.Equal(1, jobs.allEmployeeJobTasksArray.Length);
        JobTaskModelEmployee task = jobs.allEmployeeJobTasksArray.array[0];
        EmployeeController agent = Hired(EmployeeType.PassengerServiceAgent, new Vector3(4, 4, 0));

        Assert.True(EngineLoop.RunUntil(() => task.isAssigned, 60 * 30), "not dispatched");
        Assert.Equal(agent.ReferenceID, task.jobTaskOperatorReferenceID);
        Assert.Equal(task.referenceID, agent.EmployeeModel.currentJobTaskReferenceID);

        Assert.True(EngineLoop.RunUntil(() => desk.isOperated, 60 * 60), Trace(agent));
        Assert.True(task.isStarted);
        Assert.Equal(desk.GetInteractionPointByIndexAndPersonType(0, PersonType.Employee).position.x, agent.Position.x, 2);
        Assert.Equal(agent.ReferenceID, desk.interactionPoints[0].OccupyingObjectReferenceID);

        // The shift ends: the agent gets up, the desk is left and the task is done; the desk's
        // next shift is put out as a new task.
        SetClock(task.completionTime.AddMinutes(1));
        Assert.True(EngineLoop.RunUntil(() => task.isCompleted, 60 * 30), Trace(agent));
        Assert.False(desk.isOperated);
        Assert.NotEqual(task.referenceID, agent.EmployeeModel.currentJobTaskReferenceID);
        Assert.True(EngineLoop.RunUntil(() => jobs.allEmployeeJobTasksArray.Length == 2, 60 * 5));
        Assert.False(jobs.allEmployeeJobTasksArray.array[1].isCompleted);
        world.AssertNoErrors();
    }

    [Fact]
    public void DeskTaskGoesToTheNearestFreeAgentOfItsType()
    {
        InformationDeskController desk = InformationDesk(12, 12);
        desk.CreateJobTasks(false);
        JobTaskModelEmployee task = jobs.allEmployeeJobTasksArray.array[0];
        EmployeeController janitor = Hired(EmployeeType.Janitor, new Vector3(12, 9, 0));
        EmployeeController far = Hired(EmployeeType.PassengerServiceAgent, new Vector3(3, 3, 0));
        EmployeeController near = Hired(EmployeeType.PassengerServiceAgent, new Vector3(20, 12, 0));

        Assert.True(EngineLoop.RunUntil(() => task.isAssigned, 60 * 30));
        Assert.Equal(near.ReferenceID, task.jobTaskOperatorReferenceID);
        Assert.Equal("", far.EmployeeModel.currentJobTaskReferenceID);
        Assert.Equal("", janitor.EmployeeModel.currentJobTaskReferenceID);
        world.AssertNoErrors();
    }

    [Fact]
    public void JanitorIsSentToADirtyFloorTileAndCleansIt()
    {
        AirportController.Instance.AirportData.proactiveCleaningEnabled = true;
        Vector3 spot = new Vector3(18, 6, 0);
        Nodes.PersonNode node = GridManager.GetPersonNodeFromPosition(spot);
        node.cleanliness = 0.7f;
        // A passenger carrying trash walks over the tile: the now dirty tile asks for cleaning.
        node.Interact(true, true);
        JobTaskModelEmployee task = jobs.allEmployeeJobTasksArray.array[0];
        Assert.Equal(EmployeeJobTaskType.FloorCleaning, task.employeeJobTaskType);
        EmployeeController janitor = Hired(EmployeeType.Janitor, new Vector3(4, 4, 0));

        Assert.True(EngineLoop.RunUntil(() => task.isCompleted, 60 * 60), Trace(janitor) + string.Join("\n", world.Errors));
        Assert.Equal(1f, node.cleanliness);
        Assert.Equal(spot.x, janitor.Position.x, 0);
        Assert.Equal("", janitor.EmployeeModel.currentJobTaskReferenceID);
        world.AssertNoErrors();
    }
}
