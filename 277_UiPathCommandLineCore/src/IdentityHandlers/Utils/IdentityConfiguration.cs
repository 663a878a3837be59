/*
 * Holds ten settable string properties for endpoints, tenant, user and client credentials, scopes
 * and tokens; nothing validates or defaults them, so each stays null until set.
 */
namespace UiPath.CommandLine.Core.IdentityHandlers.Utils
{
    public class IdentityConfiguration
    {
        public string IdentityServiceUrl { get; set; }
        public string OrchestratorUrl { get; set; }
        public string TenantName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Scopes { get; set; }
        public string RefreshToken { get; set; }
        public string AccessToken { get; set; }
    }
}
