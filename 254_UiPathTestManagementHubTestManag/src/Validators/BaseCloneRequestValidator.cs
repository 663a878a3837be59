/*
 * Checks a test set clone request before use, and rejects it when SourceId is empty.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public class BaseCloneRequestValidator : AbstractValidator<BaseCloneRequest<CloneTestSetRequest>>
{
    public BaseCloneRequestValidator()
    {
        // NotEmpty fails on null, on the type's default value and on blank strings.
        RuleFor(x => x.SourceId).NotEmpty().WithMessage(ErrorCodes.Validation_TestManagement_SourceId_Cannot_Be_Empty);
    }
}
