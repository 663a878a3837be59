/*
 * Brings an existing app settings file up to the latest configuration by running the settings
 * migrations on it with the given connection string parameters. The file must exist, or an error
 * code exception is thrown before anything else happens.
 */
using System.IO.Abstractions;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Migrations.Interfaces;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;

namespace UiPath.TestManager.Provisioner.Cli.Services;

public class UpdateService : IUpdateService
{
    private readonly IFileSystem _fileSystem;
    private readonly IAppSettingsService _appSettingsService;
    private readonly ITestManagerMigrationRunner _testManagerMigrationRunner;
    private readonly IAppSettingsEncryptionService _appSettingsEncryptionService;

    public UpdateService(
        IFileSystem fileSystem,
        IAppSettingsService appSettingsService,
        ITestManagerMigrationRunner testManagerMigrationRunner,
        IAppSettingsEncryptionService appSettingsEncryptionService)
    {
        _fileSystem = fileSystem;
        _appSettingsService = appSettingsService;
        _testManagerMigrationRunner = testManagerMigrationRunner;
        _appSettingsEncryptionService = appSettingsEncryptionService;
    }

    public async Task UpdateToLatest(string appSettingsPath, ConnectionStringParameters parameters)
    {
        if (!_fileSystem.File.Exists(appSettingsPath))
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_APP_SETTINGS_PATH_NOT_FOUND);
        }
            
        // The settings service receives the migration run as a callback that takes the settings
        // object. On each call, the runner is configured with the connection parameters before it
        // runs.
        await _appSettingsService.ApplyChangesAsync(appSettingsPath, appSettings => 
            _testManagerMigrationRunner.WithConnectionStringParameters(parameters).RunMigrationsAsync(appSettings));
    }
}
