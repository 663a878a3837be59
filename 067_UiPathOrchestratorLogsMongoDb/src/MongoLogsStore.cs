/*
 * Runs robot log queries against one MongoDB collection, which the constructor opens from the
 * settings. The three public queries all build their filter through BuildFilterDefinition, and the
 * search and export also order results through BuildSortDefinition. BuildFilterDefinition turns
 * the OData binary filters and the contains-filter into a Mongo filter, renames Level and
 * HostMachineName to their stored element names, and adds a tenant restriction whenever the
 * session has a tenant id. It rewrites the filter objects inside the passed options in place.
 */
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.OData;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Logs.MongoDb
{
    internal sealed class MongoLogsStore : IMongoLogsStore
    {
        private readonly IMongoCollection<MongoUiLog> _collectionContext;
        private readonly IAbpSession _abpSession;
        private readonly ITenantCache _tenantCache;

        /// <summary>
        /// The client, database and collection are resolved once here and kept for the store's
        /// lifetime; the module registers the store as a singleton.
        /// </summary>
        public MongoLogsStore(IAbpSession abpSession, ITenantCache tenantCache, MongoLoggingSettings mongoDbSettings)
        {
            var client = new MongoClient(mongoDbSettings.ConnectionString);
            var db = client.GetDatabase(mongoDbSettings.DatabaseName);
            _collectionContext = db.GetCollection<MongoUiLog>(mongoDbSettings.CollectionName);
            _abpSession = abpSession;
            _tenantCache = tenantCache;
        }

        public async Task<IEnumerable<MongoUiLog>> SearchAsync(ExtractedQueryOptions extractedQueryOptions, CancellationToken cancellationToken = default)
        {
            var resultRobotLogs = new List<MongoUiLog>();
            var filterDefinition = BuildFilterDefinition(extractedQueryOptions);
            var sortDefinition = BuildSortDefinition(extractedQueryOptions);

            // Skip and Limit are applied after the sort, so a page comes from the ordered result;
            // every matched document is buffered into the list before returning.
            await _collectionContext
                .Find(filterDefinition)
                .Sort(sortDefinition)
                .Skip(extractedQueryOptions.Skip)
                .Limit(extractedQueryOptions.Take)
                .ForEachAsync(robotLogDocument =>
                {
                    resultRobotLogs.Add(robotLogDocument);
                },
                cancellationToken);

            return resultRobotLogs;
        }

        public async Task<long> GetCountAsync(ExtractedQueryOptions extractedQueryOptions = null, CancellationToken cancellationToken = default)
        {
            // With no options the count covers the whole collection, with neither query filters
            // nor the tenant restriction applied.
            if (extractedQueryOptions == null)
            {
                return await _collectionContext.CountAsync(
                    Builders<MongoUiLog>.Filter.Empty, cancellationToken: cancellationToken);
            }

            var filter = BuildFilterDefinition(extractedQueryOptions);
            return await _collectionContext
                .Find(filter)
                .CountAsync(cancellationToken);
        }

        public async Task<IAsyncCursor<MongoUiLog>> ProduceExportLogsAsync(ExtractedQueryOptions extractedQueryOptions,
            CancellationToken cancellationToken = default)
        {
            var filterDefinition = BuildFilterDefinition(extractedQueryOptions);
            var findOptions = new FindOptions<MongoUiLog, MongoUiLog>() { Sort = BuildSortDefinition(extractedQueryOptions) };
            // Returns the open cursor rather than a list, so the caller pulls documents batch by
            // batch; without Skip or Limit the export covers every match.
            return await _collectionContext.FindAsync(filterDefinition, findOptions, cancellationToken);
        }

        /// <summary>
        /// Level sorts on levelOrdinal, so order follows the severity number rather than the level
        /// name as text. HostMachineName sorts on machineName, and any other name is used unchanged
        /// as the element path.
        /// </summary>
        private static SortDefinition<MongoUiLog> BuildSortDefinition(ExtractedQueryOptions extractedQueryOptions)
        {
            var sortDefinitionBuilder = Builders<MongoUiLog>.Sort;
            var propertyPath = extractedQueryOptions.SortExpression;

            switch (propertyPath)
            {
                case "Level":
                    propertyPath = "levelOrdinal";
                    break;

                case "HostMachineName":
                    propertyPath = "machineName";
                    break;

                default:
                    break;
            }

            return extractedQueryOptions.SortAscending
                ? sortDefinitionBuilder.Ascending(propertyPath)
                : sortDefinitionBuilder.Descending(propertyPath);
        }

        private FilterDefinition<MongoUiLog> BuildFilterDefinition(ExtractedQueryOptions extractedQueryOptions)
        {
            var filterDefinitionBuilder = Builders<MongoUiLog>.Filter;

            var filterDefinition = filterDefinitionBuilder.Empty;

            // Each binary filter is ANDed onto the result. The renamed property names no longer
            // match the switch cases, so running this twice on the same options (search, then
            // count) does not convert a value again.
            foreach (var filter in extractedQueryOptions.Filter.BinaryOperationFilters)
            {
                if (filter.Value is DateTimeOffset dateTimeOffset)
                {
                    // Dates are compared as UTC dates, the type of the stored Date element (a
                    // number would never match it).
                    filter.Value = dateTimeOffset.UtcDateTime;
                }
                else
                {
                    switch (filter.PropertyName)
                    {
                        case "Level":
                            filter.PropertyName = "levelOrdinal";
                            // Convert.ToInt32 parses the enum value's text, so "2" becomes 2 and
                            // is compared against levelOrdinal; text that is not a number throws
                            // FormatException.
                            filter.Value = Convert.ToInt32(((Microsoft.OData.ODataEnumValue)filter.Value).Value);
                            break;

                        case "HostMachineName":
                            filter.PropertyName = "machineName";
                            break;
                    }
                }

                switch (filter.OperatorKind)
                {
                    case Microsoft.OData.UriParser.BinaryOperatorKind.GreaterThan:
                        filterDefinition &= filterDefinitionBuilder.Gt(filter.PropertyName, filter.Value);
                        break;

                    case Microsoft.OData.UriParser.BinaryOperatorKind.GreaterThanOrEqual:
                        filterDefinition &= filterDefinitionBuilder.Gte(filter.PropertyName, filter.Value);
                        break;

                    case Microsoft.OData.UriParser.BinaryOperatorKind.LessThan:
                        filterDefinition &= filterDefinitionBuilder.Lt(filter.PropertyName, filter.Value);
                        break;

                    case Microsoft.OData.UriParser.BinaryOperatorKind.LessThanOrEqual:
                        filterDefinition &= filterDefinitionBuilder.Lte(filter.PropertyName, filter.Value);
                        break;

                    case Microsoft.OData.UriParser.BinaryOperatorKind.Equal:
                        filterDefinition &= filterDefinitionBuilder.Eq(filter.PropertyName, filter.Value);
                        break;

                    case Microsoft.OData.UriParser.BinaryOperatorKind.NotEqual:
                        filterDefinition &= filterDefinitionBuilder.Ne(filter.PropertyName, filter.Value);
                        break;

                    // Any other operator, such as Has, adds no condition.
                    default:
                        break;
                }
            }

            if (_abpSession.TenantId.HasValue)
            {
                // If the tenant is not cached as a UiTenantCacheItem, the key is null, and in
                // MongoDB an equality on null matches documents whose tenantKey is null or
                // missing.
                var tenant = _tenantCache.Get(_abpSession.TenantId.Value) as UiTenantCacheItem;
                filterDefinition &= filterDefinitionBuilder.Eq<string>("tenantKey", tenant?.Key);
            }

            if (extractedQueryOptions.Filter.ContainsFilter != null)
            {
                // Not(Empty) matches nothing, so it is a neutral start for the OR chain; with no
                // property names, the contains-filter excludes every document.
                var filterAll = filterDefinitionBuilder.Not(filterDefinitionBuilder.Empty);
                foreach (string propertyPath in extractedQueryOptions.Filter.ContainsFilter.PropertyNames)
                {
                    // Regex.Escape makes the search text literal and IgnoreCase makes the match
                    // case-insensitive, so "a.b" matches only a real dot. A null value becomes an
                    // empty pattern that matches any string.
                    filterAll |= filterDefinitionBuilder.Regex(propertyPath,
                        BsonRegularExpression.Create(new Regex(Regex.Escape(extractedQueryOptions.Filter.ContainsFilter.Value ?? string.Empty), RegexOptions.IgnoreCase)));
                }

                filterDefinition &= filterAll;
            }

            return filterDefinition;
        }
    }
}
