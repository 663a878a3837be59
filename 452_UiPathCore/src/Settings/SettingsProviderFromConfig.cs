/*
 * Reads settings from the application configuration file through ConfigurationManager: plain
 * appSettings, the secureAppSettings section and named connection strings.
 */
using System.Collections.Specialized;
using System.Configuration;
using Abp.Dependency;

namespace UiPath.Core.Settings
{
    public class SettingsProviderFromConfig : ISettingsProvider
    {
        private const string SecureSettingsConfigSection = "secureAppSettings";
        public const string DefaultConnectionStringKeyName = "Default";
        
        public string GetAppSettingsValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// Returns null when the section is absent or is not a NameValueCollection, or when the key
        /// is missing.
        /// </summary>
        public string GetSecureAppSettingsValue(string key)
        {
            var section = ConfigurationManager.GetSection(SecureSettingsConfigSection) as NameValueCollection;
            return section?[key];
        }

        /// <summary>
        /// Returns null when no connection string has that name.
        /// </summary>
        public string GetConnectionString(string connectionStringName = DefaultConnectionStringKeyName)
        {
            var connectionStringSection = ConfigurationManager.ConnectionStrings[connectionStringName];
            return connectionStringSection?.ConnectionString;
        }
    }
}
