/*
 * A message handler that puts a bearer token on service-to-service calls. It takes the token from
 * the token provider, which calls the authentication service only when no token is stored. If the
 * response is 401, it gets a fresh token, stores it and sends the same request once more.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Notification.Common.Client.Authentication;

namespace Notification.Common.Client.HttpHandlers
{
    public class S2SAccessTokenHandler : DelegatingHandler
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IAuthTokenProvider _authTokenProvider;

        public S2SAccessTokenHandler(IAuthenticationService authenticationService,
            IAuthTokenProvider authTokenProvider)
        {
            _authenticationService = authenticationService;
            _authTokenProvider = authTokenProvider;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            // The lambda runs only when the provider holds no token; otherwise the stored token is
            // reused.
            var accessToken =
                await _authTokenProvider.GetAccessTokenAsync(async () =>
                    await _authenticationService.GetAccessTokenAsync());

            var response = await SendRequestToIdentity(request, accessToken, cancellationToken);

            // Only one retry is made; a second 401 is returned to the caller unchanged.
            if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
            {
                accessToken =
                    await _authTokenProvider.GetRefreshedAccessTokenAsync(async () =>
                        await _authenticationService.GetAccessTokenAsync());

                response = await SendRequestToIdentity(request, accessToken, cancellationToken);
            }

            return response;
        }

        private async Task<HttpResponseMessage> SendRequestToIdentity(HttpRequestMessage request,
            string accessToken, CancellationToken cancellationToken)
        {
            // Assigning Authorization replaces any earlier value, so the retry carries only the
            // refreshed token.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

            return await base.SendAsync(request, cancellationToken);
        }
    }
}
