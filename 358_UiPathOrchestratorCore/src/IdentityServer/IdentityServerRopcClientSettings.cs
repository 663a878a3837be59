/*
 * Settings for the Ropc identity client: a fixed client id plus a secret and an enabled flag read
 * from configuration.
 */
namespace UiPath.Orchestrator.Core.IdentityServer
{
    using UiPath.Orchestrator.Configuration;

    public class IdentityServerRopcClientSettings
    {
        public string ClientId { get; } = IdentityWellknownClients.OrchestratorRopc;

        public string ClientSecret { get; set; }

        public bool Enabled { get; set; }

        public static IdentityServerRopcClientSettings FromConfig(ISettingsProvider settingsProvider, IdentityServerRopcClientSettings config = null)
        {
            config ??= new IdentityServerRopcClientSettings();
            // The Auth.Ropc secret wins; the IdentityServer integration secret is used only when
            // the first is null.
            config.ClientSecret = settingsProvider.Get<string>("Auth.Ropc.ClientSecret") ?? settingsProvider.Get<string>("IdentityServer.Integration.ClientSecret");
            // Enabled only when OpenID Connect external auth is on and the CloudRPA instance flag
            // is off.
            config.Enabled = settingsProvider.GetBool("ExternalAuth.System.OpenIdConnect.Enabled") && !settingsProvider.GetBool("CloudRPA.Instance.Enabled");

            return config;
        }
    }
}
