/*
 * Adds a scope field to the shared binding metadata.
 */
namespace UiPath.Solutions.Core.Abstractions.Bindings.Metadata;

public sealed class EntityMetadata : BaseMetadata
{
    public string? Scope { get; set; }
}
