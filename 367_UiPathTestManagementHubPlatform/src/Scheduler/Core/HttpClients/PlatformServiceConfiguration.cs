namespace UiPath.Scheduler.Core.HttpClients;

/// <summary>
/// A platform service called with a service-to-service token: the name of its HTTP client and
/// token cache entry, and the client credentials and scopes the token is asked for with.
/// </summary>
public class PlatformServiceConfiguration
{
    public string ServiceName { get; set; }

    public string ClientId { get; set; }

    public string ClientSecret { get; set; }

    public string[] Scopes { get; set; }
}
