using System.Collections;
using System.Collections.Generic;

namespace UiPath.Core.Settings
{
    /// <summary>
    /// Robot settings
    /// </summary>
    public class RobotSettingsCollection : ISettingsCollection
    {
        /// <summary>
        /// Setting names that are sent to robots, including the API key.
        /// </summary>
        private readonly List<string> _robotSettings = new List<string>
        {
            "ConfigurationUrl", 
            "DeploymentUrl",
            "MonitoringUrl",
            "QueuesSvcUrl",
            "LoggingUrl",
            "SignalREventHub",
            "NotificationHubUrl",
            "apiKey"
        };
        /// <summary>
        /// Determine if a setting exists in this collection
        /// </summary>
        /// <param name="name">Setting name</param>
        /// <returns>True of False</returns>
        public bool Contains(string name)
        {
            // The match is exact and case-sensitive.
            return _robotSettings.Contains(name);
        }

        /// <summary>
        /// Enumerate a Settings collection
        /// </summary>
        /// <returns>A collection of Setting Names</returns>
        public IEnumerable<string> GetKeys()
        {
            // Returns the list itself, not a copy.
            return _robotSettings;
        } 
    }
}
