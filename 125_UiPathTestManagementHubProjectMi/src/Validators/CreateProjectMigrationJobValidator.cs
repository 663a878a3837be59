/*
 * Defines FluentValidation rules for a request to create a project migration job. The manifest's
 * identity, size, chunk and schema-version fields and its project name and prefix are checked, and
 * an options object must be present. Nested rules run only when their parent object exists.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.ProjectMigration.Validators
{
    public class CreateProjectMigrationJobValidator : AbstractValidator<CreateProjectMigrationJobRequest>
    {
        public CreateProjectMigrationJobValidator()
        {
            // DependentRules runs the inner rules only when Manifest is not null, which keeps them
            // from dereferencing a null manifest.
            RuleFor(x => x.Manifest).NotNull().WithMessage(ErrorCodes.Validator_CreateProjectMigrationJob_Empty_Manifest).DependentRules(() =>
            {
                RuleFor(x => x.Manifest.TMPackageId).NotEmpty().WithMessage(ErrorCodes.Validator_CreateProjectMigrationJob_Empty_TMPackageId);
                RuleFor(x => x.Manifest.PackageName).NotEmpty().WithMessage(ErrorCodes.Validator_CreateProjectMigrationJob_Empty_PackageName);
                // Zero and negative sizes both fail, because the rule requires a value strictly
                // greater than zero.
                RuleFor(x => x.Manifest.PackageSize).Must(packageSize => packageSize > 0).WithMessage(ErrorCodes.Validator_CreateProjectMigrationJob_Zero_PackageSize);
                RuleFor(x => x.Manifest.ChunkSize).Must(chunkSize => chunkSize > 0).WithMessage(ErrorCodes.Validator_CreateProjectMigrationJob_Zero_ChunkSize);
                RuleFor(x => x.Manifest.SchemaVersion).NotEmpty().WithMessage(ErrorCodes.Validator_CreateProjectMigrationJob_Empty_SchemaVersion);
                // This NotNull has no custom message, so FluentValidation's default text is
                // reported; Name and Prefix are checked only when ProjectDetails exists.
                RuleFor(x => x.Manifest.ProjectDetails).NotNull().DependentRules(() => 
                {
                    RuleFor(x => x.Manifest.ProjectDetails.Name).NotEmpty().WithMessage(ErrorCodes.Validation_TestManagement_ProjectName_Cannot_Be_Blank);
                    RuleFor(x => x.Manifest.ProjectDetails.Prefix).NotEmpty().WithMessage(ErrorCodes.Validation_TestManagement_ProjectPrefix_Cannot_Be_Blank);
                });
            });

            // This rule is independent of the manifest rules, so it runs even when Manifest is
            // null.
            RuleFor(x => x.Options).NotNull();
        }
    }
}
