/*
 * Declares no rules, so every automation update request passes validation through this class.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public sealed class UpdateTestCaseAutomationRequestValidator : AbstractValidator<UpdateTestCaseAutomationRequest>
{
    public UpdateTestCaseAutomationRequestValidator()
    {
    }
}
