/*
 * Links a local CancellationToken on one side of an IPC call to a CancellationTokenSource on the
 * other side through a string Id. On the calling side, Create(CancellationToken, …) makes a token
 * with a new GUID Id and registers a callback that sends that token to an IIpcCancelable. On the
 * receiving side, Create(IpcCancellationToken) stores a source under that Id in a concurrent map,
 * and Cancel(token) looks up the Id to cancel and dispose it.
 */
using System.Collections.Concurrent;
using System.Threading;
using UiPath.Shared.Threading;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.Ipc.Shared.Services
{
    public sealed class IpcCancellationTokenService
    {
        private readonly ConcurrentDictionary<string, IpcCancellationTokenSource> _tokensMap = new ConcurrentDictionary<string, IpcCancellationTokenSource>();

        public IpcCancellationTokenRegistration Create(CancellationToken ct, System.Func<IIpcCancelable> service)
        {
            // A token that can never be canceled gets the shared None token and no callback
            // registration.
            if (ct == CancellationToken.None) return new IpcCancellationTokenRegistration(null, IpcCancellationToken.None);

            var token = new IpcCancellationToken() { Id = System.Guid.NewGuid().ToString() };
            
            return new IpcCancellationTokenRegistration(ct.Register(() =>
            {
                // The service factory is called only when cancellation fires; if it returns null,
                // no cancel request is sent.
                var cancelService = service();
                if (cancelService == null) return;
                cancelService.Cancel(token).DoNotAwait();
            }), token);
        }

        public IpcCancellationTokenSource Create(IpcCancellationToken token)
        {
            var source = new IpcCancellationTokenSource(token, this);
            // If the Id is already in the map, the new source replaces the earlier entry.
            _tokensMap[token.Id] = source;
            return source;
        }
        
        public bool Cancel(IpcCancellationToken token)
        {
            // Removing the entry first makes each Id act only once; an unknown Id or one already
            // removed returns false.
            if(!_tokensMap.TryRemove(token.Id, out var cts))
                return false;

            cts.Cancel();
            cts.Dispose();
            return true;
        }

        internal void Remove(string tokenId)
        {
            if (!_tokensMap.TryRemove(tokenId, out var cts)) return;
            
            cts.Dispose();
        }
    }
}
