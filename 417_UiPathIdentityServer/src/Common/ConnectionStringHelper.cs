using System.Data.Common;

namespace UiPath.IdentityServer.Common
{
    public static class ConnectionStringHelper
    {
        /// <summary>
        /// Keeps the Encrypt keyword of a SQL Server connection string when it is given, else adds
        /// "Encrypt=false". Null or empty input is returned unchanged.
        /// </summary>
        public static string HandleEncryptOptionForConnectionString(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return connectionString;
            }

            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            if (!builder.ContainsKey("Encrypt"))
            {
                builder.Add("Encrypt", false);
            }

            return builder.ConnectionString;
        }
    }
}
