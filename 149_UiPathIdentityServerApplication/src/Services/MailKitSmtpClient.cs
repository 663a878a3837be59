/*
 * Adapts the application's mail abstraction to a MailKit SmtpClient. SendAsync chooses the sender
 * details, turns the MailMessage into a MIME message and hands it to the injected client.
 * DisposeAsync sends QUIT and then disposes that client. The client is used as given, so it must
 * already be connected, and authenticated if the server needs it, before SendAsync is called.
 */
using MailKit;
using MailKit.Net.Smtp;
using MimeKit;
using System;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Services.Models;

namespace UiPath.IdentityServer.Application.Services
{
    public class MailKitSmtpClient : IMailClient
    {
        private readonly SmtpClient _innerClient;
        private readonly ISenderDetails _defaultSenderDetails;
        private bool _disposed;

        public MailKitSmtpClient(SmtpClient smtpClient, ISenderDetails defaultSenderDetailsConfig = null)
        {
            _innerClient = smtpClient;
            _defaultSenderDetails = defaultSenderDetailsConfig;
        }

        public Task SendAsync(MailMessage mailMessage, ISenderDetails senderDetails = null)
        {
            // A per-call sender overrides the constructor default. At least one of the two must be
            // non-null, because CreateMimeMessage reads the sender's fields.
            if (senderDetails == null)
            {
                senderDetails = _defaultSenderDetails;
            }

            var mimeMessage = CreateMimeMessage(mailMessage, senderDetails);

            return _innerClient.SendAsync(new FormatOptions(), mimeMessage);
        }

        public async ValueTask DisposeAsync()
        {
            if (_innerClient == null || _disposed)
            {
                return;
            }

            // The using block disposes the client even if DisconnectAsync throws, and _disposed is
            // set only after a clean disconnect.
            using (_innerClient)
            {
                await _innerClient.DisconnectAsync(quit: true);
            }

            _disposed = true;
        }

        private static MimeMessage CreateMimeMessage(MailMessage mailMessage, ISenderDetails senderDetails)
        {
            var textFormat = mailMessage.IsBodyHtml ? "html" : "plain";

            var mimeMessage = new MimeMessage
            {
                Subject = mailMessage.Subject,
                Body = new TextPart(textFormat)
                {
                    Text = mailMessage.Body
                }
            };

            // To holds a single address string, and MailboxAddress.Parse throws on text it cannot
            // parse.
            mimeMessage.To.Add(MailboxAddress.Parse(mailMessage.To));
            mimeMessage.From.Add(new MailboxAddress(senderDetails.FromDisplayName, senderDetails.FromAddress));

            return mimeMessage;
        }
    }
}
