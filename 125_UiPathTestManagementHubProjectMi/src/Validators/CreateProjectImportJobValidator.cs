/*
 * Validates a request to create a project import job by checking the manifest, its project details
 * and the options. DependentRules nests the inner checks so they run only once the outer object is
 * known to be non-null.
 */
using FluentValidation;
using System.ComponentModel.DataAnnotations;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.ProjectMigration.Validators;

public class CreateProjectImportJobValidator : AbstractValidator<CreateProjectImportJobRequest>
{
    public CreateProjectImportJobValidator()
    {
        // If Manifest is null, only the empty-manifest error is reported; every nested rule is
        // skipped, so none of them dereference a null manifest.
        RuleFor(x => x.Manifest).NotNull().WithMessage(ErrorCodes.Validator_CreateProjectMigrationJob_Empty_Manifest)
                    .DependentRules(() =>
                    {
                        RuleFor(x => x.Manifest.TMPackageId).NotEmpty().WithMessage(ErrorCodes.Validator_CreateProjectMigrationJob_Empty_TMPackageId);
                        RuleFor(x => x.Manifest.PackageName).NotEmpty().WithMessage(ErrorCodes.Validator_CreateProjectMigrationJob_Empty_PackageName);
                        // Zero and negative sizes both fail; for example, a PackageSize of 0 gives
                        // the zero-package-size error.
                        RuleFor(x => x.Manifest.PackageSize).Must(packageSize => packageSize > 0).WithMessage(ErrorCodes.Validator_CreateProjectMigrationJob_Zero_PackageSize);
                        RuleFor(x => x.Manifest.ChunkSize).Must(chunkSize => chunkSize > 0).WithMessage(ErrorCodes.Validator_CreateProjectMigrationJob_Zero_ChunkSize);
                        RuleFor(x => x.Manifest.SchemaVersion).NotEmpty().WithMessage(ErrorCodes.Validator_CreateProjectMigrationJob_Empty_SchemaVersion);

                        // No custom message is set here, so a null ProjectDetails reports
                        // FluentValidation's default message and skips the name and prefix checks.
                        RuleFor(x => x.Manifest.ProjectDetails).NotNull()
                                        .DependentRules(() =>
                                        {
                                            RuleFor(x => x.Manifest.ProjectDetails.Name).NotEmpty().WithMessage(ErrorCodes.Validation_TestManagement_ProjectName_Cannot_Be_Blank);
                                            RuleFor(x => x.Manifest.ProjectDetails.Prefix).NotEmpty().WithMessage(ErrorCodes.Validation_TestManagement_ProjectPrefix_Cannot_Be_Blank);
                                        }
                                        );

                        // Because this rule sits inside the manifest's dependent rules, Options is
                        // checked only when Manifest is non-null.
                        RuleFor(x => x.Options).NotNull()
                            .WithMessage(ErrorCodes.Validation_TestManagement_Invalid_ProjectImportJob_Options);
                    });
    }
}
