/*
 * Sends templated email through the SendGrid client, building the message from sender, recipient,
 * template id and dynamic template data. Any status other than 202 Accepted is logged and turned
 * into an exception.
 */
using System;
using System.Threading.Tasks;
using IdentityModel;
using SendGrid;
using SendGrid.Helpers.Mail;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Services.Models;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.Application.Services
{
    public class SendGridEmailService : ISendGridEmailService
    {
        private readonly ISendGridClient _sendGridClient;
        private readonly IUiPathLogger<SendGridEmailService> _logger;

        public SendGridEmailService(ISendGridClient sendGridClient, IUiPathLogger<SendGridEmailService> logger)
        {
            _sendGridClient = sendGridClient;
            _logger = logger;
        }

        public async Task SendEmailAsync(SendGridEmail sendGridEmail)
        {
            var sendGridMessage = new SendGridMessage();
            sendGridMessage.SetFrom(sendGridEmail.FromAddress, sendGridEmail.FromName);
            sendGridMessage.AddTo(sendGridEmail.ToAddress);
            sendGridMessage.SetTemplateId(sendGridEmail.TemplateId);
            sendGridMessage.SetTemplateData(sendGridEmail.DynamicTemplateData);
            var response = await _sendGridClient.SendEmailAsync(sendGridMessage);

            // Only 202 counts as success; any other code, including other 2xx codes, throws.
            if (response.StatusCode != System.Net.HttpStatusCode.Accepted)
            {
                // The response body is read only on failure, for the log entry.
                var responseBody = response.Body.ReadAsStringAsync().Result;

                // The recipient is logged twice: as a SHA-512 hash marked not PII, and raw marked
                // as PII.
                _logger.LogError("SendGrid failed to send email to emailshar {shar} email {email} with Response Code {code}, body {body}", sendGridEmail.ToAddress.ToSha512().AsNotPii(), sendGridEmail.ToAddress.AsPii(), response.StatusCode.AsNotPii(), responseBody.AsPii());

                // The exception message carries only the hashed address, not the raw one.
                throw new InvalidOperationException($"SendGrid failed to send email to {sendGridEmail.ToAddress.ToSha512()}");
            }
        }
    }
}
