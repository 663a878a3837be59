/*
 * OpenID options per tenant. The options cache expiry defaults to 24 * 60 = 1440 minutes and is
 * nullable.
 */
namespace UiPath.IdentityServer.Application.Settings
{
    public class MultiTenantOpenId
    {
        public bool SaveTokens { get; set; }
        public string ResponseType { get; set; } = "code id_token";
        public double? OptionsCacheExpirationInMinutes { get; set; } = 24 * 60;
        public bool GetClaimsFromUserInfoEndpoint { get; set; } = true;
    }
}
