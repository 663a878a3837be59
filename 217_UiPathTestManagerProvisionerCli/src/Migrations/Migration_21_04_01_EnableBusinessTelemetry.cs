/*
 * Turns on telemetry, including business telemetry, with the AppInsightsKey constant, but only
 * when the settings have no telemetry section at all. Any existing section, even one with
 * telemetry disabled, is left as it is, and the migration returns false.
 */
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Migrations.Interfaces;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManager.Provisioner.Cli.Migrations
{
    public class Migration_21_04_01_EnableBusinessTelemetry : IAppSettingsMigration
    {
        public const string AppInsightsKey = "<app-insights-instrumentation-key>";

        public Migration_21_04_01_EnableBusinessTelemetry()
        {
        }
        
        public async Task<bool> MigrateAsync(AppSettings appSettings)
        {
            if (appSettings.TelemetrySettings == null)
            {
                appSettings.TelemetrySettings = new TmhTelemetryConfiguration
                {
                    Enabled = true,
                    BusinessTelemetryEnabled = true,
                    Key = AppInsightsKey
                };

                // The logged name differs from the class name, so searches of the console output
                // for this migration must use the text written here.
                Console.WriteLine("Migration_21_04_01_EnableTelemetry applied. OK.");
                return true;
            }
            else
            {
                Console.WriteLine("Migration_21_04_01_EnableTelemetry already applied. SKIPPED.");
                return false;
            }
        }
    }
}
