/*
 * Rejects security configuration whose DataEncryptionKey is null or is not valid base64.
 */
using System;
using FluentValidation;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Common.Security;

public class SecurityConfigurationValidator : ConfigurationValidator<SecurityConfiguration>
{
    public SecurityConfigurationValidator()
    {
        // Stop makes a null key end validation before Must runs, so Must never reads Length on
        // null.
        CascadeMode = CascadeMode.Stop;
        
        RuleFor(configuration => configuration.DataEncryptionKey)
            .NotNull()
            .Must(dataEncryptionKey =>
            {
                // Decoded base64 is never longer than its text, so a buffer the length of the
                // string always fits.
                Span<byte> buffer = new byte[dataEncryptionKey.Length];
                bool isValid = Convert.TryFromBase64String(dataEncryptionKey, buffer, out _);
                return isValid;
            })
            .WithMessage("'DataEncryptionKey' must be a valid base64 string.");
    }
};
