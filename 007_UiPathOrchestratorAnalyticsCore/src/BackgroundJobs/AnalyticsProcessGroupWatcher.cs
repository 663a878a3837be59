/*
 * Acts as the process-group table source for analytics: it reads a tenant's process groups, groups
 * their names by cube, and builds a dataset entry and an import query for each group.
 * GetDatasetTableConfigOptions reads the Uuid and TenantId that GetDatasetEntryDto fills in, and
 * the repository is the only shared state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using UiPath.Orchestrator.Analytics.Core.Interfaces;
using UiPath.Orchestrator.Analytics.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Analytics.Core.Model;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense;
using UiPath.Orchestrator.Core.Services;

namespace UiPath.Orchestrator.Analytics.Core.BackgroundJobs
{
    public class AnalyticsProcessGroupWatcher : DomainServiceBase, IAnalyticsTableSource
    {
        private readonly IAnalyticsProcessNameRepository _processNameRepository;

        public AnalyticsProcessGroupWatcher(IAnalyticsProcessNameRepository processNameRepository)
        {
            _processNameRepository = processNameRepository;
        }

        public async Task<Dictionary<string, List<CubeToTableMappingEntry>>> GetCubeToTableMappingAsync(int tenantId)
        {
            Logger.Info(string.Format("Attemping to find Process Groups for {0}.", tenantId));
            var processGroups = await GetProcessGroupsAsync(tenantId);
            Logger.Info(string.Format("Found {0} Process Groups for {1}.", processGroups.Count, tenantId));

            if (processGroups.Count <= 0)
            {
                return new Dictionary<string, List<CubeToTableMappingEntry>>();
            }

            // Groups by cube and turns each name into an entry with organization unit 0; Distinct
            // uses the entry's Equals and GetHashCode to drop repeats. Example:
            // (A,G1),(A,G1),(A,G2),(B,G1) gives A→[G1,G2] and B→[G1].
            return processGroups.GroupBy(processGroup => processGroup.Cube)
                .ToDictionary(
                    group => group.Key,
                    group => group.Select(g => new CubeToTableMappingEntry(g.GroupName)).Distinct().ToList());
        }

        /// <summary>
        /// Virtual, and true here, so every tenant, even a null one, is reported as enabled.
        /// </summary>
        public virtual Task<bool> GetTableSourceEnabledAsync(int? tenantId)
        {
            return Task.FromResult(true);
        }

        public string GetTableSourceType()
        {
            return "ProcessGroup";
        }

        public string GetIncrementalColumnName()
        {
            return "Id";
        }

        [UnitOfWork]
        public virtual async Task<List<UiProcessGroupView>> GetProcessGroupsAsync(int tenantId)
        {
            return await _processNameRepository.GetProcessGroupsAsync(tenantId);
        }

        /// <summary>
        /// The organization unit is ignored, so every unit gets the base name as its table name.
        /// </summary>
        public string GetQualifiedTableName(string baseName, long organizationUnitId)
        {
            return baseName;
        }

        public DatasetTableConfigOptions GetDatasetTableConfigOptions(DatasetEntryDto dataset)
        {
            // Collects the process names of the group whose dataset row has this upper-cased Uuid
            // and tenant, then selects that tenant's RobotLogs rows for those processes with Id
            // above 0, Id being the incremental column.
            return new DatasetTableConfigOptions
            {
                ImportQuery = string.Format(@"DECLARE @T TABLE(ProcessName NVARCHAR(128))
INSERT INTO @T
SELECT vwProcessGroups.ProcessName
FROM vwProcessGroups
INNER JOIN Datasets ON Datasets.GroupName=vwProcessGroups.GroupName
AND Datasets.TenantId=vwProcessGroups.TenantId
WHERE Uuid='{0}'

SELECT
  *
FROM
  [dbo].[RobotLogs]
WHERE TenantId = {1}
AND ProcessName IN (SELECT ProcessName FROM @T)
AND Id > 0", dataset.Uuid.ToString().ToUpper(CultureInfo.CurrentCulture), dataset.TenantId),
            };
        }

        public DatasetEntryDto GetDatasetEntryDto(int tenantId, string baseName, string cubeId, long organizationUnitId)
        {
            // Each call makes a fresh Uuid for the import query to find; GroupName becomes empty
            // for a null baseName, while TableName keeps baseName as it is.
            return new DatasetEntryDto
            {
                Uuid = Guid.NewGuid(),
                JsonColumns = "RawMessage",
                JsonPath = string.Empty,
                TableName = GetQualifiedTableName(baseName, organizationUnitId),
                TenantId = tenantId,
                CubeId = cubeId,
                ProcessName = null,
                QueueName = null,
                GroupName = baseName ?? string.Empty,
                CreationTime = Abp.Timing.Clock.Now,
                OrganizationUnitId = organizationUnitId,
            };
        }
    }
}
