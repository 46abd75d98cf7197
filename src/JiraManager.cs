/*
 * Sends bug reports to a Jira project from inside the game and keeps the reporting panel told
 * whether the server can be reached. InititalizeJiraManager must run first: it builds the
 * JiraSettings, optionally starts the log, fetches the project's issue types, then starts a loop
 * that repeats that fetch as a connection test while the panel is visible. A report flows SendForm
 * → SendIssueForm → SendIssuePost, which gathers log, save, log-folder and screenshot files,
 * uploads them through JiraConnect, and ProcessSendFormOnCompletion deletes the temporary files
 * and passes the result to the panel. isAttemptingToSendIssue is set at the start of SendForm and
 * cleared on completion, and pauses the polling while a report is in flight.
 */
using UnityEngine;
using System.Collections;
using UnrealByte.EasyJira;
using EasyJira.Examples;
using System.IO;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using Ionic.Zip;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Derives from Singleton&lt;JiraManager&gt;, so other code reaches it through
/// JiraManager.Instance, as SendForm does.
/// </summary>
public class JiraManager : Singleton<JiraManager>
{
	// Serialized Fields
	#region Jira Connecction Settings

	[Header("Jira Connection Settings")]
	public string jiraBaseRestURL = "";
	/// <summary>
	/// All four connection values must be non-empty, or InititalizeJiraManager logs an error and
	/// skips the first issue-type fetch.
	/// </summary>
	public string jiraUser = "";
	public string jiraAPIToken = "";
	public string jiraProjectKey = "";

	#endregion

	/// <summary>
	/// Created in InititalizeJiraManager from the four connection fields and passed to every
	/// JiraConnect request.
	/// </summary>
	private JiraSettings persistentSettings;
	/// <summary>
	/// Replaced with a new JiraConnect by each connection test; SendIssuePost uploads through
	/// whichever instance is current at that moment.
	/// </summary>
	public JiraConnect connection;
    /// <summary>
    /// Set in Awake to persistentDataPath; ProcessSendFormOnCompletion builds the temporary-file
    /// paths it deletes from it.
    /// </summary>
    private string pathToFiles;

	/// <summary>
	/// True from SendForm until ProcessSendFormOnCompletion; while it is set,
	/// ContinuouslyTestJiraInstanceConnection runs no tests.
	/// </summary>
	[HideInInspector]
	public bool isAttemptingToSendIssue = false;

	private string customLogPath = "";

	#region Log Settings

	[Space(10)]
	[Header("Log Settings")]
	public bool includeLog;

	private string logFileName;
	private TLog log;
	
	#endregion

	#region Save Settings

	[Space(10)]
	[Header("Save Settings")]
	public bool includeSaveFiles;
	public bool includeOriginalSave;

	private string saveFileFolderName;
	private string saveFileFolderZipName;
	/// <summary>
	/// Reset for each report; it then holds the name of the zipped per-save log folder, or stays
	/// null when no save name is set, and is deleted after upload.
	/// </summary>
	private string persistantLogsPath = null;

	#endregion

	#region Screenshot Settings

	[Space(10)]
	[Header("Screenshot Settings")]
	public bool includeScreenshot;

    private string screenshotFileName;
    private string screenshotPath;

	/// <summary>
	/// The latest captured frame, held in memory; cleared after each report.
	/// </summary>
	public Texture2D screenshotImage = null;

	#endregion

	private string logFilePath;
	/// <summary>
	/// Result of the last issue-type fetch; null means the fetch failed or has not stored a result,
	/// which the connection test shows as disconnected.
	/// </summary>
	private List<JIssueType> jiraInstanceConnectionFetchedIssueTypes = null;
	private IssueReportingPanel cachedIssueReportingPanel;
	/// <summary>
	/// Guards TestJiraInstanceConnection so only one test request runs at a time.
	/// </summary>
	private bool isRunningTest = false;
    private void Awake()
    {
		// Runs the Singleton base Awake before the file names are set up.
		base.Awake();

		pathToFiles = Application.persistentDataPath;

		// Each name starts with '/' because it is appended directly to persistentDataPath with no
		// separator, placing the file inside that folder.
		string generalFileName = "/ACEO_issue";
		logFileName = generalFileName + "_log.txt";
		saveFileFolderName = generalFileName + "_save";
        saveFileFolderZipName = saveFileFolderName + ".zip";
		screenshotFileName = generalFileName + "_screenshot.jpg";

    }

