/*
 * Checks a test step creation request: the owning test case id must be present, the clipboard data
 * is length-limited and the description uses the shared rule.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class CreateTestStepRequestValidator : AbstractValidator<CreateTestStepRequest>
    {
        /// <summary>
        /// Upper bound on ClipboardData length: 255 characters pass and 256 fail; MaximumLength
        /// does not check a null value, so null passes.
        /// </summary>
        public const int ClipboardDataMaxLength = 255;

        public CreateTestStepRequestValidator()
        {
            RuleFor(x => x.TestCaseId)
                .NotEmpty()
                .WithMessage(x => ErrorCodes.Validation_Common_Id_Cannot_Be_Blank);

            RuleFor(x => x.ClipboardData)
                .MaximumLength(ClipboardDataMaxLength)
                .WithMessage(x => ErrorCodes.Validation_TestManagement_TestStep_ClipboardData_Too_Long);

            CustomValidationRules.ValidateDescription(RuleFor(c => c.Description));
        }
    }
}
