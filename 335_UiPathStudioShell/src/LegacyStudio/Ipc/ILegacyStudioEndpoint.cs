using UiPath.Studio.Contracts.Desktop.LegacyStudio;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.Shell.LegacyStudio.Ipc;

/// <summary>
/// The endpoint that the legacy studio serves to the standard studio; it also carries the calls
/// that go the other way, to the standard studio's endpoint it was handed in the handshake.
/// </summary>
public interface ILegacyStudioEndpoint : ILegacyStudioOperations, IStandardStudioOperations, IIpcHandshake
{
    Task<bool> NotifyReady();

    Task<bool> SetStandardStudioProcessId(int id);
}

/// <summary>
/// The standard studio's endpoint, called back by the legacy studio.
/// </summary>
public interface IStandardStudioEndpoint : IStandardStudioOperations
{
    Task<bool> NotifyReady();
}

/// <summary>
/// The server that serves the legacy studio's endpoint on a named pipe.
/// </summary>
public interface ILegacyStudioControlServer : IIpcServer
{
}
