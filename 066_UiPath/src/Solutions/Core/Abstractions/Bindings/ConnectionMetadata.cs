/*
 * Adds connector and connection-service fields to the shared binding metadata.
 */
namespace UiPath.Solutions.Core.Abstractions.Bindings;

public sealed class ConnectionMetadata : BaseMetadata
{
    public string? Connector { get; set; }

    public string? UseConnectionService { get; set; }
}
