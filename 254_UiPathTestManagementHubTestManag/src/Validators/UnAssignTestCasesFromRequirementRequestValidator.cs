/*
 * Requires a request to unassign test cases from a requirement to list at least one test case ID,
 * and requires every listed ID to be non-empty.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class UnAssignTestCasesFromRequirementRequestValidator : AbstractValidator<UnAssignTestCasesFromRequirementRequest>
    {
        public UnAssignTestCasesFromRequirementRequestValidator()
        {
            RuleFor(x => x.TestCaseIds)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_TestManagement_TestCase_ID_Cannot_Be_Blank);

            // This check runs on each element and reuses the list's error code, so an empty list
            // and a blank entry give the caller the same message.
            RuleForEach(x => x.TestCaseIds)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_TestManagement_TestCase_ID_Cannot_Be_Blank);
        }
    }
}
