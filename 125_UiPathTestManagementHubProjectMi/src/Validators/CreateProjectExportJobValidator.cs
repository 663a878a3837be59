/*
 * Validates an export-job request: Options must be non-null, and then at least one export flag
 * must be set; both failures report the same error code.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.ProjectMigration.Validators;

public class CreateProjectExportJobValidator : AbstractValidator<CreateProjectExportJobRequest>
{
    public CreateProjectExportJobValidator()
    {
        this.RuleFor(x => x.Options)
            .NotNull()
            .WithMessage(ErrorCodes.Validation_TestManagement_Invalid_ProjectExportJob_Options)
            .DependentRules(() =>
            {
                this.RuleFor(x => x.Options)
                    .Must(x => x.ExportTestSets || x.ExportTestCases || x.ExportRequirements)
                    .WithMessage(ErrorCodes.Validation_TestManagement_Invalid_ProjectExportJob_Options);
            });
    }
}
