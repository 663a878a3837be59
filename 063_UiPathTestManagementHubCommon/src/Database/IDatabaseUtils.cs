using Microsoft.Data.SqlClient;

namespace UiPath.TestManagementHub.Common.Database;

/// <summary>
/// Creates the database named in a connection string when it is missing, and opens connections.
/// </summary>
public interface IDatabaseUtils
{
    void EnsureDatabase(string connectionString, int commandTimeoutInSec = 30);

    SqlConnection CreateSqlConnection(string connectionString, int connectTimeoutInSec);
}
