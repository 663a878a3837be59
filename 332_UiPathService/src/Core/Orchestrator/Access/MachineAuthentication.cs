using System.Net.Http.Headers;
using UiPath.Oidc.ClientCredentials;

namespace UiPath.Service.Core.Orchestrator.Access
{
    /// <summary>
    /// How the robot's requests to the server prove the machine: a bearer token for the scope where a
    /// credentials service gives one, else the machine key; the installation id goes with each.
    /// </summary>
    public sealed class MachineAuthentication
    {
        public const string MachineKeyHeader = "X-Machine-Key";
        public const string InstallationIdHeader = "X-Installation-Id";

        private readonly IClientCredentialsService _clientCredentialsService;
        private readonly string _scope;

        public MachineAuthentication(string machineKey, IClientCredentialsService clientCredentialsService, string scope, string installationId)
        {
            MachineKey = machineKey;
            _clientCredentialsService = clientCredentialsService;
            _scope = scope;
            InstallationId = installationId;
        }

        public string MachineKey { get; }
        public string InstallationId { get; }

        public async Task Authorize(HttpRequestMessage request, CancellationToken ct)
        {
            if (_clientCredentialsService != null)
            {
                var token = await _clientCredentialsService.GetAccessToken(_scope, ct);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.Value);
            }
            else
            {
                request.Headers.Add(MachineKeyHeader, MachineKey);
            }
            if (InstallationId != null)
            {
                request.Headers.Add(InstallationIdHeader, InstallationId);
            }
        }
    }

    /// <summary>
    /// A machine access token issued beforehand (MACHINE_ACCESS_TOKEN): the same token for every scope.
    /// </summary>
    public sealed class PreIsssuedMachineTokenService : IClientCredentialsService
    {
        private readonly string _token;

        public PreIsssuedMachineTokenService(string token) => _token = token;

        public Task<AccessToken> GetAccessToken(string scope, CancellationToken ct = default) =>
            Task.FromResult(new AccessToken(_token, DateTime.MaxValue));
    }
}
