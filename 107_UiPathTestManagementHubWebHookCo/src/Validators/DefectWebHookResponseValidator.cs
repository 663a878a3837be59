/*
 * Validates a defect returned by a webhook call, reporting the blank-defect-key error code when
 * Key is null, empty or a default value.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;

namespace UiPath.TestManagementHub.WebHook.Connector.Validators;

public class DefectWebHookResponseValidator : AbstractValidator<DefectWebHookResponseDto>
{
    public DefectWebHookResponseValidator()
    {
        RuleFor(x => x.Key).NotEmpty().WithMessage(ErrorCodes.Validation_WebHookConnector_DefectKey_Cannot_Be_Blank);
    }
}
