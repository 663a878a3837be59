using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Oidc;

/// <summary>
/// A user's interactive sign-in at one authority: the browser sign-in, its tokens and its session.
/// </summary>
public interface IOidcService
{
    /// <summary>
    /// Signs the user in through the browser, with extra parameters for the login page;
    /// <paramref name="signedIn"/> runs once the browser hands the sign-in back.
    /// Throws <see cref="OperationCanceledException"/> when the sign-in is given up.
    /// </summary>
    Task<UserInfo> SignIn(IDictionary<string, string>? extraParameters, Action? signedIn);

    /// <summary>Forgets the session; <paramref name="endServerSession"/> also ends it at the authority.</summary>
    Task SignOut(bool endServerSession);

    Task<string> GetAccessToken(bool refresh, CancellationToken ct = default);

    Task<UserSession> GetSessionInfo(bool refresh, CancellationToken ct = default);
}
