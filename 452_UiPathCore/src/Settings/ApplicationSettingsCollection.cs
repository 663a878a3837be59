using System.Collections.Generic;
using System.Security;

namespace UiPath.Core.Settings
{
    /// <summary>
    /// Server application settings
    /// </summary>
    public class ApplicationSettingsCollection : ISettingsCollection
    {
        /// <summary>
        /// Names of the server application settings; a lookup is linear and case-sensitive.
        /// </summary>
        private readonly List<string> _applicationSettings = new List<string>
        {
            "DeploymentUrl",
            "MonitoringUrl",
            "NotificationHubUrl",
            "LoggingUrl",
            "QueuesSvcUrl",
            "apiKey",
            "ArchiveItemsIndex",
            "ItemsAgeLimitInDays",
            "LoggingIndex"
        };
        /// <summary>
        /// Determine if a setting exists in this collection
        /// </summary>
        /// <param name="name">Setting name</param>
        /// <returns>True of False</returns>
        public bool Contains(string name)
        {
            // The match is exact and case-sensitive.
            return _applicationSettings.Contains(name);
        }

        /// <summary>
        /// Enumerate a Settings collection
        /// </summary>
        /// <returns>A collection of Setting Names</returns>
        public IEnumerable<string> GetKeys()
        {
            // The list itself is returned, not a copy, so callers must not change it.
            return _applicationSettings;
        }
    }
}
