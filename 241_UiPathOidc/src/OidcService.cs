using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;

namespace UiPath.Oidc;

/// <summary>
/// The user's sign-in at one authority (the identity server is the outside host): the system
/// browser signs the user in and hands the authorization code back to this process at a loopback
/// address, where the served OIDC client library takes the tokens (code flow with PKCE). The
/// access token is refreshed with the refresh token; a refresh that fails leaves the session
/// expired. Session changes run one at a time, as transactions.
/// </summary>
public sealed class OidcService : IOidcService, IDisposable
{
    private const string Scopes = "openid profile email offline_access";
    private const int SignInTimeoutSeconds = 300;
    private readonly OidcClient _client;
    private readonly LoopbackBrowser _browser = new();
    private readonly SemaphoreSlim _transactions = new(1, 1);
    private Session? _session;

    public OidcService(OidcSettings settings, Authority authority)
    {
        Settings = settings;
        Authority = authority;
        var options = new OidcClientOptions
        {
            Authority = authority.Url,
            ClientId = authority.ClientId,
            ClientSecret = authority.ClientSecret,
            Scope = Scopes,
            RedirectUri = _browser.RedirectUri,
            PostLogoutRedirectUri = _browser.RedirectUri,
            Browser = _browser,
            LoadProfile = !settings.LoadProfileDisabled,
        };
        if (settings.HttpMessageHandler != null)
        {
            options.BackchannelHandler = settings.HttpMessageHandler;
            options.RefreshTokenInnerHttpHandler = settings.HttpMessageHandler;
        }
        _client = new OidcClient(options);
    }

    public OidcSettings Settings { get; }

    public Authority Authority { get; }

    public async Task<UserInfo> SignIn(IDictionary<string, string>? extraParameters, Action? signedIn)
    {
        _browser.SignedIn = signedIn;
        var result = await _client.LoginAsync(new LoginRequest
        {
            BrowserTimeout = SignInTimeoutSeconds,
            FrontChannelExtraParameters = extraParameters == null ? new Parameters() : new Parameters(extraParameters),
        });
        if (result.IsError)
        {
            // The browser given up, closed or timed out ends the sign-in as cancelled.
            throw result.Error is nameof(BrowserResultType.UserCancel) or nameof(BrowserResultType.Timeout)
                ? new OperationCanceledException(result.Error)
                : new InvalidOperationException($"Sign-in at {Authority.Url} failed: {result.Error} {result.ErrorDescription}");
        }

        var session = new Session(result.AccessToken, result.RefreshToken, result.IdentityToken, result.AccessTokenExpiration, ToUserInfo(result.User));
        await RunAsync((context, _) =>
        {
            context.SetSession(session);
            return Task.CompletedTask;
        }, default);
        return session.User;
    }

    public async Task SignOut(bool endServerSession)
    {
        Session? session = null;
        await RunAsync((context, _) =>
        {
            session = context.ExistingSession;
            context.SetSession(null);
            return Task.CompletedTask;
        }, default);
        if (!endServerSession || session == null)
        {
            return;
        }

        // The authority's session ends in the browser; the local sign-out stands even if it fails.
        try
        {
            var result = await _client.LogoutAsync(new LogoutRequest { IdTokenHint = session.IdentityToken });
            if (result.IsError)
            {
                Trace.TraceWarning($"Sign-out at {Authority.Url} failed: {result.Error}");
            }
        }
        catch (Exception e)
        {
            Trace.TraceWarning($"Sign-out at {Authority.Url} failed: {e.Message}");
        }
    }

    public async Task<string> GetAccessToken(bool refresh, CancellationToken ct = default)
    {
        var session = await RunAsync(Refresh(refresh), ct) ?? throw new InvalidOperationException("No user is signed in.");
        return session.IsExpired ? throw new InvalidOperationException("The sign-in has expired: sign in again.") : session.AccessToken;
    }

    public async Task<UserSession> GetSessionInfo(bool refresh, CancellationToken ct = default)
    {
        var session = refresh ? await RunAsync(Refresh(false), ct) : _session;
        return session == null ? new UserSession(SessionState.LoggedOut)
            : new UserSession(session.IsExpired ? SessionState.Expired : SessionState.LoggedIn, session.User);
    }

    public void Dispose() => _transactions.Dispose();

    /// <summary>Takes new tokens when asked, or when the access token has run out.</summary>
    private TransactionHandler Refresh(bool force) => async (context, ct) =>
    {
        var session = context.ExistingSession;
        if (session == null || session.IsExpired || (!force && session.AccessTokenExpiration > DateTimeOffset.UtcNow))
        {
            return;
        }

        var result = await _client.RefreshTokenAsync(session.RefreshToken, cancellationToken: ct);
        if (result.IsError)
        {
            Trace.TraceWarning($"The tokens of {Authority.Url} could not be refreshed: {result.Error}");
        }
        context.SetSession(result.IsError
            ? session.Expire()
            : new Session(result.AccessToken, result.RefreshToken ?? session.RefreshToken, result.IdentityToken ?? session.IdentityToken, result.AccessTokenExpiration, session.User));
    };

    private async Task<Session?> RunAsync(TransactionHandler handler, CancellationToken ct)
    {
        await _transactions.WaitAsync(ct);
        try
        {
            await handler(new TransactionContext(session => _session = session, _session), ct);
            return _session;
        }
        finally
        {
            _transactions.Release();
        }
    }

    private static UserInfo ToUserInfo(ClaimsPrincipal user) => new()
    {
        Id = user.FindFirst("sub")?.Value,
        EmailAddress = user.FindFirst("email")?.Value,
        FirstName = user.FindFirst("given_name")?.Value,
        LastName = user.FindFirst("family_name")?.Value,
    };

    /// <summary>The system browser; the sign-in comes back to a loopback address of this process.</summary>
    private sealed class LoopbackBrowser : IBrowser
    {
        public LoopbackBrowser()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            RedirectUri = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();
        }

        public string RedirectUri { get; }

        /// <summary>Runs once, when the browser hands the sign-in back.</summary>
        public Action? SignedIn { get; set; }

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            using var listener = new HttpListener();
            listener.Prefixes.Add(RedirectUri);
            listener.Start();
            try
            {
                Process.Start(new ProcessStartInfo(options.StartUrl) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                return new BrowserResult { ResultType = BrowserResultType.UnknownError, Error = $"No browser could be opened: {e.Message}" };
            }

            var request = listener.GetContextAsync();
            if (await Task.WhenAny(request, Task.Delay(options.Timeout, cancellationToken)) != request)
            {
                return new BrowserResult { ResultType = cancellationToken.IsCancellationRequested ? BrowserResultType.UserCancel : BrowserResultType.Timeout };
            }

            var context = await request;
            var page = Encoding.UTF8.GetBytes("<html><body>You can close this window now.</body></html>");
            context.Response.ContentType = "text/html";
            await context.Response.OutputStream.WriteAsync(page, 0, page.Length);
            context.Response.Close();
            var signedIn = SignedIn;
            SignedIn = null;
            signedIn?.Invoke();
            return new BrowserResult { ResultType = BrowserResultType.Success, Response = context.Request.Url.ToString() };
        }
    }
}
