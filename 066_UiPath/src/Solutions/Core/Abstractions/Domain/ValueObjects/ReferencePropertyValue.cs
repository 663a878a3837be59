/*
 * Holds a reference to a resource and converts it into a plain object whose property names are
 * lowercase.
 */
using System.Text.Json;

namespace UiPath.Solutions.Core.Abstractions.Domain.ValueObjects;

public record ReferencePropertyValue
{
    public string? Key { get; set; }
    public string? Name { get; set; }
    public string? FolderKey { get; set; }
    public string? Kind { get; set; }
    public LookupStrategy? LookupStrategy { get; set; }
    public JsonElement? Info { get; set; }

    /// <summary>
    /// Only the name, key, lookup strategy and info are copied. FolderKey and Kind do not appear in
    /// the result.
    /// </summary>
    public ReferencePropertyValueObject ToObject()
    {
        return new ReferencePropertyValueObject
        {
            name = Name,
            key = Key,
            lookupStrategy = LookupStrategy,
            info = Info,
        };
    }
}

public sealed class ReferencePropertyValueObject
{
    public string? name { get; set; }
    public string? key { get; set; }
    public LookupStrategy? lookupStrategy { get; set; }
    public JsonElement? info { get; set; }
}
