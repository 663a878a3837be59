using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Setup.DatabaseMigration.Helpers;

namespace UiPath.Orchestrator.Setup.DatabaseMigration
{
    /// <summary>
    /// The migrator of the test automation ("TestAutomation") database.
    /// </summary>
    public class TestAutomationDbMigrator : SqlServerDatabaseMigrator
    {
        public TestAutomationDbMigrator(ISettingsProvider settingsProvider) : base(settingsProvider, "TestAutomation")
        {
        }
    }
}
