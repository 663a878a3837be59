/*
 * Audience and authority for multi-tenant access tokens, without the HTTPS-metadata flag that
 * AccessTokenAuthSettings carries.
 */
namespace UiPath.Orchestrator.Security.Auth.Common.Configuration
{
    public class MultiTenantAccessTokenAuthSettings : AuthSettingsBase
    {
        public string Audience { get; internal set; }
        public string Authority { get; internal set; }
    }
}
