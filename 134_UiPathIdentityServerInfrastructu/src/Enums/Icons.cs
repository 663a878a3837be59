/*
 * Nine lowercase string keys, one per identity provider kind; each value is its field name in
 * lowercase, and as static readonly fields they can't serve as switch case labels.
 */
namespace UiPath.IdentityServer.Infrastructure.Enums
{
    public static class Icons
    {
        public static readonly string Windows = "windows";
        public static readonly string ADFS = "adfs";
        public static readonly string OpenId = "openid";
        public static readonly string Saml2 = "saml2";
        public static readonly string Other = "other";
        public static readonly string Auth0 = "auth0";
        public static readonly string Okta = "okta";
        public static readonly string Google = "google";
        public static readonly string AzureAd = "azuread";
    }
}
