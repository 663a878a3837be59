using UiPath.TestManagementHub.Notification.Abstractions.Models;

namespace UiPath.TestManagementHub.Notification.Services;

public interface IEmailClientFactory
{
    /// <summary>
    /// Returns a client built from the given settings; the caller owns and disposes it.
    /// </summary>
    Task<IEmailClient> CreateAsync(EmailSettings emailSettings);

    /// <summary>
    /// Attempt to create and connect to the email server and optionally authenticate.
    /// </summary>
    /// <param name="validateCredentials">If true, attempt to authenticate with the email settings' username and password as well.</param>
    Task ValidateAsync(EmailSettings emailSettings, bool validateCredentials = false);
}
