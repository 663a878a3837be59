/*
 * Defines an HTTP client for Studio Web calls. It is built on HttpClient, with a
 * BearerTokenHandler that receives the token provider's GetTokenAsync delegate, and a User-Agent
 * default header set once and sent with every request. The interface exposes only GET and POST,
 * which the class forwards unchanged to HttpClient's own overloads.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.RemoteDebugging.Agent.SignalR;
using UiPath.Service.Api;

namespace UiPath.RemoteAgent.Executor.Signalr.Services
{
    public interface IStudioWebHttpClient
    {
        Task<HttpResponseMessage> GetAsync(string uri, CancellationToken cancellationToken);
        Task<HttpResponseMessage> PostAsync(string uri, HttpContent httpContent, CancellationToken cancellationToken);
    }

    public class StudioWebHttpClient : HttpClient, IStudioWebHttpClient
    {
        /// <summary>
        /// Passing the method group rather than a fetched token leaves the timing of token
        /// retrieval to the handler.
        /// </summary>
        public StudioWebHttpClient(IStudioWebAccessTokenProvider accessTokenProvider)
            : base(new BearerTokenHandler(accessTokenProvider.GetTokenAsync))
        {
            DefaultRequestHeaders.Add("User-Agent", UiPathHttpHeaders.GetUserAgentValue(TelemetryHelpers.RemoteAgentApplicationName));
        }

        /// <summary>
        /// This is an explicit implementation, so it is reachable only through an
        /// IStudioWebHttpClient reference. Calls made on the class type resolve directly to
        /// HttpClient.
        /// </summary>
        Task<HttpResponseMessage> IStudioWebHttpClient.GetAsync(string uri, CancellationToken cancellationToken)
        {
            return base.GetAsync(uri, cancellationToken);
        }

        Task<HttpResponseMessage> IStudioWebHttpClient.PostAsync(string uri, HttpContent httpContent, CancellationToken cancellationToken)
        {
            return base.PostAsync(uri, httpContent, cancellationToken);
        }
    }
}
