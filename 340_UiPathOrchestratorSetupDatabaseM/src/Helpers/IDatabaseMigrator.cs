using System.Collections.Generic;
using UiPath.Orchestrator.Setup.DatabaseMigration.Validation;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.Helpers
{
    /// <summary>
    /// The operations that the setup runs on one database, whatever its type.
    /// </summary>
    public interface IDatabaseMigrator
    {
        void InstallOrUpdateDatabase();

        void UpdateDatabaseToSpecificMigration(string targetMigration);

        DatabaseState GetDatabaseState();

        string GetLatestAppliedMigration();

        IEnumerable<string> GetAppliedMigrations();

        IEnumerable<string> GetPendingMigrations();

        IEnumerable<string> GetPendingDowntimeMigrations();

        List<DatabaseValidationWarning> ValidateDatabase();
    }
}
