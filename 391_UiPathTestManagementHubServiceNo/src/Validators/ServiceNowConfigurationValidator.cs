/*
 * Checks an UpdateServiceNowConfiguration command with FluentValidation. Id must be non-empty, and
 * the server URL, user name, password and defect type must each be non-empty and at most 255
 * characters, with each failure reporting its own error code.
 */
using FluentValidation;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Validators
{
    public class ServiceNowConfigurationValidator : AbstractValidator<UpdateServiceNowConfiguration>
    {
        /// <summary>
        /// Shared limit for the four string rules; a 256-character value fails with the matching
        /// Too_Long code, while 255 passes.
        /// </summary>
        public const int STRING_MAX_LENGTH = 255;
        public ServiceNowConfigurationValidator()
        {
            RuleFor(x => x.Id).NotEmpty().WithMessage(ErrorCodes.Validation_Common_Id_Cannot_Be_Blank);
            // Each WithMessage binds to the check just before it, so blank and overlong values
            // report different codes.
            RuleFor(x => x.ServerUrl).NotEmpty().WithMessage(ErrorCodes.Validation_ServerUrl_Cannot_Be_Blank).MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_ServerUrl_Too_Long);
            RuleFor(x => x.UserName).NotEmpty().WithMessage(ErrorCodes.Validation_Username_Cannot_Be_Blank).MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_Username_Too_Long);
            RuleFor(x => x.Password).NotEmpty().WithMessage(ErrorCodes.Validation_Password_Cannot_Be_Blank).MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_Password_Too_Long);
            RuleFor(x => x.DefectType).NotEmpty().WithMessage(ErrorCodes.Validation_DefectType_Cannot_Be_Blank).MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_DefectType_Too_Long);
        }
    }
}
