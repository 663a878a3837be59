/*
 * Reasons a login can fail; the default value is UnknownError.
 */
namespace UiPath.Core.Enums
{
    public enum LoginError
    {
        UnknownError,
        InvalidUser,
        CannotConnectToADDomain,
        ConfirmEmailError
    }
}
