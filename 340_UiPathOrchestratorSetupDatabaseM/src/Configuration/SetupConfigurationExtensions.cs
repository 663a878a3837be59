using System.Linq;
using Microsoft.Extensions.Configuration;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.Configuration
{
    public static class SetupConfigurationExtensions
    {
        /// <summary>
        /// Adds the setup's own values; added last, they win over the config file and the flavor.
        /// </summary>
        public static IConfigurationBuilder AddSetupSettings(this IConfigurationBuilder builder)
        {
            return builder.Add(new SetupConfigurationSource());
        }

        /// <summary>
        /// Sets a connection string in the setup's values. Null removes it, so the configured value
        /// shows through again; an empty string hides the configured value.
        /// </summary>
        public static void SetConnectionString(this IConfigurationRoot configuration, string name, string connectionString)
        {
            var setupSettings = configuration.Providers.OfType<SetupConfigurationProvider>().Last();
            var key = "connectionStrings" + ConfigurationPath.KeyDelimiter + name;

            if (connectionString == null)
            {
                setupSettings.Remove(key);
            }
            else
            {
                setupSettings.AddOrUpdate(key, connectionString);
            }
        }
    }
}
