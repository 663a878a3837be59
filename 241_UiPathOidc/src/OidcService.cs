// Stand-in for the interactive sign-in service (its browser sign-in against the identity server
// is not in the sources, and no identity server is reachable here): no user is ever signed in; a
// sign-in is given up, a token is refused.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Oidc;

public sealed class OidcService : IOidcService, IDisposable
{
    public OidcService(OidcSettings settings, Authority authority)
    {
        Settings = settings;
        Authority = authority;
    }

    public OidcSettings Settings { get; }

    public Authority Authority { get; }

    public Task<UserInfo> SignIn(IDictionary<string, string>? extraParameters, Action? signedIn) =>
        Task.FromException<UserInfo>(new OperationCanceledException($"No browser sign-in at {Authority.Url} here."));

    public Task SignOut(bool endServerSession) => Task.CompletedTask;

    public Task<string> GetAccessToken(bool refresh, CancellationToken ct = default) =>
        Task.FromException<string>(new InvalidOperationException("No user is signed in."));

    public Task<UserSession> GetSessionInfo(bool refresh, CancellationToken ct = default) =>
        Task.FromResult(new UserSession(SessionState.LoggedOut));

    public void Dispose()
    {
    }
}
