/*
 * Copies shell resources from legacy paths to current ones: the settings file first, then the
 * usage history file and the plugins folder. The settings file acts as a gate, so if its
 * MigrateFile call returns false, the other two are skipped.
 */
using System;
using System.IO.Abstractions;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Migration;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Migration;

namespace UiPath.Studio.Shell.Migration;

public class ShellMigrationService : MigrationService
{
    private readonly ILegacyPathConstants _legacyPathConstants;
    private readonly IPathConstants _pathConstants;
    private readonly IFileSystem _fileSystem;
        

    public ShellMigrationService(ILegacyPathConstants legacyPathConstants,
        IPathConstants pathConstants,
        IFileSystem fileSystem)
        : base(fileSystem)
    {
        _legacyPathConstants = legacyPathConstants;
        _pathConstants = pathConstants;
        _fileSystem = fileSystem;
    }

    public override void Migrate()
    {
        TryMigrateResources();
    }

    private void TryMigrateResources()
    {
        try
        {
            if (!MigrateFile(_legacyPathConstants.SettingsFilePath, _pathConstants.SettingsFilePath))
            {
                return;
            }

            MigrateFile(_legacyPathConstants.UsageHistoryFilePath, _pathConstants.UsageHistoryFilePath);
            MigrateDirectory(_legacyPathConstants.PluginsFolder, _pathConstants.PluginsFolder);
        }
        catch (Exception e)
        {
            // An exception at any step stops the remaining steps and is only traced, so Migrate
            // does not throw from here.
            e.Trace($"Failed to migrate resource: {e}");
        }
    }
}
