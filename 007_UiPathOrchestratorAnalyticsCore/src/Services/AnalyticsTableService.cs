/*
 * Finds, for each tenant whose "Insights.Enabled" feature value is "True", the Elasticube tables
 * that each enabled table source expects but the cube lacks, then creates them and returns the
 * cubes that changed. The Elasticube list is fetched once and shared by all tenants and sources.
 * Each cube name in a source's mapping has "{TENANT}" replaced by the tenant name and is matched
 * against that list. For each matched cube, the detailed cube is fetched and its table names are
 * compared with the source's qualified names. Each missing entry is stored as a dataset record,
 * added to the cube through the SiSense manager and, when the source names an incremental column,
 * set to build incrementally. Telemetry is sent for each cube with missing tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.Dependency;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Analytics.Core.Interfaces;
using UiPath.Orchestrator.Analytics.Core.Model;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Responses;
using UiPath.Orchestrator.Core.Services;
using UiPath.Orchestrator.Core.Services.Features;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Telemetry.Abstractions;

namespace UiPath.Orchestrator.Analytics.Core.Services
{
    public class AnalyticsTableService : DomainServiceBase, IAnalyticsTableService, ITransientDependency
    {
        /// <summary>
        /// Placeholder in the cube-name keys of a source's mapping; every occurrence is replaced by
        /// the tenant's Name, so "{TENANT}_Jobs" for a tenant named "Default" is looked up as
        /// "Default_Jobs".
        /// </summary>
        public const string DefaultCubeNameTemplate = "{TENANT}";
        private readonly AnalyticsDatasetManager _datasetManager;
        private readonly ITelemetryProvider _telemetryProvider;
        private readonly ISiSenseClient _siSenseClient;
        private readonly ISiSenseManager _siSenseManager;
        private readonly ITenantManager _tenantManager;
        private readonly IUiFeatureValueStore _featureValueStore;

        public AnalyticsTableService(
            AnalyticsDatasetManager datasetManager,
            ITelemetryProvider telemetryProvider,
            ISiSenseClient siSenseClient,
            ISiSenseManager siSenseManager,
            ITenantManager tenantManager,
            IUiFeatureValueStore featureValueStore)
        {
            _datasetManager = datasetManager;
            _telemetryProvider = telemetryProvider;
            _siSenseClient = siSenseClient;
            _siSenseManager = siSenseManager;
            _tenantManager = tenantManager;
            _featureValueStore = featureValueStore;
        }

        /// <summary>
        /// Walks tenants, and within each tenant the enabled sources, one at a time; an exception
        /// from any tenant or source ends the whole run, because nothing here catches it.
        /// </summary>
        public async Task<List<GetElasticubesResponse>> MonitorTableSourceAndCreateMissingTablesAsync(List<IAnalyticsTableSource> analyticsTableSources)
        {
            IList<int> enabledTenants = await GetAnalyticsEnabledTenantIds();
            var cubesToBuild = new List<string>();
            // Fetched once before the loops, so every tenant and source is matched against this
            // same snapshot.
            var elasticubes = await _siSenseClient.GetElasticubesAsync();
            foreach (var tenant in enabledTenants)
            {
                foreach (var tableSource in await GetEnabledTableSources(analyticsTableSources, tenant))
                {
                    cubesToBuild.AddRange(await CreateMissingTablesForTenantAsync(tenant, tableSource, elasticubes));
                }
            }

            // Filters the original snapshot rather than returning cubesToBuild, so a cube touched
            // by several tenants or sources is not repeated, and the result keeps the snapshot's
            // order.
            return elasticubes.Where(cube => cubesToBuild.Contains(cube.Oid)).ToList();
        }

        /// <summary>
        /// Asks each source in turn whether it is enabled for the tenant and keeps the enabled ones
        /// in input order; an empty input gives an empty list.
        /// </summary>
        [UnitOfWork]
        public virtual async Task<List<IAnalyticsTableSource>> GetEnabledTableSources(List<IAnalyticsTableSource> sources, int tenantId)
        {
            var enabledSources = new List<IAnalyticsTableSource>();
            foreach (var source in sources)
            {
                if (await source.GetTableSourceEnabledAsync(tenantId))
                {
                    enabledSources.Add(source);
                }
            }

            return enabledSources;
        }

        [UnitOfWork]
        public virtual async Task AddDatasetAsync(UiAnalyticsDataset dataset)
        {
            await _datasetManager.AddDatasetAsync(dataset);
        }

        [UnitOfWork]
        public virtual async Task<IList<int>> GetAnalyticsEnabledTenantIds()
        {
            var result = await _featureValueStore.GetTenantIdsByFeatureValueAsync("Insights.Enabled", bool.TrueString);
            return result;
        }

        /// <summary>
        /// Returns the Oids of the cubes in which tables were found missing and then created for
        /// one tenant and one source; an empty list means nothing was done.
        /// </summary>
        private async Task<List<string>> CreateMissingTablesForTenantAsync(int tenantId, IAnalyticsTableSource analyticsTableSource, IEnumerable<GetElasticubesResponse> elasticubes)
        {
            Dictionary<string, List<CubeToTableMappingEntry>> cubeToBaseNameMapping = await analyticsTableSource.GetCubeToTableMappingAsync(tenantId);

            // An empty mapping returns before the tenant lookup, so an unknown tenant id is only
            // reported when the source maps at least one cube.
            if (cubeToBaseNameMapping.Count == 0)
            {
                return new List<string>();
            }

            var tenant = await _tenantManager.GetByIdAsync(tenantId);
            if (tenant == null)
            {
                throw new AnalyticsTableServiceException($"No tenant for Id {tenantId}.");
            }

            Dictionary<string, string> elasticubeOidToElasticubeName = new Dictionary<string, string>();
            foreach (string templatedCubeName in cubeToBaseNameMapping.Keys)
            {
                var cubeName = templatedCubeName.Replace(DefaultCubeNameTemplate, tenant.Name);
                // Lookup is by resolved name in the shared snapshot; a cube that does not exist
                // there is logged and skipped, not created.
                string elasticubeOid = SiSenseManager.GetElasticubeByName(elasticubes, cubeName)?.Oid;
                if (elasticubeOid == null)
                {
                    Logger.Warn($"Could not find Elasticube {cubeName}, skipping table creation for it.");
                    continue;
                }

                // Keyed by Oid with the templated name as value, so the mapping can be read again
                // later; if two templated names resolve to the same cube, Add throws.
                elasticubeOidToElasticubeName.Add(elasticubeOid, templatedCubeName);
            }

            if (elasticubeOidToElasticubeName.Count == 0)
            {
                Logger.Warn($"Could not find any Elasticubes for tenant {tenant.Name}. Cubes: {string.Join(",", cubeToBaseNameMapping.Keys.Select(templatedCubeName => templatedCubeName.Replace(DefaultCubeNameTemplate, tenant.Name)))}");
                return new List<string>();
            }

            Dictionary<string, List<CubeToTableMappingEntry>> elasticubeOidToRequiredTables = new Dictionary<string, List<CubeToTableMappingEntry>>();
            foreach (var elasticubeOid in elasticubeOidToElasticubeName.Keys)
            {
                // Needs the detailed cube because table names sit in its datasets' schemas, which
                // the snapshot list is not used for here.
                var cube = await _siSenseClient.GetElasticubeByOidAsync(elasticubeOid);
                if (cube == null)
                {
                    Logger.Warn($"Could not find detailed cube for oid {elasticubeOid}, unable to verify tables.");
                    continue;
                }

                // Flattens the table names from every dataset of the cube into one list.
                var cubeTables = cube.Datasets.SelectMany(dataset => dataset.Schema.Tables).Select(table => table.Name).ToList();

                // Compares qualified names (built by the source from entry name and organization
                // unit id), not raw entry names. Example: 5 mapped entries with 3 present gives 2
                // missing tables.
                var tablesNotInElasticube = cubeToBaseNameMapping[elasticubeOidToElasticubeName[elasticubeOid]]
                    .Where(entry => !cubeTables.Contains(analyticsTableSource.GetQualifiedTableName(entry.Name, entry.OrganizationUnitId))).ToList();

                if (tablesNotInElasticube.Any())
                {
                    elasticubeOidToRequiredTables.Add(elasticubeOid, tablesNotInElasticube);
                    // Only sent when something is missing; for the example above it reports 5
                    // total, 2 added and 3 existing. An unknown source type throws here, before
                    // any table is created, because creation happens in the later loop.
                    EmitTelemetry(
                        cubeToBaseNameMapping[elasticubeOidToElasticubeName[elasticubeOid]].Count,
                        elasticubeOid,
                        tenantId,
                        tablesNotInElasticube.Count,
                        cubeToBaseNameMapping[elasticubeOidToElasticubeName[elasticubeOid]]
                            .Count(entry => cubeTables.Contains(analyticsTableSource.GetQualifiedTableName(entry.Name, entry.OrganizationUnitId))),
                        analyticsTableSource.GetTableSourceType());
                }
            }

            // Creation starts only after every cube has been checked, and runs one table at a
            // time; a failure stops the remaining tables.
            foreach (var elasticubeOidTableMapping in elasticubeOidToRequiredTables)
            {
                foreach (var cubeToTableMappingEntry in elasticubeOidTableMapping.Value)
                {
                    await CreateTable(tenantId, cubeToTableMappingEntry, analyticsTableSource.GetIncrementalColumnName(), elasticubeOidTableMapping.Key, analyticsTableSource);
                }
            }

            return elasticubeOidToRequiredTables.Keys.ToList();
        }

        /// <summary>
        /// Sends one "Insights.TableProvision" event whose count keys carry the source type as
        /// prefix; only "Process", "Queue", "ProcessGroup" and "QueueGroup" are accepted.
        /// </summary>
        private void EmitTelemetry(int allTableCount, string elasticubeOid, int tenantId, int newCreatedTableCount, int existingTableCount, string sourceType)
        {
            var eventProperties = new Dictionary<string, string>
            {
                { "TenantId", tenantId.ToString() },
                { "Elasticube.Oid", elasticubeOid }
            };

            switch (sourceType)
            {
                case "Process":
                    eventProperties.Add("Process.Table.Count", allTableCount.ToString());
                    eventProperties.Add("Process.TableAddedToSisense.Count", newCreatedTableCount.ToString());
                    eventProperties.Add("Process.TableExistedInSisense.Count", existingTableCount.ToString());
                    break;
                case "Queue":
                    eventProperties.Add("Queue.Table.Count", allTableCount.ToString());
                    eventProperties.Add("Queue.TableAddedToSisense.Count", newCreatedTableCount.ToString());
                    eventProperties.Add("Queue.TableExistedInSisense.Count", existingTableCount.ToString());
                    break;
                case "ProcessGroup":
                    eventProperties.Add("ProcessGroup.Table.Count", allTableCount.ToString());
                    eventProperties.Add("ProcessGroup.TableAddedToSisense.Count", newCreatedTableCount.ToString());
                    eventProperties.Add("ProcessGroup.TableExistedInSisense.Count", existingTableCount.ToString());
                    break;
                case "QueueGroup":
                    eventProperties.Add("QueueGroup.Table.Count", allTableCount.ToString());
                    eventProperties.Add("QueueGroup.TableAddedToSisense.Count", newCreatedTableCount.ToString());
                    eventProperties.Add("QueueGroup.TableExistedInSisense.Count", existingTableCount.ToString());
                    break;
                default:
                    throw new AnalyticsTableServiceException("Unrecognized table source type: " + sourceType);
            }

            _telemetryProvider.TrackEvent("Insights.TableProvision", eventProperties, null);
        }

        /// <summary>
        /// Order matters: the dataset record is stored first, then the table is added to the cube
        /// with a "UiFrost" connection whose Server parameter carries the dataset Uuid, and only
        /// then is the incremental column set on the table.
        /// </summary>
        private async Task CreateTable(int tenantId, CubeToTableMappingEntry cubeToTableMappingEntry, string incrementalBuildColumn, string elasticubeOid, IAnalyticsTableSource analyticsTableSource)
        {
            var datasetDto = analyticsTableSource.GetDatasetEntryDto(tenantId, cubeToTableMappingEntry.Name, elasticubeOid, cubeToTableMappingEntry.OrganizationUnitId);
            Logger.Info($"Creating table {datasetDto.TableName} for tenant {tenantId}");
            var connectionParameters = new DatasetConnectionParameters
            {
                Server = $"|Uuid={datasetDto.Uuid}"
            };
            var databaseConnection = new DatasetConnection
            {
                Provider = "UiFrost",
                Schema = "dbo",
                Parameters = JObject.FromObject(connectionParameters)
            };
            var configOptions = analyticsTableSource.GetDatasetTableConfigOptions(datasetDto);
            await AddDatasetAsync(UiAnalyticsDataset.FromDataSetEntryDto(datasetDto));
            await _siSenseManager.AddTableToElasticubeAsync(elasticubeOid, datasetDto.TableName, databaseConnection, configOptions);

            // Incremental build is skipped when the source gives a null or empty column name.
            if (!string.IsNullOrEmpty(incrementalBuildColumn))
            {
                await _siSenseManager.SetIncrementalBuildOnColumnAsync(elasticubeOid, datasetDto.TableName, incrementalBuildColumn);
            }
        }
    }
}
