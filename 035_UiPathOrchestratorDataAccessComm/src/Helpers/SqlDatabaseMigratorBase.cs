/*
 * Runs Entity Framework migrations against a SQL Server database for a given migrations
 * configuration type. The constructor adjusts the connection string to a minimum timeout and
 * builds a configuration that targets it. Each query or update creates a fresh UiDbMigrator from
 * that configuration. Subclasses implement InstallOrUpdateDatabase. Downtime detection matches
 * pending migration ids against migration classes in the configuration's assembly.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Reflection;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.DataAccess.Common.Helpers
{
    public abstract class SqlDatabaseMigratorBase<TConfigurationClass>
        where TConfigurationClass : DbMigrationsConfiguration, new()
    {
        public TConfigurationClass Configuration { get; }

        public string ConnectionString { get; }

        protected ISettingsProvider SettingsProvider { get; }

        private const string SqlClientProvider = "System.Data.SqlClient";
        private readonly string _schema;

        protected SqlDatabaseMigratorBase(ISettingsProvider settingsProvider, string connectionString, string schema = "dbo")
        {
            // The adjusted string is stored and used as the migration target, and RollbackDatabase
            // compares incoming strings against this adjusted form.
            ConnectionString = SqlDatabaseHelper.GetConnectionStringWithMinTimeout(connectionString);
            Configuration = new TConfigurationClass { TargetDatabase = GetTargetDatabase(ConnectionString) };
            SettingsProvider = settingsProvider;
            _schema = schema;
        }

        public abstract IList<string> InstallOrUpdateDatabase();

        public IEnumerable<string> GetAppliedMigrations()
        {
            return GetMigrator().GetDatabaseMigrations();
        }

        public IEnumerable<string> GetPendingMigrations()
        {
            return GetMigrator().GetPendingMigrationsWithReapply();
        }

        public IEnumerable<string> GetPendingDowntimeMigrations()
        {
            var pendingMigrationNames = GetPendingMigrations().ToList();

            if (!pendingMigrationNames.Any())
                return new List<string>();

            var buildAssembly = Assembly.GetAssembly(typeof(TConfigurationClass));
            // Only concrete DbMigration subclasses from the assembly of TConfigurationClass are
            // considered. Their simple names are compared ordinally, so namespaces are ignored and
            // case matters.
            var downtimeMigrationClassNames = buildAssembly.GetTypes()
                .Where(x => x.IsClass && !x.IsAbstract && x.IsSubclassOf(typeof(DbMigration)) && IsDowntimeMigration(x))
                .Select(x => x.Name)
                .ToHashSet(StringComparer.Ordinal);

            return pendingMigrationNames.Where(pendingMigration =>
            {
                // The id prefix up to the first underscore is dropped, so "123_AddIndex" matches
                // the class AddIndex. An id with no underscore gives IndexOf -1, plus 1 is 0, so
                // the whole id is compared.
                var migrationName = pendingMigration.Substring(pendingMigration.IndexOf("_", StringComparison.Ordinal) + 1);
                return downtimeMigrationClassNames.Contains(migrationName);
            }).ToList();
        }

        private static bool IsDowntimeMigration(Type migrationType)
        {
            var downtimeAttribute = migrationType.GetCustomAttribute<DowntimeAttribute>();
            // A class without the attribute counts as causing downtime; only an explicit
            // DowntimeAttribute(false) exempts it.
            return downtimeAttribute?.CausesDowntime ?? true;
        }

        public bool DatabaseExists()
        {
            return SqlDatabaseHelper.DatabaseExists(ConnectionString);
        }

        public int CountTables()
        {
            return SqlDatabaseHelper.CountTables(ConnectionString, _schema);
        }

        /// <summary>
        /// The base version rolls back only this migrator's own database and returns the collected
        /// error messages, which is empty on success.
        /// </summary>
        public virtual IReadOnlyCollection<string> RollbackDatabases(string targetMigration)
        {
            return RollbackDatabase(ConnectionString, targetMigration);
        }

        protected IReadOnlyCollection<string> RollbackDatabase(string connectionString, string targetMigration)
        {
            var databaseName = SqlDatabaseHelper.GetDatabaseName(connectionString);
            var errorList = new List<string>();

            try
            {
                // The same connection string reuses the main configuration. Any other string gets
                // a new configuration that targets it.
                var migrator = connectionString == ConnectionString ? GetMigrator() : GetMigrator(connectionString);
                migrator.Update(targetMigration);
            }
            catch (Exception exception)
            {
                // Failures are not rethrown. Each one becomes an "Update <database>: <message>"
                // entry for the caller to report.
                errorList.Add($@"Update {databaseName}: {exception.Message}");
            }

            return errorList;
        }

        protected System.Data.Entity.Infrastructure.DbConnectionInfo GetTargetDatabase(string connectionString)
        {
            // The provider is fixed to System.Data.SqlClient, so every target is treated as SQL
            // Server.
            return new System.Data.Entity.Infrastructure.DbConnectionInfo(connectionString, SqlClientProvider);
        }

        private UiDbMigrator GetMigrator()
        {
            return new UiDbMigrator(Configuration, SettingsProvider, ConnectionString);
        }

        private UiDbMigrator GetMigrator(string connectionString)
        {
            var configuration = new TConfigurationClass { TargetDatabase = GetTargetDatabase(connectionString) };
            return new UiDbMigrator(configuration, SettingsProvider, connectionString);
        }
    }
}
