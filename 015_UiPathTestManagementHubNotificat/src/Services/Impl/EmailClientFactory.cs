/*
 * Opens SMTP connections for outgoing mail and checks SMTP settings. CreateAsync returns a shared
 * do-nothing client when notifications are disabled. Otherwise it connects with STARTTLS, logs in
 * only when a user name is set, and hands the connected MailKit client to a MailKitSmtpClient
 * wrapper, which disconnects it on disposal. ValidateAsync repeats the connect and optional login
 * on a throwaway client and signals failure only by throwing, which the settings validator turns
 * into a rule result.
 */
using System.Diagnostics.CodeAnalysis;
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.Extensions.Logging;
using System.Net;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Notification.Abstractions.Models;


namespace UiPath.TestManagementHub.Notification.Services.Impl
{
    public class EmailClientFactory : IEmailClientFactory
    {
        /// <summary>
        /// One instance serves every disabled-notifications call, since NullEmailClient holds no
        /// state and disposing it does nothing.
        /// </summary>
        private static readonly NullEmailClient NullEmailClient = new();
        private readonly ILogger<EmailClientFactory> _logger;

        public EmailClientFactory(ILogger<EmailClientFactory> logger) => _logger = logger;

        public async Task<IEmailClient> CreateAsync(EmailSettings emailSettings)
        {
            if (!emailSettings.NotificationsEnabled)
            {
                return NullEmailClient;
            }

            var smtpClient = new SmtpClient();
            // This check runs only in debug builds; in release a null Port makes the Value access
            // below throw InvalidOperationException.
            System.Diagnostics.Debug.Assert(emailSettings.Port.HasValue, "This is enforced during setting validation.");
            await smtpClient.ConnectAsync(emailSettings.Host, emailSettings.Port!.Value, SecureSocketOptions.StartTls);
            if (!string.IsNullOrEmpty(emailSettings.UserName))
            {
                
                // A non-empty Domain selects the three-argument credential, so user name, password
                // and domain are all sent to the server login.
                var credential = string.IsNullOrEmpty(emailSettings.Domain)
                    ? new NetworkCredential(emailSettings.UserName, emailSettings.Password)
                    : new NetworkCredential(emailSettings.UserName, emailSettings.Password, emailSettings.Domain);
                await smtpClient.AuthenticateAsync(credential);
            }
            return new MailKitSmtpClient(smtpClient, _logger);
        }

        [ExcludeFromCodeCoverage]
        public async Task ValidateAsync(
            EmailSettings emailSettings,
            bool validateCredentials = false)
        {
            if (!emailSettings.NotificationsEnabled)
            {
                return;
            }

            // The client is disposed on leaving the method with no explicit disconnect, since only
            // the connect and login have to succeed.
            using var smtpClient = new SmtpClient();

            await smtpClient.ConnectAsync(emailSettings.Host, emailSettings.Port!.Value, SecureSocketOptions.StartTls);

            if (validateCredentials)
            {
                await ValidateCredentialsAsync(smtpClient, emailSettings);
            }
        }

        [ExcludeFromCodeCoverage]
        private static async Task ValidateCredentialsAsync(
        SmtpClient smtpClient,
        EmailSettings emailSettings)
        {
            // This uses the white-space check, so a user name of only spaces skips login here,
            // while CreateAsync would still attempt it.
            if (!emailSettings.UserName.IsNullOrWhiteSpace())
            {
                var credential = emailSettings.Domain.IsNullOrWhiteSpace()
                        ? new NetworkCredential(emailSettings.UserName, emailSettings.Password)
                        : new NetworkCredential(emailSettings.UserName, emailSettings.Password, emailSettings.Domain);

                await smtpClient.AuthenticateAsync(credential);
            }
        }
    }
}
