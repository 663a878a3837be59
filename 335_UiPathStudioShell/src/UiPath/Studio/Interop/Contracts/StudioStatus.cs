/*
 * Snapshot of Studio's state that every creator must fill in completely, since each property is
 * required even though any may be null.
 */
namespace UiPath.Studio.Interop.Contracts;

public sealed record StudioStatus : IStudioStatus
{
    public required string? ProjectDirectory { get; set; }

    public required string? IpcEndpointName { get; set; }

    public required string? ExecutionStatus { get; set; }

    public required string? BinDirectory { get; set; }

    public required string? BackendType { get; set; }

    public required string? ActiveToolName { get; set; }

    public required string? Version { get; set; }
}
