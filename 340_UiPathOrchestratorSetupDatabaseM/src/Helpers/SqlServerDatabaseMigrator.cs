using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Setup.DatabaseMigration.Validation;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.Helpers
{
    /// <summary>
    /// The migrator of a SQL Server database that has no migrations configuration (Insights,
    /// TestAutomation). Its state and its applied migrations are read from the server; applying or
    /// listing migrations is refused.
    /// </summary>
    public abstract class SqlServerDatabaseMigrator : IDatabaseMigrator
    {
        protected SqlServerDatabaseMigrator(ISettingsProvider settingsProvider, string connectionStringName)
        {
            ConnectionStringName = connectionStringName;
            ConnectionString = settingsProvider.GetConnectionString(connectionStringName);
        }

        public string ConnectionStringName { get; }

        public string ConnectionString { get; }

        /// <summary>
        /// The server is reached first, as applying the migrations would.
        /// </summary>
        public void InstallOrUpdateDatabase()
        {
            GetDatabaseState();
            throw MigrationsNotAvailable();
        }

        public void UpdateDatabaseToSpecificMigration(string targetMigration)
        {
            GetDatabaseState();
            throw MigrationsNotAvailable();
        }

        public IEnumerable<string> GetPendingMigrations() => throw MigrationsNotAvailable();

        public IEnumerable<string> GetPendingDowntimeMigrations() => throw MigrationsNotAvailable();

        /// <summary>
        /// Asks the server (through master) whether the database exists, then counts its tables.
        /// </summary>
        public DatabaseState GetDatabaseState()
        {
            var builder = new SqlConnectionStringBuilder(GetConnectionString());
            var databaseName = builder.InitialCatalog;
            builder.InitialCatalog = "master";

            using (var connection = Open(builder.ConnectionString))
            using (var command = new SqlCommand("SELECT COUNT(*) FROM sys.databases WHERE name = @name", connection))
            {
                command.Parameters.AddWithValue("@name", databaseName);
                if ((int)command.ExecuteScalar() == 0)
                {
                    return DatabaseState.Missing;
                }
            }

            using (var connection = Open(GetConnectionString()))
            using (var command = new SqlCommand("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE'", connection))
            {
                return (int)command.ExecuteScalar() > 0 ? DatabaseState.NotEmpty : DatabaseState.Empty;
            }
        }

        /// <summary>
        /// When no migration has been applied it returns `0`.
        /// </summary>
        public string GetLatestAppliedMigration() => GetAppliedMigrations().FirstOrDefault() ?? "0";

        /// <summary>
        /// The migration history, newest first; none when the database has no history table.
        /// </summary>
        public IEnumerable<string> GetAppliedMigrations()
        {
            using var connection = Open(GetConnectionString());
            using var command = new SqlCommand(
                "IF OBJECT_ID(N'dbo.__MigrationHistory') IS NOT NULL SELECT MigrationId FROM dbo.__MigrationHistory ORDER BY MigrationId DESC",
                connection);
            using var reader = command.ExecuteReader();

            var migrations = new List<string>();
            while (reader.Read())
            {
                migrations.Add(reader.GetString(0));
            }

            return migrations;
        }

        public virtual List<DatabaseValidationWarning> ValidateDatabase() => new List<DatabaseValidationWarning>();

        protected NotSupportedException MigrationsNotAvailable() =>
            new NotSupportedException($"The '{ConnectionStringName}' database has no migrations configuration.");

        private string GetConnectionString() =>
            string.IsNullOrWhiteSpace(ConnectionString)
                ? throw new InvalidOperationException($"No connection string '{ConnectionStringName}' is configured.")
                : ConnectionString;

        private static SqlConnection Open(string connectionString)
        {
            var connection = new SqlConnection(connectionString);
            connection.Open();
            return connection;
        }
    }
}
