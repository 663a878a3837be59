/*
 * Service-level token operations, refresh and password-grant sign-in, each returning an access
 * token and its lifetime.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.Services
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity;

    public interface IOAuthService
    {
        /// <summary>
        /// Unlike IOAuthClient, this takes a session id instead of the refresh token string, and
        /// its declared result has no RefreshToken member.
        /// </summary>
        Task<AccessTokenResponseDto> RefreshTokenAsync(Guid sessionId, CancellationToken cancellationToken = default);

        Task<AccessTokenResponseDto> AuthenticateWithPasswordGrantAsync(PasswordGrantRequest passwordGrantRequest, CancellationToken cancellationToken = default);
    }
}
