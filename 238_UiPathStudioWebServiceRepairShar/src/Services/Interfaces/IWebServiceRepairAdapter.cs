/*
 * Client-side adapter contract: it connects to a repair server, receives its progress callbacks,
 * observes the server process and closes the connection.
 */
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.WebServiceRepair.Shared.Models.Base;

namespace UiPath.Studio.WebServiceRepair.Shared.Services.Interfaces
{
    public interface IWebServiceRepairAdapter : IProcessObserver, IProcessObserverEvents, IWebServiceRepairIpcCallback
    {
        Task ConnectToServer(string endPoint, string friendlyName, bool ownsServerInstance = true);
        Task Close();
    }
}
