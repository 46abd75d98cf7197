/*
 * Runs an in-game developer console that stores recorded log entries, filters them by type for
 * display, and interprets typed commands. A typed line goes to ProcessConsoleInput, which echoes
 * it through RecordLogEntry. It then tries function keywords by longest matching prefix, then
 * exact cheat codes, then chat keywords by substring, in that order. AttemptExecuteFunction reads
 * arguments from the rest of the line at fixed character offsets, calls game singletons, and
 * records one reply whose log type follows the success flag. Awake fills the keyword lists and
 * publishes Instance, so input must not be processed before Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A MonoBehaviour reached through the static Instance. All console state lives in per-instance
/// lists, except the enlargeTools flag, which is static.
/// </summary>
public class DevelopmentConsoleController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. When more than one console awakes, the last one to do so replaces the
    /// earlier ones.
    /// </summary>
    public static DevelopmentConsoleController Instance;

    /// <summary>
    /// Prefixes recognised as commands. Keywords ending in a space expect arguments, which
    /// AttemptExecuteFunction reads from an offset equal to the keyword's length.
    /// </summary>
    private List<string> functionKeywords;
    /// <summary>
    /// Compared by exact, case-sensitive equality with the whole input.
    /// </summary>
    private List<string> cheatCodes;
    /// <summary>
    /// Tested with Contains in list order, so the first listed keyword found anywhere in the input
    /// picks the reply.
    /// </summary>
    private List<string> BOTKeywords;

    public int maxNbrOfLogEntries;

    // Console preferences
    public bool showLogs;
    /// <summary>
    /// Covers both LogType.Error and LogType.Exception entries. No flag covers LogType.Assert, so
    /// assert entries are stored but never pass the display filter.
    /// </summary>
    public bool showErrors;
    public bool showWarnings;

    /// <summary>
    /// Every entry that gets past RecordLogEntry's early return is kept here, shown or not, and
    /// GenerateLogEntries redraws from this list.
    /// </summary>
    private List<LogEntry> allLogEntries;
    /// <summary>
    /// Holds the entry most recently built by RecordLogEntry. Only that method reads it.
    /// </summary>
    private LogEntry tempLogEntry;


    /// <summary>
    /// Static, so the value is shared across instances and outlives any one console object. The
    /// 'mytoolislarge' cheat flips it.
    /// </summary>
    public static bool enlargeTools = false;

    /// <summary>
    /// The lists are created and filled here, so ProcessConsoleInput and RecordLogEntry rely on
    /// Awake having run first; before that the lists are null.
    /// </summary>
    private void Awake()
    {
        Instance = this;

        functionKeywords = new List<string>();
        cheatCodes = new List<string>();
        BOTKeywords = new List<string>();

        showLogs = true;
        showErrors = true;
        // Warnings start hidden while logs and errors are shown. UpdateConsolePreferences flips
        // each of these later.
        showWarnings = false;

        allLogEntries = new List<LogEntry>();

        this.GenerateFunctionKeywords();
        this.GenerateCheatCodes();
        this.GenerateBOTKeywords();
    }

    /// <summary>
    /// Generate a list of keywords that will trigger console functions. This will have to be updated manually for every added 
    /// console function.
    /// </summary>
    private void GenerateFunctionKeywords()
    {
        // Order in this list doesn't decide which keyword runs, because ProcessConsoleInput keeps
        // the longest keyword that is a prefix of the input. Keywords without a trailing space
        // also match longer inputs, so 'helpme' still runs help.
        functionKeywords.Add("help");

        functionKeywords.Add("clear");

        // Expects exactly five more characters in the form HH:MM, giving a 14-character input.
        // 'set date ' below uses the same layout.
        functionKeywords.Add("set time ");

        functionKeywords.Add("set date ");

        functionKeywords.Add("complete ");

        functionKeywords.Add("test rep rate");

        // 'rep rate pos ' and 'rep rate neg ' are both 13 characters long. That lets one branch
        // read the rating name from offset 13 for either keyword.
        functionKeywords.Add("rep rate pos ");

        functionKeywords.Add("rep rate neg ");

        // 'rep rate random' and 'rep rate rand pos' share the prefix 'rep rate rand', which is not
        // itself a keyword. They differ at the fourteenth character, so neither shadows the other.
        functionKeywords.Add("rep rate random");

        functionKeywords.Add("rep rate rand pos");

        functionKeywords.Add("rep rate rand neg");

        functionKeywords.Add("award ");

        functionKeywords.Add("report ");

        functionKeywords.Add("renegotiate all");

        functionKeywords.Add("autonegotiate all");

        // Arguments follow this 23-character prefix, separated by commas, for example 'global,5'
        // or 'specific,5,name'.
        functionKeywords.Add("add negotiation points ");

        functionKeywords.Add("test incident ");
        
        functionKeywords.Add("prompt incident ");
        
        functionKeywords.Add("invoke incident ");

        functionKeywords.Add("stop incidents");

        functionKeywords.Add("renew contracts");

        functionKeywords.Add("send email ");

        functionKeywords.Add("locate person ");

        // Extends 'locate person ', so an input containing this longer prefix always runs the name
        // search instead of the reference-ID search.
        functionKeywords.Add("locate person name ");

        functionKeywords.Add("locate asset ");

        functionKeywords.Add("locate vehicle ");

        functionKeywords.Add("locate vehicle plate ");

        functionKeywords.Add("locate aircraft ");

        functionKeywords.Add("locate object ");

        functionKeywords.Add("cold airport");

        functionKeywords.Add("dirty airport");

        // Subcommands follow this prefix, such as STATUS, RESET or 'UNLOCK name'.
        // AttemptExecuteFunction strips the prefix with Replace before dispatching on the rest.
        functionKeywords.Add("achievement test123 ");

        functionKeywords.Add("notify day observers");

        functionKeywords.Add("happiness");

        functionKeywords.Add("spawn ambulance air");

        functionKeywords.Add("sandbox");

        // Takes one number after the prefix and overwrites the funds with it.
        functionKeywords.Add("setfunds ");

        functionKeywords.Add("projects");

        functionKeywords.Add("screensaver");

        functionKeywords.Add("clr flights");

        functionKeywords.Add("generate flights");

        functionKeywords.Add("generate helicopter GA");  

        functionKeywords.Add("generate GA");
    }

    /// <summary>
    /// Generate a list of keywords (cheat codes) that will trigger console functions. This will have to be updated manually for every added 
    /// console cheat code. You can see at what index is associated with which specific cheat code.
    /// </summary>
    private void GenerateCheatCodes()
    {
        // The index notes beside each code aren't used by any lookup. ExecuteCheatCode switches on
        // the code string itself.
        cheatCodes.Add("motherlode");   // Index 0
        cheatCodes.Add("hesoyam");      // Index 1
        cheatCodes.Add("rosebud");       // Index 2
        cheatCodes.Add("bigdaddy");             // Index 3
        cheatCodes.Add("boolproptestingcheatsenabledtrue"); // Index 4
        cheatCodes.Add("barbiecars"); // Index 5
        cheatCodes.Add("mytoolislarge"); // Index 6
    }
    
    /// <summary>
    /// ProcessConsoleInput stops at the first keyword the input contains, so order here sets
    /// priority. For example, an input containing both 'hello' and 'airport' gets the 'hello'
    /// reply.
    /// </summary>
    private void GenerateBOTKeywords()
    {
        BOTKeywords.Add("hello");
        BOTKeywords.Add("airport");
        BOTKeywords.Add("ceo");
        BOTKeywords.Add("gustav");
        BOTKeywords.Add("bengt");
        BOTKeywords.Add("fuck");
        BOTKeywords.Add("please");
        BOTKeywords.Add("friend");
        BOTKeywords.Add("flight");
        BOTKeywords.Add("aviation");
        BOTKeywords.Add("vancouver");
        BOTKeywords.Add("maja");
        BOTKeywords.Add("wall street");
        BOTKeywords.Add("torsten");
        BOTKeywords.Add("viggo");
    }

    /// <summary>
    /// Flips the flag named by the identifier, then redraws the whole list from allLogEntries.
    /// Entries recorded while a type was hidden therefore appear once that type is shown again. For
    /// example, 'warnings' at start turns showWarnings from false to true, and every stored warning
    /// is drawn. An unknown identifier changes no flag but still triggers the redraw.
    /// </summary>
    public void UpdateConsolePreferences(string preferenceIdentifier)
    {
        switch (preferenceIdentifier)
        {
            case "logs": showLogs = showLogs ? false : true; break;
            case "errors": showErrors = showErrors ? false : true; break;
            case "warnings": showWarnings = showWarnings ? false : true; break;
            default: break;
        }

        this.GenerateLogEntries();
    }

    /// <summary>
    /// Clears the drawn list, then re-adds, in recording order, each stored entry that passes the
    /// current filters. RecordLogEntry uses the same filter expression, and both must stay in step
    /// or live and redrawn views will differ.
    /// </summary>
    public void GenerateLogEntries()
    {
        DevelopmentConsoleUI.Instance.ClearAllLogMessageEntries();

        for (int i = 0; i < allLogEntries.Count; i++)
        {
            // && binds tighter than ||, so this reads as (Log and showLogs) or ((Error or
            // Exception) and showErrors) or (Warning and showWarnings).
            if (allLogEntries[i].type == LogType.Log && showLogs || (allLogEntries[i].type == LogType.Error || allLogEntries[i].type == LogType.Exception) && showErrors || allLogEntries[i].type == LogType.Warning && showWarnings)
                DevelopmentConsoleUI.Instance.GenerateLogEntryMessage(allLogEntries[i]);
        }
    }

    /// <summary>
    /// Stores one entry stamped with the game's continuous time. When the console object is active
    /// and the type is shown, it also draws the entry right away. Entries that arrive while
    /// TimeController has no world time data are dropped, not queued.
    /// </summary>
    public void RecordLogEntry(string logString, string stackTrace, LogType type)
    {
        // Unity's overloaded == makes this == null true for a destroyed component, so calls after
        // destruction return here. The time check is needed because the timestamp comes from
        // TimeController.
        if (this == null || Singleton<TimeController>.Instance.worldTimeData == null)
            return;

        // Null texts become empty strings, so entries stored by this method never hold null text.
        if (logString == null)
            logString = "";
        if (stackTrace == null)
            stackTrace = "";

        // Kept in tempLogEntry so the visibility checks below can read its type.
        tempLogEntry = new LogEntry(logString, stackTrace, type, Singleton<TimeController>.Instance.GetCurrentContinuousTime());

        // Added before the visibility checks. An entry recorded while the console is inactive or
        // its type is hidden still shows up on the next GenerateLogEntries.
        allLogEntries.Add(tempLogEntry);

        // An inactive console only stores the entry, and drawing waits for a later redraw.
        if (gameObject != null && gameObject.activeInHierarchy)
        {
            if (tempLogEntry.type == LogType.Log && showLogs || (tempLogEntry.type == LogType.Error || tempLogEntry.type == LogType.Exception) && showErrors || tempLogEntry.type == LogType.Warning && showWarnings)
            {
                // The UI singleton can be absent here, in which case the entry is stored but not
                // drawn.
                if (DevelopmentConsoleUI.Instance != null)
                    DevelopmentConsoleUI.Instance.GenerateLogEntryMessage(tempLogEntry);
            }
        }
    }

    /// <summary>
    /// Entry point for a typed line. The input is echoed to the log first, so it appears above any
    /// reply. Then, in order: function keywords (the longest one the input starts with), cheat
    /// codes (exact match, only if no function matched), and chat keywords (substring, only if
    /// neither matched). If nothing matches, an error entry is logged.
    /// </summary>
    public void ProcessConsoleInput(string consoleInput)
    {
        // The echo puts 'consoleInput' in the stack-trace slot, while replies put 'consoleOutput'
        // there. In console entries that slot carries a marker, not a trace.
        this.RecordLogEntry(consoleInput, "consoleInput", LogType.Log);

        bool foundFunction = false;
        bool foundCheatCode = false;
        bool foundSmartKeyword = false;

        string subString = "";
        string matchedKeyword = null;

        // True keywords, while incomplete input are currently ignored.
        for (int i = 0; i < consoleInput.Length; i++)
        {
            // Grows the prefix by one character per pass and compares it with every keyword.
            // Worked example: for 'locate person name X', the prefix matches 'locate person '
            // after 14 characters and 'locate person name ' after 19, so matchedKeyword ends as
            // the longer one. Equals here is ordinal and case-sensitive, so 'Help' matches
            // nothing.
            subString += consoleInput[i];

            for (int j = 0; j < functionKeywords.Count; j++)
            {
                if (functionKeywords[j].Equals(subString))
                {
                    foundFunction = true;

                    // Longer prefixes are still tested on later iterations, so the longest
                    // keyword the input starts with is the one executed below.
                    matchedKeyword = functionKeywords[j];

                    // Leaves only the keyword loop, while the outer loop keeps extending the
                    // prefix.
                    break;
                }
            }
        }

        // Attempt to execute input keyword
        if (foundFunction)
            this.AttemptExecuteFunction(matchedKeyword, consoleInput);

        // Cheat codes are tried only when no keyword is a prefix of the input. They must equal the
        // whole input, so a trailing space defeats the match.
        if (!foundFunction)
        {
            for (int i = 0; i < cheatCodes.Count; i++)
            {
                if (cheatCodes[i].Equals(consoleInput))
                {
                    foundCheatCode = true;

                    this.ExecuteCheatCode(cheatCodes[i]);

                    break;
                }
            }
        }

        if (!foundFunction && !foundCheatCode)
        {
            // Searches for each keyword anywhere in the input. For example, 'please help' starts
            // with no keyword and matches no cheat, but contains 'please', so it gets that reply.
            // 'help please' runs help instead and never reaches this loop.
            for (int i = 0; i < BOTKeywords.Count; i++)
            {
                if (consoleInput.Contains(BOTKeywords[i]))
                {
                    this.GenerateSmartResponse(BOTKeywords[i]);

                    foundSmartKeyword = true;

                    break;
                }
            }
        }

        // Empty input also lands here: the prefix loop never runs, no cheat equals it, and no
        // keyword is contained in an empty string.
        if (!foundCheatCode && !foundSmartKeyword && !foundFunction)
        {
            this.RecordLogEntry("FATAL ERROR: Input does not compute!", "consoleOutput", LogType.Error);

        }
        
    }
    
    /// <summary>
    /// Determines which specific function that will be executed depending on what console function Keyword has been invokated.
    /// </summary>
    /// <param name="consoleFunctionKeyword"></param>
    /// <param name="consoleInput"></param>
    private void AttemptExecuteFunction(string consoleFunctionKeyword, string consoleInput)
    {
        // Starts as a failure, and each branch overwrites the message and result. A branch that
        // sets only the message, such as the parse-error paths, stays a failure and is logged with
        // the error prefix below.
        LogEntryExecutionResponse executionResponse = new LogEntryExecutionResponse(false, "null");

        // Set by branches that change or probe game state. When true, the achievement manager is
        // told achievements are invalid after the reply is logged. Set time and set date raise it
        // before validating, so even a rejected attempt counts.
        bool triggerAchievementUpdate = false;
        
        // Help
        if (consoleFunctionKeyword.Equals("help"))
        {
            executionResponse.executionMessage = GetHelpMessage();
            executionResponse.executionResult = true;
        }
        // Clear
        else if (consoleFunctionKeyword.Equals("clear"))
        {
            this.ClearLog();

            executionResponse.executionMessage = "Console cleared!";
            executionResponse.executionResult = true;
        }
        // Set Time
        else if (consoleFunctionKeyword.Equals("set time "))
        {
            triggerAchievementUpdate = true;

            // Example: 'set time 07:05' is 14 characters long. The hour is read at index 9 ('07')
            // and the minute at index 12 ('05'), and the ints are concatenated without padding, so
            // the reply is 'Time set to 7:5!'. The character at index 11 is not checked, so any
            // separator is accepted.
            if (consoleInput.Length == 14)
            {
                if (int.TryParse(Utils.SafeSubstring(consoleInput, 9, 2), out int hour))
                {
                    if (int.TryParse(Utils.SafeSubstring(consoleInput, 12, 2), out int minute))
                    {
                        if (hour >= 0 && hour <= 23 && minute >= 0 && minute <= 59)
                        {
                            this.SetTimeFromLogInput(hour, minute);

                            executionResponse.executionMessage = "Time set to " + hour + ":" + minute + "!";
                            executionResponse.executionResult = true;
                        }
                        else
                        {
                            executionResponse.executionMessage = "Input values not possible!";
                        }
                    }
                    else
                    {
                        executionResponse.executionMessage = "Can't parse minute value!";
                    }
                }
                else
                {
                    executionResponse.executionMessage = "Can't parse hour value!";
                }
            }
            else
            {
                executionResponse.executionMessage = "Incorrect format!";
            }
        }
        // Set Date
        else if (consoleFunctionKeyword.Equals("set date "))
        {
            triggerAchievementUpdate = true;

            // Same fixed layout as set time. 'set date 05/03' reads year 5 at index 9 and day 3 at
            // index 12, and the day must lie between 1 and 12.
            if (consoleInput.Length == 14)
            {
                if (int.TryParse(Utils.SafeSubstring(consoleInput, 9, 2), out int year))
                {
                    if (int.TryParse(Utils.SafeSubstring(consoleInput, 12, 2), out int day))
                    {
                        if (year >= 1 && year <= 10000 && day >= 1 && day <= 12)
                        {
                            this.SetDateFromLogInput(year, day);

                            executionResponse.executionMessage = "Date set to year " + year + ", day " + day + "!";
                            executionResponse.executionResult = true;
                        }
                        else
                        {
                            executionResponse.executionMessage = "Input values not possible!";
                        }
                    }
                    else
                    {
                        executionResponse.executionMessage = "Can't parse day value!";
                    }
                }
                else
                {
                    executionResponse.executionMessage = "Can't parse year value!";
                }
            }
            else
            {
                executionResponse.executionMessage = "Incorrect format!";
            }
        }
        // Locate Person
        else if (consoleFunctionKeyword.Equals("locate person "))
        {
            // 'locate person ' is 14 characters long, so a length above 18 requires at least five
            // ID characters. SafeSubstring is asked for 32 characters starting at index 14.
            if (consoleInput.Length > 18)
            {
                string partOfReferenceId = Utils.SafeSubstring(consoleInput, 14, 32);

                // The helper returns a whole response that replaces the default one, success flag
                // included.
                executionResponse = this.LocatePerson(partOfReferenceId);
            }
            else
            {
                executionResponse.executionMessage = "Too few reference characters!";
                executionResponse.executionResult = false;
            }
        }
        // Locate Person By Name
        else if (consoleFunctionKeyword.Equals("locate person name "))
        {
            // The prefix is 19 characters, so a length above 21 requires at least three name
            // characters.
            if (consoleInput.Length > 21)
            {
                string partOfPersonName = Utils.SafeSubstring(consoleInput, 19, 32);

                executionResponse = this.LocatePersonByName(partOfPersonName);
            }
            else
            {
                executionResponse.executionMessage = "Too few name characters!";
                executionResponse.executionResult = false;
            }
        }
        // Locate Asset
        else if (consoleFunctionKeyword.Equals("locate asset "))
        {
            // 'locate asset ' is 13 characters long, so a length above 17 requires at least five
            // ID characters.
            if (consoleInput.Length > 17)
            {
                string partOfReferenceId = Utils.SafeSubstring(consoleInput, 13, 32);

                executionResponse = this.LocateAsset(partOfReferenceId);
            }
            else
            {
                executionResponse.executionMessage = "Too few reference characters!";
                executionResponse.executionResult = false;
            }
        }
        // Locate Vehicle
        else if (consoleFunctionKeyword.Equals("locate vehicle "))
        {
            // The prefix is 15 characters, so a length above 19 requires at least five ID
            // characters.
            if (consoleInput.Length > 19)
            {
                string partOfReferenceId = Utils.SafeSubstring(consoleInput, 15, 32);

                executionResponse = this.LocateVehicle(partOfReferenceId);
            }
            else
            {
                executionResponse.executionMessage = "Too few reference characters!";
                executionResponse.executionResult = false;
            }
        }
        // Locate Vehicle By License Plate!
        else if (consoleFunctionKeyword.Equals("locate vehicle plate "))
        {
            // The prefix is 21 characters, so a length above 24 requires at least four plate
            // characters.
            if (consoleInput.Length > 24)
            {
                string partOfLicensePlate = Utils.SafeSubstring(consoleInput, 21, 32);

                executionResponse = this.LocateVehicleByLicensePlate(partOfLicensePlate);
            }
            else
            {
                executionResponse.executionMessage = "Too few license plate characters!";
                executionResponse.executionResult = false;
            }
        }
        // Force-Invoke Special Weather Event
        else if (consoleFunctionKeyword.Equals("cold airport"))
        {
            Singleton<WeatherController>.Instance.AttemptInvokeSpecialWeatherDependantBehavior();

            executionResponse.executionMessage = "Burr!";
            executionResponse.executionResult = true;
        }
        // Make the Airport dirty as hell
        else if (consoleFunctionKeyword.Equals("dirty airport"))
        {
            DevelopmentActionController.Instance.GenerateRandomFloorCleaningJobTasks();

            executionResponse.executionMessage = "Yuck!";
            executionResponse.executionResult = true;
        }
        // Complete Project
        else if (consoleFunctionKeyword.Equals("complete "))
        {
            // The remainder after the 9-character prefix must name an Enums.SpecificProjectType
            // member. This Enum.Parse overload is case-sensitive and throws ArgumentException for
            // a name that is no member, so nothing after it in this method runs. The incident
            // branches below parse their names the same way.
            string projectName = Utils.SafeSubstring(consoleInput, 9, consoleInput.Length);
            
            Enums.SpecificProjectType projectType = (Enums.SpecificProjectType)System.Enum.Parse(typeof(Enums.SpecificProjectType), projectName);

            Singleton<ProgressionManager>.Instance.CompleteProject(projectType, false);

            Singleton<ProgressionManager>.Instance.PrintProgress();

            executionResponse.executionMessage = "Completed project...";
            executionResponse.executionResult = true;

            triggerAchievementUpdate = true;
        }
        // Report test star rating
        else if (consoleFunctionKeyword.Equals("test rep rate"))
        {
            Singleton<AirportRatingManager>.Instance.InvokeTestReportRating();

            executionResponse.executionMessage = "Test rating reported...";
            executionResponse.executionResult = true;

            triggerAchievementUpdate = true;
        }
        // Report specific star rating
        else if (consoleFunctionKeyword.Equals("rep rate pos ") || consoleFunctionKeyword.Equals("rep rate neg "))
        {
            // Both keywords are 13 characters long, so the rating name always starts at index 13.
            // The reported value is 1 for pos and 0 for neg.
            string ratingName = Utils.SafeSubstring(consoleInput, 13, consoleInput.Length);

            Enums.RatingType ratingType = (Enums.RatingType)System.Enum.Parse(typeof(Enums.RatingType), ratingName);

            float ratingValue = consoleFunctionKeyword.Equals("rep rate pos ") ? 1 : 0;

            Singleton<AirportRatingManager>.Instance.ReportGenericRating(ratingType, ratingValue);

            executionResponse.executionMessage = "Rating reported...";
            executionResponse.executionResult = true;

            triggerAchievementUpdate = true;
        }
        // Report random star ratings
        else if (consoleFunctionKeyword.Equals("rep rate random"))
        {
            DevelopmentActionController.Instance.ReportRandomRatings(-1f);

            executionResponse.executionMessage = "Random ratings reported...";
            executionResponse.executionResult = true;

            triggerAchievementUpdate = true;
        }
        // Report random positive or negative star ratings
        else if (consoleFunctionKeyword.Equals("rep rate rand pos") || consoleFunctionKeyword.Equals("rep rate rand neg"))
        {
            // Positive passes a random value between 0.75 and 1, and negative a value between 0
            // and 0.25. The plain random command above passes -1 instead.
            DevelopmentActionController.Instance.ReportRandomRatings(consoleFunctionKeyword.Equals("rep rate rand pos") ? Utils.RandomRangeF(0.75f, 1f) : Utils.RandomRangeF(0f, 0.25f));

            executionResponse.executionMessage = "Random positive or negative ratings reported...";
            executionResponse.executionResult = true;

            triggerAchievementUpdate = true;
        }
        // Award airport of the year!
        else if (consoleFunctionKeyword.Equals("award "))
        {
            // Only the exact remainder 'true' passes true. Any other text, including 'True',
            // passes false.
            DevelopmentActionController.Instance.TestAirportOfTheYear(Utils.SafeSubstring(consoleInput, 6, consoleInput.Length).Equals("true") ? true : false);

            executionResponse.executionMessage = "Stop cheating...";
            executionResponse.executionResult = true;

            triggerAchievementUpdate = true;
        }
        // Create Performance report!
        else if (consoleFunctionKeyword.Equals("report "))
        {
            // 'economy' selects the economy report. Any other remainder, even an empty one,
            // selects operations.
            DevelopmentActionController.Instance.TestPerformanceReport((Utils.SafeSubstring(consoleInput, 7, consoleInput.Length).Equals("economy") ? Enums.PerformanceReportType.Economy : Enums.PerformanceReportType.Operations));

            executionResponse.executionMessage = "OK boss...";
            executionResponse.executionResult = true;

            triggerAchievementUpdate = true;
        }
        // Complete all franchise contracts!
        else if (consoleFunctionKeyword.Equals("renew contracts"))
        {
            DevelopmentActionController.Instance.CompleteAllFranchiseContracts();

            executionResponse.executionMessage = "Contracts will renew shortly...";
            executionResponse.executionResult = true;

            triggerAchievementUpdate = true;
        }
        // Send E-mail!
        else if (consoleFunctionKeyword.Equals("send email "))
        {
            // Example: 'send email Hi;Body' splits into subject 'Hi' and message 'Body'. Input
            // without exactly one ';' keeps the default failure response.
            string[] values = Utils.SafeSubstring(consoleInput, 11, consoleInput.Length).Split(';');

            if (values.Length != 2)
            {
                executionResponse.executionResult = false;
            }
            else
            {
                EmailModel emailModel = new EmailModel(0);

                emailModel.subject = values[0];
                emailModel.message1 = values[1];
                emailModel.from = "HaxxorMaxxor";

                Singleton<EmailController>.Instance.AddEmailToSendQueue(emailModel, true);

                triggerAchievementUpdate = true;

                executionResponse.executionMessage = "E-mail incoming...";
                executionResponse.executionResult = true;
            }
        }
        // Allow all contracts for renegotiation
        else if (consoleFunctionKeyword.Equals("renegotiate all"))
        {
            SingletonNonDestroy<BusinessController>.Instance.AllNegotiationsActive();

            executionResponse.executionMessage = "All contracts can be renegotiated!";
            executionResponse.executionResult = true;

            triggerAchievementUpdate = true;
        }
        // Autonegotiate all contracts
        else if (consoleFunctionKeyword.Equals("autonegotiate all"))
        {
            SingletonNonDestroy<BusinessController>.Instance.AutoNegotiateAll();

            executionResponse.executionMessage = "All contracts have been autonegotiated!";
            executionResponse.executionResult = true;

            triggerAchievementUpdate = true;
        }
        // Add negotiation points
        else if (consoleFunctionKeyword.Equals("add negotiation points "))
        {
            // After the 23-character prefix, the arguments split on commas. 'global,5' adds five
            // global points, 'specific,5,name' adds five specific points with the third value, and
            // 'specific,5' passes an empty string instead. A non-numeric count or any other first
            // value changes nothing.
            string[] values = Utils.SafeSubstring(consoleInput, 23, consoleInput.Length).Split(',');

            if (values.Length > 1)
            {
                if (int.TryParse(values[1], out int nbrOfPoints))
                {
                    // Specific negotiationpoints
                    if (values[0].Equals("specific"))
                    {
                        if (values.Length == 3)
                        {
                            SingletonNonDestroy<BusinessController>.Instance.AddSpecificNegotiationPoints(nbrOfPoints, values[2]);
                        }
                        else if (values.Length == 2)
                        {
                            SingletonNonDestroy<BusinessController>.Instance.AddSpecificNegotiationPoints(nbrOfPoints, "");

                        }

                    }
                    // Global negotiationpoints
                    else if (values[0].Equals("global"))
                    {
                        SingletonNonDestroy<BusinessController>.Instance.AddGlobalNegotiationPoints(nbrOfPoints);
                    }
                }
            }

            executionResponse.executionMessage = "All contracts have been autonegotiated!";
            executionResponse.executionResult = true;

            triggerAchievementUpdate = true;
        }
        // Prompt Incident!
        else if (consoleFunctionKeyword.Equals("prompt incident "))
        {
            // The incident name starts after the 16-character prefix.
            string incidentEnumName = Utils.SafeSubstring(consoleInput, 16, consoleInput.Length);

            Enums.IncidentType incidentType = (Enums.IncidentType)System.Enum.Parse(typeof(Enums.IncidentType), incidentEnumName);

            // The check relies on enum declaration order. Only members declared from
            // EngineFailure through StaffStrike can be prompted.
            if (incidentType < Enums.IncidentType.EngineFailure || incidentType > Enums.IncidentType.StaffStrike)
                executionResponse.executionMessage = "Can't prompt this type of incident!";
            else
            {
                Singleton<IncidentController>.Instance.PromptIncident(incidentType, null);

                executionResponse.executionMessage = "Oh no?";
                executionResponse.executionResult = true;

                triggerAchievementUpdate = true;
            }
        }
        // Test Incident
        else if (consoleFunctionKeyword.Equals("test incident "))
        {
            // The incident name starts after the 14-character prefix.
            string incidentEnumName = Utils.SafeSubstring(consoleInput, 14, consoleInput.Length);

            Enums.IncidentType incidentType = (Enums.IncidentType)System.Enum.Parse(typeof(Enums.IncidentType), incidentEnumName);
            
            // Only members declared from StaffStrike through OilCrisis are accepted. Reordering
            // the enum changes this range.
            if (incidentType < Enums.IncidentType.StaffStrike || incidentType > Enums.IncidentType.OilCrisis)
                executionResponse.executionMessage = "Can't test this type of incident!";
            else
            {
                Singleton<IncidentController>.Instance.SpawnIncident(incidentType, default(System.TimeSpan));
                
                executionResponse.executionMessage = "Oh no!";
                executionResponse.executionResult = true;

                triggerAchievementUpdate = true;
            }
        }
        // Invoke Incident
        else if (consoleFunctionKeyword.Equals("invoke incident "))
        {
            // The incident name starts after the 16-character prefix, the same length as 'prompt
            // incident '.
            string incidentEnumName = Utils.SafeSubstring(consoleInput, 16, consoleInput.Length);

            Enums.IncidentType incidentType = (Enums.IncidentType)System.Enum.Parse(typeof(Enums.IncidentType), incidentEnumName);

            // Declaration order splits this enum. Members before AircraftNotAirworthy are
            // rejected, members from there up to BirdStrike go through TestInvokeIncident, and
            // later ones are spawned directly.
            if (incidentType < Enums.IncidentType.AircraftNotAirworthy)
                executionResponse.executionMessage = "Can't invoke this type of incident!";
            else
            {
                if (incidentType < Enums.IncidentType.BirdStrike)
                {
                    Singleton<IncidentController>.Instance.TestInvokeIncident(incidentType);

                    triggerAchievementUpdate = true;
                }
                else
                {
                    Singleton<IncidentController>.Instance.SpawnIncident(incidentType, default(System.TimeSpan));

                    triggerAchievementUpdate = true;

                }

                executionResponse.executionMessage = "Oh no.";
                executionResponse.executionResult = true;
            }
        }
        // Stop all incidents!
        else if (consoleFunctionKeyword.Equals("stop incidents"))
        {
            Singleton<IncidentController>.Instance.StopAllIncidents();

            executionResponse.executionMessage = "Stopped all incidents!";
            executionResponse.executionResult = true;

            triggerAchievementUpdate = true;
        }
        // Notify day-observers!
        else if (consoleFunctionKeyword.Equals("notify day observers"))
        {
            Singleton<TimeController>.Instance.UpdateTimeObservers(Enums.TimeUnit.Day);

            executionResponse.executionMessage = "The lord of time has woken!";
            executionResponse.executionResult = true;

            triggerAchievementUpdate = true;
        }
        else if (consoleFunctionKeyword.Equals("happiness"))
        {
            // The average goes to Unity's log, not into the console reply.
            Debug.Log(Singleton<AirportController>.Instance.GetAverageEmployeeHappiness());

            executionResponse.executionMessage = "Because I'm happy.";
            executionResponse.executionResult = true;

            triggerAchievementUpdate = true;
        }
        else if (consoleFunctionKeyword.Equals("spawn ambulance air"))
        {
            triggerAchievementUpdate = true;

            // Success comes from the return value. The flight passed out only supplies the
            // aircraft type shown in the reply.
            if (SingletonNonDestroy<BusinessController>.Instance.TryGetAmbulanceFlight(out FlightModel spawnedFlight))
            {
                executionResponse.executionMessage = "Spawning " + spawnedFlight.aircraftTypeString + "!";
                executionResponse.executionResult = true;
            }
            else
            {
                executionResponse.executionMessage = "Failed to generate ambulance air!";
                executionResponse.executionResult = false;
            }
        }
        // Achievement Cheat functions:
        else if (consoleFunctionKeyword.Equals("achievement test123 "))
        {
            // Replace removes every occurrence of the prefix, not just the leading one. The
            // subcommands are tried in the order below, and the Contains tests find their marker
            // anywhere in the remainder.
            string command = consoleInput.Replace("achievement test123 ", "");
            if (command.Equals("STATUS"))
            {
                SingletonNonDestroy<AchievementManager>.Instance.PrintDebug();
            }
            else if (command.Contains("GETSTAT "))
            {
                command = command.Replace("GETSTAT ", "");
                SingletonNonDestroy<AchievementManager>.Instance.PrintSpecificStatValue(command);
            }
            else if (command.Contains("GETACHIEVEMENT "))
            {
                command = command.Replace("GETACHIEVEMENT ", "");
                SingletonNonDestroy<AchievementManager>.Instance.PrintSpecificAchievementStatus(command);
            }
            else if (command.Equals("RESET"))
            {
                SingletonNonDestroy<AchievementManager>.Instance.ResetStatsAndAchievements();
            }
            else if (command.Equals("TYPES"))
            {
                SingletonNonDestroy<AchievementManager>.Instance.PrintTypesLanded();
            }
            else if (command.Contains("LAND "))
            {
                command = command.Replace("LAND ", "");
                Singleton<AirTrafficController>.Instance.DebugLandAircraft(command);
            }
            else if (command.Contains("ADDSTAT "))
            {
                command = command.Replace("ADDSTAT ", "");
                // Expects 'name;number' after the marker. For example, 'ADDSTAT x;3' adds 3 to
                // stat x.
                string[] items = command.Split(';');
                SingletonNonDestroy<AchievementManager>.Instance.AddToStat(items[0], int.Parse(items[1]));
            }
            else if (command.Contains("UNLOCK "))
            {
                command = command.Replace("UNLOCK ", "");
                // This TryParse is case-sensitive and doesn't throw. An unknown name is only
                // reported to Unity's log.
                if (System.Enum.TryParse<Enums.AchievementType>(command,out var type))
                {
                    SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(type);
                }
                else 
                {
                    Debug.Log("No achievement of type " + command + " found");
                }
            }
            // The reply is a success whatever the subcommand did. This branch never raises the
            // achievement flag.
            executionResponse.executionMessage = "What an achievement!";
            executionResponse.executionResult = true;
        }
        // Get sandbox status
        else if (consoleFunctionKeyword.Equals("sandbox"))
        {
            executionResponse.executionMessage = GameDataController.Sandbox.ToString();
            executionResponse.executionResult = true;
        }
        // Set funds
        else if (consoleFunctionKeyword.Equals("setfunds "))
        {
            // Replace strips the prefix. float.TryParse uses the current culture, so the decimal
            // separator follows the player's locale.
            var modifiedString = consoleInput.Replace("setfunds ", "");
            triggerAchievementUpdate = true;
            if (float.TryParse(modifiedString, out float funds)) {
                // Sets the balance directly instead of adding to it.
                Singleton<EconomyController>.Instance.economyData.funds = funds;
                executionResponse.executionMessage = "Funds set!";
                executionResponse.executionResult = true; 
            } else 
            {
                executionResponse.executionMessage = "Funds could not be parsed...";
                executionResponse.executionResult = false; 
            }

        }
        // See progress
        else if (consoleFunctionKeyword.Equals("projects"))
        {
            Singleton<ProgressionManager>.Instance.PrintProgress();
            executionResponse.executionMessage = "... progress printed!";
            executionResponse.executionResult = true; 
        }
        // Screensaver
        else if (consoleFunctionKeyword.Equals("screensaver"))
        {
            Singleton<CameraController>.Instance.ToggleScreensaver();
            executionResponse.executionMessage = "Enjoy the show!";
             executionResponse.executionResult = true; 
        }

        //Clear All flights <clr flights>
         else if (consoleFunctionKeyword.Equals("clr flights"))
        {
            SingletonNonDestroy<BusinessController>.Instance.ClearUnallocatedFlights();
            executionResponse.executionMessage = "Clear unallocated flights";
             executionResponse.executionResult = true;
             triggerAchievementUpdate = true;
        }
        //Generate all flights <generate flights>
        else if (consoleFunctionKeyword.Equals("generate flights"))
        {
            SingletonNonDestroy<BusinessController>.Instance.GenerateNewFlights();
            executionResponse.executionMessage = "Regenerateing unallocated flights";
             executionResponse.executionResult = true;
             triggerAchievementUpdate = true;
        }
        else if (consoleFunctionKeyword.Equals("generate helicopter GA"))
        {
            // Passing true asks for a helicopter. Both GA branches raise the achievement flag even
            // when spawning fails.
            if (Singleton<AirTrafficController>.Instance.TrySpawnGA(true))
            {
                executionResponse.executionMessage = "Spawning helicopter GA";
                executionResponse.executionResult = true;
            }
            else
            {
                executionResponse.executionMessage = "Failed to spawn GA!";
                executionResponse.executionResult = false;
            }
            triggerAchievementUpdate = true;
        }
        else if (consoleFunctionKeyword.Equals("generate GA"))
        {
            if (Singleton<AirTrafficController>.Instance.TrySpawnGA(false))
            {
                executionResponse.executionMessage = "Spawning GA";
                executionResponse.executionResult = true;
            }
            else
            {
                executionResponse.executionMessage = "Failed to spawn GA!";
                executionResponse.executionResult = false;
            }
            triggerAchievementUpdate = true;
        }

        

        // Failures are logged as errors with a fixed prefix, and successes as plain log entries.
        // Either way the reply goes through RecordLogEntry, so it obeys the display filters.
        if (executionResponse.executionResult == false)
        {
            this.RecordLogEntry("FATAL ERROR: " + executionResponse.executionMessage, "consoleOutput", LogType.Error);
        }
        else
        {
            this.RecordLogEntry(executionResponse.executionMessage, "consoleOutput", LogType.Log);
        }

            // Runs only after the reply has been recorded.
            if (triggerAchievementUpdate)
            SingletonNonDestroy<AchievementManager>.Instance.SetAchievementsInvalid();


    }

    /// <summary>
    /// Maps a matched chat keyword to a fixed reply and records it as a log entry. Keywords that
    /// share a case, such as 'airport' and 'ceo', get the same text. The method is public, so any
    /// string can be passed in, not only keywords from BOTKeywords.
    /// </summary>
    public void GenerateSmartResponse(string consoleBOTKeywords)
    {
        string smartMessage = "";

        switch (consoleBOTKeywords)
        {
            case "hello":
                smartMessage = "Hello! I am HAL4000, intelligent console bot. Ask for 'help' and I will tell you what I can do.";
                break;
            case "airport":
            case "ceo":
                smartMessage = "Yes, Airport CEO is amazing!";
                break;
            case "gustav":
            case "bengt":
            case "rasmus":
                smartMessage = "They are gods.";
                break;
            case "fuck":
                smartMessage = "That's not very nice, you do not deserve help.";
                break;
            case "please":
                smartMessage = "Wow, thanks for saying please!";
                break;
            case "friend":
                smartMessage = "I want to be your friend.";
                break;
            case "vancouver":
                smartMessage = "In Vancouver, you should party hard, drink a little and practice saftey overall. Also, don't forget to eat oranges.";
                break;
            case "maja":
                smartMessage = "Maja is a very lovely young person, while she is very intelligent she is also very cute.";
                break;
            case "wall street":
                smartMessage = "Fuck Melvin Capital & Citadel";
                break;
            case "torsten":
                smartMessage = "WSB retard made 300k profit on a YOLO 72 $40 GME trade";
                break;
            case "viggo":
                smartMessage = "WSB retard made -380$ loss on buy high sell low trade";
                break;
        }

        this.RecordLogEntry(smartMessage, "consoleOutput", LogType.Log);
    }

    /// <summary>
    /// Returns fixed text giving the formats for help, clear, set time and set date.
    /// </summary>
    private string GetHelpMessage()
    {
        return "These commands can be executed:\n\n'help': Displays this list.\n'clear': Cleares to console.\n'set time HH:MM': Sets the current time to input time (H = hour; M = minute).\n'set date YY/DD': Sets the current date to input date (Y = year; D = day).\n";
    }

    /// <summary>
    /// Clears only the drawn messages, while allLogEntries keeps everything, so toggling a filter
    /// later redraws entries from before the clear. The 'clear' branch logs its reply after this
    /// call, so that reply is the first line shown afterwards.
    /// </summary>
    private void ClearLog()
    {
        DevelopmentConsoleUI.Instance.ClearAllLogMessageEntries();
    }

    private void SetTimeFromLogInput(int hour, int minute)
    {
        Singleton<TimeController>.Instance.SetTime(hour, minute);
    }

    private void SetDateFromLogInput(int year, int day)
    {
        Singleton<TimeController>.Instance.SetDate(year, day);
    }

    /// <summary>
    /// Scans all persons in array order and takes the first whose ReferenceID starts with the given
    /// text. With several matches the earliest wins, which is why the reply invites more
    /// characters. StartsWith(string) compares case- and culture-sensitively. A match centers the
    /// camera on the person's floor position and highlights their interactors.
    /// </summary>
    private LogEntryExecutionResponse LocatePerson(string partOfReferenceID)
    {
        PersonController[] personControllers = Singleton<AirportController>.Instance.GetAllPersons();

        PersonController correctPersonController = null;

        for (int i = 0; i < personControllers.Length; i++)
        {
            if (personControllers[i].ReferenceID.StartsWith(partOfReferenceID))
            {
                correctPersonController = personControllers[i];

                break;
            }
        }

        if (correctPersonController != null)
        {
            Singleton<CameraController>.Instance.CenterCameraOnObject(correctPersonController.FloorPosition, 10f);

            correctPersonController.HighlightInteractors();

            return new LogEntryExecutionResponse(true, "Person with reference ID \"" + correctPersonController.ReferenceID + " located! If this is not the correct person please add more reference ID characters.");
        }
        return new LogEntryExecutionResponse(false, "Could not find a person with that reference ID part!");
    }

    /// <summary>
    /// Same search and camera handling as LocatePerson, but the text must match the start of
    /// PersonModel.FullName.
    /// </summary>
    private LogEntryExecutionResponse LocatePersonByName(string partOfPersonName)
    {
        PersonController[] personControllers = Singleton<AirportController>.Instance.GetAllPersons();

        PersonController correctPersonController = null;

        for (int i = 0; i < personControllers.Length; i++)
        {
            if (personControllers[i].PersonModel.FullName.StartsWith(partOfPersonName))
            {
                correctPersonController = personControllers[i];

                break;
            }
        }

        if (correctPersonController != null)
        {
            Singleton<CameraController>.Instance.CenterCameraOnObject(correctPersonController.FloorPosition, 10f);
            
            correctPersonController.HighlightInteractors();

            return new LogEntryExecutionResponse(true, "Person with name \"" + correctPersonController.PersonModel.FullName + " located! If this is not the correct person please add more name characters.");
        }
        return new LogEntryExecutionResponse(false, "Could not find a person with that name!");
    }

    /// <summary>
    /// Searches the assets from GetAllAssetsDynamic, copied into an array, and stops at the first
    /// one whose ReferenceID starts with the text.
    /// </summary>
    private LogEntryExecutionResponse LocateAsset(string partOfReferenceID)
    {
        AssetController[] assetControllers = Singleton<AirportController>.Instance.GetAllAssetsDynamic().ToArray();

        TransportableAssetController correctAssetController = null;

        for (int i = 0; i < assetControllers.Length; i++)
        {
            if (assetControllers[i].ReferenceID.StartsWith(partOfReferenceID))
            {
                correctAssetController = assetControllers[i] as TransportableAssetController;

                break;
            }
        }

        if (correctAssetController != null)
        {
            Singleton<CameraController>.Instance.CenterCameraOnObject(correctAssetController.FloorPosition, 10f);

            correctAssetController.HighlightInteractors();

            return new LogEntryExecutionResponse(true, "Assets with reference ID \"" + correctAssetController.ReferenceID + " located! If this is not the correct asset please add more reference ID characters.");
        }
        return new LogEntryExecutionResponse(false, "Could not find an asset with that reference ID part!");
    }

    /// <summary>
    /// Same prefix search over the traffic controller's vehicles. A match is only centered on, not
    /// highlighted.
    /// </summary>
    private LogEntryExecutionResponse LocateVehicle(string partOfReferenceID)
    {
        VehicleController[] vehicleControllers = Singleton<TrafficController>.Instance.GetVehicleArray();

        VehicleController correctVehicleController = null;

        for (int i = 0; i < vehicleControllers.Length; i++)
        {
            if (vehicleControllers[i].ReferenceID.StartsWith(partOfReferenceID))
            {
                correctVehicleController = vehicleControllers[i];

                break;
            }
        }

        if (correctVehicleController != null)
        {
            Singleton<CameraController>.Instance.CenterCameraOnObject(correctVehicleController.FloorPosition, 10f);

            return new LogEntryExecutionResponse(true, "Vehicle with reference ID \"" + correctVehicleController.ReferenceID + " located! If this is not the correct vehicle please add more reference ID characters.");
        }
        return new LogEntryExecutionResponse(false, "Could not find a vehicle with that reference ID part!");
    }

    /// <summary>
    /// Matches the start of vehicleModel.licensePlateNbr case-sensitively, takes the first hit in
    /// array order, and centers the camera on it.
    /// </summary>
    private LogEntryExecutionResponse LocateVehicleByLicensePlate(string partOfLiceensePlate)
    {
        VehicleController[] vehicleControllers = Singleton<TrafficController>.Instance.GetVehicleArray();

        VehicleController correctVehicleController = null;

        for (int i = 0; i < vehicleControllers.Length; i++)
        {
            if (vehicleControllers[i].vehicleModel.licensePlateNbr.StartsWith(partOfLiceensePlate))
            {
                correctVehicleController = vehicleControllers[i];

                break;
            }
        }

        if (correctVehicleController != null)
        {
            Singleton<CameraController>.Instance.CenterCameraOnObject(correctVehicleController.FloorPosition, 10f);

            return new LogEntryExecutionResponse(true, "Vehicle with license plate \"" + correctVehicleController.vehicleModel.licensePlateNbr + " located! If this is not the correct vehicle please add more name characters.");
        }
        return new LogEntryExecutionResponse(false, "Could not find a vehicle with that license plate!");
    }

    /// <summary>
    /// The achievement calls and the final log line run for every code passed in, whether or not
    /// the switch has a case for it. The MrRobot unlock comes before achievements are marked
    /// invalid.
    /// </summary>
    private void ExecuteCheatCode(string cheatCode)
    {
        SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(Enums.AchievementType.MrRobot);
        SingletonNonDestroy<AchievementManager>.Instance.SetAchievementsInvalid();
        switch (cheatCode)
        {
        // Unlimited funds
            case "rosebud":
                GameDataController.Sandbox.UnlimitedFunds = true;
                break;
        // More funds
            case "motherlode":
                // Adds 1,000,000 through CollectBonus rather than setting the balance.
                Singleton<EconomyController>.Instance.CollectBonus(1000000f);
                break;
            case "barbiecars":
                Singleton<TrafficController>.Instance.ColorAllOwnedVehicles(new Color(1f, 0.4f, 0.94f));
                break;
            case "mytoolislarge":
                // Each entry of the code flips the static flag, so entering it twice restores the
                // previous state.
                enlargeTools = !enlargeTools;
                break;
    
            default: break;
        }
        this.RecordLogEntry("Cheat executed!", "consoleOutput", LogType.Log);
    }

    /// <summary>
    /// Returns the live list, not a copy, so a caller's changes alter what later redraws show.
    /// </summary>
    public List<LogEntry> GetAllEntries()
    {
        return allLogEntries;
    }
    
    /// <summary>
    /// Writes through MonoBehaviour.print, which goes to Unity's log.
    /// </summary>
    public void GenericTest()
    {
        print ("[GENERIC TEST]: Hello world!");
    }
    public void GenericStatusTest(bool status)
    {
        print ("[GENERIC TEST]: Status: " + status.ToString());
    }
}

/// <summary>
/// Plain record of one console line. In entries built by RecordLogEntry, timeStamp holds
/// TimeController's continuous game time, and stackTrace may hold a marker string rather than a
/// trace.
/// </summary>
public class LogEntry
{
    public string logString;
    public string stackTrace;
    public LogType type;
    public System.DateTime timeStamp;

    public LogEntry(string logString, string stackTrace, LogType type, System.DateTime timeStamp)
    {
        this.logString = logString;
        this.stackTrace = stackTrace;
        this.type = type;
        this.timeStamp = timeStamp;
    }
}
