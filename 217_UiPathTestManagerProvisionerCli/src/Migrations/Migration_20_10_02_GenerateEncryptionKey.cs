/*
 * Generates a data encryption key through the data protector and stores it in the security
 * settings, creating the security section when it is missing. A null or empty key counts as
 * absent, so an existing key is never replaced. The return value tells the caller whether anything
 * changed.
 */
using System.IO.Abstractions;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Migrations.Interfaces;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Security.DataProtection;

namespace UiPath.TestManager.Provisioner.Cli.Migrations
{
    public class Migration_20_10_02_GenerateEncryptionKey : IAppSettingsMigration
    {
        private readonly IDataProtector _dataProtector;

        public Migration_20_10_02_GenerateEncryptionKey(IDataProtector dataProtector)
        {
            _dataProtector = dataProtector;
        }

        public async Task<bool> MigrateAsync(AppSettings appSettings)
        {
            if (string.IsNullOrEmpty(appSettings.Security?.DataEncryptionKey))
            {
                // The ??= operator creates the section only when it is null, so other security
                // values already present are kept.
                appSettings.Security ??= new SecurityConfiguration();
                appSettings.Security.DataEncryptionKey = _dataProtector.GetRandomEncryptionKey();

                Console.WriteLine($"{nameof(Migration_20_10_02_GenerateEncryptionKey)} applied. OK.");
                return true;
            }

            Console.WriteLine($"{nameof(Migration_20_10_02_GenerateEncryptionKey)} already applied. SKIPPED.");
            return false;
        }
    }
}
