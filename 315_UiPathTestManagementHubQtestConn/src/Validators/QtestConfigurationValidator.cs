/*
 * Validates a create-or-update qTest configuration command with FluentValidation. It checks that
 * each required text field is present and no longer than 255 characters, and that a connection id
 * is given. A final cross-field rule requires at least one thing to sync: test cases managed in
 * qTest, a real defect type, or at least one requirement type.
 */
using FluentValidation;
using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Connector.Validators
{
#pragma warning disable CS1591

    public class QtestConfigurationValidator : AbstractValidator<CreateOrUpdateQtestConfiguration>
    {
        /// <summary>
        /// Single length cap shared by username, password, project id, server URL and defect type
        /// name.
        /// </summary>
        private const int STRING_MAX_LENGTH = 255;
        public QtestConfigurationValidator()
        {
            RuleFor(x => x.Username)
                .NotEmpty().WithMessage(ErrorCodes.Validation_Username_Cannot_Be_Blank)
                .MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_Username_Too_Long);
            RuleFor(x => x.Password)
                .NotEmpty().WithMessage(ErrorCodes.Validation_Password_Cannot_Be_Blank)
                .MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_Password_Too_Long);
            RuleFor(x => x.ProjectId)
                .NotEmpty().WithMessage(ErrorCodes.Validation_RedmineConnector_ProjectIdentifier_Cannot_Be_Blank)
                .MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_RedmineConnector_ProjectIdentifier_Too_Long);
            RuleFor(x => x.ServerUrl)
                .NotEmpty().WithMessage(ErrorCodes.Validation_ServerUrl_Cannot_Be_Blank)
                .MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_ServerUrl_Too_Long);
            RuleFor(x => x.ConnectionId)
            .NotEmpty().WithMessage(ErrorCodes.Validation_Common_Id_Cannot_Be_Blank);
            // This rule only reports a null defect type; the next rule reads
            // DefectType.Name only when a DefectType is set.
            RuleFor(x => x.DefectType)
                 .NotNull().WithMessage(ErrorCodes.Validation_DefectType_Cannot_Be_Blank);
            RuleFor(x => x.DefectType.Name)
                .NotEmpty().WithMessage(ErrorCodes.Validation_DefectType_Cannot_Be_Blank)
                .MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_DefectType_Too_Long)
                .When(x => x.DefectType != null);
            // Runs on the whole command because its outcome depends on three fields together.
            RuleFor(x => x)
               .Must(x => ValidateRequirementTypesDefectType(x.ManageTestCasesInQTest, x.DefectType, x.RequirementTypes)).WithMessage(ErrorCodes.Validation_Redmine_RequirementTypes_And_DefectType_Not_Defined);
        }

        /// <summary>
        /// Accepts the configuration when any one of these holds. For example,
        /// ManageTestCasesInQTest set to Yes passes at once. With No, a defect type named "Bug"
        /// passes. The "None" default defect type with an empty requirement list fails, but "None"
        /// with one requirement type passes.
        /// </summary>
        private bool ValidateRequirementTypesDefectType(
            Domain.YesNoChoice ManageTestCasesInQTest,
            QtestFieldTypeDto defectType,
            IEnumerable<QtestFieldTypeDto> requirementTypes)
        {
            if (ManageTestCasesInQTest == Domain.YesNoChoice.Yes)
                return true;

            // The "None" check is an exact, case-sensitive comparison, matching the Name of
            // DefectTypeNoneObject.
            if (defectType != null && !string.IsNullOrWhiteSpace(defectType.Name) && defectType.Name != "None")
                return true;

            // A null requirement list counts the same as an empty one and fails the rule.
            return requirementTypes != null && requirementTypes.Any();
        }
    }
#pragma warning restore CS1591
}
