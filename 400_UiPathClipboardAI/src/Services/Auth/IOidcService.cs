/*
 * Logs the user in and out through OIDC and reads user info and an identity token, each of which
 * can force a refresh; login also reports a bool result.
 */
using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services.Auth;
internal interface IOidcService
{
    Task<bool> LoginAsync(CancellationToken ct);

    Task LogoutAsync(CancellationToken ct);

    Task<UiPath.Semantic.Activities.Models.UserInfo> GetUserInfoAsync(bool forceRefresh, CancellationToken ct);

    Task<TokenWithExpiration> GetIdentityToken(bool forceRefresh, CancellationToken ct);
}
