/*
 * Asynchronously supplies a request handler for an endpoint and API key within an activity
 * context. The provider is disposable, so the code that creates it must dispose it.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;

namespace UiPath.IntelligentOCR.Activities.Utils
{
    internal interface IProvideRequestHandler : IDisposable
    {
        Task<IRequestHandler> GetRequestHandler(ActivityContext context, string endpoint, string apiKey,
            CancellationToken token);
    }
}
