/*
 * Studio-side contract for one host process: it connects, returning the process id, closes,
 * observes the process and receives IPC callbacks.
 */
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.ProjectCleanup.Host
{
    public interface IProjectCleanupHostAdapter : IProcessObserver, IProcessObserverEvents, IProjectCleanupHostIpcCallback
    {
        Task<int> ConnectToServer(string endPoint, string friendlyName, string exeLocation, bool ownsServerInstance = true);

        Task Close();
    }
}
