/*
 * Supplies time zone choices to a time trigger activity's drop-down. Zones come from the tenant
 * settings API, with a fixed "use tenant timezone" entry added at the front. _timezones maps each
 * stored Value string back to its item for the converter; it starts with only the tenant entry and
 * is replaced on every search. A separate method reads the tenant's configured zone id and falls
 * back to UTC's id when the call fails.
 */
using System.Collections.Immutable;

using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using UiPath.Activities.System.Properties;
using UiPath.Activities.Api.Base;
using UiPath.Core.Activities;
using UiPath.Core.Activities.Utilities;
using UiPath.Orchestrator.Client;
using UiPath.Orchestrator.Client.Models;
using UiPath.Shared.Orchestrator;

namespace UiPath.Activities.System.Workflow.ViewModels;

internal class TimeTriggerTimeZoneDataSourceBuilder : IDynamicDataSourceBuilder
{
    /// <summary>
    /// Fixed first entry; its Value string is also matched when sorting results, so both uses must
    /// stay the same.
    /// </summary>
    private static readonly NameValueDto _tenantTimeZone = new(UiPath_System_Activities.Activity_TimeTrigger_TimeZone_UseTenantTimezone, "USE_TENANT_TIMEZONE");

    private readonly IAccessProvider _tokenProvider;

    /// <summary>
    /// Keyed by Value and read by the converter; the whole dictionary is replaced, never changed in
    /// place.
    /// </summary>
    private ImmutableDictionary<string, NameValueDto> _timezones;

    private readonly IDataSourceConfigured<NameValueDto> _baseConfig;

    public TimeTriggerTimeZoneDataSourceBuilder(IAccessProvider tokenProvider)
    {
        _tokenProvider = tokenProvider;

        // Seeded so the converter can resolve the tenant entry before any search has fetched
        // zones.
        _timezones = new[] { _tenantTimeZone }.ToImmutableDictionary(x => x.Value, x => x);

        _baseConfig = DataSourceBuilder<NameValueDto>
            .WithId(s => s.Value)
            .WithLabel(s => s.Name)
            .WithSingleItemConverter(item => item.Value, propertyValue =>
            {
                // The stored value is the zone's Value string; empty values and ids not yet in the
                // cache convert to null.
                if (string.IsNullOrEmpty(propertyValue))
                {
                    return null;
                }

                if (_timezones.TryGetValue(propertyValue, out var classificationSchemaDto))
                {
                    return classificationSchemaDto;
                }

                return null;
            });
    }

    public IDataSourceConfig GetCurrentConfig()
    {
        return _baseConfig.GetCurrentConfig();
    }

    public bool SupportsFeature(string feature)
    {
        // Only "FindFeature" is reported as supported, and FindSelection serves it.
        return feature == "FindFeature";
    }

    public ValueTask<object> FindSelection(string[] values)
    {
        // Returns the first value unchanged, or null when the array is null or empty.
        return ValueTask.FromResult<object>(values?.FirstOrDefault());
    }

    public async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, int skip, CancellationToken ct = default)
    {
        var classificationSchemas = await GetTimeZonesAsync();

        // update the dictionary so the ddl is snappier
        _timezones = classificationSchemas.ToImmutableDictionary(x => x.Value, x => x);

        var data = _timezones.Values.Where(s => s.Name.Contains(searchText, StringComparison.InvariantCultureIgnoreCase))
            .OrderBy(s => s.Value != "USE_TENANT_TIMEZONE")
            .ThenBy(s => s.Name)
            .Skip(skip)
            .Take(limit)
            .ToArray();

        return _baseConfig
            .WithData(data)
            .Build();
    }

    [Obsolete("Please use the override that supports pagination!")]
    public virtual async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, CancellationToken ct = default)
    {
        // Delegates with skip 0, which returns the first page.
        return await GetDynamicDataSourceAsync(searchText, limit, 0, ct);
    }

    private async Task<ImmutableArray<NameValueDto>> GetTimeZonesAsync()
    {
        // Up to two attempts. Any exception is swallowed, and after both fail only the tenant
        // entry is returned, so the list is never empty.
        for (var i = 0; i < 2; i++)
        {
            try
            {
                var timeZones = await (await CreateClient()).Settings.GetTimezonesAsync();
                // Union puts the tenant entry first and drops duplicates; null Items count as
                // empty.
                return new[] { _tenantTimeZone }.Union(timeZones.Items ?? Enumerable.Empty<NameValueDto>()).ToImmutableArray();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        return ImmutableArray.Create(_tenantTimeZone);
    }

    private async Task<OrchestratorActivitiesClient> CreateClient()
    {
        // A missing resource URL becomes an empty string, and new Uri then throws; both callers
        // catch that exception.
        var baseAddress = await _tokenProvider.GetResourceUrl(OrchestratorConstants.OrchestratorScopeName) ?? string.Empty;

        var context = new OrchestratorRequestContext
        {
            AccessProvider = new AccessProviderFactory().CreateAccessProvider(_tokenProvider)
        };

        var httpClient = HttpClientFactory.Create(OrchestratorConstants.DefaultOrchestratorTimeout, context);
        return new OrchestratorActivitiesClient(new Uri(baseAddress), httpClient);
    }

    public async Task<string> GetTenantTimeZoneIdAsync()
    {
        try
        {
            // Any failure, including in client creation, falls back to TimeZoneInfo.Utc.Id.
            var tenantTimeZone = await (await CreateClient()).Settings.GetSettingsByKeyAsync("Abp.Timing.TimeZone");

            return tenantTimeZone.Value;
        }
        catch (Exception)
        {
            return TimeZoneInfo.Utc.Id;
        }
    }
}
