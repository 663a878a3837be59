/*
 * Maps ResourceType values to their standard type strings and back. The reverse mapping accepts
 * only those exact strings. IsSupportedType checks a string against the same list without
 * throwing, so callers can test before calling ToResourceType. The two switches and SupportedTypes
 * must list the same seventeen strings.
 */
namespace UiPath.Solutions.Core.Abstractions;

public static class ResourceTypeExtensions
{
    /// <summary>
    /// An enum value missing from this switch throws NotSupportedException.
    /// </summary>
    public static string GetStandardType(this ResourceType resourceType)
    {
        return resourceType switch
        {
            ResourceType.StringType => "string",
            ResourceType.IntType => "int",
            ResourceType.LongType => "long",
            ResourceType.FloatType => "float",
            ResourceType.DoubleType => "double",
            ResourceType.BooleanType => "boolean",
            ResourceType.ObjectType => "object",
            ResourceType.EnumType => "enum",
            ResourceType.ArrayType => "array",
            ResourceType.DateTimeType => "dateTime",
            ResourceType.ReferenceType => "reference",
            ResourceType.SecretType => "secret",
            ResourceType.TagsType => "tags",
            ResourceType.MultiselectType => "multiselect",
            ResourceType.InfoType => "info",
            ResourceType.FileReferenceType => "fileReference",
            ResourceType.ChoicesType => "choices",
            _ => throw new NotSupportedException($"Resource property type {resourceType} is not supported."),
        };
    }

    /// <summary>
    /// Matching is exact and case-sensitive, so "String" or "datetime" throws. A null string also
    /// falls to the discard arm and throws.
    /// </summary>
    public static ResourceType ToResourceType(this string resourceType)
    {
        return resourceType switch
        {
            "string" => ResourceType.StringType,
            "int" => ResourceType.IntType,
            "long" => ResourceType.LongType,
            "float" => ResourceType.FloatType,
            "double" => ResourceType.DoubleType,
            "boolean" => ResourceType.BooleanType,
            "object" => ResourceType.ObjectType,
            "enum" => ResourceType.EnumType,
            "array" => ResourceType.ArrayType,
            "dateTime" => ResourceType.DateTimeType,
            "reference" => ResourceType.ReferenceType,
            "secret" => ResourceType.SecretType,
            "tags" => ResourceType.TagsType,
            "multiselect" => ResourceType.MultiselectType,
            "info" => ResourceType.InfoType,
            "fileReference" => ResourceType.FileReferenceType,
            "choices" => ResourceType.ChoicesType,
            _ => throw new NotSupportedException($"Resource property type {resourceType} is not supported."),
        };
    }

    /// <summary>
    /// A new array is built on every access.
    /// </summary>
    private static IEnumerable<string> SupportedTypes => new[]
    {
                "string",
                "int",
                "long",
                "float",
                "double",
                "boolean",
                "object",
                "enum",
                "array",
                "dateTime",
                "reference",
                "secret",
                "tags",
                "multiselect",
                "info",
                "fileReference",
                "choices"
            };

    /// <summary>
    /// The check is case-sensitive, and null returns false.
    /// </summary>
    public static bool IsSupportedType(this string resourceType)
    {
        return SupportedTypes.Contains(resourceType);
    }
}
