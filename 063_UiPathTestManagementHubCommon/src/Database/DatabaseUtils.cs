using Microsoft.Data.SqlClient;

namespace UiPath.TestManagementHub.Common.Database;

/// <summary>
/// SQL Server helpers: creates the database that a connection string names when it is missing,
/// and opens connections with a chosen connect timeout.
/// </summary>
public class DatabaseUtils : IDatabaseUtils
{
    public void EnsureDatabase(string connectionString, int commandTimeoutInSec = 30)
    {
        var builder = new SqlConnectionStringBuilder(connectionString);
        var databaseName = builder.InitialCatalog;
        builder.InitialCatalog = "master";

        using var connection = new SqlConnection(builder.ConnectionString);
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandTimeout = commandTimeoutInSec;
        command.CommandText = "IF DB_ID(@databaseName) IS NULL EXEC('CREATE DATABASE ' + QUOTENAME(@databaseName))";
        command.Parameters.AddWithValue("@databaseName", databaseName);
        command.ExecuteNonQuery();
    }

    public SqlConnection CreateSqlConnection(string connectionString, int connectTimeoutInSec) =>
        new(new SqlConnectionStringBuilder(connectionString) { ConnectTimeout = connectTimeoutInSec }.ConnectionString);
}
