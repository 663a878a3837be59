/*
 * Applies the first-time configuration to an in-memory AppSettings object during installation. It
 * checks that the identity, orchestrator and test manager URLs are absolute, well-formed URIs,
 * makes sure the application data directory exists, and registers an API resource and two
 * interactive clients with the identity server. It then copies the URLs into the settings. Migrate
 * only changes the object it is given, so the caller must read and write the settings file.
 * Validation runs first, so a bad URL throws before any directory is created or any remote call is
 * made.
 */
using System.IO.Abstractions;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Migrations.Interfaces;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManager.Provisioner.Cli.Migrations;

public class InitialConfigurationMigration : IInitialConfigurationMigration
{
    private readonly IIdentityServerApi _identityServerApi;
    private readonly IFileSystem _fileSystem;

    public InitialConfigurationMigration(IIdentityServerApi identityServerApi, IFileSystem fileSystem)
    {
        _identityServerApi = identityServerApi;
        _fileSystem = fileSystem;
    }

    public async Task Migrate(AppSettings appSettings, ConfigurationData configurationData)
    {
        ValidateInputArguments(configurationData.IdentityUrl, configurationData.OrchestratorUrl, configurationData.TestManagerUrl);

        if (!_fileSystem.Directory.Exists(ApplicationSettings.ApplicationDataPath))
        {
            _fileSystem.Directory.CreateDirectory(ApplicationSettings.ApplicationDataPath);
        }

        appSettings.Basic.FrontendUrl = configurationData.TestManagerUrl;
        // The three registrations run one after another with the same identity URL and
        // installation token. If one throws, the later ones and the Authority and Orchestrator
        // assignments below are skipped, even though FrontendUrl has already been set on the
        // object.
        await _identityServerApi.RegisterApiResourceAsync(configurationData.IdentityUrl, configurationData.IdentityInstallationToken);
        await _identityServerApi.RegisterOrUpdateSapSolmanInteractiveClientAsync(configurationData.IdentityUrl, configurationData.IdentityInstallationToken);
        await _identityServerApi.RegisterOrUpdateSapSolmanLegacyInteractiveClientAsync(configurationData.IdentityUrl, configurationData.IdentityInstallationToken);

        appSettings.IdentityServer.Authority = configurationData.IdentityUrl;
        appSettings.Orchestrator.Url = configurationData.OrchestratorUrl;
        appSettings.Orchestrator.AuthenticationMethod = AuthenticationMethod.Active;
    }

    private void ValidateInputArguments(string identityUrl, string orchestratorUrl, string testManagerUrl)
    {
        if (!Uri.IsWellFormedUriString(identityUrl, UriKind.Absolute))
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_IDENTITY_URL_NOT_VALID);
        }

        if (!Uri.IsWellFormedUriString(orchestratorUrl, UriKind.Absolute))
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_ORCHESTRATOR_URL_NOT_VALID);
        }
            
        if (!Uri.IsWellFormedUriString(testManagerUrl, UriKind.Absolute))
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_TEST_MANAGER_URL_NOT_VALID);
        }
    }
}
