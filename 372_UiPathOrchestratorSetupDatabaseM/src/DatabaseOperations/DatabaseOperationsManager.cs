/*
 * Runs the database operation that a command-line verb asks for. Each call builds a fresh migrator
 * from the configuration, checks preconditions, and then hands the work to that migrator. The
 * database type decides which migrator is built, and only Default takes seed passwords or supports
 * the internal-job commands. Every method does its work synchronously and returns a completed
 * task, so failures are thrown straight to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Setup.DatabaseMigration.Helpers;
using UiPath.Orchestrator.Setup.DatabaseMigration.Validation;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.DatabaseOperations
{
    public sealed class DatabaseOperationsManager
    {
        public DatabaseOperationsManager(DatabaseOperationsConfiguration configuration)
        {
            Configuration = configuration;
        }

        public DatabaseOperationsConfiguration Configuration { get; }

        /// <summary>
        /// Arguments left null keep the migrator's own seed values, and seed arguments are set only
        /// for the Default type. Program passes plain bools, so both change flags arrive non-null,
        /// as false when their switch is absent.
        /// </summary>
        public Task UpdateToLatestAsync(
            string hostAdminPass = null,
            bool? changeHostAdminPass = null,
            string tenantAdminPass = null,
            bool? changeTenantAdminPass = null
        )
        {
            var dbMigrator = GetDatabaseMigrator();

            if (Configuration.DatabaseType == "Default")
            {
                // Only a Default configuration reaches this explicit cast. A migrator of any other
                // class would throw InvalidCastException here, before the install starts.
                var defMigrator = (DatabaseMigrator) (object) dbMigrator;
                if (hostAdminPass != null)
                {
                    defMigrator.SeedArguments.HostAdminPassword = hostAdminPass;
                }

                if (changeHostAdminPass != null)
                {
                    defMigrator.SeedArguments.IsHostPassOneTime = (bool) changeHostAdminPass;
                }

                if (tenantAdminPass != null)
                {
                    defMigrator.SeedArguments.DefaultTenantAdminPassword = tenantAdminPass;
                }

                if (changeTenantAdminPass != null)
                {
                    defMigrator.SeedArguments.IsDefaultTenantPassOneTime = (bool) changeTenantAdminPass;
                }
            }

            dbMigrator.InstallOrUpdateDatabase();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unlike the read operations, this runs no existence check first and sets no seed
        /// arguments.
        /// </summary>
        public Task UpdateToMigrationAsync(string targetMigration)
        {
            var dbMigrator = GetDatabaseMigrator();
            dbMigrator.UpdateDatabaseToSpecificMigration(targetMigration);
            return Task.CompletedTask;
        }

        public Task<string> GetLatestMigrationAsync()
        {
            var dbMigrator = GetDatabaseMigrator();
            EnsureDatabaseExists(dbMigrator);
            return Task.FromResult(dbMigrator.GetLatestAppliedMigration());
        }

        /// <summary>
        /// When withDowntimeOnly is true, only the downtime subset is returned. Either sequence is
        /// copied into an array.
        /// </summary>
        public Task<string[]> GetPendingMigrationsAsync(bool withDowntimeOnly = false)
        {
            var dbMigrator = GetDatabaseMigrator();
            EnsureDatabaseExists(dbMigrator);
            if (withDowntimeOnly)
            {
                return Task.FromResult(dbMigrator.GetPendingDowntimeMigrations().ToArray());
            }
            else
            {
                return Task.FromResult(dbMigrator.GetPendingMigrations().ToArray());
            }
        }

        public Task RecreateInternalJobsAsync()
        {
            // The type is checked before the migrator is built, so Insights and TestAutomation
            // fail with a clear message instead of a null result from the as cast.
            EnsureDatabaseType("Default");
            var dbMigrator = GetDatabaseMigrator() as DatabaseMigrator;
            EnsureDatabaseExists(dbMigrator);
            dbMigrator.InitializeInternalJobs();
            return Task.CompletedTask;
        }

        public Task ClearInternalJobsAsync()
        {
            // Uses the same guards, in the same order, as RecreateInternalJobsAsync.
            EnsureDatabaseType("Default");
            var dbMigrator = GetDatabaseMigrator() as DatabaseMigrator;
            EnsureDatabaseExists(dbMigrator);
            dbMigrator.ClearInternalJobs();
            return Task.CompletedTask;
        }

        public Task<List<DatabaseValidationWarning>> ValidateDatabaseAsync()
        {
            var dbMigrator = GetDatabaseMigrator();
            EnsureDatabaseExists(dbMigrator);
            return Task.FromResult(dbMigrator.ValidateDatabase());
        }

        /// <summary>
        /// Only the Missing state stops an operation; every other state lets it continue.
        /// </summary>
        private static void EnsureDatabaseExists(Helpers.IDatabaseMigrator migrator)
        {
            if (migrator.GetDatabaseState() == DatabaseState.Missing)
            {
                throw new InvalidOperationException("Database not found");
            }
        }

        private void EnsureDatabaseType(string databaseType)
        {
            // The comparison is ordinal and case-sensitive, so 'default' does not match.
            if (Configuration.DatabaseType != databaseType)
            {
                throw new InvalidOperationException($"The only supported database type for this operation is '{databaseType}'");
            }
        }

        private Helpers.IDatabaseMigrator GetDatabaseMigrator()
        {
            // These values are stored process-wide before the factory is created and stay in place
            // afterwards. Each call overwrites them with the current configuration.
            AppDomain.CurrentDomain.SetData("UiPath:Orchestrator:Flavor", Configuration.Flavor);
            AppDomain.CurrentDomain.SetData("UiPath:Orchestrator:FlavorsPath", Configuration.FlavorsPath);

            // The factory is disposed when this method returns, after the migrator has been built
            // from it.
            using var factory = new DatabaseMigratorFactoryWrapper(Configuration.ConnectionString, Configuration.ConfigurationPath);
            // Matching is exact and case-sensitive; any other value, null included, throws
            // ArgumentOutOfRangeException.
            return Configuration.DatabaseType switch
            {
                "Default" => factory.Create(),
                "Insights" => factory.CreateAnalyticsDbMigrator(Configuration.ConnectionString),
                "TestAutomation" => factory.CreateTestAutomationDbMigrator(Configuration.ConnectionString),
                _ => throw new ArgumentOutOfRangeException($"Database type '{Configuration.DatabaseType}' not supported"),
            };
        }
    }
}
