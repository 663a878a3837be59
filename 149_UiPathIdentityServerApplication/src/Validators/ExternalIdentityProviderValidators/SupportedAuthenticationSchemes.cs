/*
 * Holds the authentication scheme name strings for SAML2, OpenID Connect and Windows as
 * compile-time constants.
 */
namespace UiPath.IdentityServer.Application.Validators.ExternalIdentityProviderValidators
{
    internal static class SupportedAuthenticationSchemes
    {
        public const string Saml2 = "Saml2";
        public const string OpenIdConnect = "oidc";
        public const string Windows = "Windows.Scheme";
    }
}
