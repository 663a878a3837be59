/*
 * Writes each request's URI to Trace before forwarding it down the handler chain, and the response
 * status code after. If the send throws, no status line is written. The parameterless constructor
 * ends the chain in an HttpClientHandler that sends the current user's default credentials.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Shared
{
    public class HttpLoggingHandler : DelegatingHandler
    {
        public HttpLoggingHandler() : base(new HttpClientHandler { UseDefaultCredentials = true })
        {
            
        }
        
        public HttpLoggingHandler(DelegatingHandler baseHandler) : base(baseHandler)
        {

        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Trace.WriteLine($"Request uri: {request.RequestUri}");

            var response = await base.SendAsync(request, cancellationToken);

            Trace.WriteLine($"Response status: {response.StatusCode}");

            return response;
        }
    }
}
