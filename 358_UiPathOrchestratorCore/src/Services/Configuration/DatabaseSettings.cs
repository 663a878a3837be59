/*
 * Holds boolean switches for database behavior: automatic migrations, installing the analytics and
 * test automation databases, the default isolation level, and honoring read intent.
 */
namespace UiPath.Orchestrator.Core.Services.Configuration
{
    public class DatabaseSettings
    {
        public bool EnableAutomaticMigrations { get; set; }

        public bool InstallAnalyticsDatabase { get; set; }

        public bool InstallTestAutomationDatabase { get; set; }

        public bool SetDefaultIsolationLevelOnDbConnection { get; set; }

        public bool HonorReadIntentRequests { get; set; }
    }
}
