using System.Collections.Generic;

namespace UiPath.Core.Settings
{
    /// <summary>
    /// Settings that hold sensitive values
    /// </summary>
    public class SensitiveSettingsCollection : ISettingsCollection
    {
        /// <summary>
        /// Settings whose values are sensitive; the SMTP password also appears in the client
        /// collection.
        /// </summary>
        private readonly List<string> _configurationSettings = new List<string>
        {
            "Abp.Net.Mail.Smtp.Password",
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
