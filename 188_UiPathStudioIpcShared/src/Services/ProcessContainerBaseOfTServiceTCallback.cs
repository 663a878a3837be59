using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared.Interfaces;
using UiPath.Studio.Ipc.Shared.Models;

namespace UiPath.Studio.Ipc.Shared.Services
{
    /// <summary>
    /// A process container whose helper process takes the plain multi-service arguments; its
    /// owner starts it and connects the registered proxies with Initialize.
    /// </summary>
    public abstract class ProcessContainerBase<TService, TCallback> : ProcessContainerBase<TService, TCallback, InitializeMultiServiceProcessArgs>, IProcessContainerBase
        where TService : class, IMultiServiceProcess<InitializeMultiServiceProcessArgs>
        where TCallback : class
    {
        /// <summary>
        /// False when the process could not be started.
        /// </summary>
        public new async Task<bool> Initialize()
        {
            if (!await base.Initialize())
            {
                return false;
            }

            await ConnectServices();
            return true;
        }
    }
}
