/*
 * Validates the same label request type with null and empty checks, plus the shared name rule on
 * Label, which receives 255 as its argument.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public sealed class CreateObjectLabelValidator : AbstractValidator<CreateObjectLabelRequest>
    {
        public CreateObjectLabelValidator()
        {
            // WithMessage applies only to NotEmpty, so a null Label fails NotNull with the
            // library's default message and also fails NotEmpty.
            RuleFor(x => x.Label).NotNull().NotEmpty().WithMessage(ErrorCodes.Validation_TestManagement_Label_Cannot_Be_Blank);
            CustomValidationRules.ValidateName(RuleFor(x => x.Label), 255);
            RuleFor(x => x.ObjectType).NotNull().NotEmpty().WithMessage(ErrorCodes.Validation_Common_Type_Cannot_Be_Blank);
            RuleFor(x => x.ProjectId).NotNull().NotEmpty().WithMessage(ErrorCodes.Validation_TestManagement_ProjectId_Cannot_Be_Empty);
        }
    }
}
