/*
 * Provisions the identity-server resources Test Manager needs and records the resulting
 * credentials and Orchestrator authentication mode in appsettings. EnableAsync validates the
 * parameters, then passes EnableFeatureAsync as a callback to ApplyChangesAsync, which supplies
 * the loaded settings. The callback returns whether it changed them. EnableFeatureAsync registers
 * the API resource and interactive clients with the installation token, fills in Orchestrator S2S
 * credentials when they are missing, and probes Orchestrator to choose the authentication method.
 * Disabling is not supported and only prints a message.
 */
using System;
using System.IO.Abstractions;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Parameters;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Orchestrator.Api;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManager.Provisioner.Cli.Services;

public class IdentityResources_21_4_FeatureService : IFeatureService<IdentityResources_21_4_FeatureCommandParameters>
{
    private readonly IFileSystem _fileSystem;
    private readonly IIdentityServerApi _identityServerApi;
    private readonly IAppSettingsService _appSettingsService;
    private readonly IHttpClientFactory _clientFactory;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IPlatformCache _cache;

    public IdentityResources_21_4_FeatureService(IFileSystem fileSystem, IAppSettingsService appSettingsService,
        IIdentityServerApi identityServerApi, IHttpClientFactory clientFactory, IOperationContextAccessor operationContextAccessor, 
        IPlatformCache cache)
    {
        _fileSystem = fileSystem;
        _appSettingsService = appSettingsService;
        _identityServerApi = identityServerApi;
        _clientFactory = clientFactory;
        _operationContextAccessor = operationContextAccessor;
        // Only the cache is null-checked: a missing cache fails construction, while the other
        // dependencies are stored as given.
        _cache = cache ?? throw new ArgumentNullException(nameof(IPlatformCache));
    }

    public async Task<int> EnableAsync(IdentityResources_21_4_FeatureCommandParameters parameters)
    {
        parameters.Validate(_fileSystem);

        await _appSettingsService.ApplyChangesAsync(parameters.AppSettingsPath, async appSettings => 
            await EnableFeatureAsync(appSettings, parameters));

        // Returns 0 whenever no exception is thrown, as DisableAsync also does after its message.
        return 0;
    }

    public async Task<int> DisableAsync(IdentityResources_21_4_FeatureCommandParameters parameters)
    {
        Console.WriteLine("This feature cannot be disabled.");

        return 0;
    }

    private async Task<bool> EnableFeatureAsync(AppSettings appSettings, IdentityResources_21_4_FeatureCommandParameters parameters)
    {
        await _identityServerApi.RegisterApiResourceAsync(appSettings.IdentityServer.Authority, parameters.IdentityInstallationToken);

        // Returns the client id and secret that identity holds, which are compared below with the
        // stored ones.
        var (clientIdFromIdentity, secretFromIdentity) = await _identityServerApi.RegisterOrUpdateInteractiveClientAsync(
            appSettings.IdentityServer.Authority, parameters.IdentityInstallationToken, appSettings.Basic.FrontendUrl);

        var appSettingsModified = await ProvisionTestManagerS2SClientAsync(appSettings, parameters);
        // Non-short-circuit |= ensures the authentication probe still runs when the S2S client was
        // just provisioned.
        appSettingsModified |= await UpdateOrchestratorAuthenticationModeAsync(appSettings);
        var clientIdIsDifferent = !string.Equals(appSettings.IdentityServer.IdentityServerClientId, clientIdFromIdentity, StringComparison.InvariantCulture);
        var clientSecretIsDifferent = !string.Equals(appSettings.IdentityServer.IdentityServerClientSecret, secretFromIdentity, StringComparison.InvariantCulture);
        // Assignment is right-associative, so clientIdIsDifferent first absorbs
        // clientSecretIsDifferent. For example, the same id with a new secret makes both flags
        // true, so the id is reassigned to the same value and the settings are marked modified.
        appSettingsModified |= clientIdIsDifferent |= clientSecretIsDifferent;
        appSettings.IdentityServer.IdentityServerClientId = clientIdIsDifferent ? clientIdFromIdentity : appSettings.IdentityServer.IdentityServerClientId;
        appSettings.IdentityServer.IdentityServerClientSecret = clientSecretIsDifferent ? secretFromIdentity : appSettings.IdentityServer.IdentityServerClientSecret;
        
        // The two SAP Solman registrations do not touch appSettings, so they never affect the
        // returned flag.
        await _identityServerApi.RegisterOrUpdateSapSolmanInteractiveClientAsync(appSettings.IdentityServer.Authority,
            parameters.IdentityInstallationToken);

        await _identityServerApi.RegisterOrUpdateSapSolmanLegacyInteractiveClientAsync(appSettings.IdentityServer.Authority,
            parameters.IdentityInstallationToken);

        return appSettingsModified;
    }

    private async Task<bool> ProvisionTestManagerS2SClientAsync(AppSettings appSettings,
        IdentityResources_21_4_FeatureCommandParameters parameters,
        string s2sClientSecret = null)
    {
        // Registers only when either Orchestrator credential is null or empty; with both present
        // nothing is registered and false is returned. s2sClientSecret stays null on the only call
        // shown.
        if (string.IsNullOrEmpty(appSettings.Orchestrator.ClientId) ||
            string.IsNullOrEmpty(appSettings.Orchestrator.ClientSecret))
        {
            var (orchestratorClientId, orchestratorClientSecret) =
                await _identityServerApi.RegisterOrUpdateTestManagerS2SClientAsync(
                    appSettings.IdentityServer.Authority, parameters.IdentityInstallationToken, s2sClientSecret);


            appSettings.Orchestrator.ClientId = orchestratorClientId;
            appSettings.Orchestrator.ClientSecret = orchestratorClientSecret;
            
            return true;
        }

        return false;
    }

    private async Task<bool> UpdateOrchestratorAuthenticationModeAsync(AppSettings appSettings)
    {
        // Settings already on S2S are left alone without contacting Orchestrator.
        if (appSettings.Orchestrator.AuthenticationMethod == AuthenticationMethod.S2S)
        {
            return false;
        }

        var oldAuthenticationMethod = appSettings.Orchestrator.AuthenticationMethod;

        var orchestratorOptions = Options.Create(appSettings.Orchestrator);
        var identityServerOptions = Options.Create(appSettings.IdentityServer);
        // A null Platform section is replaced by a default PlatformConfiguration so the client can
        // still be built.
        var platformOptions = Options.Create(appSettings.Platform ?? new PlatformConfiguration());
        // The client is built by hand from the in-memory settings, with a null logger and a
        // FeatureFlagService that reports only MultiTenancy as enabled.
        var aggregatedConfigService = new ServiceProxy<IAggregatedConfigService>(new NullAggregatedConfigService(orchestratorOptions));
        var client = new OrchestratorRestService(new NullLogger<OrchestratorRestService>(),
            _clientFactory,
            aggregatedConfigService,
            identityServerOptions,
            platformOptions,
            _operationContextAccessor, 
            new FeatureFlagService(),
            _cache
        );

        // Any non-S2S method is replaced by the probe result: S2S if Orchestrator reports it
        // enabled, otherwise NoAuthentication. For example, a stored NoAuthentication with a
        // negative probe stays the same and returns false.
        appSettings.Orchestrator.AuthenticationMethod = await client.IsS2SEnabledAsync() ? AuthenticationMethod.S2S : AuthenticationMethod.NoAuthentication;

        return oldAuthenticationMethod != appSettings.Orchestrator.AuthenticationMethod;
    }
}
