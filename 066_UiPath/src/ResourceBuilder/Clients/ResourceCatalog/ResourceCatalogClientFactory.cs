/*
 * Builds a Resource Catalog client on each call. It resolves the service base URL and returns null
 * when none is available; otherwise it gets an access token for the folder-authorization scope and
 * creates a named HttpClient. It sets that client's base address, default headers and
 * authorization, then wraps it with a serializer. The factory keeps no state between calls beyond
 * its injected dependencies.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Services;
using UiPath.Solutions.Core;

namespace UiPath.ResourceBuilder.Clients.ResourceCatalog;

public class ResourceCatalogClientFactory : IResourceCatalogClientFactory
{
    private readonly IResourceBuilderAccessProvider _resourceBuilderAccessProvider;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IIpRangeBypassSecretProvider _ipRangeBypassSecretProvider;
    private readonly IJsonSerializerFactory _jsonSerializerFactory;
    private readonly ILogger<ResourceCatalogClientFactory> _logger;

    public ResourceCatalogClientFactory(
        IResourceBuilderAccessProvider resourceBuilderAccessProvider,
        IHttpClientFactory httpClientFactory,
        IIpRangeBypassSecretProvider ipRangeBypassSecretProvider,
        IJsonSerializerFactory jsonSerializerFactory,
        ILogger<ResourceCatalogClientFactory> logger)
    {
        _resourceBuilderAccessProvider = resourceBuilderAccessProvider;
        _httpClientFactory = httpClientFactory;
        _ipRangeBypassSecretProvider = ipRangeBypassSecretProvider;
        _jsonSerializerFactory = jsonSerializerFactory;
        _logger = logger;
    }

    public async Task<IResourceCatalogClient?> GetClientAsync(CancellationToken cancellationToken = default)
    {
        var baseUrl = await _resourceBuilderAccessProvider.GetResourceUrlAsync("resourcecatalog", cancellationToken);
        // A null, empty or whitespace URL yields null instead of an exception, so callers must
        // handle a missing client.
        if (string.IsNullOrWhiteSpace(baseUrl))
        {
            _logger.LogInformation("No Resource Catalog Service URL retrieved.");
            return default;
        }

        var accessToken = await _resourceBuilderAccessProvider.GetAccessTokenAsync(
            new[]
            {
                "RCS.FolderAuthorization",
            },
            true,
            cancellationToken);

        var httpClient = _httpClientFactory.CreateClient("ResourceCatalogClient");
        if (!baseUrl.EndsWith('/'))
        {
            baseUrl += "/";
        }

        httpClient.BaseAddress = new Uri(baseUrl);

        var isGatewayIntegrationEnabled = _resourceBuilderAccessProvider.IsGatewayIntegrationEnabled();
        var ipRangeBypassSecret = await _ipRangeBypassSecretProvider.GetIpRangeBypassSecretAsync(cancellationToken);

        // AddDefaultHeaders returns the client, so authorization is chained onto the same
        // instance.
        httpClient
            .AddDefaultHeaders(null, null, isGatewayIntegrationEnabled, ipRangeBypassSecret)
            .AddAuthorization(accessToken);

        return new ResourceCatalogClient(new ClientConfig(), httpClient, _jsonSerializerFactory.Get());
    }
}
