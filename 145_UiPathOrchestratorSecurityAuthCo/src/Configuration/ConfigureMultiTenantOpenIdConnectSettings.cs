/*
 * Assigns only Enabled and Audience on the multi-tenant OpenID Connect options. The other
 * inherited OpenIdConnectSettings properties are not set by this configurator.
 */
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Security.Auth.Common.Configuration
{
    public class ConfigureMultiTenantOpenIdConnectSettings : IConfigureOptions<MultiTenantOpenIdConnectSettings>
    {
        private readonly ISettingsProvider _settingsProvider;

        public ConfigureMultiTenantOpenIdConnectSettings(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public void Configure(MultiTenantOpenIdConnectSettings options)
        {
            options.Enabled = _settingsProvider.MultiTenantOpenIdAuthenticationEnabled();
            // Uses Get<string> with no default value, unlike the access-token configurators, which
            // pass string.Empty.
            options.Audience = _settingsProvider.Get<string>("ExternalAuth.OpenIdConnect.Audience");
        }
    }
}
