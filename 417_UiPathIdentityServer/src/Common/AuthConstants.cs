/*
 * Scheme identifiers and sign-in labels for the Azure AD and Google logins; the Azure AD scheme
 * and its label share one text.
 */
namespace UiPath.IdentityServer.Common
{
    public static class AuthConstants
    {
        public const string AzureADAuthenticationScheme = "AzureAD";

        public const string AzureAdDisplayName = "AzureAD";

        public const string GoogleAuthenticationScheme = "google";

        public const string GoogleDisplayName = "SignIn with Google";
    }
}
