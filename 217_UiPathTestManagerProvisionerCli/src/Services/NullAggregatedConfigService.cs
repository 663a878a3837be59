/*
 * Supplies the orchestrator settings from options wherever aggregated configuration is requested.
 * Multitenancy is always reported as off, and authentication method updates are ignored.
 */
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Services;

namespace UiPath.TestManager.Provisioner.Cli.Services;

public class NullAggregatedConfigService : IAggregatedConfigService
{
    private readonly OrchestratorConfiguration _orchestratorConfig;
        
    public NullAggregatedConfigService(IOptions<OrchestratorConfiguration> orchestratorConfig)
    {
        // A null options object or a null Value throws here, so the properties below never return
        // a missing configuration.
        _orchestratorConfig = orchestratorConfig?.Value ?? throw new ArgumentNullException(nameof(orchestratorConfig));
    }
        
    public AuthenticationMethod OrchestratorAuthenticationMethod => _orchestratorConfig.AuthenticationMethod;
    public OrchestratorConfiguration OrchestratorConfig => _orchestratorConfig;

    public bool IsMultitenancyEnabled() => false;

    public void UpdateAuthenticationMethod(bool s2SEnabled) { }
}
