/*
 * Sends one email per command by building a MIME message from the command and the sender settings,
 * then delivering it through a client from IEmailClientFactory. A fresh client is created for
 * every call, which means a fresh SMTP connection when notifications are enabled, and it is
 * disposed when the send finishes. The body is plain text or HTML depending on the command's
 * format, and HTML bodies can carry inline images referenced by content ID.
 */
using MimeKit;
using UiPath.TestManagementHub.Notification.Abstractions.Models;
using UiPath.TestManagementHub.Notification.Abstractions.Commands;
using UiPath.TestManagementHub.Notification.Services;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Notification.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Notification.Services.Impl
{
    public class EmailSendingService : IEmailSendingService
    {
        private readonly IEmailClientFactory _emailClientFactory;

        public EmailSendingService(
            IEmailClientFactory emailClientFactory)
        {
            _emailClientFactory = emailClientFactory ?? throw new ArgumentNullException(nameof(emailClientFactory));
        }

        public async Task SendEmailAsync(
            SendEmailCommand command,
            EmailSettings emailSettings)
        {
            // With no recipients the method returns before any connection is opened.
            if (!command.Recipients.Any())
            {
                return;
            }

            // The client is created before the message is built, so if an address fails to parse,
            // await using still closes the connection.
            await using IEmailClient emailClient = await _emailClientFactory.CreateAsync(emailSettings);
            MimeMessage message = GetMessage(command, emailSettings);

            await emailClient.SendAsync(message);
        }

        private static MimeMessage GetMessage(SendEmailCommand command, EmailSettings emailSettings)
        {
            MimeMessage message = GetMessageBody(command);

            foreach (string recipientAddress in command.Recipients)
            {
                message.To.Add(MailboxAddress.Parse(recipientAddress));
            }

            MailboxAddress from = MailboxAddress.Parse(emailSettings.FromAddress);

            // An empty display name keeps whatever name MailboxAddress.Parse read from
            // FromAddress.
            if (!string.IsNullOrEmpty(emailSettings.FromDisplayName))
            {
                from.Name = emailSettings.FromDisplayName;
            }

            message.From.Add(from);

            return message;
        }

        private static MimeMessage GetMessageBody(SendEmailCommand command)
        {
            if (command.Format == EmailTextFormat.Html)
            {
                return GetMessageHTMLBody(command);
            }

            return GetMessageTextBody(command);
        }

        private static MimeMessage GetMessageTextBody(SendEmailCommand command)
        {
            MimeMessage message = new()
            {
                Subject = command.Subject,
                Body = new TextPart(MimeKit.Text.TextFormat.Plain) 
                {  
                    Text = command.Body
                }
            };

            return message;
        }

        private static MimeMessage GetMessageHTMLBody(SendEmailCommand command)
        {
            var message = new MimeMessage()
            {
                Subject = command.Subject
            };

            var builder = new BodyBuilder();

            // A null LinkedResources list means no inline images. Otherwise each resource is read
            // from its file path and tagged with its ContentId, so the HTML body can refer to it
            // as cid:ContentId.
            command.LinkedResources?.ForEach((EmailLinkedResourceDto linkedResource) =>
            {
                // Add the image and get a MimeEntity with the ContentId we can use in the HTML
                var image = builder.LinkedResources.Add(linkedResource.FilePath);
                image.ContentId = linkedResource.ContentId;
            });

            builder.HtmlBody = command.Body;
            message.Body = builder.ToMessageBody();
            return message;
        }
    }
}
