/*
 * Fills IdentityProviderSettings whenever the options system materializes it. Most values come
 * from the Orchestrator settings provider under the IDP.* keys, each with a fallback. The client
 * application data comes from the ClientApplications section of IConfiguration, which
 * AddInternalIdentityProviderConfigSection fills. Consumers such as TokenController read the
 * result through IOptions.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Security.IdentityProvider.Model;

namespace UiPath.Orchestrator.Security.IdentityProvider
{
    public class ConfigureIdentityProviderSettings : IConfigureOptions<IdentityProviderSettings>
    {
        private readonly IConfiguration _configuration;
        private readonly ISettingsProvider _settingsProvider;

        public ConfigureIdentityProviderSettings(ISettingsProvider settingsProvider, IConfiguration configuration)
        {
            _settingsProvider = settingsProvider;
            _configuration = configuration;
        }

        public void Configure(IdentityProviderSettings options)
        {
            // The feature defaults to off. Thumbprints and the signing certificate default to
            // null, the authority to empty, and the version to DefaultVersion, "1.0".
            options.Enabled = _settingsProvider.GetBool("IdentityProviderFeature.Enabled", false);
            options.Authority = _settingsProvider.Get("IDP.Authority", string.Empty);
            options.Version = _settingsProvider.Get("IDP.Version", IdentityProviderConstants.DefaultVersion.ToString());
            options.CurrentTokenThumbprint = _settingsProvider.Get("IDP.CurrentTokenThumbprint", (string)null);
            options.PreviousThumbprint = _settingsProvider.Get("IDP.PreviousTokenThumbprint", (string)null);
            options.SigningCertificate = _settingsProvider.Get("IDP.SigningCertificate", (string)null);
            options.StoreLocation = _settingsProvider.CertificatesStoreLocation();
            // IDP.Scope holds a JSON string array such as ["a","b"]. When it is null or empty,
            // ValidScopes keeps whatever value the options object already had.
            var scopes = _settingsProvider.Get("IDP.Scope", (string)null);
            if (!string.IsNullOrEmpty(scopes))
                options.ValidScopes = JsonConvert.DeserializeObject<string[]>(scopes);
            // Stores the section itself rather than a copy, so values are read from IConfiguration
            // when the section is accessed.
            options.ClientApplications = _configuration.GetSection("ClientApplications");
        }
    }
}
