/*
 * Drives the development console against a small simulated world. The constructor builds a
 * climate, buildings and job tasks, fixes the clock, and wires a console panel to the controller.
 * Tests either type into the input field, which goes through the UI, or call ProcessConsoleInput
 * directly. They then read the answer from the controller's entry list or from the rows shown
 * under logList. The echoed input is expected second to last and its answer last. Dispose switches
 * off the static unlimited-funds flag, which the cheat test turns on, before tearing the world
 * down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The development console: typed commands are parsed, run against the game and answered in the log.
public class UiConsoleTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance of this class for each test, so each test gets its own world, and
    /// Dispose tears it down afterwards.
    /// </summary>
    private readonly SimWorld world = new SimWorld();
    private readonly DevelopmentConsoleController console;
    private readonly DevelopmentConsoleUI consoleUI;
    private readonly InputField inputField;
    private readonly Transform logList;

    public UiConsoleTests()
    {
        // Setting the clock regenerates the weather and the continuous job tasks.
        WeatherController weather = world.AddClimate();
        // Twelve months of 24 hourly readings, all set to one reading, so the station has a full
        // row for whatever month and hour the clock lands on.
        WeatherData[][] table = new WeatherData[12][];
        for (int month = 0; month < 12; month++)
            table[month] = Enumerable.Repeat(new WeatherData { temperature = 15f, humidity = 0.5f, pressure = 1013f }, 24).ToArray();
        weather.WeatherStation = new WeatherStation("Station", 0, 0, table, 15, 0.5f, 1013, 3, 0, 0, 0.3f, 0.2f, 0.2f, 0, 25, 5, 10, 5);
        weather.LaunchGameWorldClimate();
        PeopleWorld.Add<BuildingController>();
        PeopleWorld.Add<JobTaskController>().InitializeJobTaskController();
        // The start is fixed at 10:00 on year 1, day 1. EachInputGetsOneAnswer expects the clock
        // to still read exactly this after each of its inputs.
        world.Time.ForceSetWorldTime(1, 1, 1, 10, 0, 0);
        console = world.Root.AddComponent<DevelopmentConsoleController>();

        // The console panel as the development panel builds it.
        GameObject panel = new GameObject("DevelopmentConsole");
        logList = UiWorld.Child<RectTransform>(panel.transform, "LogMessageList");
        inputField = UiWorld.Child<InputField>(panel.transform, "ConsoleInputField");
        foreach (string button in new[] { "ShowLogsButton", "ShowErrorsButton", "ShowWarningsButton" })
            UiWorld.Button(panel.transform, "HeaderBar/" + button);
        consoleUI = panel.AddComponent<DevelopmentConsoleUI>();
        GameObject row = new GameObject("LogRow");
        row.AddComponent<Text>();
        // The row prefab is a bare object with one Text; UiWorld.Texts reads the rows back through
        // that Text.
        consoleUI.logMessageContainerPrefab = row;
        row.SetActive(false);
        consoleUI.InitializeDevelopmentConsole();
        // One frame lets the panel's components start, so the errors they log are cleared below
        // before any command runs.
        EngineLoop.RunFrame();
        // Only what the commands log counts; the partly built scene logs while it wakes.
        world.Errors.Clear();
    }

    public void Dispose()
    {
        GameDataController.Sandbox.UnlimitedFunds = false;
        world.Dispose();
    }

    /// <summary>
    /// The latest entry the controller recorded; in these tests it is the console's answer to the
    /// most recent input.
    /// </summary>
    private LogEntry Last => console.GetAllEntries().Last();

    [Fact]
    public void TypedSetTimeMovesTheClockAndIsAnsweredInTheLog()
    {
        // Typed through the input field, so this test also covers submission from the UI and the
        // rows added to logList. The two-digit 08:30 comes back as 8:30.
        UiWorld.Type(inputField, "set time 08:30");

        DateTime now = world.Time.GetCurrentContinuousTime();
        Assert.Equal((8, 30), (now.Hour, now.Minute));
        List<string> rows = UiWorld.Texts(logList);
        // Rows carry a prefix before the text, so EndsWith is used. The echo is marked << and the
        // answer >>, with the answer on the last row.
        Assert.EndsWith("<< set time 08:30", rows[rows.Count - 2]);
        Assert.EndsWith(">> Time set to 8:30!", rows[rows.Count - 1]);
    }

    [Fact]
    public void SetDateReadsTheYearAndDayTheHelpDescribes()
    {
        // 05/03 is read as year 5, day 3, not as a month and day.
        console.ProcessConsoleInput("set date 05/03");

        Assert.Equal("Date set to year 5, day 3!", Last.logString);
        Assert.Equal((5, 3), (world.Time.worldTimeData.worldTime.Year, world.Time.worldTimeData.worldTime.Day));
    }

    /// <summary>
    /// Each case is echoed and then answered with the given text and log type. The errors cover an
    /// hour without a leading zero, hour 24, the date 05/13 and an unknown command; the last two
    /// cases are plain logs.
    /// </summary>
    [Theory]
    [InlineData("set time 8:30", "FATAL ERROR: Incorrect format!", LogType.Error)]
    [InlineData("set time 24:00", "FATAL ERROR: Input values not possible!", LogType.Error)]
    [InlineData("set date 05/13", "FATAL ERROR: Input values not possible!", LogType.Error)]
    [InlineData("xyzzy", "FATAL ERROR: Input does not compute!", LogType.Error)]
    [InlineData("please help me", "Wow, thanks for saying please!", LogType.Log)]
    [InlineData("cold airport", "Burr!", LogType.Log)]
    public void EachInputGetsOneAnswer(string input, string answer, LogType type)
    {
        console.ProcessConsoleInput(input);

        List<LogEntry> entries = console.GetAllEntries();
        Assert.Equal(input, entries[entries.Count - 2].logString);
        Assert.Equal((answer, type), (Last.logString, Last.type));
        // No input in this theory may move the clock, not even one that parses but is rejected.
        Assert.Equal(new DateTime(1, 1, 1, 10, 0, 0), world.Time.GetCurrentContinuousTime());
    }

    [Fact]
    public void LocateVehiclePlateSearchesOnlyTheLicensePlates()
    {
        // The traffic controller is added with no vehicles. The plate search therefore finds
        // nothing and is expected to answer with the plate error rather than the unknown-command
        // one.
        world.Root.AddComponent<TrafficController>();

        console.ProcessConsoleInput("locate vehicle plate AB12");

        List<LogEntry> entries = console.GetAllEntries();
        Assert.Equal("locate vehicle plate AB12", entries[entries.Count - 2].logString);
        Assert.Equal("FATAL ERROR: Could not find a vehicle with that license plate!", Last.logString);
    }

    [Fact]
    public void CheatCodesChangeTheEconomy()
    {
        EconomyController economy = world.AddEconomy();
        float funds = economy.economyData.funds;

        // motherlode is expected to add exactly 1,000,000 to the funds, and rosebud to switch on
        // unlimited funds. Neither may log an error.
        console.ProcessConsoleInput("motherlode");
        console.ProcessConsoleInput("rosebud");

        Assert.Equal(funds + 1000000f, economy.economyData.funds);
        Assert.True(GameDataController.Sandbox.UnlimitedFunds);
        Assert.Equal("Cheat executed!", Last.logString);
        world.AssertNoErrors();
    }

    [Fact]
    public void HeaderButtonsFilterTheShownLog()
    {
        // Three entries are recorded: the warning, the echoed input and the error answer. The list
        // is expected to show only two rows.
        console.RecordLogEntry("a warning", "", LogType.Warning);
        console.ProcessConsoleInput("xyzzy");
        Assert.Equal(2, logList.childCount);

        // The two header clicks and one frame rebuild the list. The warning is expected first and
        // the error answer second, with the echoed input still left out.
        UiWorld.Click(consoleUI.transform.Find("HeaderBar/ShowWarningsButton").GetComponent<Button>());
        UiWorld.Click(consoleUI.transform.Find("HeaderBar/ShowLogsButton").GetComponent<Button>());
        EngineLoop.RunFrame();

        List<string> rows = UiWorld.Texts(logList);
        Assert.Equal(2, rows.Count);
        Assert.EndsWith("a warning", rows[0]);
        Assert.EndsWith(">> FATAL ERROR: Input does not compute!", rows[1]);
    }
}
