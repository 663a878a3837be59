/*
 * Holds icon key strings. Each key's value is the same text as its field name, so callers refer to
 * a field rather than repeating the literal.
 */
namespace UiPath.ClipboardAI.Themes;

internal static class IconKeys
{
    public static readonly string SpecificDocumentIcon = "SpecificDocumentIcon";
    public static readonly string SemiStructuredIcon = "SemiStructuredIcon";
    public static readonly string PlainTextIcon = "PlainTextIcon";
    public static readonly string KeyValuePairIcon = "KeyValuePairIcon";
    public static readonly string AlertBlueIcon = "AlertBlueIcon";
    public static readonly string AlertLightBlueIcon = "AlertLightBlueIcon";
}
