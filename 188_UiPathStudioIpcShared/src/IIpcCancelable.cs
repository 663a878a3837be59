/*
 * Declares the cancel call that a remote cancellation request is sent through.
 */
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared.Services;

namespace UiPath.Studio.Ipc.Shared
{
    public interface IIpcCancelable
    {
        Task<bool> Cancel(IpcCancellationToken token);
    }
}
