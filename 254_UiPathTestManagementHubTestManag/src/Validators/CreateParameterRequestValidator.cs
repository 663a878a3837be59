/*
 * Validates a parameter creation request's Name and requires a non-null DefaultValue.
 */
using System;
using System.Text.RegularExpressions;
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public class CreateParameterRequestValidator : AbstractValidator<CreateParameterRequest>
{
    public CreateParameterRequestValidator()
    {
        CustomValidationRules.ValidateName(RuleFor(x => x.Name), 255);

        // A name fails if any character is not a letter, mark, digit, space, dot, underscore or
        // hyphen, or if it is "clipboard" in any case. For example, "Run_1.a" passes and "a/b"
        // fails. Null is left to the shared rule.
        RuleFor(x => x.Name)
            .Must(y => y == null || !Regex.IsMatch(y, "[^\\p{L}\\p{M}0-9 \\._-]|^clipboard$", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1)))
            .WithMessage(ErrorCodes.InvalidOperation_Invalid_Parameter_Name);

        RuleFor(x => x.DefaultValue).NotNull();
    }
}
