/*
 * Validates a test step update. The test case id must be non-empty, and the clipboard data may
 * hold at most MAX_EXPECTED_RESULT_LENGTH characters, with null passing. The description follows
 * the shared rules.
 */
using FluentValidation;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Validators;
using static UiPath.TestManagementHub.Common.Validators.ErrorCodes;

namespace UiPath.TestManagementHub.TestManagement.Validators;
public class UpdateTestStepRequestValidator : AbstractValidator<UpdateTestStepRequest>
{
    /// <summary>
    /// Here this constant serves only as the clipboard data limit, so changing it moves that limit.
    /// Because it is public, other code can read the value too.
    /// </summary>
    public const int MAX_EXPECTED_RESULT_LENGTH = 255;

    public UpdateTestStepRequestValidator()
    {
        RuleFor(x => x.TestCaseId)
            .NotEmpty()
            .WithMessage(Validation_TestManagement_TestCase_ID_Cannot_Be_Blank);

        RuleFor(x => x.ClipboardData)
            .MaximumLength(MAX_EXPECTED_RESULT_LENGTH)
            .WithMessage(Validation_TestManagement_TestStep_ClipboardData_Too_Long);

        CustomValidationRules.ValidateDescription(RuleFor(c => c.Description));
    }
}
