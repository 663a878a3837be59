/*
 * Validates a request to create a defect from a test case log, and requires both TestCaseId and
 * TestExecutionId.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public class CreateDefectFromTestCaseLogRequestValidator : AbstractValidator<CreateDefectFromTestCaseLogRequest>
{
    public CreateDefectFromTestCaseLogRequestValidator()
    {
        RuleFor(x => x.TestCaseId).NotEmpty().WithMessage(ErrorCodes.Validation_Common_Id_Cannot_Be_Blank);
        // Both ids report the same error code, so the code does not say which one was blank.
        RuleFor(x => x.TestExecutionId).NotEmpty().WithMessage(ErrorCodes.Validation_Common_Id_Cannot_Be_Blank);
    }
}
