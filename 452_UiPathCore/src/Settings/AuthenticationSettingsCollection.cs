using System.Collections.Generic;

namespace UiPath.Core.Settings
{
    /// <summary>
    /// These settings are visible to unauthenticated users and only contain non confidential information
    /// </summary>
    public class AuthenticationSettingsCollection : ISettingsCollection
    {
        /// <summary>
        /// Names compared with exact case by List.Contains.
        /// </summary>
        private readonly List<string> _authSettings = new List<string>
        {
            "ExternalAuth.Google.Enabled",
            "WindowsAuth.Enabled",
        };

        public bool Contains(string name)
        {
            return _authSettings.Contains(name);
        }

        public IEnumerable<string> GetKeys() => _authSettings;
    }
}
