using System;

namespace UiPath.Oidc;

/// <summary>
/// A signed-in session, as a transaction's handlers see and replace it: its tokens and its user;
/// an expired one has tokens that could not be refreshed.
/// </summary>
internal sealed class Session(string accessToken, string refreshToken, string identityToken, DateTimeOffset accessTokenExpiration, UserInfo user, bool isExpired = false)
{
    public string AccessToken { get; } = accessToken;
    public string RefreshToken { get; } = refreshToken;
    public string IdentityToken { get; } = identityToken;
    public DateTimeOffset AccessTokenExpiration { get; } = accessTokenExpiration;
    public UserInfo User { get; } = user;
    public bool IsExpired { get; } = isExpired;

    public Session Expire() => new(AccessToken, RefreshToken, IdentityToken, AccessTokenExpiration, User, true);
}
