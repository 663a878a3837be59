/*
 * Lists the names the serializer factory recognizes. AllNames is the set it builds ahead of time,
 * so a constant left out of that array is built only on first request.
 */
namespace UiPath.Solutions.Core;

/// <summary>
/// Defines commonly used serialization configuration names
/// </summary>
public static class JsonSerializerNames
{
    /// <summary>
    /// Unlike the others, this variant ignores the base options.
    /// </summary>
    public const string DefaultCaseInsensitive = "DefaultCaseInsensitive";
    public const string CaseInsensitive = "CaseInsensitive";
    public const string Indented = "Indented";
    public const string CamelCase = "CamelCase";
    public const string CaseInsensitiveIndented = "CaseInsensitiveIndented";
    public const string IndentedIgnoreNull = "IndentedIgnoreNull";
    public const string PreservePropertyNames = "PreservePropertyNames";
    public const string CompactCamelCase = "CompactCamelCase";

    public static readonly string[] AllNames =
    [
        DefaultCaseInsensitive,
        CaseInsensitive,
        Indented,
        CamelCase,
        CaseInsensitiveIndented,
        IndentedIgnoreNull,
        PreservePropertyNames,
        CompactCamelCase
    ];
}
