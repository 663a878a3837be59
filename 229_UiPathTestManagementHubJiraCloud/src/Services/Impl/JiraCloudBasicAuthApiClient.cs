/*
 * Calls the Jira Cloud REST API with HTTP Basic authentication built from the configured username
 * and API token. Initialize starts decrypting the stored token and keeps the pending task on the
 * configuration, and GetAuthHeader awaits that task when it builds the header. Initialize
 * therefore has to run first, which the client factory does.
 */
using System.Net.Http.Headers;
using System.Text;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.JiraApi.Impl;
using UiPath.TestManagementHub.JiraApi.Serialization.Get;

namespace UiPath.TestManagementHub.JiraCloud.Connector.Services.Impl
{
    public class JiraCloudBasicAuthApiClient : JiraApiClientBase, IJiraCloudBasicAuthApiClient
    {
        public JiraCloudBasicAuthApiClient(ILogger<JiraCloudBasicAuthApiClient> logger, 
            IHttpClientFactory httpClientFactory,
            IDataProtectionService dataProtectionService) : base(logger, httpClientFactory, dataProtectionService)
        {
        }

        public override void Initialize(JiraConfiguration configuration)
        {
            base.Initialize(configuration);
            // The decryption is not awaited here: the Task is stored and awaited later in
            // GetAuthHeader. The configuration's legacy flag selects the legacy decryption path.
            configuration.CloudApiTokenTask = _dataProtectionService.UnprotectLegacyAsync("jira protection purpose", configuration.EncryptedCloudApiToken, configuration.IsLegacyEncryption);
        }

        /// <summary>
        /// Returns null when the editmeta request fails or no custom field matches. Matching
        /// ignores case for both the field key and its name. For example, with issueFieldName
        /// 'sprint', an entry customfield_10020 whose name is 'Sprint' is returned as a
        /// JiraIssueField.
        /// </summary>
        public override async Task<JiraIssueField?> GetJiraIssueFieldAsync(string issueKey, string issueFieldName)
        {
            var client = await CreateHttpClient();
            var httpResponse = await ExecuteWithErrorHandling(() =>
                client.GetAsync($"rest/api/latest/issue/{issueKey}/editmeta"));
            if (!httpResponse.IsSuccessStatusCode)
            {
                return null;
            }

            var data = await DeserializeResponseAsync<JObject>(httpResponse);
            var customField = data["fields"]
                .Select(token => token as JProperty)
                .FirstOrDefault(property => property.Name.ToUpper().StartsWith("CUSTOMFIELD")
                                            && property.Value.Select(token => token as JProperty)
                                                .Any(field => field.Name.ToUpper() == "NAME"
                                                              && field.Value.ToString().ToUpper() == issueFieldName.ToUpper()));

            return customField?.Value?.ToObject<JiraIssueField>();
        }

        protected override async Task<AuthenticationHeaderValue> GetAuthHeader()
        {
            // The credentials are 'username:token' encoded as UTF-8 bytes and then as Base64.
            var headerBytes = Encoding.UTF8.GetBytes($"{_configuration.Username}:{await _configuration.CloudApiTokenTask}");
            var header = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(headerBytes));
            return header;
        }
    }
}
