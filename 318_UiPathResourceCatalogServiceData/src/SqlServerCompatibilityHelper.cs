/*
 * Asks the server for its major version once per process and, when it is below 14, sets Entity
 * Framework's SQL Server compatibility level to 120; failed detection counts as version 12.
 */
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework.Helpers;

public static class SqlServerCompatibilityHelper
{
    private static int? _cachedVersion = null;
    public static void ConfigureCompatibilityLevel(this SqlServerDbContextOptionsBuilder builder, string connectionString)
    {
        // The first result, including a fallback 12, is cached for all later calls, so the
        // detection query runs only once.
        var version = _cachedVersion ??= DetectSqlServerVersion(connectionString);
        if (version < 14)
        {
            builder.UseCompatibilityLevel(120); // SQL 2014
        }
    }

    private static int DetectSqlServerVersion(string connectionString)
    {
        try
        {
            using var connection = new SqlConnection(connectionString);
            connection.Open();

            using var command = new SqlCommand("SELECT SERVERPROPERTY('ProductMajorVersion')", connection);
            var result = command.ExecuteScalar();

            // A null or non-numeric result falls back to 12; for example, "15" parses to 15 and
            // leaves the level unchanged.
            return result is not null && int.TryParse(result.ToString(), out var majorVersion)
                ? majorVersion
                : 12;
        }
        catch
        {
            return 12; // SQL 2014
        }
    }
}
