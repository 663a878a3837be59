/*
 * Builds an HttpClient for Orchestrator from one options object by stacking message handlers. The
 * innermost is an identity handler chosen by the credentials given. Around it go optional
 * access-token and test-set wrappers, and the release-request workaround is outermost. Requests
 * pass through the outer handlers before reaching the identity handler, and responses return in
 * the reverse order.
 */
using System.Net.Http;
using System.Text;
using UiPath.CommandLine.Core.Arguments;
using UiPath.CommandLine.Core.Extensions;
using UiPath.CommandLine.Core.IdentityHandlers.Extensions;
using UiPath.CommandLine.Core.IdentityHandlers.Handlers;
using UiPath.CommandLine.Core.IdentityHandlers.Utils;
using UiPath.CommandLine.Core.Clients.Workarounds;

namespace UiPath.CommandLine.Core.Clients
{
    public class OrchestratorHttpClientFactory
    {
        private readonly BaseAuthenticatedOptions _options;

        public OrchestratorHttpClientFactory(BaseAuthenticatedOptions options) { _options = options; }

        public HttpClient BuildHttpClient(StringBuilder accessToken = null, bool skipTestSetRequiredProperties = false)
        {
            HttpMessageHandler handler;
            var authUrl = _options.ExpandIdentityUrl();

            // Credentials are checked in a fixed order: refresh token, then application id, then
            // username and password as the fallback. A refresh token therefore wins even if other
            // credentials are also filled.
            if (_options.RefreshToken.HasContent())
            {
                // If the variable is unset, this yields null, and null is passed on as the client
                // id.
                string customClientId = System.Environment.GetEnvironmentVariable("OrchestratorClientIdOverride");
                handler = IdentityHandlers.Handlers.IdentityHandlers.NewIdentityConfiguration(authUrl)
                    .WithAuthToken(customClientId, _options.RefreshToken)
                    .RefreshTokenHandler();
            }
            else if (_options.ApplicationId.HasContent())
            {
                handler = IdentityHandlers.Handlers.IdentityHandlers.NewIdentityConfiguration(authUrl)
                    .WithExternalApp(_options.ApplicationId, _options.ApplicationSecret, _options.ApplicationScope)
                    .ExternalAppTokenHandler();
            }
            else
            {
                handler = IdentityHandlers.Handlers.IdentityHandlers.NewIdentityConfiguration(authUrl)
                    .WithUsernamePassword(_options.OrchestratorUrl, _options.Username, _options.Password, _options.OrchestratorTenant)
                    .UsernamePasswordTokenHandler();
            }

            // Each wrap makes the previous handler the inner one, so the later a handler is added,
            // the earlier it sees a request.
            if (accessToken != null)
            {
                handler = handler.ExtractAccessTokenHandler(accessToken);
            }

            if (skipTestSetRequiredProperties)
            {
                handler = handler.SkipTestSetRequiredPropertiesHandler();
            }

            handler = handler.ReleaseRequestsCompatibleWithOldOrchHandler();

            var client = handler.CreateHttpClient(_options.ExpandOrchestratorUrl());

            // The folder header is added only when a folder name is set; otherwise the client is
            // returned without it.
            if (_options.OrganizationUnit.HasContent())
            {
                client = client.AddFolderPathHeader(_options.OrganizationUnit);
            }

            return client;
        }
    }
}
