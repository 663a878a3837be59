/*
 * Wraps an OIDC client's login, logout, token refresh and callback handling; the token calls
 * return a TokensResult whose IsError is true whenever Error is non-null, whatever the token
 * fields hold.
 */
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.OidcClient.Results;


using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services.Contracts;
internal interface ISemaOidcClient
{
    Task<TokensResult> LoginAsync(CancellationToken ct);
    Task<BrowserResultType> LogoutAsync(CancellationToken ct);
    Task<TokensResult> RefreshTokenAsync(string refreshToken, CancellationToken ct);
    void HandleCallback(string response);

    public record TokensResult(string? Error, string? IdentityToken, string? RefreshToken)
    {
        public bool IsError => Error != null;
    }
}
