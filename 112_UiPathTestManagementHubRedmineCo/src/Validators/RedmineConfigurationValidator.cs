/*
 * Validates a create-or-update Redmine configuration request with FluentValidation before the
 * service stores it. Username, password, project identifier and server URL must be non-empty and
 * at most 255 characters, the connection id must be set, a defect type must be given, the polling
 * interval must reach a minimum, and a cross-field rule requires a usable defect type or at least
 * one requirement type.
 */
using FluentValidation;
using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Redmine.Connector.Validators
{
    public class RedmineConfigurationValidator : AbstractValidator<CreateOrUpdateRedmineConfiguration>
    {
        /// <summary>
        /// The same value delete writes back as the default polling interval, so a reset row still
        /// passes this rule.
        /// </summary>
        private const int MIN_POLLING_INTERVAL = 120;
        /// <summary>
        /// Shared upper bound for every text field and for the defect type name.
        /// </summary>
        private const int STRING_MAX_LENGTH = 255;

        /// <summary>
        /// Each rule reports its own error code, so one request can collect several failures at
        /// once.
        /// </summary>
        public RedmineConfigurationValidator()
        {
            // Username
            RuleFor(x => x.Username)
                .NotEmpty().WithMessage(ErrorCodes.Validation_Username_Cannot_Be_Blank)
                .MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_Username_Too_Long);

            // Password
            RuleFor(x => x.Password)
                .NotEmpty().WithMessage(ErrorCodes.Validation_Password_Cannot_Be_Blank)
                .MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_Password_Too_Long);

            // ProjectIdentifier
            RuleFor(x => x.ProjectIdentifier)
                .NotEmpty().WithMessage(ErrorCodes.Validation_RedmineConnector_ProjectIdentifier_Cannot_Be_Blank)
                .MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_RedmineConnector_ProjectIdentifier_Too_Long);

            // ServerUrl
            RuleFor(x => x.ServerUrl)
               .NotEmpty().WithMessage(ErrorCodes.Validation_ServerUrl_Cannot_Be_Blank)
               .MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_ServerUrl_Too_Long);

            // ConnectionId
            RuleFor(x => x.ConnectionId)
                .NotEmpty().WithMessage(ErrorCodes.Validation_Common_Id_Cannot_Be_Blank);

            // Defect type
            RuleFor(x => x.DefectType)
                .NotNull().WithMessage(ErrorCodes.Validation_DefectType_Cannot_Be_Blank);
            // This rule reads Name only when DefectType is set.
            RuleFor(x => x.DefectType.Name)
                .NotEmpty().WithMessage(ErrorCodes.Validation_DefectType_Cannot_Be_Blank)
                .MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_DefectType_Too_Long)
                .When(x => x.DefectType is not null);

            // RequirementTypes and DefectType cannot both not be set
            RuleFor(x => x)
                .Must(x => ValidateRequirementTypesDefectType(x.DefectType, x.RequirementType))
                .WithMessage(ErrorCodes.Validation_Redmine_RequirementTypes_And_DefectType_Not_Defined);


            // Polling interval
            RuleFor(x => x.PollingInterval)
                .GreaterThanOrEqualTo(MIN_POLLING_INTERVAL)
                .WithMessage(string.Format(ErrorCodes.Validation_RedmineConnector_PollingInterval_Too_Low, MIN_POLLING_INTERVAL));
        }

        /// <summary>
        /// Returns true when the defect type has a name that is neither blank nor "None", or when
        /// the requirement list has any entry. For example, defect type "None" with an empty list
        /// gives false, while "None" with one requirement type of Id 0 gives true here, even though
        /// the service then treats that list as no requirement type and stops polling.
        /// </summary>
        private bool ValidateRequirementTypesDefectType(RedmineTrackerDto defectType, IEnumerable<RedmineTrackerDto> requirementTypes)
        {
            // if we have a valid defect type, just return true
            if (defectType is not null && !string.IsNullOrWhiteSpace(defectType.Name) && defectType.Name != "None")
                return true;

            // if we have a valid requirement type, just return true
            if (requirementTypes is not null && requirementTypes.Any())
                return true;

            // defect type not valid and requirement types also not valid
            return false;
        }
    }
}
