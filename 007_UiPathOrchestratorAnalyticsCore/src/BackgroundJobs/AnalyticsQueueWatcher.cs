/*
 * Supplies per-queue analytics tables when the Insights.PerQueueTables setting parses as true. It
 * lists the queues needing tables for a tenant, maps them under a single cube key, and names each
 * table from the queue and organization unit. It builds a dataset entry plus an SQL query
 * importing that queue's items. The query finds its queue and organization unit through the
 * Datasets row carrying the entry's Uuid. AnalyticsId is returned as the incremental column and is
 * also the column the query filters above 0.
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
using UiPath.Orchestrator.Core.Services.Settings;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Analytics.Core.BackgroundJobs
{
	public class AnalyticsQueueWatcher : DomainServiceBase, IAnalyticsTableSource
	{
		private readonly IAnalyticsQueueNameRepository _analyticsQueueNameRepository;
		private readonly IUiSettingManager _settingsManager;

		public AnalyticsQueueWatcher(IAnalyticsQueueNameRepository analyticsQueueNameRepository, IUiSettingManager settingsManager)
		{
			_analyticsQueueNameRepository = analyticsQueueNameRepository;
			_settingsManager = settingsManager;
		}

		/// <summary>
		/// An empty repository result gives an empty dictionary. Otherwise every queue goes under
		/// the literal key "{TENANT}-Cube", with one mapping per queue and organization unit.
		/// </summary>
		public async Task<Dictionary<string, List<CubeToTableMappingEntry>>> GetCubeToTableMappingAsync(int tenantId)
		{
			Logger.Info($"Attemping to find Queues for {tenantId}.");
			List<UiPerQueueTablesView> queueNames = await GetQueueNamesAsync(tenantId);
			Logger.Info($"Found {queueNames.Count} Queues for {tenantId}.");
			if (queueNames.Count <= 0)
			{
				return new Dictionary<string, List<CubeToTableMappingEntry>>();
			}
			return new Dictionary<string, List<CubeToTableMappingEntry>>()
			{
				{
					"{TENANT}-Cube",
					queueNames.Select(item => new CubeToTableMappingEntry(item.QueueName, item.OrganizationUnitId)).ToList()
				}
			};
		}

		/// <summary>
		/// A missing or unparsable setting value makes TryParse fail and leaves the source
		/// disabled.
		/// </summary>
		[UnitOfWork]
		public virtual async Task<bool> GetTableSourceEnabledAsync(int? tenantId)
		{
			return bool.TryParse(await _settingsManager.GetSettingValueAsync("Insights.PerQueueTables", tenantId, true), out bool enabled) && enabled;
		}

		public string GetTableSourceType()
		{
			return "Queue";
		}

		public string GetIncrementalColumnName()
		{
			return "AnalyticsId";
		}

		[UnitOfWork]
		public virtual async Task<List<UiPerQueueTablesView>> GetQueueNamesAsync(int tenantId)
		{
			return await _analyticsQueueNameRepository.GetQueuesRequiringTablesAsync(tenantId);
		}

		/// <summary>
		/// Example: queue "Orders" in organization unit 3 gives "Queue-Orders-3".
		/// </summary>
		public string GetQualifiedTableName(string queueName, long organizationUnitId)
		{
			return "Queue-" + queueName + "-" + organizationUnitId;
		}

		/// <summary>
		/// Rows are limited to the tenant, to AnalyticsId above 0, and to the queue name and
		/// organization unit held by the Datasets row whose Uuid equals the dataset's upper-cased
		/// Guid text. Without such a row, the inner join returns nothing.
		/// </summary>
		public DatasetTableConfigOptions GetDatasetTableConfigOptions(DatasetEntryDto dataset)
		{
			// Enum columns become localized labels spliced into the SQL when it is built. Priority
			// maps 0 to high, 1 to normal and 2 to low. Processing status maps 0 to 6 from new
			// through deleted, and review status maps 0 (none) to 3 (retried). Robot type covers 0
			// to 3, and its other values fall to the other label. For every other case column,
			// out-of-range values fall to the unknown or none label. A NULL exception type matches
			// no WHEN, so it reads as the none label.
			DatasetTableConfigOptions options = new DatasetTableConfigOptions
			{
				ImportQuery = $@"SELECT QueueItems.[AnalyticsId],
      QueueItems.[Id],
      QueueItems.[TenantId],
      QueueItems.[LastQueueItemEventId],
      CASE QueueItems.[priority] 
         WHEN 0 THEN N'{Resource.AnalyticsQueryPriorityHigh}' 
         WHEN 1 THEN N'{Resource.AnalyticsQueryPriorityNormal}' 
         WHEN 2 THEN N'{Resource.AnalyticsQueryPriorityLow}' 
         ELSE N'{Resource.AnalyticsQueryUnknown}' 
      END AS Priority,
      QueueItems.[QueueName],
      CASE QueueItems.[ProcessingStatus]
        WHEN 0 THEN N'{Resource.AnalyticsQueryProcessingStatusNew}' 
        WHEN 1 THEN N'{Resource.AnalyticsQueryProcessingStatusInProgress}' 
        WHEN 2 THEN N'{Resource.AnalyticsQueryProcessingStatusFailed}' 
        WHEN 3 THEN N'{Resource.AnalyticsQueryProcessingStatusSuccessful}'
        WHEN 4 THEN N'{Resource.AnalyticsQueryProcessingStatusAbandoned}' 
        WHEN 5 THEN N'{Resource.AnalyticsQueryProcessingStatusRetried}' 
        WHEN 6 THEN N'{Resource.AnalyticsQueryProcessingStatusDeleted}' 
        ELSE N'{Resource.AnalyticsQueryUnknown}' 
	  END as ProcessingStatus,
      CASE QueueItems.[ReviewStatus] 
         WHEN 0 THEN N'{Resource.AnalyticsQueryNone}' 
         WHEN 1 THEN N'{Resource.AnalyticsQueryReviewStatusInReview}' 
         WHEN 2 THEN N'{Resource.AnalyticsQueryReviewStatusVerified}' 
         WHEN 3 THEN N'{Resource.AnalyticsQueryReviewStatusRetried}' 
         ELSE N'{Resource.AnalyticsQueryUnknown}' 
      END AS ReviewStatus,
      QueueItems.[RobotName],
      CASE QueueItems.[RobotType] 
         WHEN 0 THEN N'{Resource.AnalyticsQueryRobotTypeNonProduction}' 
         WHEN 1 THEN N'{Resource.AnalyticsQueryRobotTypeAttended}' 
         WHEN 2 THEN N'{Resource.AnalyticsQueryRobotTypeUnattended}' 
         WHEN 3 THEN N'{Resource.AnalyticsQueryRobotTypeDevelopment}' 
         ELSE N'{Resource.AnalyticsQueryRobotTypeOther}' 
      END AS RobotType, 
      QueueItems.[SnapshotTime],
      QueueItems.[CreationTime],
      QueueItems.[StartProcessing],
      QueueItems.[EndProcessing],
      QueueItems.[CreatorJobId],
      QueueItems.[ExecutorJobId],
      QueueItems.[SecondsInPreviousAttempts],
      QueueItems.[AncestorId],
      QueueItems.[RetryNumber],
      QueueItems.[DeferDate],
      QueueItems.[DueDate],
      QueueItems.[Progress],
      QueueItems.[SpecificData],
      QueueItems.[AnalyticsData],
      QueueItems.[Output],
      CASE QueueItems.[processingexceptiontype] 
         WHEN 0 THEN N'{Resource.AnalyticsQueryProcessingExceptionTypeApplicationException}' 
         WHEN 1 THEN N'{Resource.AnalyticsQueryProcessingExceptionTypeBusinessException}' 
         ELSE N'{Resource.AnalyticsQueryNone}' 
      END AS ProcessingExceptionType,
      QueueItems.[ProcessingExceptionReason],
      QueueItems.[Reference],
      QueueItems.[ReviewerUserName],
      QueueItems.[OrgUnitCode],
      QueueItems.[OrgUnitName],
      QueueItems.[OrganizationUnitId],
      QueueItems.[OrgUnitFullyQualifiedName]
  FROM QueueItems
INNER JOIN (
    SELECT QueueName, OrganizationUnitId
    FROM [dbo].[Datasets]
    WHERE Uuid='{dataset.Uuid.ToString().ToUpper(CultureInfo.CurrentCulture)}'
) Datasets
ON
  QueueItems.QueueName=Datasets.QueueName
  AND QueueItems.OrganizationUnitId=Datasets.OrganizationUnitId
WHERE
  QueueItems.TenantId={dataset.TenantId}
  AND QueueItems.AnalyticsId>0"
			};

			return options;
		}

		/// <summary>
		/// A fresh Uuid per call ties the entry to its import query. QueueName keeps the argument
		/// as given, null included, while ProcessName is null. SpecificData, Output and
		/// AnalyticsData are listed as JSON columns, with JSON path $.DynamicProperties.
		/// </summary>
		public DatasetEntryDto GetDatasetEntryDto(int tenantId, string queueName, string cubeId, long organizationUnitId)
		{
			return new DatasetEntryDto
			{
				Uuid = Guid.NewGuid(),
				JsonColumns = "SpecificData,Output,AnalyticsData",
				JsonPath = "$.DynamicProperties",
				TableName = GetQualifiedTableName(queueName, organizationUnitId),
				TenantId = tenantId,
				CubeId = cubeId,
				ProcessName = null,
				QueueName = queueName,
				CreationTime = Clock.Now,
				OrganizationUnitId = organizationUnitId
			};
		}
	}
}
