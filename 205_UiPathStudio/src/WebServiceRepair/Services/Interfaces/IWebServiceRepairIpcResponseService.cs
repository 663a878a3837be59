/*
 * Contract for asynchronously reporting repair progress as a text message.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.WebServiceRepair.Services.Interfaces
{
    public interface IWebServiceRepairIpcResponseService
    {
        Task ReportProgress(string progress);
    }
}
