using System.ComponentModel.DataAnnotations;

namespace UiPath.Orchestrator.Application.Attributes;

/// <summary>
///     Like RequiredAttribute, but ignores whether the supplied string is nothing but blank space.
/// </summary>
public sealed class RequiredAllowWhiteSpaceAttribute : ValidationAttribute
{
    /// <inheritdoc />
    public override bool IsValid(object value)
    {
        // A value whose string form is only spaces passes; only null or an empty string fails.
        return !string.IsNullOrEmpty(value?.ToString());
    }
}
