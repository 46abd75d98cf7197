using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The in-game bug report: the form is filled and sent; the log folder of the current save is zipped
// and the report goes to the issue tracker set by JIRA_URL, whose answer is shown on the form.
public class UiBugReportTests : IDisposable
{
    private readonly DataRoot data = new DataRoot("UiBugReportTests");
    private readonly string logsFolder;
    private HttpListener server;
    private readonly List<string> received = new List<string>();
    private GameObject panelObject;
    private JiraManager jira;

    public UiBugReportTests()
    {
        // The version appears in the filed issue's text, as checked in the filing test.
        Environment.SetEnvironmentVariable("UNITY_APP_VERSION", "Alpha 2.0-0");
        // The folder is named after the save set in BuildScene ("My Airport"). The zip is written
        // beside it as the folder path plus ".zip".
        logsFolder = Path.Combine(Application.persistentDataPath, "Logs", "My Airport");
        Directory.CreateDirectory(logsFolder);
        // One file, so there is something to zip, and something to check is left in place after a
        // failed send.
        File.WriteAllText(Path.Combine(logsFolder, "session.txt"), "flight log");
    }

    public void Dispose()
    {
        server?.Close();
        // Environment variables are process-wide, so they are cleared for the tests that follow.
        Environment.SetEnvironmentVariable("JIRA_URL", null);
        Environment.SetEnvironmentVariable("UNITY_APP_VERSION", null);
        data.Dispose();
    }

    /// <summary>The report form and the manager as the game scene holds them, started as the game starts them.</summary>
    private void BuildScene(string serverUrl)
    {
        // JIRA_URL is set before the manager starts, and requests go to it rather than to
        // jiraBaseRestURL. The filing test's requests reach the local listener.
        Environment.SetEnvironmentVariable("JIRA_URL", serverUrl);
        GameObject game = new GameObject("GameController");
        game.AddComponent<DataPlaceholderColors>();
        game.AddComponent<ApplicationVersionHandler>();
        game.AddComponent<SaveLoadGameDataController>().saveName = "My Airport";

        panelObject = new GameObject("IssueReportingPanel");
        // Built inactive and switched on only after every child and the panel script exist, so the
        // panel's wake finds them by path.
        panelObject.SetActive(false);
        panelObject.transform.SetParent(new GameObject("Canvas").transform);
        Transform panel = panelObject.transform;
        UiWorld.Child<Canvas>(panel, "FormPanel");
        Dropdown types = UiWorld.Child<Dropdown>(panel, "FormPanel/IssueTypesDropdown");
        types.image = UiWorld.Child<Image>(panel, "FormPanel/IssueTypesDropdown");
        types.AddOptions(new List<string> { "Bug" });
        foreach (string field in new[] { "SummaryInputField", "DescriptionInputField" })
        {
            UiWorld.Child<InputField>(panel, "FormPanel/" + field).image = UiWorld.Child<Image>(panel, "FormPanel/" + field);
            UiWorld.Child<Text>(panel, "FormPanel/" + field + "/Placeholder");
        }
        UiWorld.Child<Image>(panel, "FormPanel/ScreenshotDisplay/ScreenshotImage");
        UiWorld.Button(panel, "FormPanel/ScreenshotDisplay/CaptureScreenshotButton");
        // The error display and the feedback overlay start hidden.
        UiWorld.Child<Image>(panel, "FormPanel/ErrorDisplay").gameObject.AddComponent<Canvas>().enabled = false;
        UiWorld.Child<Text>(panel, "FormPanel/ErrorDisplay/HeaderText");
        UiWorld.Child<Text>(panel, "FormPanel/ErrorDisplay/DescriptionText");
        UiWorld.Child<Image>(panel, "FeedbackPanel").gameObject.AddComponent<Canvas>().enabled = false;
        UiWorld.Child<Text>(panel, "FeedbackPanel/FeedbackText");
        UiWorld.Button(panel, "FeedbackPanel/CloseFeedbackPanelButton");
        UiWorld.Button(panel, "SendButton");
        panelObject.AddComponent<IssueReportingPanel>();
        panelObject.SetActive(true);

        jira = game.AddComponent<JiraManager>();
        jira.jiraUser = "reporter";
        jira.jiraAPIToken = "token";
        jira.jiraBaseRestURL = "http://tracker/";
        jira.jiraProjectKey = "ACE";
        jira.includeLog = true;
        // Start-up is a coroutine; it advances only as RunUntil runs frames.
        jira.StartCoroutine(jira.InititalizeJiraManager());
    }

    private static string FreeLocalUrl()
    {
        // Port 0 lets the system pick a free port. The probe is stopped at once, so with no server
        // nothing answers there.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return "http://127.0.0.1:" + port;
    }

