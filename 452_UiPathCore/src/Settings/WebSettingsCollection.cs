using System.Collections.Generic;

namespace UiPath.Core.Settings
{
    /// <summary>
    /// Client server application settings
    /// </summary>
    public class WebSettingsCollection : ISettingsCollection
    {
        /// <summary>
        /// Setting names that the web client reads.
        /// </summary>
        private readonly List<string> _webSettings = new List<string>
        {
            "QueuesSvcUrl", 
            "LoggingUrl",
            "MonitoringUrl",
            "NotificationHubUrl",
            "Abp.Timing.TimeZone"
        };
        /// <summary>
        /// Determine if a setting exists in this collection
        /// </summary>
        /// <param name="name">Setting name</param>
        /// <returns>True of False</returns>
        public bool Contains(string name)
        {
            // The match is exact and case-sensitive.
            return _webSettings.Contains(name);
        }

        /// <summary>
        /// Enumerate a Settings collection
        /// </summary>
        /// <returns>A collection of Setting Names</returns>
        public IEnumerable<string> GetKeys()
        {
            // Returns the list itself, not a copy.
            return _webSettings;
        }
    }
}