	#region Initialize Jira Manager

	public IEnumerator InititalizeJiraManager()
	 {
        // The settings object is created at runtime rather than loaded as an asset, and is filled
        // with the inspector values as they are at this point.
        persistentSettings = ScriptableObject.CreateInstance<JiraSettings>() as JiraSettings;
        persistentSettings.Init(
            jiraBaseRestURL,
            jiraUser,
            jiraAPIToken,
            jiraProjectKey
        );

        // With logging on, TLog starts a log file and its path is kept for attaching to reports;
        // with logging off, logFilePath stays null.
        if (includeLog)
        {
            log = new TLog();
            logFilePath = log.initializeLog(false, customLogPath, logFileName, "Launching Airport CEO " + Singleton<ApplicationVersionHandler>.Instance.GetApplicationVersionString(), true, true);
        }

        cachedIssueReportingPanel = Singleton<IssueReportingPanel>.Instance;
        
		// Only the first empty field is reported; in any of these cases no fetch is made here, but
		// the polling loop below still starts.
		if (jiraUser.Length == 0)
		{
			Debug.Log("ERROR: Please set the Jira user in the Jira manager!");
		}
		else if (jiraAPIToken.Length == 0)
		{
			Debug.Log("ERROR: Please set the Jira API token in the Jira manager!");
		}
		else if (jiraBaseRestURL.Length == 0)
		{
			Debug.Log("ERROR: Please set the Jira Base Rest URL in the Jira manager!");
		}
		else if(jiraProjectKey.Length == 0)
		{
			Debug.Log("ERROR: Please set the Jira Project Key in the Jira manager!");
		}
		else
		{
			//Make sure jiraBaseRestURL does not end in a '/'
			if (jiraBaseRestURL.EndsWith("/")) jiraBaseRestURL = jiraBaseRestURL.Substring(0, jiraBaseRestURL.Length - 1);
			
			// The initial fetch uses its own JiraConnect; the field is read after the yield,
			// relying on the callback having stored the list by then.
			connection = new JiraConnect();
			
			yield return connection.APIDownloadProjectIssueTypes(persistentSettings, jiraProjectKey, false, JiraInstanceConnectionTestCallback);
			
			if(jiraInstanceConnectionFetchedIssueTypes != null)
			{
				List<string> jiraIssueNames = new List<string>();
				
				// Names are passed in the order the server returned them, so dropdown index i
				// matches fetched type i.
				for(int i = 0; i < jiraInstanceConnectionFetchedIssueTypes.Count; i++)
				{
					jiraIssueNames.Add(jiraInstanceConnectionFetchedIssueTypes[i].name);
				}
				
				cachedIssueReportingPanel.SetIssueTypeDropdown(jiraIssueNames);
			}
		}
		
        // Started even when a setting is missing, so the panel still gets a connection state.
        StartCoroutine(ContinuouslyTestJiraInstanceConnection());
    }

	#endregion

	#region Generic Functions

	/// <summary>Initiates background JIRA instance connection test.</summary>
	private IEnumerator ContinuouslyTestJiraInstanceConnection()
	{	
		// The wait objects are created once and reused on every loop pass.
		var longWait = new WaitForSeconds(5f);
		var shortWait = new WaitForSeconds(1f);

		while(true)
		{
			// While the panel is open and no report is sending, a test runs and is followed by the
			// 5 s wait plus the 1 s wait below, so tests are about 6 s apart plus request time;
			// otherwise the loop re-checks every second.
			if(cachedIssueReportingPanel.IsDisplayed && !isAttemptingToSendIssue)
			{
				yield return StartCoroutine(TestJiraInstanceConnection());
				yield return longWait;
			}
			yield return shortWait;

		}
	}

