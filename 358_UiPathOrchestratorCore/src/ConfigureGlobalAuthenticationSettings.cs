/*
 * Copies authentication settings into GlobalAuthenticationSettings. Keyed lookups with fixed
 * defaults are mixed with provider extension methods for the cookie, path-base and first-login
 * values. Nothing is validated here: each value is passed on as the provider returns it.
 */
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.Authorization;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Core
{
    public class ConfigureGlobalAuthenticationSettings : IConfigureOptions<GlobalAuthenticationSettings>
    {
        private readonly ISettingsProvider _settingsProvider;

        public ConfigureGlobalAuthenticationSettings(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public void Configure(GlobalAuthenticationSettings options)
        {
            options.AllowSelfEmailUpdate = _settingsProvider.GetBool("Auth.AllowSelfEmailUpdate", true);
            options.AllowChangePassword = _settingsProvider.GetBool("Auth.AllowChangePassword", true);
            // The cast gives the default a string type, so with no key set the logout URL is null.
            options.ExternalLogoutUrl = _settingsProvider.Get("Auth.ExternalLogoutUrl", (string)null);

            options.CookieExpireMinutes = _settingsProvider.CookieExpireMinutes();
            // Both bearer lifetimes default to 30 when their keys are absent. The values are taken
            // as stored, with no clamping.
            options.BearerBasicExpireMinutes = _settingsProvider.GetInt("Auth.Bearer.Basic.Expire", defaultValue: 30);
            options.BearerRobotExpireMinutes = _settingsProvider.GetInt("Auth.Bearer.Robot.Expire", defaultValue: 30);
            options.CookieValidateInterval = _settingsProvider.CookieValidateInterval();
            // BypassBasicAuthRestriction is filled from the key Auth.RestrictBasicAuthentication,
            // default false. The stored boolean is copied as is, without inversion.
            options.BypassBasicAuthRestriction = _settingsProvider.GetBool("Auth.RestrictBasicAuthentication", false);
            options.EnableBasicAuthenticationForHostTenant = _settingsProvider.GetBool("Auth.EnableBasicAuthenticationForHostTenant", false);
            options.HostUserLockOutEnabled = _settingsProvider.GetBool("Auth.UserLockOut.IsEnabledForHost", defaultValue: true);
            options.AuthCookieUsePathBase = _settingsProvider.AuthCookieUsePathBase();
            options.ShouldChangePasswordAfterFirstLogin = _settingsProvider.ShouldChangePasswordAfterFirstLogin();
        }
    }
}
