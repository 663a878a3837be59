/*
 * Fills DatabaseSettings from ISettingsProvider when the options system builds them. One value
 * comes from a provider extension method, and the rest come from keyed boolean lookups with fixed
 * defaults.
 */
using Abp.Dependency;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Services.Configuration;
using UiPath.Orchestrator.Core.Settings;

namespace UiPath.Orchestrator.Core
{
    public class ConfigureDatabaseSettings : IConfigureOptions<DatabaseSettings>
    {
        private readonly ISettingsProvider _settingsProvider;

        public ConfigureDatabaseSettings(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public void Configure(DatabaseSettings options)
        {
            options.EnableAutomaticMigrations = _settingsProvider.EnableAutomaticMigrations();
            // Either its own key or Database.EnableAutomaticMigrations set to true turns this on.
            // Both default to false, so with neither key present the database is not installed.
            // The test automation flag below follows the same rule.
            options.InstallAnalyticsDatabase = _settingsProvider.GetBool("Database.InstallInsightsDatabase", false)
                                               || _settingsProvider.GetBool("Database.EnableAutomaticMigrations", false);
            options.InstallTestAutomationDatabase = _settingsProvider.GetBool("Database.InstallTestAutomationDatabase", false)
                                              || _settingsProvider.GetBool("Database.EnableAutomaticMigrations", false);
            // This flag and HonorReadIntentRequests both default to true, so they stay on unless a
            // setting turns them off.
            options.SetDefaultIsolationLevelOnDbConnection = _settingsProvider.GetBool("Database.SetDefaultIsolationLevel", true);
            options.HonorReadIntentRequests = _settingsProvider.GetBool("Database.HonorReadIntentRequests", true);
        }
    }
}
