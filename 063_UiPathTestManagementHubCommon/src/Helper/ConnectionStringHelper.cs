using System.Data.Common;

namespace UiPath.TestManagementHub.Common.Helper
{
    public static class ConnectionStringHelper
    {
        /// <summary>
        /// Ensures existance of the Encrypt keyword in a sql server connection string
        /// If this keyword is supplied in the connection string, its value is kept,
        /// if not, "Encrypt=false" is added
        /// </summary>
        /// <param name="connectionString">Input sql server connection string</param>
        public static string HandleEncryptOptionForConnectionString(string connectionString)
        {
            // Null or empty input is returned unchanged rather than parsed.
            if (string.IsNullOrEmpty(connectionString))
            {
                return connectionString;
            }
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder
            {
                ConnectionString = connectionString
            };
            // An existing Encrypt value, true or false, is kept untouched.
            if (!builder.ContainsKey("Encrypt"))
            {
                // Re-emitting the string can reorder or reformat keys, so callers get a rebuilt
                // string, not the original text.
                builder.Add("Encrypt", false);
            }
            return builder.ConnectionString;
        }
    }
}
