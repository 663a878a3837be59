using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;
using UiPath.TestManagementHub.XRay.Connector.Services;
using UiPath.TestManagementHub.XRay.Connector.XRayApi.Serialization.Get;
using UiPath.TestManagementHub.XRay.Connector.XRayApi.Serialization.Post;

namespace UiPath.TestManagementHub.XRay.Connector.XRayApi
{
    /// <summary>
    /// Xray's REST API. Xray on a Jira server answers at the connection's server URL, with basic
    /// authentication from the stored username and password; Xray Cloud answers at the configured
    /// cloud URL (XrayConfiguration.CloudServerUrl), with a token got for the connection's client id
    /// and secret.
    /// </summary>
    public class XRayApiClient : IXRayApiClient
    {
        private const string ServerApi = "rest/raven/1.0/";

        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IOptions<XrayConfiguration> _xrayConfiguration;
        private readonly IXRayConnectionService _connectionService;
        private readonly IDataProtectionService _dataProtectionService;

        public XRayApiClient(IHttpClientFactory httpClientFactory, IOptions<XrayConfiguration> xrayConfiguration, IXRayConnectionService connectionService, IDataProtectionService dataProtectionService)
        {
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
            _xrayConfiguration = xrayConfiguration ?? throw new ArgumentNullException(nameof(xrayConfiguration));
            _connectionService = connectionService ?? throw new ArgumentNullException(nameof(connectionService));
            _dataProtectionService = dataProtectionService ?? throw new ArgumentNullException(nameof(dataProtectionService));
        }

        public async Task<TestExecIssue> ImportExecutionResultsAsync(Guid connectionId, ImportExecutionResults executionResults)
        {
            var connection = await _connectionService.GetByIdAsync(connectionId)
                ?? throw new CustomNotFoundException(ErrorCodes.NotFound_ConnectorConnection, new KeyValuePair<string, object>("id", connectionId));
            var cloud = IsCloud(connection);

            executionResults.Info.Project ??= connection.ProjectKey;
            foreach (var test in executionResults.Tests)
            {
                test.Status = test.Result switch
                {
                    Result.Passed => cloud ? "PASSED" : "PASS",
                    Result.Failed => cloud ? "FAILED" : "FAIL",
                    _ => "TODO"
                };
            }

            using var client = await CreateClientAsync(connection);
            var body = new StringContent(JsonConvert.SerializeObject(executionResults), Encoding.UTF8, "application/json");
            var response = await SendAsync(client, new HttpRequestMessage(HttpMethod.Post, (cloud ? string.Empty : ServerApi) + "import/execution") { Content = body });

            // The server wraps the issue in testExecIssue; the cloud returns the issue itself.
            var json = JObject.Parse(await response.Content.ReadAsStringAsync());
            return (cloud ? json : json["testExecIssue"]).ToObject<TestExecIssue>();
        }

        public async Task ValidateConnectionAsync(XRayConnectionDto xRayConnectionDto)
        {
            // The cloud's check is the token request itself.
            using var client = await CreateClientAsync(xRayConnectionDto);
            if (!IsCloud(xRayConnectionDto))
            {
                await SendAsync(client, new HttpRequestMessage(HttpMethod.Get, ServerApi + "api/settings/teststatuses"));
            }
        }

        private static bool IsCloud(XRayConnectionDto connection) => connection.Type == ConnectorType.XrayCloud;

        private async Task<HttpClient> CreateClientAsync(XRayConnectionDto connection)
        {
            var client = _httpClientFactory.CreateClient(nameof(XRayApiClient));
            var baseUrl = IsCloud(connection) ? _xrayConfiguration.Value.CloudServerUrl : connection.ServerUrl;
            if (!Uri.TryCreate(baseUrl?.EndsWith('/') == true ? baseUrl : baseUrl + "/", UriKind.Absolute, out var baseAddress))
            {
                client.Dispose();
                throw new HttpClientApiException(ErrorCodes.Validation_ServerUrl_Malformed, HttpStatusCode.PreconditionFailed);
            }
            client.BaseAddress = baseAddress;

            if (IsCloud(connection))
            {
                var secret = await _dataProtectionService.UnprotectAsync(connection.ClientSecret);
                var credentials = JsonConvert.SerializeObject(new { client_id = connection.ClientId, client_secret = secret });
                var request = new HttpRequestMessage(HttpMethod.Post, "authenticate") { Content = new StringContent(credentials, Encoding.UTF8, "application/json") };
                var response = await SendAsync(client, request, ErrorCodes.Validation_XRayConnector_Client_Id_Or_Secret_Incorrect);
                var token = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(XRayConnectorConstants.BearerAuthScheme, token);
            }
            else
            {
                var password = await _dataProtectionService.UnprotectLegacyAsync(XRayConnectorConstants.EncryptionPurpose, connection.Password, connection.EncryptionType == EncryptionType.Legacy);
                var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(connection.Username + ":" + password));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(XRayConnectorConstants.BasicAuthScheme, credentials);
            }

            return client;
        }

        /// <summary>
        /// A server that can't be reached, and any answer but success, become HttpClientApiException.
        /// </summary>
        private static async Task<HttpResponseMessage> SendAsync(HttpClient client, HttpRequestMessage request, string failureMessage = null)
        {
            HttpResponseMessage response;
            try
            {
                response = await client.SendAsync(request);
            }
            catch (Exception ex) when (ex is HttpRequestException or OperationCanceledException)
            {
                throw new HttpClientApiException(ErrorCodes.Validation_XRayConnector_Connection_Not_Reachable, HttpStatusCode.ServiceUnavailable, ex.Message);
            }

            if (!response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                throw new HttpClientApiException(failureMessage ?? $"{(int)response.StatusCode} {response.ReasonPhrase}: {content}", response.StatusCode, content);
            }

            return response;
        }
    }
}
