using System.Threading.Tasks;

namespace UiPath.Studio.Ipc.Shared.Interfaces
{
    /// <summary>
    /// An endpoint that talks to another process's service, and is connected to the callback that the
    /// other process calls back on.
    /// </summary>
    public interface IIpcProxy<TCallback> where TCallback : class
    {
        Task Connect(TCallback callback);
    }
}
