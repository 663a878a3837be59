namespace UiPath.TestManagementHub.Common.Services;

using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.FeatureFlags;

/// <summary>
/// The settings as the program uses them: the orchestrator's, with the authentication method that
/// the orchestrator probe found where the settings say Auto, and multitenancy, which the cloud
/// always has and an installation has once its feature flag is on.
/// </summary>
public class AggregatedConfigService : IAggregatedConfigService
{
    private readonly IOptions<OrchestratorConfiguration> _orchestratorConfiguration;
    private readonly IOptions<PlatformConfiguration> _platformConfiguration;
    private readonly IFeatureFlagService _featureFlagService;
    private AuthenticationMethod? _probedAuthenticationMethod;

    public AggregatedConfigService(
        IOptions<OrchestratorConfiguration> orchestratorConfiguration,
        IOptions<PlatformConfiguration> platformConfiguration,
        IFeatureFlagService featureFlagService)
    {
        _orchestratorConfiguration = orchestratorConfiguration;
        _platformConfiguration = platformConfiguration;
        _featureFlagService = featureFlagService;
    }

    public AuthenticationMethod OrchestratorAuthenticationMethod => _probedAuthenticationMethod ?? OrchestratorConfig.AuthenticationMethod;

    public OrchestratorConfiguration OrchestratorConfig => _orchestratorConfiguration.Value;

    public bool IsMultitenancyEnabled() => _platformConfiguration.Value.CloudEnabled || _featureFlagService.IsEnabled(Feature.MultiTenancy);

    public void UpdateAuthenticationMethod(bool s2SEnabled) =>
        _probedAuthenticationMethod = s2SEnabled ? AuthenticationMethod.ClientCredentialsFlow : AuthenticationMethod.UsernamePasswordFlow;
}