    /// <summary>Tests JIRA instance connection.</summary>
	public IEnumerator TestJiraInstanceConnection()
	{
		// A call that arrives while a test is still running returns at once without testing.
		if (!isRunningTest)
		{
			isRunningTest = true;
			connection = new JiraConnect();
            // Cleared before the request so a list from an earlier success cannot make a failed
            // request look connected.
            jiraInstanceConnectionFetchedIssueTypes = null;
			yield return connection.APIDownloadProjectIssueTypes(persistentSettings, jiraProjectKey, false, JiraInstanceConnectionTestCallback);

            if (jiraInstanceConnectionFetchedIssueTypes != null)
            {
                cachedIssueReportingPanel.SetPanelAsConnected();
            }
            else
            {
                // Every failure, whatever its cause, is shown with this same fixed message.
                cachedIssueReportingPanel.SetPanelAsDisconnected("500 (no connection to server)");
            }
			isRunningTest = false;
		}
	}

    /// <summary>Callback to set cached issue report panel for given result, and stores fetched JIRA issue types.</summary>
	public void JiraInstanceConnectionTestCallback(List<JIssueType> fetchedIssueTypes)
	{
		// Stores the list as given, null included; callers decide connected or not by checking it
		// for null after the request.
		jiraInstanceConnectionFetchedIssueTypes = fetchedIssueTypes;
    }

    #endregion

    #region Screenshot functions

    /// <summary>Initiates screenshot capturing and defines post callback.</summary>
	public void InvokeCaptureIssueScreenshot(Action onScreenshotCapturedCallback)
	{
		// Lets non-coroutine UI code start a capture; the callback runs once the file has been
		// written.
		StartCoroutine(CaptureIssueScreenshot(onScreenshotCapturedCallback));
	}

    /// <summary>Captures screenshot and stores in memory.</summary>
    public IEnumerator CaptureIssueScreenshot(Action onScreenshotCapturedCallback)
    {
        // Meta panels are hidden first so they do not appear in the captured frame.
        cachedIssueReportingPanel.EnableDisableMetaPanels(false);

        // ReadPixels has to run after the frame has finished rendering, hence the wait to end of
        // frame.
        yield return new WaitForEndOfFrame();
        // The texture matches the current screen size, and the whole screen is read into it from
        // the bottom-left corner.
        Texture2D screenImage = new Texture2D(Screen.width, Screen.height);
        screenshotImage = screenImage;
        screenImage.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenImage.Apply();

        //Encode the image into a byte data type
        byte[] imageBytes = screenImage.EncodeToJPG(25);

        //Determine the screenshot's local path and store it
        screenshotPath = Application.persistentDataPath + screenshotFileName;

        // The image is JPEG-encoded at quality 25 of 100; the write replaces any earlier
        // screenshot at the same path.
        File.WriteAllBytes(screenshotPath, imageBytes);

        cachedIssueReportingPanel.EnableDisableMetaPanels(true);

        // One more frame passes with the panels shown again before the callback runs.
        yield return new WaitForEndOfFrame ();

		// SendIssuePost passes null here, so the callback is optional.
		if(onScreenshotCapturedCallback != null)
		{
			onScreenshotCapturedCallback();
		}
    }
	
	#endregion

	#region Sending File Functions

	/// <summary> Function for getting path to current log file.</summary>
	public string GetLogPath()
	{
		// Null until InititalizeJiraManager runs with includeLog, and set to null by SendIssuePost
		// when logging is off.
		return logFilePath;
	}

