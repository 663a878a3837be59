/*
 * Rejects a label deletion request whose Label counts as empty under NotEmpty's rules: null, an
 * empty or whitespace-only string, or the type's default.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public sealed class DeleteObjectLabelValidator : AbstractValidator<DeleteObjectLabelRequest>
{
    public DeleteObjectLabelValidator()
    {
        RuleFor(x => x.Label)
            .NotEmpty()
            .WithMessage(x => ErrorCodes.Validation_TestManagement_Label_Cannot_Be_Blank);
    }
}
