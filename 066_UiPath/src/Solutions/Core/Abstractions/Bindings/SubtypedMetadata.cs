/*
 * Extends the shared binding metadata with a subtype field. The class is not sealed.
 */
namespace UiPath.Solutions.Core.Abstractions.Bindings;

public class SubtypedMetadata : BaseMetadata
{
    public string? SubType { get; set; }
}
