using System;
using System.Data.SqlClient;

namespace UiPath.Orchestrator.DataAccess.Common.Helpers
{
    /// <summary>
    /// SQL Server database checks for the migrators: existence, table count, name and timeouts.
    /// </summary>
    public static class SqlDatabaseHelper
    {
        /// <summary>
        /// Floor for the connect timeout, in seconds.
        /// </summary>
        public static int MinTimeoutInSeconds { get; } = (int)TimeSpan.FromMinutes(2).TotalSeconds;

        /// <summary>
        /// Raises the connect timeout to at least MinTimeoutInSeconds; a larger one stays.
        /// </summary>
        public static string GetConnectionStringWithMinTimeout(string connectionString)
        {
            var builder = new SqlConnectionStringBuilder(connectionString);
            if (builder.ConnectTimeout < MinTimeoutInSeconds)
            {
                builder.ConnectTimeout = MinTimeoutInSeconds;
            }

            return builder.ConnectionString;
        }

        public static string GetDatabaseName(string connectionString)
            => new SqlConnectionStringBuilder(connectionString).InitialCatalog;

        /// <summary>
        /// Asks the server (through master) whether the connection string's database exists.
        /// </summary>
        public static bool DatabaseExists(string connectionString)
        {
            var builder = new SqlConnectionStringBuilder(connectionString);
            var databaseName = builder.InitialCatalog;
            builder.InitialCatalog = "master";
            using var connection = new SqlConnection(builder.ConnectionString);
            connection.Open();
            using var command = new SqlCommand("SELECT COUNT(*) FROM sys.databases WHERE name = @name", connection);
            command.Parameters.AddWithValue("@name", databaseName);
            return (int)command.ExecuteScalar() > 0;
        }

        public static int CountTables(string connectionString, string schema)
        {
            using var connection = new SqlConnection(connectionString);
            connection.Open();
            using var command = new SqlCommand("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE' AND TABLE_SCHEMA = @schema", connection);
            command.Parameters.AddWithValue("@schema", schema);
            return (int)command.ExecuteScalar();
        }
    }
}
