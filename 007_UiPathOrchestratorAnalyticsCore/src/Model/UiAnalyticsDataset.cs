using System;
using Abp.Domain.Entities;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense;

namespace UiPath.Orchestrator.Analytics.Core.Model
{
    /// <summary>
    /// A row of the Insights database's Datasets table: one cube table and the process, queue or
    /// group that feeds it; the import queries select it by its Uuid.
    /// </summary>
    public class UiAnalyticsDataset : Entity<long>
    {
        public Guid Uuid { get; set; }

        public string JsonColumns { get; set; }

        public string JsonPath { get; set; }

        public string TableName { get; set; }

        public int TenantId { get; set; }

        public string CubeId { get; set; }

        public string ProcessName { get; set; }

        public string QueueName { get; set; }

        public string GroupName { get; set; }

        public DateTime CreationTime { get; set; }

        public long OrganizationUnitId { get; set; }

        public static UiAnalyticsDataset FromDataSetEntryDto(DatasetEntryDto dto)
        {
            return new UiAnalyticsDataset
            {
                Uuid = dto.Uuid,
                JsonColumns = dto.JsonColumns,
                JsonPath = dto.JsonPath,
                TableName = dto.TableName,
                TenantId = dto.TenantId,
                CubeId = dto.CubeId,
                ProcessName = dto.ProcessName,
                QueueName = dto.QueueName,
                GroupName = dto.GroupName,
                CreationTime = dto.CreationTime,
                OrganizationUnitId = dto.OrganizationUnitId,
            };
        }
    }
}
