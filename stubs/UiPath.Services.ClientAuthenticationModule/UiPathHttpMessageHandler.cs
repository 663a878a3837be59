// Stand-in for the maker's service-to-service client authentication library: a message handler that
// is given the token issuer, the scopes and the client credentials. There is no identity service
// here, so it obtains no token: requests go on to the service as they are.
using System;
using System.Net.Http;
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

    /// <summary>The client that the library's log lines are written for.</summary>
    public class UiPathHttpClient : HttpClient
    {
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
