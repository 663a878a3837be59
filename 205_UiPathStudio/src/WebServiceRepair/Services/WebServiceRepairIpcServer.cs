/*
 * Binds the web service repair service and callback contracts to the generic IPC server base,
 * which does all the hosting; the class adds no logic of its own.
 */
using UiPath.CoreIpc;
using UiPath.Studio.WebServiceRepair.Shared.Interfaces;
using UiPath.Studio.WebServiceRepair.Shared.Services.Interfaces;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Wrappers;

namespace UiPath.Studio.WebServiceRepair.Services
{
    public sealed class WebServiceRepairIpcServer :
        IpcServerBase<IWebServiceRepairIpcService, IWebServiceRepairIpcCallback>
    {
        public WebServiceRepairIpcServer(IWebServiceRepairIpcService serverService, ServiceHostBuilderWrapper.Factory hostFactory) : base(serverService, hostFactory)
        {
        }
    }
}
