/*
 * Numeric error codes for the web UI. RedirectWithErrorResult sends them as decimal integers, so
 * changing a value changes what the page receives.
 */
namespace UiPath.IdentityServer.Web.ActionResults
{
    public enum UiErrorCode
    {
        UnknownError = 200,
        InvalidExternalLoginInfo = 213,
        UserIsLockedOut = 214,
        UserLoginRequires2Factor = 215,
        UserIsNotPartOfPartition = 216,
        InvalidExternalIDPLoad = 217,
        PartitionNotFound = 218,
        InvitationNotAccepted = 219,
        ClientSecretHasExpired = 220,
        UserLoginFailed = 221,
        UserIsDisabled = 222,
        ExternalAuthenticationFailedMask = 223,
    }
}
