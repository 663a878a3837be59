using System;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Client.Models;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    /// <summary>
    /// We need a special implementation for this particular control since we need to retrieve a specific property out of <see cref="NameValueDto"/>, without enumerating the entire list.
    /// This won't be the case for any other control, as we'll be enumerating the available properties from the server in its entirety.
    /// </summary>
    internal class TimeTriggerTimeZoneDataSourceBuilder : IDynamicDataSourceBuilder
    {
        private readonly IDataSourceConfigured<NameValueDto> _baseConfig;
        private readonly IReadOnlyDictionary<string, NameValueDto> _timezones;

        public TimeTriggerTimeZoneDataSourceBuilder(ImmutableArray<NameValueDto> timezones)
        {
            // Keyed by Value so the converter can resolve a stored property value directly;
            // ToImmutableDictionary throws on duplicate Values, so each time zone id must be
            // unique.
            _timezones = timezones.ToImmutableDictionary(x => x.Value, x => x);

            _baseConfig = DataSourceBuilder<NameValueDto>
                .WithId(s => s.Value)
                .WithLabel(s => s.Name)
                .WithSingleItemConverter(item => item.Value, propertyValue => _timezones[propertyValue]);
        }

        public IDataSourceConfig GetCurrentConfig() => _baseConfig.GetCurrentConfig();
        public bool SupportsFeature(string feature) => feature == "FindFeature";
        /// <summary>
        /// Returns the first stored value unchanged, or null when values is null or empty.
        /// </summary>
        public ValueTask<object> FindSelection(string[] values) => new ValueTask<object>(values?.FirstOrDefault());

        [Obsolete("Please use the override that supports pagination!")]
        public virtual async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, CancellationToken ct = default)
        {
            return await GetDynamicDataSourceAsync(searchText, limit, 0, ct);
        }

        public ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, int skip, CancellationToken ct = default)
        {
            // searchText must not be null, since string.Contains throws on a null argument; an
            // empty string matches every entry.
            var results = _timezones.Values
                .Where(s => s.Name.Contains(searchText, StringComparison.InvariantCultureIgnoreCase))
                .OrderBy(s => s.Value != "USE_TENANT_TIMEZONE")
                .ThenBy(s => s.Name)
                .Skip(skip)
                .Take(limit)
                .ToArray();

            return new ValueTask<IDataSource>(_baseConfig.WithData(results).Build());
        }
    }
}
