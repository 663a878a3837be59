/*
 * Validates a parameter update. The name goes through the shared name rules with 255 passed in. It
 * may contain only letters, combining marks, digits, spaces, dots, underscores and hyphens, and it
 * may not be exactly "clipboard" in any case. A null name skips that character check. The regex
 * match is limited to one second. The default value must be non-null.
 */
using FluentValidation;
using System;
using System.Text.RegularExpressions;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Validators;
using static UiPath.TestManagementHub.Common.Validators.ErrorCodes;
namespace UiPath.TestManagementHub.TestManagement.Validators;

public class UpdateParameterRequestValidator : AbstractValidator<UpdateParameterRequest>
{
    public UpdateParameterRequestValidator()
    {
        CustomValidationRules.ValidateName(RuleFor(x => x.Name), 255);

        // The '^' and '$' anchors reject the word "clipboard" case insensitive
        RuleFor(x => x.Name)
            .Must(y => y == null || !Regex.IsMatch(y, @"[^\p{L}\p{M}0-9 \._-]|^clipboard$", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1)))
            .WithMessage(InvalidOperation_Invalid_Parameter_Name);

        RuleFor(x => x.DefaultValue).NotNull();
    }
}
