namespace UiPath.Oidc;

/// <summary>
/// The identity server that a sign-in goes to and the client that signs in there; a client secret
/// where the client signs in with its credentials rather than a user.
/// </summary>
public sealed class Authority
{
    public Authority(string url, string clientId, string? clientSecret = null)
    {
        Url = url;
        ClientId = clientId;
        ClientSecret = clientSecret;
    }

    public string Url { get; }

    public string ClientId { get; }

    public string? ClientSecret { get; }
}
