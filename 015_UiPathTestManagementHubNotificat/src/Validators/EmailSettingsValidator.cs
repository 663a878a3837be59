/*
 * Validates SMTP email settings in two layers. Field rules cap text lengths at 255 characters and,
 * only while notifications are enabled, require a host, a from address and a port between 1 and
 * 65535. The server rules then try a real connection through IEmailClientFactory.ValidateAsync
 * and, if that succeeds, a login. Because those rules use MustAsync, the validator has to be run
 * asynchronously.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Notification.Abstractions.Models;
using UiPath.TestManagementHub.Notification.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Common.Validators;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Notification.Validators
{
    public class EmailSettingsValidator : AbstractValidator<EmailSettings>
    {
        public EmailSettingsValidator(IEmailClientFactory emailClientFactory, ISettingService settingService)
        {
            // The When condition covers only NotEmpty, so the length limit applies even with
            // notifications disabled.
            RuleFor(x => x.Host)
                .NotEmpty().When(x => x.NotificationsEnabled).WithMessage(ErrorCodes.Validation_EmailSettings_HostCannotBeEmpty)
                .MaximumLength(255).WithMessage(ErrorCodes.Validation_EmailSettings_HostCannotBeLongerThan255Characters);

            RuleFor(x => x.Port)
                .InclusiveBetween(1, 65535).When(x => x.NotificationsEnabled).WithMessage(ErrorCodes.Validation_EmailSettings_PortMustBeBetween1And65535);

            RuleFor(x => x.UserName)
                .MaximumLength(255).WithMessage(ErrorCodes.Validator_EmailSettings_UsernameCannotBeLongerThan255Characters);

            RuleFor(x => x.Password)
                .MaximumLength(255).WithMessage(ErrorCodes.Validator_EmailSettings_PasswordCannotBeLongerThan255Characters);

            RuleFor(x => x.Domain)
                .MaximumLength(255).WithMessage(ErrorCodes.Validator_EmailSettings_DomainCannotBeLongerThan255Characters);

            RuleFor(x => x.FromAddress)
                .NotEmpty().When(x => x.NotificationsEnabled).WithMessage(ErrorCodes.Validator_EmailSettings_FromAddressCannotBeEmpty)
                .MaximumLength(255).WithMessage(ErrorCodes.Validator_EmailSettings_FromAddressCannotBeLongerThan255Characters);

            RuleFor(x => x.FromDisplayName)
                .MaximumLength(255).WithMessage(ErrorCodes.Validator_EmailSettings_FromDisplayNameCannotBeLongerThan255Characters);

            // test email settings
            RuleFor(emailSettings => emailSettings)
                .MustAsync(async (settings, cancellation) => await ValidateEmailSetting(settings, emailClientFactory, settingService))
                .WithMessage(ErrorCodes.Validator_EmailSettings_InvalidSMTPServerSettings)
                .When(settings => settings.NotificationsEnabled)
                .DependentRules(() =>
                {
                    RuleFor(emailSettings => emailSettings)
                        .MustAsync(async (settings, cancellation) => await ValidateEmailSetting(settings, emailClientFactory, settingService, validateCredentials: true))
                        .WithMessage(ErrorCodes.Validator_EmailSettings_InvalidSMTPAuthenticationSettings)
                        .When(settings => settings.NotificationsEnabled);
                });
        }

        /// <summary>
        /// Any exception, whether from the setting lookup, the connection or the login, becomes
        /// false, so the rule message is the only sign of which stage failed.
        /// </summary>
        private static async Task<bool> ValidateEmailSetting(
            EmailSettings emailSettings,
            IEmailClientFactory emailClientFactory,
            ISettingService settingService,
            bool validateCredentials = false)
        {
            try
            {
                if (validateCredentials) { await HandlePassword(emailSettings, settingService); }

                await emailClientFactory.ValidateAsync(emailSettings, validateCredentials);

                return true;
            }
            catch
            {
                return false;
            }
        }

        private static async Task HandlePassword(EmailSettings emailSettings, ISettingService settingService)
        {
            // When the password is exactly "***", the stored EmailSettings password is used
            // instead. This changes the caller's object, which keeps that password after
            // validation.
            if (emailSettings.Password == "***")
            {
                // The lookup and parsing run through Retry.IfThrowsAsync, and any exception that
                // still escapes becomes false in ValidateEmailSetting.
                await Retry.IfThrowsAsync(
                async () =>
                {
                    SettingDto persistedSettings = await settingService.GetAsync("EmailSettings");
                    // The stored setting's Value is converted to a string and parsed as JSON into
                    // an EmailSettings.
                    EmailSettings persistedSettingsJson = JsonConvert.DeserializeObject<EmailSettings>(persistedSettings.Value.ToString());
                    emailSettings.Password = persistedSettingsJson.Password;
                });
            }
        }
    }
}
