using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.ProjectCleanup.Host
{
    /// <summary>
    /// Starts the host process and connects a proxy to it; ProcessId is the started process's id,
    /// null while none runs.
    /// </summary>
    public interface IProjectCleanupHostIpcFactory : IIpcFactory<IProjectCleanupHostIpcService, IProjectCleanupHostIpcCallback>
    {
        int? ProcessId { get; }
    }
}
