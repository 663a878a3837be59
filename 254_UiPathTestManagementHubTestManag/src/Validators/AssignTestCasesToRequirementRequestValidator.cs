/*
 * Validates a request that assigns test cases to a requirement: the ID list must not be empty, and
 * no ID in it may be empty.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public class AssignTestCasesToRequirementRequestValidator: AbstractValidator<AssignTestCasesToRequirementRequest>
{
    public AssignTestCasesToRequirementRequestValidator()
    {
        CascadeMode = CascadeMode.Stop;
        RuleFor(x => x.TestCaseIds).NotEmpty().WithMessage(ErrorCodes.Validation_TestManagement_TestCase_ID_Cannot_Be_Blank);
        // Applies the check to each element, and an empty element fails with the same error code
        // as an empty list.
        RuleForEach(x => x.TestCaseIds).NotEmpty().WithMessage(ErrorCodes.Validation_TestManagement_TestCase_ID_Cannot_Be_Blank);
    }
}
