/*
 * AccessTokenResponseDto holds a token and its integer ExpiresIn; TokenResponseDto extends it with
 * a refresh token.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity
{
    public class AccessTokenResponseDto
    {
        public string AccessToken { get; set; }

        public int ExpiresIn { get; set; }
    }

    public class TokenResponseDto : AccessTokenResponseDto
    {
        public string RefreshToken { get; set; }
    }
}
