using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.DataAccess.Common.Helpers;
using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations;
using UiPath.Orchestrator.Scheduling.Database;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.Helpers
{
    /// <summary>
    /// The EF migrator of the main ("Default") database over its migrations configuration.
    /// </summary>
    public class DatabaseSqlMigrator : SqlDatabaseMigratorBase<DbConfiguration>
    {
        public DatabaseSqlMigrator(ISettingsProvider settingsProvider)
            : base(settingsProvider, GetConnectionString(settingsProvider))
        {
            Configuration.SettingsProvider = settingsProvider;
        }

        /// <summary>
        /// An update without a target creates a missing database, applies every pending migration
        /// and runs the seed; the scheduler's schema is added after it when missing.
        /// </summary>
        public override IList<string> InstallOrUpdateDatabase()
        {
            var errors = RollbackDatabase(ConnectionString, null).ToList();
            if (!errors.Any())
            {
                QuartzSchema.CreateDatabaseSchema(ConnectionString);
            }

            return errors;
        }

        private static string GetConnectionString(ISettingsProvider settingsProvider)
        {
            var connectionString = settingsProvider.GetConnectionString("Default");
            return string.IsNullOrWhiteSpace(connectionString)
                ? throw new InvalidOperationException("No connection string 'Default' is configured.")
                : connectionString;
        }
    }
}
