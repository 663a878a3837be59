/*
 * Helpers for judging validation results, and a ValidationResult subtype that can mark a result as
 * a warning.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.DesignViewModels;

internal static class ValidatorResultExtensions
{
    /// <summary>
    /// A null result counts as success and HasErrors is false for it, because the null-conditional
    /// yields null.
    /// </summary>
    public static bool IsSuccess(this ValidationResult validationResult) => validationResult?.ErrorMessage is null;

    public static bool HasErrors(this ValidationResult validationResult) => validationResult?.ErrorMessage is not null;
}

[ExcludeFromCodeCoverage]
public class ValidationWarningResult : ValidationResult
{
    /// <summary>
    /// The warning flag is carried over only when the source is itself a ValidationWarningResult;
    /// otherwise it stays false.
    /// </summary>
    protected ValidationWarningResult(ValidationResult validationResult)
        : base(validationResult)
    {
        if (validationResult is ValidationWarningResult typeValidationWarning)
        {
            IsWarning = typeValidationWarning.IsWarning;
        }
    }

    public ValidationWarningResult(string errorMessage)
        : base(errorMessage)
    {
    }

    public ValidationWarningResult(string errorMessage, IEnumerable<string> memberNames)
        : base(errorMessage, memberNames)
    {
    }

    public bool IsWarning { get; init; }
}
