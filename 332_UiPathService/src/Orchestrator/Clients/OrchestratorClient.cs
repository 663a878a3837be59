using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Robot.Core;
using UiPath.Models.Service;
using UiPath.Service.Core.Orchestrator.Access;
using UiPath.Service.Orchestrator.Core;

namespace UiPath.Service.Orchestrator.Clients
{
    public static class OrchestratorClientExtensions
    {
        public static readonly MediaTypeWithQualityHeaderValue JsonMediaTypeHeader = new("application/json");

        /// <summary>
        /// The identity server that the server names in its discovery document; null where it names none
        /// (the server takes no client credentials).
        /// </summary>
        public static async Task<string> GetAuthorityFromOrchestratorUrl(this HttpClient httpClient, string serverUrl)
        {
            using var response = await httpClient.GetAsync(serverUrl.TrimEnd('/') + "/identity/.well-known/openid-configuration");
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
            response.EnsureSuccessStatusCode();
            return JObject.Parse(await response.Content.ReadAsStringAsync()).Value<string>("issuer");
        }
    }

    public static class OrchestratorClientFactory
    {
        /// <summary>
        /// Makes the client of the connection and reads the server's settings for this robot.
        /// </summary>
        public static async Task<IOrchestratorClient> GetClientAsync(HttpClient httpClient, ConnectionInfo connectionInfo,
            MachineAuthentication authentication, IEnvironment environment, CancellationToken ct)
        {
            var client = new OrchestratorClient(httpClient, connectionInfo.ServerUrl, authentication);
            await client.ReadSettingsAsync(ct);
            return client;
        }
    }

    /// <summary>
    /// The robot's calls to the server over HTTP, at the configured server address under api/robot, each
    /// request authorized as the machine.
    /// </summary>
    public sealed class OrchestratorClient : IOrchestratorClient
    {
        private readonly HttpClient _httpClient;
        private readonly string _baseUrl;
        private readonly MachineAuthentication _authentication;
        private OrchestratorSettings _settings;

        public OrchestratorClient(HttpClient httpClient, string serverUrl, MachineAuthentication authentication)
        {
            _httpClient = httpClient;
            _baseUrl = serverUrl.TrimEnd('/') + "/api/robot/";
            _authentication = authentication;
        }

        public IOrchestratorSettings Settings => _settings;
        public OrchestratorFeatures Features => _settings.Features;

        internal async Task ReadSettingsAsync(CancellationToken ct)
        {
            using var response = await SendAsync(HttpMethod.Get, "settings", null, ct);
            _settings = JsonConvert.DeserializeObject<OrchestratorSettings>(await response.Content.ReadAsStringAsync(ct));
        }

        public async Task ConnectAsync(CancellationToken ct) => (await SendAsync(HttpMethod.Post, "connect", null, ct)).Dispose();

        public async Task DisconnectAsync(CancellationToken ct) => (await SendAsync(HttpMethod.Post, "disconnect", null, ct)).Dispose();

        public async Task<bool> HeartbeatAsync(CancellationToken ct)
        {
            using var response = await SendAsync(HttpMethod.Post, "heartbeat", null, ct, HttpStatusCode.NotFound);
            return response.StatusCode != HttpStatusCode.NotFound;
        }

        public async Task SubmitLogsWithMachineToken(IEnumerable<string> logs, CancellationToken ct) =>
            (await SendAsync(HttpMethod.Post, "logs", Json(logs), ct)).Dispose();

        public async Task SubmitLogsWithRobotKey(IEnumerable<string> logs, Guid robotKey, CancellationToken ct) =>
            (await SendAsync(HttpMethod.Post, $"logs?robotKey={robotKey}", Json(logs), ct)).Dispose();

        public async Task<string> GetUserAuthenticationTokenAsync(Guid robotKey, CancellationToken ct = default)
        {
            using var response = await SendAsync(HttpMethod.Get, $"robots/{robotKey}/token", null, ct);
            return await response.Content.ReadAsStringAsync(ct);
        }

        public async Task<IReadOnlyCollection<UiPath.Models.PublishedProcess>> GetProcessesAsync(CancellationToken ct = default)
        {
            using var response = await SendAsync(HttpMethod.Get, "processes", null, ct);
            return JsonConvert.DeserializeObject<UiPath.Models.PublishedProcess[]>(await response.Content.ReadAsStringAsync(ct));
        }

        public async Task<string> GetAccessTokenAsync(string scope, CancellationToken ct = default)
        {
            using var response = await SendAsync(HttpMethod.Get, $"token?scope={Uri.EscapeDataString(scope ?? "")}", null, ct);
            return await response.Content.ReadAsStringAsync(ct);
        }

        public async Task UploadScreenshotsAsync(Stream zip, string robotIdentifier, Guid jobId, CancellationToken ct = default) =>
            (await SendAsync(HttpMethod.Post, $"jobs/{jobId}/screenshots?robot={Uri.EscapeDataString(robotIdentifier)}", new StreamContent(zip), ct)).Dispose();

        private static HttpContent Json(object value) =>
            new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");

        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, HttpContent content, CancellationToken ct, HttpStatusCode? accepted = null)
        {
            var request = new HttpRequestMessage(method, _baseUrl + path) { Content = content };
            await _authentication.Authorize(request, ct);
            var response = await _httpClient.SendAsync(request, ct);
            if (response.StatusCode != accepted)
            {
                response.EnsureSuccessStatusCode();
            }
            return response;
        }
    }
}
