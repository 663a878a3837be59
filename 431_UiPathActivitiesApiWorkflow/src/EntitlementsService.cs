/*
 * Fetches named entitlements from a cloud endpoint and caches the results per name until the
 * connection changes. GetEntitlement answers from the cache when it can. Otherwise it builds the
 * URL from the current connection settings, requests it, and caches either the response body or a
 * "Gone" answer. Any other failure is traced and returns an unset result without caching it. The
 * ConnectionChanged handler subscribed in the constructor empties the cache, so later lookups go
 * back to the server.
 */
using System.Collections.Concurrent;
using System.Net;
using UiPath.Shared;
using UiPath.Studio.Activities.Api.Licensing;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;

namespace UiPath.Activities.Api.Workflow;

/// <summary>
/// Implementation of the <see cref="IEntitlementsService"/> Workflow API.
/// </summary>
public class EntitlementsService : IEntitlementsService
{
    /// <summary>
    /// Keyed by entitlement name, and holds set results as well as unset results that came from a
    /// Gone response.
    /// </summary>
    private readonly ConcurrentDictionary<string, Entitlement> _entitlementsCache = new();
    private readonly ICloudApiClient _cloudApiClient;
    private readonly IConnectionSettingsService _connectionSettingsService;

    /// <summary>
    /// Initializes a new instance of the <see cref="EntitlementsService"/> class.
    /// </summary>
    public EntitlementsService(ICloudApiClient cloudApiClient, IConnectionSettingsService connectionSettingsService)
    {
        _cloudApiClient = cloudApiClient;
        _connectionSettingsService = connectionSettingsService;
        _connectionSettingsService.ConnectionChanged += ConnectionSettingsService_ConnectionChanged;
    }

    /// <inheritdoc />
    public async Task<Entitlement> GetEntitlement(string entitlement)
    {
        if (_entitlementsCache.TryGetValue(entitlement, out var cachedEntitlement))
            return cachedEntitlement;
        var connectionSettings = await _connectionSettingsService.GetCurrentSettings();
        // The format string is filled with the organization id and the entitlement name as its
        // first and second arguments.
        var url = string.Format(connectionSettings.OnlineServicesUrls.EntitlementsApiUrl, connectionSettings.OrganizationId, entitlement);
        var absoluteUrl = connectionSettings.GetAppUrl(url);
        // This unset result is what callers get whenever the request fails.
        var result = new Entitlement { IsSet = false, MetadataJson = null };
        try
        {
            var output = await _cloudApiClient.GetAsync(absoluteUrl);
            var contentAsString = await output.Content.ReadAsStringAsync();
            result = new Entitlement { IsSet = true, MetadataJson = contentAsString };
            // If two calls race on the same name, both fetch, and TryAdd keeps whichever result
            // was stored first.
            _entitlementsCache.TryAdd(entitlement, result);
            return result;
        }
        catch (CloudHttpException ex)
        {
            // A 410 Gone response is treated as a definite "not set" and cached. Other errors stay
            // uncached, so the next call retries.
            if (ex.StatusCode == HttpStatusCode.Gone)
            {
                _entitlementsCache.TryAdd(entitlement, result);
            }
            else
            {
                ex.Trace();
            }
        }
        catch (Exception exception)
        {
            exception.Trace();
        }
        return result;
    }

    private void ConnectionSettingsService_ConnectionChanged(object sender, ConnectionStatusEventArgs e)
    {
        _entitlementsCache.Clear();
    }
}
