namespace UiPath.Studio.TMHApi
{
    using System;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using UiPath.Studio.TMHApi.Authentication;
    using UiPath.Studio.TMHApi.Utils;
    using UiPath.Studio.TMHApi.V1;

    /// <summary>
    /// Points the shared request handler at the base address and keeps one client for it. When the
    /// server does not accept the current credentials, the user is asked to sign in, and the new
    /// credentials are put on the handler; a refused sign-in throws UnauthorizedAccessException.
    /// </summary>
    public class TestManagerApiClientFactory : ITestManagerApiClientFactory
    {
        private readonly TestManagerRequestHandler _requestHandler;
        private readonly IAuthenticationService _authenticationService;
        private ITestManagerApiClient _client;

        public TestManagerApiClientFactory(TestManagerRequestHandler requestHandler, IAuthenticationService authenticationService)
        {
            _requestHandler = requestHandler;
            _authenticationService = authenticationService;
        }

        public async Task<ITestManagerApiClient> CreateOrResolve(string baseUrl, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                throw new ArgumentException(nameof(baseUrl));
            }

            var baseUri = new Uri(baseUrl.Trim());
            if (_client == null || _requestHandler.BaseUri != baseUri)
            {
                _requestHandler.BaseUri = baseUri;
                _requestHandler.AuthenticationMethod = null;
#pragma warning disable CS0618 // the v1 client is the one this version has
                _client = new TestManagerApiClient(_requestHandler);
#pragma warning restore CS0618
            }

            if (!await IsAuthenticated(cancellationToken))
            {
                if (!await _authenticationService.Authenticate(baseUri))
                {
                    throw new UnauthorizedAccessException(baseUri.ToString());
                }

                _requestHandler.AuthenticationMethod = _authenticationService.AuthenticationMethod;
            }

            return _client;
        }

        private async Task<bool> IsAuthenticated(CancellationToken cancellationToken)
        {
            if (_requestHandler.AuthenticationMethod == null)
            {
                return false;
            }

            try
            {
                return await _client.EnsureAuthentication(cancellationToken);
            }
            catch (HttpRequestException)
            {
                return false;
            }
        }
    }
}
