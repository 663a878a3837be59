/*
 * Validates through data annotations that a value is a string holding JSON, with a constructor
 * flag deciding whether null or missing strings pass. A value that is neither null nor a string
 * fails with a message naming its type.
 */
using System.ComponentModel.DataAnnotations;
using UiPath.Platform.UnifiedAudit.Common.Core.Extensions;

namespace UiPath.Platform.UnifiedAudit.Client.Api.Attributes;

public class JSONStringAttribute : ValidationAttribute
{
    /// <summary>
    /// When true, both null and strings for which IsMissing returns true are accepted; when false,
    /// each gets its own error message.
    /// </summary>
    private readonly bool _allowEmptyValue;

    public JSONStringAttribute(bool allowEmptyValue)
    {
        _allowEmptyValue = allowEmptyValue;
    }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        if (value == null)
        {
            if (_allowEmptyValue)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult("Value cannot be null.");
        }

        if (value is string stringValue)
        {
            if (stringValue.IsMissing())
            {
                if (_allowEmptyValue)
                {
                    return ValidationResult.Success;
                }

                return new ValidationResult("Value cannot be empty.");
            }

            // Only non-missing strings reach this check, so a missing string never gets the JSON
            // error.
            if (!stringValue.IsJson())
            {
                return new ValidationResult("Value is not Json.");
            }

            return ValidationResult.Success;
        }

        return new ValidationResult($"Unexpected data type {value.GetType()}");
    }
}
