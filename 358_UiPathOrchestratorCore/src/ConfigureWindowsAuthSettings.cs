/*
 * Fills WindowsAuthSettings from ISettingsProvider. The enabled flag comes from an extension
 * method, and the rest come from keyed lookups whose defaults leave auto login off, API auto login
 * on and user conversion at login off.
 */
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.Authorization;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Core
{
    public class ConfigureWindowsAuthSettings : IConfigureOptions<WindowsAuthSettings>
    {
        private readonly ISettingsProvider _settingsProvider;

        public ConfigureWindowsAuthSettings(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public void Configure(WindowsAuthSettings options)
        {
            options.Enabled = _settingsProvider.WindowsAuthSettingsEnabled();
            // With no domain configured this stays null, whereas the fetch strategy below falls
            // back to an empty string, so consumers must handle both forms of absence.
            options.Domain = _settingsProvider.Get("WindowsAuth.Domain", defaultValue: null);
            options.AutoLogin = _settingsProvider.GetBool("WindowsAuth.AutoLogin.Enabled", false);
            options.ApiAutoLogin = _settingsProvider.GetBool("WindowsAuth.ApiAutoLogin.Enabled", true);
            options.GroupMembershipCacheExpireHours = _settingsProvider.GetInt("WindowsAuth.GroupMembershipCacheExpireHours", 1);
            // The group membership cache defaults to 1 hour, while this authorization-groups cache
            // defaults to 0. Neither value is range-checked.
            options.AuthorizationGroupsCacheExpireHours = _settingsProvider.GetInt("WindowsAuth.AuthorizationGroupsCacheExpireHours", 0);
            options.GroupMembershipFetchStrategy = _settingsProvider.Get("WindowsAuth.GroupMembershipFetchStrategy", string.Empty);
            options.ConvertUsersAtLogin = _settingsProvider.GetBool("WindowsAuth.ConvertUsersAtLogin", false);
        }
    }
}
