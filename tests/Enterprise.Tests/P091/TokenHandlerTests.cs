using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;
using UiPath.TestManagementHub.WebApiCommon.Authentication;
using Xunit;

namespace Enterprise.Tests.P091;

public class TokenHandlerTests
{
    private static readonly SymmetricSecurityKey Key = new(RandomNumberGenerator.GetBytes(32));
    private const string NameIdentifier = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier";

    private static string Token(string issuer, bool forUser)
    {
        var identity = new ClaimsIdentity(forUser ? new[] { new Claim(NameIdentifier, "user-1") } : new[] { new Claim("client_id", "svc") });
        return new JwtSecurityTokenHandler { MapInboundClaims = false }.CreateEncodedJwt(new SecurityTokenDescriptor
        {
            Issuer = issuer,
            Audience = "TM",
            Subject = identity,
            Expires = DateTime.UtcNow.AddMinutes(5),
            SigningCredentials = new SigningCredentials(Key, SecurityAlgorithms.HmacSha256),
        });
    }

    private static readonly TokenValidationParameters Parameters = new()
    {
        ValidIssuer = "https://id.example/acme",
        ValidAudience = "TM",
        IssuerSigningKey = Key,
    };

    [Fact]
    public void User_and_service_tokens_are_told_apart_by_the_name_identifier()
    {
        var userToken = Token("https://id.example/acme", forUser: true);
        var serviceToken = Token("https://id.example/acme", forUser: false);

        Assert.Equal("user-1", new UserTokenHandler().ValidateToken(userToken, Parameters, out _).FindFirstValue(ClaimTypes.NameIdentifier));
        Assert.Throws<ArgumentException>(() => new UserTokenHandler().ValidateToken(serviceToken, Parameters, out _));
        Assert.NotNull(new S2SSecurityTokenHandler().ValidateToken(serviceToken, Parameters, out _));
        Assert.Throws<ArgumentException>(() => new S2SSecurityTokenHandler().ValidateToken(userToken, Parameters, out _));
    }

    [Fact]
    public void Organization_level_issuer_is_accepted_for_its_configured_authority()
    {
        var orgIssuer = $"https://id.example/{Guid.NewGuid()}/acme/identity_";

        Assert.NotNull(new UiPathJwtTokenHandler().ValidateToken(Token(orgIssuer, true), Parameters, out _));
        Assert.Throws<SecurityTokenInvalidIssuerException>(() => new UiPathJwtTokenHandler().ValidateToken(Token("https://id.example/org/acme/identity_", true), Parameters, out _));
        Assert.Throws<SecurityTokenInvalidIssuerException>(() => new UiPathJwtTokenHandler().ValidateToken(Token($"https://id.example/{Guid.NewGuid()}/other/identity_", true), Parameters, out _));
    }
}
