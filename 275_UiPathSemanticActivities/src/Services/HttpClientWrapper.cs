/*
 * Wraps an HttpClient so that each sent request can get a fresh bearer token and, for relative
 * URIs, a server base looked up at send time. Both steps are skipped when the matching service was
 * not passed in, and disposing the wrapper disposes the wrapped client.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Services.Contracts;


namespace UiPath.Semantic.Activities.Services
{
	internal class HttpClientWrapper: IHttpClient, IHttpClientDefaultHeaders, IDisposable
    {
        private readonly IUserIdentityProvider _userIdentityProvider;
        private readonly ISemanticServerLocatorService _semanticServerLocatorService;

        #region Properties
        /// <summary>
        /// Defaults to true; set it false to send requests without the Authorization header even
        /// when a provider exists.
        /// </summary>
        public bool RequiresAuthentication { get; set; } = true;
        #endregion

        #region Constructors
        public HttpClientWrapper(
            HttpClient client,
            IUserIdentityProvider userIdentityProvider = null,
            ISemanticServerLocatorService semanticServerLocatorService = null)
        {
            Client = client;
            _userIdentityProvider = userIdentityProvider;
            _semanticServerLocatorService = semanticServerLocatorService;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Exposed so the builder can rewrite this client's default headers after creation.
        /// </summary>
        public HttpClient Client { get; }

        public HttpRequestHeaders DefaultRequestHeaders => Client.DefaultRequestHeaders;

        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // A token is fetched for each request, and a blank one leaves any existing
            // Authorization header unchanged.
            if (RequiresAuthentication && _userIdentityProvider is not null)
            {
                string accessToken = await _userIdentityProvider.GetAccessTokenAsync(cancellationToken);
                if (!string.IsNullOrWhiteSpace(accessToken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                }
            }

            if (_semanticServerLocatorService != null && request.RequestUri is not null && !request.RequestUri.IsAbsoluteUri)
            {
                string semanticServer = await _semanticServerLocatorService.GetServerURLAsync();
                request.RequestUri = new Uri(new Uri(semanticServer), request.RequestUri);
            }

            return await Client.SendAsync(request, cancellationToken);
        }

        public Task<Stream> GetStreamAsync(string requestUri)
        {
            // Goes straight to the inner client, without the token or server lookup that SendAsync
            // adds.
            return Client.GetStreamAsync(requestUri);
        }

        public void Dispose() => Client?.Dispose();
        #endregion
    }
}
