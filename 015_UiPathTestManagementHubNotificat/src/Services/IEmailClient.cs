/*
 * Abstracts sending a MimeKit message; implementations are disposed asynchronously.
 */
using MimeKit;

namespace UiPath.TestManagementHub.Notification.Services;

public interface IEmailClient : IAsyncDisposable
{
    Task SendAsync(MimeMessage message);
}
