/*
 * Runs a fresh installation against an existing app settings file. It reads the file, applies the
 * initial configuration from the supplied data, runs the settings migrations, and writes the
 * result back to the same path. The file must already exist; otherwise an error code exception is
 * thrown before anything is read.
 */
using System.IO.Abstractions;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Migrations.Interfaces;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;

namespace UiPath.TestManager.Provisioner.Cli.Services;

public class InstallService : IInstallService
{
    private readonly IInitialConfigurationMigration _initialConfigurationMigration;
    private readonly IFileSystem _fileSystem;
    private readonly ITestManagerMigrationRunner _testManagerMigrationRunner;
    private readonly IAppSettingsService _appSettingsService;

    public InstallService(
        IInitialConfigurationMigration initialConfigurationMigration,
        IFileSystem fileSystem,
        ITestManagerMigrationRunner testManagerMigrationRunner,
        IAppSettingsService appSettingsService)
    {
        _initialConfigurationMigration = initialConfigurationMigration;
        _fileSystem = fileSystem;
        _testManagerMigrationRunner = testManagerMigrationRunner;
        _appSettingsService = appSettingsService;
    }

    public async Task Install(ConfigurationData configurationData, string appSettingsPath)
    {
        if (!_fileSystem.File.Exists(appSettingsPath))
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_PATH_NOT_FOUND);
        }
            
        var appSettings = _appSettingsService.ReadAppSettingsFromFile<AppSettings>(appSettingsPath);
        // Order matters: the initial configuration sets the URLs and registers identity resources
        // before the migration runner sees the settings. The file is written only after both steps
        // finish without throwing.
        await _initialConfigurationMigration.Migrate(appSettings, configurationData);
        await _testManagerMigrationRunner.RunMigrationsAsync(appSettings);
        _appSettingsService.WriteAppSettingsToFile(appSettings, appSettingsPath);
    }
}
