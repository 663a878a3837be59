/*
 * Ties a serializable IPC token to the optional callback registration that sends its cancel
 * request, so the caller can dispose of both together.
 */
using System;
using System.Threading;

namespace UiPath.Studio.Ipc.Shared.Services
{
    public sealed class IpcCancellationTokenRegistration : IDisposable
    {
        private readonly CancellationTokenRegistration? _ctr;
        public IpcCancellationToken Token { get; }
        
        public IpcCancellationTokenRegistration(CancellationTokenRegistration? ctr, IpcCancellationToken token)
        {
            Token = token;
            _ctr = ctr;
        }
        
        public void Dispose()
        {
            // Does nothing when no callback was registered, as with the None token.
            _ctr?.Dispose();
        }
    }
}
