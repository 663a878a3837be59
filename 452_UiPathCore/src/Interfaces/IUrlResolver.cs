/*
 * Builds password-reset and e-mail confirmation URLs from a user id and a code.
 */
namespace UiPath.Core.Interfaces
{
    public interface IUrlResolver
    {
        string GetResetPasswordUrl(long userId, string code);

        string GetEmailConfirmationUrl(long userId, string code);
    }
}
