/*
 * Checks a CreateOrUpdateJiraConfiguration request with FluentValidation. Type must be one of
 * three exact strings, and it decides which credentials are required. Jira and JiraCloudBasicAuth
 * need a server URL and username, plus a password for Jira or an API token for JiraCloudBasicAuth.
 * JiraCloudOAuth needs a web URL. ConnectionId, DefectType and ProjectKey are required for every
 * type, and string fields are capped at 255 characters.
 */
using FluentValidation;

using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;

namespace UiPath.TestManagementHub.Jira.Connector.Validators
{
     public class JiraConfigurationValidator : AbstractValidator<CreateOrUpdateJiraConfiguration>
     {
          /// <summary>
          /// Limit for most string fields; for example, a 256-character username fails with the
          /// Too_Long message.
          /// </summary>
          private const int STRING_MAX_LENGTH = 255;

          public JiraConfigurationValidator()
          {
               // The match is exact and case-sensitive, so "jira" or null fail, and the rejected
               // value is formatted into the message. An unknown Type matches none of the When
               // blocks below, so only this error and the common rules apply.
               RuleFor(x => x.Type).Must(type => type == "Jira" || type == "JiraCloudBasicAuth" || type == "JiraCloudOAuth")
                    .WithMessage(x => string.Format(UiPath.TestManagementHub.Common.Validators.ErrorCodes.Validation_JiraConnector_Type_Invalid, x.Type));
               RuleFor(x => x.ConnectionId).NotEmpty()
                    .WithMessage(ErrorCodes.Validation_Common_Id_Cannot_Be_Blank);

               // For JiraCloudOAuth this block is skipped, so ServerUrl and Username may be empty
               // for that type.
               When(x => x.Type == "Jira" || x.Type == "JiraCloudBasicAuth", () =>
               {
                    RuleFor(x => x.ServerUrl).NotEmpty()
                        .WithMessage(ErrorCodes.Validation_ServerUrl_Cannot_Be_Blank)
                    .MaximumLength(STRING_MAX_LENGTH)
                        .WithMessage(ErrorCodes.Validation_ServerUrl_Too_Long);

                    RuleFor(x => x.Username).NotEmpty()
                        .WithMessage(ErrorCodes.Validation_Username_Cannot_Be_Blank)
                    .MaximumLength(STRING_MAX_LENGTH)
                        .WithMessage(ErrorCodes.Validation_Username_Too_Long);
               });

               When(x => x.Type == "Jira", () =>
               {
                    RuleFor(x => x.Password).NotEmpty()
                        .WithMessage(ErrorCodes.Validation_Password_Cannot_Be_Blank)
                    .MaximumLength(STRING_MAX_LENGTH)
                        .WithMessage(ErrorCodes.Validation_Password_Too_Long);
               });

               When(x => x.Type == "JiraCloudBasicAuth", () =>
               {
                    RuleFor(x => x.CloudApiToken).NotEmpty()
                        .WithMessage(ErrorCodes.Validation_JiraConnector_CloudApiToken_Cannot_Be_Blank)
                    .MaximumLength(STRING_MAX_LENGTH)
                        .WithMessage(ErrorCodes.Validation_JiraConnector_CloudApiToken_Too_Long);
               });

               // This block has no length check; the 255-character limit on WebUrl is set further
               // down for every type.
               When(x => x.Type == "JiraCloudOAuth", () =>
               {
                    RuleFor(x => x.WebUrl).NotEmpty()
                        .WithMessage(ErrorCodes.Validation_JiraConnector_WebUrl_Cannot_Be_Blank);
               });

               RuleFor(x => x.DefectType).NotEmpty().WithMessage(ErrorCodes.Validation_DefectType_Cannot_Be_Blank)
                    .MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_DefectType_Too_Long);

               RuleFor(x => x.ProjectKey).NotEmpty().WithMessage(ErrorCodes.Validation_JiraConnector_ProjectKey_Cannot_Be_Blank)
                    .MaximumLength(STRING_MAX_LENGTH).WithMessage(ErrorCodes.Validation_JiraConnector_ProjectKey_Too_Long);

               // MaximumLength lets null and empty pass, so this only limits a WebUrl that is
               // given. For JiraCloudOAuth, an empty one is already caught by the rule above.
               RuleFor(x => x.WebUrl)
                    .MaximumLength(STRING_MAX_LENGTH)
                    .WithMessage(ErrorCodes.Validation_JiraConnector_WebUrl_Too_Long);
          }
     }
}
