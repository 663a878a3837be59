/*
 * Shared OpenID Connect options with two empty subclasses, so the system-wide and multi-tenant
 * variants bind as separate options types. The internal setters limit assignment to this assembly.
 */
namespace UiPath.Orchestrator.Security.Auth.Common.Configuration
{
    public abstract class OpenIdConnectSettings : AuthSettingsBase
    {
        public string Authority { get; internal set; }
        public string ClientId { get; internal set; }
        public string ClientSecret { get; internal set; }
        public string Audience { get; internal set; }

        public string RedirectUri { get; internal set; }
        public string ResponseType { get; internal set; }
        public string ResponseMode { get; internal set; }
        public string PostLogoutRedirectUri { get; internal set; }
        /// <summary>
        /// Stays false unless a configurator assigns it; here only the system configurator does.
        /// </summary>
        public bool RequireHttpsMetadata { get; internal set; }
    }

    public class SystemOpenIdConnectSettings : OpenIdConnectSettings
    {
    }

    public class MultiTenantOpenIdConnectSettings : OpenIdConnectSettings
    {
    }
}
