/*
 * Parses a connection string and, when it has no Encrypt key, adds Encrypt set to false before
 * returning the rebuilt string.
 */
using System.Data.Common;

namespace UiPath.Kms.Infrastructure.Helpers
{
    public static class ConnectionStringHelper
    {
        public static string HandleEncryptOptionForConnectionString(this string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return connectionString;
            }

            DbConnectionStringBuilder connectionStringBuilder = new() { ConnectionString = connectionString };
            // The builder's key lookup ignores case, so an existing encrypt entry keeps its value
            // whether true or false, and the returned string may be formatted differently from the
            // input.
            if (!connectionStringBuilder.ContainsKey("Encrypt"))
            {
                connectionStringBuilder.Add("Encrypt", false);
            }

            return connectionStringBuilder.ConnectionString;
        }
    }
}
