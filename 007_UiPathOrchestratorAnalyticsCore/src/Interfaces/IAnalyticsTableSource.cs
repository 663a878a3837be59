/*
 * Describes one kind of analytics data. The table service uses it to map cubes to tables, name
 * tables per organization unit, and build dataset entries and their config options. The table
 * creation job supplies the process, queue and group watchers as implementations.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Analytics.Core.Model;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense;

namespace UiPath.Orchestrator.Analytics.Core.Interfaces
{
    public interface IAnalyticsTableSource
    {
        Task<Dictionary<string, List<CubeToTableMappingEntry>>> GetCubeToTableMappingAsync(int tenantId);

        /// <summary>
        /// Unlike the other members, this one takes a nullable tenant id, so it can be asked
        /// without a tenant.
        /// </summary>
        Task<bool> GetTableSourceEnabledAsync(int? tenantId);

        string GetTableSourceType();

        string GetIncrementalColumnName();

        string GetQualifiedTableName(string baseName, long organizationUnitId);

        DatasetTableConfigOptions GetDatasetTableConfigOptions(DatasetEntryDto dataset);

        DatasetEntryDto GetDatasetEntryDto(int tenantId, string baseName, string cubeId, long organizationUnitId);
    }
}
