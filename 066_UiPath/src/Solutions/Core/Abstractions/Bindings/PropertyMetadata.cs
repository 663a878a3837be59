using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;


namespace UiPath.Solutions.Core.Abstractions.Bindings;

/// <summary>
/// Used in the context of events, patches properties on the resource (e.g. creating event triggers wit FilterExpression and ObjectName)
/// </summary>
public sealed class PropertyMetadata : BaseMetadata
{
    public string? ParentResourceKey { get; set; }
    public string? ObjectName { get; set; }
    public string? TriggerCreateParameters { get; set; }
    public bool Overwritable { get; set; } = true;

    /// <summary>
    /// Excluded from JSON, so it is null after deserialization until set in code.
    /// </summary>
    [JsonIgnore]
    public BindingsResource<BaseMetadata>? ParentResource { get; set; }

    public IEnumerable<string> GetTriggerCreateParameterNames()
    {
        // Example: "a,,A,b" yields {"a", "b"}, since empty entries are dropped and duplicates are
        // merged ignoring case.
        return string.IsNullOrEmpty(TriggerCreateParameters) ?
            Array.Empty<string>() :
            TriggerCreateParameters.Split(',', StringSplitOptions.RemoveEmptyEntries).ToHashSet(StringComparer.OrdinalIgnoreCase);
    }
}
