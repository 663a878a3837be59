/*
 * Fills in a default storage location when the settings have none: it creates the directory at
 * ApplicationSettings.StoragePath and records that path. A location that is already non-empty is
 * left untouched, and the migration logs SKIPPED and returns false.
 */
using System.IO.Abstractions;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Migrations.Interfaces;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManager.Provisioner.Cli.Migrations
{
    public class Migration_20_10_01_AddStorageConfig : IAppSettingsMigration
    {
        private readonly IFileSystem _fileSystem;

        public Migration_20_10_01_AddStorageConfig(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public async Task<bool> MigrateAsync(AppSettings appSettings)
        {
            if (string.IsNullOrEmpty(appSettings.Storage?.Location))
            {
                if (appSettings.Storage == null)
                {
                    appSettings.Storage = new StorageConfiguration();
                }
                var storagePath = ApplicationSettings.StoragePath;
                // CreateDirectory does not fail when the folder already exists, so a missing
                // setting with an existing folder still succeeds. The directory is created before
                // the path is recorded.
                _fileSystem.Directory.CreateDirectory(storagePath);
                appSettings.Storage.Location = storagePath;

                Console.WriteLine($"{nameof(Migration_20_10_01_AddStorageConfig)} applied. OK.");
                
                return true;
            }
            else
            {
                Console.WriteLine($"{nameof(Migration_20_10_01_AddStorageConfig)} already applied. SKIPPED.");
                
                return false;
            }
        }
    }
}
