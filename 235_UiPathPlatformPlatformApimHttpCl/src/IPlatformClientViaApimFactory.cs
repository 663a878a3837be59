#nullable enable

namespace UiPath.Platform.PlatformApimHttpClientFactory;

using System.Net.Http;

/// <summary>
/// Factory interface for Platform Clients calling an organization endpoint via APIM.
/// </summary>
public interface IPlatformClientViaApimFactory
{

    /// <summary>
    /// Returns a client from the named client configuration with its base address set to the
    /// expanded template.
    /// </summary>
    HttpClient CreateClient(string organizationId, string baseAddress, string clientName);
}
