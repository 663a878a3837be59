using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Setup.DatabaseMigration.Helpers;

namespace UiPath.Orchestrator.Setup.DatabaseMigration
{
    /// <summary>
    /// The migrator of the analytics ("Insights") database.
    /// </summary>
    public class AnalyticsDatabaseMigrator : SqlServerDatabaseMigrator
    {
        public AnalyticsDatabaseMigrator(ISettingsProvider settingsProvider) : base(settingsProvider, "Insights")
        {
        }
    }
}
