/*
 * Validates a label creation request. Label must be non-blank and at most 255 characters, and
 * ObjectType and ProjectId must be non-empty.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public sealed class CreateObjectLabelRequestValidator : AbstractValidator<CreateObjectLabelRequest>
    {
        public CreateObjectLabelRequestValidator()
        {
            // Both checks run under the default cascade. An empty string fails only NotEmpty, and
            // a 256-character label fails only MaximumLength.
            RuleFor(x => x.Label).NotEmpty().WithMessage(ErrorCodes.Validation_TestManagement_Label_Cannot_Be_Blank)
                .MaximumLength(255).WithMessage(ErrorCodes.Validation_TestManagement_Label_Too_Long);
            RuleFor(x => x.ObjectType).NotEmpty().WithMessage(ErrorCodes.Validation_Common_Type_Cannot_Be_Blank);
            RuleFor(x => x.ProjectId).NotEmpty().WithMessage(ErrorCodes.Validation_TestManagement_ProjectId_Cannot_Be_Empty);
        }
    }
}
