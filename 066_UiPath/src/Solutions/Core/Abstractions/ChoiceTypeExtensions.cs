/*
 * Maps between the ChoiceType enum and its lowercase string name. Only the boolean kind is
 * handled, and anything else throws NotSupportedException unless it is checked first through
 * TryGetChoiceType.
 */
namespace UiPath.Solutions.Core.Abstractions;

using System.ComponentModel.DataAnnotations;

public static class ChoiceTypeExtensions
{
    private static IEnumerable<string> SupportedTypes =>
    [
        "boolean"
    ];

    public static string GetStandardType(this ChoiceType choiceType)
    {
        var resourceType = choiceType switch
        {
            ChoiceType.BooleanType => "boolean",
            _ => throw new NotSupportedException($"Choice property type {choiceType} is not supported.")
        };
        return resourceType;
    }

    public static ChoiceType ToChoiceType(this string choiceType) =>
        choiceType switch
        {
            "boolean" => ChoiceType.BooleanType,
            _ => throw new NotSupportedException($"Choice property type {choiceType} is not supported.")
        };

    /// <summary>
    /// Returns false with a null value for null or unlisted strings instead of throwing. It reaches
    /// ToChoiceType only after the list check passes, so that call cannot throw while the list and
    /// the switch agree.
    /// </summary>
    public static bool TryGetChoiceType(this string choiceType, out ChoiceType? value)
    {
        value = null;
        if (choiceType == null || !choiceType.IsSupportedChoiceType())
        {    
            return false;
        }

        value = choiceType.ToChoiceType();
        return true;
    }

    public static bool IsSupportedChoiceType(this string resourceType)
    {
        // Matching is exact and case-sensitive, so "Boolean" is not supported.
        return SupportedTypes.Contains(resourceType);
    }
}
