/*
 * Validates outgoing email settings with FluentValidation rules that the constructor registers.
 * The server host, port and sender address must be present and in range only when notifications
 * are enabled. Every text field is limited to 255 characters regardless of that flag.
 */
namespace UiPath.TestManagementHub.Notification.Abstractions.Validators
{
    using FluentValidation;

    using Models;

    using Common.Validators;
    using static Common.Validators.ErrorCodes;

    public class EmailSettingsValidator : AbstractValidator<EmailSettings>
    {
        public EmailSettingsValidator() : base()
        {
            // The When condition covers only NotEmpty, which precedes it, so an overlong host
            // fails even with notifications off.
            RuleFor(x => x.Host)
                .NotEmpty()
                .When(x => x.NotificationsEnabled)
                .WithMessage(Validation_EmailSettings_HostCannotBeEmpty)
                .MaximumLength(255)
                .WithMessage(Validation_EmailSettings_HostCannotBeLongerThan255Characters);
            // With notifications disabled, Port 0 passes; enabled, 0 or 65536 fails while 1 and
            // 65535 pass.
            RuleFor(x => x.Port)
                .InclusiveBetween(1, 65535)
                .When(x => x.NotificationsEnabled)
                .WithMessage(Validation_EmailSettings_PortMustBeBetween1And65535);
            // A null value passes a MaximumLength check in FluentValidation, so these optional
            // fields may be left unset.
            RuleFor(x => x.UserName).MaximumLength(255).WithMessage(Validator_EmailSettings_UsernameCannotBeLongerThan255Characters);
            RuleFor(x => x.Password).MaximumLength(255).WithMessage(Validator_EmailSettings_PasswordCannotBeLongerThan255Characters);
            RuleFor(x => x.Domain).MaximumLength(255).WithMessage(Validator_EmailSettings_DomainCannotBeLongerThan255Characters);
            RuleFor(x => x.FromAddress)
                .NotEmpty()
                .When(x => x.NotificationsEnabled)
                .WithMessage(Validator_EmailSettings_FromAddressCannotBeEmpty)
                .MaximumLength(255)
                .WithMessage(Validator_EmailSettings_FromAddressCannotBeLongerThan255Characters);
            RuleFor(x => x.FromDisplayName).MaximumLength(255).WithMessage(Validator_EmailSettings_FromDisplayNameCannotBeLongerThan255Characters);
        }
    }
}
