/*
 * Validates a connector update by applying the shared ValidateName rule, given 255, to the name
 * and the shared ValidateDescription rule to the description.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public class UpdateConnectorRequestValidator : AbstractValidator<UpdateConnectorRequest>
{
    public UpdateConnectorRequestValidator()
    {
        RuleFor(c => c.Name).ValidateName(255);

        RuleFor(c => c.Description).ValidateDescription();
    }
}
