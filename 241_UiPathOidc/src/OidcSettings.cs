using System.Net.Http;

namespace UiPath.Oidc;

/// <summary>
/// Settings of the sign-in client; the handler, when given, carries its HTTP requests.
/// </summary>
public class OidcSettings
{
    public HttpMessageHandler? HttpMessageHandler { get; set; }

    /// <summary>Signs in without loading the user's profile.</summary>
    public bool LoadProfileDisabled { get; set; }
}
