using System.Collections.Generic;

namespace UiPath.Core.Settings
{
    /// <summary>
    /// Client server application settings
    /// </summary>
    public class ClientSettingsCollection : ISettingsCollection
    {
        /// <summary>
        /// Mail and time zone settings that a client may read and set.
        /// </summary>
        private readonly List<string> _clientSettings = new List<string>
        {
            "Abp.Timing.TimeZone",
            "Abp.Net.Mail.Smtp.Host",
            "Abp.Net.Mail.Smtp.Port",
            "Abp.Net.Mail.Smtp.UserName",
            "Abp.Net.Mail.Smtp.Password",
            "Abp.Net.Mail.Smtp.Domain",
            "Abp.Net.Mail.Smtp.UseDefaultCredentials",
            "Abp.Net.Mail.Smtp.EnableSsl",
            "Abp.Net.Mail.DefaultFromAddress",
            "Abp.Net.Mail.DefaultFromDisplayName"
        };
        /// <summary>
        /// Determine if a setting exists in this collection
        /// </summary>
        /// <param name="name">Setting name</param>
        /// <returns>True of False</returns>
        public bool Contains(string name)
        {
            // The match is exact and case-sensitive against the Abp setting names.
            return _clientSettings.Contains(name);
        }

        /// <summary>
        /// Enumerate a Settings collection
        /// </summary>
        /// <returns>A collection of Setting Names</returns>
        public IEnumerable<string> GetKeys()
        {
            // Returns the list itself, in the order it is declared.
            return _clientSettings;
        }
    }
}
