/*
 * Validates unlinking a test case log from a defect by requiring non-empty test case, test
 * execution and defect IDs. All three rules share the common blank ID error code, so only the
 * property name on a failure shows which ID was blank.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class UnlinkTestCaseLogFromDefectRequestValidator : AbstractValidator<UnlinkTestCaseLogFromDefectRequest>
    {
        public UnlinkTestCaseLogFromDefectRequestValidator()
        {
            RuleFor(x => x.TestCaseId)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_Common_Id_Cannot_Be_Blank);

            RuleFor(x => x.TestExecutionId)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_Common_Id_Cannot_Be_Blank);

            RuleFor(x => x.DefectId)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_Common_Id_Cannot_Be_Blank);
        }
    }
}
