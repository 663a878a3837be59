using System.Collections.Generic;

namespace UiPath.Core.Settings
{
    /// <summary>
    /// Server configuration settings
    /// </summary>
    public class ConfigurationSettingsCollection : ISettingsCollection
    {
        /// <summary>
        /// Names of the service URLs in the server configuration.
        /// </summary>
        private readonly List<string> _configurationSettings = new List<string>
        {
            "ConfigurationUrl",
            "QueuesSvcUrl",
            "LoggingUrl",
            "MonitoringUrl"
        };
        /// <summary>
        /// Determine if a setting exists in this collection
        /// </summary>
        /// <param name="name">Setting name</param>
        /// <returns>True of False</returns>
        public bool Contains(string name)
        {
            // The match is exact and case-sensitive.
            return _configurationSettings.Contains(name);
        }

        /// <summary>
        /// Enumerate a Settings collection
        /// </summary>
        /// <returns>A collection of Setting Names</returns>
        public IEnumerable<string> GetKeys()
        {
            // Returns the list itself, not a copy.
            return _configurationSettings;
        } 
    }
}
