/*
 * Reads the "appSettings", "secureAppSettings" and "connectionStrings" sections of an
 * IConfiguration and exposes them through ISettingsProvider. Each of the three sections is
 * resolved once in the constructor, and every lookup is a plain key read from one of them.
 */
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Orchestrator.Configuration
{
    public class ConfigurationSettingsProvider : ISettingsProvider
    {
        private readonly IConfigurationSection _appSettings;
        private readonly IConfigurationSection _connectionStrings;
        private readonly IConfigurationSection _secureAppSettings;

        /// <summary>
        /// Builds a configuration from configFile through AddConfigurations and then passes it to
        /// the other constructor.
        /// </summary>
        public ConfigurationSettingsProvider(string configFile = null)
            : this(new ConfigurationBuilder().AddConfigurations(configFile).Build())
        {
        }

        /// <summary>
        /// GetSection never returns null, so an absent section still yields a usable, empty
        /// section.
        /// </summary>
        public ConfigurationSettingsProvider(IConfiguration configuration)
        {
            _appSettings = configuration.GetSection("appSettings");
            _connectionStrings = configuration.GetSection("connectionStrings");
            _secureAppSettings = configuration.GetSection("secureAppSettings");
        }

        public string GetAppSettingsValue(string key)
        {
            // A missing key gives null, which the Get extensions then replace with their defaults.
            return _appSettings[key];
        }

        public string GetSecureAppSettingsValue(string key)
        {
            return _secureAppSettings[key];
        }

        public string GetConnectionString(string connectionStringName)
        {
            return _connectionStrings[connectionStringName];
        }

        public IEnumerable<KeyValuePair<string, string>> GetAppSettings()
        {
            // Lists only direct children, and a child that has nested keys of its own reports a
            // null Value.
            return _appSettings.GetChildren().Select(c => new KeyValuePair<string, string>(c.Key, c.Value));
        }
    }
}
