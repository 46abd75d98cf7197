/*
 * Builds the development panel's widget tree from the Groups table and lets the panel's own set-up
 * find its controls in it. Each Groups entry gives a group path and a list of names. Control
 * creates every path, adding the component that the name's ending implies. The test then fills the
 * action display's path-finding fields, adds the panel component so its Awake and
 * InitializeDevelopmentPanel run over the finished tree, and checks that the snow toggle and
 * precipitation slider set the snowfall's emission rate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The development panel as the interface's set-up (UIController.InitializeUI) starts it: its Awake
// switches every child off, then InitializeDevelopmentPanel finds the controls by name.
public class UiDevelopmentPanelTests : IDisposable
{
    /// <summary>
    /// A fresh simulated world is made for each test and disposed after it.
    /// </summary>
    private readonly SimWorld world = new SimWorld();

    public void Dispose()
    {
        world.Dispose();
    }

    /// <summary>Each group and the controls looked up in it, each typed by its name's ending.</summary>
    private static readonly string[] Groups =
    {
        "ActionDisplay/Columns/0/AirportStateGroup: DebugToggle SandboxToggle SimulateConstructionToggle SimulateMaterialToggle AchievementsValidText",
        "ActionDisplay/Columns/0/AirTrafficControlGroup: IgnoreAllocationTimerToggle AircraftTimeoutToggle ClearAircraftPathsButton DebugPreferredEntryToggle",
        "ActionDisplay/Columns/0/NodeGroup: UnoccupyAllPersonNodesButton UnoccupyAllRoadNodesButton UnoccupyAllConveyorBeltNodesButton",
        "ActionDisplay/Columns/0/WeatherGroup: SimulateWeatherToggle RegenerateWeatherButton WeatherStateDropdown RainToggle HailToggle SleetToggle"
            + " SnowToggle FogToggle WindToggle TriggerLightningStikeButton PrecipitationIntensitySlider/Slider",
        "ActionDisplay/Columns/1/SpawnAircraftGroup: AircraftTypeDropdown AirlineLiveryInputField SpawnAircraftButton",
        "ActionDisplay/Columns/1/SpawnVehicleGroup: VehicleTypeDropdown VehicleSubTypeDropdown VehicleVariationIndexInputField SpawnAtDepotToggle SpawnVehicleButton",
        "ActionDisplay/Columns/1/SpawnStaffGroup: StaffTypeDropdown SpawnInStaffRoomToggle SpawnStaffButton",
        "ActionDisplay/Columns/2/PathStatsGroup: PathStatsText",
        "ActionDisplay: AstarToggle ThreadToggle DistanceSlider ResetButton",
        "ConsoleDisplay: LogMessageList ConsoleInputField HeaderBar/ShowLogsButton HeaderBar/ShowErrorsButton HeaderBar/ShowWarningsButton",
    };

    /// <summary>
    /// The endings are checked in order: for example "HeaderBar/ShowLogsButton" becomes a Button,
    /// with HeaderBar made as a plain object, and "LogMessageList" matches no ending, so only its
    /// object is made. Because UiWorld.Child returns a component that is already there, a second
    /// call with the same path finds the control the first call built.
    /// </summary>
    private static Component Control(Transform panel, string path)
    {
        if (path.EndsWith("Toggle")) return UiWorld.Child<Toggle>(panel, path);
        if (path.EndsWith("Button")) return UiWorld.Button(panel, path);
        if (path.EndsWith("Dropdown")) return UiWorld.Child<Dropdown>(panel, path);
        if (path.EndsWith("InputField")) return UiWorld.Child<InputField>(panel, path);
        if (path.EndsWith("Text")) return UiWorld.Child<Text>(panel, path);
        return path.EndsWith("Slider") ? UiWorld.Child<Slider>(panel, path) : UiWorld.Child<Transform>(panel, path);
    }

    [Fact]
    public void SetUpFindsThePrecipitationSliderThatSetsTheSnowfall()
    {
        // The temperate weather controller carries the Snow particle system whose rate the final
        // assertion reads.
        WeatherController weather = world.AddWeather(Enums.Climate.Temperate);
        world.Root.AddComponent<DevelopmentConsoleController>();
        Transform panel = new GameObject("DevelopmentPanel").transform;
        // Each entry is split at ": " into the group path and its space-separated names. For
        // example, "ActionDisplay: AstarToggle ..." yields the path "ActionDisplay/AstarToggle".
        foreach (string group in Groups)
            foreach (string name in group.Split(": ")[1].Split(' '))
                Control(panel, group.Split(": ")[0] + "/" + name);
        DevelopmentActionDisplayUI actions = UiWorld.Child<DevelopmentActionDisplayUI>(panel, "ActionDisplay");
        // The path-finding controls are the display's own fields, set in the scene.
        actions.pathFindingAstarToggle = (Toggle)Control(panel, "ActionDisplay/AstarToggle");
        actions.pathFindingThreadToggle = (Toggle)Control(panel, "ActionDisplay/ThreadToggle");
        actions.pathFindingAstarDistance = (Slider)Control(panel, "ActionDisplay/DistanceSlider");
        actions.pathFindingResetButton = (Button)Control(panel, "ActionDisplay/ResetButton");
        UiWorld.Child<DevelopmentConsoleUI>(panel, "ConsoleDisplay");

        // The component is added last to an active object, so its Awake runs at once over the
        // complete tree, and only then does InitializeDevelopmentPanel look the controls up by
        // name.
        panel.gameObject.AddComponent<DevelopmentPanelUI>().InitializeDevelopmentPanel();

        // The snow toggle starts the snowfall; the slider then sets its rate (1000 per unit).
        ((Toggle)Control(panel, "ActionDisplay/Columns/0/WeatherGroup/SnowToggle")).isOn = true;
        ((Slider)Control(panel, "ActionDisplay/Columns/0/WeatherGroup/PrecipitationIntensitySlider/Slider")).value = 0.5f;
        Assert.Equal(500f, weather.transform.Find("Snow").GetComponent<ParticleSystem>().emission.rateOverTime.constant);
        // Beyond the rate itself, the set-up and the two changes must log no errors.
        world.AssertNoErrors();
    }
}
