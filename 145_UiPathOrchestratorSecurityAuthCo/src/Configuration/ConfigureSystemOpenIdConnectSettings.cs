/*
 * Fills every property of the system-wide OpenID Connect options from the
 * ExternalAuth.System.OpenIdConnect keys. It is the only configurator here that supplies client
 * id, client secret, redirect URIs, response type and response mode.
 */
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Security.Auth.Common.Configuration
{
    public class ConfigureSystemOpenIdConnectSettings : IConfigureOptions<SystemOpenIdConnectSettings>
    {
        private readonly ISettingsProvider _settingsProvider;

        public ConfigureSystemOpenIdConnectSettings(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public void Configure(SystemOpenIdConnectSettings options)
        {
            options.Enabled = _settingsProvider.SystemOpenIdAuthenticationEnabled();
            options.Audience = _settingsProvider.Get<string>("ExternalAuth.System.OpenIdConnect.Audience");
            options.ClientId = _settingsProvider.Get<string>("ExternalAuth.System.OpenIdConnect.ClientId");
            options.Authority = _settingsProvider.Get<string>("ExternalAuth.System.OpenIdConnect.Authority");
            options.ClientSecret = _settingsProvider.Get<string>("ExternalAuth.System.OpenIdConnect.ClientSecret");
            options.RedirectUri = _settingsProvider.Get<string>("ExternalAuth.System.OpenIdConnect.RedirectUri");
            // The defaults are the standard OpenID Connect hybrid-flow response type and the
            // response mode that posts results back as form fields.
            options.ResponseType = _settingsProvider.Get<string>("ExternalAuth.System.OpenIdConnect.ResponseType", "code id_token");
            options.ResponseMode = _settingsProvider.Get<string>("ExternalAuth.System.OpenIdConnect.ResponseMode", "form_post");
            // Reads its own key rather than Auth.OAuth.RequireHttpsMetadata, so it can differ from
            // the access-token settings; the default is true.
            options.RequireHttpsMetadata = _settingsProvider.GetBool("ExternalAuth.System.OpenIdConnect.RequireHttpsMetadata", true);
            options.PostLogoutRedirectUri = _settingsProvider.Get<string>("ExternalAuth.System.OpenIdConnect.PostLogoutRedirectUri");
        }
    }
}