    public void SendForm(string issueTypeName, string summary, string description)
    {
        // Pauses the connection polling until ProcessSendFormOnCompletion clears the flag.
        isAttemptingToSendIssue = true;

        if (JiraManager.Instance != null)
        {
			int issueTypeId = 10049;
			string applicationVersionString = Singleton<ApplicationVersionHandler>.Instance.GetApplicationVersionString();
            Debug.Log("[Bug reporter]: Attaching affect version: " + applicationVersionString);
            
            // The hardware block is plain text appended below the user's description after a blank
            // line.
            var hardwareSummary = new StringBuilder();

            hardwareSummary.Append("====================");
            hardwareSummary.AppendLine();
            hardwareSummary.Append("COLLECTED HARDWARE DATA");
            hardwareSummary.AppendLine();
            hardwareSummary.Append("====================");
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Application version: ");
            hardwareSummary.Append(applicationVersionString);
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Device");
            hardwareSummary.AppendLine();
            hardwareSummary.Append("=====");
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Model: ");
            hardwareSummary.Append(SystemInfo.deviceModel);
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Operating system: ");
            hardwareSummary.Append(SystemInfo.operatingSystem);
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.Append("RAM size: ");
            // systemMemorySize is in megabytes and integer-divided by 1000, so 16384 MB prints as
            // 16 GB and anything under 1000 MB prints 0 GB.
            hardwareSummary.Append(SystemInfo.systemMemorySize / 1000 + " GB");
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Battery status: ");
            hardwareSummary.Append(SystemInfo.batteryStatus);
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Battery level: ");
            hardwareSummary.Append(SystemInfo.batteryLevel);
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Processor device");
            hardwareSummary.AppendLine();
            hardwareSummary.Append("============");
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Type: ");
            hardwareSummary.Append(SystemInfo.processorType);
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Core count: ");
            hardwareSummary.Append(SystemInfo.processorCount);
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Frequency: ");
            // processorFrequency is in MHz, so 3600 prints as 3 GHz; integer division drops the
            // fraction.
            hardwareSummary.Append(SystemInfo.processorFrequency / 1000 + " GHz");
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Grahpics device");
            hardwareSummary.AppendLine();
            hardwareSummary.Append("===========");
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Vendor: ");
            hardwareSummary.Append(SystemInfo.graphicsDeviceVendor);
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Type: ");
            hardwareSummary.Append(SystemInfo.graphicsDeviceName);
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Memory size: ");
            // Same megabyte-to-GB integer division as RAM, so 4096 MB prints as 4 GB.
            hardwareSummary.Append(SystemInfo.graphicsMemorySize / 1000 + " GB");
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Screen summary");
            hardwareSummary.AppendLine();
            hardwareSummary.Append("===========");
            hardwareSummary.AppendLine();
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Full screen: ");
            hardwareSummary.Append(Screen.fullScreen);
            hardwareSummary.AppendLine();
            hardwareSummary.Append("Resolution: ");
            hardwareSummary.Append(Screen.currentResolution);
            
			description += "\n\n" + hardwareSummary.ToString();

            // The coroutine started here is not awaited; the sending flag is cleared later by the
            // completion callback.
            JiraManager.Instance.SendIssueForm(issueTypeId, summary, description);
        }
	}
	
	/// <summary>Responsible for packging and initiating coroutine to send an assembled JIRA issue form with file attachments.</summary>
	public Coroutine SendIssueForm(int issueType, string title, string description)
	{
		//Generate Authorisation string for Jira request
		string encodedAuth = "";
		// Builds the authorization value from the user and API token; it travels with the issue
		// into SendIssuePost.
		encodedAuth = JiraConnect.GenerateAdvancedAuth(jiraUser, jiraAPIToken);
		
		JIssue jIssue = new JIssue(title, description);
		
		// Only the issue type's numeric id is set; title and description come from the
		// constructor.
		jIssue.issuetype = new JIssueType(issueType);
		
		return StartCoroutine(SendIssuePost(encodedAuth, jIssue));
	}
	
