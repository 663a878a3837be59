/*
 * Builds reset-password and email-confirmation links for a user from a code and a language code.
 */
namespace UiPath.Orchestrator.Core.Interfaces
{
    public interface IUrlResolver
    {
        string GetResetPasswordUrl(long userId, string code, string languageCode);
        string GetEmailConfirmationUrl(long userId, string code, string languageCode);
    }
}
