/*
 * Checks an UpdateAzureDevOpsConfiguration command before it is applied. The server URL, project
 * name, personal access token and defect type must each be non-empty and within a length limit,
 * and each failure carries its own error code.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Validators;

public class AzureDevOpsConfigurationValidator : AbstractValidator<Payloads.Commands.UpdateAzureDevOpsConfiguration>
{
    /// <summary>
    /// Limit for the project name, token and defect type; for example, a 256-character project name
    /// fails with the ProjectName_Too_Long code.
    /// </summary>
    private const int STRING_MAX_LENGTH = 255;
    /// <summary>
    /// Applies only to the server URL, so a 1000-character URL passes and a 1001-character one
    /// fails.
    /// </summary>
    public const int STRING_MAX_URL_LENGTH = 1000;
    public AzureDevOpsConfigurationValidator()
    {
        // Each property's rules run on their own, so one command can report errors for several
        // fields at once.
        RuleFor(x => x.ServerUrl)
            .NotEmpty().WithMessage(ErrorCodes.Validation_AzureDevOpsConnector_ServerUrl_Cannot_Be_Blank)
            .MaximumLength(STRING_MAX_URL_LENGTH).WithMessage(ErrorCodes.Validation_AzureDevOpsConnector_ServerUrl_Too_Long);
        RuleFor(x => x.ProjectName)
            .NotEmpty().WithMessage(ErrorCodes.Validation_AzureDevOpsConnector_ProjectName_Cannot_Be_Blank)
            .MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_AzureDevOpsConnector_ProjectName_Too_Long);
        RuleFor(x => x.PersonalAccessToken)
            .NotEmpty().WithMessage(ErrorCodes.Validation_AzureDevOpsConnector_PAT_Cannot_Be_Blank)
            .MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_AzureDevOpsConnector_PAT_Too_Long);
        RuleFor(x => x.DefectType)
            .NotEmpty().WithMessage(ErrorCodes.Validation_AzureDevOpsConnector_DefectType_Cannot_Be_Blank)
            .MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_AzureDevOpsConnector_DefectType_Too_Long);
    }

}
