// Stand-in for the maker's service-to-service client authentication library: a message handler that
// is given the token issuer, the scopes and the client credentials, and a client of the platform's
// services. There is no identity service here, so it obtains no token: requests go on to the
// service as they are.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace UiPath.Services.ClientAuthenticationModule
{
    public class UiPathHttpMessageHandlerConfiguration
    {
        public string Authority { get; set; }
        public Uri BaseUrl { get; set; }
        public string Scopes { get; set; }
    }

    public class UiPathClientCredentials
    {
        public UiPathClientCredentials(string clientId, string clientSecret)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
        }

        public string ClientId { get; }
        public string ClientSecret { get; }
    }

    /// <summary>
    /// Client of a platform service: a request for an account and tenant goes to
    /// {base}/{account}/{tenant}/{service}/{route}?{query}, with the caller's headers.
    /// </summary>
    public class UiPathHttpClient : HttpClient
    {
        private readonly Uri _baseUri;
        private readonly string _serviceName;

        public UiPathHttpClient(Uri baseUri, UiPathClientCredentials credentials, string serviceName, ILogger<UiPathHttpClient> logger, string clientName)
            : base(new UiPathHttpMessageHandler(new UiPathHttpMessageHandlerConfiguration { BaseUrl = baseUri, Scopes = clientName }, credentials, logger))
        {
            _baseUri = baseUri;
            _serviceName = serviceName;
        }

        public Task<HttpResponseMessage> GetAsync(string account, string tenant, IEnumerable<KeyValuePair<string, string>> additionalHeaders, IEnumerable<string> routeParameters, IEnumerable<KeyValuePair<string, string>> queryParameters, HttpContent content, CancellationToken cancellationToken)
            => SendAsync(HttpMethod.Get, account, tenant, additionalHeaders, routeParameters, queryParameters, content, cancellationToken);

        public Task<HttpResponseMessage> PostAsync(string account, string tenant, IEnumerable<KeyValuePair<string, string>> additionalHeaders, IEnumerable<string> routeParameters, IEnumerable<KeyValuePair<string, string>> queryParameters, HttpContent content, CancellationToken cancellationToken)
            => SendAsync(HttpMethod.Post, account, tenant, additionalHeaders, routeParameters, queryParameters, content, cancellationToken);

        public Task<HttpResponseMessage> PutAsync(string account, string tenant, IEnumerable<KeyValuePair<string, string>> additionalHeaders, IEnumerable<string> routeParameters, IEnumerable<KeyValuePair<string, string>> queryParameters, HttpContent content, CancellationToken cancellationToken)
            => SendAsync(HttpMethod.Put, account, tenant, additionalHeaders, routeParameters, queryParameters, content, cancellationToken);

        public Task<HttpResponseMessage> DeleteAsync(string account, string tenant, IEnumerable<KeyValuePair<string, string>> additionalHeaders, IEnumerable<string> routeParameters, IEnumerable<KeyValuePair<string, string>> queryParameters, HttpContent content, CancellationToken cancellationToken)
            => SendAsync(HttpMethod.Delete, account, tenant, additionalHeaders, routeParameters, queryParameters, content, cancellationToken);

        private Task<HttpResponseMessage> SendAsync(HttpMethod method, string account, string tenant, IEnumerable<KeyValuePair<string, string>> additionalHeaders, IEnumerable<string> routeParameters, IEnumerable<KeyValuePair<string, string>> queryParameters, HttpContent content, CancellationToken cancellationToken)
        {
            var segments = new[] { account, tenant, _serviceName }.Concat(routeParameters ?? Enumerable.Empty<string>())
                .Where(s => !string.IsNullOrEmpty(s))
                .Select(s => Uri.EscapeDataString(Uri.UnescapeDataString(s)));
            var query = string.Join("&", (queryParameters ?? Enumerable.Empty<KeyValuePair<string, string>>())
                .Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            var address = _baseUri.AbsoluteUri.TrimEnd('/') + "/" + string.Join("/", segments) + (query.Length > 0 ? "?" + query : string.Empty);

            var request = new HttpRequestMessage(method, address) { Content = content };
            foreach (var header in additionalHeaders ?? Enumerable.Empty<KeyValuePair<string, string>>())
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return SendAsync(request, cancellationToken);
        }
    }

    public class UiPathHttpMessageHandler : HttpClientHandler
    {
        public UiPathHttpMessageHandler(UiPathHttpMessageHandlerConfiguration configuration, UiPathClientCredentials credentials, ILogger logger)
        {
            Configuration = configuration;
            ClientCredentials = credentials;
            logger?.LogDebug("Requests for scopes {scopes} are sent without a service token", configuration?.Scopes);
        }

        public UiPathHttpMessageHandlerConfiguration Configuration { get; }
        public UiPathClientCredentials ClientCredentials { get; }
    }
}
