/*
 * Validates a defect update request: TmDefectId and Key must each be non-empty, and each failing
 * rule adds its own error code, so a request missing both reports two errors.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;

namespace UiPath.TestManagementHub.WebHook.Connector.Validators;
public class UpdateDefectRequestValidator : AbstractValidator<UpdateDefectRequest>
{
    public UpdateDefectRequestValidator()
    {
        RuleFor(x => x.TmDefectId).NotEmpty().WithMessage(ErrorCodes.Validation_WebHookConnector_TmDefectId_Cannot_Be_Blank);
        RuleFor(x => x.Key).NotEmpty().WithMessage(ErrorCodes.Validation_WebHookConnector_DefectKey_Cannot_Be_Blank);
    }
}
