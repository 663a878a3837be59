/*
 * IPC contract of the repair process: one call takes the project setup and returns a sequence of
 * strings asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.WebServiceRepair.Shared.Models.JobArgs;

namespace UiPath.Studio.WebServiceRepair.Shared.Interfaces
{
    public interface IWebServiceRepairIpcService : UiPath.Studio.Ipc.Shared.IIpcHandshake
    {
        Task<IEnumerable<string>> StartServicesRepair(WebServiceRepairServerInitArgs args);
    }
}
