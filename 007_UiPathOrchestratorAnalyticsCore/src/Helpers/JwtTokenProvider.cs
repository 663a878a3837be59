using System;
using System.IdentityModel.Tokens.Jwt;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace UiPath.Orchestrator.Analytics.Core.Helpers
{
    /// <summary>
    /// Single sign-on token for the reporting server: the user's email as subject, issued now,
    /// with a unique id, signed (HMAC-SHA256) with the server's shared secret.
    /// </summary>
    public static class JwtTokenProvider
    {
        public static string GetToken(string userEmail, string sharedSecret)
        {
            var credentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(sharedSecret)), SecurityAlgorithms.HmacSha256);
            var token = new JwtSecurityToken(
                new JwtHeader(credentials),
                new JwtPayload
                {
                    { JwtRegisteredClaimNames.Iat, DateTimeOffset.UtcNow.ToUnixTimeSeconds() },
                    { JwtRegisteredClaimNames.Sub, userEmail },
                    { JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString() },
                });
            return new JwtSecurityTokenHandler().WriteToken(token);
        }
    }
}
