/*
 * Common base for database migrators that forwards install, rollback and query calls to a SQL
 * migrator supplied by each subclass. Errors that the SQL migrator returns as a collection are
 * joined into one exception, so callers learn of a failure only by catching it. The class derives
 * from MarshalByRefObject and returns no lifetime lease, so a proxy to it from another app domain
 * stays usable for as long as that domain lives.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using Abp.Dependency;
using UiPath.Orchestrator.DataAccess.Common.Helpers;
using UiPath.Orchestrator.Setup.DatabaseMigration.Validation;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.Helpers
{
    public abstract class DatabaseMigratorBase<TDbMigrator, TDbConfiguration> : MarshalByRefObject, ITransientDependency, IDatabaseMigrator
        where TDbMigrator : SqlDatabaseMigratorBase<TDbConfiguration>
        where TDbConfiguration : DbMigrationsConfiguration, new()
    {
        protected abstract TDbMigrator SqlMigrator { get; }

        public TDbConfiguration MigrationConfiguration => SqlMigrator.Configuration;

        public virtual void InstallOrUpdateDatabase()
        {
            var exceptions = SqlMigrator.InstallOrUpdateDatabase();
            if (exceptions.Any())
            {
                // All messages go into one exception, one per line; nothing is thrown when the
                // list is empty.
                throw new Exception(string.Join(Environment.NewLine, exceptions));
            }
        }

        public virtual void UpdateDatabaseToSpecificMigration(string targetMigration)
        {
            // Rolling back to the named migration uses the same error handling as install.
            var exceptions = SqlMigrator.RollbackDatabases(targetMigration);
            if (exceptions.Any())
            {
                throw new Exception(string.Join(Environment.NewLine, exceptions));
            }
        }

        public DatabaseState GetDatabaseState()
        {
            // Gives three outcomes: no database is Missing, a database with zero tables is Empty,
            // and any table at all makes it NotEmpty.
            if (SqlMigrator.DatabaseExists())
            {
                var tablesCount = SqlMigrator.CountTables();
                if (tablesCount > 0)
                {
                    return DatabaseState.NotEmpty;
                }
                return DatabaseState.Empty;
            }

            return DatabaseState.Missing;
        }

        /// <summary>
        /// Treats the first entry of the applied list as the latest one.
        /// </summary>
        public string GetLatestAppliedMigration()
        {
            // When no migration has been applied it returns `0`
            return SqlMigrator.GetAppliedMigrations().FirstOrDefault() ?? "0";
        }

        public IEnumerable<string> GetAppliedMigrations()
        {
            return SqlMigrator.GetAppliedMigrations();
        }

        public IEnumerable<string> GetPendingMigrations()
        {
            return SqlMigrator.GetPendingMigrations();
        }

        public IEnumerable<string> GetPendingDowntimeMigrations()
        {
            return SqlMigrator.GetPendingDowntimeMigrations();
        }

        public virtual List<DatabaseValidationWarning> ValidateDatabase()
        {
            // The base version reports no warnings; subclasses can override it to add checks.
            return Enumerable.Empty<DatabaseValidationWarning>().ToList();
        }

        /// <summary>
        /// <inheritdoc cref="System.MarshalByRefObject"/>
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
