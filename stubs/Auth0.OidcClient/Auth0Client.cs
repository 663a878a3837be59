// Stand-in for the Auth0 sign-in client (see the csproj): the options and the client base that part 400 builds its
// client on. Sign-in, refresh and the end-session page go through the served IdentityModel.OidcClient against the
// tenant's domain; no Auth0 tenant is reachable here.
using System;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.OidcClient.Results;

namespace Auth0.OidcClient
{
    /// <summary>The tenant, the application and the addresses a sign-in uses.</summary>
    public class Auth0ClientOptions
    {
        public string Domain { get; set; }

        public string ClientId { get; set; }

        public string Scope { get; set; } = "openid profile email";

        public string RedirectUri { get; set; }

        public string PostLogoutRedirectUri { get; set; }

        /// <summary>The browser that shows the tenant's sign-in page.</summary>
        public IBrowser Browser { get; set; }
    }

    /// <summary>Signs a user in and out.</summary>
    public interface IAuth0Client
    {
        Task<LoginResult> LoginAsync(object extraParameters = null, CancellationToken cancellationToken = default);

        Task<BrowserResultType> LogoutAsync(bool federated = false, object extraParameters = null, CancellationToken cancellationToken = default);

        Task<RefreshTokenResult> RefreshTokenAsync(string refreshToken, object extraParameters = null, CancellationToken cancellationToken = default);
    }

    /// <summary>The client of one platform; the options are read at each call, so a browser set later is used.</summary>
    public abstract class Auth0ClientBase : IAuth0Client
    {
        private readonly Auth0ClientOptions _options;

        protected Auth0ClientBase(Auth0ClientOptions options, string platformName)
        {
            _options = options ?? throw new ArgumentNullException(nameof(options));
            PlatformName = platformName;
        }

        public string PlatformName { get; }

        public Task<LoginResult> LoginAsync(object extraParameters = null, CancellationToken cancellationToken = default)
            => CreateClient().LoginAsync(new LoginRequest(), cancellationToken);

        public async Task<BrowserResultType> LogoutAsync(bool federated = false, object extraParameters = null, CancellationToken cancellationToken = default)
        {
            var logoutUrl = $"{Authority}/v2/logout?client_id={Uri.EscapeDataString(_options.ClientId ?? string.Empty)}"
                + $"&returnTo={Uri.EscapeDataString(_options.PostLogoutRedirectUri ?? string.Empty)}"
                + (federated ? "&federated" : string.Empty);
            var result = await _options.Browser.InvokeAsync(new BrowserOptions(logoutUrl, _options.PostLogoutRedirectUri), cancellationToken);
            return result.ResultType;
        }

        public Task<RefreshTokenResult> RefreshTokenAsync(string refreshToken, object extraParameters = null, CancellationToken cancellationToken = default)
            => CreateClient().RefreshTokenAsync(refreshToken, cancellationToken: cancellationToken);

        private string Authority => $"https://{_options.Domain}";

        private IdentityModel.OidcClient.OidcClient CreateClient() => new IdentityModel.OidcClient.OidcClient(new OidcClientOptions
        {
            Authority = Authority,
            ClientId = _options.ClientId,
            Scope = _options.Scope,
            RedirectUri = _options.RedirectUri,
            PostLogoutRedirectUri = _options.PostLogoutRedirectUri,
            Browser = _options.Browser,
        });
    }
}
