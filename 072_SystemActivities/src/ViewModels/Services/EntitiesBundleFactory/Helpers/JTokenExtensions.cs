/*
 * Schema-reading helpers over Json.NET objects: each looks up its keyword case-insensitively and
 * falls back to a neutral result (null, false, "undefined", an empty set or sequence) when the
 * keyword is absent or malformed. FindSchema turns a JSON Pointer into a JSONPath and selects the
 * target object, which is how $ref targets are resolved.
 */
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace System.Activities.ViewModels.Services.EntitiesBundleFactory.Helpers;

internal static class JTokenExtensions
{
    /// <summary>
    /// Returns the title only when it is a non-blank string; numbers, objects or whitespace give
    /// null.
    /// </summary>
    public static string? GetTitle(this JObject schemaObject)
    {
        if (schemaObject.TryGetValue("title", StringComparison.OrdinalIgnoreCase, out var titleObject)
            && titleObject is JValue { Type: JTokenType.String } titleValue
            && titleValue.Value<string>() is { } title
            && !string.IsNullOrWhiteSpace(title))
            return title;
        return null;
    }

    public static string GetSchemaType(this JObject schemaObject)
    {
        // A missing or non-string type, e.g. the array ["string","null"], yields "undefined".
        if (!(schemaObject.TryGetValue("type", StringComparison.OrdinalIgnoreCase, out var typeObject) && typeObject is { Type: JTokenType.String }))
            return "undefined";

        var schemaType = typeObject.Value<string>()?.ToLowerInvariant();
        // Names found in JsonSchemaKeywords.Keywords are returned lowercased; any other non-blank
        // name is treated as "object".
        if (string.IsNullOrWhiteSpace(schemaType))
            return "undefined";

        // https://json-schema.org/draft-07/json-schema-validation.html#rfc.section.6.1.1
        return JsonSchemaKeywords.Keywords.Contains(schemaType) ? schemaType : "object";
    }

    public static bool TryGetRef(this JObject schemaObject, out string reference)
    {
        if (schemaObject.TryGetValue("$ref", StringComparison.OrdinalIgnoreCase, out var refObject))
        {
            if (refObject is JValue refValue && refValue.Value is string { } refString && !string.IsNullOrWhiteSpace(refString))
            {
                reference = refString;
                return true;
            }
        }

        // On failure the out value is null, so callers must check the return value before using
        // it.
        reference = null!;
        return false;
    }

    public static bool TryGetSchemaItems(this JObject schemaObject, out JObject itemsSchema)
    {
        if (schemaObject.TryGetValue("items", StringComparison.OrdinalIgnoreCase, out var itemsObject))
        {
            // Only object schemas should be used, not tuple arrays.
            // https://json-schema.org/draft-07/json-schema-validation.html#rfc.section.6.4.1
            itemsSchema = itemsObject as JObject;
            // A tuple form (items as a JSON array) or an empty {} returns false.
            return itemsSchema is { Count: > 0 };
        }

        itemsSchema = null!;
        return false;
    }

    public static HashSet<string> GetRequired(this JObject schemaObject)
    {
        // A missing, non-array or empty "required" gives an empty set, so every property counts as
        // optional; non-string and blank entries are dropped.
        if (schemaObject.TryGetValue("required", StringComparison.OrdinalIgnoreCase, out var requiredObject)
            && requiredObject is JArray { Count: > 0 } requiredArray)
            // Non-string values in the array should be ignored.
            // https://json-schema.org/draft-07/json-schema-validation.html#rfc.section.6.5.3
            return requiredArray
                            .OfType<JValue>()
                            .Where(value => value.Type == JTokenType.String)
                            .Select(token => token.Value<string>())
                            .Where(name => !string.IsNullOrWhiteSpace(name))
                            .ToHashSet()!;

        return [];
    }

    /// <summary>
    /// A missing, non-object or empty "properties" keyword yields an empty sequence rather than
    /// null.
    /// </summary>
    public static IEnumerable<JProperty> GetSchemaProperties(this JObject schemaObject)
        => schemaObject.TryGetValue("properties", StringComparison.OrdinalIgnoreCase, out var propertiesObject)
            && propertiesObject is JObject { Count: > 0 } propertiesObject1
            ? propertiesObject1.Properties()
            : [];

    /// <summary>
    /// Returns null when the pointer cannot be converted or when the target is not an object, e.g.
    /// a pointer to a string value.
    /// </summary>
    public static JObject? FindSchema(this JObject schemaObject, string jsonPointer)
    {
        var path = ConvertPointerToPath(jsonPointer);
        if (string.IsNullOrWhiteSpace(path))
            return null;

        return schemaObject.SelectToken(path) as JObject;
    }

    private static string? ConvertPointerToPath(string jsonPointer)
    {
        // "~1" is replaced before "~0", so "~01" decodes to "~1" rather than "/".
        static string UnescapeFragment(string seg)
            => seg
               .Replace("~1", "/") // escaped '/'
               .Replace("~0", "~"); // escaped '~'

        // Strips the fragment '#'; "#", "" and "#/" all address the root and give "$".
        jsonPointer = jsonPointer.TrimStart('#');
        if (string.IsNullOrWhiteSpace(jsonPointer) || jsonPointer == "/")
            return "$"; // whole document

        // Traced: "#/definitions/Address" gives "$.definitions.Address", and
        // "#/definitions/my-type" gives "$.definitions['my-type']".
        var sb = new StringBuilder("$");

        // skip root token and unescape each segment
        foreach (var raw in jsonPointer.Split('/').Skip(1).Select(UnescapeFragment))
        {
            // An empty segment, e.g. from "#/definitions//x" or a trailing slash, makes the whole
            // pointer unresolvable.
            if (string.IsNullOrWhiteSpace(raw))
                return null;

            if (SimpleNameRegex.IsMatch(raw))
            {
                sb.Append('.').Append(raw);
            }
            else
            {
                // escape single quotes for bracket syntax
                var safe = raw.Replace("'", "\\'");
                // Bracket syntax covers names with dashes, spaces or a leading digit; an embedded
                // quote is backslash-escaped first.
                sb.AppendFormat("['{0}']", safe);
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Plain identifiers take dot syntax; the 500 ms timeout bounds each match.
    /// </summary>
    private static readonly Regex SimpleNameRegex = new(
        "^[A-Za-z_][A-Za-z0-9_]*$",
        RegexOptions.Compiled,
        TimeSpan.FromMilliseconds(500));
}
