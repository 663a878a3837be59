/*
 * Validates an attachment upload for a project migration job by bounding the file size with a
 * configured megabyte limit and requiring a file name and a non-empty job id.
 */
using FluentValidation;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;


namespace UiPath.TestManagementHub.ProjectMigration.Validators;
public class CreateProjectMigrationAttachmentValidator : AbstractValidator<CreateProjectMigrationAttachmentRequest>
{
    public CreateProjectMigrationAttachmentValidator(IOptions<ProjectMigrationConfiguration> configOptions)
    {
        RuleFor(x => x.File).NotNull()
                    .DependentRules(() => {
                        // The limit is read from configuration once, when the validator is built,
                        // and converted to bytes; with a 10 MB limit, files up to 10485760 bytes
                        // pass.
                        RuleFor(x => x.File.Length).LessThanOrEqualTo(configOptions.Value.ProjectMigrationAttachmentMaxSizeInMB * 1048576).WithMessage(string.Format(ErrorCodes.Validator_CreateProjectMigrationAttachment_Attachment_too_Large, configOptions.Value.ProjectMigrationAttachmentMaxSizeInMB));
                        RuleFor(x => x.File.Length).GreaterThan(0).WithMessage(ErrorCodes.Validator_CreateProjectMigrationAttachment_Attachment_cannot_be_zero);
                        RuleFor(x => x.File.Name).NotEmpty().WithMessage(ErrorCodes.Validation_Attachment_InvalidFilename_Empty);

                    });
        RuleFor(x => x.ProjectMigrationJobId).NotEqual(Guid.Empty);
    }
}
