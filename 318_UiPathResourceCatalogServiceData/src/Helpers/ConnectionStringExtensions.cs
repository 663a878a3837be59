using Microsoft.Data.SqlClient;

namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework.Helpers;

public static class ConnectionStringExtensions
{
    /// <summary>
    /// The SQL Server client encrypts by default; a connection string that names no Encrypt
    /// option gets Encrypt=False, the behaviour such strings were written for. An explicit
    /// option is kept.
    /// </summary>
    public static string EnsureEncryptOption(this string connectionString)
    {
        var builder = new SqlConnectionStringBuilder(connectionString);
        if (!connectionString.Contains("Encrypt", StringComparison.OrdinalIgnoreCase))
        {
            builder.Encrypt = SqlConnectionEncryptOption.Optional;
        }

        return builder.ConnectionString;
    }
}
