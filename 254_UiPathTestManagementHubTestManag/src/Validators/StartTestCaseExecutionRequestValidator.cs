/*
 * Checks only that a request to start a test case execution has a non-empty test case ID, and
 * leaves any other fields of the request unchecked.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class StartTestCaseExecutionRequestValidator : AbstractValidator<StartTestCaseExecutionRequest>
    {
        public StartTestCaseExecutionRequestValidator()
        {
            RuleFor(x => x.TestCaseId)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_TestManagement_TestCase_ID_Cannot_Be_Blank);
        }
    }
}