    /// <summary>Frames run while the network answers (at most ten seconds).</summary>
    private static bool RunUntil(Func<bool> done)
    {
        DateTime limit = DateTime.UtcNow.AddSeconds(10);
        // The 2 ms sleep gives the listener task and the network time between frames.
        while (!done() && DateTime.UtcNow < limit)
        {
            EngineLoop.RunFrame();
            Thread.Sleep(2);
        }
        // The condition is returned rather than asserted, so a timeout fails at the caller's
        // assert.
        return done();
    }

    private void FillAndSend()
    {
        IssueReportingPanel form = panelObject.GetComponent<IssueReportingPanel>();
        form.ShowHidePanel(true);
        UiWorld.Type(panelObject.transform.Find("FormPanel/SummaryInputField").GetComponent<InputField>(), "Baggage belt stops");
        UiWorld.Type(panelObject.transform.Find("FormPanel/DescriptionInputField").GetComponent<InputField>(), "Bags stay on the belt after landing.");
        UiWorld.Click(panelObject.transform.Find("SendButton").GetComponent<Button>());
        // The click sets the sending flag at once; it clears only when the answer or the failure
        // arrives.
        Assert.True(jira.isAttemptingToSendIssue);
        Assert.True(RunUntil(() => !jira.isAttemptingToSendIssue));
    }

    private string Feedback => panelObject.transform.Find("FeedbackPanel/FeedbackText").GetComponent<Text>().text;

    [Fact]
    public void WithNoServerTheReportFailsOnTheFormAndItsTemporaryFilesAreRemoved()
    {
        BuildScene(FreeLocalUrl());
        panelObject.GetComponent<IssueReportingPanel>().ShowHidePanel(true);
        // With no server, start-up reports the connection failure on the feedback text once the
        // panel is shown.
        Assert.True(RunUntil(() => Feedback.StartsWith("Cannot connect to server...")));

        FillAndSend();

        Assert.StartsWith("Bug report failed! Error:  500 (no connection to server).", Feedback);
        // A failed send leaves the typed summary in the form.
        Assert.Equal("Baggage belt stops", panelObject.transform.Find("FormPanel/SummaryInputField").GetComponent<InputField>().text);
        // The zip is removed after a failure, while the log folder's own file stays.
        Assert.False(File.Exists(logsFolder + ".zip"));
        Assert.True(File.Exists(Path.Combine(logsFolder, "session.txt")));
    }

    [Fact]
    public void ReportIsFiledWithTheLogAndTheZippedSaveLogs()
    {
        server = new HttpListener();
        string url = FreeLocalUrl();
        server.Prefixes.Add(url + "/");
        server.Start();
        Task.Run(Serve);
        BuildScene(url);
        // Start-up is done once the dropdown's first option is the served "Task" type.
        Assert.True(RunUntil(() => panelObject.transform.Find("FormPanel/IssueTypesDropdown").GetComponent<Dropdown>().options[0].text == "Task"));

        FillAndSend();

        Assert.Contains("Issue number is: ACE-7", Feedback);
        string issue = received.Find(r => r.StartsWith("POST /rest/api/2/issue "));
        Assert.Contains("\"summary\":\"Baggage belt stops\"", issue);
        Assert.Contains("\"id\":\"10049\"", issue);
        Assert.Contains("Application version: Alpha 2.0-0", issue);
        string attachments = received.Find(r => r.StartsWith("POST /rest/api/2/issue/ACE-7/attachments"));
        // The game log is attached as ACEO_issue_log.txt, and the save's logs as a zip named after
        // the save.
        Assert.Contains("filename=ACEO_issue_log.txt", attachments);
        Assert.Contains("filename=\"My Airport.zip\"", attachments);
        Assert.False(File.Exists(logsFolder + ".zip"));
    }

    /// <summary>Answers as the issue tracker: the project's issue types, a new issue's key, attachments.</summary>
    private async Task Serve()
    {
        while (server.IsListening)
        {
            HttpListenerContext context;
            // Closing the listener in Dispose makes the pending wait throw, which ends this loop.
            try { context = await server.GetContextAsync(); }
            catch (Exception) { return; }
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string path = context.Request.Url.AbsolutePath;
            // Each request is kept as "METHOD path body", so the asserts can match on the prefix.
            lock (received) received.Add(context.Request.HttpMethod + " " + path + " " + body);
            // Routes by path ending: the project gives one issue type, a new issue gets key ACE-7,
            // and attachments get an empty array.
            string answer = path.EndsWith("/project/ACE") ? "{\"issueTypes\":[{\"id\":\"10002\",\"name\":\"Task\"}]}"
                : path.EndsWith("/issue") ? "{\"key\":\"ACE-7\"}" : "[]";
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
