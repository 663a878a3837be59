/*
 * Host-side IPC server for the cleanup service contract; the base class does the work with the
 * contract and host-builder factory it receives. Program runs it as IIpcServer.
 */
using UiPath.CoreIpc;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Wrappers;

namespace UiPath.Studio.ProjectCleanup.Host
{
    public class ProjectCleanupHostIpcServer : IpcServerBase<IProjectCleanupHostIpcService, IProjectCleanupHostIpcCallback>
    {
        public ProjectCleanupHostIpcServer(IProjectCleanupHostIpcService contract, ServiceHostBuilderWrapper.Factory hostBuilderFactory)
            : base(contract, hostBuilderFactory)
        {
        }
    }
}
