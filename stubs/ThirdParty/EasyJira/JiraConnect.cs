// Stand-in for the EasyJira package (namespace UnrealByte.EasyJira): talks to the issue tracker's
// REST interface (Jira REST API v2) over HTTP. The server's address is a setting: the JIRA_URL
// environment variable, by default http://127.0.0.1:8080 on this machine (the base URL held in
// JiraSettings is not used for the address; user, token and project key are). The methods are
// coroutines; when the server cannot be reached they report failure through the callback.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace UnrealByte.EasyJira
{
    public class JiraConnect
    {
        private const string DefaultServerUrl = "http://127.0.0.1:8080";
        private static readonly TimeSpan ProbeTimeout = TimeSpan.FromSeconds(5);
        private static readonly TimeSpan SendTimeout = TimeSpan.FromSeconds(30);
        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>The server address from JIRA_URL (no trailing '/').</summary>
        private static string ServerUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("JIRA_URL");
                if (string.IsNullOrEmpty(url))
                {
                    url = DefaultServerUrl;
                }
                return url.TrimEnd('/');
            }
        }

        /// <summary>The Base64 form of "user:apiToken" used for basic authentication.</summary>
        public static string GenerateAdvancedAuth(string user, string apiToken)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + apiToken));
        }

        /// <summary>
        /// Fetches the issue types of the project and hands them to callback, or null when the
        /// server cannot be reached or refuses. logResult also writes the outcome to the log.
        /// </summary>
        public IEnumerator APIDownloadProjectIssueTypes(JiraSettings settings, string projectKey, bool logResult, Action<List<JIssueType>> callback)
        {
            Task<List<JIssueType>> request = DownloadIssueTypes(settings, projectKey);
            // An engine web request answers on a later frame, never inside the call that starts it.
            yield return null;
            while (!request.IsCompleted)
            {
                yield return null;
            }
            List<JIssueType> issueTypes = null;
            if (request.Status == TaskStatus.RanToCompletion)
            {
                issueTypes = request.Result;
            }
            else if (logResult)
            {
                Debug.Log("[EasyJira]: could not fetch the issue types: " + request.Exception?.GetBaseException().Message);
            }
            if (logResult && issueTypes != null)
            {
                Debug.Log("[EasyJira]: fetched " + issueTypes.Count + " issue types");
            }
            callback?.Invoke(issueTypes);
        }

        /// <summary>
        /// Files the issue in the settings' project and attaches the files that exist (the log,
        /// the save zip under the name saveZipFileName, the screenshot, the logs zip and the
        /// original save zip). callback gets true and the new issue's key, or false and a
        /// " status (reason)" message.
        /// </summary>
        public IEnumerator APISendIssueIG(JiraSettings settings, JIssue issue, string logFilePath, string saveFilePath, string screenshotPath, Action<bool, string> callback, string logsZipPath, string saveZipFileName, string originalSaveZipPath)
        {
            List<KeyValuePair<string, string>> attachments = new List<KeyValuePair<string, string>>();
            AddAttachment(attachments, logFilePath, null);
            AddAttachment(attachments, saveFilePath, saveZipFileName);
            AddAttachment(attachments, screenshotPath, null);
            AddAttachment(attachments, logsZipPath, null);
            AddAttachment(attachments, originalSaveZipPath, null);

            Task<string> request = SendIssue(settings, issue, attachments);
            yield return null;
            while (!request.IsCompleted)
            {
                yield return null;
            }
            if (request.Status == TaskStatus.RanToCompletion)
            {
                callback?.Invoke(true, request.Result);
            }
            else
            {
                Exception error = request.Exception?.GetBaseException();
                JiraRequestException refused = error as JiraRequestException;
                callback?.Invoke(false, refused != null ? refused.Message : " 500 (no connection to server)");
            }
        }

        private static void AddAttachment(List<KeyValuePair<string, string>> attachments, string path, string fileName)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                attachments.Add(new KeyValuePair<string, string>(path, string.IsNullOrEmpty(fileName) ? Path.GetFileName(path) : fileName));
            }
        }

        private static HttpRequestMessage NewRequest(HttpMethod method, string path, JiraSettings settings)
        {
            HttpRequestMessage message = new HttpRequestMessage(method, ServerUrl + path);
            message.Headers.Authorization = new AuthenticationHeaderValue("Basic", GenerateAdvancedAuth(settings.user, settings.apiToken));
            message.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return message;
        }

        private static async Task<List<JIssueType>> DownloadIssueTypes(JiraSettings settings, string projectKey)
        {
            using (CancellationTokenSource timeout = new CancellationTokenSource(ProbeTimeout))
            using (HttpRequestMessage message = NewRequest(HttpMethod.Get, "/rest/api/2/project/" + Uri.EscapeDataString(projectKey ?? ""), settings))
            using (HttpResponseMessage response = await client.SendAsync(message, timeout.Token).ConfigureAwait(false))
            {
                await EnsureSuccess(response).ConfigureAwait(false);
                string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                List<JIssueType> issueTypes = new List<JIssueType>();
                using (JsonDocument document = JsonDocument.Parse(body))
                {
                    if (document.RootElement.TryGetProperty("issueTypes", out JsonElement types) && types.ValueKind == JsonValueKind.Array)
                    {
                        foreach (JsonElement type in types.EnumerateArray())
                        {
                            int id;
                            int.TryParse(type.TryGetProperty("id", out JsonElement idElement) ? idElement.ToString() : "", out id);
                            JIssueType issueType = new JIssueType(id);
                            issueType.name = type.TryGetProperty("name", out JsonElement name) ? name.GetString() : null;
                            issueTypes.Add(issueType);
                        }
                    }
                }
                return issueTypes;
            }
        }

        private static async Task<string> SendIssue(JiraSettings settings, JIssue issue, List<KeyValuePair<string, string>> attachments)
        {
            using (CancellationTokenSource timeout = new CancellationTokenSource(SendTimeout))
            {
                Dictionary<string, object> fields = new Dictionary<string, object>
                {
                    { "project", new Dictionary<string, string> { { "key", settings.projectKey } } },
                    { "summary", issue.summary },
                    { "description", issue.description },
                };
                if (issue.issuetype != null)
                {
                    fields.Add("issuetype", new Dictionary<string, string> { { "id", issue.issuetype.id.ToString() } });
                }
                string json = JsonSerializer.Serialize(new Dictionary<string, object> { { "fields", fields } });

                string issueKey;
                using (HttpRequestMessage message = NewRequest(HttpMethod.Post, "/rest/api/2/issue", settings))
                {
                    message.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await client.SendAsync(message, timeout.Token).ConfigureAwait(false))
                    {
                        await EnsureSuccess(response).ConfigureAwait(false);
                        string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        using (JsonDocument document = JsonDocument.Parse(body))
                        {
                            issueKey = document.RootElement.TryGetProperty("key", out JsonElement key) ? key.GetString() : null;
                        }
                    }
                }
                if (string.IsNullOrEmpty(issueKey))
                {
                    throw new JiraRequestException(" 500 (the server returned no issue key)");
                }

                if (attachments.Count > 0)
                {
                    using (HttpRequestMessage message = NewRequest(HttpMethod.Post, "/rest/api/2/issue/" + Uri.EscapeDataString(issueKey) + "/attachments", settings))
                    using (MultipartFormDataContent content = new MultipartFormDataContent())
                    {
                        message.Headers.Add("X-Atlassian-Token", "no-check");
                        foreach (KeyValuePair<string, string> attachment in attachments)
                        {
                            ByteArrayContent file = new ByteArrayContent(File.ReadAllBytes(attachment.Key));
                            file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                            content.Add(file, "file", attachment.Value);
                        }
                        message.Content = content;
                        using (HttpResponseMessage response = await client.SendAsync(message, timeout.Token).ConfigureAwait(false))
                        {
                            await EnsureSuccess(response).ConfigureAwait(false);
                        }
                    }
                }
                return issueKey;
            }
        }

        private static async Task EnsureSuccess(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new JiraRequestException(" " + (int)response.StatusCode + " (" + response.ReasonPhrase + ")" + (string.IsNullOrEmpty(body) ? "" : ": " + body));
            }
        }

        /// <summary>The server answered with an error; Message is the " status (reason)" text for the callback.</summary>
        private class JiraRequestException : Exception
        {
            public JiraRequestException(string message) : base(message) { }
        }
    }
}
