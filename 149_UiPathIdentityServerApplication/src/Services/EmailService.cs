/*
 * Sends an HTML email to a user through SMTP settings read for the user's master partition.
 * SendEmailAsync returns early when the application settings turn sending off. Otherwise it builds
 * a configuration with GetSmtpClientConfigurationAsync, asks the mail client factory for a client,
 * sends one message to the user's address and disposes the client asynchronously. Any failure
 * while building the configuration, creating the client or sending is rethrown as an SmtpException
 * with a resource message, so callers see a single exception type. The SMTP password is stored
 * protected and is unprotected with a protector created for the partition that owns the password
 * setting.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.DataProtection;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Services.Models;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Resources.Server;

namespace UiPath.IdentityServer.Application.Services
{
    public sealed class EmailService : IEmailService
    {
        private readonly ISettingService _settingService;
        private readonly IUiPathDataProtectionProvider _dataProtectorProvider;
        private readonly ILogger<EmailService> _logger;
        private readonly AppSettings _appSettings;
        private readonly IMailClientFactory _mailClientFactory;

        public EmailService(
            ISettingService settingService,
            IUiPathDataProtectionProvider dataProtectorProvider,
            ILogger<EmailService> logger,
            IOptions<AppSettings> options,
            IMailClientFactory mailClientFactory)
        {
            _settingService = settingService;
            _dataProtectorProvider = dataProtectorProvider;
            _logger = logger;
            _appSettings = options.Value;
            _mailClientFactory = mailClientFactory;
        }

        public async Task SendEmailAsync(ApplicationUser user, string subject, string body)
        {
            // Only an explicit false stops sending, and the check runs before any settings are
            // read, so nothing is fetched when sending is off.
            if (_appSettings.SendEmails == false)
            {
                _logger.LogDebug("Sending emails is disabled.");
                return;
            }

            try
            {
                var smtpClientConfiguration = await GetSmtpClientConfigurationAsync(user);
                var client = await _mailClientFactory.CreateForConfigAsync(smtpClientConfiguration);

                // The client is disposed even when SendAsync throws, and that exception still
                // reaches the catch below.
                await using (client)
                {
                    _logger.LogDebug("Sending email message.");
                    // IsBodyHtml is set, so the body is sent as HTML.
                    await client.SendAsync(new Models.MailMessage
                    {
                        To = user.Email,
                        Subject = subject,
                        Body = body,
                        IsBodyHtml = true
                    }, null);
                }
            }
            catch (Exception ex)
            {
                // This also wraps the ArgumentException for a missing host or password setting and
                // the parse errors from the port and flag settings.
                throw new SmtpException(Resource.FailedToSendEmail, ex);
            }
        }

        /// <summary>
        /// Reads the SMTP settings for the user's master partition and turns their string values
        /// into a typed configuration, throwing when the host is empty or the password setting is
        /// absent.
        /// </summary>
        private async Task<SmtpClientConfiguration> GetSmtpClientConfigurationAsync(ApplicationUser user)
        {
            var partitionId = user.MasterPartitionId;

            // Asks for all nine keys in one call, then picks each value out by exact key below.
            var settings = await _settingService.GetBulkPartitionSpecificOrDefaultSettingsAsync(
                new[]
                {
                    "Email.Smtp.Host",
                    "Email.Smtp.Port",
                    "Email.Smtp.UserName",
                    "Email.Smtp.Domain",
                    "Email.Smtp.FromEmail",
                    "Email.Smtp.FromDisplayName",
                    "Email.Smtp.EnableSsl",
                    "Email.Smtp.UseDefaultCredentials",
                    "Email.Smtp.Password"
                },
                partitionId);

            // A key missing from the result yields null rather than an exception.
            var host = settings.FirstOrDefault(s => s.Key == "Email.Smtp.Host")?.Value;
            var port = settings.FirstOrDefault(s => s.Key == "Email.Smtp.Port")?.Value;
            var username = settings.FirstOrDefault(s => s.Key == "Email.Smtp.UserName")?.Value;
            var domain = settings.FirstOrDefault(s => s.Key == "Email.Smtp.Domain")?.Value;
            var fromAddress = settings.FirstOrDefault(s => s.Key == "Email.Smtp.FromEmail")?.Value;
            var fromDisplayName = settings.FirstOrDefault(s => s.Key == "Email.Smtp.FromDisplayName")?.Value;
            var enableSsl = settings.FirstOrDefault(s => s.Key == "Email.Smtp.EnableSsl")?.Value;
            var useDefaultCredentials = settings.FirstOrDefault(s => s.Key == "Email.Smtp.UseDefaultCredentials")?.Value;
            // The whole setting is kept, not just its value, because its PartitionId selects the
            // data protector below.
            var encryptedPassword = settings.FirstOrDefault(s => s.Key == "Email.Smtp.Password");

            if (string.IsNullOrEmpty(host))
            {
                _logger.LogError("Found empty SMTP Host of partitionId {partitionId}.", partitionId);
                throw new ArgumentException("Host can not be empty.");
            }

            if (encryptedPassword is null)
            {
                _logger.LogError("Found null SMTP Password setting of partitionId {partitionId}.", partitionId);
                throw new ArgumentException("Password setting can not be null.");
            }

            var dataProtector = await _dataProtectorProvider.CreateProtectorAsync(encryptedPassword.PartitionId);

            // Only the password setting's partition id is logged, never the password value.
            _logger.LogDebug(
                "Fetched SMTP settings: {@smtpSettings}",
                new { host, port, username, domain, fromAddress, fromDisplayName, enableSsl, useDefaultCredentials, encryptedPasswordPartitionId = encryptedPassword.PartitionId });

            // A missing port becomes 0 and "587" becomes 587, while a non-numeric port throws
            // FormatException. The flags are false when missing and otherwise go through
            // bool.Parse, which accepts "true" in any case and throws on a value such as "yes".
            return new SmtpClientConfiguration
            {
                Host = host,
                Port = port == null ? 0 : int.Parse(port),
                UserName = username,
                Password = dataProtector.Unprotect(encryptedPassword?.Value),
                Domain = domain,
                FromAddress = fromAddress,
                FromDisplayName = fromDisplayName,
                EnableSsl = enableSsl != null && bool.Parse(enableSsl),
                UseDefaultCredentials = useDefaultCredentials != null && bool.Parse(useDefaultCredentials)
            };
        }
    }
}
