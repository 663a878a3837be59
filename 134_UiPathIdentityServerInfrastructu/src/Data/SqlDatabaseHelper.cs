/*
 * Creates the SQL Server database named by a connection string's Initial Catalog. The public entry
 * point reads that name, then connects to master instead, because the target does not exist yet.
 * It quotes the name on the server and runs CREATE DATABASE with a fixed collation. Every
 * connection opened here has its connect timeout raised to at least two minutes, and every command
 * runs with a two-minute timeout.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Data.Common;
using System.Threading.Tasks;

namespace UiPath.IdentityServer.Infrastructure.Data
{
public static class SqlDatabaseHelper
    {
        /// <summary>
        /// 120 seconds, used both as the connect-timeout floor and as each command's timeout.
        /// </summary>
        internal static int MinTimeoutInSeconds { get; } = (int) TimeSpan.FromMinutes(2).TotalSeconds;

        private const string MasterDatabaseName = "master";

        public static async Task CreateDatabaseAsync(string connectionString)
        {
            var databaseName = GetDatabaseName(connectionString);
            await CreateDatabaseAsync(connectionString, databaseName);
        }

        private static string GetConnectionStringWithMinTimeout(string connectionString)
        {
            var builder = new SqlConnectionStringBuilder(connectionString);
            // Only raises the timeout: a string with Connect Timeout=15 becomes 120, while 300
            // stays 300.
            if (builder.ConnectTimeout < MinTimeoutInSeconds)
            {
                builder.ConnectTimeout = MinTimeoutInSeconds;
            }

            return builder.ConnectionString;
        }

        private static async Task CreateDatabaseAsync(string connectionString, string databaseName)
        {
            using (var connection = GetMasterConnection(connectionString))
            {
                await connection.OpenAsync();
                // QUOTENAME wraps the name in brackets and doubles any closing bracket, so my]db
                // becomes [my]]db]. That quoted form is concatenated into the DDL, which cannot
                // take the name as a parameter.
                databaseName = (string) await ExecuteScalarAsync(connection, "SELECT QUOTENAME(@name)",
                    new SqlParameter("@name", databaseName));
                await ExecuteNonQueryAsync(connection,
                    "CREATE DATABASE " + databaseName + " COLLATE Latin1_General_CI_AS");
                // Empties every connection pool in the process, so later connections open fresh
                // rather than reusing pooled ones.
                SqlConnection.ClearAllPools();
                await connection.CloseAsync();
            }
        }

        private static string GetDatabaseName(string connectionString)
        {
            var csb = new SqlConnectionStringBuilder(connectionString);
            var databaseName = csb.InitialCatalog;
            return databaseName;
        }

        private static SqlConnection GetMasterConnection(string connectionString)
        {
            // Copies every other setting, credentials included, and swaps only the catalog to
            // master.
            var csb = new SqlConnectionStringBuilder(connectionString)
            {
                InitialCatalog = MasterDatabaseName
            };
            return GetDatabaseConnection(csb.ConnectionString);
        }

        private static SqlConnection GetDatabaseConnection(string connectionString)
        {
            return new SqlConnection(GetConnectionStringWithMinTimeout(connectionString));
        }

        #region Helpers

        private static async Task ExecuteNonQueryAsync(SqlConnection connection, string commandText,
            params SqlParameter[] parameters)
        {
            using (var command = CreateCommand(connection, commandText, parameters))
            {
                await command.ExecuteNonQueryAsync();
            }
        }

        private static async Task<object> ExecuteScalarAsync(SqlConnection connection, string commandText,
            params SqlParameter[] parameters)
        {
            using (var command = CreateCommand(connection, commandText, parameters))
            {
                return await command.ExecuteScalarAsync();
            }
        }

        private static SqlCommand CreateCommand(SqlConnection connection, string commandText,
            params SqlParameter[] parameters)
        {
            var command = new SqlCommand(commandText, connection)
            {
                CommandTimeout = MinTimeoutInSeconds
            };
            command.Parameters.AddRange(parameters);
            return command;
        }

        #endregion
    }
}
