/*
 * Disposable HTTP client contract: sends request messages, streams a URI's content, and carries a
 * RequiresAuthentication flag callers may set.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IHttpClient : IDisposable
    {
        bool RequiresAuthentication { get; set; }

        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken);

        Task<Stream> GetStreamAsync(string requestUri);
    }
}
