/*
 * Base class for licensing handlers that cache a single request handler. The handler is rebuilt
 * only on the first call, or when the subclass reports that the endpoint or key has changed. A
 * one-slot semaphore serializes GetRequestHandler, so concurrent callers never create handlers in
 * parallel or read the field while it is being replaced. Subclasses supply the change test and the
 * creation logic.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DU.Integration.Orchestrator;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;

namespace UiPath.IntelligentOCR.Activities.Utils
{
    internal abstract class CachingLicensingHandlerBase : IProvideRequestHandler, IDisposable
    {
        private IRequestHandler _requestHandler;
        private bool firstTimeRun = true;
        private SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        protected abstract bool NeedToRefreshRequestHandler(string endpoint, string apiKey);

        protected abstract Task<IRequestHandler> CreateRequestHandler(ActivityContext context, string endpoint, string apiKey, CancellationToken token);

        public async Task<IRequestHandler> GetRequestHandler(ActivityContext context, string endpoint, string apiKey, CancellationToken token)
        {
            // The wait does not observe the cancellation token; only creation receives it.
            await _semaphore.WaitAsync();
            try
            {
                // A null handler is cached like any other. If creation throws, firstTimeRun stays
                // true and the next call tries again.
                if (firstTimeRun || NeedToRefreshRequestHandler(endpoint, apiKey))
                {
                    _requestHandler = await CreateRequestHandler(context, endpoint, apiKey, token);
                    firstTimeRun = false;
                }

                return _requestHandler;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _semaphore?.Dispose();
                // Clearing the field makes a second Dispose call a no-op through the
                // null-conditional.
                _semaphore = null;
            }
        }
    }
}
