/*
 * Holds the string constants for multi-tenant OpenID Connect sign-in. These are setting keys that
 * share the "OpenId_" prefix, the authentication scheme name "oidc", and the texts used to spot a
 * correlation failure or an expired client secret.
 */
namespace UiPath.IdentityServer.Common
{
    public static class MultiTenantOpenIdConnectConstants
    {
        public const string ClientId = "OpenId_ClientId";
        public const string Authority = "OpenId_Authority";
        public const string TenancyName = "OpenId_TenancyName";
        public const string ClientSecret = "OpenId_ClientSecret";
        public const string ExternalLogoutUrl = "OpenId_ExternalLogoutUrl";
        public const string PostLogoutRedirectUri = "OpenId_PostLogoutRedirectUri";
        public const string ChallengeParameters = "OpenId_ChallengeParameters";
        public const string MultiTenantAuthenticationScheme = "oidc";
        public const string CorrelationFailedMessage = "Correlation failed.";
        /// <summary>
        /// The code is kept as a string, not a number.
        /// </summary>
        public const string ClientSecretExpiredErrorCode = "7000215";
    }
}
