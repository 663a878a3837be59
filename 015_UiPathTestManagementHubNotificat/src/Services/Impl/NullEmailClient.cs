/*
 * An email client that drops every message and has nothing to release; the factory returns it when
 * notifications are disabled.
 */
using MimeKit;

namespace UiPath.TestManagementHub.Notification.Services.Impl
{
    public sealed class NullEmailClient : IEmailClient
    {
        public Task SendAsync(MimeMessage message) =>
            Task.CompletedTask;

        public async ValueTask DisposeAsync() =>
            await Task.CompletedTask;
    }
}
