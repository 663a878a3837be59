/*
 * Fills the robot access-token options when the options framework builds them. Enabled also
 * becomes true whenever IdentityServer user access tokens are enabled.
 */
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Security.Auth.Common;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Security.Auth.Common.Configuration
{
    public class ConfigureRobotAccessTokenAuthSettings : IConfigureOptions<RobotAccessTokenAuthSettings>
    {
        private readonly ISettingsProvider _settingsProvider;

        public ConfigureRobotAccessTokenAuthSettings(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public void Configure(RobotAccessTokenAuthSettings options)
        {
            options.Enabled = _settingsProvider.RobotAuthenticationEnabled();
            // Audience is read with "Orchestrator" as its default value, and authority with an
            // empty string.
            options.Audience = _settingsProvider.Get("Auth.OAuth.OrchestratorOAuthAudience", "Orchestrator");
            options.Authority = _settingsProvider.Get("Auth.OAuth.SharedRobotOAuthAuthority", string.Empty);
            options.RequireHttpsMetadata = _settingsProvider.GetBool("Auth.OAuth.RequireHttpsMetadata", true);
        }
    }
}
