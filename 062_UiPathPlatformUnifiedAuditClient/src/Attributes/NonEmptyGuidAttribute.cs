/*
 * Validates that a value is a Guid other than Guid.Empty, with a flag deciding whether null
 * passes; a value that is neither null nor a Guid fails with a message naming its type.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace UiPath.Platform.UnifiedAudit.Client.Api.Attributes;

public class NonEmptyGuidAttribute : ValidationAttribute
{
    private readonly bool _allowNullValue;

    public NonEmptyGuidAttribute(bool allowNullValue)
    {
        _allowNullValue = allowNullValue;
    }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        // Null comes from a Guid? property or a member of another type; a plain Guid left unset
        // holds Guid.Empty instead, so it fails the emptiness check below.
        if (value == null)
        {
            if (_allowNullValue)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult("Guid cannot be null.");
        }

        if (value is Guid guidValue)
        {
            if (guidValue == Guid.Empty)
            {
                return new ValidationResult("Guid cannot be empty.");
            }

            return ValidationResult.Success;
        }

        return new ValidationResult($"Unexpected data type {value.GetType()}");
    }
}
