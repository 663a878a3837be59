/*
 * Wraps a connected MailKit SmtpClient that it owns from construction. SendAsync passes messages
 * straight through, and DisposeAsync sends QUIT, logs any disconnect error instead of rethrowing
 * it, and then disposes the underlying client.
 */
using MailKit.Net.Smtp;
using Microsoft.Extensions.Logging;
using MimeKit;
namespace UiPath.TestManagementHub.Notification.Services.Impl
{
    public sealed class MailKitSmtpClient : IEmailClient
    {
        private readonly SmtpClient _smtpClient;
        private readonly ILogger _logger;

        /// <summary>
        /// Makes a second DisposeAsync call a no-op.
        /// </summary>
        private bool _disposed;

        public MailKitSmtpClient(SmtpClient smtpClient, ILogger logger)
        {
            _smtpClient = smtpClient;
            _logger = logger;
        }

        public async Task SendAsync(MimeMessage message) =>
            await _smtpClient.SendAsync(message);

        public async ValueTask DisposeAsync()
        {
            if (_smtpClient == null || _disposed)
            {
                return;
            }

            // The using block disposes the SmtpClient even when DisconnectAsync throws.
            using (_smtpClient)
            {
                try
                {
                    await _smtpClient.DisconnectAsync(quit: true);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Smtp client threw an exception when trying to disconnect.");
                }
            }

            _disposed = true;
        }
    }
}
