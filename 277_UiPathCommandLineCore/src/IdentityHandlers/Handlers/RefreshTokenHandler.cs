/*
 * Token handler that renews its access token through the refresh-token helper. It starts from the
 * access token already in the configuration.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UiPath.CommandLine.Core.IdentityHandlers.Extensions;
using UiPath.CommandLine.Core.IdentityHandlers.Utils;

namespace UiPath.CommandLine.Core.IdentityHandlers.Handlers
{
    public class RefreshTokenHandler : AccessTokenHandler
    {
        protected readonly IdentityConfiguration _configuration;

        protected readonly HttpClient _httpClient;

        /// <summary>
        /// The configured access token goes to the base handler first, so a request can use it
        /// before any refresh. One HttpClient is created here and reused for every refresh.
        /// </summary>
        public RefreshTokenHandler(IdentityConfiguration configuration) : base(configuration.AccessToken)
        {
            _httpClient = new HttpClient();
            _configuration = configuration;
        }

        /// <summary>
        /// Reads _configuration on each call, and the base method stores the parsed response.
        /// </summary>
        protected override async Task RefreshAccessToken(CancellationToken cancellationToken = default)
        {
            var response = await _httpClient.GetAccessTokenWithRefreshToken(_configuration, cancellationToken);

            SaveAccessTokenFromResponse(response);
        }
    }
}
