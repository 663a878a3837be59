/*
 * Fills the service-to-service access-token options when the options framework first builds them.
 * It reads the S2S switch, an S2S-specific audience key and the authority key it shares with the
 * user access-token configurator.
 */
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Security.Auth.Common.Configuration
{
    public class ConfigureIdentityServerS2SAccessTokenAuthSettings  : IConfigureOptions<IdentityServerS2SAccessTokenAuthSettings> 
    {
        private readonly ISettingsProvider _settingsProvider;

        public ConfigureIdentityServerS2SAccessTokenAuthSettings(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public void Configure(IdentityServerS2SAccessTokenAuthSettings options)
        {
            options.Enabled = _settingsProvider.IdentityServerS2SAccessTokenAuthenticationEnabled();
            options.Audience = _settingsProvider.Get<string>("IdentityServer.Integration.S2SOrchestratorApiAudience");
            options.Authority = _settingsProvider.Get<string>("IdentityServer.Integration.Authority");
            // Same key and default of true as the robot and user configurators, so one setting
            // controls HTTPS metadata for all three.
            options.RequireHttpsMetadata = _settingsProvider.GetBool("Auth.OAuth.RequireHttpsMetadata", true);
        }
    }
}
