/*
 * Validates a webhook configuration update: Guid.Empty fails the Id rule, and PayloadUrl must be
 * non-empty and at most 255 characters, so a 256-character URL fails with the too-long code.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.Commands;

namespace UiPath.TestManagementHub.WebHook.Connector.Validators;

public class WebHookConfigurationValidator : AbstractValidator<UpdateWebHookConfiguration>
{
    public const int STRING_MAX_LENGTH = 255;
    public WebHookConfigurationValidator()
    {
        RuleFor(x => x.Id).NotEmpty().WithMessage(ErrorCodes.Validation_Common_Id_Cannot_Be_Blank);
        RuleFor(x => x.PayloadUrl).NotEmpty().WithMessage(ErrorCodes.Validation_ServerUrl_Cannot_Be_Blank)
            .MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_ServerUrl_Too_Long);
    }
}
