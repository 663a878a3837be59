/*
 * Wraps the IPC client's callback so repair progress can be sent back to the connected caller. The
 * Factory delegate lets the IPC service create one wrapper for each handshake's callback.
 */
using System.Threading.Tasks;
using UiPath.Studio.WebServiceRepair.Shared.Services.Interfaces;
using UiPath.Studio.WebServiceRepair.Services.Interfaces;

namespace UiPath.Studio.WebServiceRepair.Services
{
    public sealed class WebServiceRepairIpcResponseService : IWebServiceRepairIpcResponseService
    {
        public delegate IWebServiceRepairIpcResponseService Factory(IWebServiceRepairIpcCallback callback);

        private readonly IWebServiceRepairIpcCallback _callback;

        public WebServiceRepairIpcResponseService(IWebServiceRepairIpcCallback callback)
        {
            _callback = callback;
        }

        public Task ReportProgress(string progress) => _callback.ReportProgress(progress);
    }
}
