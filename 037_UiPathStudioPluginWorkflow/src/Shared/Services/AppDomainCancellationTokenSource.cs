/*
 * Wraps a CancellationTokenSource in a marshal-by-reference service so that cancellation can be
 * requested and checked through the IAppDomainCancellationToken interface.
 */
using System.Threading;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services
{
    public class AppDomainCancellationTokenSource : MarshalByRefServiceBase, IAppDomainCancellationToken
    {
        private readonly CancellationTokenSource _tokenSource;
        public AppDomainCancellationTokenSource()
        {
            _tokenSource = new CancellationTokenSource();
        }
        public void Cancel()
        {
            _tokenSource.Cancel();
        }

        public void ThrowIfCancellationRequested()
        {
            // Throws OperationCanceledException once Cancel has been called.
            _tokenSource.Token.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// The base cleanup runs first, and then the token source is disposed, after which calling
        /// Cancel throws ObjectDisposedException.
        /// </summary>
        protected override void OnDisposing()
        {
            base.OnDisposing();
            _tokenSource.Dispose();
        }
    }
}
