/*
 * Declares token calls: a refresh-token exchange, whose result also carries a refresh token, and a
 * password grant that returns only an access token and its lifetime.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.Clients
{
    using System.Threading;
    using System.Threading.Tasks;
    using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity;

    public interface IOAuthClient
    {
        Task<TokenResponseDto> RefreshTokenAsync(string refreshToken, CancellationToken cancellationToken = default);

        Task<AccessTokenResponseDto> AuthenticateWithPasswordGrantAsync(PasswordGrantRequest passwordGrantRequest, CancellationToken cancellationToken = default);
    }
}
