/*
 * Issues JWTs signed with HMAC-SHA256 from a shared key, with a fixed issuer and audience. Each
 * CreateToken call adds a fresh random jti claim and an expiry of the current UTC time plus the
 * configured valid time.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.IdentityModel.Tokens;

namespace UiPath.Orchestrator.Core.Services.CredentialStoreHosts;

public class TokenFactory
{
    private readonly string _issuer;
    private readonly string _audience;
    private readonly TimeSpan _validTime;
    private readonly SigningCredentials _creds;
    private readonly JwtSecurityTokenHandler _tokenHandler;

    public TokenFactory(byte[] tokenKey, string issuer, string audience, TimeSpan validTime)
    {
        _issuer = issuer;
        _audience = audience;
        _validTime = validTime;

        SymmetricSecurityKey securityKey = new (tokenKey);

        _creds = new SigningCredentials(securityKey, SecurityAlgorithms.HmacSha256);
        _tokenHandler = new JwtSecurityTokenHandler();
    }

    public string? CreateToken()
    {
        // With a ValidTime of 5 minutes, a token made at 12:00 UTC expires at 12:05 UTC. The new
        // Guid gives each token its own jti.
        var securityToken = new JwtSecurityToken(_issuer, _audience,
            claims: new Claim[]
            {
                new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()),
            },
            expires: DateTime.UtcNow.Add(_validTime),
            signingCredentials: _creds);

        return _tokenHandler.WriteToken(securityToken);
    }
}
