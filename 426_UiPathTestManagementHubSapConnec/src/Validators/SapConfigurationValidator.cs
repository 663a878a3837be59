/*
 * Checks a SapConfiguration with FluentValidation. Username, password, connection id, instance
 * number and client must be non-empty, username and password are capped at 255 characters, the
 * address must parse as an IP address, and polling may be no shorter than one hour. Each
 * WithMessage attaches its error code to the validator directly before it.
 */
using FluentValidation;
using System.Globalization;
using System.Net;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;
using UiPath.TestManagementHub.Sap.Connector.Helper;
using UiPath.TestManagementHub.Sap.Connector.Payloads.Commands;

namespace UiPath.TestManagementHub.Sap.Connector.Validators
{
    public class SapConfigurationValidator : AbstractValidator<SapConfiguration>
    {
        private const int MinPollingIntervalInHours = 1;
        private const int StringMaxLength = 255;

        public SapConfigurationValidator()
        {
            RuleFor(x => x.Username)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_Username_Cannot_Be_Blank)
                .MaximumLength(StringMaxLength)
                .WithMessage(ErrorCodes.Validation_Username_Too_Long);

            RuleFor(x => x.IPAddress)
                .Must(IsValidIpAddress)
                .WithMessage(ErrorCodes.Validation_Invalid_IPAddress);

            RuleFor(x => x.Password)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_Password_Cannot_Be_Blank)
                .MaximumLength(StringMaxLength)
                .WithMessage(ErrorCodes.Validation_Password_Too_Long);

            RuleFor(x => x.ConnectionId)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_Common_Id_Cannot_Be_Blank);

            // The minimum is one hour converted by TimePeriodHelper and cast to int, so
            // PollingInterval is compared in whatever unit that helper returns. The message is
            // formatted with 1, so it names the hour limit.
            RuleFor(x => x.PollingInterval)
                .GreaterThanOrEqualTo((int)TimePeriodHelper.GetIntervalInSeconds(MinPollingIntervalInHours, SapPollingTimeUnit.Hours.ToString()))
                .WithMessage(string.Format(CultureInfo.CurrentCulture, ErrorCodes.Validation_SapConnector_PollingInterval_Too_Low, MinPollingIntervalInHours));

            RuleFor(x => x.SystemNumber)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_SapConnection_Instance_Number_Cannot_Be_Empty);

            RuleFor(x => x.Client)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_SapConnection_Client_Cannot_Be_Empty);
        }

        private bool IsValidIpAddress(string? ipAddress)
        {
            return !string.IsNullOrWhiteSpace(ipAddress) && IPAddress.TryParse(ipAddress, out _);
        }
    }
}
