using System.Data.Common;
using Microsoft.Extensions.Configuration;

namespace UiPath.Orchestrator.Configuration
{
    public static class ConfigurationConnectionStringExtensions
    {
        /// <summary>
        /// The named connection string; one that names no Encrypt option gets Encrypt=False (the
        /// SQL Server client now encrypts by default, which such strings were not written for).
        /// An explicit option is kept; a missing connection string stays null.
        /// </summary>
        public static string GetConnectionStringWithEncryptionOptionHandling(this IConfiguration configuration, string name)
        {
            var connectionString = configuration.GetConnectionString(name);
            if (connectionString == null)
            {
                return null;
            }

            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            if (!builder.ContainsKey("Encrypt"))
            {
                builder["Encrypt"] = "False";
            }

            return builder.ConnectionString;
        }
    }
}
