/*
 * Runs once when the host starts, as a hosted background service, to settle how Orchestrator is
 * authenticated. It opens a DI scope and reads the Orchestrator options. Only when the configured
 * method is Auto does it ask the shared Orchestrator service whether S2S is enabled, and it then
 * pushes that answer into the aggregated configuration service. ExecuteAsync returns after this
 * single probe and does not repeat it.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;

namespace UiPath.TestManagementHub.Orchestrator.BackgroundServices
{
    public class OrchestratorProbeService : BackgroundService
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ILogger<OrchestratorProbeService> _logger;

        public OrchestratorProbeService(ILogger<OrchestratorProbeService> logger, IServiceScopeFactory serviceScopeFactory)
        {
            _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        protected override async Task ExecuteAsync(CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
            {
                return;
            }
            _logger.LogTrace($"Service {nameof(OrchestratorProbeService)} is probing Orchestrator");
            // Scoped services are resolved from this scope and disposed together when the method
            // returns.
            using var scope = _serviceScopeFactory.CreateScope();
            var orchestratorConfig = scope.ServiceProvider.GetRequiredService<IOptions<OrchestratorConfiguration>>()?.Value;
            if (orchestratorConfig == null)
            {
                throw new ArgumentNullException("OrchestratorConfiguration");
            }

            // For any other method the configured value stands, and no Orchestrator call is made.
            if (orchestratorConfig.AuthenticationMethod == AuthenticationMethod.Auto)
            {
                var orchestratorSharedService = scope.ServiceProvider.GetRequiredService<IOrchestratorSharedService>()
                    ?? throw new ArgumentNullException("IOrchestratorSharedService");
                var aggregatedConfigService = scope.ServiceProvider.GetRequiredService<IServiceProxy<IAggregatedConfigService>>()?.Service
                    ?? throw new ArgumentNullException("IAggregatedConfigService");

                // The boolean result decides the authentication method recorded below. An
                // exception here propagates out of ExecuteAsync, and the update is skipped.
                var s2SEnabled = await orchestratorSharedService.IsS2SEnabledAsync();

                aggregatedConfigService.UpdateAuthenticationMethod(s2SEnabled);
            }
        }
    }
}
