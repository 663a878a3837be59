using System.Threading.Tasks;

namespace UiPath.Studio.Ipc.Shared.Interfaces
{
    /// <summary>
    /// The caller's side of a service of another process: it is handed that service once connected.
    /// </summary>
    public interface IIpcProxy<TService> where TService : class
    {
        Task Connect(TService service);
    }
}
