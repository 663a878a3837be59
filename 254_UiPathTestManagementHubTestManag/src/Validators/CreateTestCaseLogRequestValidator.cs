/*
 * Requires a test-case log request to name both the test case and the test execution it belongs
 * to; each id has its own NotEmpty rule and message, so both can fail together.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public class CreateTestCaseLogRequestValidator : AbstractValidator<CreateTestCaseLogRequest>
{
    public CreateTestCaseLogRequestValidator()
    {
        RuleFor(x => x.TestCaseId)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_TestManagement_TestCase_ID_Cannot_Be_Blank);
        RuleFor(x => x.TestExecutionId)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_TestManagement_TestCase_TestExecutionId_Cannot_Be_Blank);
    }
}
