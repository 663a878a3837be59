using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Platform.Abstractions.Clients;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity;

namespace UiPath.TestManagementHub.Platform.HttpClients;

/// <summary>
/// The identity server's token endpoint for Test Manager's own client: refresh-token and
/// password grants. A refused grant is raised as an HttpClientApiException.
/// </summary>
public class OAuthClient : IOAuthClient
{
    private readonly HttpClient _httpClient;
    private readonly IdentityServerConfiguration _identityConfig;

    public OAuthClient(HttpClient httpClient, IOptions<IdentityServerConfiguration> identityConfig)
    {
        _httpClient = httpClient;
        _identityConfig = identityConfig.Value;
    }

    private string TokenEndpoint => _identityConfig.Authority.TrimEnd('/') + "/connect/token";

    public async Task<TokenResponseDto> RefreshTokenAsync(string refreshToken, CancellationToken cancellationToken = default)
    {
        var response = await _httpClient.RequestRefreshTokenAsync(new RefreshTokenRequest
        {
            Address = TokenEndpoint,
            ClientId = _identityConfig.IdentityServerClientId,
            ClientSecret = _identityConfig.IdentityServerClientSecret,
            RefreshToken = refreshToken
        }, cancellationToken);

        EnsureIssued(response);
        return new TokenResponseDto
        {
            AccessToken = response.AccessToken,
            RefreshToken = response.RefreshToken,
            ExpiresIn = response.ExpiresIn
        };
    }

    public async Task<AccessTokenResponseDto> AuthenticateWithPasswordGrantAsync(PasswordGrantRequest passwordGrantRequest, CancellationToken cancellationToken = default)
    {
        var scopes = passwordGrantRequest.Scopes?.Any() == true ? passwordGrantRequest.Scopes : _identityConfig.PasswordScopes.ToList();
        var response = await _httpClient.RequestPasswordTokenAsync(new PasswordTokenRequest
        {
            Address = TokenEndpoint,
            ClientId = _identityConfig.IdentityServerClientId,
            ClientSecret = _identityConfig.IdentityServerClientSecret,
            UserName = passwordGrantRequest.UserName,
            Password = passwordGrantRequest.Password,
            Scope = string.Join(" ", scopes)
        }, cancellationToken);

        EnsureIssued(response);
        return new AccessTokenResponseDto { AccessToken = response.AccessToken, ExpiresIn = response.ExpiresIn };
    }

    private static void EnsureIssued(TokenResponse response)
    {
        if (response.IsError || string.IsNullOrEmpty(response.AccessToken))
        {
            throw new HttpClientApiException($"The identity server refused the token request: {response.Error}",
                response.HttpStatusCode == 0 ? HttpStatusCode.BadGateway : response.HttpStatusCode, response.Raw);
        }
    }
}
