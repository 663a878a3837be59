/*
 * Holds the installation data settings in memory and hands them out through Get. Until
 * InitializeAsync finishes, Get returns a default-constructed InstallationDataSettings. Once it
 * finishes, Get returns whatever ISettingService loaded, so callers must await initialization
 * before relying on the values.
 */
namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Settings;

public class InstallationDataSettingsProvider : IInstallationDataSettingsProvider
{
    private readonly IServiceProvider _serviceProvider;
    private InstallationDataSettings installationData = new InstallationDataSettings();

    public InstallationDataSettingsProvider(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }
    public InstallationDataSettings Get()
    {
        return installationData;
    }

    /// <summary>
    /// ISettingService is resolved from the service provider each time this runs, not in the
    /// constructor, and the loaded object replaces the cached field.
    /// </summary>
    public async Task InitializeAsync()
    {
        installationData = await _serviceProvider
            .GetRequiredService<ISettingService>()
            .GetAsync<InstallationDataSettings>();
    }

}
