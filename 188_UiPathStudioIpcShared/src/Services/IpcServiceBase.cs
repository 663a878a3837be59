/*
 * Gives each derived service its own token map for turning incoming IPC tokens into local sources.
 */
namespace UiPath.Studio.Ipc.Shared.Services
{
    public abstract class IpcServiceBase
    {
        protected readonly IpcCancellationTokenService _cancellationTokenService = new IpcCancellationTokenService();

        /// <summary>
        /// Disposing the returned source removes its map entry.
        /// </summary>
        protected IpcCancellationTokenSource UnwrapToken(IpcCancellationToken ipcToken)
        {
            return _cancellationTokenService.Create(ipcToken);
        }
    }
}
