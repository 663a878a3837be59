/*
 * Callback the repair process invokes to push a progress string back.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.WebServiceRepair.Shared.Services.Interfaces
{
    public interface IWebServiceRepairIpcCallback
    {
        Task<bool> ReportProgress(string progress);
    }
}
