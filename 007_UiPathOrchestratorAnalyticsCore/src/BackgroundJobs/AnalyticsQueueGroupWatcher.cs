/*
 * Supplies analytics tables per queue group. It groups the repository's queue-group rows by cube
 * into cube-to-table mappings and uses the group name unchanged as the table name. It builds a
 * dataset entry plus an SQL query that imports the queue items of every queue in that group.
 * Unlike the per-process and per-queue sources, this source is enabled without reading a setting
 * and puts organization unit 0 in each mapping.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using Abp.Domain.Uow;
using Abp.Timing;

using UiPath.Orchestrator.Analytics.Core.Interfaces;
using UiPath.Orchestrator.Analytics.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Analytics.Core.Model;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense;
using UiPath.Orchestrator.Core.Services;

namespace UiPath.Orchestrator.Analytics.Core.BackgroundJobs
{
	public class AnalyticsQueueGroupWatcher : DomainServiceBase, IAnalyticsTableSource
	{
		private readonly IAnalyticsQueueNameRepository _queueNameRepository;

		public AnalyticsQueueGroupWatcher(IAnalyticsQueueNameRepository queueNameRepository)
		{
			_queueNameRepository = queueNameRepository;
		}

		public async Task<Dictionary<string, List<CubeToTableMappingEntry>>> GetCubeToTableMappingAsync(int tenantId)
		{
			Logger.Info($"Attemping to find Queue Groups for {tenantId}.");
			List<UiQueueGroupView> queueGroups = await GetQueueGroupsAsync(tenantId);
			Logger.Info($"Found {queueGroups.Count} Queue Groups for {tenantId}.");
			if (queueGroups.Count <= 0)
			{
				return new Dictionary<string, List<CubeToTableMappingEntry>>();
			}
			// Each distinct Cube value becomes one key, and its list holds one entry per group row
			// with organization unit 0. Distinct drops repeats according to
			// CubeToTableMappingEntry's equality, so two rows for group "A" in cube "C1" collapse
			// only if that type compares by value.
			return queueGroups.GroupBy(queueGroup => queueGroup.Cube).ToDictionary(group => group.Key, group => group.Select(g => new CubeToTableMappingEntry(g.GroupName, 0)).Distinct().ToList());
		}

		public virtual Task<bool> GetTableSourceEnabledAsync(int? tenantId)
		{
			return Task.FromResult(true);
		}

		public string GetTableSourceType()
		{
			return "QueueGroup";
		}

		public string GetIncrementalColumnName()
		{
			return "AnalyticsId";
		}

		[UnitOfWork]
		public virtual async Task<List<UiQueueGroupView>> GetQueueGroupsAsync(int tenantId)
		{
			return await _queueNameRepository.GetQueueGroupsAsync(tenantId);
		}

		public string GetQualifiedTableName(string baseName, long organizationUnitId)
		{
			return baseName;
		}

		/// <summary>
		/// The query first collects, into a table variable, the queue names of the group recorded
		/// on the Datasets row with this dataset's upper-cased Uuid and the same tenant. It then
		/// returns every QueueItems column for those queues in the tenant where AnalyticsId is
		/// above 0.
		/// </summary>
		public DatasetTableConfigOptions GetDatasetTableConfigOptions(DatasetEntryDto dataset)
		{
			return new DatasetTableConfigOptions
			{
				ImportQuery = $@"DECLARE @T TABLE(QueueName NVARCHAR(50))
INSERT INTO @T
SELECT vwQueueGroups.QueueName
FROM vwQueueGroups
INNER JOIN Datasets ON Datasets.GroupName=vwQueueGroups.GroupName
AND Datasets.TenantId=vwQueueGroups.TenantId
WHERE Uuid='{dataset.Uuid.ToString().ToUpper(CultureInfo.CurrentCulture)}'

SELECT
  *
FROM
  [dbo].[QueueItems]
WHERE TenantId = {dataset.TenantId}
AND QueueName IN (SELECT QueueName FROM @T)
AND AnalyticsId > 0"
			};
		}

		/// <summary>
		/// A fresh Uuid per call links the entry to its import query. The group name is stored in
		/// GroupName, with null becoming "", while ProcessName and QueueName stay null.
		/// </summary>
		public DatasetEntryDto GetDatasetEntryDto(int tenantId, string baseName, string cubeId, long organizationUnitId)
		{
			return new DatasetEntryDto
			{
				Uuid = Guid.NewGuid(),
				JsonColumns = "SpecificData,Output,AnalyticsData",
				JsonPath = "$.DynamicProperties",
				TableName = GetQualifiedTableName(baseName, organizationUnitId),
				TenantId = tenantId,
				CubeId = cubeId,
				ProcessName = null,
				QueueName = null,
				GroupName = baseName ?? "",
				CreationTime = Clock.Now,
				OrganizationUnitId = organizationUnitId
			};
		}
	}
}
