/*
 * Checks the legacy automation update command, which is marked obsolete in favour of
 * UpdateTestCaseAutomationRequestValidator. Its only rule requires a test case id that is not
 * null, empty or the default value of its type, and it reports the blank-id error code.
 */
using System;
using FluentValidation;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using static UiPath.TestManagementHub.Common.Validators.ErrorCodes;

namespace UiPath.TestManagementHub.TestManagement.Validators;

[Obsolete("Use UpdateTestCaseAutomationRequestValidator instead")]
public sealed class UpdateTestCaseAutomationLegacyValidator : AbstractValidator<UpdateTestCaseAutomationLegacy>
{
    public UpdateTestCaseAutomationLegacyValidator()
    {
        RuleFor(x => x.TestCaseId)
            .NotEmpty()
            .WithMessage(Validation_TestManagement_TestCase_ID_Cannot_Be_Blank);
    }
}
