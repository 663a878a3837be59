/*
 * Declares the IPC server that exposes the legacy endpoint and talks back to the standard
 * endpoint, with all its behavior inherited from IpcServerBase.
 */
using UiPath.Studio.Shell.LegacyStudio.Ipc;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Wrappers;

namespace UiPath.Studio.Shell.Ipc;

public class LegacyStudioControlServer(ILegacyStudioEndpoint legacyEndpoint, ServiceHostBuilderWrapper.Factory hostBuilderFactory) 
    : IpcServerBase<ILegacyStudioEndpoint, IStandardStudioEndpoint>(legacyEndpoint, hostBuilderFactory), ILegacyStudioControlServer
{
}
