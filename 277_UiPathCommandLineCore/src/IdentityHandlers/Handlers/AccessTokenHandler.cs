using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.CommandLine.Core.IdentityHandlers.Exceptions;

namespace UiPath.CommandLine.Core.IdentityHandlers.Handlers
{
    /// <summary>
    /// Sends each request with the bearer token, getting a token first when there is none and
    /// getting a new one once when the server answers 401.
    /// </summary>
    public abstract class AccessTokenHandler : DelegatingHandler
    {
        protected string _accessToken;

        protected AccessTokenHandler(string accessToken = null) : base(new HttpClientHandler())
        {
            _accessToken = accessToken;
        }

        protected abstract Task RefreshAccessToken(CancellationToken cancellationToken = default);

        protected void SaveAccessTokenFromResponse(JObject response)
        {
            var accessToken = response?.Value<string>("access_token");
            if (string.IsNullOrEmpty(accessToken))
            {
                throw new AccessTokenFetchException("The token response holds no access_token.");
            }

            _accessToken = accessToken;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(_accessToken))
            {
                await RefreshAccessToken(cancellationToken);
            }

            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);
            var response = await base.SendAsync(request, cancellationToken);
            if (response.StatusCode != HttpStatusCode.Unauthorized)
            {
                return response;
            }

            await RefreshAccessToken(cancellationToken);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
