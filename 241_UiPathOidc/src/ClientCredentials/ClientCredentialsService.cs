using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Oidc.ClientCredentials;

/// <summary>
/// Hands out a machine's access token for a scope.
/// </summary>
public interface IClientCredentialsService
{
    Task<AccessToken> GetAccessToken(string scope, CancellationToken ct = default);
}

/// <summary>
/// Takes access tokens from the authority's token endpoint with the client-credentials grant, and
/// keeps each scope's token until it expires.
/// </summary>
public sealed class ClientCredentialsService : IClientCredentialsService
{
    private static readonly HttpClient _httpClient = new();
    private readonly Dictionary<string, AccessToken> _tokens = new();
    private readonly Authority _authority;
    private readonly string _clientSecret;

    public ClientCredentialsService(Authority authority, string clientSecret)
    {
        _authority = authority;
        _clientSecret = clientSecret;
    }

    public async Task<AccessToken> GetAccessToken(string scope, CancellationToken ct = default)
    {
        lock (_tokens)
        {
            if (_tokens.TryGetValue(scope, out var cached) && cached.IsNotExpired)
            {
                return cached;
            }
        }
        var form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "client_credentials",
            ["client_id"] = _authority.ClientId,
            ["client_secret"] = _clientSecret,
            ["scope"] = scope,
        });
        using var response = await _httpClient.PostAsync(_authority.Url.TrimEnd('/') + "/connect/token", form, ct);
        response.EnsureSuccessStatusCode();
        using var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
        var expiresIn = json.RootElement.TryGetProperty("expires_in", out var expires) ? expires.GetInt32() : 0;
        var token = new AccessToken(json.RootElement.GetProperty("access_token").GetString()!, DateTime.UtcNow.AddSeconds(expiresIn));
        lock (_tokens)
        {
            _tokens[scope] = token;
        }
        return token;
    }
}
