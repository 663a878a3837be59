/*
 * Supplies per-process analytics tables. It lists the processes that need a table for a tenant and
 * maps them all under one cube key. It names each table from the process and organization unit,
 * builds a dataset entry, and produces the SQL that imports that process's robot log rows. The
 * Insights.PerProcessTables setting switches the source on or off. The entry and its import query
 * are linked only through the entry's Uuid, which the query uses to join back to the Datasets
 * table.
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
    public class AnalyticsProcessWatcher : DomainServiceBase, IAnalyticsTableSource
    {
        private readonly IAnalyticsProcessNameRepository _analyticsProcessNameRepository;
        private readonly IUiSettingManager _settingsManager;

        public AnalyticsProcessWatcher(IAnalyticsProcessNameRepository analyticsProcessNameRepository, IUiSettingManager settingsManager)
        {
            _analyticsProcessNameRepository = analyticsProcessNameRepository;
            _settingsManager = settingsManager;
        }

        /// <summary>
        /// When the repository finds no processes, this returns an empty dictionary. Otherwise it
        /// returns one entry keyed by the literal text "{TENANT}-Cube", which is not interpolated,
        /// so the braces stay in the key. That entry holds one mapping per process and organization
        /// unit, in repository order.
        /// </summary>
        public async Task<Dictionary<string, List<CubeToTableMappingEntry>>> GetCubeToTableMappingAsync(int tenantId)
        {
            Logger.Info($"Attempting to find Processes for {tenantId}.");
            List< UiPerProcessTablesView> processNames = await GetUniqueProcessNamesAsync(tenantId);
            Logger.Info($"Found {processNames.Count} Processes for {tenantId}.");
            if (processNames.Count <= 0)
            {
                return new Dictionary<string, List<CubeToTableMappingEntry>>();
            }

            return new Dictionary<string, List<CubeToTableMappingEntry>>()
            {
                {
                    "{TENANT}-Cube",
                    processNames.Select(process => new CubeToTableMappingEntry(process.ProcessName, process.OrganizationUnitId)).ToList()
                }
            };
        }

        /// <summary>
        /// Reads the Insights.PerProcessTables setting for the tenant. A missing or unparsable
        /// value makes TryParse fail, so the source counts as disabled; only a value that parses as
        /// true enables it.
        /// </summary>
        [UnitOfWork]
        public virtual async Task<bool> GetTableSourceEnabledAsync(int? tenantId)
        {
            return bool.TryParse(await _settingsManager.GetSettingValueAsync("Insights.PerProcessTables", tenantId, true), out bool enabled) && enabled;
        }

        public string GetTableSourceType()
        {
            return "Process";
        }

        public string GetIncrementalColumnName()
        {
            return "Id";
        }

        [UnitOfWork]
        public virtual async Task<List<UiPerProcessTablesView>> GetUniqueProcessNamesAsync(int tenantId)
        {
            return await _analyticsProcessNameRepository.GetProcessesRequiringTablesAsync(tenantId);
        }

        /// <summary>
        /// Example: process "Invoice" in organization unit 5 gives "Process-Invoice-5", and a null
        /// process concatenates as empty, giving "Process--5".
        /// </summary>
        public string GetQualifiedTableName(string process, long organizationUnitId)
        {
            return "Process-" + process + "-" + organizationUnitId;
        }

        /// <summary>
        /// Builds an import query over RobotLogs limited to the tenant and to the process and
        /// organization unit on the Datasets row with this dataset's Uuid. Guid.ToString() yields
        /// lower-case hex, so it is upper-cased before the text comparison. LevelOrdinal values 0
        /// to 5 become localized level labels that are spliced in when the string is built. Any
        /// other value, including NULL, falls to the none label, and only rows with Id above 0 are
        /// read.
        /// </summary>
        public DatasetTableConfigOptions GetDatasetTableConfigOptions(DatasetEntryDto dataset)
        {
            DatasetTableConfigOptions options = new DatasetTableConfigOptions
            {
                ImportQuery = $@"SELECT RobotLogs.[Id],
       RobotLogs.[TenantId],
       RobotLogs.[OrganizationUnitId],
       RobotLogs.[TimeStamp],
       RobotLogs.[JobKey],
       RobotLogs.[MachineId],
       RobotLogs.[ProcessName],
       RobotLogs.[WindowsIdentity],
       RobotLogs.[RobotName],
       RobotLogs.[RawMessage],
       RobotLogs.[Message],
       CASE
         WHEN RobotLogs.[LevelOrdinal] = 0 THEN N'{Resource.AnalyticsQueryRobotLogLevelTrace}'
         WHEN RobotLogs.[LevelOrdinal] = 1 THEN N'{Resource.AnalyticsQueryRobotLogLevelDebug}'
         WHEN RobotLogs.[LevelOrdinal] = 2 THEN N'{Resource.AnalyticsQueryRobotLogLevelInfo}'
         WHEN RobotLogs.[LevelOrdinal] = 3 THEN N'{Resource.AnalyticsQueryRobotLogLevelWarning}'
         WHEN RobotLogs.[LevelOrdinal] = 4 THEN N'{Resource.AnalyticsQueryRobotLogLevelError}'
         WHEN RobotLogs.[LevelOrdinal] = 5 THEN N'{Resource.AnalyticsQueryRobotLogLevelFatal}'
         ELSE N'{Resource.AnalyticsQueryNone}'
       END     AS [Level],
       RobotLogs.[NumCustomFields]
FROM
  [dbo].[RobotLogs]
INNER JOIN (
    SELECT ProcessName, OrganizationUnitId
    FROM [dbo].[Datasets]
    WHERE Uuid='{dataset.Uuid.ToString().ToUpper(CultureInfo.CurrentCulture)}'
) Datasets
ON
  RobotLogs.ProcessName=Datasets.ProcessName
  AND RobotLogs.OrganizationUnitId=Datasets.OrganizationUnitId
WHERE
  RobotLogs.TenantId={dataset.TenantId}
  AND RobotLogs.Id>0"
            };

            return options;
        }

        /// <summary>
        /// Each call creates a fresh Uuid, which GetDatasetTableConfigOptions later uses to find
        /// this entry's row, so two calls for the same process yield two distinct entries. A null
        /// process is stored as "" while the table name is still built from it. RawMessage is the
        /// only JSON column, and the JSON path is empty.
        /// </summary>
        public DatasetEntryDto GetDatasetEntryDto(int tenantId, string processName, string cubeId, long organizationUnitId)
        {
            return new DatasetEntryDto
            {
                Uuid = Guid.NewGuid(),
                JsonColumns = "RawMessage",
                JsonPath = string.Empty,
                TableName = GetQualifiedTableName(processName, organizationUnitId),
                TenantId = tenantId,
                CubeId = cubeId,
                ProcessName = processName ?? "",
                QueueName = null,
                CreationTime = Clock.Now,
                OrganizationUnitId = organizationUnitId
            };
        }
    }
}
