/*
 * Holds the local CancellationTokenSource for one received IPC token and keeps its entry in the
 * service map until it is disposed.
 */
using System;
using System.Threading;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.Ipc.Shared.Services
{
    public sealed class IpcCancellationTokenSource : IDisposable
    {
        public CancellationToken Token => _cts?.Token ?? CancellationToken.None;
        private bool _isDisposed;
        private readonly IpcCancellationToken _token = IpcCancellationToken.None;
        private readonly CancellationTokenSource _cts;
        private readonly IpcCancellationTokenService _cancellationTokenService;

        public IpcCancellationTokenSource(IpcCancellationToken token, IpcCancellationTokenService cancellationTokenService)
        {
            _token = token;

            // Compares by Id, so a deserialized copy of None also gets no source, and Token
            // returns CancellationToken.None.
            if (_token != null && !Equals(_token.Id, IpcCancellationToken.None.Id))
            {
                _cts = new CancellationTokenSource();
            }
            
            _cancellationTokenService = cancellationTokenService;
        }

        public void Dispose()
        {
            // Both the service's Remove and a caller can dispose the same source, so repeat calls
            // return here.
            if (_isDisposed) return;
            _isDisposed = true;
            
            _cancellationTokenService.Remove(_token.Id);
            
            _cts?.Dispose();
        }

        internal void Cancel()
        {
            _cts?.Cancel();
        }
    }
}
