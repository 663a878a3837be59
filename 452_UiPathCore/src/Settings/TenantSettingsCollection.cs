/*
 * Lists the setting names shown to authenticated users and answers whether a given name is among
 * them.
 */
using System.Collections.Generic;

namespace UiPath.Core.Settings
{
    /// <summary>
    /// These settings are visible to authenticated users and contain non confidential information
    /// </summary>
    public class TenantSettingsCollection : ISettingsCollection
    {
        /// <summary>
        /// Matching is exact and case-sensitive, because List.Contains uses default string
        /// equality. A name that differs only in case is not found, and GetKeys returns this same
        /// list.
        /// </summary>
        private readonly List<string> _tenantSettings = new List<string>
            {
                "DeploymentUrl",
                "PasswordComplexity",
                "Alerts.Email.Enabled",
                "ArchiveItemsIndex",
                "Timezone.Iana",
                "Auth.UserLockOut.IsEnabled",
                "Auth.UserLockOut.DefaultAccountLockoutSeconds",
                "Auth.UserLockOut.MaxFailedAccessAttemptsBeforeLockout",
                "Auth.Password.DefaultExpirationDays",
                "GlobalExecutionSettings",
            };

        public bool Contains(string name)
        {
            return _tenantSettings.Contains(name);
        }

        public IEnumerable<string> GetKeys() => _tenantSettings;
    }
}
