using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace UiPath.TestManagementHub.WebAPI.HealthChecks;

internal static class DbConnectionExtensions
{
    /// <summary>
    /// Opens a connection of its own to the database of the given one, so that the caller may
    /// dispose it without closing the connection that its context holds.
    /// </summary>
    public static async Task<SqlConnection> PrepareDbConnection(this DbConnection dbConnection, CancellationToken cancellationToken)
    {
        var connection = new SqlConnection(dbConnection.ConnectionString);
        try
        {
            await connection.OpenAsync(cancellationToken);
        }
        catch
        {
            await connection.DisposeAsync();
            throw;
        }

        return connection;
    }
}
