/*
 * Fills the multi-tenant access-token options from the ExternalAuth.AccessTokenAuth keys. The
 * target type derives directly from AuthSettingsBase, so it has no HTTPS-metadata flag to assign.
 */
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Security.Auth.Common.Configuration
{
    public class ConfigureMultiTenantAccessTokenAuthSettings : IConfigureOptions<MultiTenantAccessTokenAuthSettings>
    {
        private readonly ISettingsProvider _settingsProvider;

        public ConfigureMultiTenantAccessTokenAuthSettings(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public void Configure(MultiTenantAccessTokenAuthSettings options)
        {
            options.Enabled = _settingsProvider.MultiTenantAccessTokenAuthenticationEnabled();
            // Both audience and authority pass string.Empty as the default value.
            options.Audience = _settingsProvider.Get("ExternalAuth.AccessTokenAuth.Audience", string.Empty);
            options.Authority = _settingsProvider.Get("ExternalAuth.AccessTokenAuth.Authority", string.Empty);
        }
    }
}
