using System.Net;
using System.Net.Http.Headers;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.ApiClients;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Jira.Connector.Extensions;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.JiraApi.Impl;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector.Payloads;

namespace UiPath.TestManagementHub.JiraCloudOAuth.Connector.Services.Impl;

/// <summary>
/// Talks to Jira Cloud through the cloud gateway with a bearer token of the OAuth app
/// (JiraCloud:OAuthApp settings). The token answer is kept as the connection's secret for the
/// user, valid until the access token expires; after that the refresh token gets a new one. A
/// configuration that carries an OAuthCode exchanges that code first.
/// </summary>
public class JiraCloudOAuthApiClient : JiraApiClientBase, IJiraCloudOAuthApiClient
{
    private readonly IJiraConnectionSecretService _connectionSecretService;
    private readonly JiraCloudOAuthAppConfiguration _oAuthApp;

    public JiraCloudOAuthApiClient(ILogger<JiraCloudOAuthApiClient> logger, IHttpClientFactory httpClientFactory, IDataProtectionService dataProtectionService,
        IJiraConnectionSecretService connectionSecretService, IOptions<JiraCloudConfiguration> jiraCloudConfiguration)
        : base(logger, httpClientFactory, dataProtectionService)
    {
        _connectionSecretService = connectionSecretService ?? throw new ArgumentNullException(nameof(connectionSecretService));
        _oAuthApp = jiraCloudConfiguration?.Value?.OAuthApp ?? throw new ArgumentNullException(nameof(jiraCloudConfiguration));
    }

    /// <summary>
    /// The gateway address of the site whose URL is the configured web URL, among the sites the
    /// token may reach, e.g. "https://api.atlassian.com/ex/jira/{cloud id}".
    /// </summary>
    public async Task<string> GetServerUrlAsync()
    {
        var client = _httpClientFactory.CreateClient(GetType().Name);
        client.DefaultRequestHeaders.Authorization = await GetAuthHeader();
        var httpResponse = await ExecuteWithErrorHandling(() => client.GetAsync(Endpoints.ACCESSIBLE_RESOURCES_URL));
        await httpResponse.EnsureSuccessStatusCodesAsync();

        var sites = await DeserializeResponseAsync<JArray>(httpResponse);
        var webUrl = _configuration.WebUrl?.TrimEnd('/');
        var site = sites.FirstOrDefault(s => string.Equals(((string)s["url"])?.TrimEnd('/'), webUrl, StringComparison.OrdinalIgnoreCase));
        if (site == null)
        {
            throw new HttpClientApiException(ErrorCodes.Validation_JiraApi_Incorrect_ServerUrl, HttpStatusCode.PreconditionFailed);
        }

        return $"{Endpoints.JIRA_CLOUD_OAUTH_BASEURL}/{site["id"]}";
    }

    protected override async Task<AuthenticationHeaderValue> GetAuthHeader()
        => new AuthenticationHeaderValue("Bearer", await GetAccessTokenAsync());

    private async Task<string> GetAccessTokenAsync()
    {
        if (!string.IsNullOrEmpty(_configuration.OAuthCode))
        {
            // A code is good for one exchange only.
            var code = _configuration.OAuthCode;
            _configuration.OAuthCode = null;
            return await RequestTokenAsync(OAuthGrantType.authorization_code, new JObject { ["code"] = code, ["redirect_uri"] = _oAuthApp.RedirectUri }, null);
        }

        JiraConnectionSecretDto secret;
        try
        {
            secret = await _connectionSecretService.GetAsync(_configuration.Id, _configuration.TMUserId);
        }
        catch (CustomNotFoundException e)
        {
            throw new HttpClientApiException(ErrorCodes.Validation_JiraCloudOAuth_User_Unauthorized, HttpStatusCode.Unauthorized, e);
        }

        var tokens = JObject.Parse(secret.Secret);
        if (secret.IsValid())
        {
            return (string)tokens["access_token"];
        }

        var refreshToken = (string)tokens["refresh_token"];
        return await RequestTokenAsync(OAuthGrantType.refresh_token, new JObject { ["refresh_token"] = refreshToken }, refreshToken);
    }

    /// <summary>
    /// Asks the OAuth server for tokens and stores its answer as the user's secret. A refused
    /// refresh token means the user has to authorize again.
    /// </summary>
    private async Task<string> RequestTokenAsync(OAuthGrantType grantType, JObject request, string refreshToken)
    {
        request["grant_type"] = grantType.ToString();
        request["client_id"] = _oAuthApp.ClientId;
        request["client_secret"] = _oAuthApp.ClientSecret;

        var client = _httpClientFactory.CreateClient(GetType().Name);
        var httpResponse = await ExecuteWithErrorHandling(() => client.PostAsync(Endpoints.ACCESS_TOKEN_URL, CreateStringContent(request)));
        if (!httpResponse.IsSuccessStatusCode)
        {
            var sessionExpired = grantType == OAuthGrantType.refresh_token && (int)httpResponse.StatusCode is >= 400 and < 500;
            throw new HttpClientApiException(
                sessionExpired ? ErrorCodes.Validation_JiraCloudOAuth_Session_Expired : ErrorCodes.ResponseError_JiraCloudOAuth_Unable_Get_BearerToken,
                HttpStatusCode.Unauthorized, await httpResponse.Content.ReadAsStringAsync());
        }

        var tokens = await DeserializeResponseAsync<JObject>(httpResponse);
        // A server that does not rotate refresh tokens answers without one: the old one stays.
        tokens["refresh_token"] ??= refreshToken;
        await _connectionSecretService.CreateOrUpdateAsync(new CreateOrUpdateJiraConnectionSecret
        {
            ConnectionId = _configuration.Id,
            TMUserId = _configuration.TMUserId,
            Secret = tokens.ToString(Formatting.None),
            ValidTill = DateTime.UtcNow.AddSeconds((double?)tokens["expires_in"] ?? 0),
        });

        return (string)tokens["access_token"];
    }
}
