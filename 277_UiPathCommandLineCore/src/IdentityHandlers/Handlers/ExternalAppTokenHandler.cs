/*
 * Token handler that gets its access token through the external-app helper, on a private
 * HttpClient reused for every refresh.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Threading;
using UiPath.CommandLine.Core.IdentityHandlers.Extensions;
using UiPath.CommandLine.Core.IdentityHandlers.Utils;

namespace UiPath.CommandLine.Core.IdentityHandlers.Handlers
{
    public class ExternalAppTokenHandler : AccessTokenHandler
    {
        private readonly IdentityConfiguration _configuration;
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Unlike RefreshTokenHandler, this passes no starting token to the base constructor.
        /// </summary>
        public ExternalAppTokenHandler(IdentityConfiguration configuration)
        {
            _configuration = configuration;

            _httpClient = new HttpClient();
        }

        protected override async Task RefreshAccessToken(CancellationToken cancellationToken = default)
        {
            // The configuration is read on every refresh, so the same settings are used for each
            // request.
            var response = await _httpClient.GetAccessTokenWithExternalApp(_configuration, cancellationToken);

            SaveAccessTokenFromResponse(response);
        }
    }
}