	/// <summary>Assembles file attachments and then sends a JIRA issue form via the EasyJIRA plugin.</summary>
	public IEnumerator SendIssuePost(string encodedAuth, JIssue jIssue)
	{
		Debug.Log("[Bug reporter]: Assembling issue form attachments...");

		// Clearing the path both stops a log being attached and skips reading it below.
		if (!includeLog) logFilePath = null;

        //Get save path and file
        string saveZipFileName = "_save.zip";
        string saveFilePath = null;
		persistantLogsPath = null;

		// With no log the text is empty, so the exception search below cannot match.
		string logFileString = logFilePath != null ? File.ReadAllText(logFilePath) : "";

		#region Search for Exceptions

        // Case-sensitive plain search: any occurrence, such as 'NullReferenceException' in the
        // log, appends ' [!]' to the summary.
        Regex regex = new Regex("Exception");

        string summaryAddition = " [!]";

        if (regex.IsMatch(logFileString))
        {
            jIssue.summary += summaryAddition;
        }

        #endregion

        #region Search for speicifc save files

        if (includeSaveFiles)
		{
            saveFilePath = Application.persistentDataPath + saveFileFolderName;

            string saveFileZipPath = Application.persistentDataPath + saveFileFolderZipName;

            // Captured before the new save so a failure caused by this report's save can be told
            // apart from one already present.
            bool isValidBeforeReporting = !Singleton<SaveLoadGameDataController>.Instance.exceptionOccurredDuringSaving;
			// If no load or save has failed, a fresh save goes into a temporary folder under
			// persistentDataPath; otherwise the existing save folder is zipped as it is, uploaded
			// as '_broken.zip', and the summary gets ' [?]'.
			if (!Singleton<SaveLoadGameDataController>.Instance.exceptionOccurredDuringLoading
				&& !Singleton<SaveLoadGameDataController>.Instance.exceptionOccurredDuringSaving)
			{
                //Invoke save before creating attachment
                Debug.Log("[Bug reporter]: Invoking game save...");
                Singleton<SaveLoadGameDataController>.Instance.InvokeSaveGameData(saveFilePath, "");
            }
			else
			{
                saveFilePath = Path.Combine(Utils.GetDefaultSavePath(), Singleton<SaveLoadGameDataController>.Instance.saveName);
                saveFileZipPath = saveFilePath + ".zip";
                saveZipFileName = "_broken.zip";
                jIssue.summary += " [?]";
            }

            // The loop that follows waits frame by frame until the save started above finishes, so
            // the folder is complete before it is zipped.
            string gameSettingsFile = Utils.GetDefaultAirportCEODataPath() + "/GameSetting.json";
            while (SaveLoadGameDataController.isSaving) yield return null;

            // If this report's own save failed, the coroutine ends here and nothing is sent.
            if (isValidBeforeReporting && Singleton<SaveLoadGameDataController>.Instance.exceptionOccurredDuringSaving) yield break;

            Debug.Log("[Bug reporter]: Zipping saved game...");
            // The save folder is zipped together with GameSetting.json, which is placed at the
            // archive root when it exists.
            using (ZipFile zip = new ZipFile())
            {
                zip.AddDirectory(saveFilePath);
                if (File.Exists(gameSettingsFile))
				{
                    zip.AddFile(gameSettingsFile, "");
                }
				else
				{
                    Debug.Log("Couldn't locate GameSetting.json... proceeding!");
                }
                zip.Save(saveFileZipPath);

				Debug.Log("[Bug reporter]: Checking .zip file size...");
				FileInfo saveFileZipInfo = new FileInfo(saveFileZipPath);
				long saveFileZipSize = saveFileZipInfo.Length;
				// The limit is 20 × 1024 × 1024 bytes; a larger zip stops the whole report and
				// shows a 413 message on the panel.
				if (saveFileZipSize > 20971520) // 20MB
				{
					Debug.Log("[Bug reporter]: .zip file size too large, aborting bug report!");
                    cachedIssueReportingPanel.SetFeedbackPanelAccordingToIssueSendCompletionResult(false, " 413 (attached save zip payload too large)");
					yield break;
				}
				Debug.Log("[Bug reporter]: .zip file size passed (" + saveFileZipSize + ")! Continuing issue form attachment assembly...");
            }

            // From here saveFilePath names the zip, which is what gets uploaded.
            saveFilePath = saveFileZipPath;
        }

        // Stays empty unless the original save folder exists and its zip is within the size limit.
        string originalSavePathZip = "";
		if(includeOriginalSave)
		{
			using (ZipFile zip = new ZipFile())
			{
				string originalSavedGamePath = Path.Combine(Utils.GetDefaultSavePath(), Singleton<SaveLoadGameDataController>.Instance.saveName);
				if(Directory.Exists(originalSavedGamePath))
				{
					// The zip is written beside the save folder, its path being the folder path
					// with '.zip' appended.
					originalSavePathZip = originalSavedGamePath + ".zip";

					zip.AddDirectory(originalSavedGamePath);
					zip.Save(originalSavePathZip);

					// An oversized zip is left on disk but not attached; the completion handler
					// deletes this path when includeOriginalSave is set.
					FileInfo saveFileZipInfo = new FileInfo(originalSavePathZip);
					//If save zip is too large, just don't attach it
					if (saveFileZipInfo.Length > 20971520) originalSavePathZip = ""; //20MB
				}
			}
		}

        #endregion

        #region Search for speicifc log files
		
		//Get logs path and name
		if (Singleton<SaveLoadGameDataController>.Instance.saveName != "")
		{
			// Per-save log folder under persistentDataPath/Logs, named after the save; it is
			// created if missing so the folder exists before it is zipped.
			persistantLogsPath = Path.Combine(Application.persistentDataPath, "Logs", Singleton<SaveLoadGameDataController>.Instance.saveName);
            Utils.CreateFolderIfNotExist(persistantLogsPath);

            using (ZipFile zip = new ZipFile())
            {
                zip.AddDirectory(persistantLogsPath);
                zip.Save(persistantLogsPath + ".zip");

                // After Save, the zip's Name is the path it was saved to, which is what gets
                // attached and later deleted.
                persistantLogsPath = zip.Name;
            }
        }

		#endregion

        // A screenshot already taken from the panel is reused; otherwise one is captured now.
        if (includeScreenshot && screenshotPath == null) yield return StartCoroutine(CaptureIssueScreenshot(null));

        // All collected paths are handed to the upload, empty or null ones included;
        // ProcessSendFormOnCompletion receives the result.
        yield return connection.APISendIssueIG(persistentSettings, jIssue, logFilePath, saveFilePath, screenshotPath, ProcessSendFormOnCompletion, persistantLogsPath, saveZipFileName, originalSavePathZip);
        yield return new WaitForSeconds(1f);
    }

