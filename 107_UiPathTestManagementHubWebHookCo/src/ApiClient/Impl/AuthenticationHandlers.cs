using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using UiPath.TestManagementHub.WebHook.Connector.ApiClient.Authentication;
using UiPath.TestManagementHub.WebHook.Connector.Domain;

namespace UiPath.TestManagementHub.WebHook.Connector.ApiClient.Impl;

public class AuthenticationHandlerFactory : IAuthenticationHandlerFactory
{
    public IWebHookAuthenticationHandler Get(WebHookAuthenticationHeader authenticationHeaderType) =>
        authenticationHeaderType switch
        {
            WebHookAuthenticationHeader.Secret => new SecretAuthenticationHandler(),
            WebHookAuthenticationHeader.HMACSHA256 => new HmacSha256AuthenticationHandler(),
            _ => new NoAuthenticationHandler()
        };
}

public class NoAuthenticationHandler : IWebHookAuthenticationHandler
{
    public Task AuthenticateAsync(HttpRequestMessage request, string secret) => Task.CompletedTask;
}

/// <summary>
/// Sends the secret itself in a header.
/// </summary>
public class SecretAuthenticationHandler : IWebHookAuthenticationHandler
{
    public const string HeaderName = "X-WebHook-Secret";

    public Task AuthenticateAsync(HttpRequestMessage request, string secret)
    {
        request.Headers.Add(HeaderName, secret);
        return Task.CompletedTask;
    }
}

/// <summary>
/// Signs the body with HMAC-SHA256 keyed by the secret; the header holds the hex digest.
/// </summary>
public class HmacSha256AuthenticationHandler : IWebHookAuthenticationHandler
{
    public const string HeaderName = "X-WebHook-Signature";

    public async Task AuthenticateAsync(HttpRequestMessage request, string secret)
    {
        var body = request.Content == null ? Array.Empty<byte>() : await request.Content.ReadAsByteArrayAsync();
        var hash = HMACSHA256.HashData(Encoding.UTF8.GetBytes(secret ?? string.Empty), body);
        request.Headers.Add(HeaderName, "sha256=" + Convert.ToHexString(hash).ToLowerInvariant());
    }
}
