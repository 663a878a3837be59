/*
 * Implements the Jira REST calls for derived clients, which supply only the authorization header.
 * Initialize stores the configuration and must run first, because every request builds a fresh
 * named HttpClient from its server URL and the derived class's auth header. Each call sends its
 * request through ExecuteWithErrorHandling, which turns transport failures into a
 * service-unavailable API error. It then checks the status and streams the JSON through one shared
 * serializer that uses UTC ISO dates. The custom-field, issue-field and automation-existence
 * methods return null or false here unless a derived class overrides them.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using UiPath.TestManagementHub.Common.ApiClients;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.JiraApi.Serialization.Get;
using UiPath.TestManagementHub.JiraApi.Serialization.Post;

using JiraReqModel = UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;

namespace UiPath.TestManagementHub.JiraApi.Impl
{
    public abstract class JiraApiClientBase : IJiraApiClient
    {
        protected readonly ILogger<JiraApiClientBase> _logger;
        protected readonly IHttpClientFactory _httpClientFactory;
        protected readonly IDataProtectionService _dataProtectionService;

        /// <summary>
        /// Set only by Initialize, and every request reads ServerUrl from it, so Initialize must
        /// come before any call.
        /// </summary>
        protected JiraConfiguration _configuration { get; private set; }

        protected const string jiraApiUrl = "rest/api/latest";
        /// <summary>
        /// Applied only by GetProjectByPrefixAsync and GetDefectCount. A timeout surfaces as an
        /// OperationCanceledException, which ExecuteWithErrorHandling maps to ServiceUnavailable.
        /// </summary>
        protected const double jiraApiTimeout = 5000; // time in miliseconds

        /// <summary>
        /// Shared by request serialization and response deserialization, so outgoing and incoming
        /// dates both use UTC and ISO 8601 format.
        /// </summary>
        private static readonly JsonSerializerSettings _jiraSerializationSettings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            DateFormatHandling = DateFormatHandling.IsoDateFormat
        };

        private static readonly JsonSerializer _serializer = JsonSerializer.CreateDefault(_jiraSerializationSettings);

        protected JiraApiClientBase(
            ILogger<JiraApiClientBase> logger,
            IHttpClientFactory httpClientFactory,
            IDataProtectionService dataProtectionService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
            _dataProtectionService = dataProtectionService;
        }

        public virtual void Initialize(JiraConfiguration configuration)
        {
            // The configuration is kept by reference and its ServerUrl is changed in place, so the
            // caller's object also gets the added slash.
            _configuration = configuration;

            // A trailing slash keeps the server's base path when relative request paths are
            // resolved. With a base path ending in /jira and no slash, rest/api/latest/project/ABC
            // resolves to /rest/api/latest/project/ABC; with the slash it resolves to
            // /jira/rest/api/latest/project/ABC.
            if(!string.IsNullOrEmpty(_configuration.ServerUrl) && !_configuration.ServerUrl.EndsWith('/'))
            {
                _configuration.ServerUrl += "/";
            }
        }

        public async Task AddAttachmentToIssueAsync(string base64string, string issueKey, string fileName)
        {
            var client = await CreateHttpClient();
            // CreateHttpClient returns a new instance per call, so this header goes only on this
            // upload's client; the attachment endpoint expects it in order to skip its XSRF check.
            client.DefaultRequestHeaders.Add("X-Atlassian-Token", "no-check");

            // Invalid Base64 throws FormatException here, before any request is sent.
            var imageBytes = Convert.FromBase64String(base64string);
            var byteArrayContent = new ByteArrayContent(imageBytes);
            byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

            // The form part is named file and carries fileName as its file name.
            var httpContent = new MultipartFormDataContent
            {
                { byteArrayContent, "file", fileName }
            };

            // Only transport exceptions become HttpClientApiException here; HTTP error statuses
            // come back as a response for the next line to check.
            var httpResponse = await ExecuteWithErrorHandling(() => client.PostAsync($"{jiraApiUrl}/{Endpoints.ISSUE}/{issueKey}/attachments", httpContent));
            await httpResponse.EnsureSuccessStatusCodesAsync();
        }

        public async Task<JiraIssue> CreateJiraIssueAsync(CreateJiraIssue createJiraIssue)
        {
            var client = await CreateHttpClient();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // The body is written by the shared serializer, not by CreateJiraIssue.ToString.
            var httpResponse = await ExecuteWithErrorHandling(() => client.PostAsync("rest/api/latest/issue/", CreateHttpContent(createJiraIssue)));

            await httpResponse.EnsureSuccessStatusCodesAsync();

            JiraIssue createResponse = await DeserializeResponseAsync<JiraIssue>(httpResponse);
            return createResponse;
        }

        public async Task CreateJiraIssueLinkAsync(CreateJiraIssueLink createJiraIssueLink)
        {
            var client = await CreateHttpClient();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var httpResponse = await ExecuteWithErrorHandling(() => client.PostAsync("rest/api/latest/issueLink/", CreateHttpContent(createJiraIssueLink)));
            await httpResponse.EnsureSuccessStatusCodesAsync();
        }

        /// <summary>
        /// This method and the next two base versions send no request: they return null, null and
        /// false unless a derived class overrides them.
        /// </summary>
        public virtual Task<JiraCustomFields> GetCustomFieldByNameAsync(string customFieldName)
        {
            return Task.FromResult<JiraCustomFields>(null);
        }

        public virtual Task<JiraIssueField> GetJiraIssueFieldAsync(string issueKey, string issueFieldName)
        {
            return Task.FromResult<JiraIssueField>(null);
        }

        public async Task<JiraIssueLinks> GetJiraIssueLinksAsync()
        {
            var client = await CreateHttpClient();

            var httpResponse = await ExecuteWithErrorHandling(() => client.GetAsync("rest/api/latest/issueLinkType/"));
            await httpResponse.EnsureSuccessStatusCodesAsync();

            JiraIssueLinks result = await DeserializeResponseAsync<JiraIssueLinks>(httpResponse);
            return result;
        }

        public async Task<JiraProject> GetProjectByPrefixAsync(string prefix)
        {
            var client = await CreateHttpClient();
            // Five-second limit; if exceeded, the request is cancelled and reported as a
            // connection that cannot be reached.
            client.Timeout = TimeSpan.FromMilliseconds(jiraApiTimeout);

            var httpResponse = await ExecuteWithErrorHandling(() => client.GetAsync($"{jiraApiUrl}/{Endpoints.PROJECT}/{prefix}"));
            await httpResponse.EnsureSuccessStatusCodesAsync();

            JiraProject result = await DeserializeResponseAsync<JiraProject>(httpResponse);
            return result;
        }

        public virtual Task<bool> UiPathAutomationExistsForIssueAsync(string issueKey, string customFieldId)
        {
            return Task.FromResult(false);
        }

        public async Task UpdateJiraIssueAutomationAsync(string issueKey, string customFieldId, Guid? automationId, string automationProject, string automationTestCase)
        {
            // A non-null automationId writes the project and test case text, and null resets the
            // field. The id value itself is never sent.
            if (automationId != null)
            {
                await UpdateAutomationAsync(issueKey, customFieldId, automationProject, automationTestCase);
            }
            else
            {
                await UpdateAutomationAsync(issueKey, customFieldId, null, null);
            }
        }

        public async Task<int> GetDefectCount(JiraReqModel.DefectCountModel model)
        {
            // Validating first makes a missing project key or defect type fail with BadRequest
            // before any client is built.
            ValidateDefectCountModel(model);

            var client = await CreateHttpClient();
            client.Timeout = TimeSpan.FromMilliseconds(jiraApiTimeout);

            var jql = CreateDefectCountJQL(model);
            // maxResults=0 asks the search for no issues, so only its total is read.
            // AddQueryString URL-encodes both parameters, including the spaces and quotes in the
            // JQL.
            var getUri = QueryHelpers.AddQueryString($"{jiraApiUrl}/{Endpoints.SEARCH}", "maxResults", "0");
            getUri = QueryHelpers.AddQueryString(getUri, "jql", jql);

            var httpResponse = await ExecuteWithErrorHandling(() => client.GetAsync(getUri));
            await httpResponse.EnsureSuccessStatusCodesAsync();

            var kpiCount = await DeserializeResponseAsync<DefectCount>(httpResponse);
            return kpiCount.Total;
        }

        /// <summary>
        /// Derived classes supply the Authorization header, which is fetched anew for each client
        /// that CreateHttpClient builds.
        /// </summary>
        protected abstract Task<AuthenticationHeaderValue> GetAuthHeader();

        protected virtual async Task<HttpClient> CreateHttpClient()
        {
            // A new client per call, named after the runtime type, so any named-client settings
            // registered for the concrete class apply. Headers that callers add stay on that one
            // client.
            var client = _httpClientFactory.CreateClient(GetType().Name);

            // A malformed server URL is reported as a PreconditionFailed API error carrying a
            // validation code.
            try
            {
                client.BaseAddress = new Uri(_configuration.ServerUrl);
            }
            catch (UriFormatException)
            {
                throw new HttpClientApiException(ErrorCodes.Validation_ServerUrl_Malformed, HttpStatusCode.PreconditionFailed);
            }

            client.DefaultRequestHeaders.Authorization = await GetAuthHeader();

            return client;
        }

        private void ValidateDefectCountModel(JiraReqModel.DefectCountModel defectCountModel)
        {
            // Priority and Status are optional, but ProjectKey and DefectType must both be
            // non-empty.
            if (string.IsNullOrEmpty(defectCountModel.ProjectKey) || string.IsNullOrEmpty(defectCountModel.DefectType))
            {
                throw new HttpClientApiException(ErrorCodes.ResponseError_JiraApi_Defect_Count_Fails ?? "", System.Net.HttpStatusCode.BadRequest);
            }
        }

        /// <summary>
        /// For ProjectKey ABC, DefectType Bug, Priority High with PriorityEqual false and Status
        /// Done with StatusEqual true, the result is project = "ABC" and type = "Bug" and priority
        /// != "High" and status = "Done".
        /// </summary>
        private string CreateDefectCountJQL(JiraReqModel.DefectCountModel defectCountModel)
        {
            var jql = $"project = {QuoteJqlValue(defectCountModel.ProjectKey)} and type = {QuoteJqlValue(defectCountModel.DefectType)}";
            // A null or empty Priority or Status adds no clause, so its equality flag is then
            // ignored.
            if (!string.IsNullOrEmpty(defectCountModel.Priority))
            {
                jql += $" and priority {(defectCountModel.PriorityEqual ? "=" : "!=")} {QuoteJqlValue(defectCountModel.Priority)}";
            }
            if (!string.IsNullOrEmpty(defectCountModel.Status))
            {
                jql += $" and status {(defectCountModel.StatusEqual ? "=" : "!=")} {QuoteJqlValue(defectCountModel.Status)}";
            }
            return jql;
        }

        /// <summary>
        /// Backslashes are escaped before quotes so the added escape characters are not doubled:
        /// a"b\c becomes "a\"b\\c". Callers pass only validated or non-empty values, since a null
        /// would throw.
        /// </summary>
        private static string QuoteJqlValue(string value)
            => "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

        /// <summary>
        /// Sends a PUT to the issue with a body that sets only the given custom field.
        /// </summary>
        private async Task UpdateAutomationAsync(string issueKey, string customFieldId, string automationProject, string automationTestCase)
        {
            var client = await CreateHttpClient();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var bodyObject = CreateAutomationJson(customFieldId, automationProject, automationTestCase);

            var httpResponse = await ExecuteWithErrorHandling(() => client.PutAsync($"{jiraApiUrl}/{Endpoints.ISSUE}/{issueKey}", CreateHttpContent(bodyObject)));

            await httpResponse.EnsureSuccessStatusCodesAsync();
        }

        private JObject CreateAutomationJson(string customFieldId, string automationProjectName, string automationTestCaseName)
        {
            // Starts with the no-automation text, which is replaced only when both names are
            // non-empty. For field cf with project P and test case T, the body becomes
            // {"fields":{"cf":assigned text, then "Project: P", then "Test Case: T"}}, each line
            // ending in Environment.NewLine.
            var json = new JObject
            {
                [AutomationInformationConstants.FIELDS] = new JObject { [customFieldId] = AutomationInformationConstants.NO_AUTOMATION_ASSIGNED }
            };

            if(!string.IsNullOrEmpty(automationProjectName) && !string.IsNullOrEmpty(automationTestCaseName))
            {
                var textAreaBuilder = new StringBuilder();
                textAreaBuilder.AppendLine(AutomationInformationConstants.AUTOMATION_ASSIGNED);
                textAreaBuilder.AppendLine($"Project: {automationProjectName}");
                textAreaBuilder.AppendLine($"Test Case: {automationTestCaseName}");

                json = new JObject
                {
                    [AutomationInformationConstants.FIELDS] = new JObject { [customFieldId] = textAreaBuilder.ToString() }
                };
            }

            return json;
        }

        protected async Task<T> DeserializeResponseAsync<T>(HttpResponseMessage httpResponse)
        {
            // The body is streamed into the serializer instead of being read into a string first.
            // Disposing both readers also closes the response stream.
            using (var sr = new StreamReader(await httpResponse.Content.ReadAsStreamAsync()))
            using (var reader = new JsonTextReader(sr))
            {
                return _serializer.Deserialize<T>(reader);
            }
        }

        /// <summary>
        /// Sends content.ToString() as UTF-8 JSON. For the models here that override ToString, this
        /// is their default JsonConvert output, not the shared settings.
        /// </summary>
        protected StringContent CreateStringContent(object content)
            => new StringContent(content.ToString(), Encoding.UTF8, "application/json");

        protected HttpContent CreateHttpContent(object content)
        {
            // Null content yields a null HttpContent, so the request goes out without a body.
            HttpContent httpContent = null;

            if (content != null)
            {
                var ms = new MemoryStream();
                SerializeJsonIntoStream(content, ms);
                // Rewinding is needed; without it StreamContent would start at the end of the
                // stream and send an empty body.
                ms.Seek(0, SeekOrigin.Begin);

                httpContent = new StreamContent(ms);
                httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            }

            return httpContent;
        }

        protected void SerializeJsonIntoStream(object value, Stream stream)
        {
            // leaveOpen true keeps the MemoryStream usable after the writer is disposed, and 1024
            // is the writer's buffer size.
            using (var sw = new StreamWriter(stream, Encoding.UTF8, 1024, true))
            using (var jtw = new JsonTextWriter(sw) { Formatting = Formatting.None })
            {
                _serializer.Serialize(jtw, value);
                // Moves the buffered JSON into the stream before the writers are disposed; the
                // stream itself stays open for the caller.
                jtw.Flush();
            }
        }

        protected async Task<HttpResponseMessage> ExecuteWithErrorHandling(Func<Task<HttpResponseMessage>> worker)
        {
            try
            {
                return await worker();
            }
            catch (Exception ex) when (ex is HttpRequestException or OperationCanceledException or NotSupportedException)
            {
                throw new HttpClientApiException(ErrorCodes.Validation_JiraApi_Connection_Not_Reachable, HttpStatusCode.ServiceUnavailable, ex);
            }
        }
    }
}
