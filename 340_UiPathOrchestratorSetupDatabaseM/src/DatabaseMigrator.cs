using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData;
using UiPath.Orchestrator.Setup.DatabaseMigration.Helpers;

namespace UiPath.Orchestrator.Setup.DatabaseMigration
{
    /// <summary>
    /// The migrator of the main ("Default") database, which also holds the seed's admin passwords
    /// and the internal jobs.
    /// </summary>
    public class DatabaseMigrator : SqlServerDatabaseMigrator
    {
        public DatabaseMigrator(ISettingsProvider settingsProvider) : base(settingsProvider, "Default")
        {
        }

        public InitialSeedArguments SeedArguments { get; } = new InitialSeedArguments();

        public void InitializeInternalJobs() => throw InternalJobsNotAvailable();

        public void ClearInternalJobs() => throw InternalJobsNotAvailable();

        private static System.NotSupportedException InternalJobsNotAvailable() =>
            new System.NotSupportedException("The scheduler of the internal jobs is not available to this migrator.");
    }
}
