using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.WebServiceRepair.Shared.Interfaces;

namespace UiPath.Studio.WebServiceRepair.Shared.Services.Interfaces
{
    /// <summary>
    /// Starts the repair helper and connects its proxy, with the adapter as callback.
    /// </summary>
    public interface IWebServiceRepairIpcFactory : IIpcFactory<IWebServiceRepairIpcService, IWebServiceRepairIpcCallback>
    {
    }
}
