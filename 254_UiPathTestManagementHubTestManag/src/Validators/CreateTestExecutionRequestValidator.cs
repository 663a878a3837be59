/*
 * Validates a test-execution creation request: it needs a project id, at least one test case id
 * with no empty entries, the shared name and description rules, and source details whose presence
 * depends on the source.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public class CreateTestExecutionRequestValidator : AbstractValidator<CreateTestExecutionRequest>
{
    public CreateTestExecutionRequestValidator()
    {
        RuleFor(x => x.ProjectId)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_TestManagement_ProjectId_Cannot_Be_Empty);
        RuleFor(x => x.TestCaseIds)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_TestManagement_TestCase_ID_Cannot_Be_Blank);
        // The list-level rule above catches a null or empty list, and this one checks each entry,
        // so a list with one empty id still fails.
        RuleForEach(x => x.TestCaseIds)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_TestManagement_TestCase_ID_Cannot_Be_Blank);
        RuleFor(c => c.Name).ValidateName();
        RuleFor(c => c.Description).ValidateDescription();
        // The two rules are paired: ThirdParty requires source details and any other source
        // forbids them, so exactly one of them applies to each request.
        RuleFor(c => c.SourceDetails)
            .NotEmpty()
            .When(c => c.Source == Source.ThirdParty)
            .WithMessage(ErrorCodes.Validation_TestManagement_SourceDetails_Cannot_Be_Empty_For_ThirdParty);
        RuleFor(c => c.SourceDetails)
            .Empty()
            .When(c => c.Source != Source.ThirdParty)
            .WithMessage(ErrorCodes.Validation_TestManagement_SourceDetails_Must_Be_Empty_For_Not_ThirdParty);
    }
}
