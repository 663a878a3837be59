/*
 * Calls the Jira Server REST API with basic authentication, built from the configured username and
 * a password that is decrypted at initialization. Initialize starts the decryption and stores it
 * as a task on the configuration. GetAuthHeader awaits that task, so Initialize must run before
 * any header is requested. Both lookups call rest/api/latest endpoints and turn non-success
 * answers into HttpClientApiException.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.JiraApi.Impl;
using UiPath.TestManagementHub.JiraApi.Serialization.Get;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;

namespace UiPath.TestManagementHub.JiraServer.Connector.Services.Impl;

public class JiraServerApiClient(ILogger<JiraServerApiClient> logger, IHttpClientFactory httpClientFactory, IDataProtectionService dataProtectionService) : JiraApiClientBase(logger, httpClientFactory, dataProtectionService), IJiraServerApiClient {
    public override void Initialize(JiraConfiguration configuration) {
        base.Initialize(configuration);
        // The decryption is not awaited here; the task is stored so the password is resolved when
        // first needed, and IsLegacyEncryption chooses the legacy path.
        configuration.PasswordTask = _dataProtectionService.UnprotectLegacyAsync("jira protection purpose", configuration.EncryptedPassword, configuration.IsLegacyEncryption);
    }

    public override async Task<JiraCustomFields> GetCustomFieldByNameAsync(string customFieldName) {
        HttpClient client = await CreateHttpClient();
        // The search term is URL-encoded into the query, e.g. "Test Key" gives
        // rest/api/latest/customFields?search=Test%20Key.
        string getUri = QueryHelpers.AddQueryString("rest/api/latest/customFields", "search", customFieldName);
        HttpResponseMessage httpResponse = await ExecuteWithErrorHandling(() => client.GetAsync(getUri));

        if (!httpResponse.IsSuccessStatusCode) {
            throw new HttpClientApiException(ErrorCodes.ResponseError_JiraApi_CustomFields_Not_Found ?? string.Empty, HttpStatusCode.NotFound, null, false);
        }

        return await DeserializeResponseAsync<JiraCustomFields>(httpResponse);
    }

    public virtual async Task<bool> UiPathAutomationExistsForIssueAsync(string issueKey, string customFieldId) {
        HttpClient client = await CreateHttpClient();
        HttpResponseMessage httpResponse = await ExecuteWithErrorHandling(() => client.GetAsync($"rest/api/latest/issue/{issueKey}/editmeta"));

        if (httpResponse.IsSuccessStatusCode) {
            JObject data = await DeserializeResponseAsync<JObject>(httpResponse);

            // Returns true only when editmeta lists the custom field id among the issue's editable
            // fields; a success without it falls through to the not-editable error.
            if (data["fields"].Any(prop => (prop as JProperty).Name == customFieldId)) {
                return true;
            }
        }

        // A 404 puts the issue key in the error; any other outcome reports the field as not
        // editable, and both carry status NotFound.
        if (httpResponse.StatusCode == HttpStatusCode.NotFound) {
            throw new HttpClientApiException(ErrorCodes.ResponseError_JiraApi_Issue_Not_Found + ": " + issueKey, HttpStatusCode.NotFound, null, false);
        }

        throw new HttpClientApiException(ErrorCodes.ResponseError_JiraApi_Editable_CustomField_Not_Found ?? string.Empty, HttpStatusCode.NotFound, null, false);
    }

    protected override async Task<AuthenticationHeaderValue?> GetAuthHeader() {
        // For example, username "a" and password "b" encode "a:b" to YTpi. Awaiting the stored
        // task again just reuses its result.
        byte[] plainTextBytes = Encoding.UTF8.GetBytes(_configuration.Username + ":" + await _configuration.PasswordTask);
        return new AuthenticationHeaderValue("Basic", Convert.ToBase64String(plainTextBytes));
    }
}
