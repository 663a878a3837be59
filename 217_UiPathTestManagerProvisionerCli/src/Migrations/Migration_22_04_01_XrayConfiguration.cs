/*
 * Fills in Xray settings when the app settings have none, setting only the cloud server URL. The
 * boolean result tells the runner whether anything changed.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManager.Provisioner.Cli.Migrations.Interfaces;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManager.Provisioner.Cli.Migrations
{
    public class Migration_22_04_01_XrayConfiguration : IAppSettingsMigration
    {
        private const string CloudServerUrl = "https://xray.cloud.getxray.app/api/v2/";

        public async Task<bool> MigrateAsync(AppSettings appSettings)
        {
            // Existing settings are left as they are, even if their URL differs. Running this
            // again does nothing and returns false.
            if (appSettings.XraySettings == null)
            {
                appSettings.XraySettings = new XrayConfiguration()
                {
                    CloudServerUrl = CloudServerUrl
                };
                Console.WriteLine("Migration_22_04_01_XrayConfiguration applied. OK.");
                return true;
            }
            else
            {
                Console.WriteLine("Migration_22_04_01_XrayConfiguration already applied. SKIPPED.");
                return false;
            }
        }
    }
}
