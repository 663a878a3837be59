/*
 * Validates a create-or-update XRay configuration request with FluentValidation. It checks the
 * connector type, then fields common to every edition, then credentials that depend on the
 * edition. Server-type requests must carry a password. Cloud requests must carry an API token, a
 * client id and a client secret. Names and credentials are capped at 255 characters and URLs at
 * 1000.
 */
using System;
using FluentValidation;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;

namespace UiPath.TestManagementHub.XRay.Connector.Validators;

public class XRayConfigurationValidator : AbstractValidator<CreateOrUpdateXRayConfiguration>
{
    private const int STRING_MAX_LENGTH = 255;
    private const int STRING_MAX_URL_LENGTH = 1000;

    public XRayConfigurationValidator()
    {
        // Only the server (Xray, or XrayServer as the server connector names itself) and cloud
        // editions are accepted, so the conditional rules below always match exactly one branch for
        // a valid request.
        RuleFor(x => x.Type)
            .Must(type => type == ConnectorType.Xray || type == ConnectorType.XrayServer || type == ConnectorType.XrayCloud)
            .WithMessage(ErrorCodes.Validation_XrayConnector_Type_Invalid);
        // ServerUrl is checked only for presence and length; no URL format rule is applied here.
        RuleFor(x => x.ServerUrl)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_XRayConnector_ServerUrl_Cannot_Be_Blank)
            .MaximumLength(STRING_MAX_URL_LENGTH)
            .WithMessage(ErrorCodes.Validation_XRayConnector_ServerUrl_Too_Long);
        RuleFor(x => x.Username)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_XRayConnector_Username_Cannot_Be_Blank)
            .MaximumLength(STRING_MAX_LENGTH)
            .WithMessage(ErrorCodes.Validation_XRayConnector_Username_Too_Long);
        // For a request whose Type fails the first rule, neither conditional block applies. Only
        // the type error is then reported for the edition-specific credentials.
        When(x => x.Type == ConnectorType.Xray || x.Type == ConnectorType.XrayServer, () =>
        {
            // Password is required only for server types, so a cloud request with no password
            // passes.
            RuleFor(x => x.Password)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_XRayConnector_Password_Cannot_Be_Blank)
                .MaximumLength(STRING_MAX_LENGTH)
                .WithMessage(ErrorCodes.Validation_XRayConnector_Password_Too_Long);
        });
        When(x => x.Type == ConnectorType.XrayCloud, () =>
        {
            RuleFor(x => x.CloudApiToken)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_CloudApiToken_Cannot_Be_Blank)
                .MaximumLength(STRING_MAX_LENGTH)
                .WithMessage(ErrorCodes.Validation_CloudApiToken_Too_Long);
            // ClientId and ClientSecret only have to be non-empty, with no length cap, unlike
            // CloudApiToken.
            RuleFor(x => x.ClientId)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_ClientId_Cannot_Be_Blank);
            RuleFor(x => x.ClientSecret)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_ClientSecret_Cannot_Be_Blank);
        });
        RuleFor(x => x.ProjectKey)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_XRayConnector_ProjectKey_Cannot_Be_Blank)
            .MaximumLength(STRING_MAX_LENGTH)
            .WithMessage(ErrorCodes.Validation_XRayConnector_ProjectKey_Too_Long);
        // WebUrl is optional: only its length is checked, so a null or empty value passes.
        RuleFor(x => x.WebUrl)
            .MaximumLength(STRING_MAX_URL_LENGTH)
            .WithMessage(ErrorCodes.Validation_XRayConnector_WebUrl_Too_Long);
    }
}
