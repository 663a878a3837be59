using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using IdentityModel.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Orchestrator.Api
{
    /// <summary>
    /// Client of the Orchestrator REST API on the "OrchestratorClient" HTTP client: the base address
    /// and the S2S probe here, the API calls in OrchestratorRestService.Calls.cs.
    /// </summary>
    public partial class OrchestratorRestService : IOrchestratorRestService
    {
        public const string HttpClientName = "OrchestratorClient";
        private const string S2STokenServiceName = "OrchestratorS2S";

        private readonly ILogger<OrchestratorRestService> _logger;
        private readonly IHttpClientFactory _clientFactory;
        private readonly IServiceProxy<IAggregatedConfigService> _aggregatedConfigService;
        private readonly IdentityServerConfiguration _identityServerConfig;
        private readonly PlatformConfiguration _platformConfig;
        private readonly IOperationContextAccessor _operationContextAccessor;
        private readonly IFeatureFlagService _featureFlagService;
        private readonly IPlatformCache _cache;

        public OrchestratorRestService(ILogger<OrchestratorRestService> logger, IHttpClientFactory clientFactory,
            IServiceProxy<IAggregatedConfigService> aggregatedConfigService, IOptions<IdentityServerConfiguration> identityServerOptions,
            IOptions<PlatformConfiguration> platformOptions, IOperationContextAccessor operationContextAccessor,
            IFeatureFlagService featureFlagService, IPlatformCache cache)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _clientFactory = clientFactory ?? throw new ArgumentNullException(nameof(clientFactory));
            _aggregatedConfigService = aggregatedConfigService ?? throw new ArgumentNullException(nameof(aggregatedConfigService));
            _identityServerConfig = identityServerOptions?.Value ?? throw new ArgumentNullException(nameof(identityServerOptions));
            _platformConfig = platformOptions?.Value ?? new PlatformConfiguration();
            _operationContextAccessor = operationContextAccessor;
            _featureFlagService = featureFlagService;
            _cache = cache ?? throw new ArgumentNullException(nameof(cache));
        }

        private OrchestratorConfiguration OrchestratorConfig => _aggregatedConfigService.Service.OrchestratorConfig;

        public Uri GetBaseUrl() => new Uri(OrchestratorConfig.Url.TrimEnd('/') + "/");

        /// <summary>
        /// S2S is on when the identity server issues a client-credentials token to the configured
        /// Orchestrator client and Orchestrator accepts it on its folders feed. A refused token, an
        /// unreachable server or any other answer gives false.
        /// </summary>
        public async Task<bool> IsS2SEnabledAsync()
        {
            var config = OrchestratorConfig;
            if (string.IsNullOrEmpty(config.ClientId) || string.IsNullOrEmpty(config.ClientSecret))
            {
                return false;
            }

            var token = await _cache.GetTokenForServiceAsync(S2STokenServiceName, RequestS2STokenAsync);
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }

            try
            {
                var client = _clientFactory.CreateClient(HttpClientName);
                using var request = new HttpRequestMessage(HttpMethod.Get, new Uri(GetBaseUrl(), "odata/Folders?$top=1"));
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                using var response = await client.SendAsync(request, _operationContextAccessor?.CancellationToken ?? default);
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or UriFormatException)
            {
                _logger.LogWarning(ex, "Orchestrator S2S probe failed.");
                return false;
            }
        }

        private async Task<(string token, DateTime expires)> RequestS2STokenAsync()
        {
            var client = _clientFactory.CreateClient(HttpClientName);
            var config = OrchestratorConfig;
            var response = await client.RequestClientCredentialsTokenAsync(new ClientCredentialsTokenRequest
            {
                Address = _identityServerConfig.Authority.TrimEnd('/') + "/connect/token",
                ClientId = config.ClientId,
                ClientSecret = config.ClientSecret,
                Scope = string.Join(" ", OAuthScopes.BaseScopes)
            });

            if (response.IsError || string.IsNullOrWhiteSpace(response.AccessToken))
            {
                _logger.LogWarning("No S2S token for the Orchestrator client: {Error}", response.Error);
                return (null, DateTime.MinValue);
            }

            return (response.AccessToken, DateTime.UtcNow.AddSeconds(response.ExpiresIn));
        }
    }
}
