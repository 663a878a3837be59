using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.Plugin.Workflow.BusyService;

/// <summary>
/// The shell's busy indicator, which the project process calls.
/// </summary>
public interface IApiBusyServiceShellEndpoint : IApiBusyServiceProjectService
{
}

/// <summary>
/// The project process's busy service, which relays each call to the shell.
/// </summary>
public interface IApiBusyServiceProjectEndpoint : IApiBusyServiceProjectService, IIpcHandshake
{
}
