/*
 * Token handler that gets a raw token through the username-and-password helper. It writes that
 * token straight into the base handler's field.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.CommandLine.Core.IdentityHandlers.Extensions;
using UiPath.CommandLine.Core.IdentityHandlers.Utils;

namespace UiPath.CommandLine.Core.IdentityHandlers.Handlers
{
    public class UsernamePasswordTokenHandler : AccessTokenHandler
    {
        private readonly IdentityConfiguration _configuration;
        private readonly HttpClient _httpClient;

        public UsernamePasswordTokenHandler(IdentityConfiguration configuration)
        {
            _configuration = configuration;

            // The base address comes from OrchestratorUrl, so a missing or malformed URL throws
            // here, when the handler is built.
            _httpClient = new HttpClient()
            {
                BaseAddress = new Uri(configuration.OrchestratorUrl)
            };
        }

        protected override async Task RefreshAccessToken(CancellationToken cancellationToken = default)
        {
            var rawToken = await _httpClient.GetAccessTokenWithUsernamePassword(_configuration, cancellationToken);

            // A null result is stored as an empty string, so the field is never left null after a
            // refresh.
            _accessToken = rawToken ?? string.Empty;
        }
    }
}