	#endregion


	#region Local File Garbage Collection Functions

	/// <summary>
	/// Runs as the upload callback: removes the temporary files this report created, passes the
	/// result to the panel and resets the per-report state.
	/// </summary>
	private void ProcessSendFormOnCompletion(bool result, string resultMessage)
	{
         //Remove temp files
        Utils.TryDeleteFile(pathToFiles + logFileName, "[Bugreporter]: ");
		// Picks which save zip to delete by re-reading the same exception flags SendIssuePost used
		// to choose between a fresh save and the existing one.
		if(!Singleton<SaveLoadGameDataController>.Instance.exceptionOccurredDuringLoading && !Singleton<SaveLoadGameDataController>.Instance.exceptionOccurredDuringSaving)
		{
            Utils.TryDeleteDirectory(pathToFiles + saveFileFolderName, "[Bugreporter]: ", true);
            Utils.TryDeleteFile(pathToFiles + saveFileFolderZipName, "[Bugreporter]: ");
        }
		else
		{
			Utils.TryDeleteFile(Path.Combine(Utils.GetDefaultSavePath(), Singleton<SaveLoadGameDataController>.Instance.saveName + ".zip"), "[Bugreporter]: ");
		}

        // The original-save zip is deleted only when it exists.
        if (includeOriginalSave)
        {
			string uploadedZipPath = Path.Combine(Utils.GetDefaultSavePath(), Singleton<SaveLoadGameDataController>.Instance.saveName + ".zip");
			if(File.Exists(uploadedZipPath))
			{
				Utils.TryDeleteFile(uploadedZipPath, "[Bugreporter]: ");
			}
        }

        Utils.TryDeleteFile(pathToFiles + screenshotFileName, "[Bugreporter]: ");

        Utils.TryDeleteFile(persistantLogsPath, "");

        cachedIssueReportingPanel.SetFeedbackPanelAccordingToIssueSendCompletionResult(result, resultMessage);

		// Clearing screenshotPath makes the next report capture a new screenshot; clearing the
		// flag lets the connection polling resume.
		screenshotPath = null;
		screenshotImage = null;
		isAttemptingToSendIssue = false;
	}

	#endregion
}
