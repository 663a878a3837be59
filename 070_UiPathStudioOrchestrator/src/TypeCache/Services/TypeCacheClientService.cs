/*
 * Calls the type cache HTTP API for packages, one package's activities, and keyword searches. Each
 * public method first reads the current connection settings and returns early without a request
 * when they hold no data. Otherwise it builds an absolute URL from the settings' app URL, sends a
 * GET with the tenant id header, and deserializes the body. The methods that return activities
 * then turn each relative SVG icon path into an absolute URL under the same base, changing the
 * deserialized objects in place.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Extensions;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Orchestrator.TypeCache.Models;

namespace UiPath.Studio.Orchestrator.TypeCache.Services;

public sealed class TypeCacheClientService : ITypeCacheClientService
{
    /// <summary>
    /// Used as is in the package-activities URL; the other URLs repeat the same path inside their
    /// literals.
    /// </summary>
    private const string TypeCacheApiRelativeUrl = "/typecache/api/Studio";
    /// <summary>
    /// Prefix that relative SVG icon paths are appended to, after the base URL.
    /// </summary>
    private const string TypeCacheIconsRelativeUrl = "/typecache/";
    private readonly ICloudApiClient _apiClient;
    private readonly IConnectionSettingsService _connectionSettingsService;

    public TypeCacheClientService(ICloudApiClient apiClient, IConnectionSettingsService connectionSettingsService)
    {
        _apiClient = apiClient;
        _connectionSettingsService = connectionSettingsService;
    }

    /// <summary>
    /// Returns packages as deserialized; unlike the activity methods, package icon URLs are not
    /// rewritten.
    /// </summary>
    public async Task<ActivitiesPackageDto[]> GetActivitiesPackagesAsync(CancellationToken cancellationToken = default(CancellationToken))
    {
        IOnlineServicesConnectionSettings connectionSettings = await _connectionSettingsService.GetCurrentSettings(cancellationToken);
        // Without settings data no request is sent, and callers get an empty array rather than
        // null.
        if (!connectionSettings.HasData)
        {
            return Array.Empty<ActivitiesPackageDto>();
        }
        // The tenant id header goes with every request this class sends.
        return await _apiClient.RequestAsync<ActivitiesPackageDto[]>(new Uri(GetPackagesUrl(connectionSettings)), HttpMethod.Get, null, TimeSpan.Zero, new Dictionary<string, string> { { "X-UIPATH-TenantId", connectionSettings?.TenantId } }, cancellationToken);
    }

    public async Task<ActivityDto[]> GetPackageActivitiesAsync(int packageId, CancellationToken cancellationToken = default(CancellationToken))
    {
        IOnlineServicesConnectionSettings settings = await _connectionSettingsService.GetCurrentSettings(cancellationToken);
        if (!settings.HasData)
        {
            return Array.Empty<ActivityDto>();
        }
        // Activities and triggers are flattened into one array before the icon paths are adjusted.
        ActivityDto[] allActivities = (await _apiClient.RequestAsync<PackageActivitiesDto>(new Uri(GetActivitiesUrl(packageId, settings)), HttpMethod.Get, null, TimeSpan.Zero, new Dictionary<string, string> { { "X-UIPATH-TenantId", settings?.TenantId } }, cancellationToken)).GetAllActivities();
        // Changes the array's objects in place, so the returned array carries absolute icon URLs.
        AdjustActivitiesSvgIconsUrls(allActivities, GetIconsBaseUrl(settings));
        return allActivities;
    }

    /// <summary>
    /// Returns null, not an empty result, when the settings hold no data, so callers must check for
    /// null.
    /// </summary>
    public async Task<ActivitiesSearchResultsDto> GetActivitiesAsync(CloudSearchOptions searchOptions, CancellationToken cancellationToken = default(CancellationToken))
    {
        IOnlineServicesConnectionSettings settings = await _connectionSettingsService.GetCurrentSettings(cancellationToken);
        if (!settings.HasData)
        {
            return null;
        }
        ActivitiesSearchResultsDto activitiesSearchResultsDto = await _apiClient.RequestAsync<ActivitiesSearchResultsDto>(new Uri(GetActivitiesUrl(searchOptions, settings)), HttpMethod.Get, null, TimeSpan.Zero, new Dictionary<string, string> { { "X-UIPATH-TenantId", settings?.TenantId } }, cancellationToken);
        // Flattening yields the same objects held in the DTO's lists, so the adjustment below
        // updates the returned DTO itself. Package icon URLs are left as received.
        IEnumerable<ActivityDto> item = activitiesSearchResultsDto.GetAllActivities();
        AdjustActivitiesSvgIconsUrls(item, GetIconsBaseUrl(settings));
        return activitiesSearchResultsDto;
    }

    private void AdjustActivitiesSvgIconsUrls(IEnumerable<ActivityDto> activities, string iconsBaseUrl)
    {
        activities.ForEach(delegate (ActivityDto a)
        {
            // Null or empty paths become null, and other paths get the base prepended, so
            // "icons/x.svg" becomes the app URL followed by "/typecache/icons/x.svg". Running this
            // twice on the same objects would prefix them twice, so each fetched set is adjusted
            // only once.
            a.SvgIconUrl = (string.IsNullOrEmpty(a.SvgIconUrl) ? null : (iconsBaseUrl + a.SvgIconUrl));
        });
    }

    /// <summary>
    /// The app URL plus "/typecache/"; icon paths are appended to this base.
    /// </summary>
    private string GetIconsBaseUrl(IOnlineServicesConnectionSettings settings)
    {
        return GetBaseUrl(settings) + "/typecache/";
    }

    /// <summary>
    /// Builds the search URL. The keyword is percent-escaped, and null searched text is sent as an
    /// empty keyword. The trigger types, Lucene and SVG URL flags are fixed.
    /// </summary>
    private static string GetActivitiesUrl(CloudSearchOptions searchOptions, IOnlineServicesConnectionSettings connectionSettings)
    {
        string text = GetBaseUrl(connectionSettings) + "/typecache/api/Studio/Activities/Search/?keyword=" + Uri.EscapeDataString(searchOptions.SearchedText ?? string.Empty) + "&triggerTypes=Integrated&triggerTypes=System&useLucene=true&useSvgUrl=true";
        // A positive limit sends both skip and limit, so Skip 250 with Limit 250 adds
        // "&skip=250&limit=250". With a limit of zero or less, skip is sent alone only when it is
        // positive, and neither is sent otherwise.
        if (searchOptions.Limit > 0)
        {
            text += $"&skip={searchOptions.Skip}&limit={searchOptions.Limit}";
        }
        else if (searchOptions.Skip > 0)
        {
            text += $"&skip={searchOptions.Skip}";
        }
        return text;
    }

    private static string GetActivitiesUrl(int packageId, IOnlineServicesConnectionSettings connectionSettings)
    {
        // For example, package 42 gives the base followed by
        // "/typecache/api/Studio/Activities/Package/42?useSvgUrl=true".
        return $"{GetBaseUrl(connectionSettings)}{"/typecache/api/Studio"}/Activities/Package/{packageId}?useSvgUrl=true";
    }

    private static string GetPackagesUrl(IOnlineServicesConnectionSettings connectionSettings)
    {
        // Asks for the latest packages, with activities and triggers included and SVG icon URLs.
        return GetBaseUrl(connectionSettings) + "/typecache/api/Studio/Packages?withActivities=true&withTriggers=true&useSvgUrl=true&useLatestPackages=true";
    }

    /// <summary>
    /// Every URL and icon base in this class starts from this value, which GetAppUrl derives from
    /// the settings' Studio Web URL.
    /// </summary>
    private static string GetBaseUrl(IOnlineServicesConnectionSettings connectionSettings)
    {
        return connectionSettings.GetAppUrl(connectionSettings.OnlineServicesUrls.StudioWebUrl);
    }
}
