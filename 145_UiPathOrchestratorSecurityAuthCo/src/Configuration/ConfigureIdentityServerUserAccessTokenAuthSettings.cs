/*
 * Fills the user access-token options from IdentityServer keys. It shares the authority and
 * HTTPS-metadata keys with the S2S configurator and differs only in the enabled check and the
 * audience key.
 */
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Security.Auth.Common.Configuration
{
    public class ConfigureIdentityServerUserAccessTokenAuthSettings : IConfigureOptions<IdentityServerUserAccessTokenAuthSettings>
    {
        private readonly ISettingsProvider _settingsProvider;

        public ConfigureIdentityServerUserAccessTokenAuthSettings(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public void Configure(IdentityServerUserAccessTokenAuthSettings options)
        {
            // True when either the on-prem or the cloud IdentityServer integration key is set.
            options.Enabled = _settingsProvider.IdentityServerUserAccessTokenAuthenticationEnabled();
            options.Audience = _settingsProvider.Get<string>("IdentityServer.Integration.UserOrchestratorApiAudience");
            options.Authority = _settingsProvider.Get<string>("IdentityServer.Integration.Authority");
            options.RequireHttpsMetadata = _settingsProvider.GetBool("Auth.OAuth.RequireHttpsMetadata", true);
        }
    }
}
