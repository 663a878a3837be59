/*
 * Creates named HttpClient instances from the injected IHttpClientFactory and points each at an
 * organization-specific base address built from a template.
 */
#nullable enable

using System.Text;
using System.Net.Http;

namespace UiPath.Platform.PlatformApimHttpClientFactory;

using System;

/// <summary>
/// Factory for Platform Clients calling an organization endpoint via APIM.
/// </summary>
public class PlatformClientViaApimFactory : IPlatformClientViaApimFactory
{
    private readonly IHttpClientFactory _factory;

    public PlatformClientViaApimFactory(IHttpClientFactory factory)
    {
        _factory = factory;
    }

    public HttpClient CreateClient(string organizationId, string baseAddress, string clientName)
    {
        // Every "{organizationId}" placeholder becomes the URI-escaped id, so "a b" becomes
        // "a%20b"; a template without the placeholder passes through unchanged.
        var address = new StringBuilder(baseAddress).Replace("{organizationId}", Uri.EscapeDataString(organizationId));
        var client = _factory.CreateClient(clientName);
        client.BaseAddress = new Uri(address.ToString());
        return client;
    }
}
