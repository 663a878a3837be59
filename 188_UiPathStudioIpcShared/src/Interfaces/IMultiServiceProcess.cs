using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared.Models;

namespace UiPath.Studio.Ipc.Shared.Interfaces
{
    /// <summary>
    /// The main service of a helper process that hosts several services: it starts them from the
    /// arguments and answers with its process id.
    /// </summary>
    public interface IMultiServiceProcess<in TArgs> : IIpcHandshake
        where TArgs : InitializeMultiServiceProcessArgs
    {
        Task<int> Initialize(TArgs args);

        Task Close();
    }
}
